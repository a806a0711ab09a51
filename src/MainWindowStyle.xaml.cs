/*
 * Code-behind for a resource dictionary's window template. Its minimize, maximize/restore and
 * close buttons act on the window they are templated into.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireBex
{
    public partial class MainWindowStyle : ResourceDictionary
    {
        public MainWindowStyle()
        {
            this.InitializeComponent();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // These handlers require the sender's TemplatedParent to be the Window, so the buttons
            // must sit directly in a Window's control template.
            Window window = (Window)((FrameworkElement)sender).TemplatedParent; 
            window.WindowState = WindowState.Minimized;
        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            // Toggles between states: a normal window maximizes, and a maximized or minimized one
            // returns to normal.
            if (window.WindowState == WindowState.Normal)
            {
                window.WindowState = WindowState.Maximized;
            }
            else
            {
                window.WindowState = WindowState.Normal;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.Close();
        }
    }
}

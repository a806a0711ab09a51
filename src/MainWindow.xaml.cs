/*
 * Hosts the main view model as the window's DataContext. The bootstrapper constructor wires the
 * view model to the engine and records this window's handle; the parameterless one builds an
 * unconnected view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Diagnostics;

namespace MireBex
{   
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            this.DataContext = new MainViewModel();
            this.InitializeComponent();
        }

        public MainWindow(MireBex bootstrapper)
        {
            this.DataContext = new MainViewModel(bootstrapper) { WindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle };
            this.InitializeComponent();
        }

        public MainViewModel ViewModel
        {
            get
            {
                return (MainViewModel)this.DataContext;
            }
        }
    }
}

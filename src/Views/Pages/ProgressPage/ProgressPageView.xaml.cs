/*
 * Code-behind for the progress page that builds its view model from the shared main view model and
 * makes it the binding source before the XAML content is initialized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Application = System.Windows.Application;
using Orientation = System.Windows.Controls.Orientation;
using UserControl = System.Windows.Controls.UserControl;

namespace MireBex.Views.Pages.ProgressPage
{
    public partial class ProgressPageView : UserControl
    {
        public ProgressPageView(MainViewModel mainViewModel)
        {
            // set DataContext so views can bind to properties in view models
            DataContext = new ProgressPageViewModel(mainViewModel);

            InitializeComponent();
        }
    }
}

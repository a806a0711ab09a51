/*
 * Builds its own UninstallPageViewModel as DataContext before loading the XAML, so the initial
 * bindings already see it.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireBex.Views.Pages.UninstallPage
{   
    public partial class UninstallPageView : UserControl
    {
        public UninstallPageView(MainViewModel mainViewModel)
        {
            this.DataContext = new UninstallPageViewModel(mainViewModel);
            this.InitializeComponent();
        }
    }
}

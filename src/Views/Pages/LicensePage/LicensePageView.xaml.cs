using System.Windows;
using System.Windows.Controls;

namespace MireBex.Views.Pages.LicensePage
{
    public partial class LicensePageView : UserControl
    {
        /// <summary>
        /// Setting the DataContext before InitializeComponent lets the document and checkbox bind
        /// at once.
        /// </summary>
        public LicensePageView(MainViewModel mainViewModel)
        {
            // set DataContext so views can bind to properties in view models
            DataContext = new LicensePageViewModel(mainViewModel);

            InitializeComponent();
        }
    }
}

/*
 * Builds the finished page and binds it to a view model made from the shared main view model.
 */
using System.Windows.Controls;

namespace MireBex.Views.Pages.FinishedPage
{
    public partial class FinishedPageView : UserControl
    {
        public FinishedPageView(MainViewModel mainViewModel)
        {
            // The data context is set before the XAML loads, so bindings already have this view
            // model when they first resolve.
            this.DataContext = new FinishedPageViewModel(mainViewModel);
            this.InitializeComponent();
        }
    }
}

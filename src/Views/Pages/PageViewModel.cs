/*
 * Base for page view models. Each holds the main view model it was built with, through which it
 * reaches the engine and page navigation, plus a CanGoToNextPage flag that notifies bindings when
 * it changes.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace MireBex.Views.Pages
{
    public abstract class PageViewModel : ViewModelBase
    {
        private bool canGoToNextPage;

        public PageViewModel(MainViewModel mainViewModel)
        {
            this.MainViewModel = mainViewModel;
        }

        public MainViewModel MainViewModel
        {
            get;
            private set;
        }

        public bool CanGoToNextPage
        {
            get
            {
                return this.canGoToNextPage;
            }

            set
            {
                if (this.canGoToNextPage != value)
                {
                    this.canGoToNextPage = value;
                    this.OnPropertyChanged("CanGoToNextPage");
                }
            }
        }
    }
}

/*
 * Backs the uninstall page with two commands. Uninstall switches to the progress page and asks the
 * engine to plan an uninstall, whose completion MainViewModel turns into Apply. Exit quits the
 * engine with the user-exit code. Both commands are created lazily and are always enabled.
 */
using System;
using System.Windows;
using NLog;

namespace MireBex.Views.Pages.UninstallPage
{
    public sealed class UninstallPageViewModel : PageViewModel
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private DelegateCommand<object> uninstallCommand;
        private DelegateCommand<object> exitCommand;

        public UninstallPageViewModel()
            : this(null)
        {
        }

        public UninstallPageViewModel(MainViewModel mainViewModel)
            : base(mainViewModel)
        {           
        }

        public DelegateCommand<object> UninstallCommand
        {
            get
            {
                // Created on first access and reused afterwards, so repeated reads of the property
                // share one command.
                return this.uninstallCommand ?? (this.uninstallCommand = new DelegateCommand<object>(args =>
                {
                    this.ExecuteUninstallCommand(args);
                }, args =>
                {
                    return this.CanExecuteUninstallCommand(args);
                }));
            }
        }
        private void ExecuteUninstallCommand(object args)
        {
            logger.Debug("ExecuteUninstallCommand");

            // The page changes before Plan is called, so the progress view is in place when the
            // engine's plan and apply events begin.
            this.MainViewModel.GoToPage(PageType.ProgressPage);

            this.MainViewModel.Bootstrapper.Engine.Plan(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall);
        }

        private bool CanExecuteUninstallCommand(Object args)
        {
            return true;
        }

        public DelegateCommand<object> ExitCommand
        {
            get
            {
                return this.exitCommand ?? (this.exitCommand = new DelegateCommand<object>(args =>
                {
                    this.ExecuteExitCommand(args);
                }, args =>
                {
                    return this.CanExecuteExitCommand(args);
                }));
            }
        }
        private void ExecuteExitCommand(object args)
        {
            logger.Debug("ExecuteExitCommand");

            // Quitting from here ends the run without planning, and the engine's exit code becomes
            // ERROR_INSTALL_USEREXIT.
            this.MainViewModel.Bootstrapper.Engine.Quit(MireBex.ERROR_INSTALL_USEREXIT);
        }

        private bool CanExecuteExitCommand(Object args)
        {
            return true;
        }
    }
}

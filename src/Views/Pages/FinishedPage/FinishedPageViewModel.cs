/*
 * Backs the final page with two commands that each end the engine session by calling Quit with the
 * main view model's status. The restart command first marks the restart as confirmed when one is
 * required. Both commands are built on first access and cached, and both are always enabled.
 */
using NLog;

namespace MireBex.Views.Pages.FinishedPage
{
    public sealed class FinishedPageViewModel : PageViewModel
    {
        private DelegateCommand<object> restartCommand;
        private DelegateCommand<object> exitCommand;

        public FinishedPageViewModel() : this(null)
        {
        }

        public FinishedPageViewModel(MainViewModel mainViewModel) : base(mainViewModel)
        {
        }

        public DelegateCommand<object> RestartCommand
        {
            get
            {
                // Created once and reused, so bindings always see the same command instance.
                return this.restartCommand ?? (this.restartCommand = new DelegateCommand<object>(
                    args =>
                    {
                        this.ExecuteRestartCommand(args);
                    },
                    args =>
                    {
                        return this.CanExecuteRestartCommand(args);
                    }));
            }
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private void ExecuteRestartCommand(object args)
        {
            logger.Debug("ExecuteRestartCommand");
            // RestartConfirmed is set only when a restart is required; otherwise this acts the
            // same as the exit command.
            if (this.MainViewModel.RestartRequired)
            {
                this.MainViewModel.RestartConfirmed = true;
            }
            // Quitting happens whether or not a restart was required.
            this.MainViewModel.Bootstrapper.Engine.Quit(this.MainViewModel.Status);
        }

        private bool CanExecuteRestartCommand(object args)
        {
            return true;
        }

        public DelegateCommand<object> ExitCommand
        {
            get
            {
                return this.exitCommand ?? (this.exitCommand = new DelegateCommand<object>(
                    args =>
                    {
                        this.ExecuteExitCommand(args);
                    },
                    args =>
                    {
                        return this.CanExecuteExitCommand(args);
                    }));
            }
        }

        private void ExecuteExitCommand(object args)
        {
            logger.Debug("ExecuteExitCommand");
            // Unlike restart, this never touches RestartConfirmed.
            this.MainViewModel.Bootstrapper.Engine.Quit(this.MainViewModel.Status);
        }

        private bool CanExecuteExitCommand(object args)
        {
            return true;
        }
    }
}

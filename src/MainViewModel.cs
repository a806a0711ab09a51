/*
 * Drives the installer UI from the Burn engine's event sequence. Detection records whether this
 * bundle is installed and how a related bundle compares. DetectComplete then picks the first page,
 * plans an uninstall or quits, based on the command's action and display. PlanComplete starts
 * Apply with the window handle, and ApplyComplete stores the result and either shows the finished
 * page or quits. Page switches run on the bootstrapper dispatcher and replace CurrentPageView with
 * a fresh view built around this view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MireBex.Views.Pages;
using MireBex.Views.Pages.FinishedPage;
using MireBex.Views.Pages.LicensePage;
using MireBex.Views.Pages.ProgressPage;
using MireBex.Views.Pages.UninstallPage;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NLog;

namespace MireBex
{   
    public sealed class MainViewModel : ViewModelBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set from DetectBegin. When true, DetectComplete refuses an Install launch before the
        /// related-bundle checks run.
        /// </summary>
        private bool installed;
        private bool restartRequired;
        private bool restartConfirmed;
        /// <summary>
        /// Engine status from ApplyComplete, which MireBex.Run passes to Engine.Quit after the
        /// message loop ends. It stays zero if apply never completes.
        /// </summary>
        private int status;
        private LaunchAction appliedAction;
        /// <summary>
        /// Keeps its default value when no related bundle is detected. If several are reported, the
        /// last one decides.
        /// </summary>
        private VersionStatus versionStatus;

        private UIElement currentPageView;
        private PageType currentPageType;

        /// <summary>
        /// Leaves Bootstrapper null and subscribes to nothing; MainWindow's parameterless
        /// constructor uses it.
        /// </summary>
        public MainViewModel()
        {

        }

        /// <summary>
        /// MireBex.Run creates the window, and with it this view model, before calling
        /// Engine.Detect, so these subscriptions are in place before the first detect event.
        /// </summary>
        public MainViewModel(MireBex bootstrapper)
        {
            this.Bootstrapper = bootstrapper;
            this.Bootstrapper.Startup += this.Bootstrapper_Startup;
            // Error events are only logged; they neither change the page nor quit.
            this.Bootstrapper.Error += this.Bootstrapper_Error;
            this.Bootstrapper.DetectBegin += this.Bootstrapper_DetectBegin;
            this.Bootstrapper.DetectRelatedBundle += this.Bootstrapper_DetectRelatedBundle;
            this.Bootstrapper.DetectPackageBegin += this.Bootstrapper_DetectPackageBegin;
            this.Bootstrapper.DetectPackageComplete += this.Bootstrapper_DetectPackageComplete;
            this.Bootstrapper.DetectComplete += this.Bootstrapper_DetectComplete;
            this.Bootstrapper.PlanBegin += this.Bootstrapper_PlanBegin;
            this.Bootstrapper.PlanComplete += this.Bootstrapper_PlanComplete;
            this.Bootstrapper.ApplyBegin += this.Bootstrapper_ApplyBegin;
            this.Bootstrapper.ApplyComplete += this.Bootstrapper_ApplyComplete;
            this.Bootstrapper.Shutdown += this.Bootstrapper_Shutdown;
        }

        public MireBex Bootstrapper
        {
            get;
            private set;
        }

        /// <summary>
        /// Parent window handle passed to Engine.Apply; MainWindow sets it from WindowInteropHelper
        /// when constructing this view model.
        /// </summary>
        public IntPtr WindowHandle
        {
            get;
            set;
        }

        public UIElement CurrentPageView
        {
            get
            {
                return this.currentPageView;
            }

            // As in the other setters here, PropertyChanged fires only when the value actually
            // changes.
            private set
            {
                if (this.currentPageView != value)
                {
                    this.currentPageView = value;
                    this.OnPropertyChanged("CurrentPageView");
                }
            }
        }

        /// <summary>
        /// Tracked separately from the view so GoToPage can skip requests for the page already
        /// shown.
        /// </summary>
        public PageType CurrentPageType
        {
            get
            {
                return this.currentPageType;
            }

            private set
            {
                if (this.currentPageType != value)
                {
                    this.currentPageType = value;
                    this.OnPropertyChanged("CurrentPageType");
                }
            }
        }

        /// <summary>
        /// Set from ApplyComplete. It only reports the need; Shutdown restarts only if
        /// RestartConfirmed is also true.
        /// </summary>
        public bool RestartRequired
        {
            get
            {
                return this.restartRequired;
            }

            private set
            {
                if (this.restartRequired != value)
                {
                    this.restartRequired = value;
                    this.OnPropertyChanged("RestartRequired");
                }
            }
        }

        /// <summary>
        /// Unlike the other state properties, this setter is public so the UI can record the user's
        /// consent. Shutdown turns a true value into a restart request.
        /// </summary>
        public bool RestartConfirmed
        {
            get
            {
                return this.restartConfirmed;
            }

            set
            {
                if (this.restartConfirmed != value)
                {
                    this.restartConfirmed = value;
                    this.OnPropertyChanged("RestartConfirmed");
                }
            }
        }

        public int Status
        {
            get
            {
                return this.status;
            }

            private set
            {
                if (this.status != value)
                {
                    this.status = value;
                    this.OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Copied from the launch command when apply completes.
        /// </summary>
        public LaunchAction AppliedAction
        {
            get
            {
                return this.appliedAction;
            }

            private set
            {
                if (this.appliedAction != value)
                {
                    this.appliedAction = value;
                    this.OnPropertyChanged("AppliedAction");
                }
            }
        }        

        /// <summary>
        /// The install path starts on the license page.
        /// </summary>
        private void GoToInstallPage()
        {
            this.GoToPage(PageType.LicensePage);
        }

        private void GoToUninstallPage()
        {
            this.GoToPage(PageType.UninstallPage);
        }

        private void GoToFinishedPage()
        {
            this.GoToPage(PageType.FinishedPage);
        }

        /// <summary>
        /// Callable from any thread: off the dispatcher thread it re-invokes itself there
        /// synchronously, and returns once the page has switched.
        /// </summary>
        public void GoToPage(PageType pageType)
        {
            Dispatcher dispatcher = MireBex.BootstrapperDispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action<PageType>(GoToPage), pageType);
                return;
            }

            // Requesting the page already shown keeps the existing view and its state instead of
            // building a new one.
            if (this.CurrentPageType == pageType)
            {
                return;
            }

            this.CurrentPageType = pageType;
            this.CurrentPageView = this.CreateView(pageType);
        }

        /// <summary>
        /// Builds a new view on each call and hands it this view model, which is how pages reach
        /// the engine and navigation. For example, leaving the uninstall page and returning builds
        /// a fresh view with fresh state.
        /// </summary>
        private UIElement CreateView(PageType pageType)
        {
            switch (pageType)
            {
                case PageType.LicensePage:
                    return new LicensePageView(this);

                case PageType.ProgressPage:
                    return new ProgressPageView(this);

                case PageType.FinishedPage:
                    return new FinishedPageView(this);

                case PageType.UninstallPage:
                    return new UninstallPageView(this);

                default:
                    throw new ArgumentOutOfRangeException("pageType");
            }
        }

        /// <summary>
        /// Every refused or unsupported case in DetectComplete ends here, so the engine exits with
        /// ERROR_INSTALL_USEREXIT, as for a user cancel.
        /// </summary>
        private void ShutDownWithCancelCode()
        {
            this.Bootstrapper.Engine.Quit(MireBex.ERROR_INSTALL_USEREXIT);           
        }

        #region Bootstrapper event handlers for building view models for the pages

        private void Bootstrapper_Startup(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.StartupEventArgs e)
        {
            logger.Error("Bootstrapper_Startup");
        }

        private void Bootstrapper_Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            logger.Error(String.Format(
                "Bootstrapper_Error ErrorType: {0}, ErrorCode: {1}, ErrorMessage: {2}",
                e.ErrorType,
                e.ErrorCode,
                e.ErrorMessage));
        }

        private void Bootstrapper_DetectBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectBeginEventArgs e)
        {
            logger.Debug(String.Format("Bootstrapper_DetectBegin Installed: {0}, PackageCount: {1}", e.Installed, e.PackageCount));

            this.installed = e.Installed;
        }

        private void Bootstrapper_DetectRelatedBundle(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectRelatedBundleEventArgs e)
        {
            logger.Debug(String.Format("Bootstrapper_DetectRelatedBundle ProductCode: {0}, Operation: {1}", e.ProductCode, e.Operation));

            // Maps the related bundle's planned operation onto versionStatus. None means this same
            // version is present, Downgrade means a newer one is, and MajorUpgrade or MinorUpdate
            // mean an older one is. Any other operation leaves the previous value.
            if (e.Operation == RelatedOperation.None)
            {
                this.versionStatus = VersionStatus.Current;
            }
            else if (e.Operation == RelatedOperation.Downgrade)
            {
                this.versionStatus = VersionStatus.NewerInstalled;
            }
            else if (e.Operation == RelatedOperation.MajorUpgrade || e.Operation == RelatedOperation.MinorUpdate)
            {
                this.versionStatus = VersionStatus.OlderInstalled;
            }
        }

        private void Bootstrapper_DetectPackageBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageBeginEventArgs e)
        {
            logger.Debug("Bootstrapper_DetectPackageBegin PackageId: " + e.PackageId);
        }

        private void Bootstrapper_DetectPackageComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectPackageCompleteEventArgs e)
        {
            logger.Debug(String.Format("Bootstrapper_DetectPackageComplete PackageId: {0}, State: {1}", e.PackageId, e.State));
        }

        private void Bootstrapper_DetectComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.DetectCompleteEventArgs e)
        {
            // Decides the first step from the command's action and display. Every path either
            // shows a page, plans an uninstall or quits with the cancel code.
            logger.Debug(String.Format("Bootstrapper_DetectComplete Action: {0}, Display: {1}", this.Bootstrapper.Command.Action, this.Bootstrapper.Command.Display));

            if (this.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install)
            {
                if (this.installed == true)
                {
                    logger.Debug("Bootstrapper_DetectComplete Current version already installed.");
                    // The dialog runs on the dispatcher thread, and Invoke blocks this engine
                    // callback until the user closes it, so Quit is called only afterwards.
                    MireBex.BootstrapperDispatcher.Invoke(new Func<MessageBoxResult>(() =>
                    {
                        return MessageBox.Show("Current version is already installed.", "Install", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                    this.ShutDownWithCancelCode();
                }
                else
                {
                    logger.Debug(String.Format("Bootstrapper_DetectComplete versionStatus: {0}", this.versionStatus));

                    // None and OlderInstalled fall through to the display check below; Current,
                    // NewerInstalled and any other value quit and return.
                    if (this.versionStatus == VersionStatus.None)
                    {
                        logger.Debug("Bootstrapper_DetectComplete No version installed.");
                    }
                    else if (this.versionStatus == VersionStatus.OlderInstalled)
                    {
                        logger.Debug("Bootstrapper_DetectComplete Older version installed.");
                    }
                    else if (this.versionStatus == VersionStatus.Current)
                    {
                        logger.Debug("Bootstrapper_DetectComplete Current version installed.");
                        MireBex.BootstrapperDispatcher.Invoke(new Func<MessageBoxResult>(() =>
                        {
                            return MessageBox.Show("Current version already installed.", "Install", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                        this.ShutDownWithCancelCode();
                        return;
                    }
                    else if (this.versionStatus == VersionStatus.NewerInstalled)
                    {
                        logger.Debug("Bootstrapper_DetectComplete Newer version installed.");
                        MireBex.BootstrapperDispatcher.Invoke(new Func<MessageBoxResult>(() =>
                        {
                            return MessageBox.Show("Newer version already installed.", "Install", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                        this.ShutDownWithCancelCode();
                        return;
                    }
                    else
                    {
                        logger.Debug("Bootstrapper_DetectComplete Unsupported versionstatus.");
                        this.ShutDownWithCancelCode();
                        return;
                    }

                    // Only Full display gets the license page; any other display, such as Passive,
                    // quits with the cancel code instead of installing.
                    if (this.Bootstrapper.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                    {
                        logger.Debug("Bootstrapper_DetectComplete Install full");
                        this.GoToInstallPage();
                    }
                    else
                    {
                        logger.Debug("Bootstrapper_DetectComplete Unsupported install display.");
                        this.ShutDownWithCancelCode();
                    }
                }
            }
            else if (this.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
            {
                // With Full display, the uninstall page waits for the user. With Embedded, the
                // uninstall is planned at once and reaches Apply through PlanComplete, with no
                // page shown.
                if (this.Bootstrapper.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                {
                    logger.Debug("Bootstrapper_DetectComplete Uninstall full");
                    this.GoToUninstallPage();
                }
                else if (this.Bootstrapper.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Embedded)
                {
                    logger.Debug("Bootstrapper_DetectComplete Uninstall embedded");
                    // Planning completes in PlanComplete, which starts Apply. ApplyComplete then
                    // quits directly, because the display is not Full.
                    this.Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
                }
                else
                {
                    // Like every other unsupported action and display, this quits with the cancel code.
                    logger.Debug("Bootstrapper_DetectComplete Unsupported uninstall display.");
                    this.ShutDownWithCancelCode();
                }
            }
            else
            {
                // Actions other than Install and Uninstall, such as Repair, are not handled and
                // quit with the cancel code.
                logger.Debug("Bootstrapper_DetectComplete Unsupported action.");
                this.ShutDownWithCancelCode();
            }
        }

        private void Bootstrapper_PlanBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanBeginEventArgs e)
        {
            logger.Debug("Bootstrapper_PlanBegin");
        }

        private void Bootstrapper_PlanComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs e)
        {
            logger.Debug("Bootstrapper_PlanComplete");

            // Apply starts as soon as planning finishes, whichever path called Plan, with
            // WindowHandle as the parent window.
            this.Bootstrapper.Engine.Apply(this.WindowHandle);
        }

        private void Bootstrapper_ApplyBegin(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyBeginEventArgs e)
        {
            logger.Debug("Bootstrapper_ApplyBegin");
        }

        private void Bootstrapper_ApplyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e)
        {
            logger.Debug(String.Format("Bootstrapper_ApplyComplete Action: {0}, Display: {1}, Restart: {2}, Status: {3}", this.Bootstrapper.Command.Action, this.Bootstrapper.Command.Display, e.Restart, e.Status));

            this.Status = e.Status;

            // Counts a restart already initiated as well as one only required; any other
            // ApplyRestart value gives false.
            this.RestartRequired = (e.Restart == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart.RestartRequired || e.Restart == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyRestart.RestartInitiated);

            this.AppliedAction = this.Bootstrapper.Command.Action;

            // Full-display install and uninstall stop on the finished page and leave quitting to
            // the window closing, which ends MireBex.Run's message loop. Every other combination,
            // such as an embedded uninstall, quits here with the apply status.
            if (this.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install && this.Bootstrapper.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                logger.Debug("Bootstrapper_ApplyComplete Install Full");
                this.GoToFinishedPage();
                return;
            }

            if (this.Bootstrapper.Command.Action == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall && this.Bootstrapper.Command.Display == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
            {
                logger.Debug("Bootstrapper_ApplyComplete Install Full");
                this.GoToFinishedPage();
                return;
            }

            logger.Debug("Bootstrapper_ApplyComplete Quit");
            // The Status set above becomes the engine's exit code for these runs.
            this.Bootstrapper.Engine.Quit(this.Status);
        }

        private void Bootstrapper_Shutdown(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ShutdownEventArgs e)
        {
            logger.Debug("Bootstrapper_Shutdown");

            // Without confirmation, the engine's own result is left unchanged, even when
            // RestartRequired is true.
            if (this.RestartConfirmed)
            {
                logger.Debug("Bootstrapper_Shutdown RestartConfirmed");
                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Restart;
            }
        }

        #endregion        
    }
}

/*
 * Acts as the WiX Burn bootstrapper application. Run logs the launch command and bundle variables,
 * and quits at once with the reboot-required code when resuming after a pending reboot. Otherwise
 * it creates the main window, starts detection and runs a WPF message loop on its own thread. That
 * thread's dispatcher is published as BootstrapperDispatcher, so engine callbacks on other threads
 * can marshal UI work onto it. When the loop ends, the engine quits with the status the main view
 * model recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NLog;

namespace MireBex
{
    public sealed class MireBex : BootstrapperApplication
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string BurnBundleVersionVariableName = "WixBundleVersion";
        private const string BurnBundleNameVariableName = "WixBundleName";
        private const string LicenseFileVariableName = "LicenseFile";

        /// <summary>
        /// Exit codes handed to Engine.Quit: user-exit for refused or cancelled runs,
        /// reboot-required when resuming with a reboot pending.
        /// </summary>
        public static readonly int ERROR_INSTALL_USEREXIT = 1602;
        public static readonly int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        public static Dispatcher BootstrapperDispatcher
        {
            get;
            private set;
        }

        public MainWindow RootView
        {
            get;
            private set;
        }

        /// <summary>
        /// Each of these reads the engine's string variable on every access.
        /// </summary>
        public string BundleName
        {
            get
            {
                return this.Engine.StringVariables[BurnBundleNameVariableName];
            }
        }

        public string BundleVersion
        {
            get
            {
                return this.Engine.StringVariables[BurnBundleVersionVariableName];
            }
        }

        public string LicenseFile
        {
            get
            {
                return this.Engine.StringVariables[LicenseFileVariableName];
            }
        }

        protected override void Run()
        {
            this.WaitForDebugger();

            logger.Debug("Working folder: " + Path.GetDirectoryName(this.GetType().Assembly.Location));
            logger.Debug("Command.Action: " + this.Command.Action);
            logger.Debug("Command.Display: " + this.Command.Display);
            logger.Debug("Command.Resume: " + this.Command.Resume);
            logger.Debug("BundleName: " + this.BundleName);
            logger.Debug("BundleVersion: " + this.BundleVersion);
            logger.Debug("LicenseFile: " + this.LicenseFile);            
            foreach(string arg in this.Command.GetCommandLineArgs())
            {
                logger.Debug("arg: '" + arg + "'");
            }

            this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Launching NordeTia installer.");

            // Resuming with a reboot pending skips detection and the window entirely, and exits
            // with the reboot-required code.
            if (this.Command.Resume == ResumeType.RebootPending)
            {
                // Don't bother sending an update message if we're quiet - the main engine is just going to
                // force the shutdown anyway.  It was going to prompt that we require a reboot, so let's not
                // bother with the additional prompt when we go down the reboot path anyway.
                if(this.Command.Display == Display.Passive || this.Command.Display == Display.Full)
                {
                     MessageBox.Show("A restart is required to complete the install. Please reboot your computer.", "Install", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                this.Engine.Quit(ERROR_SUCCESS_REBOOT_REQUIRED);
                return;
            }

            // Set before Detect, so engine callbacks arriving on other threads can marshal UI work
            // to this thread.
            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

            this.RootView = new MainWindow(this);

            // Closing the window ends Dispatcher.Run below, which is how a full-display run
            // reaches the final Quit.
            this.RootView.Closed += (sender, e) =>
            {
                BootstrapperDispatcher.InvokeShutdown();
            };

            // Detect returns before its events fire, so the MainViewModel handlers run while this
            // thread is inside Dispatcher.Run.
            this.Engine.Detect();

            // The window shows only in Passive and Full, but the message loop runs in every display,
            // so Run waits until the window closes or an engine handler quits.
            if(this.Command.Display == Display.Passive || this.Command.Display == Display.Full)
            {
                this.RootView.Show();
            }

            Dispatcher.Run();

            // Exits with the status stored by ApplyComplete, which stays zero if apply never
            // completed.
            this.Engine.Quit(RootView.ViewModel.Status);
        }

        /// <summary>
        /// Only an argument exactly equal to DEBUG triggers the wait. It polls once a second until
        /// a debugger attaches, then breaks into it.
        /// </summary>
        private void WaitForDebugger()
        {
            if (this.Command.GetCommandLineArgs().Contains("DEBUG"))
            {
                this.Engine.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Waiting for debugger to be attached...");
                while (!System.Diagnostics.Debugger.IsAttached)
                {
                    Thread.Sleep(1000);
                }
                System.Diagnostics.Debugger.Break();
            }
        }
    }
}

/*
 * Loads the license text for the license page and enables the install command only once the
 * license is accepted. The constructor reads an RTF file beside the running assembly into a
 * FlowDocument. When that file is absent, it uses a one-line placeholder instead. Accepting sets
 * CanGoToNextPage, which is the install command's enable condition. Running the command switches
 * to the progress page and asks the engine to plan an install.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NLog;
using System.Reflection;
using System.Windows.Documents;

namespace MireBex.Views.Pages.LicensePage
{
    public sealed class LicensePageViewModel : PageViewModel
    {
        private FlowDocument licenseDocument;
        private bool isLicenseAccepted;
        private DelegateCommand<object> installCommand;

        public LicensePageViewModel() : this(null)
        {
        }

        public LicensePageViewModel(MainViewModel mainViewModel) : base(mainViewModel)
        {
            // The file is looked up in the directory of the executing assembly, not in the working
            // directory.
            string licenseFilePath = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "Software_License_Terms_and_Conditions.rtf");

            logger.Debug($"LicenseDocument path: {licenseFilePath}");

            // When the file is missing, a placeholder paragraph is shown and loading is skipped.
            if (!System.IO.File.Exists(licenseFilePath))
            {
                FlowDocument flowDocument = new FlowDocument();
                flowDocument.Blocks.Add(new Paragraph(new Run("No license.")));
                this.LicenseDocument = flowDocument;
                return;
            }

            using (System.IO.FileStream fileStream = System.IO.File.OpenRead(licenseFilePath))
            {
                FlowDocument flowDocument = new FlowDocument();
                // The range spans the whole empty document, so Load fills it with the parsed RTF.
                // The stream is closed when the using block ends.
                TextRange range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                range.Load(fileStream, System.Windows.DataFormats.Rtf);
                this.LicenseDocument = flowDocument;
            }
        }

        public FlowDocument LicenseDocument
        {
            get
            {
                return this.licenseDocument;
            }

            set
            {
                if (this.licenseDocument != value)
                {
                    this.licenseDocument = value;
                    OnPropertyChanged("LicenseDocument");
                }
            }
        }

        public bool IsLicenseAccepted
        {
            get
            {
                return this.isLicenseAccepted;
            }

            set
            {
                if (this.isLicenseAccepted != value)
                {
                    this.isLicenseAccepted = value;
                    // Acceptance and CanGoToNextPage are kept equal. OnExecuteChanged below lets
                    // bound controls re-query CanExecuteInstallCommand.
                    this.CanGoToNextPage = value;
                    OnPropertyChanged("IsLicenseAccepted");
                    this.installCommand.OnExecuteChanged();
                }
            }
        }

        public DelegateCommand<object> InstallCommand
        {
            get
            {
                return this.installCommand ?? (this.installCommand = new DelegateCommand<object>(
                    args =>
                    {
                        this.ExecuteInstallCommand(args);
                    },
                    args =>
                    {
                        return this.CanExecuteInstallCommand(args);
                    }));
            }
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private void ExecuteInstallCommand(object args)
        {
            logger.Debug("ExecuteInstallCommand");
            // The page switch happens before planning is requested from the engine.
            this.MainViewModel.GoToPage(PageType.ProgressPage);
            this.MainViewModel.Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        private bool CanExecuteInstallCommand(object args)
        {
            return this.CanGoToNextPage;
        }
    }
}

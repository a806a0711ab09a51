/*
 * Named values for the pages the user interface can show and for version comparison results.
 */
namespace MireBex
{
    public enum PageType
    {
        None,
        LicensePage,
        ProgressPage,
        FinishedPage,
        UninstallPage
    }

    public enum VersionStatus
    {
        None,
        OlderInstalled,
        Current,
        NewerInstalled
    }
}

/*
 * Names how an export ended: no error, or the step that failed.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model
{
    public enum ExportErrorCode
    {
        NoError,
        AuthenticationFailed,
        ArchiveExportFailed,
        GetExportDataFailed,
        FinalizeExportFailed
    }
}

namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model
{
    /// <summary>
    /// Result of a TseApiAsync workflow, i.e. of several TSE calls in a row.
    /// </summary>
    public enum WorkflowErrorCode
    {
        NoError,
        ChallengeFailed,
        AuthenticationFailed,
        RegisterSecretKeyFailed,
        UpdateTimeFailed
    }
}

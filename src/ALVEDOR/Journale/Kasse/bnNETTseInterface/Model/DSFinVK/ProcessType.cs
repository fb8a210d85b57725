namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.DSFinVK
{
    /// <summary>
    /// Process types of the DSFinV-K; the TSE is given the name with its version, e.g. Kassenbeleg-V1.
    /// </summary>
    public enum ProcessType
    {
        Kassenbeleg
    }
}

namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.DSFinVK.Arten.Enums
{
    /// <summary>
    /// Kinds of transaction of a Kassenbeleg.
    /// </summary>
    public enum Transaktionstyp
    {
        Kasseninterner_Vorgang
    }
}

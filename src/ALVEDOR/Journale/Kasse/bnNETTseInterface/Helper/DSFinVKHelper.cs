namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.DSFinVK.Arten.Enums;

    public static class DSFinVKHelper
    {
        /// <summary>
        /// The process data of a Kassenbeleg-V1 with zero amounts: the kind of transaction, the
        /// gross amounts of the five VAT rates and the payments, separated by "^".
        /// </summary>
        public static string BuildProcessDataForKassenbeleg(Transaktionstyp transaktionstyp)
        {
            var vorgangstyp = transaktionstyp == Transaktionstyp.Kasseninterner_Vorgang ? "AVSonstige" : transaktionstyp.ToString();
            return $"{vorgangstyp}^0.00_0.00_0.00_0.00_0.00^0.00:Bar";
        }
    }
}

namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using ALVEDOR.Common.bnNETBasis;
    using ALVEDOR.Connector.bnNETLizenz;

    public static class LizenzHelper
    {
        /// <summary>
        /// Asks the suite's licence whether the TSE module is licensed.
        /// </summary>
        public static bool IsTseLicensed()
        {
            return ((Lizenzierung)clsBnNETInit.Lizenzierung).IstModulLizenziert("TSE");
        }
    }
}

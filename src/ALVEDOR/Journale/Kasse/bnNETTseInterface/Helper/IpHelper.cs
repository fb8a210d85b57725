namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using System.Linq;

    public static class IpHelper
    {
        /// <summary>
        /// True for a dotted IPv4 address: four numbers from 0 to 255 of at most three digits.
        /// </summary>
        public static bool IpAdresseGueltig(string ipAdresse)
        {
            var teile = (ipAdresse ?? string.Empty).Split('.');
            return teile.Length == 4 && teile.All(t => t.Length >= 1 && t.Length <= 3 && t.All(c => c >= '0' && c <= '9') && int.Parse(t) <= 255);
        }
    }
}

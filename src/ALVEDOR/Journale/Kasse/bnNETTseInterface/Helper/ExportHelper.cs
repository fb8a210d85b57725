namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using System;
    using System.IO;

    public static class ExportHelper
    {
        /// <summary>
        /// Writes the TAR archive exported from the TSE to targetPath. Returns null on success,
        /// else the error text to show.
        /// </summary>
        public static string ArchiviereExportierteDaten(string targetPath, byte[] exportData, string tseIp)
        {
            if (exportData == null || exportData.Length == 0)
                return $"Die TSE {tseIp} hat keine Exportdaten geliefert.";

            try
            {
                File.WriteAllBytes(targetPath, exportData);
                return null;
            }
            catch (Exception ex)
            {
                return $"Die Exportdaten der TSE {tseIp} konnten nicht nach {targetPath} geschrieben werden: {ex.Message}";
            }
        }
    }
}

/*
 * Keeps the TSE assignments of this PC and installation as one XML list of ZuordnungEintrag. Reads
 * deserialise the whole file through Lesen. Every change goes through Aendern, which reads the
 * list, picks one entry with a search delegate, applies a change delegate and rewrites the whole
 * file. Entries are found by IP and PC name, and the file is the only state, so nothing is cached
 * between calls.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Config
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using ALVEDOR.Basics.Logging;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Config;

    /// <summary>
    /// Keeps the configuration in the XML file "&lt;PC name&gt;_&lt;installation serial&gt;.xml" in the
    /// folder of the setting TseConfigOrdner (default: the program's folder). Every call reads the
    /// file afresh and every change writes it at once, since several instances may work on it.
    /// </summary>
    public class ConfigManager : IConfigManager
    {
        /// <summary>
        /// Names the root element Zuordnungen; with the XmlAttribute on Kasse this fixes the file's
        /// layout.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<ZuordnungEintrag>), new XmlRootAttribute("Zuordnungen"));

        private readonly NlogBasedLogger _logger;

        public ConfigManager(NlogBasedLogger logger)
        {
            _logger = logger;
        }

        public string GetCurrentPcName()
        {
            return Environment.MachineName;
        }

        public string GetBnWinSerialNo()
        {
            return ConfigurationManager.AppSettings["BnWinSeriennummer"];
        }

        public List<KeyValuePair<int, Zuordnung>> GetZuordnungen()
        {
            // Unlike changes, errors while reading are not caught here and reach the caller.
            return Lesen().Select(e => new KeyValuePair<int, Zuordnung>(e.Kasse, e.Zuordnung)).ToList();
        }

        public KeyValuePair<int, Zuordnung> GetZuordnungByIpAdress(string ipAdresse, string deviceName)
        {
            var eintrag = Suchen(Lesen(), ipAdresse, deviceName);
            // No match gives default, whose key 0 equals the single-register key, so callers must
            // test Value for null.
            return eintrag == null ? default : new KeyValuePair<int, Zuordnung>(eintrag.Kasse, eintrag.Zuordnung);
        }

        public void AddUnassignedTse(string ipAdresse, string deviceName)
        {
            // An existing entry is reused, so a TSE is never listed twice; the file is rewritten
            // either way, and a missing file is created.
            Aendern(liste =>
            {
                var eintrag = Suchen(liste, ipAdresse, deviceName);
                // New TSEs start with key -1, unassigned.
                if (eintrag == null)
                    liste.Add(eintrag = new ZuordnungEintrag { Kasse = -1, Zuordnung = new Zuordnung { IpAdresse = ipAdresse, DeviceName = deviceName } });
                return eintrag;
            }, (liste, eintrag) => { });
        }

        public void AddSerialNoToZuordnungByIp(string ipAdresse, string serialNo, string deviceName)
        {
            // The result of Aendern is dropped, so a missing entry goes unnoticed.
            Aendern(ipAdresse, deviceName, (liste, eintrag) => eintrag.Zuordnung.SerialNo = serialNo);
        }

        public void RemoveZuordnungByIpAdress(string ipAdresse, string deviceName)
        {
            Aendern(ipAdresse, deviceName, (liste, eintrag) => liste.Remove(eintrag));
        }

        public bool SetPinsByIpAdress(string ipAdresse, string adminPin, string timeAdminPin, string puk, string deviceName)
        {
            return Aendern(ipAdresse, deviceName, (liste, eintrag) => eintrag.Zuordnung.Pins = new Pins { AdminPin = adminPin, TimeAdminPin = timeAdminPin, Puk = puk });
        }

        public bool ClearPinsByIpAdress(string ipAdresse, string deviceName)
        {
            // Replaces the PINs with an empty set whose values are all null.
            return Aendern(ipAdresse, deviceName, (liste, eintrag) => eintrag.Zuordnung.Pins = new Pins());
        }

        public void UnassignTseByIp(string ipAdresse, string deviceName)
        {
            Aendern(ipAdresse, deviceName, (liste, eintrag) => eintrag.Kasse = -1);
        }

        public bool ChangeDeviceNameForTse(string ipAdresse, string oldDeviceName, string newDeviceName)
        {
            return Aendern(ipAdresse, oldDeviceName, (liste, eintrag) => eintrag.Zuordnung.DeviceName = newDeviceName);
        }

        /// <summary>
        /// Fills the PC name of the entry of that register and IP that has none yet.
        /// </summary>
        public bool SetDeviceNameForTseByIpAndKey(int key, string ipAdresse, string deviceName)
        {
            // Changes only the first entry of that register and exact IP whose name is empty or
            // whitespace; if there is none, the result is false.
            return Aendern(liste => liste.FirstOrDefault(e => e.Kasse == key && e.Zuordnung?.IpAdresse == ipAdresse && string.IsNullOrWhiteSpace(e.Zuordnung.DeviceName)),
                (liste, eintrag) => eintrag.Zuordnung.DeviceName = deviceName);
        }

        private string DateiPfad()
        {
            var ordner = ConfigurationManager.AppSettings["TseConfigOrdner"];
            if (string.IsNullOrEmpty(ordner))
                ordner = AppDomain.CurrentDomain.BaseDirectory;

            // For PC KASSE1 and serial 123 the file is KASSE1_123.xml; with no serial setting it
            // becomes KASSE1_.xml.
            return Path.Combine(ordner, $"{GetCurrentPcName()}_{GetBnWinSerialNo()}.xml");
        }

        private List<ZuordnungEintrag> Lesen()
        {
            var pfad = DateiPfad();
            // A missing file reads as an empty list, so lookups find nothing and changes other
            // than AddUnassignedTse return false.
            if (!File.Exists(pfad))
                return new List<ZuordnungEintrag>();

            using (var stream = File.OpenRead(pfad))
            {
                return (List<ZuordnungEintrag>)Serializer.Deserialize(stream);
            }
        }

        private static ZuordnungEintrag Suchen(List<ZuordnungEintrag> liste, string ipAdresse, string deviceName)
        {
            // The IP must match exactly and the name ignoring case; entries without a Zuordnung
            // are skipped, and two null names count as equal.
            return liste.FirstOrDefault(e => e.Zuordnung?.IpAdresse == ipAdresse && string.Equals(e.Zuordnung.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase));
        }

        private bool Aendern(string ipAdresse, string deviceName, Action<List<ZuordnungEintrag>, ZuordnungEintrag> aenderung)
        {
            return Aendern(liste => Suchen(liste, ipAdresse, deviceName), aenderung);
        }

        /// <summary>
        /// Reads the file, applies the change to the entry found and writes the file. False when
        /// the entry is missing or on an error, which is logged.
        /// </summary>
        private bool Aendern(Func<List<ZuordnungEintrag>, ZuordnungEintrag> suche, Action<List<ZuordnungEintrag>, ZuordnungEintrag> aenderung)
        {
            try
            {
                var liste = Lesen();
                var eintrag = suche(liste);
                if (eintrag == null)
                    return false;

                aenderung(liste, eintrag);
                // File.Create truncates the file, and the complete changed list is written back.
                using (var stream = File.Create(DateiPfad()))
                {
                    Serializer.Serialize(stream, liste);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any error, in reading, in the delegates or in writing, is logged and reported as
                // false.
                _logger.Error(ex, "Die TSE-Konfiguration konnte nicht geändert werden.");
                return false;
            }
        }
    }

    /// <summary>
    /// An entry of the configuration file: the register key and the TSE.
    /// </summary>
    public class ZuordnungEintrag
    {
        [XmlAttribute]
        public int Kasse { get; set; }

        public Zuordnung Zuordnung { get; set; }
    }
}

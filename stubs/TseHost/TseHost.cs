// Stand-in for the TSE devices and their TSE host (the network program through which the registers
// reach a TSE), since no device is here. It listens on 127.0.0.1 only, serves the device names it
// is started with, answers the functions the program calls, and keeps each device's state in a
// JSON file "<device name>.json" in its folder. The self-test flag is not kept across starts.
//   TseHost.exe [--port 8009] [--ordner <folder>] [--geraet <device name>]...
namespace TseHost
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 8009;
            var ordner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Geraete");
            var geraete = new List<string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--ordner": ordner = args[i + 1]; break;
                    case "--geraet": geraete.Add(args[i + 1]); break;
                }
            }

            if (geraete.Count == 0)
                geraete.Add(Environment.MachineName);

            new TseHostServer(port, ordner, geraete).Start();
            Console.WriteLine($"TSE-Host auf 127.0.0.1:{port}, Geräte: {string.Join(", ", geraete)}, Ordner: {ordner}");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// State of one device, as kept in its JSON file.
    /// </summary>
    public class Geraet
    {
        public string serialNumber = Guid.NewGuid().ToString("N").ToUpperInvariant();
        public string state = "UNINITIALIZED";
        public string puk;
        public string adminPin;
        public string timeAdminPin;
        public string secret = "EPSONKEY";
        public int pinFehlversuche;
        public bool hasValidTime;
        public string admin;
        public List<string> timeAdmins = new List<string>();
        public Dictionary<string, string> challenges = new Dictionary<string, string>();
        public List<string> registeredClients = new List<string>();
        public Dictionary<string, List<long>> startedTransactions = new Dictionary<string, List<long>>();
        public long signatureCounter;
        public DateTime certificateExpirationDate = DateTime.UtcNow.Date.AddYears(5);
        public string softwareVersion = "1.0.0";
        public string hardwareVersion = "1.0";
        public List<JObject> log = new List<JObject>();
    }

    public class TseHostServer
    {
        private const string Ok = "EXECUTION_OK";
        private const string KeinAdmin = "OTHER_ERROR_UNAUTHENTICATED_ADMIN_USER";
        private const string KeinTimeAdmin = "OTHER_ERROR_UNAUTHENTICATED_TIME_ADMIN_USER";
        private const long Signaturen = 20000000;
        private const int ExportTeil = 16384;

        private readonly int _port;
        private readonly string _ordner;
        private readonly HashSet<string> _geraete;
        private readonly HashSet<string> _selbstGetestet = new HashSet<string>();
        private readonly Dictionary<string, MemoryStream> _exporte = new Dictionary<string, MemoryStream>();
        private readonly object _sperre = new object();
        private TcpListener _listener;

        public TseHostServer(int port, string ordner, IEnumerable<string> geraete)
        {
            _port = port;
            _ordner = ordner;
            _geraete = new HashSet<string>(geraete);
        }

        public void Start()
        {
            Directory.CreateDirectory(_ordner);
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = _listener.AcceptTcpClient();
                        new Thread(() => Bedienen(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Bedienen(TcpClient client)
        {
            try
            {
                using (client)
                {
                    var stream = new BufferedStream(client.GetStream());
                    var offen = new HashSet<string>();
                    Schreiben(stream, new XElement("connect", new XElement("data", new XElement("client_id", Guid.NewGuid().ToString("N")), new XElement("protocol_version", 2))));
                    XElement nachricht;
                    while ((nachricht = Lesen(stream)) != null)
                    {
                        var name = (string)nachricht.Element("device_id");
                        switch (nachricht.Name.LocalName)
                        {
                            case "open_device":
                                var code = _geraete.Contains(name) ? "OK" : "DEVICE_NOT_FOUND";
                                if (code == "OK")
                                    offen.Add(name);
                                Schreiben(stream, new XElement("open_device", new XElement("device_id", name), new XElement("code", code)));
                                break;
                            case "close_device":
                                offen.Remove(name);
                                Schreiben(stream, new XElement("close_device", new XElement("device_id", name), new XElement("code", "OK")));
                                break;
                            case "device_data":
                                var data = offen.Contains(name)
                                    ? new XElement("data", new XElement("type", "operateresult"), new XElement("success", true), new XElement("code", "SUCCESS"),
                                        new XElement("resultdata", Ausfuehren(name, JObject.Parse((string)nachricht.Element("data").Element("requestdata"))).ToString(Formatting.None)))
                                    : new XElement("data", new XElement("type", "operateresult"), new XElement("success", false), new XElement("code", "DEVICE_NOT_OPEN"));
                                Schreiben(stream, new XElement("device_data", new XElement("device_id", name), data));
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void Schreiben(Stream stream, XElement nachricht)
        {
            var bytes = Encoding.UTF8.GetBytes(nachricht.ToString(SaveOptions.DisableFormatting) + "\0");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static XElement Lesen(Stream stream)
        {
            var nachricht = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) > 0)
                nachricht.WriteByte((byte)b);

            return b < 0 ? null : XElement.Parse(Encoding.UTF8.GetString(nachricht.ToArray()));
        }

        /// <summary>
        /// Runs one function on the device's state, read from and written back to its file.
        /// </summary>
        private JObject Ausfuehren(string name, JObject request)
        {
            var function = (string)request["function"];
            var input = request["input"] as JObject ?? new JObject();
            lock (_sperre)
            {
                var pfad = Path.Combine(_ordner, name + ".json");
                var geraet = File.Exists(pfad) ? JsonConvert.DeserializeObject<Geraet>(File.ReadAllText(pfad)) : new Geraet();
                var output = new JObject();
                var result = Funktion(name, geraet, function, input, output);
                File.WriteAllText(pfad, JsonConvert.SerializeObject(geraet, Formatting.Indented));
                return new JObject { ["result"] = result, ["function"] = function, ["output"] = output };
            }
        }

        private string Funktion(string name, Geraet g, string function, JObject input, JObject output)
        {
            var clientId = (string)input["clientId"];
            var angemeldet = g.admin != null || g.timeAdmins.Count > 0;
            // No function here checks the self-test flag, a valid time or the DECOMMISSIONED
            // state, unlike a real TSE, which refuses transactions until its self-test has passed
            // and its time is set, and refuses them after decommissioning.
            switch (function)
            {
                case "GetStorageInfo":
                    output["tseInformation"] = new JObject
                    {
                        ["serialNumber"] = g.serialNumber,
                        ["tseInitializationState"] = g.state,
                        ["hasPassedSelfTest"] = _selbstGetestet.Contains(name),
                        ["hasValidTime"] = g.hasValidTime,
                        ["isTSEUnlocked"] = g.state == "INITIALIZED",
                        ["startedTransactions"] = g.startedTransactions.Values.Sum(l => l.Count),
                        ["remainingSignatures"] = Signaturen - g.signatureCounter,
                        ["registeredClients"] = g.registeredClients.Count,
                        ["certificateExpirationDate"] = g.certificateExpirationDate,
                        ["softwareVersion"] = g.softwareVersion,
                        ["hardwareVersion"] = g.hardwareVersion
                    };
                    return Ok;
                case "SetUp":
                    if (g.state != "UNINITIALIZED")
                        return "OTHER_ERROR_TSE_ALREADY_SET_UP";
                    g.puk = (string)input["puk"];
                    g.adminPin = (string)input["adminPin"];
                    g.timeAdminPin = (string)input["timeAdminPin"];
                    g.state = "INITIALIZED";
                    return Protokoll(g, function, null, output);
                case "RunTSESelfTest":
                    _selbstGetestet.Add(name);
                    return Ok;
                case "GetChallenge":
                    output["challenge"] = g.challenges[(string)input["userId"]] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                    return Ok;
                case "AuthenticateUserForAdmin":
                    return Anmelden(g, (string)input["userId"], g.adminPin, input, output, id => g.admin = id);
                case "AuthenticateUserForTimeAdmin":
                    return Anmelden(g, clientId, g.timeAdminPin, input, output, id => g.timeAdmins.Add(id));
                case "RegisterSecretKey":
                    if (g.admin == null)
                        return KeinAdmin;
                    if (((string)input["secretKey"])?.Length != 8)
                        return "OTHER_ERROR_PARAMETER_SYNTAX";
                    g.secret = (string)input["secretKey"];
                    return Ok;
                case "UpdateTime":
                    var userId = (string)input["userId"];
                    if (userId != g.admin && !g.timeAdmins.Contains(userId))
                        return KeinTimeAdmin;
                    g.hasValidTime = true;
                    return Protokoll(g, function, new JObject { ["userId"] = userId, ["newDateTime"] = input["newDateTime"] }, output);
                case "DisableSecureElement":
                    if (g.admin == null)
                        return KeinAdmin;
                    g.state = "DECOMMISSIONED";
                    return Protokoll(g, function, null, output);
                case "DeregisterClient":
                    if (g.admin == null)
                        return KeinAdmin;
                    if (!g.registeredClients.Remove(clientId))
                        return "TSE1_ERROR_CLIENT_NOT_REGISTERED";
                    g.startedTransactions.Remove(clientId);
                    return Protokoll(g, function, new JObject { ["clientId"] = clientId }, output);
                case "GetRegisteredClientList":
                    if (g.admin == null)
                        return KeinAdmin;
                    output["registeredClientIdList"] = new JArray(g.registeredClients);
                    return Ok;
                case "GetStartedTransactionList":
                    if (!angemeldet)
                        return KeinTimeAdmin;
                    output["startedTransactionNumberList"] = new JArray(g.startedTransactions.TryGetValue(clientId, out var offen) ? offen : new List<long>());
                    return Ok;
                case "FinishTransaction":
                    if (!g.timeAdmins.Contains(clientId))
                        return KeinTimeAdmin;
                    if (!g.registeredClients.Contains(clientId))
                        return "TSE1_ERROR_CLIENT_NOT_REGISTERED";
                    var nummer = (long)input["transactionNumber"];
                    // Nothing here adds to startedTransactions, and StartTransaction gets
                    // OTHER_ERROR_UNKNOWN_FUNCTION, so this succeeds only for numbers already in
                    // the device's JSON file, unlike a real TSE, where FinishTransaction ends a
                    // transaction begun with StartTransaction.
                    if (!g.startedTransactions.TryGetValue(clientId, out var gestartet) || !gestartet.Remove(nummer))
                        return "TSE1_ERROR_TRANSACTION_NOT_STARTED";
                    var ergebnis = Protokoll(g, function, new JObject { ["clientId"] = clientId, ["transactionNumber"] = nummer, ["processType"] = input["processType"], ["processData"] = input["processData"] }, output);
                    using (var sha = SHA256.Create())
                    {
                        // This is a SHA-256 hash of the serial number and the new log record, not
                        // a signature made with a device key and certificate as a real TSE gives.
                        output["signature"] = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(g.serialNumber + g.log.Last())));
                    }

                    return ergebnis;
                case "SetUpForPrinter":
                    if (g.admin == null)
                        return KeinAdmin;
                    var druckerId = "EPSON" + g.serialNumber.Substring(0, 8);
                    if (!g.registeredClients.Contains(druckerId))
                        g.registeredClients.Add(druckerId);
                    return Protokoll(g, function, new JObject { ["clientId"] = druckerId }, output);
                case "ArchiveExport":
                    if (g.timeAdmins.Count == 0)
                        return KeinTimeAdmin;
                    // The archive holds only the JSON log records, unlike a real TSE export, which
                    // holds the signed log messages in their binary format together with the
                    // certificates.
                    _exporte[name] = new MemoryStream(Tar(g.log));
                    return Ok;
                case "GetExportData":
                    if (g.timeAdmins.Count == 0)
                        return KeinTimeAdmin;
                    if (!_exporte.TryGetValue(name, out var export))
                        return "OTHER_ERROR_NO_EXPORT_STARTED";
                    var teil = new byte[ExportTeil];
                    var laenge = export.Read(teil, 0, teil.Length);
                    output["exportData"] = Convert.ToBase64String(teil, 0, laenge);
                    output["exportStatus"] = export.Position < export.Length ? "EXPORT_INCOMPLETE" : "EXPORT_COMPLETE";
                    return Ok;
                case "FinalizeExport":
                    if (g.timeAdmins.Count == 0)
                        return KeinTimeAdmin;
                    if (!_exporte.Remove(name))
                        return "OTHER_ERROR_NO_EXPORT_STARTED";
                    if ((bool?)input["deleteData"] == true)
                        g.log.Clear();
                    return Ok;
                default:
                    return "OTHER_ERROR_UNKNOWN_FUNCTION";
            }
        }

        /// <summary>
        /// The hash must be Base64(SHA-256(challenge + shared secret)) for the challenge last given
        /// to that user; then the PIN must fit.
        /// </summary>
        private static string Anmelden(Geraet g, string userId, string pin, JObject input, JObject output, Action<string> anmelden)
        {
            string erwartet = null;
            if (userId != null && g.challenges.TryGetValue(userId, out var challenge))
            {
                g.challenges.Remove(userId);
                using (var sha = SHA256.Create())
                {
                    erwartet = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(challenge + g.secret)));
                }
            }

            if (erwartet == null || erwartet != (string)input["hash"])
                return "OTHER_ERROR_HOST_AUTHENTICATION_FAILED";

            var richtig = pin != null && pin == (string)input["pin"];
            // Failed PINs are only counted here: after three failures the right PIN still works
            // and resets the count to 0, unlike a real TSE, which blocks the PIN until it is
            // unblocked with the PUK.
            g.pinFehlversuche = richtig ? 0 : g.pinFehlversuche + 1;
            output["authenticationResult"] = richtig ? "AUTHENTICATION_OK" : "AUTHENTICATION_FAILED";
            output["remainingRetries"] = Math.Max(0, 3 - g.pinFehlversuche);
            if (!richtig)
                return "TSE1_ERROR_AUTHENTICATION_FAILED";

            anmelden(userId);
            return Ok;
        }

        /// <summary>
        /// Signs a log record of the function and keeps it for the export.
        /// </summary>
        private static string Protokoll(Geraet g, string function, JObject daten, JObject output)
        {
            var eintrag = daten ?? new JObject();
            eintrag["function"] = function;
            eintrag["logTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            eintrag["signatureCounter"] = ++g.signatureCounter;
            g.log.Add(eintrag);
            output["logTime"] = eintrag["logTime"];
            output["signatureCounter"] = g.signatureCounter;
            return Ok;
        }

        /// <summary>
        /// A ustar archive with one file a log record.
        /// </summary>
        private static byte[] Tar(List<JObject> log)
        {
            var tar = new MemoryStream();
            foreach (var eintrag in log)
            {
                var inhalt = Encoding.UTF8.GetBytes(eintrag.ToString());
                var kopf = new byte[512];
                void Feld(int position, string text) => Encoding.ASCII.GetBytes(text, 0, text.Length, kopf, position);
                Feld(0, $"Log-{(long)eintrag["signatureCounter"]:D6}_{(string)eintrag["function"]}.json");
                Feld(100, "0000644");
                Feld(108, "0000000");
                Feld(116, "0000000");
                Feld(124, Convert.ToString(inhalt.Length, 8).PadLeft(11, '0'));
                Feld(136, Convert.ToString(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 8).PadLeft(11, '0'));
                Feld(148, "        ");
                Feld(156, "0");
                Feld(257, "ustar");
                Feld(263, "00");
                Feld(148, Convert.ToString(kopf.Sum(b => (int)b), 8).PadLeft(6, '0') + "\0 ");
                tar.Write(kopf, 0, kopf.Length);
                tar.Write(inhalt, 0, inhalt.Length);
                tar.Write(new byte[(512 - inhalt.Length % 512) % 512], 0, (512 - inhalt.Length % 512) % 512);
            }

            tar.Write(new byte[1024], 0, 1024);
            return tar.ToArray();
        }
    }
}

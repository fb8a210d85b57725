/*
 * Talks to a TSE through its host over TCP. Every public method runs on a pool thread and ends in
 * Aufrufen. For each call Aufrufen connects, drops the host's first message and opens the device.
 * It then sends the function and input as JSON inside an XML device_data message, turns the reply
 * into a TseResponse and closes the device. Login flows fetch a challenge, answer it with a hash
 * over challenge and secret, then send their follow-up calls from the same pool thread. InitApi
 * must run first, because every call reads the IP, device name and failure setting it stores.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Api
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Inputs.Transaction;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Configuration;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Information;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Transaction;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Speaks to a TSE through its TSE host: TCP to the TSE's IP (port from the setting TsePort,
    /// default 8009), the device opened under the PC name it is attached to, one XML message per
    /// step, each ended by a NUL byte, the TSE function as JSON inside. Every call runs on a pool
    /// thread in a connection of its own, so a caller may wait for it on the UI thread.
    /// </summary>
    public class TseApiAsync
    {
        /// <summary>
        /// The only result Ok accepts; any other text, null included, counts as failure.
        /// </summary>
        private const string ExecutionOk = "EXECUTION_OK";
        /// <summary>
        /// Result when the host cannot be reached or the exchange breaks off; also the reason kept
        /// when open failures stick.
        /// </summary>
        private const string NichtErreichbar = "TSE_NOT_REACHABLE";
        private const string AdminUserId = "Administrator";
        private const string ExportClientId = "TSEAdministration";
        /// <summary>
        /// Secret of a TSE not yet set up, used only for the first admin login; later logins hash
        /// with SecretKey, which that flow registers.
        /// </summary>
        private const string SecretNeueTse = "EPSONKEY";
        private const string SecretKey = "bnTse#01";
        /// <summary>
        /// The wait on ConnectAsync gives up after this many milliseconds.
        /// </summary>
        private const int VerbindungsTimeoutMs = 3000;
        /// <summary>
        /// Used as the socket's receive timeout and also sent to the host inside each device_data
        /// request.
        /// </summary>
        private const int AntwortTimeoutMs = 10000;

        private string _tseIp;
        private string _deviceName;
        private bool _oeffnenFehlerBehalten;
        /// <summary>
        /// Non-null only after an open failed while _oeffnenFehlerBehalten was set; Aufrufen then
        /// returns it without connecting.
        /// </summary>
        private string _oeffnenFehler;

        /// <summary>
        /// With oeffnenFehlerBehalten, once the device could not be opened, every further call of
        /// this instance fails at once with the same reason instead of trying again.
        /// </summary>
        public void InitApi(string tseIp, string deviceName, bool oeffnenFehlerBehalten)
        {
            _tseIp = tseIp;
            _deviceName = deviceName;
            _oeffnenFehlerBehalten = oeffnenFehlerBehalten;
            // Clearing the kept failure lets a new InitApi try the device again.
            _oeffnenFehler = null;
        }

        public Task<StorageInfo> GetStorageInfo() => Task.Run(() => Ausgabe<StorageInfo>(Aufrufen("GetStorageInfo", null)));

        /// <summary>
        /// The anonymous object's property names become the JSON input names: puk, adminPin and
        /// timeAdminPin.
        /// </summary>
        public Task<TseResponse> SetUp(string puk, string adminPin, string timeAdminPin) => Ausfuehren("SetUp", new { puk, adminPin, timeAdminPin });

        public Task<TseResponse> RunTSESelfTest() => Ausfuehren("RunTSESelfTest", null);

        /// <summary>
        /// Admin login with the shared secret of a new TSE, then the library's own secret is set.
        /// </summary>
        public Task<WorkflowErrorCode> DoFirstLoginAndSetSecret(string adminPin) => Task.Run(() =>
        {
            // The admin login must succeed before the secret is registered; its error code is
            // passed on unchanged.
            var ergebnis = Anmelden(AdminUserId, adminPin, SecretNeueTse, false);
            if (ergebnis != WorkflowErrorCode.NoError)
                return ergebnis;

            return Ok(Aufrufen("RegisterSecretKey", new { secretKey = SecretKey })) ? WorkflowErrorCode.NoError : WorkflowErrorCode.RegisterSecretKeyFailed;
        });

        public Task<WorkflowErrorCode> StartWorkflowForClientRegistration(string adminPin) => Task.Run(() => Anmelden(AdminUserId, adminPin, SecretKey, false));

        public Task<TseResponse> UpdateTime(string userId) => Task.Run(() => AktualisiereZeit(userId));

        public Task<TseResponse> DisableSecureElement() => Ausfuehren("DisableSecureElement", null);

        public Task<TseResponse> DeregisterClient(string clientId) => Ausfuehren("DeregisterClient", new { clientId });

        public Task<RegisteredClientList> GetRegisteredClientList() => Task.Run(() => Ausgabe<RegisteredClientList>(Aufrufen("GetRegisteredClientList", null)));

        public Task<StartedTransactionList> GetStartedTransactionList(string clientId) => Task.Run(() => Ausgabe<StartedTransactionList>(Aufrufen("GetStartedTransactionList", new { clientId })));

        public Task<TseResponse> FinishTransaction(string clientId, long transactionNumber, string processData, string processType, string additionalData)
        {
            return Ausfuehren("FinishTransaction", new FinishTransactionInput { clientId = clientId, transactionNumber = transactionNumber, processData = processData, processType = processType, additionalData = additionalData });
        }

        public Task<TseResponse> SetUpForPrinter() => Ausfuehren("SetUpForPrinter", null);

        /// <summary>
        /// Time-admin login of the client, then the TSE's time is set for it.
        /// </summary>
        public Task<WorkflowErrorCode> StartWorkflowForRecordingTransactions(string clientId, string timeAdminPin) => Task.Run(() =>
        {
            var ergebnis = Anmelden(clientId, timeAdminPin, SecretKey, true);
            if (ergebnis != WorkflowErrorCode.NoError)
                return ergebnis;

            // UpdateTime is sent only after a successful time-admin login; otherwise the login's
            // code is returned.
            return Ok(AktualisiereZeit(clientId)) ? WorkflowErrorCode.NoError : WorkflowErrorCode.UpdateTimeFailed;
        });

        /// <summary>
        /// Time-admin login, then the TSE's TAR archive is exported part by part.
        /// </summary>
        public Task<KeyValuePair<ExportErrorCode, byte[]>> Export(string timeAdminPin) => Task.Run(() =>
        {
            // The export logs in as time admin under ExportClientId, so timeAdminPin must be that
            // client's PIN.
            if (Anmelden(ExportClientId, timeAdminPin, SecretKey, true) != WorkflowErrorCode.NoError)
                return new KeyValuePair<ExportErrorCode, byte[]>(ExportErrorCode.AuthenticationFailed, null);

            if (!Ok(Aufrufen("ArchiveExport", null)))
                return new KeyValuePair<ExportErrorCode, byte[]>(ExportErrorCode.ArchiveExportFailed, null);

            // Collects the decoded chunks in arrival order; only a complete export is returned.
            var daten = new MemoryStream();
            TseResponse teil;
            do
            {
                // Each chunk comes over a new connection, and the loop runs until exportStatus is
                // EXPORT_COMPLETE; any other status, or none, asks for another chunk. A failed
                // chunk discards everything read so far.
                teil = Aufrufen("GetExportData", null);
                if (!Ok(teil))
                    return new KeyValuePair<ExportErrorCode, byte[]>(ExportErrorCode.GetExportDataFailed, null);

                // A missing exportData adds nothing; text that is not valid Base64 throws and
                // faults the returned task.
                var bytes = Convert.FromBase64String((string)teil.output["exportData"] ?? string.Empty);
                daten.Write(bytes, 0, bytes.Length);
            }
            while ((string)teil.output["exportStatus"] != "EXPORT_COMPLETE");

            // deleteData false leaves the exported data on the TSE.
            if (!Ok(Aufrufen("FinalizeExport", new { deleteData = false })))
                return new KeyValuePair<ExportErrorCode, byte[]>(ExportErrorCode.FinalizeExportFailed, null);

            return new KeyValuePair<ExportErrorCode, byte[]>(ExportErrorCode.NoError, daten.ToArray());
        });

        private static bool Ok(TseResponse antwort) => antwort.result == ExecutionOk;

        /// <summary>
        /// Maps the output JSON onto T; a failed call or missing output gives null, so callers must
        /// check for null.
        /// </summary>
        private static T Ausgabe<T>(TseResponse antwort) where T : class => Ok(antwort) ? antwort.output?.ToObject<T>() : null;

        private Task<TseResponse> Ausfuehren(string function, object input) => Task.Run(() => Aufrufen(function, input));

        private TseResponse AktualisiereZeit(string userId)
        {
            // Sends the current time as UTC with whole seconds and a trailing Z, with useTimeSync
            // false.
            return Aufrufen("UpdateTime", new { userId, newDateTime = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), useTimeSync = false });
        }

        /// <summary>
        /// Login as admin (userId) or as time admin (the client id): the hash is
        /// Base64(SHA-256(challenge + shared secret)).
        /// </summary>
        private WorkflowErrorCode Anmelden(string userId, string pin, string secret, bool timeAdmin)
        {
            var challenge = Aufrufen("GetChallenge", new { userId });
            if (!Ok(challenge))
                return WorkflowErrorCode.ChallengeFailed;

            string hash;
            using (var sha = SHA256.Create())
            {
                // The challenge text and the secret are joined, encoded as UTF-8 and hashed; the
                // 32-byte SHA-256 digest becomes 44 Base64 characters. A missing challenge leaves
                // only the secret to hash.
                hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes((string)challenge.output["challenge"] + secret)));
            }

            // The time-admin function names the user clientId, the admin function userId; both get
            // the same pin and hash.
            var antwort = timeAdmin
                ? Aufrufen("AuthenticateUserForTimeAdmin", new { clientId = userId, pin, hash })
                : Aufrufen("AuthenticateUserForAdmin", new { userId, pin, hash });
            return Ok(antwort) ? WorkflowErrorCode.NoError : WorkflowErrorCode.AuthenticationFailed;
        }

        /// <summary>
        /// One connection: open the device, run the function, close the device. A failure comes
        /// back as the answer's result, never as an exception.
        /// </summary>
        private TseResponse Aufrufen(string function, object input)
        {
            if (_oeffnenFehler != null)
                return new TseResponse { result = _oeffnenFehler };

            // Tells the catch block whether the device was already open, since only earlier
            // failures count as open failures.
            var geoeffnet = false;
            try
            {
                using (var client = new TcpClient())
                {
                    // A missing, non-numeric, zero or negative TsePort falls back to 8009; "abc"
                    // parses to 0 and gives 8009.
                    int.TryParse(ConfigurationManager.AppSettings["TsePort"], out var port);
                    // A connect that does not finish within the limit is an open failure; leaving
                    // the using block disposes the client.
                    if (!client.ConnectAsync(_tseIp, port > 0 ? port : 8009).Wait(VerbindungsTimeoutMs))
                        return OeffnenFehlgeschlagen(NichtErreichbar);

                    // A read that waits longer throws, and the catch block turns it into
                    // NichtErreichbar.
                    client.ReceiveTimeout = AntwortTimeoutMs;
                    var stream = new BufferedStream(client.GetStream());
                    // The host sends a message as soon as the connection stands; it is read and
                    // dropped so the next read gets the reply to open_device.
                    Lesen(stream);

                    // Any code other than OK from open_device ends the call with that code as its
                    // result.
                    var code = (string)Senden(stream, new XElement("open_device", new XElement("device_id", _deviceName), new XElement("data", new XElement("type", "type_storage")))).Element("code");
                    if (code != "OK")
                        return OeffnenFehlgeschlagen(code);

                    geoeffnet = true;
                    // A null input is sent as an empty JSON object.
                    var request = new JObject
                    {
                        ["storage"] = new JObject { ["type"] = "TSE", ["vendor"] = "TSE1" },
                        ["function"] = function,
                        ["input"] = JObject.FromObject(input ?? new object()),
                        ["compress"] = new JObject { ["required"] = false, ["type"] = string.Empty }
                    };
                    var data = Senden(stream, new XElement("device_data", new XElement("device_id", _deviceName), new XElement("data",
                        new XElement("type", "operate"), new XElement("timeout", AntwortTimeoutMs), new XElement("requestdata", request.ToString())))).Element("data");
                    // Without resultdata the device's code is the result; with it, the function's
                    // result and output from that JSON replace it.
                    var resultdata = (string)data?.Element("resultdata");
                    var antwort = new TseResponse { result = (string)data?.Element("code") };
                    if (!string.IsNullOrEmpty(resultdata))
                    {
                        var json = JObject.Parse(resultdata);
                        antwort.result = (string)json["result"];
                        antwort.output = json["output"] as JObject;
                    }

                    // The close_device reply is read but ignored; a failure here still reaches the
                    // catch block, which drops the answer already built.
                    Senden(stream, new XElement("close_device", new XElement("device_id", _deviceName)));
                    return antwort;
                }
            }
            catch (Exception)
            {
                // A failure after the device was opened is never kept, so the next call tries
                // again.
                return geoeffnet ? new TseResponse { result = NichtErreichbar } : OeffnenFehlgeschlagen(NichtErreichbar);
            }
        }

        private TseResponse OeffnenFehlgeschlagen(string grund)
        {
            if (_oeffnenFehlerBehalten)
                _oeffnenFehler = grund;

            return new TseResponse { result = grund };
        }

        private static XElement Senden(Stream stream, XElement nachricht)
        {
            // The host separates messages by a NUL byte, so each is sent unformatted with one
            // appended.
            var bytes = Encoding.UTF8.GetBytes(nachricht.ToString(SaveOptions.DisableFormatting) + "\0");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            return Lesen(stream);
        }

        private static XElement Lesen(Stream stream)
        {
            var nachricht = new MemoryStream();
            int b;
            // Collects bytes until the NUL ending a message (0) or the end of the stream (-1); the
            // NUL itself is not kept.
            while ((b = stream.ReadByte()) > 0)
                nachricht.WriteByte((byte)b);

            // The stream ended before a NUL, so the message is incomplete; Aufrufen catches this,
            // and also the error that text which is not XML raises below.
            if (b < 0)
                throw new IOException("Die Verbindung zum TSE-Host wurde beendet.");

            return XElement.Parse(Encoding.UTF8.GetString(nachricht.ToArray()));
        }
    }
}

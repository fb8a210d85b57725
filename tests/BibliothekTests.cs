/*
 * Checks the TSE library with xUnit facts. The first changes entries through Konfig, then reads
 * them through a newly created ConfigManager. The second round-trips a PIN through HashHelper and
 * feeds IpHelper valid and invalid addresses. The third expects TseApiAsync to report an
 * unreachable host, an unknown device name and a failed login through its result codes rather than
 * exceptions. The first and third facts start from entries and a TSE set up by the UiTest base
 * members Eintrag and InitialisierteTse.
 */
namespace dorvaZa.Tests
{
    using System.Linq;
    using System.Threading.Tasks;
    using ALVEDOR.Basics.Logging;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Api;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Config;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model;
    using Xunit;

    /// <summary>
    /// The TSE library: the configuration file, the helpers and the API's failure answers.
    /// </summary>
    public class BibliothekTests : UiTest
    {
        [Fact]
        public void Config_EveryChangeIsWrittenAndSeenByAnotherInstance()
        {
            Eintrag(0, "127.0.1.1");
            Konfig.AddUnassignedTse("127.0.1.2", "PC2");
            Konfig.AddUnassignedTse("127.0.1.3", "PC3");
            Eintrag(4, "127.0.1.4", string.Empty);

            Assert.True(Konfig.SetPinsByIpAdress("127.0.1.2", "a", "b", "c", "PC2"));
            Assert.True(Konfig.ClearPinsByIpAdress("127.0.1.1", Pc));
            Assert.True(Konfig.ChangeDeviceNameForTse("127.0.1.3", "PC3", "PC3NEU"));
            Assert.True(Konfig.SetDeviceNameForTseByIpAndKey(4, "127.0.1.4", "PC4"));
            Assert.False(Konfig.SetPinsByIpAdress("127.0.1.2", "a", "b", "c", "PC3"));
            Konfig.UnassignTseByIp("127.0.1.1", Pc);
            Konfig.RemoveZuordnungByIpAdress("127.0.1.4", "PC4");

            var andere = new ConfigManager(new NlogBasedLogger("Test2"));
            Assert.Equal(new[] { "-1 127.0.1.1 " + Pc, "-1 127.0.1.2 PC2", "-1 127.0.1.3 PC3NEU" }, andere.GetZuordnungen().Select(z => $"{z.Key} {z.Value.IpAdresse} {z.Value.DeviceName}"));
            Assert.Equal("b", andere.GetZuordnungByIpAdress("127.0.1.2", "PC2").Value.Pins.TimeAdminPin);
            Assert.Null(andere.GetZuordnungByIpAdress("127.0.1.1", Pc).Value.Pins.AdminPin);
            // After the rename to PC3NEU, a lookup by the old name PC3 must find no entry.
            Assert.Null(andere.GetZuordnungByIpAdress("127.0.1.3", "PC3").Value);
        }

        [Fact]
        public void Helper_PinEncryptionAndIpCheck()
        {
            var verschluesselt = HashHelper.EncryptPin("12345");
            Assert.DoesNotContain("12345", verschluesselt);
            Assert.Equal("12345", HashHelper.DecryptPin(verschluesselt));
            // A null cipher text decrypts to an empty string rather than throwing.
            Assert.Equal(string.Empty, HashHelper.DecryptPin(null));
            Assert.All(new[] { "127.0.0.1", "0.0.0.0", "255.255.255.255" }, ip => Assert.True(IpHelper.IpAdresseGueltig(ip)));
            // These cover an empty string, three and five parts, a part over 255, an empty part,
            // letters, a leading space and a part of four digits.
            Assert.All(new[] { string.Empty, "1.2.3", "1.2.3.4.5", "1.2.3.256", "1.2..4", "a.b.c.d", " 1.2.3.4", "0001.2.3.4" }, ip => Assert.False(IpHelper.IpAdresseGueltig(ip)));
        }

        [Fact]
        public async Task Api_ReportsUnreachableHostUnknownPcNameAndWrongPin()
        {
            InitialisierteTse();
            var api = new TseApiAsync();

            api.InitApi("127.0.0.2", Pc, true);
            Assert.Null(await api.GetStorageInfo());
            Assert.Equal("TSE_NOT_REACHABLE", (await api.RunTSESelfTest()).GetInternalErrorCode());
            api.InitApi(Ip, "FREMDERPC", true);
            // An unknown device name must give DEVICE_NOT_FOUND, the code the TseHost stub sends
            // back for open_device.
            Assert.Null(await api.GetStorageInfo());
            Assert.Equal("DEVICE_NOT_FOUND", (await api.RunTSESelfTest()).GetInternalErrorCode());
            api.InitApi(Ip, Pc, true);
            // Each workflow must turn a failed login into its own AuthenticationFailed code.
            Assert.Equal(WorkflowErrorCode.AuthenticationFailed, await api.StartWorkflowForClientRegistration("99999"));
            Assert.Equal(WorkflowErrorCode.AuthenticationFailed, await api.DoFirstLoginAndSetSecret("12345"));
            Assert.Equal(ExportErrorCode.AuthenticationFailed, (await api.Export("12345")).Key);
            // SetUp on the TSE that InitialisierteTse prepared must get the host's already-set-up
            // result.
            Assert.Equal("OTHER_ERROR_TSE_ALREADY_SET_UP", (await api.SetUp("123456", "12345", "54321")).GetInternalErrorCode());
            // After the failed attempts above, client registration with 12345 must still succeed.
            Assert.Equal(WorkflowErrorCode.NoError, await api.StartWorkflowForClientRegistration("12345"));
        }
    }
}

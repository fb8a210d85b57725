[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace dorvaZa.Tests
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper;
    using dorvaZa.Properties;
    using Xunit;

    /// <summary>
    /// One test a job of the form, run as a user does it against the TSE host stand-in.
    /// </summary>
    public class JobTests : UiTest
    {
        [Fact]
        public void Start_OnlyAdminGetsToTheLicenceCheckWhichRefuses()
        {
            DialogeBeantworten();
            // Three logins give only two messages, so one refused login closes the form without
            // one; admin gets as far as the licence check.
            foreach (var benutzer in new[] { string.Empty, "KASSE1", "admin" })
            {
                Eingaben.Enqueue(benutzer);
                var form = new Form1();
                form.Show();
                // Each form must be disposed before the next login is queued.
                Warten(() => form.IsDisposed);
            }

            Assert.Equal(new[] { Resources.ONLY_VALID_USER_ADMIN, Resources.NO_TSE_LICENSE }, Meldungen);
        }

        [Fact]
        public void Load_ShowsEveryEntryRunsTheSelfTestAndConvertsBlankPcNames()
        {
            InitialisierteTse(selbstTest: false);
            // The keys cover an assigned register (3), the single register (0), unassigned (-1), a
            // deleted register (99) and an entry with a blank PC name (2).
            Eintrag(3);
            Eintrag(0, "127.0.0.2");
            Eintrag(-1, "127.0.0.3");
            Eintrag(99, "127.0.0.4");
            Eintrag(2, "127.0.0.5", string.Empty);
            // This is the PC name typed when the blank-named entry is converted.
            Eingaben.Enqueue("KASSENPC2");
            Starten();
            // The grid stays empty until the refresh.
            Assert.Equal(0, Grid.RowCount);

            Klick("btnAktualisieren", 0);

            Assert.Equal(new[] { Resources.CONFIG_NEEDS_CONVERSION, Resources.TSE_NEEDS_SELFTEST, Resources.TSE_SELFTEST_SUCCESS, Resources.CONFIG_NEEDS_CONVERSION, Resources.CONFIG_CONVERSION_SUCCESS }, Meldungen);
            // Rows are numbered from 1. Only the entry on the default IP is reachable.
            var zeilen = Enumerable.Range(1, Grid.RowCount).Select(z => string.Join("|", Zelle(z, "deviceName"), Zelle(z, "erreichbarkeit"), Zelle(z, "status"), Zelle(z, "kassenZuordnung")));
            Assert.Equal(new[]
            {
                $"{Pc}|Verbunden|initialisiert|Kasse 3 Bar",
                $"{Pc}|Nicht erreichbar||Einzelkasse-Standard",
                $"{Pc}|Nicht erreichbar||unzugeordnet",
                $"{Pc}|Nicht erreichbar||zugeordnete Kasse wurde gelöscht",
                "KASSENPC2|Nicht erreichbar||Kasse 2 Terrasse"
            }, zeilen);
            // The converted entry keeps key 2 under the typed name.
            Assert.Equal(2, Konfig.GetZuordnungByIpAdress("127.0.0.5", "KASSENPC2").Key);
        }

        [Fact]
        public void Add_RefusesAnInvalidIpAndStoresAReachableTseUnassigned()
        {
            Starten();
            // Octet 256 is refused before the PC name is asked for, so this takes only one input.
            Eingaben.Enqueue("127.0.0.256");
            Klick("btnNew", 0);
            Eingaben.Enqueue(Ip);
            Eingaben.Enqueue(Pc);
            Klick("btnNew", 0);

            Assert.Equal(new[] { Resources.INVALID_IP_ADRESS }, Meldungen);
            // The invalid address added no row.
            Assert.Equal(1, Grid.RowCount);
            Assert.Equal("Verbunden|nicht initialisiert|unzugeordnet", string.Join("|", Zelle(1, "erreichbarkeit"), Zelle(1, "status"), Zelle(1, "kassenZuordnung")));
            var eintrag = Konfig.GetZuordnungByIpAdress(Ip, Pc);
            Assert.Equal(-1, eintrag.Key);
            Assert.Equal(Tse().serialNumber, eintrag.Value.SerialNo);
        }

        [Fact]
        public void Remove_RefusesAnInitialisedTseAndRemovesAnotherAfterYes()
        {
            InitialisierteTse();
            Eintrag(-1);
            Eintrag(-1, "127.0.0.2");
            Starten();

            // Row 1 is the initialised TSE and is refused. Row 2 is unreachable and is removed
            // after the safety question.
            Klick("btnRemove", 1);
            Klick("btnRemove", 2);

            Assert.Equal(new[] { Resources.DELETION_ONLY_WHEN_OUTOFORDER, Resources.DELETION_SAFETY_QUESTION }, Meldungen);
            Assert.Equal(1, Grid.RowCount);
            Assert.Equal(Ip, Konfig.GetZuordnungen().Single().Value.IpAdresse);
        }

        [Fact]
        public void Init_SetsUpTheTseWithThePinsTyped()
        {
            Konfig.AddUnassignedTse(Ip, Pc);
            Starten();
            // The PIN order is admin, time-admin, PUK, as the asserts below confirm.
            Pins.Enqueue(new[] { "12345", "54321", "123456" });

            Klick("btnInit");
            // The refresh after setup is what asks for the self test.
            Klick("btnAktualisieren", 0);

            Assert.Equal(new[] { Resources.PINS_SUCCESSFULLY_SET, Resources.TSE_NEEDS_SELFTEST, Resources.TSE_SELFTEST_SUCCESS }, Meldungen);
            Assert.Equal("initialisiert", Zelle(1, "status"));
            var pins = Konfig.GetZuordnungByIpAdress(Ip, Pc).Value.Pins;
            // The configuration holds the PINs encrypted, while the TSE holds them in plain.
            Assert.Equal("12345|54321|123456", string.Join("|", HashHelper.DecryptPin(pins.AdminPin), HashHelper.DecryptPin(pins.TimeAdminPin), HashHelper.DecryptPin(pins.Puk)));
            Assert.Equal("INITIALIZED|12345|54321|123456", string.Join("|", Tse().state, Tse().adminPin, Tse().timeAdminPin, Tse().puk));
        }

        [Fact]
        public void Deactivate_DecommissionsTheTseAndClearsThePins()
        {
            InitialisierteTse();
            Eintrag(-1);
            Starten();
            Eingaben.Enqueue("12345");

            Klick("btnDeactivate");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE, Resources.SAFETY_MESSAGE_2, Resources.TSE_DECOMISSIONED_SUCCESSFULLY }, Meldungen);
            Assert.Equal("außer Betrieb", Zelle(1, "status"));
            Assert.Equal("DECOMMISSIONED", Tse().state);
            // Decommissioning also clears the stored admin PIN.
            Assert.Null(Konfig.GetZuordnungByIpAdress(Ip, Pc).Value.Pins.AdminPin);
        }

        [Fact]
        public void Deactivate_KeepsThePinsWhenTheTseIsNotReached()
        {
            InitialisierteTse();
            Eintrag(-1);
            Starten();
            Eingaben.Enqueue("12345");
            // With the host stopped, the TSE stays initialised and the stored PINs must survive.
            HostBeenden();

            Klick("btnDeactivate");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE, Resources.SAFETY_MESSAGE_2, Resources.TSE_COULD_NOT_BE_DECOMMISSIONED }, Meldungen);
            Assert.Equal("INITIALIZED", Tse().state);
            Assert.Equal("12345", HashHelper.DecryptPin(Konfig.GetZuordnungByIpAdress(Ip, Pc).Value.Pins.AdminPin));
        }

        [Fact]
        public void Unassign_DeregistersTheRegisterClient()
        {
            // Client IDs end in the register key, so only "-3" belongs to Eintrag(3) and "-4" must
            // remain.
            InitialisierteTse(g => g.registeredClients.AddRange(new[] { "12345-3", "12345-4" }));
            Eintrag(3);
            Starten();
            Eingaben.Enqueue("12345");

            Klick("btnUnassign");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE_3 }, Meldungen);
            Assert.Equal("unzugeordnet", Zelle(1, "kassenZuordnung"));
            Assert.Equal(-1, Konfig.GetZuordnungByIpAdress(Ip, Pc).Key);
            Assert.Equal(new[] { "12345-4" }, Tse().registeredClients);
        }

        [Fact]
        public void Export_WritesTheTseLogAsTarFile()
        {
            InitialisierteTse();
            Eintrag(-1);
            Starten();
            // The first PIN is the admin PIN and is refused; the second is the time-admin PIN.
            Eingaben.Enqueue("12345");
            Eingaben.Enqueue("54321");
            Exportdatei = Path.Combine(Ordner, "export.tar");

            Klick("btnExport");
            Klick("btnExport");

            Assert.Equal(new[] { Resources.TIME_ADMIN_PIN_FALSE, Resources.TSE_EXPORT_SUCCESSUL }, Meldungen);
            var tar = Process.Start(new ProcessStartInfo("tar", $"-tf {Exportdatei}") { RedirectStandardOutput = true, UseShellExecute = false });
            Assert.Contains("Log-000001_SetUp.json", tar.StandardOutput.ReadToEnd());
            // Standard output is read to the end before waiting, so a full pipe cannot block tar.
            tar.WaitForExit();
            Assert.Equal(0, tar.ExitCode);
        }

        [Fact]
        public void UpdateTime_SetsTheTimeForTheRegisterClient()
        {
            InitialisierteTse();
            Eintrag(3);
            Starten();
            Eingaben.Enqueue("54321");

            Klick("btnUpdateTimeDev");

            Assert.Equal(new[] { Resources.TIME_SET }, Meldungen);
            Assert.True(Tse().hasValidTime);
            // The time is set as the register's own client.
            Assert.Equal("12345-3", (string)Tse().log.Last()["userId"]);
        }

        [Fact]
        public void ResetPins_StoresNewPinsForAnEntryWithout()
        {
            InitialisierteTse();
            Eintrag(-1, mitPins: false);
            Starten();
            Tasten(Keys.P);
            Eingaben.Enqueue(Supportcode);
            Pins.Enqueue(new[] { "12345", "54321", "123456" });

            Klick("btnResetPins");

            Assert.Equal(new[] { Resources.PINS_SUCCESSFULLY_SET, Resources.RECOVER_PINS_SUCCESSFUL }, Meldungen);
            Assert.Equal("54321", HashHelper.DecryptPin(Konfig.GetZuordnungByIpAdress(Ip, Pc).Value.Pins.TimeAdminPin));
        }

        [Fact]
        public void RemoveAll_DeregistersAllButThePrinterClients()
        {
            // Clients named after the printer are kept; all others are deregistered.
            InitialisierteTse(g => g.registeredClients.AddRange(new[] { "12345-3", "12345-5", "EPSONPRINTER" }));
            Eintrag(3);
            Starten();
            Tasten(Keys.B);
            Eingaben.Enqueue("12345");

            Klick("btnRemoveAll");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE_4 }, Meldungen);
            Assert.Equal(new[] { "EPSONPRINTER" }, Tse().registeredClients);
            Assert.Equal("unzugeordnet", Zelle(1, "kassenZuordnung"));
        }

        [Fact]
        public void FinishTransactions_FinishesEveryStartedTransactionOfTheRegister()
        {
            InitialisierteTse(g =>
            {
                g.registeredClients.Add("12345-3");
                // Register 3 has transactions 7 and 8 open. Transaction 9 belongs to another
                // client and must stay open.
                g.startedTransactions["12345-3"] = new List<long> { 7, 8 };
                g.startedTransactions["12345-4"] = new List<long> { 9 };
            });
            Eintrag(3);
            Starten();
            Tasten(Keys.T);
            Eingaben.Enqueue("54321");

            Klick("btnFinishTransactions");

            // Finishing transactions shows no message.
            Assert.Empty(Meldungen);
            Assert.Empty(Tse().startedTransactions["12345-3"]);
            Assert.Equal(new long[] { 9 }, Tse().startedTransactions["12345-4"]);
            // Each transaction is finished as a Kassenbeleg-V1, in number order.
            Assert.Equal(new[] { "Kassenbeleg-V1|7", "Kassenbeleg-V1|8" }, Tse().log.Where(l => (string)l["function"] == "FinishTransaction").Select(l => $"{l["processType"]}|{l["transactionNumber"]}"));
        }

        [Fact]
        public void AssignKassenPC_MovesTheTseToThisPc()
        {
            InitialisierteTse();
            // The entry belongs to another PC, so from this PC the TSE shows as unreachable.
            Eintrag(-1, deviceName: "ALTERPC");
            Starten();
            Assert.Equal("Nicht erreichbar", Zelle(1, "erreichbarkeit"));
            Eingaben.Enqueue("99999");
            Klick("btnAssignKassenPC");
            // A wrong admin PIN leaves the entry with the old PC.
            Assert.NotNull(Konfig.GetZuordnungByIpAdress(Ip, "ALTERPC").Value);
            Eingaben.Enqueue("12345");

            Klick("btnAssignKassenPC");

            // The safety question is asked again on each attempt.
            Assert.Equal(new[] { Resources.SAFETY_MESSAGE_5, Resources.ADMIN_PIN_FALSE, Resources.SAFETY_MESSAGE_5 }, Meldungen);
            Assert.Equal($"{Pc}|Verbunden", Zelle(1, "deviceName") + "|" + Zelle(1, "erreichbarkeit"));
            Assert.NotNull(Konfig.GetZuordnungByIpAdress(Ip, Pc).Value);
            Assert.StartsWith("EPSON", Tse().registeredClients.Single());
        }

        [Fact]
        public void ShowInfos_ShowsTheFiguresAndListsOfTheTse()
        {
            InitialisierteTse(g =>
            {
                g.registeredClients.Add("12345-3");
                g.startedTransactions["12345-3"] = new List<long> { 4 };
            });
            Eintrag(3);
            Starten();
            Eingaben.Enqueue("12345");

            Klick("btnShowInfos");

            var meldung = Meldungen.Single();
            // The time was never set, so the TSE reports no valid time.
            Assert.Contains("TSE hat gültige Zeit: Nein", meldung);
            Assert.Contains("Anzahl gestarteter (offener) Transaktionen: 1", meldung);
            // The expiry date is shown as dd.MM.yyyy HH:mm.
            Assert.Contains($"Ablaufdatum des Signatur-Zertifikats: {Tse().certificateExpirationDate:dd.MM.yyyy HH:mm}", meldung);
            Assert.Contains("Liste gestarteter (offener) Transaktionen: 4", meldung);
            Assert.Contains("Liste registrierter Clients (Kassen): 12345-3", meldung);
        }

        [Fact]
        public void Close_ClosesTheForm()
        {
            Starten();

            Klick("btnClose", 0);

            Assert.True(Form.IsDisposed);
        }
    }
}

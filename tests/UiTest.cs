namespace dorvaZa.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using ALVEDOR.Basics.Logging;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Api;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Config;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Config;
    using Newtonsoft.Json;
    using TseHost;
    using Xunit;

    /// <summary>
    /// Each test gets a TSE host stand-in of its own, serving this PC's name, and answers the
    /// program's dialogs as a user does: InputBoxes from Eingaben, Yes/No from Antworten (else Yes),
    /// the PinInputDialog from Pins (else Abbrechen), the save dialog with Exportdatei. The text of
    /// every MessageBox is kept in Meldungen.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        protected const string Ip = "127.0.0.1";
        protected static readonly string Pc = Environment.MachineName;
        /// <summary>
        /// GetRawConstantValue reads the const's literal, so the test uses the program's own code
        /// and throws if it stops being a const.
        /// </summary>
        protected static readonly string Supportcode = (string)typeof(Form1).GetField("AlvedorSupportFreischaltcode", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        protected readonly Queue<string> Eingaben = new Queue<string>();
        protected readonly Queue<DialogResult> Antworten = new Queue<DialogResult>();
        protected readonly Queue<string[]> Pins = new Queue<string[]>();
        protected readonly List<string> Meldungen = new List<string>();
        /// <summary>
        /// Each test gets a fresh folder for the host's device files, and Dispose deletes it.
        /// </summary>
        protected readonly string Ordner = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected readonly IConfigManager Konfig = new ConfigManager(new NlogBasedLogger("Test"));
        protected string Exportdatei;
        protected Form1 Form;
        /// <summary>
        /// Eintrag writes the config file with this serializer, so its root name and element type
        /// shape what Konfig reads back.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<ZuordnungEintrag>), new XmlRootAttribute("Zuordnungen"));
        private readonly string _konfigDatei;
        private readonly TseHostServer _host;
        /// <summary>
        /// This is a WinForms timer, so Tick runs on the UI thread whenever messages are pumped.
        /// That includes the modal loops of ShowDialog and MessageBox, so dialogs get answered
        /// while the program waits on them.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 50 };

        protected UiTest()
        {
            // The file is deleted first so entries left by an earlier test cannot leak into this
            // one.
            _konfigDatei = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{Pc}_{Konfig.GetBnWinSerialNo()}.xml");
            File.Delete(_konfigDatei);
            // This throws if TsePort is missing or not a number. The host serves only this PC's
            // name.
            _host = new TseHostServer(int.Parse(ConfigurationManager.AppSettings["TsePort"]), Ordner, new[] { Pc });
            _host.Start();
            _timer.Tick += (s, e) => Beantworten();
        }

        protected DataGridView Grid => (DataGridView)Form.Controls.Find("c1FlexGrid1", true)[0];

        public void Dispose()
        {
            // The timer stops first, so no Tick touches a disposed form.
            _timer.Dispose();
            Form?.Dispose();
            _host.Stop();
            File.Delete(_konfigDatei);
            Directory.Delete(Ordner, true);
        }

        /// <summary>
        /// Form1 behind the licence check: Form1_Load taken off Load, then shown.
        /// </summary>
        protected void Starten()
        {
            // The timer starts before Form1 exists, so dialogs raised during construction or Show
            // are answered too.
            DialogeBeantworten();
            Form = new Form1();
            // Delegates are equal by target and method, so this removes the Form1_Load handler
            // wired to this instance. If none matches, -= does nothing and the licence check still
            // runs.
            Form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Form, typeof(Form1).GetMethod("Form1_Load", BindingFlags.NonPublic | BindingFlags.Instance));
            var gezeigt = false;
            Form.Shown += (s, e) => gezeigt = true;
            Form.Show();
            // Shown can come after Show returns, so messages are pumped until it fires.
            Warten(() => gezeigt);
        }

        protected void DialogeBeantworten() => _timer.Start();

        protected void HostBeenden() => _host.Stop();

        protected void Warten(Func<bool> bedingung)
        {
            // Waiting gives up after 30 seconds, and the assert below then fails the test instead
            // of hanging.
            var ende = DateTime.Now.AddSeconds(30);
            while (!bedingung() && DateTime.Now < ende)
                Application.DoEvents();
            Assert.True(bedingung());
        }

        /// <summary>
        /// Selects the data row (1 is the first) and clicks the button.
        /// </summary>
        protected void Klick(string button, int zeile = 1)
        {
            // A zeile of 0 or less keeps the current cell.
            if (zeile > 0)
                Grid.CurrentCell = Grid.Rows[zeile - 1].Cells[0];
            ((Button)Form.Controls.Find(button, true)[0]).PerformClick();
        }

        /// <summary>
        /// Ctrl+Shift+Alt with the key.
        /// </summary>
        protected void Tasten(Keys taste)
        {
            // OnKeyDown is protected; invoking it by reflection still reaches Form1's override and
            // KeyDown handlers.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { new KeyEventArgs(taste | Keys.Control | Keys.Shift | Keys.Alt) });
        }

        /// <summary>
        /// This returns null for an empty cell or a non-string value.
        /// </summary>
        protected string Zelle(int zeile, string spalte) => Grid.Rows[zeile - 1].Cells[spalte].Value as string;

        protected void Eintrag(int kasse, string ip = Ip, string deviceName = null, bool mitPins = true)
        {
            // Entries are appended to the file, so several calls build a list.
            var liste = File.Exists(_konfigDatei) ? (List<ZuordnungEintrag>)Serializer.Deserialize(new StringReader(File.ReadAllText(_konfigDatei))) : new List<ZuordnungEintrag>();
            // These are hashes of the PINs InitialisierteTse sets, so the entry matches that TSE.
            // With mitPins false, Pins stays empty.
            var pins = mitPins ? new Pins { AdminPin = HashHelper.EncryptPin("12345"), TimeAdminPin = HashHelper.EncryptPin("54321"), Puk = HashHelper.EncryptPin("123456") } : new Pins();
            liste.Add(new ZuordnungEintrag { Kasse = kasse, Zuordnung = new Zuordnung { IpAdresse = ip, DeviceName = deviceName ?? Pc, Pins = pins } });
            using (var stream = File.Create(_konfigDatei))
                Serializer.Serialize(stream, liste);
        }

        /// <summary>
        /// The TSE initialised by the program's own calls (PINs 12345 / 54321, PUK 123456), then
        /// changed the way a register program would have left it.
        /// </summary>
        protected void InitialisierteTse(Action<Geraet> aenderung = null, bool selbstTest = true)
        {
            var api = new TseApiAsync();
            api.InitApi(Ip, Pc, true);
            // Wait blocks, and a failing call throws an AggregateException here.
            api.SetUp("123456", "12345", "54321").Wait();
            api.DoFirstLoginAndSetSecret("12345").Wait();
            if (selbstTest)
                api.RunTSESelfTest().Wait();
            var geraet = Tse();
            aenderung?.Invoke(geraet);
            // The changed device is written back to the file Tse() reads.
            File.WriteAllText(Path.Combine(Ordner, Pc + ".json"), JsonConvert.SerializeObject(geraet));
        }

        protected Geraet Tse() => JsonConvert.DeserializeObject<Geraet>(File.ReadAllText(Path.Combine(Ordner, Pc + ".json")));

        private void Beantworten()
        {
            // This finds the last open modal form not yet handled. Tag marks it handled, so later
            // ticks skip it while it closes.
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Tag == null);
            if (dialog == null)
                return;

            dialog.Tag = this;
            switch (dialog.GetType().Name)
            {
                case nameof(PinInputDialog):
                    var pins = Pins.Count > 0 ? Pins.Dequeue() : null;
                    var felder = new[] { "tbAdminPin", "tbAdminPinWh", "tbTimeAdminPin", "tbTimeAdminPinWh", "tbPuk", "tbPukWh" };
                    for (var i = 0; pins != null && i < felder.Length; i++)
                        dialog.Controls.Find(felder[i], true)[0].Text = pins[i / 2];
                    var knopf = (Button)dialog.Controls.Find(pins == null ? "btnCancel" : "btnSave", true)[0];
                    // The click is posted, so it runs from the dialog's own loop after this Tick
                    // returns.
                    dialog.BeginInvoke(new Action(knopf.PerformClick));
                    break;
                case "MessageBoxForm":
                    Meldungen.Add((string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
                    var yesNo = (MessageBoxButtons)dialog.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog) == MessageBoxButtons.YesNo;
                    // Setting DialogResult closes the box. OK-only boxes get OK; Yes/No boxes get
                    // a queued answer, else Yes.
                    dialog.DialogResult = !yesNo ? DialogResult.OK : Antworten.Count > 0 ? Antworten.Dequeue() : DialogResult.Yes;
                    break;
                case "DialogForm":
                    // The exact-type test skips subclassed combos, leaving the plain editable
                    // ComboBox that holds the file name.
                    dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Exportdatei;
                    dialog.BeginInvoke(new Action(dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick));
                    break;
                default:
                    // Any other modal form is taken as an InputBox with exactly one TextBox, and
                    // Single throws otherwise. An empty queue submits an empty string.
                    dialog.Controls.OfType<TextBox>().Single().Text = Eingaben.Count > 0 ? Eingaben.Dequeue() : string.Empty;
                    dialog.DialogResult = DialogResult.OK;
                    break;
            }
        }
    }
}

namespace dorvaZa.Tests
{
    using System.Windows.Forms;
    using dorvaZa.Properties;
    using Xunit;

    /// <summary>
    /// The checks the jobs rest on, where they can let something through.
    /// </summary>
    public class RegelTests : UiTest
    {
        [Fact]
        public void PinInputDialog_RefusesWrongLengthNonDigitsAndUnequalRepeats()
        {
            // The entry starts without PINs, so a null AdminPin at the end shows that none of the
            // refused attempts was saved.
            Konfig.AddUnassignedTse(Ip, Pc);
            Starten();
            // The dialog is shown modeless, so Beantworten skips it because it answers only modal
            // forms. The test fills the fields itself, and the MessageBoxes the dialog raises are
            // modal and still get answered.
            var dialog = new PinInputDialog(Ip, Pc);
            dialog.Show();
            foreach (var admin in new[] { "1234|1234", "1234a|1234a", "12345|12346" })
            {
                // Only the admin pair varies and the TimeAdmin and PUK pairs are valid, so each
                // attempt breaks one rule only.
                var werte = (admin + "|54321|54321|123456|123456").Split('|');
                string[] felder = { "tbAdminPin", "tbAdminPinWh", "tbTimeAdminPin", "tbTimeAdminPinWh", "tbPuk", "tbPukWh" };
                for (var i = 0; i < felder.Length; i++)
                    dialog.Controls.Find(felder[i], true)[0].Text = werte[i];
                ((Button)dialog.Controls.Find("btnSave", true)[0]).PerformClick();
            }

            Assert.Equal(new[] { Resources.WRONG_LENGTH, Resources.INVALID_CHARACTERS, Resources.WH_INVALID }, Meldungen);
            Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            Assert.Null(Konfig.GetZuordnungByIpAdress(Ip, Pc).Value.Pins.AdminPin);
        }

        [Fact]
        public void WrongAdminPin_IsRefusedBeforeTheTseIsAsked()
        {
            InitialisierteTse(g => g.registeredClients.Add("12345-3"));
            Eintrag(3);
            Starten();
            // 54321 is the TimeAdmin PIN, not the admin PIN 12345.
            Eingaben.Enqueue("54321");

            Klick("btnUnassign");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE_3, Resources.ADMIN_PIN_FALSE }, Meldungen);
            Assert.Equal(3, Konfig.GetZuordnungByIpAdress(Ip, Pc).Key);
            Assert.Equal(new[] { "12345-3" }, Tse().registeredClients);
        }

        [Fact]
        public void SupportPath_NeedsTheUnlockCodeAndAListedKod()
        {
            InitialisierteTse(g => g.registeredClients.Add("12345-3"));
            Eintrag(3);
            Starten();
            Tasten(Keys.B);
            // The first click takes one answer, the unlock code. The next two clicks take two
            // each: the unlock code, then the Kod. The lowercase "xc" is the one accepted.
            foreach (var eingabe in new[] { "123456", Supportcode, "XZ", Supportcode, "xc" })
                Eingaben.Enqueue(eingabe);

            Klick("btnRemoveAll");
            Klick("btnRemoveAll");
            // Two refused attempts leave the client registered.
            Assert.Equal(new[] { "12345-3" }, Tse().registeredClients);
            Klick("btnRemoveAll");

            Assert.Equal(new[] { Resources.SAFETY_MESSAGE_4, Resources.UNLOCK_CODE_FALSE, Resources.SAFETY_MESSAGE_4, Resources.INVALID_KOD, Resources.SAFETY_MESSAGE_4 }, Meldungen);
            Assert.Empty(Tse().registeredClients);
        }

        [Fact]
        public void KassenId_MinusOneAndNonDigitsAreRefused()
        {
            InitialisierteTse(g => g.startedTransactions["12345--1"] = new System.Collections.Generic.List<long> { 1 });
            Eintrag(-1);
            Starten();
            Tasten(Keys.T);
            // Each click takes two answers: 54321, the TimeAdmin PIN, then the Kassen ID.
            foreach (var eingabe in new[] { "54321", "-1", "54321", "3a" })
                Eingaben.Enqueue(eingabe);

            Klick("btnFinishTransactions");
            Klick("btnFinishTransactions");

            Assert.Equal(new[] { Resources.KASSEN_ID_INVALID, Resources.KASSEN_ID_INVALID }, Meldungen);
            // The open transaction under the -1 entry is still there.
            Assert.Single(Tse().startedTransactions["12345--1"]);
        }
    }
}

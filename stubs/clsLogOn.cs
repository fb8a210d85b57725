// Stand-in for the suite's sign-on (ALVEDOR.Common.Softwareschutz.bnNETLogOn.V2), which is not
// available here: it asks for the user name only, with no password and no user database.
namespace ALVEDOR.Common.Softwareschutz.bnNETLogOn.V2
{
    using System;
    using ALVEDOR.Common.bnNETBasis;
    using Microsoft.VisualBasic;

    public class clsLogOn : IDisposable
    {
        /// <summary>
        /// The signed-on session, or null when the sign-on is cancelled.
        /// </summary>
        public clsBnNETInit LogOn()
        {
            var benutzername = Interaction.InputBox("Bitte melden Sie sich an. Benutzername:", "Anmeldung", string.Empty);
            return string.IsNullOrWhiteSpace(benutzername) ? null : new clsBnNETInit(benutzername.Trim());
        }

        public clsBenutzer get_Benuzter(clsBnNETInit init)
        {
            return new clsBenutzer { Benutzername = init?.Benutzername };
        }

        public void Dispose()
        {
        }
    }

    public class clsBenutzer
    {
        public string Benutzername { get; set; }
    }
}

// Stand-in for the suite's session (ALVEDOR.Common.bnNETBasis), which is not available here: the
// signed-on user and the installation's licence.
namespace ALVEDOR.Common.bnNETBasis
{
    public class clsBnNETInit
    {
        internal clsBnNETInit(string benutzername)
        {
            this.Benutzername = benutzername;
        }

        public static object Lizenzierung { get; } = new ALVEDOR.Connector.bnNETLizenz.Lizenzierung();

        internal string Benutzername { get; }
    }
}

// Stand-in for the suite's licence (ALVEDOR.Connector.bnNETLizenz), which is not available here.
// It gives the installation serial from the setting BnWinSeriennummer and answers every licence
// query with "not licensed".
namespace ALVEDOR.Connector.bnNETLizenz
{
    using System.Configuration;

    public class Lizenzierung
    {
        public string LiefereSeriennummer()
        {
            return ConfigurationManager.AppSettings["BnWinSeriennummer"];
        }

        public bool IstModulLizenziert(string modul)
        {
            return false;
        }
    }
}

// Stand-in for the suite's cash book (ALVEDOR.Journale.Kasse.bnNETKassenbuch.Core), which is not
// available here: its registers are read from Kassen.txt beside the program, one "Id;Bezeichnung"
// a line.
namespace ALVEDOR.Journale.Kasse.bnNETKassenbuch.Core
{
    using System;
    using System.Collections;
    using System.IO;

    public class KassenbelegManager : IDisposable
    {
        public KassenServer KassenServer { get; } = new KassenServer();

        public void Dispose()
        {
        }
    }

    public class KassenServer
    {
        public KassenServer()
        {
            foreach (var zeile in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Kassen.txt")))
            {
                var teile = zeile.Split(new[] { ';' }, 2);
                if (teile.Length == 2)
                    this.Kassen.Add(new Kasse { Id = int.Parse(teile[0]), Bezeichnung = teile[1] });
            }
        }

        public ArrayList Kassen { get; } = new ArrayList();
    }

    public class Kasse
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}

using System;
using System.Windows.Forms;

namespace dorvaZa;

static class Program
{
    /// <summary>
    /// Der Haupteinstiegspunkt für die Anwendung.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        // Must be called before the first window is created, hence before Run.
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new Form1());
    }
}

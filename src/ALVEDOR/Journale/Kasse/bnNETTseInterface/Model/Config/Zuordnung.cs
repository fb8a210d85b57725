namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Config
{
    /// <summary>
    /// A TSE of the configuration: where it is reached and its PINs (stored encrypted).
    /// </summary>
    public class Zuordnung
    {
        public string IpAdresse { get; set; }

        public string SerialNo { get; set; }

        public string DeviceName { get; set; }

        public Pins Pins { get; set; } = new Pins();
    }

    public class Pins
    {
        public string AdminPin { get; set; }

        public string TimeAdminPin { get; set; }

        public string Puk { get; set; }
    }
}

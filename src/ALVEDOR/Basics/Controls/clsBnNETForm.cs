namespace ALVEDOR.Basics.Controls.bnNETForm
{
    using System.Drawing;
    using System.Windows.Forms;

    public enum enuStatusProgress
    {
        Aus,
        Marquee
    }

    public enum enuButton
    {
        Aktualisieren
    }

    public delegate void bnButtonClickedEventHandler(enuButton button);

    /// <summary>
    /// Base form of the suite: an info panel at the bottom with the status text, a marquee progress
    /// bar and the optional refresh button. KeyPreview is on, so the form sees key combinations
    /// while a child control has the focus.
    /// </summary>
    public class clsBnNETForm : Form
    {
        private const int InfoPanelHoehe = 32;

        protected Label lblStatus;
        private readonly Panel pnlInfo;
        private readonly ProgressBar pbStatus;
        private readonly Button btnAktualisieren;

        public event bnButtonClickedEventHandler bnButtonClicked;

        public clsBnNETForm()
        {
            this.KeyPreview = true;
            this.lblStatus = new Label { Name = "lblStatus", AutoSize = true };
            this.pbStatus = new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(8, 8), Size = new Size(150, 16), Visible = false };
            this.btnAktualisieren = new Button { Name = "btnAktualisieren", Text = "Aktualisieren", Dock = DockStyle.Right, Width = 113, Visible = false };
            this.btnAktualisieren.Click += (sender, e) => this.bnButtonClicked?.Invoke(enuButton.Aktualisieren);
            this.pnlInfo = new Panel { Dock = DockStyle.Bottom, Height = InfoPanelHoehe, Visible = false };
            this.pnlInfo.Controls.Add(this.pbStatus);
            this.pnlInfo.Controls.Add(this.btnAktualisieren);
            this.Controls.Add(this.pnlInfo);
            this.Controls.Add(this.lblStatus);
        }

        public bool bnShowInfoPanel { get; set; }

        public bool bnButtonAktualisierenVisible
        {
            get => this.btnAktualisieren.Visible;
            set => this.btnAktualisieren.Visible = value;
        }

        public enuStatusProgress bnStatusProgress
        {
            get => this.pbStatus.Visible ? enuStatusProgress.Marquee : enuStatusProgress.Aus;
            set => this.pbStatus.Visible = value == enuStatusProgress.Marquee;
        }

        public string bnStatusProgressText
        {
            get => this.lblStatus.Text;
            set => this.lblStatus.Text = value;
        }

        /// <summary>
        /// The designers place their controls on the form without the info panel. When it is shown,
        /// the form grows by its height, and the controls anchored to the bottom keep their place.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            if (this.bnShowInfoPanel && !this.pnlInfo.Visible)
            {
                this.lblStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                this.lblStatus.Location = new Point(this.pbStatus.Right + 8, 9);
                this.pnlInfo.Controls.Add(this.lblStatus);
                foreach (Control control in this.Controls)
                {
                    if (control != this.pnlInfo && control.Dock == DockStyle.None && (control.Anchor & AnchorStyles.Bottom) != 0)
                        control.Top -= InfoPanelHoehe;
                }

                this.pnlInfo.Visible = true;
                this.ClientSize = new Size(this.ClientSize.Width, this.ClientSize.Height + InfoPanelHoehe);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// A form that was closed while loading is not shown, so its Shown event does not fire.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            if (!this.IsDisposed)
                base.OnShown(e);
        }
    }
}

/*
 * A Windows Forms button with extra settable properties: counts, alternate images, info text and
 * object, licence, logic and right flags, a parent button, a positioning and a standard-button
 * kind. Only bnImage and IsDefault pass through to the base Button; the rest are plain stored
 * values this class never reads.
 */
namespace ALVEDOR.Basics.Controls.bnNETButton
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Button of the suite. The designers place it themselves; bnImage is shown beside the text.
    /// </summary>
    public class clsBnNETButton : Button
    {
        public enum enuPositionierung
        {
            nKeine,
            nLinks,
            UntenRechts,
            Oberhalb,
            OberhalbMitAbstand
        }

        public enum enuStandardButton
        {
            nebOk,
            nebCancel,
            Schliessen,
            Neu,
            Loeschen,
            Ausfuehren,
            Deaktivieren,
            Aufloesen,
            Exportieren,
            Zuordnen,
            Abschliessen,
            Information
        }

        public string bnAnzahl { get; set; }

        /// <summary>
        /// Reads Image back as a Bitmap, so an Image of another kind yields null here while the
        /// button still shows it.
        /// </summary>
        public Bitmap bnImage
        {
            get => this.Image as Bitmap;
            set => this.Image = value;
        }

        public Bitmap bnImageDisabled { get; set; }

        public Bitmap bnImageDown { get; set; }

        public object bnInfoObject { get; set; }

        public string bnInfoText { get; set; }

        public bool bnLizenzVorhanden { get; set; }

        public bool bnLogikVorhanden { get; set; }

        public clsBnNETButton bnParentButton { get; set; }

        public enuPositionierung bnPositionierung { get; set; }

        public bool bnRechtVorhanden { get; set; }

        public enuStandardButton bnStandardButton { get; set; }

        /// <summary>
        /// Hides the inherited IsDefault with a public one that reads and writes the same base
        /// flag, so code outside the class can set it.
        /// </summary>
        public new bool IsDefault
        {
            get => base.IsDefault;
            set => base.IsDefault = value;
        }
    }
}

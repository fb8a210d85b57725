/*
 * A WinForms dialog that takes an admin PIN, a time-admin PIN and a PUK, each entered twice, and
 * stores them for the device at the given IP. On a save click the inputs pass three checks in a
 * fixed order: length, digits only, then match with the repeat field. Only then is each value
 * passed separately through HashHelper.EncryptPin and handed to the config manager with the IP and
 * device name. DialogResult stays Cancel unless that store call reports success.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ALVEDOR.Basics.Controls.bnNETForm;
using ALVEDOR.Journale.Kasse.bnNETTseInterface.Config;
using ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper;
using ALVEDOR.Basics.Logging;

namespace dorvaZa;

public class PinInputDialog : clsBnNETForm
{
    private readonly string _tseIp;
    private readonly string _deviceName;
    private readonly IConfigManager _tseConfigManager;
    /// <summary>
    /// Used to compare each entry with its repeat; the entries are digits only by then, so ignoring
    /// case changes nothing.
    /// </summary>
    private const StringComparison Ci = StringComparison.CurrentCultureIgnoreCase;

    public PinInputDialog(string tseIp, string deviceName, string captionText = "")
    {
        InitializeComponent();
        lblCaption.Text = string.IsNullOrEmpty(captionText) ? Properties.Resources.TSE_STD_CaptionText : captionText;
        // Set as the default so that closing by the window frame, or any early return in
        // btnSave_Click, leaves the caller with Cancel.
        DialogResult = DialogResult.Cancel;

        _tseIp = tseIp;
        _deviceName = deviceName;
        // Each dialog builds its own config manager with its own named logger; nothing is shared
        // between instances.
        _tseConfigManager = new ConfigManager(new NlogBasedLogger("PinInputDialogLogger"));
    }

    private void PinInputDialog_Load(object sender, EventArgs e)
    {
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        // Anchored patterns: exactly five digits for both PINs and exactly six for the PUK.
        var regexPinQuality = new Regex(@"^\d{5}$");
        var regexPukQuality = new Regex(@"^\d{6}$");
        var adminPin = tbAdminPin.Text;
        var timeAdminPin = tbTimeAdminPin.Text;
        var puk = tbPuk.Text;
        var adminPinWh = tbAdminPinWh.Text;
        var timeAdminPinWh = tbTimeAdminPinWh.Text;
        var pukWh = tbPukWh.Text;

        // Only the first-entry boxes are checked here, so "1234" fails on length, while "12a45"
        // passes and fails at the regex step below. The repeat boxes are checked only through the
        // equality test further down.
        if (tbAdminPin.TextLength != 5 || tbTimeAdminPin.TextLength != 5 || tbPuk.TextLength != 6)
        {
            MessageBox.Show(this, Properties.Resources.WRONG_LENGTH, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        if (!regexPinQuality.IsMatch(adminPin) || !regexPinQuality.IsMatch(timeAdminPin) ||
            !regexPukQuality.IsMatch(puk))
        {
            MessageBox.Show(this, Properties.Resources.INVALID_CHARACTERS, Text, MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            return;
        }

        // The first entries are known to be valid here, so any repeat that differs in content or
        // length fails.
        if (!(string.Equals(adminPin, adminPinWh, Ci) && string.Equals(timeAdminPin, timeAdminPinWh, Ci) &&
              string.Equals(puk, pukWh, Ci)))
        {
            MessageBox.Show(this, Properties.Resources.WH_INVALID, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // The plain values never reach the config manager; each is encrypted on its own before the
        // call.
        var successfully = _tseConfigManager.SetPinsByIpAdress(_tseIp, HashHelper.EncryptPin(adminPin),
            HashHelper.EncryptPin(timeAdminPin), HashHelper.EncryptPin(puk), _deviceName);

        if (successfully)
        {
            MessageBox.Show(this, Properties.Resources.PINS_SUCCESSFULLY_SET, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
            // On failure the dialog stays open with its input and DialogResult stays Cancel.
            MessageBox.Show(this, Properties.Resources.PINS_COULD_NOT_BE_SET, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // Reached only after a successful store, so OK always means the PINs were saved.
        DialogResult = DialogResult.OK;
        Close();
        Dispose();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
        Dispose();
    }

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) components.Dispose();

        base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    private TextBox tbAdminPin;
    private TextBox tbTimeAdminPin;
    private TextBox tbPuk;
    private Label lblAdminPin;
    private Label lblTimeAdminPin;
    private Label lblPuk;
    private Label lblCaption;
    private Label lblHinweis;
    private Label label1;
    private Label label2;
    private Label label3;
    private ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton btnCancel;
    private ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton btnSave;
    private Label lblWh1;
    private TextBox tbAdminPinWh;
    private Label lblWh2;
    private TextBox tbTimeAdminPinWh;
    private Label lblWh3;
    private TextBox tbPukWh;

    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PinInputDialog));
            this.tbAdminPin = new System.Windows.Forms.TextBox();
            this.tbTimeAdminPin = new System.Windows.Forms.TextBox();
            this.tbPuk = new System.Windows.Forms.TextBox();
            this.lblAdminPin = new System.Windows.Forms.Label();
            this.lblTimeAdminPin = new System.Windows.Forms.Label();
            this.lblPuk = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblHinweis = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnCancel = new ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton();
            this.btnSave = new ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton();
            this.lblWh1 = new System.Windows.Forms.Label();
            this.tbAdminPinWh = new System.Windows.Forms.TextBox();
            this.lblWh2 = new System.Windows.Forms.Label();
            this.tbTimeAdminPinWh = new System.Windows.Forms.TextBox();
            this.lblWh3 = new System.Windows.Forms.Label();
            this.tbPukWh = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblStatus.Location = new System.Drawing.Point(39, 554);
            // 
            // tbAdminPin
            // 
            this.tbAdminPin.Location = new System.Drawing.Point(135, 130);
            this.tbAdminPin.Name = "tbAdminPin";
            this.tbAdminPin.PasswordChar = '*';
            this.tbAdminPin.Size = new System.Drawing.Size(137, 20);
            this.tbAdminPin.TabIndex = 18;
            this.tbAdminPin.UseSystemPasswordChar = true;
            // 
            // tbTimeAdminPin
            // 
            this.tbTimeAdminPin.Location = new System.Drawing.Point(135, 196);
            this.tbTimeAdminPin.Name = "tbTimeAdminPin";
            this.tbTimeAdminPin.PasswordChar = '*';
            this.tbTimeAdminPin.Size = new System.Drawing.Size(137, 20);
            this.tbTimeAdminPin.TabIndex = 19;
            this.tbTimeAdminPin.UseSystemPasswordChar = true;
            // 
            // tbPuk
            // 
            this.tbPuk.Location = new System.Drawing.Point(135, 261);
            this.tbPuk.Name = "tbPuk";
            this.tbPuk.PasswordChar = '*';
            this.tbPuk.Size = new System.Drawing.Size(137, 20);
            this.tbPuk.TabIndex = 20;
            this.tbPuk.UseSystemPasswordChar = true;
            // 
            // lblAdminPin
            // 
            this.lblAdminPin.AutoSize = true;
            this.lblAdminPin.Location = new System.Drawing.Point(32, 133);
            this.lblAdminPin.Name = "lblAdminPin";
            this.lblAdminPin.Size = new System.Drawing.Size(60, 13);
            this.lblAdminPin.TabIndex = 21;
            this.lblAdminPin.Text = "Admin PIN:";
            // 
            // lblTimeAdminPin
            // 
            this.lblTimeAdminPin.AutoSize = true;
            this.lblTimeAdminPin.Location = new System.Drawing.Point(32, 199);
            this.lblTimeAdminPin.Name = "lblTimeAdminPin";
            this.lblTimeAdminPin.Size = new System.Drawing.Size(83, 13);
            this.lblTimeAdminPin.TabIndex = 22;
            this.lblTimeAdminPin.Text = "TimeAdmin PIN:";
            // 
            // lblPuk
            // 
            this.lblPuk.AutoSize = true;
            this.lblPuk.Location = new System.Drawing.Point(32, 264);
            this.lblPuk.Name = "lblPuk";
            this.lblPuk.Size = new System.Drawing.Size(32, 13);
            this.lblPuk.TabIndex = 23;
            this.lblPuk.Text = "PUK:";
            // 
            // lblCaption
            // 
            this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCaption.Location = new System.Drawing.Point(32, 19);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(336, 88);
            this.lblCaption.TabIndex = 24;
            // 
            // lblHinweis
            // 
            this.lblHinweis.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHinweis.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lblHinweis.Location = new System.Drawing.Point(32, 334);
            this.lblHinweis.Name = "lblHinweis";
            this.lblHinweis.Size = new System.Drawing.Size(356, 65);
            this.lblHinweis.TabIndex = 25;
            this.lblHinweis.Text = "Hinweis: Die Pins werden nur sehr selten benötigt, sind aber SEHR WICHTIG. Insbes" +
    "ondere zur Außerbetriebnahme der TSE ist die Admin-PIN einzugeben!";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(294, 133);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 26;
            this.label1.Text = "(genau 5 Zahlen)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(294, 199);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 27;
            this.label2.Text = "(genau 5 Zahlen)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(294, 264);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 28;
            this.label3.Text = "(genau 6 Zahlen)";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.bnAnzahl = null;
            this.btnCancel.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnCancel.bnImage")));
            this.btnCancel.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnCancel.bnImageDisabled")));
            this.btnCancel.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnCancel.bnImageDown")));
            this.btnCancel.bnInfoObject = null;
            this.btnCancel.bnInfoText = null;
            this.btnCancel.bnLizenzVorhanden = true;
            this.btnCancel.bnLogikVorhanden = true;
            this.btnCancel.bnParentButton = null;
            this.btnCancel.bnPositionierung = ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton.enuPositionierung.nKeine;
            this.btnCancel.bnRechtVorhanden = true;
            this.btnCancel.bnStandardButton = ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton.enuStandardButton.nebCancel;
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCancel.IsDefault = false;
            this.btnCancel.Location = new System.Drawing.Point(441, 374);
            this.btnCancel.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnCancel.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(113, 29);
            this.btnCancel.TabIndex = 29;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.SystemColors.Control;
            this.btnSave.bnAnzahl = null;
            this.btnSave.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnSave.bnImage")));
            this.btnSave.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnSave.bnImageDisabled")));
            this.btnSave.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnSave.bnImageDown")));
            this.btnSave.bnInfoObject = null;
            this.btnSave.bnInfoText = null;
            this.btnSave.bnLizenzVorhanden = true;
            this.btnSave.bnLogikVorhanden = true;
            this.btnSave.bnParentButton = this.btnCancel;
            this.btnSave.bnPositionierung = ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton.enuPositionierung.nLinks;
            this.btnSave.bnRechtVorhanden = true;
            this.btnSave.bnStandardButton = ALVEDOR.Basics.Controls.bnNETButton.clsBnNETButton.enuStandardButton.nebOk;
            this.btnSave.CausesValidation = false;
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnSave.IsDefault = false;
            this.btnSave.Location = new System.Drawing.Point(441, 339);
            this.btnSave.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnSave.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(113, 29);
            this.btnSave.TabIndex = 30;
            this.btnSave.Text = "Festlegen";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lblWh1
            // 
            this.lblWh1.AutoSize = true;
            this.lblWh1.Location = new System.Drawing.Point(32, 159);
            this.lblWh1.Name = "lblWh1";
            this.lblWh1.Size = new System.Drawing.Size(76, 13);
            this.lblWh1.TabIndex = 32;
            this.lblWh1.Text = "Wiederholung:";
            // 
            // tbAdminPinWh
            // 
            this.tbAdminPinWh.Location = new System.Drawing.Point(135, 156);
            this.tbAdminPinWh.Name = "tbAdminPinWh";
            this.tbAdminPinWh.PasswordChar = '*';
            this.tbAdminPinWh.Size = new System.Drawing.Size(137, 20);
            this.tbAdminPinWh.TabIndex = 31;
            this.tbAdminPinWh.UseSystemPasswordChar = true;
            // 
            // lblWh2
            // 
            this.lblWh2.AutoSize = true;
            this.lblWh2.Location = new System.Drawing.Point(32, 225);
            this.lblWh2.Name = "lblWh2";
            this.lblWh2.Size = new System.Drawing.Size(76, 13);
            this.lblWh2.TabIndex = 34;
            this.lblWh2.Text = "Wiederholung:";
            // 
            // tbTimeAdminPinWh
            // 
            this.tbTimeAdminPinWh.Location = new System.Drawing.Point(135, 222);
            this.tbTimeAdminPinWh.Name = "tbTimeAdminPinWh";
            this.tbTimeAdminPinWh.PasswordChar = '*';
            this.tbTimeAdminPinWh.Size = new System.Drawing.Size(137, 20);
            this.tbTimeAdminPinWh.TabIndex = 33;
            this.tbTimeAdminPinWh.UseSystemPasswordChar = true;
            // 
            // lblWh3
            // 
            this.lblWh3.AutoSize = true;
            this.lblWh3.Location = new System.Drawing.Point(32, 290);
            this.lblWh3.Name = "lblWh3";
            this.lblWh3.Size = new System.Drawing.Size(76, 13);
            this.lblWh3.TabIndex = 36;
            this.lblWh3.Text = "Wiederholung:";
            // 
            // tbPukWh
            // 
            this.tbPukWh.Location = new System.Drawing.Point(135, 287);
            this.tbPukWh.Name = "tbPukWh";
            this.tbPukWh.PasswordChar = '*';
            this.tbPukWh.Size = new System.Drawing.Size(137, 20);
            this.tbPukWh.TabIndex = 35;
            this.tbPukWh.UseSystemPasswordChar = true;
            // 
            // PinInputDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.bnShowInfoPanel = true;
            this.ClientSize = new System.Drawing.Size(559, 415);
            this.Controls.Add(this.lblWh3);
            this.Controls.Add(this.tbPukWh);
            this.Controls.Add(this.lblWh2);
            this.Controls.Add(this.tbTimeAdminPinWh);
            this.Controls.Add(this.lblWh1);
            this.Controls.Add(this.tbAdminPinWh);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblHinweis);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.lblPuk);
            this.Controls.Add(this.lblTimeAdminPin);
            this.Controls.Add(this.lblAdminPin);
            this.Controls.Add(this.tbPuk);
            this.Controls.Add(this.tbTimeAdminPin);
            this.Controls.Add(this.tbAdminPin);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PinInputDialog";
            this.Text = "PIN-Festlegung";
            this.Load += new System.EventHandler(this.PinInputDialog_Load);
            this.Controls.SetChildIndex(this.lblStatus, 0);
            this.Controls.SetChildIndex(this.tbAdminPin, 0);
            this.Controls.SetChildIndex(this.tbTimeAdminPin, 0);
            this.Controls.SetChildIndex(this.tbPuk, 0);
            this.Controls.SetChildIndex(this.lblAdminPin, 0);
            this.Controls.SetChildIndex(this.lblTimeAdminPin, 0);
            this.Controls.SetChildIndex(this.lblPuk, 0);
            this.Controls.SetChildIndex(this.lblCaption, 0);
            this.Controls.SetChildIndex(this.lblHinweis, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnSave, 0);
            this.Controls.SetChildIndex(this.tbAdminPinWh, 0);
            this.Controls.SetChildIndex(this.lblWh1, 0);
            this.Controls.SetChildIndex(this.tbTimeAdminPinWh, 0);
            this.Controls.SetChildIndex(this.lblWh2, 0);
            this.Controls.SetChildIndex(this.tbPukWh, 0);
            this.Controls.SetChildIndex(this.lblWh3, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion
}

namespace dorvaZa
{
    using ALVEDOR.Basics.Controls.bnNETButton;

    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private C1.Win.C1FlexGrid.C1FlexGrid c1FlexGrid1;
        private clsBnNETButton btnClose;
        private clsBnNETButton btnNew;
        private clsBnNETButton btnRemove;
        private clsBnNETButton btnInit;
        private clsBnNETButton btnDeactivate;
        private System.Windows.Forms.Panel panel1;
        private clsBnNETButton btnUnassign;
        private clsBnNETButton btnUpdateTimeDev;
        private clsBnNETButton btnRemoveAll;
        private clsBnNETButton btnExport;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private clsBnNETButton btnAssignKassenPC;
        private clsBnNETButton btnResetPins;
        private clsBnNETButton btnFinishTransactions;
        private clsBnNETButton btnShowInfos;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.c1FlexGrid1 = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.btnClose = new clsBnNETButton();
            this.btnNew = new clsBnNETButton();
            this.btnRemove = new clsBnNETButton();
            this.btnInit = new clsBnNETButton();
            this.btnDeactivate = new clsBnNETButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnUnassign = new clsBnNETButton();
            this.btnUpdateTimeDev = new clsBnNETButton();
            this.btnExport = new clsBnNETButton();
            this.btnRemoveAll = new clsBnNETButton();
            this.btnAssignKassenPC = new clsBnNETButton();
            this.btnFinishTransactions = new clsBnNETButton();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.btnResetPins = new clsBnNETButton();
            this.btnShowInfos = new clsBnNETButton();
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblStatus.Location = new System.Drawing.Point(233, 794);
            // 
            // c1FlexGrid1
            // 
            this.c1FlexGrid1.ColumnInfo = resources.GetString("c1FlexGrid1.ColumnInfo");
            this.c1FlexGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1FlexGrid1.ExtendLastCol = true;
            this.c1FlexGrid1.Location = new System.Drawing.Point(0, 0);
            this.c1FlexGrid1.Name = "c1FlexGrid1";
            this.c1FlexGrid1.Rows.Count = 1;
            this.c1FlexGrid1.Rows.DefaultSize = 19;
            this.c1FlexGrid1.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.c1FlexGrid1.Size = new System.Drawing.Size(798, 631);
            this.c1FlexGrid1.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackColor = System.Drawing.SystemColors.Control;
            this.btnClose.bnAnzahl = null;
            this.btnClose.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnClose.bnImage")));
            this.btnClose.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnClose.bnImageDisabled")));
            this.btnClose.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnClose.bnImageDown")));
            this.btnClose.bnInfoObject = null;
            this.btnClose.bnInfoText = null;
            this.btnClose.bnLizenzVorhanden = true;
            this.btnClose.bnLogikVorhanden = true;
            this.btnClose.bnParentButton = null;
            this.btnClose.bnPositionierung = clsBnNETButton.enuPositionierung.UntenRechts;
            this.btnClose.bnRechtVorhanden = true;
            this.btnClose.bnStandardButton = clsBnNETButton.enuStandardButton.Schliessen;
            this.btnClose.CausesValidation = false;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnClose.IsDefault = false;
            this.btnClose.Location = new System.Drawing.Point(828, 614);
            this.btnClose.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnClose.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(113, 29);
            this.btnClose.TabIndex = 19;
            this.btnClose.Text = "Schließen";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnNew
            // 
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNew.BackColor = System.Drawing.SystemColors.Control;
            this.btnNew.bnAnzahl = null;
            this.btnNew.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnNew.bnImage")));
            this.btnNew.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnNew.bnImageDisabled")));
            this.btnNew.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnNew.bnImageDown")));
            this.btnNew.bnInfoObject = null;
            this.btnNew.bnInfoText = null;
            this.btnNew.bnLizenzVorhanden = true;
            this.btnNew.bnLogikVorhanden = true;
            this.btnNew.bnParentButton = this.btnClose;
            this.btnNew.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnNew.bnRechtVorhanden = true;
            this.btnNew.bnStandardButton = clsBnNETButton.enuStandardButton.Neu;
            this.btnNew.CausesValidation = false;
            this.btnNew.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnNew.IsDefault = false;
            this.btnNew.Location = new System.Drawing.Point(828, 579);
            this.btnNew.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnNew.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(113, 29);
            this.btnNew.TabIndex = 20;
            this.btnNew.Text = "Hinzufügen";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.BackColor = System.Drawing.SystemColors.Control;
            this.btnRemove.bnAnzahl = null;
            this.btnRemove.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.bnImage")));
            this.btnRemove.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.bnImageDisabled")));
            this.btnRemove.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnRemove.bnImageDown")));
            this.btnRemove.bnInfoObject = null;
            this.btnRemove.bnInfoText = null;
            this.btnRemove.bnLizenzVorhanden = true;
            this.btnRemove.bnLogikVorhanden = true;
            this.btnRemove.bnParentButton = this.btnNew;
            this.btnRemove.bnPositionierung = clsBnNETButton.enuPositionierung.OberhalbMitAbstand;
            this.btnRemove.bnRechtVorhanden = true;
            this.btnRemove.bnStandardButton = clsBnNETButton.enuStandardButton.Loeschen;
            this.btnRemove.CausesValidation = false;
            this.btnRemove.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRemove.IsDefault = false;
            this.btnRemove.Location = new System.Drawing.Point(828, 544);
            this.btnRemove.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnRemove.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(113, 29);
            this.btnRemove.TabIndex = 21;
            this.btnRemove.Text = "Entfernen";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnInit
            // 
            this.btnInit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInit.BackColor = System.Drawing.SystemColors.Control;
            this.btnInit.bnAnzahl = null;
            this.btnInit.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnInit.bnImage")));
            this.btnInit.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnInit.bnImageDisabled")));
            this.btnInit.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnInit.bnImageDown")));
            this.btnInit.bnInfoObject = null;
            this.btnInit.bnInfoText = null;
            this.btnInit.bnLizenzVorhanden = true;
            this.btnInit.bnLogikVorhanden = true;
            this.btnInit.bnParentButton = this.btnRemove;
            this.btnInit.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnInit.bnRechtVorhanden = true;
            this.btnInit.bnStandardButton = clsBnNETButton.enuStandardButton.Ausfuehren;
            this.btnInit.CausesValidation = false;
            this.btnInit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnInit.IsDefault = false;
            this.btnInit.Location = new System.Drawing.Point(828, 509);
            this.btnInit.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnInit.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnInit.Name = "btnInit";
            this.btnInit.Size = new System.Drawing.Size(113, 29);
            this.btnInit.TabIndex = 22;
            this.btnInit.Text = "Initialisieren";
            this.btnInit.Click += new System.EventHandler(this.btnInit_Click);
            // 
            // btnDeactivate
            // 
            this.btnDeactivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeactivate.BackColor = System.Drawing.SystemColors.Control;
            this.btnDeactivate.bnAnzahl = null;
            this.btnDeactivate.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnDeactivate.bnImage")));
            this.btnDeactivate.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnDeactivate.bnImageDisabled")));
            this.btnDeactivate.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnDeactivate.bnImageDown")));
            this.btnDeactivate.bnInfoObject = null;
            this.btnDeactivate.bnInfoText = null;
            this.btnDeactivate.bnLizenzVorhanden = true;
            this.btnDeactivate.bnLogikVorhanden = true;
            this.btnDeactivate.bnParentButton = this.btnInit;
            this.btnDeactivate.bnPositionierung = clsBnNETButton.enuPositionierung.OberhalbMitAbstand;
            this.btnDeactivate.bnRechtVorhanden = true;
            this.btnDeactivate.bnStandardButton = clsBnNETButton.enuStandardButton.Deaktivieren;
            this.btnDeactivate.CausesValidation = false;
            this.btnDeactivate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDeactivate.IsDefault = false;
            this.btnDeactivate.Location = new System.Drawing.Point(828, 474);
            this.btnDeactivate.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnDeactivate.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnDeactivate.Name = "btnDeactivate";
            this.btnDeactivate.Size = new System.Drawing.Size(113, 29);
            this.btnDeactivate.TabIndex = 23;
            this.btnDeactivate.Text = "Deaktivieren";
            this.btnDeactivate.Click += new System.EventHandler(this.btnDeactivate_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.c1FlexGrid1);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(798, 631);
            this.panel1.TabIndex = 24;
            // 
            // btnUnassign
            // 
            this.btnUnassign.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUnassign.BackColor = System.Drawing.SystemColors.Control;
            this.btnUnassign.bnAnzahl = null;
            this.btnUnassign.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnUnassign.bnImage")));
            this.btnUnassign.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnUnassign.bnImageDisabled")));
            this.btnUnassign.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnUnassign.bnImageDown")));
            this.btnUnassign.bnInfoObject = null;
            this.btnUnassign.bnInfoText = null;
            this.btnUnassign.bnLizenzVorhanden = true;
            this.btnUnassign.bnLogikVorhanden = true;
            this.btnUnassign.bnParentButton = this.btnDeactivate;
            this.btnUnassign.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnUnassign.bnRechtVorhanden = true;
            this.btnUnassign.bnStandardButton = clsBnNETButton.enuStandardButton.Aufloesen;
            this.btnUnassign.CausesValidation = false;
            this.btnUnassign.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnUnassign.IsDefault = false;
            this.btnUnassign.Location = new System.Drawing.Point(828, 439);
            this.btnUnassign.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnUnassign.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnUnassign.Name = "btnUnassign";
            this.btnUnassign.Size = new System.Drawing.Size(113, 29);
            this.btnUnassign.TabIndex = 25;
            this.btnUnassign.Text = "Zuordnung aufls.";
            this.btnUnassign.Click += new System.EventHandler(this.btnUnassign_Click);
            // 
            // btnUpdateTimeDev
            // 
            this.btnUpdateTimeDev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdateTimeDev.BackColor = System.Drawing.SystemColors.Control;
            this.btnUpdateTimeDev.bnAnzahl = null;
            this.btnUpdateTimeDev.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdateTimeDev.bnImage")));
            this.btnUpdateTimeDev.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdateTimeDev.bnImageDisabled")));
            this.btnUpdateTimeDev.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdateTimeDev.bnImageDown")));
            this.btnUpdateTimeDev.bnInfoObject = null;
            this.btnUpdateTimeDev.bnInfoText = null;
            this.btnUpdateTimeDev.bnLizenzVorhanden = true;
            this.btnUpdateTimeDev.bnLogikVorhanden = true;
            this.btnUpdateTimeDev.bnParentButton = this.btnExport;
            this.btnUpdateTimeDev.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnUpdateTimeDev.bnRechtVorhanden = true;
            this.btnUpdateTimeDev.bnStandardButton = clsBnNETButton.enuStandardButton.Ausfuehren;
            this.btnUpdateTimeDev.CausesValidation = false;
            this.btnUpdateTimeDev.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnUpdateTimeDev.IsDefault = false;
            this.btnUpdateTimeDev.Location = new System.Drawing.Point(828, 369);
            this.btnUpdateTimeDev.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnUpdateTimeDev.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnUpdateTimeDev.Name = "btnUpdateTimeDev";
            this.btnUpdateTimeDev.Size = new System.Drawing.Size(113, 29);
            this.btnUpdateTimeDev.TabIndex = 26;
            this.btnUpdateTimeDev.Text = "Zeit aktualisieren";
            this.btnUpdateTimeDev.Click += new System.EventHandler(this.btnUpdateTime_Click);
            // 
            // btnExport
            // 
            this.btnExport.AccessibleDescription = "";
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.BackColor = System.Drawing.SystemColors.Control;
            this.btnExport.bnAnzahl = null;
            this.btnExport.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnExport.bnImage")));
            this.btnExport.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnExport.bnImageDisabled")));
            this.btnExport.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnExport.bnImageDown")));
            this.btnExport.bnInfoObject = null;
            this.btnExport.bnInfoText = "";
            this.btnExport.bnLizenzVorhanden = true;
            this.btnExport.bnLogikVorhanden = true;
            this.btnExport.bnParentButton = this.btnUnassign;
            this.btnExport.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnExport.bnRechtVorhanden = true;
            this.btnExport.bnStandardButton = clsBnNETButton.enuStandardButton.Exportieren;
            this.btnExport.CausesValidation = false;
            this.btnExport.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnExport.IsDefault = false;
            this.btnExport.Location = new System.Drawing.Point(828, 404);
            this.btnExport.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnExport.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(113, 29);
            this.btnExport.TabIndex = 28;
            this.btnExport.Text = "Transakt. exp.";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.AccessibleDescription = "Löscht ggf. noch vorhandene Kassenzuordnungen, falls TSE nicht neu zugeordnet werden kann.";
            this.btnRemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveAll.BackColor = System.Drawing.SystemColors.Control;
            this.btnRemoveAll.bnAnzahl = null;
            this.btnRemoveAll.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnRemoveAll.bnImage")));
            this.btnRemoveAll.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnRemoveAll.bnImageDisabled")));
            this.btnRemoveAll.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnRemoveAll.bnImageDown")));
            this.btnRemoveAll.bnInfoObject = null;
            this.btnRemoveAll.bnInfoText = "Löscht ggf. noch vorhandene Kassenzuordnungen, falls TSE nicht neu zugeordnet werden kann.";
            this.btnRemoveAll.bnLizenzVorhanden = true;
            this.btnRemoveAll.bnLogikVorhanden = true;
            this.btnRemoveAll.bnParentButton = this.btnAssignKassenPC;
            this.btnRemoveAll.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnRemoveAll.bnRechtVorhanden = true;
            this.btnRemoveAll.bnStandardButton = clsBnNETButton.enuStandardButton.Aufloesen;
            this.btnRemoveAll.CausesValidation = false;
            this.btnRemoveAll.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnRemoveAll.IsDefault = false;
            this.btnRemoveAll.Location = new System.Drawing.Point(828, 221);
            this.btnRemoveAll.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnRemoveAll.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Size = new System.Drawing.Size(113, 29);
            this.btnRemoveAll.TabIndex = 27;
            this.btnRemoveAll.Text = "Bereinigen";
            this.btnRemoveAll.Visible = false;
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // btnAssignKassenPC
            // 
            this.btnAssignKassenPC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAssignKassenPC.BackColor = System.Drawing.SystemColors.Control;
            this.btnAssignKassenPC.bnAnzahl = null;
            this.btnAssignKassenPC.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnAssignKassenPC.bnImage")));
            this.btnAssignKassenPC.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnAssignKassenPC.bnImageDisabled")));
            this.btnAssignKassenPC.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnAssignKassenPC.bnImageDown")));
            this.btnAssignKassenPC.bnInfoObject = null;
            this.btnAssignKassenPC.bnInfoText = null;
            this.btnAssignKassenPC.bnLizenzVorhanden = true;
            this.btnAssignKassenPC.bnLogikVorhanden = true;
            this.btnAssignKassenPC.bnParentButton = null;
            this.btnAssignKassenPC.bnRechtVorhanden = true;
            this.btnAssignKassenPC.bnStandardButton = clsBnNETButton.enuStandardButton.Zuordnen;
            this.btnAssignKassenPC.CausesValidation = false;
            this.btnAssignKassenPC.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAssignKassenPC.IsDefault = false;
            this.btnAssignKassenPC.Location = new System.Drawing.Point(828, 256);
            this.btnAssignKassenPC.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnAssignKassenPC.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnAssignKassenPC.Name = "btnAssignKassenPC";
            this.btnAssignKassenPC.Size = new System.Drawing.Size(113, 29);
            this.btnAssignKassenPC.TabIndex = 31;
            this.btnAssignKassenPC.Text = "PC zuordnen";
            this.btnAssignKassenPC.Click += new System.EventHandler(this.btnAssignKassenPC_Click);
            // 
            // btnFinishTransactions
            // 
            this.btnFinishTransactions.AccessibleDescription = "";
            this.btnFinishTransactions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinishTransactions.BackColor = System.Drawing.SystemColors.Control;
            this.btnFinishTransactions.bnAnzahl = null;
            this.btnFinishTransactions.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnFinishTransactions.bnImage")));
            this.btnFinishTransactions.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnFinishTransactions.bnImageDisabled")));
            this.btnFinishTransactions.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnFinishTransactions.bnImageDown")));
            this.btnFinishTransactions.bnInfoObject = null;
            this.btnFinishTransactions.bnInfoText = "Löscht ggf. noch vorhandene Kassenzuordnungen, falls TSE nicht neu zugeordnet werden kann.";
            this.btnFinishTransactions.bnLizenzVorhanden = true;
            this.btnFinishTransactions.bnLogikVorhanden = true;
            this.btnFinishTransactions.bnParentButton = this.btnRemoveAll;
            this.btnFinishTransactions.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnFinishTransactions.bnRechtVorhanden = true;
            this.btnFinishTransactions.bnStandardButton = clsBnNETButton.enuStandardButton.Abschliessen;
            this.btnFinishTransactions.CausesValidation = false;
            this.btnFinishTransactions.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnFinishTransactions.IsDefault = false;
            this.btnFinishTransactions.Location = new System.Drawing.Point(828, 186);
            this.btnFinishTransactions.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnFinishTransactions.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnFinishTransactions.Name = "btnFinishTransactions";
            this.btnFinishTransactions.Size = new System.Drawing.Size(113, 29);
            this.btnFinishTransactions.TabIndex = 33;
            this.btnFinishTransactions.Text = "Offene Transakt. abschließen";
            this.btnFinishTransactions.Visible = false;
            this.btnFinishTransactions.Click += new System.EventHandler(this.btnFinishTransactions_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "tar";
            this.saveFileDialog1.Filter = "*.tar|";
            // 
            // btnResetPins
            // 
            this.btnResetPins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnResetPins.BackColor = System.Drawing.SystemColors.Control;
            this.btnResetPins.bnAnzahl = null;
            this.btnResetPins.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnResetPins.bnImage")));
            this.btnResetPins.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnResetPins.bnImageDisabled")));
            this.btnResetPins.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnResetPins.bnImageDown")));
            this.btnResetPins.bnInfoObject = null;
            this.btnResetPins.bnInfoText = null;
            this.btnResetPins.bnLizenzVorhanden = true;
            this.btnResetPins.bnLogikVorhanden = true;
            this.btnResetPins.bnParentButton = this.btnFinishTransactions;
            this.btnResetPins.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnResetPins.bnRechtVorhanden = true;
            this.btnResetPins.bnStandardButton = clsBnNETButton.enuStandardButton.Ausfuehren;
            this.btnResetPins.CausesValidation = false;
            this.btnResetPins.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnResetPins.IsDefault = false;
            this.btnResetPins.Location = new System.Drawing.Point(828, 151);
            this.btnResetPins.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnResetPins.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnResetPins.Name = "btnResetPins";
            this.btnResetPins.Size = new System.Drawing.Size(113, 29);
            this.btnResetPins.TabIndex = 32;
            this.btnResetPins.Text = "PINs wiederherst.";
            this.btnResetPins.Visible = false;
            this.btnResetPins.Click += new System.EventHandler(this.btnResetPins_Click);
            // 
            // btnShowInfos
            // 
            this.btnShowInfos.AccessibleDescription = "";
            this.btnShowInfos.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShowInfos.BackColor = System.Drawing.SystemColors.Control;
            this.btnShowInfos.bnAnzahl = null;
            this.btnShowInfos.bnImage = ((System.Drawing.Bitmap)(resources.GetObject("btnShowInfos.bnImage")));
            this.btnShowInfos.bnImageDisabled = ((System.Drawing.Bitmap)(resources.GetObject("btnShowInfos.bnImageDisabled")));
            this.btnShowInfos.bnImageDown = ((System.Drawing.Bitmap)(resources.GetObject("btnShowInfos.bnImageDown")));
            this.btnShowInfos.bnInfoObject = null;
            this.btnShowInfos.bnInfoText = "Löscht ggf. noch vorhandene Kassenzuordnungen, falls TSE nicht neu zugeordnet werden kann.";
            this.btnShowInfos.bnLizenzVorhanden = true;
            this.btnShowInfos.bnLogikVorhanden = true;
            this.btnShowInfos.bnParentButton = this.btnUpdateTimeDev;
            this.btnShowInfos.bnPositionierung = clsBnNETButton.enuPositionierung.Oberhalb;
            this.btnShowInfos.bnRechtVorhanden = true;
            this.btnShowInfos.bnStandardButton = clsBnNETButton.enuStandardButton.Information;
            this.btnShowInfos.CausesValidation = false;
            this.btnShowInfos.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnShowInfos.IsDefault = false;
            this.btnShowInfos.Location = new System.Drawing.Point(828, 334);
            this.btnShowInfos.MaximumSize = new System.Drawing.Size(113, 29);
            this.btnShowInfos.MinimumSize = new System.Drawing.Size(113, 29);
            this.btnShowInfos.Name = "btnShowInfos";
            this.btnShowInfos.Size = new System.Drawing.Size(113, 29);
            this.btnShowInfos.TabIndex = 34;
            this.btnShowInfos.Text = "Infos anzeigen";
            this.btnShowInfos.Click += new System.EventHandler(this.btnShowInfos_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.bnShowInfoPanel = true;
            this.ClientSize = new System.Drawing.Size(946, 655);
            this.Controls.Add(this.btnShowInfos);
            this.Controls.Add(this.btnFinishTransactions);
            this.Controls.Add(this.btnResetPins);
            this.Controls.Add(this.btnAssignKassenPC);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnUpdateTimeDev);
            this.Controls.Add(this.btnUnassign);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnDeactivate);
            this.Controls.Add(this.btnInit);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(816, 577);
            this.Name = "Form1";
            this.Text = "Administration für Technische Sicherheitseinrichtung (TSE) für Kassensysteme";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.Controls.SetChildIndex(this.lblStatus, 0);
            this.Controls.SetChildIndex(this.btnClose, 0);
            this.Controls.SetChildIndex(this.btnNew, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.btnInit, 0);
            this.Controls.SetChildIndex(this.btnDeactivate, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.btnUnassign, 0);
            this.Controls.SetChildIndex(this.btnUpdateTimeDev, 0);
            this.Controls.SetChildIndex(this.btnRemoveAll, 0);
            this.Controls.SetChildIndex(this.btnExport, 0);
            this.Controls.SetChildIndex(this.btnAssignKassenPC, 0);
            this.Controls.SetChildIndex(this.btnResetPins, 0);
            this.Controls.SetChildIndex(this.btnFinishTransactions, 0);
            this.Controls.SetChildIndex(this.btnShowInfos, 0);
            ((System.ComponentModel.ISupportInitialize)(this.c1FlexGrid1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Manages network-attached TSE devices from a single grid. Form1_Load checks the logged-on user,
 * the license and competing processes. Form1_Shown then creates the logger and config manager, and
 * LoadTses fills one grid row per stored assignment, probing each device through GetStorageInfo.
 * The grid is the state shared between loading and the actions: every button handler reads the
 * selected row's tseIp, deviceName, erreichbarkeit, status and kassenZuordnung cells and gates on
 * their text. Handlers then ask for a PIN or support code, open a fresh TseApiAsync, block on each
 * async call, and usually reload the grid with LoadTses.
 */
namespace dorvaZa
{
    using ALVEDOR.Basics.Controls.bnNETButton;
    using ALVEDOR.Basics.Controls.bnNETForm;
    using ALVEDOR.Basics.Logging;
    using ALVEDOR.Common.bnNETBasis;
    using ALVEDOR.Common.Softwareschutz.bnNETLogOn.V2;
    using ALVEDOR.Connector.bnNETLizenz;
    using ALVEDOR.Journale.Kasse.bnNETKassenbuch.Core;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Api;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Config;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Config;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.DSFinVK;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.DSFinVK.Arten.Enums;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Inputs.Transaction;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Configuration;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Information;
    using ALVEDOR.Journale.Kasse.bnNETTseInterface.Model.Outputs.Transaction;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;

    public partial class Form1 : clsBnNETForm
    {
        /// <summary>
        /// Second-factor codes accepted on the support-code path of IsAuthorizedExtended and
        /// IsAuthorizedExtendedTimeAdmin. Matching ignores case under the current culture, so an
        /// input of "xa" matches "XA".
        /// </summary>
        private readonly static string[] KodListe = new[] { "XA", "XB", "XC", "XD", "XE", "XF", "XG", "XH" };

        /// <summary>
        /// Created in Form1_Shown rather than in the constructor, together with _tseConfigManager.
        /// </summary>
        private NlogBasedLogger _logger;
        /// <summary>
        /// Set only in Form1_Shown. LoadTses and every handler that reaches the config dereference
        /// it, so they rely on Shown having run first.
        /// </summary>
        private IConfigManager _tseConfigManager;

        /// <summary>
        /// Compared with ordinal string equality against user input in CheckAlvedorSupportCode and
        /// in the non-five-character branch of both IsAuthorized methods.
        /// </summary>
        private const string AlvedorSupportFreischaltcode = "<SUPPORT_FREISCHALTCODE>";

        public Form1()
        {
            // InitializeComponent must run first, because the lines below touch base-form state
            // and the designer also sets lblStatus, which the base form supplies.
            this.InitializeComponent();
            this.bnButtonAktualisierenVisible = true;
            // Base-form toolbar clicks come in here. bnButtonClickedEventHandler only reacts to
            // Aktualisieren, which reloads the grid.
            this.bnButtonClicked += new bnButtonClickedEventHandler(this.bnButtonClickedEventHandler);
        }

        /// <summary>
        /// Reveals maintenance buttons that the designer starts hidden: Ctrl+Shift+Alt+P shows PIN
        /// reset, +B shows the cleanup, +T shows finishing open transactions. Nothing in this form
        /// hides them again once shown.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Shift && e.Control && e.Alt && e.KeyCode == Keys.P)
            {
                this.btnResetPins.Visible = true;
            }

            if (e.Shift && e.Control && e.Alt && e.KeyCode == Keys.B)
            {
                this.btnRemoveAll.Visible = true;
            }

            if (e.Shift && e.Control && e.Alt && e.KeyCode == Keys.T)
            {
                this.btnFinishTransactions.Visible = true;
            }
        }

        /// <summary>
        /// Adds a TSE by IP address. The device is written to the config as unassigned before it is
        /// probed. Only a reachable device gets its serial stored. A grid row is appended in either
        /// case without a full reload, so the new row shows "unzugeordnet".
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            var tseIp = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie die IP-Adresse der TSE ein: ", this.Text, string.Empty);
            // The IP check comes before any config write, so an invalid address leaves the config
            // untouched.
            if (!IpHelper.IpAdresseGueltig(tseIp))
            {
                MessageBox.Show(this, Properties.Resources.INVALID_IP_ADRESS, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The prompt defaults to the name the config manager reports for this PC, which is the
            // usual case of a TSE attached locally.
            var deviceName = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie den PC-Namen des Computers ein, an dem die TSE angeschlossen ist: ", this.Text, _tseConfigManager.GetCurrentPcName());

            AddToConfigUnassigned(tseIp, deviceName);

            var status = string.Empty;
            // Reachability and status both come from one GetStorageInfo call. storageInfo is null
            // when the device did not answer.
            var erreichbar = CheckErreichbarkeit(tseIp, deviceName, out var storageInfo);

            // The null-conditional chain leaves serial null for an unreachable device, and that
            // null goes into the grid's serialNo cell.
            var serial = storageInfo?.tseInformation?.serialNumber;

            if (erreichbar && storageInfo != null)
            {
                // These status texts are the exact literals that every other handler compares
                // against, case-insensitively. Changing them here means changing them everywhere.
                status = TseHelper.IsTseInitialized(storageInfo) ? "initialisiert" : "nicht initialisiert";
                _tseConfigManager.AddSerialNoToZuordnungByIp(tseIp, serial, deviceName);
            }

            // Passing an empty kassenBezeichnung makes AddToGrid write "unzugeordnet".
            AddToGrid(tseIp, deviceName, erreichbar, status, serial, string.Empty);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Selection.r1 is the top row of the selection. Row 0 is the header (the designer sets
            // Rows.Count to 1), so values below 1 mean no data row is selected. Every handler
            // below starts with this same guard.
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            // Only rows whose status is not "initialisiert" may be removed. That includes
            // unreachable rows, whose status is empty, and rows marked "außer Betrieb".
            if (!string.Equals(row["status"] as string, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var result = MessageBox.Show(this, Properties.Resources.DELETION_SAFETY_QUESTION, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    // The config entry is removed first. The grid row is then dropped by index
                    // without reloading, so the other rows keep their probed state.
                    _tseConfigManager.RemoveZuordnungByIpAdress(row["tseIp"] as string, row["deviceName"] as string);
                    c1FlexGrid1.Rows.Remove(currentRow);
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.DELETION_ONLY_WHEN_OUTOFORDER, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Initialises a reachable, uninitialised TSE. A PIN dialog runs first. Then SetUp is
        /// called with PUK, admin and TimeAdmin PIN, followed by the first login with the admin
        /// PIN. If either step fails, the stored PINs are cleared.
        /// </summary>
        private void btnInit_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;

            // "Verbunden" is the text AddToGrid writes for a device that answered GetStorageInfo.
            // Any other value, including a null cell, blocks the action.
            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var tseIp = row["tseIp"] as string;
                var deviceName = row["deviceName"] as string;

                DialogResult dialogResult;
                // The caption is empty for a normal setup. btnResetPins_Click passes a caption
                // when it opens the same dialog.
                using (var pinInput = new PinInputDialog(tseIp, deviceName, string.Empty))
                {
                    dialogResult = pinInput.ShowDialog(this);
                }

                if (dialogResult != DialogResult.OK)
                {
                    MessageBox.Show(this, Properties.Resources.PIN_FAILURE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ShowProgressBar("Initialisiere TSE...");
                    // The PINs used below are read back from the config entry after the dialog has
                    // closed, not taken from the dialog itself.
                    var configZuordnung = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);

                    // With no config entry for this IP and device name, the handler ends here
                    // without calling the device.
                    if (configZuordnung.Value == null)
                        return;

                    var adminPin = HashHelper.DecryptPin(configZuordnung.Value.Pins.AdminPin);
                    var timeAdminPin = HashHelper.DecryptPin(configZuordnung.Value.Pins.TimeAdminPin);
                    var puk = HashHelper.DecryptPin(configZuordnung.Value.Pins.Puk);

                    // Each operation builds its own TseApiAsync bound to IP and device name.
                    // GetAwaiter().GetResult() blocks the UI thread, which is why ShowProgressBar
                    // pumps messages beforehand.
                    var tseApi = new TseApiAsync();
                    tseApi.InitApi(tseIp, deviceName, true);
                    var response = tseApi.SetUp(puk, adminPin, timeAdminPin).GetAwaiter().GetResult();

                    // Success is recognised only by the internal code "EXECUTION_OK", compared
                    // case-insensitively. Every other code counts as failure.
                    if (!string.Equals(response.GetInternalErrorCode(), "EXECUTION_OK", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MessageBox.Show(this, Properties.Resources.TSE_COULD_NOT_BE_INITIALIZED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Clearing the PINs keeps config entries from holding PINs for a setup the
                        // TSE rejected; the first login is not tried then.
                        _tseConfigManager.ClearPinsByIpAdress(tseIp, deviceName);
                        // The grid is reloaded before returning so the row shows the TSE's state
                        // after the failed setup.
                        LoadTses();
                        HideProgressBar();
                        return;
                    }

                    // This step runs only after a successful SetUp. A failure here clears the PINs
                    // just like a failed SetUp does, but it still falls through to the reload
                    // below.
                    var wFlowErrorCode = tseApi.DoFirstLoginAndSetSecret(adminPin).GetAwaiter().GetResult();
                    if (wFlowErrorCode != WorkflowErrorCode.NoError)
                    {
                        MessageBox.Show(this, Properties.Resources.TSE_COULD_NOT_BE_INITIALIZED_2, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _tseConfigManager.ClearPinsByIpAdress(tseIp, deviceName);
                    }

                    LoadTses();
                    HideProgressBar();
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_ALREADY_INITIALIZED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Decommissions a TSE. It must be reachable, initialised and unassigned. Two warnings
        /// default to No, and the typed admin PIN must equal the stored one before
        /// DisableSecureElement is called.
        /// </summary>
        private void btnDeactivate_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var kassenZuordnung = row["kassenZuordnung"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                // A TSE still assigned to a register is refused. The register has to be unassigned
                // with btnUnassign first.
                if (!string.Equals(kassenZuordnung, "unzugeordnet", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show(this, Properties.Resources.TSE_STILL_ASSIGNED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter
                    // cancels the action.
                    var result = MessageBox.Show(this, Properties.Resources.SAFETY_MESSAGE, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    var adminPinInput = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie Ihren 5-stelligen Admin-PIN ein: ", this.Text);
                    // The stored admin PIN is decrypted and compared by ordinal equality. There is
                    // no support-code path here, unlike IsAuthorizedExtended.
                    var adminPinFromDb = HashHelper.DecryptPin(_tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName).Value?.Pins?.AdminPin);

                    if (!string.Equals(adminPinFromDb, adminPinInput))
                    {
                        MessageBox.Show(this, Properties.Resources.ADMIN_PIN_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        result = MessageBox.Show(this, Properties.Resources.SAFETY_MESSAGE_2, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.No)
                        {
                            return;
                        }

                        ShowProgressBar("Dekommissioniere TSE...");

                        var tseApi = new TseApiAsync();
                        tseApi.InitApi(tseIp, deviceName, true);
                        // The results of the registration workflow and of UpdateTime are ignored.
                        // Only the DisableSecureElement response below decides between success and
                        // failure.
                        tseApi.StartWorkflowForClientRegistration(adminPinInput).GetAwaiter().GetResult();
                        tseApi.UpdateTime("Administrator").GetAwaiter().GetResult();

                        var response = tseApi.DisableSecureElement().GetAwaiter().GetResult();

                        if (!string.Equals(response.GetInternalErrorCode(), "EXECUTION_OK", StringComparison.CurrentCultureIgnoreCase))
                        {
                            MessageBox.Show(this, Properties.Resources.TSE_COULD_NOT_BE_DECOMMISSIONED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            // After a successful disable, the stored PINs for this entry are
                            // removed. A false return from ClearPinsByIpAdress gets its own
                            // message.
                            MessageBox.Show(this, Properties.Resources.TSE_DECOMISSIONED_SUCCESSFULLY, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

                            // Stored PINs are removed only once the TSE is disabled.
                            if (!_tseConfigManager.ClearPinsByIpAdress(tseIp, deviceName))
                            {
                                MessageBox.Show(this, Properties.Resources.TSE_PINS_COULD_NOT_BE_DELETED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }

                        // The reload runs after both outcomes, so the row then shows "außer
                        // Betrieb" or the unchanged status.
                        LoadTses();
                        HideProgressBar();
                    }
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_DEACTIVATION, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deregisters the register client from a reachable, initialised TSE and marks the config
        /// entry unassigned. The typed admin PIN must match the stored one.
        /// </summary>
        private void btnUnassign_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var kassenZuordnung = row["kassenZuordnung"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                // An unassigned row ends the handler without any message.
                if (string.Equals(kassenZuordnung, "unzugeordnet", StringComparison.CurrentCultureIgnoreCase))
                    return;

                var result = MessageBox.Show(this, Properties.Resources.SAFETY_MESSAGE_3, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                {
                    return;
                }

                var adminPinInput = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie Ihren 5-stelligen Admin-PIN ein: ", this.Text);
                // The client ID is "<serial>-<key>", where key is the config entry's register key.
                // For example, serial "1234" and key 2 give "1234-2".
                var serial = _tseConfigManager.GetBnWinSerialNo();
                var configZuordnung = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);
                var adminPinFromDb = HashHelper.DecryptPin(configZuordnung.Value?.Pins?.AdminPin);

                if (!string.Equals(adminPinFromDb, adminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.ADMIN_PIN_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ShowProgressBar("Löse Kassenzuordung auf...");

                    var tseApi = new TseApiAsync();
                    tseApi.InitApi(tseIp, deviceName, true);
                    tseApi.StartWorkflowForClientRegistration(adminPinInput).GetAwaiter().GetResult();
                    // configZuordnung.Key is used without a check. For an unassigned entry this
                    // handler has already returned at the "unzugeordnet" test above.
                    var response = tseApi.DeregisterClient($"{serial}-{configZuordnung.Key}").GetAwaiter().GetResult();

                    if (!string.Equals(response.GetInternalErrorCode(), "EXECUTION_OK", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MessageBox.Show(this, Properties.Resources.CLIENT_COULD_NOT_BE_DEREGISTERED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // The config is changed only after the device accepted the deregistration,
                        // so the two stay consistent when the device refuses.
                        _tseConfigManager.UnassignTseByIp(tseIp, deviceName);
                    }

                    LoadTses();
                    HideProgressBar();
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_UNASSIGNMENT, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exports a TSE's data to a file chosen by the user. It requires a reachable, initialised
        /// TSE and a matching TimeAdmin PIN. The exported data is then handed to ExportHelper for
        /// archiving at the chosen path.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var timeAdminPinInput = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie Ihren 5-stelligen TimeAdmin-PIN ein: ", this.Text);
                // Comparison is ordinal against the decrypted stored TimeAdmin PIN. The
                // support-code path of IsAuthorizedExtendedTimeAdmin is not offered here.
                var timeAdminPinFromDb = HashHelper.DecryptPin(_tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName).Value?.Pins?.TimeAdminPin);

                if (!string.Equals(timeAdminPinFromDb, timeAdminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.TIME_ADMIN_PIN_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // The dialog's default extension is "tar", as set in the designer. Cancelling
                    // shows an error and exports nothing.
                    if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
                    {
                        MessageBox.Show(this, Properties.Resources.FILE_DIALOG_ABORTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        var targetPath = this.saveFileDialog1.FileName;

                        ShowProgressBar("Exportiere Daten aus TSE...");

                        var tseApi = new TseApiAsync();
                        tseApi.InitApi(tseIp, deviceName, true);
                        // The stored PIN is passed, which equals the typed one once the check
                        // above has passed. Key holds the error code and Value holds the exported
                        // data.
                        var exportResult = tseApi.Export(timeAdminPinFromDb).GetAwaiter().GetResult();

                        if (exportResult.Key != ExportErrorCode.NoError)
                        {
                            // The progress bar is hidden before the error box so the status text
                            // does not stay on "Exportiere".
                            HideProgressBar();
                            MessageBox.Show(this, string.Format(Properties.Resources.TSE_EXPORT_FAILED, exportResult.Key.ToString()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            ShowProgressBar("Archiviere Daten aus TSE...");
                            // The result is a message string: null or empty means success, and
                            // anything else is shown to the user as the error text.
                            var archivierungsErgebnis = ExportHelper.ArchiviereExportierteDaten(targetPath, exportResult.Value, tseIp);

                            if (string.IsNullOrEmpty(archivierungsErgebnis))
                            {
                                MessageBox.Show(this, Properties.Resources.TSE_EXPORT_SUCCESSUL, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                MessageBox.Show(this, archivierungsErgebnis, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            LoadTses();
                            HideProgressBar();
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_EXPORT_DATA, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the time update for an assigned, initialised TSE. Authorisation accepts the
        /// TimeAdmin PIN or the support code. The outcome of starting the transaction-recording
        /// workflow for the register's client ID decides which message appears.
        /// </summary>
        private void btnUpdateTime_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var kassenZuordnung = row["kassenZuordnung"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                // Unassigned TSEs are skipped silently, because the client ID below needs a
                // register key.
                if (string.Equals(kassenZuordnung, "unzugeordnet", StringComparison.CurrentCultureIgnoreCase))
                    return;

                var serial = _tseConfigManager.GetBnWinSerialNo();
                var device = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);

                var timeAdminPin = device.Value?.Pins?.TimeAdminPin;
                // After this call, timeAdminPin holds the decrypted stored PIN, through ref,
                // whichever path the user took.
                if (!IsAuthorizedExtendedTimeAdmin(ref timeAdminPin))
                    return;

                // The support-code path never compares against the stored PIN, so this
                // five-character check is what stops a run when the stored PIN could not be read.
                if (!PinIsValid(timeAdminPin))
                    return;

                ShowProgressBar("Setze aktuelle Uhrzeit...");

                // The format is the same "<serial>-<key>" as in btnUnassign, with the serial taken
                // from GetBnWinSerialNo.
                var clientId = $"{serial}-{device.Key}";

                var tseApi = new TseApiAsync();
                tseApi.InitApi(tseIp, deviceName, true);
                // No separate time call is made here. The WorkflowErrorCode returned by this call
                // alone selects TIME_SET or TIME_COULD_NOT_BE_SET.
                var response = tseApi.StartWorkflowForRecordingTransactions(clientId, timeAdminPin).GetAwaiter().GetResult();

                if (response != WorkflowErrorCode.NoError)
                {
                    MessageBox.Show(this, Properties.Resources.TIME_COULD_NOT_BE_SET, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.TIME_SET, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                LoadTses();
                HideProgressBar();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_UPDATE_TIME, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hidden cleanup that deregisters every client registered on the TSE except those matching
        /// the filter below, then marks the config entry unassigned. It accepts the admin PIN or
        /// the support code.
        /// </summary>
        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            // The confirmation is asked before the row is read, so a No leaves the handler before
            // any reachability check.
            var result = MessageBox.Show(this, Properties.Resources.SAFETY_MESSAGE_4, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.No) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var adminPin = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName).Value?.Pins?.AdminPin;
                // On success, adminPin holds the decrypted stored PIN. That stored PIN, not the
                // typed input, is what the device calls below receive.
                if (!IsAuthorizedExtended(ref adminPin))
                    return;

                if (!PinIsValid(adminPin))
                    return;

                ShowProgressBar("Lösche sämtliche Kassenzuordnungen zu der TSE...");

                var tseApi = new TseApiAsync();
                tseApi.InitApi(tseIp, deviceName, true);
                // The workflow result is ignored. A failed start shows up only as a null client
                // list below.
                tseApi.StartWorkflowForClientRegistration(adminPin).GetAwaiter().GetResult();

                var registeredClients = tseApi.GetRegisteredClientList().GetAwaiter().GetResult();

                // With no client list, nothing is deregistered and the config stays as it was.
                if (registeredClients == null)
                {
                    HideProgressBar();
                    return;
                }

                foreach (var client in registeredClients.registeredClientIdList)
                {
                    if (client.Contains("EPSON")) //Drucker, die von außen hinzugefügt wurden, dürfen aktuell nicht deregistriert werden
                    {
                        continue;
                    }
                    // Each deregistration result is ignored. The config is unassigned afterwards
                    // even if some deregistrations failed.
                    tseApi.DeregisterClient(client).GetAwaiter().GetResult();
                }

                _tseConfigManager.UnassignTseByIp(tseIp, deviceName);

                LoadTses();

                HideProgressBar();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_UNASSIGNMENT, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hidden support action that re-enters PINs for a config entry holding no admin PIN. It
        /// requires the support code and then reopens PinInputDialog with the reset caption. The
        /// grid is reloaded whatever the dialog returned.
        /// </summary>
        private void btnResetPins_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var tseIp = row["tseIp"] as string;
            var deviceName = row["deviceName"] as string;

            var zuordnung = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);

            // The support code is asked for even when the entry turns out to be ineligible by the
            // check below.
            if (!CheckAlvedorSupportCode())
                return;

            // An entry that still holds an admin PIN is refused. Only empty or missing PINs may be
            // entered again, so existing PINs are never overwritten.
            if (zuordnung.Value?.Pins != null && !string.IsNullOrEmpty(zuordnung.Value?.Pins?.AdminPin))
            {
                MessageBox.Show(this, Properties.Resources.RECOVER_PINS_FAILED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Any leftover PIN fields are cleared before the dialog opens.
            _tseConfigManager.ClearPinsByIpAdress(tseIp, deviceName);

            DialogResult dialogResult;
            using (var pinInput = new PinInputDialog(tseIp, deviceName, Properties.Resources.TSE_RESET_PINS_CaptionText))
            {
                dialogResult = pinInput.ShowDialog(this);
            }

            if (dialogResult != DialogResult.OK)
            {
                MessageBox.Show(this, Properties.Resources.RECOVER_PINS_FAILED_2, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.RECOVER_PINS_SUCCESSFUL, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            ShowProgressBar("TSEs werden geladen...");
            this.LoadTses();
            this.HideProgressBar();
        }

        /// <summary>
        /// Hidden action that closes every transaction still started for one register. Each
        /// transaction is finished with internal-process receipt data. The register comes from the
        /// config key, or is typed in when the TSE is unassigned.
        /// </summary>
        private void btnFinishTransactions_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var zuordnung = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);
                var timeAdminPin = zuordnung.Value?.Pins?.TimeAdminPin;
                // timeAdminPin is replaced with the decrypted stored PIN. Unlike btnUpdateTime, no
                // PinIsValid check follows.
                if (!IsAuthorizedExtendedTimeAdmin(ref timeAdminPin))
                    return;

                var kId = zuordnung.Key;
                // A key of -1 marks an unassigned entry, as in LoadTses. The user must then name
                // the register.
                if (kId == -1)
                {
                    var kIdInput = Microsoft.VisualBasic.Interaction.InputBox("Der TSE ist keine Kasse zugeordnet, bitte geben Sie die ID/Nr der Kasse ein, bei welcher Sie Transaktionen abschließen möchten (Einzelkasse-Std = 0):", this.Text, "-1");

                    try
                    {
                        // The prompt's default "-1" and the empty string returned on Cancel both
                        // end up in the catch. So does any non-integer or out-of-range input that
                        // int.Parse rejects, so one message covers all of them.
                        if (kIdInput == "-1") throw new InvalidOperationException();
                        kId = int.Parse(kIdInput);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, Properties.Resources.KASSEN_ID_INVALID, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Here the client ID takes its serial from the license through
                // BuildFullyQualifiedKassenId, unlike btnUnassign and btnUpdateTime, which use
                // GetBnWinSerialNo.
                var clientId = BuildFullyQualifiedKassenId(kId);

                ShowProgressBar("Falls vorhanden, werden offene Transaktionen nun abgeschlossen...");

                var tseApi = new TseApiAsync();
                tseApi.InitApi(tseIp, deviceName, true);
                var wFlowErrorCode = tseApi.StartWorkflowForRecordingTransactions(clientId, timeAdminPin).GetAwaiter().GetResult();

                if (wFlowErrorCode != WorkflowErrorCode.NoError)
                {
                    this.HideProgressBar();
                    MessageBox.Show(this, Properties.Resources.TSE_WFLOW_STARTING_FAILED + wFlowErrorCode.ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A null list means the query failed. An empty list makes the loop below a no-op.
                var openTransactions = tseApi.GetStartedTransactionList(clientId).GetAwaiter().GetResult();
                if (openTransactions == null)
                {
                    this.HideProgressBar();
                    MessageBox.Show(this, Properties.Resources.TSE_STARTED_TRANSACTIONLIST_ERROR, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                foreach (var openTransaction in openTransactions.startedTransactionNumberList)
                {
                    // The result of each FinishTransaction is ignored. The process type string is
                    // ProcessType.Kassenbeleg followed by "-V1". No grid reload follows.
                    tseApi.FinishTransaction(clientId, openTransaction, DSFinVKHelper.BuildProcessDataForKassenbeleg(Transaktionstyp.Kasseninterner_Vorgang), ProcessType.Kassenbeleg + "-V1", string.Empty).GetAwaiter().GetResult();
                }

                this.HideProgressBar();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_FINISH_TRANSACTIONS, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Close is followed by an explicit Dispose of this form.
            this.Close();
            this.Dispose();
        }

        /// <summary>
        /// Rebinds a TSE to the current PC. The config's device name is switched first, then the
        /// admin PIN or support code is checked, then the first login is tried, falling back to the
        /// registration workflow. Finally SetUpForPrinter is sent under the new name.
        /// </summary>
        private void btnAssignKassenPC_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            // As in btnRemoveAll, the confirmation comes before the row is read.
            var result = MessageBox.Show(this, Properties.Resources.SAFETY_MESSAGE_5, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.No) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var oldDeviceName = row["deviceName"] as string;

            var newDeviceName = this._tseConfigManager.GetCurrentPcName();

            // Versuche zuerst einen DeviceName-Wechsel
            // Es kann passieren, dass der Admin eine TSE mit kaputtem PC-Zuordnung (siehe C++ / ebwww.dll) einem neuen PCName zuordnen möchte
            // Dadurch wäre aber die TSE nicht erreichbar, daher müsste man zunächst den DeviceName in der Config wechseln, sonst greift die Logik nicht
            if (!_tseConfigManager.ChangeDeviceNameForTse(tseIp, oldDeviceName, newDeviceName))
            {
                MessageBox.Show(this, Properties.Resources.TSE_DEVICENAME_CHANGE_FAILED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // status is the grid text from the last load under the old name. Otherwise a
            // successful probe under the new name lets the action proceed.
            if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase) || CheckErreichbarkeit(tseIp, newDeviceName, out _))
            {
                // The entry is looked up under the new device name, since the config was renamed
                // above.
                var adminPin = this._tseConfigManager.GetZuordnungByIpAdress(tseIp, newDeviceName).Value?.Pins?.AdminPin;
                if (!IsAuthorizedExtended(ref adminPin))
                {
                    // Not authorised: the config keeps the old device name.
                    _tseConfigManager.ChangeDeviceNameForTse(tseIp, newDeviceName, oldDeviceName);
                    return;
                }

                ShowProgressBar("Ordne neuen PC der TSE zu...");

                var tseApi = new TseApiAsync();
                tseApi.InitApi(tseIp, newDeviceName, true);
                // A failed first login is not treated as an error. The registration workflow is
                // started instead and its result is ignored.
                var workflowResult = tseApi.DoFirstLoginAndSetSecret(adminPin).GetAwaiter().GetResult();

                if (workflowResult != WorkflowErrorCode.NoError)
                {
                    tseApi.StartWorkflowForClientRegistration(adminPin).GetAwaiter().GetResult();
                }

                var response = tseApi.SetUpForPrinter().GetAwaiter().GetResult();

                // Only the SetUpForPrinter response decides the error message, and the config
                // keeps the new device name in both outcomes.
                if (!string.Equals(response.GetInternalErrorCode(), "EXECUTION_OK", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show(this, Properties.Resources.TSE_PC_COULDNT_BE_ASSIGNED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                LoadTses();
                HideProgressBar();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_PCASSIGNMENT, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds one text report for a reachable, initialised TSE. It combines the storage info
        /// with the lists of started transactions and registered clients. Each failed query becomes
        /// a "fehlgeschlagen" line instead of stopping the report.
        /// </summary>
        private void btnShowInfos_Click(object sender, EventArgs e)
        {
            var currentRow = c1FlexGrid1.Selection.r1;
            if (currentRow < 1) return;

            var row = c1FlexGrid1.Rows[currentRow];
            var erreichbarkeit = row["erreichbarkeit"] as string;
            var status = row["status"] as string;
            var tseIp = row["tseIp"] as string;
            var deviceName = row["deviceName"] as string;

            if (!string.Equals(erreichbarkeit, "Verbunden", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_CONNECTED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (string.Equals(status, "initialisiert", StringComparison.CurrentCultureIgnoreCase))
            {
                var message = string.Empty;
                var zuordnung = _tseConfigManager.GetZuordnungByIpAdress(tseIp, deviceName);
                var adminPin = zuordnung.Value?.Pins?.AdminPin;
                // adminPin now holds the decrypted stored PIN, which the registration workflow
                // below uses.
                if (!IsAuthorizedExtended(ref adminPin))
                    return;

                var kId = zuordnung.Key;

                // As in btnFinishTransactions, an unassigned entry needs a typed register number.
                // The default "-1", Cancel, and non-numeric input all end the handler.
                if (kId == -1)
                {
                    var kIdInput = Microsoft.VisualBasic.Interaction.InputBox("Der TSE ist keine Kasse zugeordnet, bitte geben Sie die ID/Nr der Kasse ein, von welcher Sie offene Transaktionen abfragen möchten (Einzelkasse-Std = 0):", this.Text, "-1");

                    try
                    {
                        if (kIdInput == "-1") throw new InvalidOperationException();
                        kId = int.Parse(kIdInput);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, Properties.Resources.KASSEN_ID_INVALID, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                ShowProgressBar("Frage Informationen der TSE ab...");

                var tseApi = new TseApiAsync();
                tseApi.InitApi(tseIp, deviceName, true);
                // Storage info is queried before any workflow is started, so this part of the
                // report does not depend on the admin PIN.
                var info = tseApi.GetStorageInfo().GetAwaiter().GetResult();

                if (info == null)
                {
                    message += "TSE hat gültige Zeit: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "TSE ist nicht gesperrt: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "Anzahl gestarteter (offener) Transaktionen: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "Anzahl verbleibender Signaturen: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "Anzahl registrierter Clients: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "Ablaufdatum des Signatur-Zertifikats: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "SoftwareVersion der TSE: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "HardwareVersion der TSE: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                }
                else
                {
                    message += "TSE hat gültige Zeit: " + (info.tseInformation.hasValidTime ? "Ja" : "Nein") + Environment.NewLine;
                    message += "TSE ist nicht gesperrt: " + (info.tseInformation.isTSEUnlocked ? "Ja" : "Nein") + Environment.NewLine;
                    message += $"Anzahl gestarteter (offener) Transaktionen: {info.tseInformation.startedTransactions}{Environment.NewLine}";
                    message += $"Anzahl verbleibender Signaturen: {info.tseInformation.remainingSignatures}{Environment.NewLine}";
                    message += $"Anzahl registrierter Clients: {info.tseInformation.registeredClients}{Environment.NewLine}";
                    // The certificate expiry is formatted as day.month.year hour:minute, for
                    // example 05.03.2030 14:00.
                    message += $"Ablaufdatum des Signatur-Zertifikats: {info.tseInformation.certificateExpirationDate:dd.MM.yyyy HH:mm}{Environment.NewLine}";
                    message += "SoftwareVersion der TSE: " + info.tseInformation.softwareVersion + Environment.NewLine;
                    message += "HardwareVersion der TSE: " + info.tseInformation.hardwareVersion + Environment.NewLine;
                }
                message += Environment.NewLine;

                var clientId = BuildFullyQualifiedKassenId(kId);
                // Both lists below need this workflow. If it fails, both lines are reported as
                // failed without querying.
                var workflowResult = tseApi.StartWorkflowForClientRegistration(adminPin).GetAwaiter().GetResult();
                if (workflowResult != WorkflowErrorCode.NoError)
                {
                    message += "Liste gestarteter (offener) Transaktionen: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    message += "Liste registrierter Clients (Kassen): -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                }
                else
                {
                    // Started transactions are listed only for the single client ID built from
                    // kId, not for every client on the TSE.
                    var openTransactions = tseApi.GetStartedTransactionList(clientId).GetAwaiter().GetResult();
                    if (openTransactions == null)
                    {
                        message += "Liste gestarteter (offener) Transaktionen: -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    }
                    else
                    {
                        message += "Liste gestarteter (offener) Transaktionen: " + string.Join(",", openTransactions.startedTransactionNumberList) + Environment.NewLine;
                    }

                    var clients = tseApi.GetRegisteredClientList().GetAwaiter().GetResult();
                    if (clients == null)
                    {
                        message += "Liste registrierter Clients (Kassen): -Anfrage an TSE fehlgeschlagen-" + Environment.NewLine;
                    }
                    else
                    {
                        message += "Liste registrierter Clients (Kassen): " + string.Join(",", clients.registeredClientIdList) + Environment.NewLine;
                    }
                }

                this.HideProgressBar();

                MessageBox.Show(this, message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.TSE_NOT_INITIALIZED_SHOW_INFOS, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Gatekeeper run before the form is shown. It requires a completed logon, the user named
        /// ADMIN (ignoring case), a TSE license, and that none of the listed processes is still
        /// running. Each failed check closes the form.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            using (var login = new clsLogOn())
            {
                var init = login.LogOn();

                // A null result means the logon did not complete, so the form closes without a
                // message.
                if (init == null)
                {
                    this.Close();
                    return;
                }

                var benutzer = login.get_Benuzter(init);
                if (!string.Equals(benutzer.Benutzername, "ADMIN", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show(this, Properties.Resources.ONLY_VALID_USER_ADMIN, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }

                if (!LizenzHelper.IsTseLicensed())
                {
                    MessageBox.Show(this, Properties.Resources.NO_TSE_LICENSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }

                try
                {

                    // These processes are checked in order. Any instance still running triggers a
                    // Retry/Cancel prompt.
                    var processNames = new[] { "bnWin", "_bnStart", "bnNETBarverkauf", "bnNETKassenbuch" };

                    for (int i = 0; i < processNames.Length; i++)
                    {
                        var processes = Process.GetProcessesByName(processNames[i]);
                        if (processes.Length > 0)
                        {
                            // Instances that have already exited are ignored, so a stale process
                            // entry does not block the start.
                            if (processes.All(p => p.HasExited))
                            {
                                continue;
                            }

                            var processResult = MessageBox.Show(this, Properties.Resources.TSE_BARVERKAUF_OFFEN, this.Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                            // Setting i to -1 makes the loop's increment restart at 0, so Retry
                            // rescans every name from the first. Cancel closes the form while the
                            // loop goes on checking the remaining names.
                            if (processResult == DialogResult.Retry)
                                i = -1;
                            else
                                this.Close();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The config manager is created here, after Form1_Load's checks have passed, and the grid
        /// is filled right after it.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            this._logger = new NlogBasedLogger("TSEAdministration");
            this._tseConfigManager = new ConfigManager(this._logger);

            ShowProgressBar("TSEs werden geladen...");
            LoadTses();
            HideProgressBar();
        }

        /// <summary>
        /// Rebuilds the grid from the stored assignments. Each entry is probed, its status derived,
        /// and its register named. If any entry lacks a device name, those names are collected
        /// (automatically or by prompt) and written back to the config after the loop.
        /// </summary>
        private void LoadTses()
        {
            var zuordnungenFromDb = _tseConfigManager.GetZuordnungen();

            // Removes every row except the header at index 0. With only the header present, the
            // range is empty.
            c1FlexGrid1.Rows.RemoveRange(1, c1FlexGrid1.Rows.Count - 1);

            // Konvertierung zu 5.1.0: Ab 5.1.0 können unterhalb eines Hauptmandanten BNs mit mehreren Datenbanken betrieben werden, was aber das Problem bringt, dass derselbe PC
            // im DB-Modus für mehrere Datenbanken eine TSE zugeordnet haben kann. Nach einem C#-Konvert wird also überprüft (da sich der ConfigName zu <Computername>_<BnWinSerialNo>),
            // welche TSEs unter dem neuen Confignamen nicht gefunden werden. Diese werden dann mit einem Infotext erkannt und sollen vom Admin manuell wieder zugeordnet werden
            // (d. h. der enstprechende Computername wird wieder gesucht).

            var manuellZuZuordnendeTses = false;
            var manuellZuordnungInput = new Dictionary<KeyValuePair<int, string>, string>();
            // A single entry with a blank DeviceName switches the whole pass into conversion mode,
            // announced once before the loop.
            if (zuordnungenFromDb.Any(z => string.IsNullOrWhiteSpace(z.Value?.DeviceName)))
            {
                this.HideProgressBar();
                MessageBox.Show(this, Properties.Resources.CONFIG_NEEDS_CONVERSION, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                manuellZuZuordnendeTses = true;

                this.ShowProgressBar("TSEs werden geladen...");
            }

            foreach (var zFromDb in zuordnungenFromDb)
            {
                // Null entries get no grid row.
                if (zFromDb.Value == null)
                    continue;

                var tseIp = zFromDb.Value.IpAdresse;
                var serial = zFromDb.Value.SerialNo;
                var deviceName = zFromDb.Value.DeviceName;

                var status = string.Empty;
                // For an entry still missing its device name, this probe runs with a blank name.
                var erreichbar = CheckErreichbarkeit(tseIp, deviceName, out var storageInfo);

                if (erreichbar && storageInfo != null)
                {
                    // Status is one of three texts. Initialised takes precedence over
                    // decommissioned, and a device that did not answer keeps the empty status.
                    status = TseHelper.IsTseInitialized(storageInfo) ? "initialisiert" : (TseHelper.IsTseDecommisioned(storageInfo) ? "außer Betrieb" : "nicht initialisiert");

                    // The self-test only runs for an initialised TSE that reports it needs one.
                    if (TseHelper.TseNeedsSelfTest(storageInfo) && TseHelper.IsTseInitialized(storageInfo))
                    {
                        this.HideProgressBar();
                        MessageBox.Show(this, Properties.Resources.TSE_NEEDS_SELFTEST, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        this.ShowProgressBar("TSE Selbsttest läuft... \nBitte warten Sie.");

                        var selbsttestErfolgreich = DoTseSelfTest(tseIp, deviceName);

                        this.HideProgressBar();

                        if (selbsttestErfolgreich)
                        {
                            MessageBox.Show(this, Properties.Resources.TSE_SELFTEST_SUCCESS, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show(this, Properties.Resources.TSE_SELFTEST_FAILED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        this.ShowProgressBar("Aufgaben werden abgeschlossen...");
                        // This returns from LoadTses entirely. Entries after this one get no grid
                        // row in this pass, and the conversion write-back at the end is skipped.
                        return;
                    }
                }

                var kassenBezeichnung = string.Empty;
                // Key 0 is the default single-register entry and key -1 an unassigned one, which
                // keeps the empty label that AddToGrid shows as "unzugeordnet". Any other key is
                // looked up by Id among the registers.
                if (zFromDb.Key == 0)
                {
                    kassenBezeichnung = "Einzelkasse-Standard";
                }
                else if (zFromDb.Key != -1)
                {
                    using (var kbMgr = new KassenbelegManager())
                    {
                        // A register that no longer exists yields a placeholder label instead of
                        // an empty one, so the row does not read as unassigned.
                        var kasseFromDb = kbMgr.KassenServer.Kassen.Cast<Kasse>().Where(k => k.Id == zFromDb.Key).FirstOrDefault();
                        kassenBezeichnung = kasseFromDb != null ? kasseFromDb.Bezeichnung : "zugeordnete Kasse wurde gelöscht";
                    }
                }

                if (manuellZuZuordnendeTses)
                {
                    this.HideProgressBar();

                    if (string.IsNullOrWhiteSpace(deviceName))
                    {
                        if (CheckErreichbarkeit(tseIp, this._tseConfigManager.GetCurrentPcName(), out _) && string.Equals(tseIp, "127.0.0.1"))
                        {
                            deviceName = this._tseConfigManager.GetCurrentPcName();
                        }

                        if (string.IsNullOrWhiteSpace(deviceName))
                        {
                            // Otherwise the admin types the device name, guided by the entry's IP
                            // and register label.
                            deviceName = Microsoft.VisualBasic.Interaction.InputBox(string.Format(Properties.Resources.CONFIG_CONVERSION_MANUAL, $"[IP-Adresse: {zFromDb.Value.IpAdresse}, zugeordnete Kasse: {kassenBezeichnung}]"), "Manuelle Zuordnung");
                        }

                        // The key is the pair of register key and IP. Dictionary.Add throws if two
                        // entries share both values.
                        manuellZuordnungInput.Add(new KeyValuePair<int, string>(zFromDb.Key, zFromDb.Value?.IpAdresse), deviceName);
                    }

                    this.ShowProgressBar("Aufgaben werden abgeschlossen...");
                }

                // In conversion mode the grid already shows the chosen device name, although the
                // config is only updated after the loop.
                AddToGrid(tseIp, deviceName, erreichbar, status, serial, kassenBezeichnung);
            }

            if (manuellZuZuordnendeTses)
            {
                var success = true;

                foreach (var manuell in manuellZuordnungInput)
                {
                    // One failed write marks the whole conversion as failed, but every remaining
                    // entry is still attempted.
                    if (!_tseConfigManager.SetDeviceNameForTseByIpAndKey(manuell.Key.Key, manuell.Key.Value, manuell.Value))
                        success = false;
                }

                this.HideProgressBar();

                if (success)
                {
                    MessageBox.Show(this, Properties.Resources.CONFIG_CONVERSION_SUCCESS, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.CONFIG_CONVERSION_FAILED, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // LoadTses leaves the progress bar running here, and every caller hides it
                // afterwards.
                this.ShowProgressBar("Aufgaben werden abgeschlossen...");
            }
        }

        /// <summary>
        /// Runs the device self-test and reports success only for "EXECUTION_OK". Unlike the
        /// handlers, this comparison is case-sensitive.
        /// </summary>
        private bool DoTseSelfTest(string tseIp, string deviceName)
        {
            var tseApi = new TseApiAsync();
            tseApi.InitApi(tseIp, deviceName, true);
            var response = tseApi.RunTSESelfTest().GetAwaiter().GetResult();
            return string.Equals(response.GetInternalErrorCode(), "EXECUTION_OK");
        }

        private void bnButtonClickedEventHandler(enuButton button)
        {
            switch (button)
            {
                case enuButton.Aktualisieren:
                    ShowProgressBar("TSEs werden geladen...");
                    LoadTses();
                    HideProgressBar();
                    break;
            }
        }

        /// <summary>
        /// Application.DoEvents lets the status strip repaint before the blocking device calls that
        /// follow on the UI thread.
        /// </summary>
        private void ShowProgressBar(string progressText)
        {
            this.bnStatusProgress = enuStatusProgress.Marquee;
            this.bnStatusProgressText = progressText;
            Application.DoEvents();
        }

        private void HideProgressBar()
        {
            // Turns the marquee off and clears the text, then pumps messages so the change appears
            // before any following message box.
            this.bnStatusProgress = enuStatusProgress.Aus;
            this.bnStatusProgressText = string.Empty;
            Application.DoEvents();
        }

        private void AddToConfigUnassigned(string tseIp, string deviceName)
        {
            _tseConfigManager.AddUnassignedTse(tseIp, deviceName);
        }

        /// <summary>
        /// Reachability is defined solely as a non-null storage info. Callers reuse the out value
        /// to derive the status without a second query.
        /// </summary>
        private bool CheckErreichbarkeit(string tseIp, string deviceName, out StorageInfo storageInfo)
        {
            var tseApi = new TseApiAsync();
            tseApi.InitApi(tseIp, deviceName, true);
            storageInfo = tseApi.GetStorageInfo().GetAwaiter().GetResult();
            return storageInfo != null;
        }

        /// <summary>
        /// Writes the exact cell texts the handlers test, "Verbunden" and "unzugeordnet", and makes
        /// the row read-only.
        /// </summary>
        private void AddToGrid(string tseIp, string deviceName, bool erreichbar, string status, string serialNo, string kassenBezeichnung)
        {
            var row = c1FlexGrid1.Rows.Add();
            row["tseIp"] = tseIp;
            row["deviceName"] = deviceName;
            row["erreichbarkeit"] = erreichbar ? "Verbunden" : "Nicht erreichbar";
            row["status"] = status;
            row["serialNo"] = serialNo;
            row["kassenZuordnung"] = string.IsNullOrEmpty(kassenBezeichnung) ? "unzugeordnet" : kassenBezeichnung;
            row.AllowEditing = false;
        }

        /// <summary>
        /// Single-factor support check used by btnResetPins. Unlike IsAuthorizedExtended, no short
        /// code is asked for afterwards.
        /// </summary>
        private bool CheckAlvedorSupportCode()
        {
            var unlockCode = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie einen Freischaltcode des ALVEDOR-Supports zur Bestätigung ein: ", this.Text);
            if (!string.Equals(AlvedorSupportFreischaltcode, unlockCode))
            {
                MessageBox.Show(this, Properties.Resources.UNLOCK_CODE_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Input of exactly five characters is treated as a PIN and compared with the decrypted
        /// stored admin PIN. Any other length must equal the support code and then one of KodListe.
        /// For example, "12345" takes the PIN path, while Cancel returns "" (length 0), takes the
        /// support path and fails with UNLOCK_CODE_FALSE. On success the ref argument is replaced
        /// with the decrypted stored PIN on either path.
        /// </summary>
        private bool IsAuthorizedExtended(ref string adminPinFromDb)
        {
            var decrypted = HashHelper.DecryptPin(adminPinFromDb);
            var adminPinInput = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie Ihren 5-stelligen Admin-PIN oder einen Freischaltcode des ALVEDOR-Supports zur Bestätigung ein: ", this.Text);

            if (adminPinInput.Length != 5)
            {
                if (!string.Equals(AlvedorSupportFreischaltcode, adminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.UNLOCK_CODE_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                var kuerzel = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie zur weiteren Bestätigung noch ein beliebiges Benutzerkürzel eines ALVEDOR-KODs ein: ", this.Text);

                if (!KodListe.Any(kod => kod.Equals(kuerzel, StringComparison.CurrentCultureIgnoreCase)))
                {
                    MessageBox.Show(this, Properties.Resources.INVALID_KOD, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                if (!string.Equals(decrypted, adminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.ADMIN_PIN_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // Even on the support path the caller receives the stored PIN, never the typed code,
            // for its device calls.
            adminPinFromDb = decrypted;
            return true;
        }

        /// <summary>
        /// Same two-path check as IsAuthorizedExtended, but against the TimeAdmin PIN and with its
        /// own mismatch message. On success the ref argument again becomes the decrypted stored
        /// value.
        /// </summary>
        private bool IsAuthorizedExtendedTimeAdmin(ref string timeAdminPinFromDb)
        {
            var decrypted = HashHelper.DecryptPin(timeAdminPinFromDb);
            var timeAdminPinInput = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie Ihren 5-stelligen TimeAdmin-PIN oder einen Freischaltcode des ALVEDOR-Supports zur Bestätigung ein: ", this.Text);

            if (timeAdminPinInput.Length != 5)
            {
                if (!string.Equals(AlvedorSupportFreischaltcode, timeAdminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.UNLOCK_CODE_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                var kuerzel = Microsoft.VisualBasic.Interaction.InputBox("Bitte geben Sie zur weiteren Bestätigung noch ein beliebiges Benutzerkürzel eines ALVEDOR-KODs ein: ", this.Text);

                if (!KodListe.Any(kod => kod.Equals(kuerzel, StringComparison.CurrentCultureIgnoreCase)))
                {
                    MessageBox.Show(this, Properties.Resources.INVALID_KOD, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                if (!string.Equals(decrypted, timeAdminPinInput))
                {
                    MessageBox.Show(this, Properties.Resources.TIME_ADMIN_PIN_FALSE, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            timeAdminPinFromDb = decrypted;
            return true;
        }

        /// <summary>
        /// Accepts exactly five characters and otherwise reports that the PIN could not be read
        /// from the config. For example, "1234" fails and "12345" passes.
        /// </summary>
        private bool PinIsValid(string pin)
        {
            var result = pin.Length == 5;

            if (!result)
            {
                MessageBox.Show(this, Properties.Resources.COULDNT_READ_PIN_FROM_DB, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return result;
        }

        /// <summary>
        /// Builds "&lt;license serial&gt;-&lt;register id&gt;" from the installation's license. For
        /// example, register 0 gives "&lt;serial&gt;-0". btnFinishTransactions and btnShowInfos use
        /// it.
        /// </summary>
        private string BuildFullyQualifiedKassenId(int kId)
        {
            var lizenz = (Lizenzierung)clsBnNETInit.Lizenzierung;
            var bnSeriennummer = lizenz.LiefereSeriennummer();
            return $"{bnSeriennummer}-{kId}";
        }
    }
}

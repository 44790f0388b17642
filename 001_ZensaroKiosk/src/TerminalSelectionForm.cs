/*
 * Dialog that, on Load, fetches the client's terminals from ZensaroClient into a drop-down showing
 * each item's Name, and selects the first one. OK passes the selected item to Select, which writes
 * the terminal's id, name and AppInstanceId into GlobalSettings.Config.Terminal, saves and closes
 * with OK. Cancel closes through the button's own DialogResult without touching config.
 * LoadTerminals, Select and Terminals are public, so the form can be driven without the UI.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zensaro.Kiosk.ApiClients;
using Zensaro.Kiosk.ApiClients.ZensaroModels;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk
{
    /// <summary>
    /// Lists the client's terminals; OK stores the chosen one (with a new AppInstanceId when it has
    /// none) and answers DialogResult.OK.
    /// </summary>
    public class TerminalSelectionForm : Form
    {
        /// <summary>
        /// DropDownList forbids typed text, so SelectedItem is always one of the loaded terminals
        /// or null.
        /// </summary>
        private readonly ComboBox cmbTerminals = new ComboBox { Left = 20, Top = 20, Width = 290, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
        private readonly Button btnOk = new Button { Text = "Tamam", Left = 20, Top = 60, Width = 140 };
        private readonly Button btnCancel = new Button { Text = "İptal", Left = 170, Top = 60, Width = 140, DialogResult = DialogResult.Cancel };
        private readonly Label lblMessage = new Label { Left = 20, Top = 95, Width = 290, Height = 40, ForeColor = Color.Red };

        public TerminalSelectionForm()
        {
            Text = "Terminal Seçimi";
            ClientSize = new Size(330, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { cmbTerminals, btnOk, btnCancel, lblMessage });
            CancelButton = btnCancel;
            btnOk.Click += (s, e) => Select(cmbTerminals.SelectedItem as ZensaroTerminalData);
            // LoadTerminals catches its own failures, so an unreachable API leaves the list
            // unchanged (empty on first load) and shows the reason instead of failing Load.
            Load += async (s, e) => await LoadTerminals();
        }

        public ComboBox.ObjectCollection Terminals => cmbTerminals.Items;

        public async Task LoadTerminals()
        {
            try
            {
                var terminals = await new ZensaroClient(GlobalSettings.Config.Api.Url).GetTerminals();
                // Cleared first so that a repeated call replaces the list instead of appending
                // duplicates.
                cmbTerminals.Items.Clear();
                cmbTerminals.Items.AddRange(terminals.Items.ToArray());
                // With no terminals nothing is selected, so OK then reaches the null check in
                // Select.
                if (cmbTerminals.Items.Count > 0)
                    cmbTerminals.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
            }
        }

        public void Select(ZensaroTerminalData terminal)
        {
            if (terminal == null)
            {
                lblMessage.Text = "Terminal seçiniz.";
                return;
            }
            GlobalSettings.Config.Terminal.Id = terminal.Id.ToString();
            GlobalSettings.Config.Terminal.Name = terminal.Name;
            GlobalSettings.Config.Terminal.AppInstanceId = string.IsNullOrEmpty(terminal.AppInstanceId) ? Guid.NewGuid().ToString() : terminal.AppInstanceId;
            ConfigProvider.Save();
            DialogResult = DialogResult.OK;
        }
    }
}

/*
 * Lets an operator choose which fiscal register vendor the kiosk uses, pair or unpair it, and
 * persist the choice. The constructor binds the vendor dropdown and fills the per-vendor text
 * boxes from GlobalSettings.Config. Three helpers, refreshMatchPanel, checkPanelTab and
 * checkSaveBtn, then bring the visible tab, the pairing status and the Save button in line with
 * the selection; they run once in the constructor and again on each user change after Load. The
 * pair button sends control to one vendor's match method. That method pairs or unpairs through the
 * connector kept in ConnectorStore, turns off the other vendors' Enabled flags when pairing
 * succeeds, saves the config and reports the register type to the terminal API. Save writes the
 * form back to the config, reports to the API and rebuilds the SignalR connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;
using System.Net.Sockets;
using Telbetra.PosLibrary.Pavo;
using Telbetra.PosLibrary.Inpos;
using Telbetra.PosLibrary.Hugin;
using Telbetra.PosLibrary.Ingenico;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.SignalR.Client;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Utils;
using Zensaro.Kiosk.Socket;
using Zensaro.Kiosk.ApiClients;
using Zensaro.Kiosk.ApiClients.ZensaroModels;

namespace Zensaro.Kiosk
{
    public partial class SettingsForm : Form
    {
        HspLogger _hspLogger;
        /// <summary>
        /// Hub connection wrapper that autoConnectSignalR re-initialises after a save; _trayIcon is
        /// passed to its Init.
        /// </summary>
        RetailPosSocket _connection;
        NotifyIcon _trayIcon;
        /// <summary>
        /// Stays true until the Load event. Binding DataSource and setting SelectedValue in the
        /// constructor can raise SelectedIndexChanged, so the handler ignores those events and the
        /// constructor runs the three sync helpers itself.
        /// </summary>
        private bool isFormLoading = true;
        public SettingsForm(HspLogger hsplog, NotifyIcon trayIcon, RetailPosSocket connection)
        {
            InitializeComponent();
            _hspLogger = hsplog;
            _connection = connection;
            _trayIcon = trayIcon;

            // Keys are the WorkId strings stored in config and compared across this form: "2"
            // Pavo, "3" Hugin, "4" Ingenico, "5" inPos. The empty key means no integration.
            // GetOkcType maps the same keys.
            var dropdownOptions = new Dictionary<string, string>
            {
                { "", "Entegrasyon Yok" },
                { "2", "Pavo" },
                { "3", "Hugin" },
                { "4", "Ingenico" },
                { "5", "inPos" },
            };
            // The list holds KeyValuePair items, so DisplayMember "Value" shows the vendor name
            // and ValueMember "Key" makes SelectedValue the WorkId string.
            workTypeComboBox.DataSource = dropdownOptions.ToList();
            workTypeComboBox.DisplayMember = "Value";
            workTypeComboBox.ValueMember = "Key";

            // A non-empty saved WorkType only decides that some vendor was chosen; the item
            // actually selected is looked up by WorkId.
            if (GlobalSettings.Config.Terminal.WorkType != null && GlobalSettings.Config.Terminal.WorkType.Length > 0)
            {
                workTypeComboBox.SelectedValue = GlobalSettings.Config.Terminal.WorkId;
            }
            else
            {
                workTypeComboBox.SelectedValue = "";
            }

            pavoSerialNumberTextBox.Text = GlobalSettings.Config.Pavo.SerialNo;
            pavoIpAddressTextBox.Text = GlobalSettings.Config.Pavo.IpAdress;
            // Port is an int, so an unset port shows as "0", not as empty text.
            pavoPortTextbox.Text = GlobalSettings.Config.Pavo.Port.ToString();

            huginIpAddressTextBox.Text = GlobalSettings.Config.Hugin.IpAdress;
            huginPortTextBox.Text = GlobalSettings.Config.Hugin.Port.ToString();
            huginSicilNoTextBox.Text = GlobalSettings.Config.Hugin.SerialNo;

            ingenicoIpTextBox.Text = GlobalSettings.Config.Ingenico.IpAdress;
            ingenicoPortTextBox.Text = GlobalSettings.Config.Ingenico.Port.ToString();

            //default setttings
            if (pavoSerialNumberTextBox.Text.Length == 0)
            {
                // Each fallback fills a box only if it is still empty after loading, so a value
                // that came from config is kept.
                pavoSerialNumberTextBox.Text = "PAV860024965";
            }

            if (pavoIpAddressTextBox.Text.Length == 0)
            {
                pavoIpAddressTextBox.Text = "192.168.1.1";
            }

            if (pavoPortTextbox.Text.Length == 0)
            {
                pavoPortTextbox.Text = "4567";
            }

            if (huginSicilNoTextBox.Text.Length == 0)
            {
                huginSicilNoTextBox.Text = "FT40042211";
            }

            if (huginIpAddressTextBox.Text.Length == 0)
            {
                huginIpAddressTextBox.Text = "192.168.1.1";
            }

            if (huginPortTextBox.Text.Length == 0)
            {
                huginPortTextBox.Text = "4444";
            }

            if (ingenicoIpTextBox.Text.Length == 0)
            {
                ingenicoIpTextBox.Text = "192.168.1.1";
            }

            if (ingenicoPortTextBox.Text.Length == 0)
            {
                ingenicoPortTextBox.Text = "7500";
            }

            // The inPos boxes are not filled from config in this constructor, so these three
            // checks test the text set in the designer.
            if (inposIpAddress.Text.Length == 0)
            {
                inposIpAddress.Text = "192.168.004.095";
            }

            if (inposPortTxt.Text.Length == 0)
            {
                inposPortTxt.Text = "59000";
            }

            if (inposSicilTxt.Text.Length == 0)
            {
                inposSicilTxt.Text = "T60008697969";
            }
            // refreshMatchPanel shows or hides the pairing status, checkPanelTab leaves only the
            // chosen vendor's tab, and checkSaveBtn allows Save only once that vendor is paired.
            refreshMatchPanel();
            checkPanelTab();
            checkSaveBtn();

        }
        private void SettingsForm_Load(object sender, EventArgs e)
        {
            // From here on, selection changes come from the user and resync the panel, tabs and
            // Save button.
            isFormLoading = false;
        }
        private void settingsSaveBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // WorkId takes the selected key and WorkType the displayed text, so choosing Hugin
                // stores "3" and "Hugin"; choosing "Entegrasyon Yok" stores an empty WorkId.
                GlobalSettings.Config.Terminal.WorkId = workTypeComboBox.SelectedValue?.ToString();
                GlobalSettings.Config.Terminal.WorkType = workTypeComboBox.GetItemText(workTypeComboBox.SelectedItem);

                GlobalSettings.Config.Pavo.SerialNo = pavoSerialNumberTextBox.Text;
                GlobalSettings.Config.Pavo.IpAdress = pavoIpAddressTextBox.Text;
                // int.Parse throws on a non-numeric port. The catch below then logs the error, the
                // save and API update are skipped, and the dialog stays open.
                GlobalSettings.Config.Pavo.Port = int.Parse(pavoPortTextbox.Text);

                // Ingenico and inPos fields are not written here; they reach the config only
                // through IngenicoMatch and InPosMatch.
                GlobalSettings.Config.Hugin.IpAdress = huginIpAddressTextBox.Text;
                GlobalSettings.Config.Hugin.Port = int.Parse(huginPortTextBox.Text);
                GlobalSettings.Config.Hugin.SerialNo = huginSicilNoTextBox.Text;

                // Choosing no register turns off every vendor and closes and drops the stored
                // connectors so no stale pairing stays in use. InPos.Enabled and InposConnector
                // are not touched here.
                if (GlobalSettings.Config.Terminal.WorkId.IsEmpty())
                {
                    GlobalSettings.Config.Pavo.Enabled = false;
                    GlobalSettings.Config.Hugin.Enabled = false;
                    GlobalSettings.Config.Ingenico.Enabled = false;
                    // Hugin closes its Connection and Ingenico closes the connector itself; the
                    // Pavo connector is only dropped.
                    ConnectorStore.HuginConnector?.Connection?.Close();
                    ConnectorStore.IngenicoConnector?.Close();
                    ConnectorStore.PavoConnector = null;
                    ConnectorStore.HuginConnector = null;
                    ConnectorStore.IngenicoConnector = null;
                    matchLabel.Text = "beklemede";
                    matchLabel.ForeColor = System.Drawing.Color.Black;
                    matchBtn.Text = "EŞLEŞTİR";
                }

                // Saving comes after all config edits because UpdateTerminalSettings then reads
                // WorkId from the same config.
                ConfigProvider.Save();
                _hspLogger.LogInfo("Settings changed.");

                // API'ye terminal ayarlarını gönder
                UpdateTerminalSettings();

                // Runs only when the save succeeded, so the hub connection is rebuilt with the new
                // settings in place.
                autoConnectSignalR();
            }
            catch (Exception exc)
            {
                // The error is logged, not shown to the user; DialogResult is left unset so the
                // dialog stays open.
                _hspLogger.LogError(exc, "Ayar kaydetme hatası");
                return;
            }

            // A failed save has returned above, so only a saved dialog closes with Yes.
            DialogResult = DialogResult.Yes;
        }

        private void workTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips events raised while the constructor is still binding the dropdown.
            if (isFormLoading) return;
            refreshMatchPanel();
            checkPanelTab();
            checkSaveBtn();

        }

        private void matchBtn_Click(object sender, EventArgs e)
        {
            matchSelectedDevice();

        }

        private void refreshMatchPanel()
        {
            // With no vendor chosen, the whole pairing area is hidden.
            string selectedWork = workTypeComboBox.SelectedValue?.ToString();

            if (string.IsNullOrEmpty(selectedWork))
            {
                matchPanel.Visible = false;
                matchLabel.Visible = false;
                return;
            }

            matchPanel.Visible = true;
            matchLabel.Visible = true;

            // Status comes from each vendor's Enabled flag. The Pavo button keeps the EŞLEŞTİR
            // text even when paired, while Hugin, inPos and Ingenico switch to SONLANDIR when
            // paired.
            if (selectedWork == "2")
            {
                matchLabel.Text = GlobalSettings.Config.Pavo.Enabled ? "eşleşti" : "beklemede";
                matchLabel.ForeColor = GlobalSettings.Config.Pavo.Enabled ? Color.Green : Color.Black;
                matchBtn.Text = "EŞLEŞTİR";
            }
            else if (selectedWork == "3")
            {
                bool isActive = GlobalSettings.Config.Hugin.Enabled;
                matchBtn.Text = isActive ? "SONLANDIR" : "EŞLEŞTİR";
                matchLabel.Text = isActive ? "eşleşti" : "beklemede";
                matchLabel.ForeColor = isActive ? Color.Green : Color.Black;
            }
            else if (selectedWork == "5")
            {
                bool isActive = GlobalSettings.Config.InPos.Enabled;
                matchBtn.Text = isActive ? "SONLANDIR" : "EŞLEŞTİR";
                matchLabel.Text = isActive ? "eşleşti" : "beklemede";
                matchLabel.ForeColor = isActive ? Color.Green : Color.Black;
            }
            else if (selectedWork == "4")
            {
                bool isActive = GlobalSettings.Config.Ingenico.Enabled;
                matchBtn.Text = isActive ? "SONLANDIR" : "EŞLEŞTİR";
                matchLabel.Text = isActive ? "eşleşti" : "beklemede";
                matchLabel.ForeColor = isActive ? Color.Green : Color.Black;
            }
        }

        private void checkPanelTab()
        {

            // All four pages are removed and at most the chosen one is added back, so the
            // TabControl shows a single vendor. The page objects stay in fields, so their text
            // boxes keep their values while hidden and settingsSaveBtn_Click can still read the
            // Pavo and Hugin boxes.
            string selectedWork = workTypeComboBox.SelectedValue?.ToString();

            workTab.TabPages.Remove(pavoTabPage);
            workTab.TabPages.Remove(huginTabPage);
            workTab.TabPages.Remove(ingenicoTabPage);
            workTab.TabPages.Remove(inposTabPage);

            if (selectedWork == null || selectedWork.Length == 0)
            {
                return;
            }
            else if (selectedWork == "2")
            {
                workTab.TabPages.Add(pavoTabPage);
            }
            else if (selectedWork == "3")
            {
                workTab.TabPages.Add(huginTabPage);
            }
            else if (selectedWork == "4")
            {
                workTab.TabPages.Add(ingenicoTabPage);
            }
            else if (selectedWork == "5")
            {
                workTab.TabPages.Add(inposTabPage);
            }

        }

        private void checkSaveBtn()
        {

            // Save is allowed with no vendor chosen, or only when the chosen vendor's Enabled flag
            // is true. For example, picking "3" while Hugin.Enabled is false keeps Save off until
            // HuginMatch pairs successfully.
            string selectedWork = workTypeComboBox.SelectedValue?.ToString();
            if (selectedWork == null || selectedWork.Length == 0)
            {
                settingsSaveBtn.Enabled = true;
            }
            else
            {
                bool isActive = false;
                if (selectedWork == "2" && GlobalSettings.Config.Pavo.Enabled)
                {
                    isActive = true;
                }
                else if (selectedWork == "3" && GlobalSettings.Config.Hugin.Enabled)
                {
                    isActive = true;
                }
                else if (selectedWork == "4" && GlobalSettings.Config.Ingenico.Enabled)
                {
                    isActive = true;
                }
                else if (selectedWork == "5" && GlobalSettings.Config.InPos.Enabled)
                {
                    isActive = true;
                }

                settingsSaveBtn.Enabled = isActive;
            }
        }

        private void matchSelectedDevice()
        {

            // The whole form is disabled and the wait cursor shown while the match call runs on
            // the UI thread. No branch matches an empty selection, and the match panel is hidden
            // in that case anyway.
            string selectedWork = workTypeComboBox.SelectedValue?.ToString();
            Cursor.Current = Cursors.WaitCursor;
            this.Enabled = false;
            if (selectedWork == "2")
            {
                PavoMatch();
            }
            else if (selectedWork == "3")
            {
                HuginMatch();
            }
            else if (selectedWork == "5")
            {
                InPosMatch();
            }
            else if (selectedWork == "4")
            {
                IngenicoMatch();
            }
            this.Enabled = true;
            Cursor.Current = Cursors.Default;

        }

        private void autoConnectSignalR()
        {
            // If the shared hub connection in SocketStore is connected, DisposeAsync is called on
            // it before Init builds the connection again with the tray icon; otherwise Init runs
            // directly.
            if (SocketStore.RetailPos != null && SocketStore.RetailPos.State == HubConnectionState.Connected)
            {
                SocketStore.RetailPos.DisposeAsync();
                _connection.Init(_trayIcon);
            }
            else
            {
                _connection.Init(_trayIcon);
            }
        }

        private void HuginMatch()
        {
            try
            {
                // Works as a toggle keyed on Connection: a null Connection means pair, a non-null
                // one means close and clear it. Either way, the resulting state is written to
                // config and reported.
                _hspLogger.LogInfo("Hugin Cihaz eşleştiriliyor...");
                matchLabel.Text = "bağlanıyor...";
                matchLabel.ForeColor = Color.Blue;

                int port = 0;
                // Non-numeric port text reaches StartPair as 0. The int.Parse further down then
                // throws into the catch, so the config is not saved.
                int.TryParse(huginPortTextBox.Text, out port);

                // The connector is created once and reused across clicks through ConnectorStore.
                if (ConnectorStore.HuginConnector == null)
                {
                    ConnectorStore.HuginConnector = new HuginConnector();
                    ConnectorStore.HuginConnector.Init(_hspLogger, null, null);
                }

                if (ConnectorStore.HuginConnector.Connection == null)
                {


                    if (!ConnectorStore.HuginConnector.StartPair(huginIpAddressTextBox.Text, port, huginSicilNoTextBox.Text))
                    {
                        matchLabel.Text = "eşleşemedi";
                        matchLabel.ForeColor = Color.Red;
                        matchBtn.Text = "EŞLEŞTİR";
                    }
                    else
                    {
                        try
                        {
                            // Six departments are sent after pairing. KNK and YEMEK both use rate
                            // 10, and YEMEK is the only one flagged YemekCeki. A failure here is
                            // only logged, and the pairing still counts as successful.
                            var item = new OkcDepartmantList
                            {
                                Items = new List<OkcDepartmantItem>
                                {
                                    new OkcDepartmantItem{Name="KDV0", YemekCeki = false, TaxRate = 0},
                                    new OkcDepartmantItem{Name="KDV1", YemekCeki = false, TaxRate = 1},
                                    new OkcDepartmantItem{Name="KDV10", YemekCeki = false, TaxRate = 10},
                                    new OkcDepartmantItem{Name="KDV20", YemekCeki = false, TaxRate = 20},
                                    new OkcDepartmantItem{Name="KNK", YemekCeki = false, TaxRate = 10},
                                    new OkcDepartmantItem{Name="YEMEK", YemekCeki = true, TaxRate = 10},
                                }
                            };
                            ConnectorStore.HuginConnector.SetDepartments(item);
                        }
                        catch(Exception exc)
                        {
                            _hspLogger.LogInfo("Departman kaydedilemedi. " + exc.Message);
                        }

                        matchLabel.Text = "eşleşti";
                        matchLabel.ForeColor = Color.Green;
                        matchBtn.Text = "SONLANDIR";
                    }
                }
                else
                {
                    ConnectorStore.HuginConnector.Connection.Close();
                    ConnectorStore.HuginConnector.Connection = null;
                    _hspLogger.LogInfo("Hugin Bağlantı sonlandı.");
                    matchLabel.Text = "sonlandı";
                    matchLabel.ForeColor = Color.Black;
                    matchBtn.Text = "EŞLEŞTİR";
                }

                // The paired state is read from Connection rather than from StartPair's return
                // value.
                bool paired = ConnectorStore.HuginConnector.Connection != null;
                GlobalSettings.Config.Hugin.IpAdress = huginIpAddressTextBox.Text;
                GlobalSettings.Config.Hugin.Port = int.Parse(huginPortTextBox.Text);
                GlobalSettings.Config.Hugin.SerialNo = huginSicilNoTextBox.Text;
                GlobalSettings.Config.Hugin.Enabled = paired;
                // A paired Hugin turns off the other three vendors; when it is not paired, their
                // flags are left as they were.
                GlobalSettings.Config.Pavo.Enabled = paired ? false : GlobalSettings.Config.Pavo.Enabled;
                GlobalSettings.Config.Ingenico.Enabled = paired ? false : GlobalSettings.Config.Ingenico.Enabled;
                GlobalSettings.Config.InPos.Enabled = paired ? false : GlobalSettings.Config.InPos.Enabled;

                ConfigProvider.Save();

                // API'ye yeni ayarları gönder
                UpdateTerminalSettings();

                _hspLogger.LogInfo("ConfigChanged And Service Restarted");
                _hspLogger.LogInfo($"HasHugin: {paired}");
                checkSaveBtn();


            }
            catch (Exception exc)
            {
                // Clearing Connection means the next click tries to pair again rather than unpair.
                ConnectorStore.HuginConnector.Connection = null;
                _hspLogger.LogInfo(exc.Message);
            }
        }

        private void InPosMatch()
        {
            try
            {
                // Works as a toggle keyed on Ping: a connector that does not answer is paired, and
                // one that answers is closed.
                _hspLogger.LogInfo("inPos Cihaz eşleştiriliyor...");
                matchLabel.Text = "bağlanıyor...";
                matchLabel.ForeColor = Color.Blue;


                int port = 0;
                // Non-numeric port text becomes 0 for StartPair; the int.Parse below then throws
                // into the catch.
                int.TryParse(inposPortTxt.Text, out port);

                if (ConnectorStore.InposConnector == null)
                {
                    ConnectorStore.InposConnector = new InposConnector();
                    ConnectorStore.InposConnector.Init(_hspLogger, null, null);
                }

                if (!ConnectorStore.InposConnector.Ping())
                {


                    if (!ConnectorStore.InposConnector.StartPair(inposIpAddress.Text, port, inposSicilTxt.Text))
                    {
                        matchLabel.Text = "eşleşemedi";
                        matchLabel.ForeColor = Color.Red;
                        matchBtn.Text = "EŞLEŞTİR";
                    }
                    else
                    {
                        try
                        {
                            var item = new OkcDepartmantList
                            {
                                Items = new List<OkcDepartmantItem>
                                {
                                    new OkcDepartmantItem{Name="KDV0", YemekCeki = false, TaxRate = 0},
                                    new OkcDepartmantItem{Name="KDV1", YemekCeki = false, TaxRate = 1},
                                    new OkcDepartmantItem{Name="KDV10", YemekCeki = false, TaxRate = 10},
                                    new OkcDepartmantItem{Name="KDV20", YemekCeki = false, TaxRate = 20},
                                    new OkcDepartmantItem{Name="KNK", YemekCeki = false, TaxRate = 10},
                                    new OkcDepartmantItem{Name="YEMEK", YemekCeki = true, TaxRate = 10},
                                }
                            };
                            ConnectorStore.InposConnector.SetDepartments(item);
                        }
                        catch (Exception exc)
                        {
                            _hspLogger.LogInfo("Departman kaydedilemedi. " + exc.Message);
                        }

                        matchLabel.Text = "eşleşti";
                        matchLabel.ForeColor = Color.Green;
                        matchBtn.Text = "SONLANDIR";
                    }
                }
                else
                {
                    // Close is called on the connector itself, which stays in ConnectorStore for
                    // the next click.
                    ConnectorStore.InposConnector.Close();
                    _hspLogger.LogInfo("inPos Bağlantı sonlandı.");
                    matchLabel.Text = "sonlandı";
                    matchLabel.ForeColor = Color.Black;
                    matchBtn.Text = "EŞLEŞTİR";
                }

                // A second Ping decides the stored state, so a pairing that reports success but
                // then fails Ping is saved as disabled.
                bool paired = ConnectorStore.InposConnector.Ping();
                GlobalSettings.Config.InPos.IpAdress = inposIpAddress.Text;
                GlobalSettings.Config.InPos.Port = int.Parse(inposPortTxt.Text);
                GlobalSettings.Config.InPos.SerialNo = inposSicilTxt.Text;
                GlobalSettings.Config.InPos.Enabled = paired;
                GlobalSettings.Config.Pavo.Enabled = paired ? false : GlobalSettings.Config.Pavo.Enabled;
                GlobalSettings.Config.Ingenico.Enabled = paired ? false : GlobalSettings.Config.Ingenico.Enabled;
                // This also turns off Hugin, so inPos leaves every other vendor off.
                GlobalSettings.Config.Hugin.Enabled = paired ? false : GlobalSettings.Config.Hugin.Enabled;

                ConfigProvider.Save();

                // API'ye yeni ayarları gönder
                UpdateTerminalSettings();

                _hspLogger.LogInfo("ConfigChanged And Service Restarted");
                _hspLogger.LogInfo($"Has inPos: {paired}");
                checkSaveBtn();


            }
            catch (Exception exc)
            {
                // Unlike HuginMatch, an exception here discards the whole connector, and the next
                // click builds a new one.
                ConnectorStore.InposConnector = null;
                _hspLogger.LogInfo(exc.Message);
            }
        }

        private void IngenicoMatch()
        {
            try
            {


                ConnectorStore.IngenicoConnector = new IngenicoConnector();  //ingenico işlemlerini winform dışında okuyacağız.
                ConnectorStore.IngenicoConnector.Close();
                ConnectorStore.IngenicoConnector.StartIngenicoServer(ingenicoIpTextBox.Text, ingenicoPortTextBox.Text);
                // A fixed two-second pause on the UI thread between starting the server and Init.
                Thread.Sleep(2000);
                ConnectorStore.IngenicoConnector.Init(_hspLogger, null, null);
                if (ConnectorStore.IngenicoConnector != null)
                {
                    // Enabled works as the toggle here: when disabled, pairing is tried; when
                    // enabled, the click only clears the flag. That leads to the failure branch
                    // below, which shuts the helper and shows eşleşemedi.
                    if (!GlobalSettings.Config.Ingenico.Enabled)
                    {
                        bool result = ConnectorStore.IngenicoConnector.StartPair_Ingenico();
                        if (!result)
                        {
                            // After this message, execution continues, and the departments are
                            // sent whether or not pairing succeeded, together with the password
                            // typed into the form.
                            MessageBox.Show("Ingenico bağlantısı/eşleştirme yapılamadı!", "HATA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Departman ekle
                        ConnectorStore.IngenicoConnector.SetDepartments(new OkcDepartmantList
                        {
                            Items = new List<OkcDepartmantItem>
                            {
                                new OkcDepartmantItem{Name="KDV0", YemekCeki = false, TaxRate = 0},
                                new OkcDepartmantItem{Name="KDV1", YemekCeki = false, TaxRate = 1},
                                new OkcDepartmantItem{Name="KDV10", YemekCeki = false, TaxRate = 10},
                                new OkcDepartmantItem{Name="KDV20", YemekCeki = false, TaxRate = 20},
                                new OkcDepartmantItem{Name="KNK", YemekCeki = false, TaxRate = 10},
                                new OkcDepartmantItem{Name="YEMEK", YemekCeki = true, TaxRate = 10},
                              }, Password = ingenicoOkcPasswordTextBox.Text
                        });

                        // A failed pairing disables Ingenico; the label, save, API report and
                        // helper shutdown below then run for it too.
                        if (result)
                        {
                            // Only a successful pairing copies the Ingenico boxes into config. A
                            // non-numeric port makes int.Parse throw into the catch, leaving
                            // Enabled as it was before this point.
                            GlobalSettings.Config.Ingenico.IpAdress = ingenicoIpTextBox.Text;
                            GlobalSettings.Config.Ingenico.Port = int.Parse(ingenicoPortTextBox.Text);
                            GlobalSettings.Config.Ingenico.Password = ingenicoOkcPasswordTextBox.Text;
                            GlobalSettings.Config.Ingenico.Enabled = true;

                        }
                        else
                        {
                            GlobalSettings.Config.Ingenico.Enabled = false;
                        }
                    }
                    else
                    {
                        GlobalSettings.Config.Ingenico.Enabled = false;
                    }
                }
                else
                {
                    GlobalSettings.Config.Ingenico.Enabled = false;
                }


            }
            catch (Exception ex)
            {
                // The exception message is shown to the user. The finally block and the status,
                // save and API steps after it still run.
                MessageBox.Show(ex.Message);

            }
            finally
            {

                // This runs on every outcome, including failure, so any Ingenico attempt switches
                // off Pavo and Hugin; a paired Ingenico switches off inPos too.
                GlobalSettings.Config.Pavo.Enabled = false;
                GlobalSettings.Config.Hugin.Enabled = false;
                GlobalSettings.Config.InPos.Enabled = GlobalSettings.Config.Ingenico.Enabled ? false : GlobalSettings.Config.InPos.Enabled;
            }

            // The label and button reflect the final Enabled flag, whichever path set it.
            if (GlobalSettings.Config.Ingenico.Enabled)
            {
                matchLabel.Text = "eşleşti";
                matchLabel.ForeColor = Color.Green;
                matchBtn.Text = "SONLANDIR";
            }
            else
            {
                //Ingenico başarısız ise uygulamayı kapat.
                exitIngenicoApp();
                // After the helper is closed, the stored connector is dropped so the next attempt
                // starts from a fresh one.
                ConnectorStore.IngenicoConnector = null;
                matchLabel.Text = "eşleşemedi";
                matchLabel.ForeColor = Color.Red;
                matchBtn.Text = "EŞLEŞTİR";
            }

            // Runs on every path that leaves the try block normally, so both success and failure
            // are saved.
            ConfigProvider.Save();

            // API'ye yeni ayarları gönder
            UpdateTerminalSettings();

            checkSaveBtn();

        }


        private void PavoMatch()
        {
            try
            {
                if (ConnectorStore.PavoConnector == null)
                {
                    ConnectorStore.PavoConnector = new PavoConnector();
                    // Unlike the other connectors, Pavo's Init receives an app name and
                    // Application.ProductVersion instead of nulls.
                    ConnectorStore.PavoConnector.Init(_hspLogger, "Zensaro", Application.ProductVersion);
                }

                if (ConnectorStore.PavoConnector != null)
                {
                    if (!GlobalSettings.Config.Pavo.Enabled)
                    {
                        int port = 0;
                        // Non-numeric port text reaches StartPair as 0; only the success branch
                        // calls int.Parse on it.
                        int.TryParse(pavoPortTextbox.Text, out port);

                        bool isConnected = ConnectorStore.PavoConnector.StartPair(pavoIpAddressTextBox.Text, port, pavoSerialNumberTextBox.Text);
                        if (isConnected)
                        {
                            GlobalSettings.Config.Pavo.IpAdress = pavoIpAddressTextBox.Text;
                            GlobalSettings.Config.Pavo.Port = int.Parse(pavoPortTextbox.Text);
                            GlobalSettings.Config.Pavo.SerialNo = pavoSerialNumberTextBox.Text;
                            GlobalSettings.Config.Pavo.Enabled = true;
                        }
                        else
                        {
                            GlobalSettings.Config.Pavo.Enabled = false;
                        }
                    }
                    else
                    {
                        // Clicking while Pavo is already enabled unpairs it by clearing the flag;
                        // the finally block then drops the connector.
                        GlobalSettings.Config.Pavo.Enabled = false;
                    }

                }
                else
                {
                    GlobalSettings.Config.Pavo.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are shown in a message box, and the finally block still saves the
                // resulting state.
                MessageBox.Show(ex.Message);

            }
            finally
            {
                // Pavo being chosen turns off Hugin and Ingenico even when pairing fails, and a
                // paired Pavo turns off inPos. The save and API report happen in finally so they
                // run after an exception too.
                GlobalSettings.Config.Hugin.Enabled = false;
                GlobalSettings.Config.Ingenico.Enabled = false;
                GlobalSettings.Config.InPos.Enabled = GlobalSettings.Config.Pavo.Enabled ? false : GlobalSettings.Config.InPos.Enabled;
                if (GlobalSettings.Config.Pavo.Enabled)
                {
                    matchLabel.Text = "eşleşti";
                    matchLabel.ForeColor = Color.Green;
                    matchBtn.Text = "SONLANDIR";
                }
                else
                {
                    ConnectorStore.PavoConnector = null;
                    matchLabel.Text = "eşleşemedi";
                    matchLabel.ForeColor = Color.Red;
                    matchBtn.Text = "EŞLEŞTİR";
                }

                ConfigProvider.Save();

                // API'ye yeni ayarları gönder
                UpdateTerminalSettings();

                checkSaveBtn();
            }

        }

        private void exitIngenicoApp()
        {
            // Closes a newly built IngenicoConnector, not the one held in ConnectorStore; what
            // that Close affects is up to IngenicoConnector.
            IngenicoConnector ingenico = new IngenicoConnector();
            ingenico.Close();

        }

        private async void UpdateTerminalSettings()
        {
            // async void, so callers carry on without waiting (settingsSaveBtn_Click sets
            // DialogResult right after). Any failure is only logged here. The OkcType comes from
            // the saved WorkId, which only settingsSaveBtn_Click updates, so a report sent after a
            // match uses the last saved selection, not the current dropdown.
            try
            {
                // A terminal without an Id is not reported at all.
                if (string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id))
                {
                    return;
                }

                // A new client is built on each call from the configured API URL.
                var apiClient = new ZensaroClient(GlobalSettings.Config.Api.Url);

                var updateRequest = new ZensaroTerminalUpdate
                {
                    AppInstanceId = GlobalSettings.Config.Terminal.AppInstanceId,
                    HasScale = GlobalSettings.Config.Scale.Enabled,
                    HasPrinter = GlobalSettings.Config.Printer.Enabled,
                    OkcType = GetOkcType(GlobalSettings.Config.Terminal.WorkId)
                };

                await apiClient.UpdateTerminalSettings(GlobalSettings.Config.Terminal.Id, updateRequest);
                _hspLogger.LogInfo("Terminal ayarları başarıyla güncellendi.");
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Terminal ayarları güncellenirken hata oluştu");
            }
        }

        /// <summary>
        /// Maps the same keys as the dropdown; for example, "3" gives HUGIN, and null, "" or any
        /// unknown key falls to NONE.
        /// </summary>
        private OkcType GetOkcType(string workId)
        {
            return workId switch
            {
                "2" => OkcType.PAVO,
                "3" => OkcType.HUGIN,
                "4" => OkcType.INGENICO,
                "5" => OkcType.INPOS,
                _ => OkcType.NONE
            };
        }
    }
}

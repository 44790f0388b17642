/*
 * Runs the kiosk's control window, which shows the state of the SignalR hub and of one fiscal
 * device chosen by Terminal.WorkId ("2" PAVO, "3" Hugin, "4" Ingenico, "5" inPos). It also manages
 * the scale's COM port, a saved printer name and the kiosk window. State is shared through static
 * holders: GlobalSettings.Config is persisted by ConfigProvider.Save, ConnectorStore holds device
 * connectors, and SocketStore.RetailPos holds the hub. The constructor builds the logger, tray
 * menu and socket, and Load opens a gate that lets the first tmrStartup tick run the one-time
 * startup work. After that, each pairing or device change saves the config, reports the terminal's
 * capabilities to the API and calls autoConnectSignalR, while tmrCheckStatus repaints the status
 * every 3 seconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using Zensaro.Kiosk.ApiClients;
using Zensaro.Kiosk.ApiClients.ZensaroModels;
using Zensaro.Kiosk.Autoupdater;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Socket;
using Zensaro.Kiosk.Utils;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Hugin;
using Telbetra.PosLibrary.Ingenico;
using Telbetra.PosLibrary.Inpos;
using Telbetra.PosLibrary.Pavo;
using Telbetra.PosLibrary.Scales;
using ComboBox = System.Windows.Forms.ComboBox;
using Timer = System.Timers.Timer;

namespace Zensaro.Kiosk
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Writes into txtLog. The same instance is handed to the socket, every device connector,
        /// the settings dialog and each kiosk window, so all of them log to this form's text box.
        /// </summary>
        private readonly HspLogger _hspLogger;
        /// <summary>
        /// The tray menu is the only way back to a hidden window, because closing the form only
        /// hides it. ExitApp sets Visible to false before the process ends.
        /// </summary>
        private readonly NotifyIcon trayIcon;
        /// <summary>
        /// A single socket object serves the form's whole lifetime. autoConnectSignalR calls Init
        /// on it again after every device change, it is passed to SettingsForm, and
        /// UpdatePendingStatus reads its pending count.
        /// </summary>
        private readonly RetailPosSocket _connection;
        private readonly Timer timer;
        /// <summary>
        /// Messages sent here go to the injected logger, not to _hspLogger, so they do not show up
        /// in txtLog. This applies to the ping error and the scale connect failure.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Acts as the one-shot gate for startup. tmrStartup is already running from the
        /// constructor, but its ticks do nothing until Load sets this flag to true, and the first
        /// tick after that clears it again.
        /// </summary>
        private bool isFormLoading;


        /// <summary>
        /// Expects GlobalSettings.Config to be loaded before the form is built, since the
        /// constructor reads Api.ClientName, Terminal.Name and the saved scale and printer choices
        /// from it.
        /// </summary>
        public MainForm(ILogger logger)
        {
            InitializeComponent();

            // This has to follow InitializeComponent, because txtLog only exists after that call.
            _hspLogger = new HspLogger(txtLog);
            _logger = logger;

            this.Text = "Zensaro Kiosk v" + Application.ProductVersion;

            #region TrayIcon ayarları

            // The Icon reads favicon.ico from the startup folder when it is constructed, so the
            // file must sit next to the executable for the form to be created.
            trayIcon = new NotifyIcon
            {
                Icon = new Icon(Path.Combine(Application.StartupPath, "favicon.ico")),
                Text = "Zensaro Kiosk",
                Visible = true,
            };
            // Created after _hspLogger because the socket logs through it.
            _connection = new RetailPosSocket(_hspLogger);


            var contextMenu = new ContextMenu();

            // Menü açılmadan önce kontrol
            contextMenu.Popup += (s, e) =>
            {
                // Runs each time the menu opens. It relabels the first item according to whether a
                // live kiosk window exists, so this depends on "Kiosk Aç" being the first item
                // added.
                if (GlobalSettings.KioskForm != null && !GlobalSettings.KioskForm.IsDisposed)
                    contextMenu.MenuItems[0].Text = "Kiosk Kapat";
                else
                    contextMenu.MenuItems[0].Text = "Kiosk Aç";
            };

            // Toggles the kiosk window the same way btnKiosk2_Click does. Opening it from here
            // never requests a reset and takes the full-screen choice from the saved config, not
            // from the checkbox.
            contextMenu.MenuItems.Add("Kiosk Aç", (s, e) =>
            {
                if (GlobalSettings.KioskForm != null && !GlobalSettings.KioskForm.IsDisposed)
                {
                    // Form zaten açık, kapat
                    GlobalSettings.KioskForm.Close();
                    GlobalSettings.KioskForm.Dispose();
                    // Setting the reference to null after Dispose makes every later "is the kiosk
                    // open" check, such as the popup handler and checkStatus, report that it is
                    // closed.
                    GlobalSettings.KioskForm = null;
                }
                else
                {
                    GlobalSettings.KioskForm = new frmKiosk(_hspLogger, false, GlobalSettings.Config.Terminal.KioskFullScreen);
                    GlobalSettings.KioskForm.Show();
                }
            });

            // Shows the window again after MainForm_FormClosing has hidden it.
            contextMenu.MenuItems.Add("Ayarlar", (s, e) =>
            {
                Visible = true;
                WindowState = FormWindowState.Normal;
            });

            // Exit from the tray closes the Ingenico app and the process, but keeps the saved
            // config and server registration, unlike btnLogout_Click.
            contextMenu.MenuItems.Add("Çıkış", (s, e) => LogoutAndExit());

            trayIcon.ContextMenu = contextMenu;

            #endregion
            lblClientName.Text = GlobalSettings.Config.Api.ClientName;

            terminalLbl.Text = GlobalSettings.Config.Terminal.Name;

            // Both calls fill a combo box from what the machine reports and then restore the
            // selection saved in the config.
            InitScale();
            InitPrinter();

            // The timers are started last so the first ticks see a fully built form. Per the
            // designer settings, the status check fires every 3000 ms and the startup check every
            // 2000 ms until it turns itself off.
            tmrCheckStatus.Enabled = true;
            tmrStartup.Enabled = true;
        }

        /// <summary>
        /// Opens the gate checked by tmrStartup_Tick, so the startup work waits until the form has
        /// loaded.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            isFormLoading = true;
        }

        /// <summary>
        /// If the caller is not on the label's thread, the change is marshalled with Invoke, which
        /// blocks the caller until the UI thread has applied both properties. SafeUi instead queues
        /// the change with BeginInvoke.
        /// </summary>
        private void UpdateLabel(Label label, string text, Color color)
        {
            if (label.InvokeRequired)
            {
                label.Invoke(new Action(() =>
                {
                    label.Text = text;
                    label.ForeColor = color;
                }));
            }
            else
            {
                label.Text = text;
                label.ForeColor = color;
            }
        }

        /// <summary>
        /// With the default values a button is disabled but stays visible, so UpdateBtn(btnRetry,
        /// true) enables the button and shows it.
        /// </summary>
        private void UpdateBtn(Button btn, bool enabled = false, bool visible = true)
        {
            if (btn.InvokeRequired)
            {
                btn.Invoke(new Action(() =>
                {
                    btn.Enabled = enabled;
                    btn.Visible = visible;
                }));
            }
            else
            {
                btn.Enabled = enabled;
                btn.Visible = visible;
            }
        }

        /// <summary>
        /// Called by tmrCheckStatus_Tick. Because that is a WinForms timer, it runs on the UI
        /// thread, which is why btnKiosk2.Text can be set below without marshalling.
        /// </summary>
        private void checkStatus()
        {
            // If no hub object exists yet, the null-conditional gives null, and the label reports
            // "not connected".
            if (SocketStore.RetailPos?.State == HubConnectionState.Connected)
                UpdateLabel(signalrConnLbl, "Socket Bağlı", Color.Green);
            else
                UpdateLabel(signalrConnLbl, "Socket Bağlı Değil", Color.Red);

            // This only checks the config flag and whether a connector object exists; it does not
            // contact the device. For example, WorkId "4" with Ingenico.Enabled true and a stored
            // IngenicoConnector shows "Eşleşti" even if the terminal has since gone silent.
            var connect = (GlobalSettings.Config.Terminal.WorkId == "3" && GlobalSettings.Config.Hugin.Enabled && ConnectorStore.HuginConnector != null) ||
                          (GlobalSettings.Config.Terminal.WorkId == "2" && GlobalSettings.Config.Pavo.Enabled && ConnectorStore.PavoConnector != null) ||
                          (GlobalSettings.Config.Terminal.WorkId == "4" && GlobalSettings.Config.Ingenico.Enabled && ConnectorStore.IngenicoConnector != null) ||
                          (GlobalSettings.Config.Terminal.WorkId == "5" && GlobalSettings.Config.InPos.Enabled && ConnectorStore.InposConnector != null);

            UpdateLabel(posConnLbl, connect ? "Eşleşti" : "Bağlı Değil", connect ? Color.Green : Color.Red);
            // Rewrites the terminal name on each tick but keeps its current colour, so a name
            // changed elsewhere in the config shows up within one tick.
            UpdateLabel(terminalLbl, GlobalSettings.Config.Terminal.Name, terminalLbl.ForeColor);
            // Ping stays disabled for PAVO whatever the connection state is, which matches
            // pingBtn_Click having no case for "2".
            UpdateBtn(pingBtn, GlobalSettings.Config.Terminal.WorkId == "2" ? false : connect);
            // The designer starts btnRetry disabled, so the first status tick is what enables it.
            UpdateBtn(btnRetry, true);

            // Scale connect labelı
            SafeUi(() =>
            {
                btnScaleConnect.Text = ConnectorStore.ScaleConnector != null && ConnectorStore.ScaleConnector.IsConnected
                    ? "Bağlantıyı Kes"
                    : "Bağlan";
            });

            if (GlobalSettings.KioskForm != null && !GlobalSettings.KioskForm.IsDisposed)
                btnKiosk2.Text = "Kiosk Kapat";
            else
                btnKiosk2.Text = "Kiosk Aç";
                
            // Yazıcı durumunu güncelle
            UpdatePrinterStatus();
            
            // Pending transaction sayısını güncelle
            UpdatePendingStatus();
        }

        /// <summary>
        /// Runs on every status tick. While any transactions are pending, it adds an info line to
        /// the log every 3 seconds and shows the count in orange. When there are none, the label
        /// text is empty.
        /// </summary>
        private void UpdatePendingStatus()
        {
            try
            {
                if (_connection == null) return;

                int pendingCount = _connection.GetPendingCount();
                
                if (pendingCount > 0)
                {
                    _hspLogger?.LogInfo($"UpdatePendingStatus: Found {pendingCount} pending transaction(s)");
                }

                UpdateLabel(lblPendingCount, 
                    pendingCount > 0 ? $"Pending: {pendingCount}" : "", 
                    pendingCount > 0 ? Color.Orange : Color.Gray);
            }
            catch (Exception ex)
            {
                _hspLogger?.LogError("Error checking pending status: " + ex.Message);
            }
        }

        /// <summary>
        /// Calls Close on a new IngenicoConnector that has not been initialised, rather than on
        /// ConnectorStore.IngenicoConnector. This is used on exit, on logout and after a failed
        /// Ingenico pairing.
        /// </summary>
        private void exitIngenicoApp()
        {
            IngenicoConnector ingenicoConnector = new IngenicoConnector();
            ingenicoConnector.Close();
        }

        /// <summary>
        /// Dispose must come before Application.Exit. Once the form is disposed it is no longer
        /// open, so MainForm_FormClosing, which always cancels, cannot stop the exit.
        /// </summary>
        private void ExitApp()
        {
            trayIcon.Visible = false;
            Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Both branches end in Init with the tray icon. When the hub is already connected, its
        /// DisposeAsync is started first, so every device or printer change leads to a new hub
        /// setup.
        /// </summary>
        private void autoConnectSignalR()
        {
            if (SocketStore.RetailPos != null && SocketStore.RetailPos.State == HubConnectionState.Connected)
            {
                SocketStore.RetailPos.DisposeAsync();
                _connection.Init(trayIcon);
            }
            else
            {
                _connection.Init(trayIcon);
            }
        }

        /// <summary>
        /// Creates the Hugin connector once and reuses it. Pairing happens only while Connection is
        /// null, so a connection that already exists is kept as is.
        /// </summary>
        private void HuginMatch()
        {
            try
            {
                _hspLogger.LogInfo("Hugin cihaz ile bağlantı kuruluyor...");
                if (ConnectorStore.HuginConnector == null) // Bağlantı kuruluyorsa
                {
                    ConnectorStore.HuginConnector = new HuginConnector();
                    ConnectorStore.HuginConnector.Init(_hspLogger);
                }

                if (ConnectorStore.HuginConnector.Connection == null) // Bağlantı kurulamadı
                {
                    var port = GlobalSettings.Config.Hugin.Port;
                    var result =
                        ConnectorStore.HuginConnector.StartPair(GlobalSettings.Config.Hugin.IpAdress, port,
                            GlobalSettings.Config.Hugin.SerialNo);
                    if (result)
                    {
                        // After a successful pair, six departments are pushed to the device: KDV0,
                        // KDV1, KDV10 and KDV20 with tax rates 0, 1, 10 and 20, plus KNK and YEMEK
                        // at 10. Only YEMEK is flagged as a meal voucher.
                        var depts = new OkcDepartmantList()
                        {
                            Items = new List<OkcDepartmantItem>()
                            {
                                new OkcDepartmantItem { Name = "KDV0", TaxRate = 0, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV1", TaxRate = 1, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV10", TaxRate = 10, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV20", TaxRate = 20, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KNK", TaxRate = 10, YemekCeki = false },
                                new OkcDepartmantItem { Name = "YEMEK", TaxRate = 10, YemekCeki = true }
                            }
                        };
                        // If setting the departments fails, the error is logged but the pairing
                        // still counts as a success.
                        try
                        {
                            ConnectorStore.HuginConnector.SetDepartments(depts);
                        }
                        catch (Exception ex)
                        {
                            _hspLogger.LogError("Departman set edilemedi: " + ex.Message);
                        }

                        _hspLogger.LogInfo("Hugin cihaz ile bağlantı kuruldu.");
                    }
                    else
                        _hspLogger.LogError("Hugin cihaz ile bağlantı kurulamadı.");
                }

                // The saved Enabled flag follows the outcome. Startup and btnRetry only call
                // HuginMatch while Hugin.Enabled is true, so after a failed pair neither of them
                // tries again until the flag is set elsewhere.
                var connected = ConnectorStore.HuginConnector.Connection != null;
                GlobalSettings.Config.Hugin.Enabled = connected;
                ConfigProvider.Save();
                UpdateTerminalSettings();//API'ye bildir
                if (connected) autoConnectSignalR();
            }
            catch (Exception ex)
            {
                ConnectorStore.HuginConnector.Connection = null;
                _hspLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Unlike Hugin, PAVO calls StartPair on every call, even when a connector already exists.
        /// The connector is initialised with the product name and the application version.
        /// </summary>
        private void PavoMatch()
        {
            try
            {
                _hspLogger.LogInfo("PAVO cihaz ile bağlantı kuruluyor...");

                try
                {
                    // Cleared before the attempt so that a failed pair or an exception leaves PAVO
                    // disabled in the saved config.
                    GlobalSettings.Config.Pavo.Enabled = false;
                    if (ConnectorStore.PavoConnector == null)
                    {
                        ConnectorStore.PavoConnector = new PavoConnector();
                        ConnectorStore.PavoConnector.Init(_hspLogger, "Zensaro", Application.ProductVersion);
                    }

                    if (ConnectorStore.PavoConnector != null)
                    {
                        var port = GlobalSettings.Config.Pavo.Port;
                        var results =
                            ConnectorStore.PavoConnector.StartPair(GlobalSettings.Config.Pavo.IpAdress, port,
                                GlobalSettings.Config.Pavo.SerialNo);
                        if (results)
                        {
                            GlobalSettings.Config.Pavo.Enabled = true;
                            _hspLogger.LogInfo("PAVO cihaz ile bağlantı kuruldu.");
                        }
                        else
                            _hspLogger.LogError("PAVO cihaz ile bağlantı kurulamadı.");
                    }
                }
                catch (Exception ex)
                {
                    _hspLogger.LogError("PAVO cihaz ile bağlantı kurulamadı.");
                    _hspLogger.LogError(ex.Message);
                }
                finally
                {
                    // Saves whether the pair succeeded, failed or threw.
                    ConfigProvider.Save();
                }

                UpdateTerminalSettings();//API'ye bildir
                if (GlobalSettings.Config.Pavo.Enabled)
                    autoConnectSignalR();
            }
            catch (Exception ex)
            {
                ConnectorStore.PavoConnector.Connection = null;
                _hspLogger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// On the first call the Ingenico server process is started from the application folder,
        /// and Init follows a 2000 ms Thread.Sleep. When this is called from a timer tick or a
        /// button, the window does not respond during that time.
        /// </summary>
        private void IngenicoMatch()
        {
            try
            {
                // tmrIngenico has a 30000 ms interval in the designer and is switched off both
                // here and after a successful pair.
                tmrIngenico.Enabled = false;
                _hspLogger.LogInfo("Ingenico cihaz ile bağlantı kuruluyor...");

                // Ingenico connection
                try
                {
                    if (ConnectorStore.IngenicoConnector == null)
                    {
                        ConnectorStore.IngenicoConnector = new IngenicoConnector();
                        // Close is called on the new connector before the server is started, ahead
                        // of the fresh StartIngenicoServer call.
                        ConnectorStore.IngenicoConnector.Close();
                        ConnectorStore.IngenicoConnector.StartIngenicoServer(AppDomain.CurrentDomain.BaseDirectory);
                        Thread.Sleep(2000);
                        ConnectorStore.IngenicoConnector.Init(_hspLogger);
                    }

                    // Starts as false so that Ingenico is saved as enabled only when
                    // StartPair_Ingenico returns true.
                    GlobalSettings.Config.Ingenico.Enabled = false;
                    if (ConnectorStore.IngenicoConnector != null)
                    {
                        var result = ConnectorStore.IngenicoConnector.StartPair_Ingenico();
                        if (result)
                        {
                            GlobalSettings.Config.Ingenico.Enabled = true;
                            _hspLogger.LogInfo("Ingenico cihaz ile bağlantı kuruldu.");
                        }
                        else
                            _hspLogger.LogError("Ingenico cihaz ile bağlantı kurulamadı.");
                    }
                }
                catch (Exception ex)
                {
                    _hspLogger.LogError("Ingenico cihaz ile bağlantı kurulamadı.");
                    _hspLogger.LogError(ex.Message);
                }
                finally
                {
                    ConfigProvider.Save();
                }

                UpdateTerminalSettings();//API'ye bildir
                if (GlobalSettings.Config.Ingenico.Enabled)
                {
                    autoConnectSignalR();
                    tmrIngenico.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // Dropping the stored connector means the next IngenicoMatch goes through the full
                // server start and Init sequence again.
                ConnectorStore.IngenicoConnector = null;
                exitIngenicoApp();
                _hspLogger.LogError("Eşleştirilirken bir hata oluştu: " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same path as HuginMatch, but uses Ping() as the connection test instead of
        /// Connection being null. The same six departments are sent after a successful pair.
        /// </summary>
        private void InPosMatch()
        {
            try
            {
                _hspLogger.LogInfo("inPos Cihaz eşleştiriliyor...");
                if (ConnectorStore.InposConnector == null) // Bağlantı kuruluyorsa
                {
                    ConnectorStore.InposConnector = new InposConnector();
                    ConnectorStore.InposConnector.Init(_hspLogger);
                }

                if (!ConnectorStore.InposConnector.Ping()) // Bağlantı kurulamadı
                {
                    var port = GlobalSettings.Config.InPos.Port;
                    var result = ConnectorStore.InposConnector.StartPair(GlobalSettings.Config.InPos.IpAdress, port,
                        GlobalSettings.Config.InPos.SerialNo);
                    if (result)
                    {
                        var depts = new OkcDepartmantList()
                        {
                            Items = new List<OkcDepartmantItem>()
                            {
                                new OkcDepartmantItem { Name = "KDV0", TaxRate = 0, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV1", TaxRate = 1, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV10", TaxRate = 10, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KDV20", TaxRate = 20, YemekCeki = false },
                                new OkcDepartmantItem { Name = "KNK", TaxRate = 10, YemekCeki = false },
                                new OkcDepartmantItem { Name = "YEMEK", TaxRate = 10, YemekCeki = true }
                            }
                        };
                        try
                        {
                            ConnectorStore.InposConnector.SetDepartments(depts);
                        }
                        catch (Exception ex)
                        {
                            _hspLogger.LogError("Departman set edilemedi: " + ex.Message);
                        }

                        _hspLogger.LogInfo("inPos cihaz ile bağlantı kuruldu.");
                    }
                    else
                        _hspLogger.LogError("inPos cihaz ile bağlantı kurulamadı.");
                }

                // Pings again after pairing, so the saved Enabled flag reflects whether the device
                // actually answers now.
                var connected = ConnectorStore.InposConnector.Ping();
                GlobalSettings.Config.InPos.Enabled = connected;
                ConfigProvider.Save();
                UpdateTerminalSettings();//API'ye bildir
                if (connected) autoConnectSignalR();
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex.Message);
            }
        }

        private void clearLogBtn_Click(object sender, EventArgs e)
        {
            txtLog.Clear();
        }

        /// <summary>
        /// If a terminal Id is saved, the API registration is cleared first: an empty
        /// AppInstanceId, no scale, no printer and OkcType NONE. If that call fails, logout stops
        /// with the config unchanged. Without an Id, the method goes straight to wiping the config.
        /// </summary>
        private async void btnLogout_Click(object sender, EventArgs e)
        {
            try
            {
                _hspLogger.LogInfo("Oturum kapatılıyor, terminal bilgileri temizleniyor...");

                // Terminal ayarlarını API'ye güncelle (tüm değerleri null yap)
                if (!string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id))
                {
                    var client = new ZensaroClient(GlobalSettings.Config.Api.Url);
                    var updateData = new ZensaroTerminalUpdate
                    {
                        AppInstanceId = string.Empty,
                        HasScale = false,
                        HasPrinter = false,
                        OkcType = OkcType.NONE
                    };

                    try
                    {
                        await client.UpdateTerminalSettings(GlobalSettings.Config.Terminal.Id, updateData);
                        _hspLogger.LogInfo("Terminal bilgileri API'de temizlendi.");
                    }
                    catch (Exception apiEx)
                    {
                        _hspLogger.LogError(apiEx, "API'ye terminal bilgileri gönderilemedi. Oturum kapatma iptal edildi.");
                        MessageBox.Show($"Oturum kapatılamadı. API bağlantı hatası: {apiEx.Message}", 
                            "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Config dosyasını temizle
                GlobalSettings.Config.Api.Password = string.Empty;
                GlobalSettings.Config.Terminal.WorkId = string.Empty;
                GlobalSettings.Config.Terminal.Id = string.Empty;
                GlobalSettings.Config.Terminal.Name = string.Empty;
                GlobalSettings.Config.Terminal.AppInstanceId = string.Empty;
                GlobalSettings.Config.Hugin.Enabled = false;
                GlobalSettings.Config.Pavo.Enabled = false;
                GlobalSettings.Config.Ingenico.Enabled = false;
                GlobalSettings.Config.Scale.Enabled = false;
                GlobalSettings.Config.Printer.Enabled = false;
                GlobalSettings.Config.Printer.PrinterName = string.Empty;
                GlobalSettings.Config.Terminal.KioskEnabled = false; // Kiosk modu varsayılan olarak kapalı olmalı!

                // Only the credential, terminal and device fields above are cleared. Api.Url and
                // Api.ClientName stay in the saved config.
                ConfigProvider.Save();

                _hspLogger.LogInfo("Oturum başarıyla kapatıldı.");

                // Uygulamayı kapat
                exitIngenicoApp();
                // Logout always ends the process. The cleared config takes effect when the
                // application is next started.
                ExitApp();
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Oturum kapatılırken hata oluştu");
                MessageBox.Show($"Oturum kapatılırken hata oluştu: {ex.Message}", 
                    "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens a modal dialog that shares this form's logger, tray icon and socket. The using
        /// block disposes the dialog once it closes.
        /// </summary>
        private void settingsBtn_Click(object sender, EventArgs e)
        {
            using (var settingsForm = new SettingsForm(_hspLogger, trayIcon, _connection))
                settingsForm.ShowDialog();
        }

        /// <summary>
        /// Every close request is cancelled and the window is hidden. The process ends only through
        /// ExitApp, from the tray "Çıkış" item, btnExit or btnLogout.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Dispatches on WorkId. A missing connector returns without any message, the Ping result
        /// is not used here, and PAVO ("2") falls through to the default error.
        /// </summary>
        private void pingBtn_Click(object sender, EventArgs e)
        {
            switch (GlobalSettings.Config.Terminal.WorkId)
            {
                case "3":
                    if (ConnectorStore.HuginConnector == null) return;
                    ConnectorStore.HuginConnector.Ping();
                    break;
                case "4":
                    if (ConnectorStore.IngenicoConnector == null) return;
                    ConnectorStore.IngenicoConnector.Ping();
                    break;
                case "5":
                    if (ConnectorStore.InposConnector == null) return;
                    ConnectorStore.InposConnector.Ping();
                    break;
                default:
                    _logger.LogError("Ping işlemi sadece Hugin ve Ingenico cihazlarında yapılabilir.");
                    break;
            }
        }
        #region Scale Connection

        /// <summary>
        /// The weight handler goes through SafeUi so it can be raised from any thread. It writes
        /// the reading followed by " kg" into txtAgirlik.
        /// </summary>
        private void InitScale()
        {
            ConnectorStore.ScaleConnector = new ScaleConnector(null);

            ConnectorStore.ScaleConnector.WeightUpdated += w =>
            {
                SafeUi(() => txtAgirlik.Text = w + " kg");
            };
            ConnectorStore.ScaleConnector.RawLine += line =>
            {
            };

            RefreshComPorts();
        }

        /// <summary>
        /// Replaces the designer's COM1 to COM5 placeholders with the ports the system reports.
        /// These are sorted as strings, so COM10 comes before COM2. A saved config port takes
        /// precedence over the previous selection, and if neither is found the first port is
        /// chosen. With no ports, the list stays empty and nothing is selected.
        /// </summary>
        private void RefreshComPorts()
        {
            try
            {
                // Read before Items.Clear, because clearing a DropDownList combo also empties its
                // text.
                var previous = ddComportList.Text;
                var ports = SerialPort.GetPortNames().OrderBy(p => p).ToArray();
                ddComportList.Items.Clear();
                ddComportList.Items.AddRange(ports);

                if (ports.Length > 0)
                {
                    // Config'de kayıtlı COM port varsa onu geri yükle
                    if (!string.IsNullOrEmpty(GlobalSettings.Config.Scale.Comport))
                    {
                        var idx = Array.IndexOf(ports, GlobalSettings.Config.Scale.Comport);
                        if (idx >= 0)
                        {
                            ddComportList.SelectedIndex = idx;
                            _hspLogger.LogInfo("Kaydedilmiş COM port seçildi: " + GlobalSettings.Config.Scale.Comport);
                        }
                        else
                        {
                            // Kayıtlı port bulunamadı, ilk port seçilsin
                            ddComportList.SelectedIndex = 0;
                            _hspLogger.LogInfo("Kaydedilmiş COM port (" + GlobalSettings.Config.Scale.Comport + ") bulunamadı, ilk port seçildi: " + ports[0]);
                        }
                    }
                    else
                    {
                        // Config'de kayıtlı port yok, önceki seçimi geri yükle veya ilk portu seç
                        var idx = Array.IndexOf(ports, previous);
                        if (idx >= 0)
                            ddComportList.SelectedIndex = idx;
                        else
                            ddComportList.SelectedIndex = 0;
                    }
                }
                _hspLogger.LogInfo("COM port listesi güncellendi (" + ports.Length + ")");
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Port listesi güncellenemedi");
            }
        }

        /// <summary>
        /// Clears both Enabled and Comport. Since startup reconnects the scale only when both are
        /// set, a scale disconnected here stays off after a restart.
        /// </summary>
        private void DisconnectScale()
        {
            try
            {
                ConnectorStore.ScaleConnector.Disconnect();
                _hspLogger.LogInfo("Terazi ile olan bağlantı kapatıldı.");
                // Config'i temizle - bağlantı kesilince port bilgisini sil
                GlobalSettings.Config.Scale.Enabled = false;
                GlobalSettings.Config.Scale.Comport = null;
                ConfigProvider.Save();
                UpdateTerminalSettings();//API'ye bildir
                autoConnectSignalR();
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Bağlantı kapatma hata");
            }
            finally
            {
                SafeUi(() => btnScaleConnect.Text = "Eşleştir");
            }
        }

        /// <summary>
        /// A call made before the window handle exists, or after disposal, is dropped rather than
        /// queued. From other threads the action is queued with BeginInvoke and the caller does not
        /// wait for it.
        /// </summary>
        private void SafeUi(Action a)
        {
            if (!IsHandleCreated || IsDisposed) return; // henüz oluşmadıysa UI hazır değil
            if (InvokeRequired)
                BeginInvoke(a);
            else
                a();
        }

        private void btnScaleRefresh_Click(object sender, EventArgs e)
        {
            RefreshComPorts();
        }

        private void btnScaleConnect_Click(object sender, EventArgs e)
        {
            ScaleMatch();
        }

        /// <summary>
        /// Acts as a toggle: a connected scale is disconnected, otherwise a connection is
        /// attempted. At startup with Scale.Enabled set but no COM ports present, the combo text is
        /// empty, so the "Port seçiniz" warning box appears.
        /// </summary>
        private void ScaleMatch()
        {
            if (ConnectorStore.ScaleConnector.IsConnected)
            {
                DisconnectScale();
                return;
            }

            if (ddComportList.Text != null)
            {
                var port = ddComportList.Text.Trim();
                if (string.IsNullOrWhiteSpace(port))
                {
                    MessageBox.Show("Port seçiniz", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                ConnectorStore.ScaleConnector.LogRawLines = true;

                // On success the chosen port is saved, the capabilities are reported to the API,
                // and the hub is set up again. On failure only the injected logger is told, and
                // the config is left unchanged.
                if (ConnectorStore.ScaleConnector.Connect(port, true))
                {
                    _hspLogger.LogInfo($"Teraziye bağlandı ({port}) RAW={ConnectorStore.ScaleConnector.UsingRaw}");
                    SafeUi(() => btnScaleConnect.Text = "Bağlantıyı Kes");
                    GlobalSettings.Config.Scale.Enabled = true;
                    GlobalSettings.Config.Scale.Comport = ddComportList.Text;
                    ConfigProvider.Save();
                    UpdateTerminalSettings();//API'ye bildir
                    autoConnectSignalR();
                }
                else
                {
                    _logger.LogError("Terazi ile bağlantı kurulamadı.");
                }
            }
        }

        #endregion

        #region Printer Connection

        private void InitPrinter()
        {
            RefreshPrinters();
        }

        /// <summary>
        /// Lists the installed printers and restores the saved name, or selects the first printer
        /// if that name is not found. With no printers, the combo stays empty but Printer.Enabled
        /// and PrinterName in the config are not changed.
        /// </summary>
        private void RefreshPrinters()
        {
            try
            {
                _hspLogger.LogInfo("Yazıcılar yükleniyor...");
                var printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
                printerComboBox.Items.Clear();

                foreach (string printer in printers)
                {
                    printerComboBox.Items.Add(printer);
                }

                if (printerComboBox.Items.Count > 0)
                {
                    // Config'de kayıtlı yazıcı varsa onu geri yükle
                    if (!string.IsNullOrEmpty(GlobalSettings.Config.Printer.PrinterName))
                    {
                        // The match is on the exact printer name, so a saved name that differs
                        // only in case is treated as missing and the first printer is selected.
                        var idx = printerComboBox.Items.IndexOf(GlobalSettings.Config.Printer.PrinterName);
                        if (idx >= 0)
                        {
                            printerComboBox.SelectedIndex = idx;
                            _hspLogger.LogInfo("Kaydedilmiş yazıcı seçildi: " + GlobalSettings.Config.Printer.PrinterName);
                        }
                        else
                        {
                            // Kayıtlı yazıcı bulunamadı, ilk yazıcı seçilsin
                            printerComboBox.SelectedIndex = 0;
                            _hspLogger.LogInfo("Kaydedilmiş yazıcı (" + GlobalSettings.Config.Printer.PrinterName + ") bulunamadı, ilk yazıcı seçildi: " + printers[0]);
                        }
                    }
                    else
                    {
                        // Config'de kayıtlı yazıcı yok, ilk yazıcı seçilsin
                        printerComboBox.SelectedIndex = 0;
                    }
                }

                // In the constructor, this usually runs before the handle exists, so SafeUi drops
                // it. The label then keeps its designer text until the first status tick repaints
                // it.
                UpdatePrinterStatus();
                _hspLogger.LogInfo("Yazıcı listesi güncellendi (" + printers.Count + ")");
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Yazıcı listesi güncellenemedi");
            }
        }

        /// <summary>
        /// The status comes only from the saved config: a name plus Enabled counts as connected.
        /// The printer itself is not queried.
        /// </summary>
        private void UpdatePrinterStatus()
        {
            if (GlobalSettings.Config.Printer.Enabled && !string.IsNullOrEmpty(GlobalSettings.Config.Printer.PrinterName))
            {
                SafeUi(() =>
                {
                    lblPrinterStatus.Text = "Bağlı: " + GlobalSettings.Config.Printer.PrinterName;
                    lblPrinterStatus.ForeColor = Color.Green;
                    // The button text mirrors the condition ConnectPrinter uses to decide between
                    // saving and disconnecting.
                    btnPrinterConnect.Text = "Bağlantı Kes";
                });
            }
            else
            {
                SafeUi(() =>
                {
                    lblPrinterStatus.Text = "Yazıcı Seçiniz";
                    lblPrinterStatus.ForeColor = Color.Red;
                    btnPrinterConnect.Text = "Kaydet";
                });
            }
        }

        private void btnPrinterRefresh_Click(object sender, EventArgs e)
        {
            RefreshPrinters();
        }

        private void btnPrinterConnect_Click(object sender, EventArgs e)
        {
            ConnectPrinter();
        }

        /// <summary>
        /// Uses the same condition as UpdatePrinterStatus, so the button behaves as a toggle.
        /// Saving requires a selected printer. It then persists the name, repaints the status,
        /// reports to the API and sets up the hub again.
        /// </summary>
        private void ConnectPrinter()
        {
            try
            {
                if (GlobalSettings.Config.Printer.Enabled && !string.IsNullOrEmpty(GlobalSettings.Config.Printer.PrinterName))
                {
                    DisconnectPrinter();
                    return;
                }

                if (printerComboBox.SelectedItem == null)
                {
                    MessageBox.Show("Lütfen bir yazıcı seçiniz.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var printerName = printerComboBox.SelectedItem.ToString();
                GlobalSettings.Config.Printer.Enabled = true;
                GlobalSettings.Config.Printer.PrinterName = printerName;
                ConfigProvider.Save();

                UpdatePrinterStatus();
                
                // Terminal setting'lerini hemen API'ye bildir
                UpdateTerminalSettings();
                
                autoConnectSignalR();
                
                _hspLogger.LogInfo("Yazıcı kaydedildi: " + printerName);
                MessageBox.Show("Yazıcı başarıyla kaydedildi: " + printerName, "Başarılı",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Yazıcı kaydedilirken hata oluştu");
                MessageBox.Show("Yazıcı kaydedilirken hata oluştu: " + ex.Message, "Hata",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the saved name as well as the flag, so RefreshPrinters will no longer restore
        /// this printer.
        /// </summary>
        private void DisconnectPrinter()
        {
            try
            {
                GlobalSettings.Config.Printer.Enabled = false;
                GlobalSettings.Config.Printer.PrinterName = string.Empty;
                ConfigProvider.Save();

                UpdatePrinterStatus();
                
                // Terminal setting'lerini hemen API'ye bildir
                UpdateTerminalSettings();
                
                autoConnectSignalR();
                
                _hspLogger.LogInfo("Yazıcı bağlantısı kesildi.");
                MessageBox.Show("Yazıcı bağlantısı başarıyla kesildi.", "Bilgi",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Yazıcı bağlantısı kesilirken hata oluştu");
                MessageBox.Show("Yazıcı bağlantısı kesilirken hata oluştu: " + ex.Message, "Hata",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        /// <summary>
        /// Saves on every change. This also fires when tmrStartup_Tick copies KioskEnabled into the
        /// checkbox, which saves the same value back.
        /// </summary>
        private void chkKiosk_CheckedChanged(object sender, EventArgs e)
        {
            GlobalSettings.Config.Terminal.KioskEnabled = chkKiosk.Checked;
            ConfigProvider.Save();
        }

        private void btnKiosk_Click(object sender, EventArgs e)
        {
            // This uses the reset and full-screen choices from the checkboxes instead of the saved
            // config, and replaces a kiosk window that is still open.
            if (GlobalSettings.KioskForm != null && !GlobalSettings.KioskForm.IsDisposed)
                GlobalSettings.KioskForm.Close();
            GlobalSettings.KioskForm = new frmKiosk(_hspLogger, chkKioskReset.Checked, chkKioskFull.Checked);
            GlobalSettings.KioskForm.Show();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Leaves the saved config and the server registration untouched, just like the tray
            // "Çıkış" item.
            LogoutAndExit();
        }

        /// <summary>
        /// If closing fails, the error is logged and shown in a message box, and the application
        /// stays running.
        /// </summary>
        private async void LogoutAndExit()
        {
            try
            {
                exitIngenicoApp();
                ExitApp();
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Oturum kapatılırken hata oluştu");
                MessageBox.Show($"Oturum kapatılırken hata oluştu: {ex.Message}",
                    "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks for confirmation first, then shows the wait cursor and hands the update check to
        /// GlobalSettings.CheckUpdate.
        /// </summary>
        private void btnCheckUpdate_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("Güncellemeleri kontrol etmek istediğinize emin misiniz?",
                "Güncelleme Kontrolü",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                Cursor.Current = Cursors.WaitCursor;
                GlobalSettings.CheckUpdate();
            }
        }

        private void tmrIngenico_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ticks every 2 seconds but does the work only once, after Load. It logs the contents of
        /// gmp.xml, reports a missing gmp.xml or GMPSmartDLL.dll, re-pairs the saved device,
        /// reconnects the scale, restores the kiosk settings and opens the kiosk window if that is
        /// enabled.
        /// </summary>
        private void tmrStartup_Tick(object sender, EventArgs e)
        {
            if (isFormLoading)
            {
                var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gmp.xml");

                if (File.Exists(fileName))
                {
                    var xmlContent = File.ReadAllText(fileName);
                    _hspLogger.LogInfo(xmlContent);
                }
                else
                    _hspLogger.LogError("gmp.xml dosyası bulunamadı.");

                var gmpFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GMPSmartDLL.dll");
                if (!File.Exists(gmpFileName))
                    _hspLogger.LogError("GMPSmartDLL.DLL dosyası bulunamadı.");

                // Cleared before the slow pairing steps because the timer is still running until
                // the end of this method. A message box shown by ScaleMatch pumps messages, and a
                // tick arriving then must not start the startup sequence again.
                isFormLoading = false;

                // Terminal'de AppInstanceId yoksa oluştur
                EnsureAppInstanceId();

                var workId = GlobalSettings.Config.Terminal.WorkId;

                // A saved printer alone is enough to set up the hub. If a device also pairs below,
                // its Match method calls autoConnectSignalR a second time.
                if (GlobalSettings.Config.Printer.Enabled)
                    autoConnectSignalR();
                
                // At most one device is paired: the one selected by WorkId, and only if its saved
                // Enabled flag is true.
                if (workId == "2" && GlobalSettings.Config.Pavo.Enabled)
                    PavoMatch();
                else if (workId == "3" && GlobalSettings.Config.Hugin.Enabled)
                    HuginMatch();
                else if (workId == "4" && GlobalSettings.Config.Ingenico.Enabled)
                    IngenicoMatch();
                else if (workId == "5" && GlobalSettings.Config.InPos.Enabled)
                    InPosMatch();

                if (GlobalSettings.Config.Scale.Enabled && GlobalSettings.Config.Scale.Comport != null)
                    ScaleMatch();

                // Kiosk ayarlarını yükle
                chkKiosk.Checked = GlobalSettings.Config.Terminal.KioskEnabled;
                chkKioskFull.Checked = GlobalSettings.Config.Terminal.KioskFullScreen;

                // KioskEnabled aktifse yeni KioskForm oluştur ve aç
                if (GlobalSettings.Config.Terminal.KioskEnabled)
                {
                    GlobalSettings.KioskForm = new frmKiosk(_hspLogger, false, GlobalSettings.Config.Terminal.KioskFullScreen);
                    GlobalSettings.KioskForm.Show();
                }

                // Turning the timer off ends the startup ticks. From here on, only tmrCheckStatus
                // keeps running.
                tmrStartup.Enabled = false;
            }
        }

        /// <summary>
        /// Generates an id only for a registered terminal (one with an Id) that has none yet. The
        /// GUID is saved, so it stays the same across restarts until logout clears it, after which
        /// a new one is generated following the next login.
        /// </summary>
        private void EnsureAppInstanceId()
        {
            try
            {
                if (!string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id) && 
                    string.IsNullOrEmpty(GlobalSettings.Config.Terminal.AppInstanceId))
                {
                    GlobalSettings.Config.Terminal.AppInstanceId = Guid.NewGuid().ToString();
                    ConfigProvider.Save();
                    _hspLogger.LogInfo($"AppInstanceId oluşturuldu: {GlobalSettings.Config.Terminal.AppInstanceId}");
                    
                    // Hemen API'ye gönder
                    UpdateTerminalSettings();
                }
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "AppInstanceId oluşturulurken hata oluştu");
            }
        }

        /// <summary>
        /// Every 3000 ms, on the UI thread, per the designer settings.
        /// </summary>
        private void tmrCheckStatus_Tick(object sender, EventArgs e)
        {
            checkStatus();
        }

        private void chkKioskFull_CheckedChanged(object sender, EventArgs e)
        {
            // Saves immediately. Later kiosk windows read this saved value, except those opened by
            // btnKiosk_Click, which read the checkbox.
            GlobalSettings.Config.Terminal.KioskFullScreen = chkKioskFull.Checked;
            ConfigProvider.Save();
        }

        /// <summary>
        /// Toggles the kiosk window and sets the button text at once. checkStatus then keeps the
        /// text in step with kiosk windows opened or closed elsewhere, such as from the tray.
        /// </summary>
        private void btnKiosk2_Click(object sender, EventArgs e)
        {
            if (GlobalSettings.KioskForm != null && !GlobalSettings.KioskForm.IsDisposed)
            {
                // Form zaten açık, kapat
                GlobalSettings.KioskForm.Close();
                GlobalSettings.KioskForm.Dispose();
                GlobalSettings.KioskForm = null;
                btnKiosk2.Text = "Kiosk Aç";
            }
            else
            {
                btnKiosk2.Text = "Kiosk Kapat";
                GlobalSettings.KioskForm = new frmKiosk(_hspLogger, false, GlobalSettings.Config.Terminal.KioskFullScreen);
                GlobalSettings.KioskForm.Show();
            }
        }

        /// <summary>
        /// Repeats the startup file checks and the device pairing, but not the scale, kiosk or
        /// AppInstanceId steps. As at startup, the device is retried only if its saved Enabled flag
        /// is true.
        /// </summary>
        private void btnRetry_Click(object sender, EventArgs e)
        {
            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gmp.xml");

            if (File.Exists(fileName))
            {
                var xmlContent = File.ReadAllText(fileName);
                _hspLogger.LogInfo(xmlContent);
            }
            else
                _hspLogger.LogError("gmp.xml dosyası bulunamadı.");

            var gmpFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GMPSmartDLL.dll");
            if (!File.Exists(gmpFileName))
                _hspLogger.LogError("GMPSmartDLL.DLL dosyası bulunamadı.");

            var workId = GlobalSettings.Config.Terminal.WorkId;
            if (workId == "2" && GlobalSettings.Config.Pavo.Enabled)
                PavoMatch();
            else if (workId == "3" && GlobalSettings.Config.Hugin.Enabled)
                HuginMatch();
            else if (workId == "4" && GlobalSettings.Config.Ingenico.Enabled)
                IngenicoMatch();
            else if (workId == "5" && GlobalSettings.Config.InPos.Enabled)
                InPosMatch();
        }

        /// <summary>
        /// Terminal ayarlarını (yazıcı ve kantar durumu) API'ye gönderir
        /// </summary>
        private async void UpdateTerminalSettings()
        {
            // Fire-and-forget: callers go on, for example into autoConnectSignalR, before the API
            // call finishes, and any failure is only logged. Nothing is sent without a terminal
            // Id. As an example, WorkId "4" with the scale on and the printer off sends HasScale
            // true, HasPrinter false and OkcType INGENICO, whether or not the device actually
            // paired.
            try
            {
                if (string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id))
                {
                    return;
                }
                               
                // A new client is built on each call, using the API URL from the config at that
                // moment.
                var client = new ZensaroClient(GlobalSettings.Config.Api.Url);
                var updateData = new ZensaroTerminalUpdate
                {
                    AppInstanceId = GlobalSettings.Config.Terminal.AppInstanceId,
                    HasScale = GlobalSettings.Config.Scale.Enabled,
                    HasPrinter = GlobalSettings.Config.Printer.Enabled,
                    OkcType = GetOkcType(GlobalSettings.Config.Terminal.WorkId)
                };
               

                await client.UpdateTerminalSettings(GlobalSettings.Config.Terminal.Id, updateData);
                _hspLogger.LogInfo("Terminal ayarları başarıyla güncellendi.");
            }
            catch (Exception ex)
            {
                _hspLogger.LogError(ex, "Terminal ayarları güncellenirken hata oluştu");
            }
        }

        /// <summary>
        /// WorkId'yi OkcType enum'una dönüştürür
        /// </summary>
        private OkcType GetOkcType(string workId)
        {
            // Any other value falls through to NONE. That includes the empty WorkId left after
            // logout.
            switch (workId)
            {
                case "2":
                    return OkcType.PAVO;
                case "3":
                    return OkcType.HUGIN;
                case "4":
                    return OkcType.INGENICO;
                case "5":
                    return OkcType.INPOS;
                default:
                    return OkcType.NONE;
            }
        }
    }
}

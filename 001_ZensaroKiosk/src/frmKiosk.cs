using System;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk
{
    /// <summary>
    /// Shows the kiosk page of this client and terminal. Full screen drops the border and covers
    /// the screen; reset asks the page to start without the session it kept.
    /// </summary>
    public class frmKiosk : Form
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };

        public frmKiosk(HspLogger logger, bool reset, bool fullScreen)
        {
            Text = "Zensaro Kiosk";
            Width = 1024;
            Height = 768;
            Controls.Add(browser);
            if (fullScreen)
            {
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;
                TopMost = true;
            }
            Url = $"{GlobalSettings.Config.Api.KioskUrl}/?clientId={GlobalSettings.Config.Api.ClientId}&terminalId={GlobalSettings.Config.Terminal.Id}"
                  + (reset ? "&reset=true" : "");
            logger.LogInfo("Kiosk: " + Url);
            Load += (s, e) => browser.Navigate(Url);
        }

        public string Url { get; }
    }
}

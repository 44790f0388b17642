using System;
using System.Threading.Tasks;
using Zensaro.Kiosk.ApiClients;
using Zensaro.Kiosk.ApiClients.ZensaroModels;
using Zensaro.Kiosk.Autoupdater;
using Zensaro.Kiosk.Config;

namespace Zensaro.Kiosk.Utils
{
    /// <summary>
    /// Program-wide state: the config (loaded from config.xml on first use), the API token, the
    /// open kiosk window and the update routine.
    /// </summary>
    public static class GlobalSettings
    {
        private static HbConfig _config;
        private static ZensaroTokenModel _token;

        public static HbConfig Config
        {
            get
            {
                if (_config == null)
                    ConfigProvider.Load();
                return _config;
            }
            set => _config = value;
        }

        public static frmKiosk KioskForm { get; set; }

        public static void SetToken(ZensaroTokenModel token)
        {
            _token = token;
        }

        /// <summary>
        /// The token is kept until it expires, then renewed with the saved user name and password.
        /// </summary>
        public static async Task<string> GetTokenAsync()
        {
            if (_token == null || _token.Expires <= DateTime.Now)
                await new ZensaroClient(Config.Api.Url, Config.Api.UserName, Config.Api.Password).GetToken();
            return _token.Token;
        }

        public static void StartAutoUpdate() => UpdateRoutine.Start();

        public static void StopAutoUpdate() => UpdateRoutine.Stop();

        public static void CheckUpdate() => UpdateRoutine.CheckNow();
    }

    public static class ConnectorStore
    {
        public static Telbetra.PosLibrary.Ingenico.IngenicoConnector IngenicoConnector { get; set; }
        public static Telbetra.PosLibrary.Hugin.HuginConnector HuginConnector { get; set; }
        public static Telbetra.PosLibrary.Pavo.PavoConnector PavoConnector { get; set; }
        public static Telbetra.PosLibrary.Inpos.InposConnector InposConnector { get; set; }
        public static Telbetra.PosLibrary.Scales.ScaleConnector ScaleConnector { get; set; }
    }

    public static class SocketStore
    {
        public static Microsoft.AspNetCore.SignalR.Client.HubConnection RetailPos { get; set; }
    }
}

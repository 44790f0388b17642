/*
 * Drives the kiosk's login, token cache, terminal selection and settings forms against a cloud
 * process that a shared fixture starts on a free port. Each test gets a fresh HbConfig pointed at
 * that process, with the token cleared, and then calls the forms' methods directly. Where no
 * public entry exists, private fields and click handlers are reached by reflection. Results are
 * checked both in GlobalSettings.Config and by reading the cloud's stored terminal record over
 * HTTP.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zensaro.Kiosk;
using Zensaro.Kiosk.ApiClients.ZensaroModels;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Utils;
using Zensaro.Kiosk.Socket;
using Telbetra.Pos.BaseLibrary;
using Microsoft.AspNetCore.SignalR.Client;

namespace Zensaro.Tests
{
    public class CloudFixture : IDisposable
    {
        public readonly int Port = StandIns.FreePort();
        private readonly Process _cloud;

        public CloudFixture()
        {
            // The process gets its listening URL and one user account on the command line; the
            // tests log in with that account.
            _cloud = StandIns.StartDotnet("Cloud", Port, $"--urls http://127.0.0.1:{Port} --users demo:secret");
        }

        public string Url => "http://127.0.0.1:" + Port;

        public void Dispose() => StandIns.Stop(_cloud);
    }

    /// <summary>
    /// The kiosk's login, token and terminal selection through its real forms and API client,
    /// against the cloud stand-in.
    /// </summary>
    [Collection("Kiosk")]
    public class KioskTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture _cloud;

        public KioskTests(CloudFixture cloud)
        {
            _cloud = cloud;
            // The forms' awaits continue on the thread pool, as no message loop runs here.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // A new config and a null token for each test keep login and token state from carrying
            // over between tests.
            GlobalSettings.Config = new HbConfig();
            GlobalSettings.Config.Api.Host = cloud.Url;
            GlobalSettings.SetToken(null);
        }

        [Fact]
        public async Task RefusedLoginKeepsTheDialogOpenAndTheRightOneKeepsTheClient()
        {
            using (var login = new LoginForm())
            {
                // A wrong password is refused by the cloud, and the dialog stays open with the
                // token error shown.
                await login.Login("demo", "wrong");
                Assert.NotEqual(DialogResult.Yes, login.DialogResult);
                Assert.Contains("Token alınamadı", login.Message);

                // An empty password is caught with its own message.
                await login.Login("demo", "");
                Assert.Equal("Kullanıcı adı ve parola giriniz.", login.Message);

                await login.Login("demo", "secret");
                Assert.Equal(DialogResult.Yes, login.DialogResult);
            }
            // A successful login fills the client id and name from the cloud's answer and keeps
            // the entered password in the config.
            Assert.Equal(7, GlobalSettings.Config.Api.ClientId);
            Assert.Equal("Demo Market", GlobalSettings.Config.Api.ClientName);
            Assert.Equal("secret", GlobalSettings.Config.Api.Password);
        }

        [Fact]
        public async Task TokenIsKeptUntilItExpiresThenRenewedWithTheSavedCredentials()
        {
            GlobalSettings.Config.Api.UserName = "demo";
            GlobalSettings.Config.Api.Password = "secret";

            var first = await GlobalSettings.GetTokenAsync();
            // A second call within the token's lifetime returns the cached token instead of
            // logging in again.
            Assert.Equal(first, await GlobalSettings.GetTokenAsync());

            // Expires set to now counts as expired, so the next call logs in again with the saved
            // user name and password and gets a different token.
            GlobalSettings.SetToken(new ZensaroTokenModel { Token = first, Expires = DateTime.Now });
            Assert.NotEqual(first, await GlobalSettings.GetTokenAsync());
        }

        [Fact]
        public async Task ChosenTerminalIsStoredWithAnInstanceIdAndReachesTheCloud()
        {
            GlobalSettings.Config.Api.UserName = "demo";
            GlobalSettings.Config.Api.Password = "secret";
            using (var selection = new TerminalSelectionForm())
            {
                await selection.LoadTerminals();
                Assert.Equal(2, selection.Terminals.Count);

                // Choosing the first of the two terminals closes the dialog with OK and stores its
                // id, its name and a new GUID as AppInstanceId.
                selection.Select((ZensaroTerminalData)selection.Terminals[0]);
                Assert.Equal(DialogResult.OK, selection.DialogResult);
            }
            Assert.Equal("1", GlobalSettings.Config.Terminal.Id);
            Assert.Equal("Kasa 1", GlobalSettings.Config.Terminal.Name);
            Assert.True(Guid.TryParse(GlobalSettings.Config.Terminal.AppInstanceId, out _));

            var client = new Zensaro.Kiosk.ApiClients.ZensaroClient(GlobalSettings.Config.Api.Url);
            await client.UpdateTerminalSettings("1", new ZensaroTerminalUpdate { AppInstanceId = GlobalSettings.Config.Terminal.AppInstanceId, OkcType = OkcType.HUGIN, HasScale = true });
            // Reads the record back through the cloud's test endpoint to confirm the update was
            // stored.
            var stored = JObject.Parse(await new HttpClient().GetStringAsync(_cloud.Url + "/test/terminals/1"));
            Assert.Equal(GlobalSettings.Config.Terminal.AppInstanceId, (string)stored["Settings"]["AppInstanceId"]);
            Assert.Equal((int)OkcType.HUGIN, (int)stored["Settings"]["OkcType"]);

            // ThrowsAsync requires exactly Exception, not a subclass, for an id the cloud does not
            // know.
            var unknown = await Assert.ThrowsAsync<Exception>(() => client.UpdateTerminalSettings("99", new ZensaroTerminalUpdate()));
            Assert.StartsWith("Terminal API Hatası", unknown.Message);
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name gives a null FieldInfo and a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object form, string name) =>
            (T)form.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Calls a private event handler with a null sender and empty event args, as a button click
        /// would.
        /// </summary>
        private static void Click(object form, string handler) =>
            form.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

        private async Task StoredOkcType(OkcType expected)
        {
            JToken stored = null;
            // stored starts null, so the null-conditional chain yields null and the loop fetches
            // at least once. It polls up to 50 times at 100 ms until terminal 2 shows the expected
            // OkcType.
            for (int i = 0; i < 50 && (int?)stored?["Settings"]?["OkcType"] != (int)expected; i++)
            {
                await Task.Delay(100);
                stored = JObject.Parse(await new HttpClient().GetStringAsync(_cloud.Url + "/test/terminals/2"));
            }
            // If the value never arrived, this assert fails on the last record read.
            Assert.Equal((int)expected, (int)stored["Settings"]["OkcType"]);
        }

        [Fact]
        public async Task SettingsPairsTheChosenDeviceAndTheTerminalSettingsReachTheCloud()
        {
            GlobalSettings.Config.Api.UserName = "demo";
            GlobalSettings.Config.Api.Password = "secret";
            GlobalSettings.Config.Api.ClientId = 7;
            GlobalSettings.Config.Terminal.Id = "2";
            var port = StandIns.FreePort();
            var device = StandIns.StartDotnet("InposDevice", port, $"{port} T60008697969");
            try
            {
                using (var settings = new SettingsForm(new HspLogger(null), null, new RetailPosSocket(new HspLogger(null))))
                {
                    // The work type and the address and port of the device started above are set
                    // on the form's controls before matchBtn_Click pairs.
                    Field<ComboBox>(settings, "workTypeComboBox").SelectedValue = "5";
                    Field<TextBox>(settings, "inposIpAddress").Text = "127.0.0.1";
                    Field<TextBox>(settings, "inposPortTxt").Text = port.ToString();
                    Click(settings, "matchBtn_Click");
                    Assert.True(GlobalSettings.Config.InPos.Enabled);
                    // Pairing stores the connector in ConnectorStore, which is static and is
                    // cleared in the finally block.
                    Assert.True(ConnectorStore.InposConnector.Ping());
                    // Pairing reports the terminal too, before a work type is saved; a user saves
                    // after that report has gone.
                    await StoredOkcType(OkcType.NONE);

                    // A port that is not a number is not saved and keeps the dialog open.
                    var huginPort = Field<TextBox>(settings, "huginPortTextBox");
                    var port0 = huginPort.Text;
                    huginPort.Text = "x";
                    Click(settings, "settingsSaveBtn_Click");
                    Assert.NotEqual(DialogResult.Yes, settings.DialogResult);
                    huginPort.Text = port0;

                    Click(settings, "settingsSaveBtn_Click");
                    Assert.Equal(DialogResult.Yes, settings.DialogResult);
                }
                Assert.Equal("5", GlobalSettings.Config.Terminal.WorkId);
                await StoredOkcType(OkcType.INPOS);
                // Saving also leaves the RetailPos hub connection in SocketStore connected.
                Assert.Equal(HubConnectionState.Connected, SocketStore.RetailPos.State);
            }
            finally
            {
                // Stops the hub connection, clears the static connector and ends the device
                // process, so later tests start without them.
                if (SocketStore.RetailPos != null)
                    await SocketStore.RetailPos.StopAsync();
                ConnectorStore.InposConnector = null;
                StandIns.Stop(device);
            }
        }
    }
}

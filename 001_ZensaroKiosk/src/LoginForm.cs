/*
 * Shows a fixed-size login dialog filled in with the stored API user name and password. The
 * button, or Enter through AcceptButton, passes the two text boxes to Login. Login rejects blank
 * input on the spot; otherwise it asks ZensaroClient for a token, and only after that succeeds
 * does it write the credentials and the returned client id and name into
 * GlobalSettings.Config.Api, save and set DialogResult. Login and Message are public, so the flow
 * can be run and checked without clicking.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zensaro.Kiosk.ApiClients;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk
{
    /// <summary>
    /// Asks for the user name and password and logs in through the API. Success keeps the client
    /// and the credentials in config and answers DialogResult.Yes; otherwise the dialog stays open
    /// with the reason.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly TextBox txtUserName = new TextBox { Left = 110, Top = 20, Width = 200 };
        private readonly TextBox txtPassword = new TextBox { Left = 110, Top = 55, Width = 200, UseSystemPasswordChar = true };
        private readonly Button btnLogin = new Button { Text = "Giriş", Left = 110, Top = 90, Width = 200 };
        private readonly Label lblMessage = new Label { Left = 20, Top = 125, Width = 290, Height = 40, ForeColor = Color.Red };

        public LoginForm()
        {
            Text = "Zensaro Kiosk - Giriş";
            ClientSize = new Size(330, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Kullanıcı adı", Left = 20, Top = 23, Width = 90 });
            Controls.Add(new Label { Text = "Parola", Left = 20, Top = 58, Width = 90 });
            Controls.AddRange(new Control[] { txtUserName, txtPassword, btnLogin, lblMessage });
            AcceptButton = btnLogin;
            txtUserName.Text = GlobalSettings.Config.Api.UserName;
            txtPassword.Text = GlobalSettings.Config.Api.Password;
            // Login catches the failures of the request and config steps itself, so they show up
            // in lblMessage rather than escaping this async handler.
            btnLogin.Click += async (s, e) => await Login(txtUserName.Text, txtPassword.Text);
        }

        public string Message => lblMessage.Text;

        public async Task Login(string userName, string password)
        {
            // Input that is only whitespace counts as missing: no request is made and the button
            // stays enabled.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                lblMessage.Text = "Kullanıcı adı ve parola giriniz.";
                return;
            }
            // Disabled while awaiting so that a second click or Enter cannot start a parallel
            // login; finally turns it back on after either outcome.
            btnLogin.Enabled = false;
            try
            {
                var token = await new ZensaroClient(GlobalSettings.Config.Api.Url, userName, password).GetToken();
                // Config is written only after GetToken returns, so a failed login leaves the
                // saved credentials as they were.
                GlobalSettings.Config.Api.UserName = userName;
                GlobalSettings.Config.Api.Password = password;
                GlobalSettings.Config.Api.ClientId = token.ClientId;
                GlobalSettings.Config.Api.ClientName = token.ClientName;
                ConfigProvider.Save();
                // On a form shown with ShowDialog, setting DialogResult closes it and hands Yes to
                // the caller.
                DialogResult = DialogResult.Yes;
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
            }
            finally
            {
                btnLogin.Enabled = true;
            }
        }
    }
}

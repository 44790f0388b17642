/*
 * Starts the kiosk app as a single instance and gates the main window behind a login dialog and a
 * stored terminal. A terminal-selection dialog runs when the terminal id, name or app-instance id
 * is empty. The main window opens only after a recheck finds all three set. Auto-update is started
 * before the main form and stopped after its message loop ends, once the connector has been
 * closed.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Zensaro.Kiosk.Utils;
using Microsoft.Extensions.Logging;
namespace Zensaro.Kiosk
{
    internal static class Program
    {

        /// <summary>
        /// Created already owned under a fixed name, so only the first process to create it gets
        /// ownership; a later process finds it held.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{D60C28C4-7B56-4B77-86A2-6B4B66B9B705}");

        [STAThread]
        static void Main()
        {
            // A zero timeout makes this an immediate check rather than a wait; false means another
            // instance holds the mutex.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {

                ILogger logger = LoggerFactory.Create(builder => builder.AddConsole())
                                          .CreateLogger("Program");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                LoginForm loginForm = new LoginForm();

                // Only DialogResult.Yes counts as a successful login; any other result closes the
                // connector and exits.
                if (loginForm.ShowDialog() == DialogResult.Yes)
                {
                    loginForm.Dispose();


                    if (String.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id) || String.IsNullOrEmpty(GlobalSettings.Config.Terminal.Name) || String.IsNullOrEmpty(GlobalSettings.Config.Terminal.AppInstanceId))
                    {
                        TerminalSelectionForm terminalSelectionForm = new TerminalSelectionForm();
                        if (terminalSelectionForm.ShowDialog() == DialogResult.OK)
                        {
                            terminalSelectionForm.Dispose();
                        }
                        else
                        {
                            terminalSelectionForm.Dispose();
                            MessageBox.Show("Terminal seçimi yapılmadan devam edilemez.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            Application.Exit();
                        }
                    }

                    // Tekrar kontrol et - terminal hala seçilmemiş olabilir
                    if (!string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Id) &&
                        !string.IsNullOrEmpty(GlobalSettings.Config.Terminal.Name) &&
                        !string.IsNullOrEmpty(GlobalSettings.Config.Terminal.AppInstanceId))
                    {

                        GlobalSettings.StartAutoUpdate();
                        MainForm mainForm = new MainForm(logger);
                        mainForm.Show();
                        // Blocks until the main form closes, so the cleanup below runs only at
                        // shutdown.
                        Application.Run(mainForm);

                        // Exceptions from closing the connector are swallowed so that
                        // StopAutoUpdate still runs.
                        try
                        {
                            ConnectorStore.IngenicoConnector?.Close();
                        }
                        catch (Exception) { }
                        GlobalSettings.StopAutoUpdate();
                    }
                }
                else
                {
                    ConnectorStore.IngenicoConnector?.Close();
                    loginForm.Dispose();
                    Application.Exit();
                }

                mutex.ReleaseMutex();

            }
            else
            {
                MessageBox.Show("Uygulama zaten çalışıyor!", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}

// Stand-in for the AutoUpdater.NET library (not served): only the members the kiosk's update
// routine calls. Start reads the update feed (<item><version/><url/></item>), compares its version
// with the running program's, and when it is newer offers the download.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>Also tell the user when the feed has nothing newer or can't be read.</summary>
        public static bool ReportErrors { get; set; }

        public static void Start(string appCast)
        {
            try
            {
                var feed = new XmlDocument();
                using (var client = new WebClient())
                    feed.LoadXml(client.DownloadString(appCast));
                var latest = new Version(feed.SelectSingleNode("//item/version").InnerText);
                var url = feed.SelectSingleNode("//item/url").InnerText;
                var installed = Assembly.GetEntryAssembly().GetName().Version;
                if (latest > installed)
                {
                    if (MessageBox.Show($"Yeni sürüm {latest} hazır (kurulu: {installed}). İndirilsin mi?", "Güncelleme",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        Process.Start(url);
                }
                else if (ReportErrors)
                {
                    MessageBox.Show($"Güncel sürümü kullanıyorsunuz ({installed}).", "Güncelleme");
                }
            }
            catch (Exception ex) when (ReportErrors)
            {
                MessageBox.Show("Güncelleme kontrol edilemedi: " + ex.Message, "Güncelleme");
            }
            catch (Exception)
            {
            }
        }
    }
}

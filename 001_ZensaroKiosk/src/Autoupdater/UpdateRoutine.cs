using System.Windows.Forms;
using AutoUpdaterDotNET;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk.Autoupdater
{
    /// <summary>
    /// Checks the update feed every hour while the program runs, and once more when the user asks.
    /// </summary>
    public static class UpdateRoutine
    {
        private static Timer _timer;

        private static string FeedUrl => GlobalSettings.Config.Api.Url + "/update/kiosk.xml";

        public static void Start()
        {
            _timer = new Timer { Interval = 60 * 60 * 1000 };
            _timer.Tick += (s, e) => Check(false);
            _timer.Start();
        }

        public static void Stop()
        {
            _timer?.Stop();
            _timer = null;
        }

        public static void CheckNow() => Check(true);

        private static void Check(bool reportErrors)
        {
            AutoUpdater.ReportErrors = reportErrors;
            AutoUpdater.Start(FeedUrl);
        }
    }
}

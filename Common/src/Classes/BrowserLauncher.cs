using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Common.Classes
{
    /// <summary>
    /// Класс для работы с отчетами и справкой.
    /// </summary>
    public class BrowserLauncher
    {
        /// <summary>
        /// Each report overwrites the same report.html file and opens it in the browser only if it
        /// was written.
        /// </summary>
        public static void ShowPrintPreviewForm(string reportContent, AppSession appSession)
        {
            string path = GetReportPath("report", appSession);

            if (SaveFile(reportContent, path))
            {
                BrowserStart(path);
            }
        }

        /// <summary>
        /// Opens nothing when the help page does not exist.
        /// </summary>
        public static void ShowHelp(string helpFileName, AppSession appSession)
        {
            string path = GetHelpPath(helpFileName, appSession);

            if (File.Exists(path))
            {
                BrowserStart(path);
            }
        }

        #region Private methods

        private const string REPORTS_FOLDER = "Reports";

        /// <summary>
        /// Returns false only when the write fails; an error while opening the file is not caught
        /// and goes to the caller.
        /// </summary>
        private static bool SaveFile(string output, string path)
        {
            // The Reports folder does not ship with the program; it is made on first use.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                try
                {
                    writer.Write(output);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        private static string GetReportPath(string reportFormName, AppSession appSession)
        {
            var reportsPath = Path.Combine(appSession.AppPath, REPORTS_FOLDER);

            return Path.Combine(reportsPath, string.Format("{0}.html", reportFormName));
        }

        private const string HELP_FOLDER = "HTML";

        private static string GetHelpPath(string helpFileName, AppSession appSession)
        {
            var helpPath = Path.Combine(appSession.AppPath, HELP_FOLDER);

            return Path.Combine(helpPath, string.Format("{0}.html", helpFileName));
        }
        
        private static void BrowserStart(string path)
        {
            // Shell execute opens the HTML file in the application registered for it. Mono cannot
            // shell-open a file, so on Linux the desktop's opener (xdg-open) is started directly.
            // Where there is none, the page is left in place and the click goes on.
            var psi = Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo { UseShellExecute = false, FileName = "xdg-open", Arguments = "\"" + path + "\"" }
                : new ProcessStartInfo { UseShellExecute = true, FileName = path };

            try
            {
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("No program opens {0}: {1}", path, ex.Message));
            }
        }
        #endregion
    }
}

/*
 * Saves a screenshot when given an exception: native helper calls blit the top-left of the desktop
 * window's device context into a bitmap, which is then written as a PNG under the application
 * path.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace Common.Classes
{
    public class ExceptionLogger
    {
        /// <summary>
        /// BitBlt raster operation that copies source pixels unchanged.
        /// </summary>
        const int SRCCOPY = 0x00CC0020; /* dest = source */

        private readonly AppSession _appSession;

        public ExceptionLogger(AppSession appSession)
        {
            _appSession = appSession;
        }

        /// <summary>
        /// Copies a 240x240 area from the top-left of the screen into a bitmap and saves it as a
        /// PNG in the Exceptions folder.
        /// </summary>
        public void LogException(Exception ex)
        {
            Rectangle rect = new Rectangle(0, 0, 240, 240);
            Bitmap bmp = new Bitmap(rect.Width, rect.Height);
            Graphics g = Graphics.FromImage(bmp);
            IntPtr desktopWindow = WndApiHelper.GetDesktopWindow();
            IntPtr sourceDc = WndApiHelper.GetDC(desktopWindow);

            WndApiHelper.BitBlt(
               g.GetHdc(),
               0,
               0,
               rect.Width,
               rect.Height,
               sourceDc,
               rect.Left,
               rect.Top,
               SRCCOPY);


            // The folder is created on first use.
            string exceptionsPath = Path.Combine(_appSession.AppPath, "Exceptions");

            //  проверяем наличие папки
            if (!Directory.Exists(exceptionsPath))
            {
                Directory.CreateDirectory(exceptionsPath);
            }

            // The suffix is the seconds field of the current time, 0 to 59; a capture at 12
            // minutes and 7 seconds past the hour gets the suffix 7.
            string fileName = Path.Combine(exceptionsPath, string.Format("{0}_{1}", "SomeName", DateTime.Now.Second));

            // Both device contexts are released before Save, so the bitmap is written only after
            // the Graphics handle has been returned.
            WndApiHelper.ReleaseDC(desktopWindow, sourceDc);
            g.ReleaseHdc();
            bmp.Save(fileName + ".png", System.Drawing.Imaging.ImageFormat.Png);
            bmp.Dispose();
            g.Dispose();
        }

    }

}

/*
 * Logging an exception must write exactly one PNG screen image into the session's Exceptions
 * folder; the test shows a red 240×240 form at the screen's top-left corner and then checks the
 * saved image's width and centre pixel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Common.Classes;
using Xunit;

namespace NorviTor.Tests
{
    public class ExceptionLoggerTests
    {
        [Fact]
        public void UnhandledExceptionLeavesAScreenImageInExceptions()
        {
            var session = CommonTestSession.Create();
            var folder = Path.Combine(session.AppPath, "Exceptions");
            // Earlier PNGs are deleted so that the single-file check counts only this call's
            // image.
            if (Directory.Exists(folder))
                foreach (var f in Directory.GetFiles(folder, "*.png"))
                    File.Delete(f);
            using (var form = new Form { BackColor = Color.Red, StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(240, 240) })
            {
                form.Show();
                // Lets the form paint before the image is taken.
                Application.DoEvents();

                new ExceptionLogger(session).LogException(new InvalidOperationException("test"));
            }

            var files = Directory.GetFiles(folder, "*.png");
            Assert.Single(files);
            using (var image = new Bitmap(files[0]))
            {
                Assert.Equal(240, image.Width);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(120, 120).ToArgb());
            }
            File.Delete(files[0]);
        }
    }
}

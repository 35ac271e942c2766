/*
 * Small WinForms helpers: string truncation, a design-mode check for forms, suspending a
 * BindingSource while its list is rebuilt, and DPI scaling against a 96-dpi baseline. LoadFromList
 * combines the suspend and resume pair, so bound controls see one reset instead of one change per
 * added item.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Common.Controls
{
    public static class StringExtension
    {
        /// <summary>
        /// Null and empty text are returned unchanged; a cut keeps the first maxLength characters.
        /// </summary>
        public static string CutString(this string text, int maxLength)
        {
            if (!string.IsNullOrEmpty(text) && text.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }
            else return text;
        }
    }

    public static class FormExtension
    {
        public static bool DesignMode(this Form form)
        {
            // Site is null for forms created at run time, which then count as not in design mode.
            if (form.Site == null)
            {
                return false;
            }
            else
            {
                return form.Site.DesignMode;
            }
        }
    }

    public static class BindingSourceExtension
    {
        public static void DisableControls(this BindingSource source)
        {
            source.SuspendBinding();
            source.RaiseListChangedEvents = false;
        }

        public static void EnableControls(this BindingSource source)
        {
            source.RaiseListChangedEvents = true;
            source.ResumeBinding();
            // Per-item events were off, so bound controls are told once that the whole list
            // changed.
            source.ResetBindings(false);
        }

        public static void LoadFromList(this BindingSource destination, System.Collections.IEnumerable source)
        {
            LoadFromList(destination, source, true);
        }

        public static void LoadFromList(this BindingSource destination, System.Collections.IEnumerable source, bool restorePosition)
        {
            // The position is captured before the list is rebuilt.
            var pos = destination.Position;
            destination.DisableControls();
            try
            {
                destination.Clear();
                foreach (var item in source)
                {
                    destination.Add(item);
                }
            }
            finally
            {
                // The finally block resumes binding even when enumerating source throws.
                destination.EnableControls();
            }
            // Restores only an index that still exists. For example, old position 5 with 3 items
            // left keeps the default position, and -1 (nothing selected) is never restored.
            if (restorePosition && destination.Count > pos && (pos != -1))
            {
                destination.Position = pos;
            }
        }
    }

    public static class GraphicsExtension
    {
        public static int ScaleX(this Graphics g, int pixels)
        {
            // 96 dpi is 100%: 10 px at 144 dpi gives 15. The cast truncates, so 10 px at 120 dpi
            // gives 12, not 12.5.
            return (int)(pixels * g.DpiX / 96);
        }

        public static int ScaleY(this Graphics g, int pixels)
        {
            return (int)(pixels * g.DpiY / 96);
        }

        public static int UnscaleX(this Graphics g, int scaledPixels)
        {
            // Inverse of ScaleX: 15 px at 144 dpi gives 10.
            return (int)(scaledPixels * 96 / g.DpiX);
        }
        public static int UnscaleY(this Graphics g, int scaledPixels)
        {
            return (int)(scaledPixels * 96 / g.DpiY);
        }
    }
    
}

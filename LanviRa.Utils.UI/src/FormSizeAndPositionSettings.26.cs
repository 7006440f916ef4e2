/*
 * Stores a form's window state, location and size through the inherited settings store and
 * reapplies them to a form later. Save takes the restore bounds when the form is maximized or
 * minimized, so the normal size survives. Restore sizes only resizable forms and falls back to the
 * default location when the rectangle touches no screen. Both methods catch and discard every
 * exception.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<Settings.FormSettings>();
                // A value equal to the empty marker leaves the form's own start position and size
                // untouched.
                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }
                // Manual start position makes the form honour the assigned Location instead of
                // placing itself.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                // Fixed-size forms without minimize or maximize boxes keep their designed size.
                if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);
                }
                if (settings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                // If both flags were set, minimized wins because it is assigned last.
                if (settings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
                var rect = new Rectangle(form.Location, form.Size);
                // For example, a window at X=5000 on one 1920-pixel-wide screen meets no working
                // area, so placement goes back to Windows.
                if (!IsVisibleOnAnyScreen(rect))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception) { }
        }

        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            for (int x = 0; x < screens.Length; x++)
            {
                Rectangle r = screens[x].WorkingArea;
                // Any partial overlap counts as visible, so a window mostly off-screen is still
                // kept.
                if (r.IntersectsWith(rect))
                    return true;
            }
            return false;
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                Point p;
                Size size;

                settings.Name = this.NameAttributeValue;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds holds the normal bounds, which Restore applies before setting
                    // the window state.
                    p = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    p = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    p = form.Location;
                    size = form.Size;
                }
                settings.Position.LocationX = p.X;
                settings.Position.LocationY = p.Y;
                settings.Position.Width = size.Width;
                settings.Position.Height = size.Height;
                base.SetSettings(settings);
            }
            catch (Exception) { }
        }
    }
}

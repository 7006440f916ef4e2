/*
 * Persists and restores a WinForms form's location, size and maximized or minimized state through
 * the inherited GetSettings and SetSettings store. Save records the normal, non-maximized bounds
 * along with the state flags. Restore applies them with a manual start position and falls back to
 * the Windows default location when the rectangle touches no screen. Both methods swallow every
 * exception.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<Settings.FormSettings>();

                // A stored value equal to the empty settings means nothing was saved, so the form
                // keeps its designed position.
                if (settings.Equals(Settings.EmptyFormSettings))
                    return;

                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                // Fixed, non-minimizable, non-maximizable forms keep their designed size and state
                // and get only the saved location.
                if (form.MaximizeBox
                    || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);

                    if (settings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;

                    // Checked after Maximized, so Minimized wins if both flags are set; Save never
                    // sets both.
                    if (settings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }

                // A form saved on a monitor that is now disconnected intersects no working area,
                // so Windows chooses where it appears.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            catch (Exception) { }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            var screens = Screen.AllScreens;

            for (int i = 0; i < screens.Length; i++)
            {
                // Any overlap, even partial, counts as visible.
                if (screens[i].WorkingArea.IntersectsWith(rect))
                    return true;
            }
            // Also reached when no screens are reported.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings;
                settings = new Settings.FormSettings();

                settings.Name = NameAttributeValue;

                Point location;
                Size size;
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds, so un-maximizing after a
                    // restart returns to the earlier size rather than full screen.
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Height = size.Height;
                settings.Position.Width = size.Width;

                // Any failure before or during this call is discarded and nothing is stored.
                SetSettings(settings);
            }
            catch (Exception) { }
        }
    }
}

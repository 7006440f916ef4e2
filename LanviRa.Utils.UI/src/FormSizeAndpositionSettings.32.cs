/*
 * Saves and restores a form's window placement through the inherited GetSettings and SetSettings
 * calls. Save stores the location, the size and a maximized or minimized flag. Restore applies
 * them back to a form, and it only takes effect on position if it runs before the form is first
 * shown. Both methods swallow every exception, so a failed read or write passes silently.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();
                // A result equal to EmptyFormSettings means nothing was stored, so the form keeps
                // its own placement.
                if (settings.Equals(Settings.EmptyFormSettings))
                    return;

                // A Manual start position makes the form use the Location assigned next rather
                // than a spot the system picks.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                // Size and window state are restored only for forms a user could resize, maximize
                // or minimize, so a fixed dialog keeps its designed size.
                if (form.MaximizeBox
                    || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);

                    if (settings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;

                    // This is checked after Maximized, so a record with both flags set ends up
                    // minimized.
                    if (settings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }

                // If the restored rectangle overlaps no screen's working area, placement falls
                // back to the system default so the window does not open off-screen.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            catch (System.Exception)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            for (int index = 0; index < screens.Length; index++)
            {
                Rectangle workingArea = screens[index].WorkingArea;
                // Any overlap at all, even a single pixel, counts as visible.
                if (workingArea.IntersectsWith(rect))
                    return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point location;
            Size size;
            Rectangle bounds;

            try
            {
                Settings.FormSettings settings = default(Settings.FormSettings);
                settings.Name = NameAttributeValue;

                // When the form is maximized or minimized, RestoreBounds gives its normal-state
                // rectangle, so the size saved is the one to return to rather than the full-screen
                // or taskbar bounds.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    bounds = form.RestoreBounds;
                    size = bounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    bounds = form.RestoreBounds;
                    size = bounds.Size;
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

                SetSettings<Settings.FormSettings>(settings);
            }
            catch (System.Exception)
            {
            }
        }
    }
}

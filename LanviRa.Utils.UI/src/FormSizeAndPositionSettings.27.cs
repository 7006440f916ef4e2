/*
 * Persists a form's window bounds and maximized or minimized state through the inherited settings
 * store, and applies them to a form again later. Save records the normal-state bounds and the
 * window state. Restore reads them back, applies size and state only to forms the user can resize,
 * maximize or minimize, and falls back to the system default location when the saved rectangle
 * overlaps no screen. Both methods swallow every exception silently.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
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
                Settings.FormSettings settings = this.GetSettings<Settings.FormSettings>();
                // When the stored settings equal EmptyFormSettings, the form keeps its own start
                // position and size.
                if (settings.Equals((object)Settings.EmptyFormSettings))
                {
                    return;
                }

                // Location is only honoured on show when StartPosition is Manual.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                // Fixed-size forms without maximize or minimize boxes keep their designed size;
                // only their location is restored.
                if (form.MaximizeBox || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);

                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // This is checked after Maximized, so Minimized wins if both flags are set,
                    // though Save never sets both.
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // For example, a form saved at X=2500 on a monitor that is now disconnected misses
                // every working area, so Windows chooses the location instead.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                Rectangle workingArea = allScreens[i].WorkingArea;
                // Any overlap with a working area, even one pixel, counts as visible.
                if (workingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = base.NameAttributeValue;

                Point location;
                Size size;
                // When maximized or minimized, RestoreBounds holds the normal-state rectangle;
                // Location and Size would give the maximized or minimized bounds instead.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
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

                base.SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}

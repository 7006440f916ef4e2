/*
 * Stores a form's bounds and its maximized or minimized state in a settings record, and reapplies
 * them to a form later. Save takes RestoreBounds when the form is maximized or minimized, so the
 * stored size is always the normal-state one. Restore places the form at the stored location and
 * applies size and state only to forms that can be resized or have minimize or maximize boxes. If
 * the result overlaps no screen's working area, it falls back to the default location.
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

                // An empty record means nothing was saved, so the form keeps its own start
                // position and size.
                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Manual is required so that the Location assigned next is used rather than a
                // system-chosen position.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                // Fixed-size forms with no minimize or maximize box keep their own size; only the
                // saved location applies to them.
                if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);

                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }

                    // If both flags were set, Minimized would win because it is assigned last;
                    // Save never sets both.
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // Example: a form saved at X=2500 on a second monitor that is now disconnected
                // meets no working area, so the default location is used instead.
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
            Screen[] screens = Screen.AllScreens;

            foreach (Screen screen in screens)
            {
                Rectangle workArea = screen.WorkingArea;

                // Any overlap, even a single pixel, counts as visible.
                if (workArea.IntersectsWith(rect))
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
                // Starting from the default value leaves no stale fields from an earlier save.
                Settings.FormSettings settings = default(Settings.FormSettings);

                settings.Name = NameAttributeValue;

                Point location;
                Size size;

                // While maximized or minimized, Location and Size describe that state, so
                // RestoreBounds supplies the normal bounds that Restore later applies.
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

                SetSettings(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}

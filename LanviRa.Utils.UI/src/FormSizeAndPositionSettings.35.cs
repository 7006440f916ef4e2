/*
 * Saves a form's window location, size and maximized or minimized state through the inherited
 * settings store, and puts them back later. Save writes one FormSettings entry tagged with
 * NameAttributeValue, and Restore reads that entry with GetSettings. Restore only resizes forms
 * that can be resized, maximized or minimized. If the restored rectangle overlaps no screen's
 * working area, Restore falls back to the system default location. Both methods ignore any
 * exception, so a failure leaves the form as it was.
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
                var e = GetSettings<Settings.FormSettings>();
                // A stored value equal to EmptyFormSettings counts as nothing saved, so the form
                // keeps its designed placement.
                if (e.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }
                // Manual start position makes the assigned Location take effect instead of the
                // default placement.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(e.Position.LocationX, e.Position.LocationY);
                // Fixed-size dialogs without maximize or minimize boxes keep their designed size
                // and window state, so only the location is applied to them.
                if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(e.Position.Width, e.Position.Height);
                    if (e.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // This check runs after the Maximized one, so if both flags were stored the
                    // form ends up minimized.
                    if (e.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }
                // IntersectsWith is true for any overlap, so a form with even a small part on a
                // working area keeps its restored position.
                if (IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    return;
                }
                // A rectangle that lies entirely off every screen's working area falls back to the
                // system default location.
                form.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            catch (System.Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            var screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)
            {
                var screen = screens[i];
                var area = screen.WorkingArea;
                if (area.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point location = default(Point);
            Size size = default(Size);
            Rectangle bounds = default(Rectangle);
            try
            {
                var formPosition = new Settings.FormSettings
                {
                    Name = NameAttributeValue
                };
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formPosition.Position.Maximized = true;
                    formPosition.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds, so a maximized form saves the
                    // size it returns to rather than the full-screen size.
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    size = bounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formPosition.Position.Maximized = false;
                    formPosition.Position.Minimized = true;
                    // A minimized form's Location is off-screen, so its normal bounds are read
                    // here as well.
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    size = bounds.Size;
                }
                else
                {
                    formPosition.Position.Maximized = false;
                    formPosition.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }
                formPosition.Position.LocationX = location.X;
                formPosition.Position.LocationY = location.Y;
                formPosition.Position.Height    = size.Height;
                formPosition.Position.Width     = size.Width;
                SetSettings<Settings.FormSettings>(formPosition);
            }
            catch (System.Exception)
            {
            }
        }

    }
}

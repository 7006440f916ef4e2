/*
 * Saves a form's window bounds and maximized or minimized state through the inherited settings
 * store, and later applies them back to a form. Save always stores the normal-window rectangle: it
 * reads RestoreBounds when the form is maximized or minimized. Restore places the form manually
 * and applies size and state only to resizable forms. If the rectangle touches no screen's working
 * area, Restore falls back to Windows default placement. Both methods swallow every exception, so
 * a failure just skips the step without throwing.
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
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();
                // A stored value equal to the empty settings means nothing was saved, so the form
                // keeps its default placement.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                    // A fixed dialog still gets its location but keeps its designed size and
                    // state.
                    if (form.MaximizeBox || form.MinimizeBox
                        || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        form.Size = new Size(settings.Position.Width, settings.Position.Height);
                        if (settings.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }
                        // Minimized is checked after Maximized, so if both flags were set,
                        // Minimized wins.
                        if (settings.Position.Minimized)
                        {
                            form.WindowState = FormWindowState.Minimized;
                        }
                    }
                    // The check uses the restored location and size. For example, a form saved on
                    // a second monitor that is now unplugged intersects no working area, so
                    // placement is handed back to Windows.
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    {
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                    }
                }
            }
            catch (Exception)
            {
                // do nothing, and just skip restoring position
            }
        }

        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle screenRectangle = screen.WorkingArea;
                // Any overlap, even a single pixel, counts as visible.
                bool IsVisibleInThisScreen = screenRectangle.IntersectsWith(rect);

                if (IsVisibleInThisScreen)
                {
                    return true;
                }
            }

            return false;
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = NameAttributeValue;
                // While the form is maximized or minimized, RestoreBounds holds its normal-state
                // rectangle. Reading Location and Size here would not store the bounds the form
                // returns to.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    settings.Position.LocationX = form.RestoreBounds.Location.X;
                    settings.Position.LocationY = form.RestoreBounds.Location.Y;
                    settings.Position.Width = form.RestoreBounds.Size.Width;
                    settings.Position.Height = form.RestoreBounds.Size.Height;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Minimized = true;
                    settings.Position.Maximized = false;
                    settings.Position.LocationX = form.RestoreBounds.Location.X;
                    settings.Position.LocationY = form.RestoreBounds.Location.Y;
                    settings.Position.Width = form.RestoreBounds.Size.Width;
                    settings.Position.Height = form.RestoreBounds.Size.Height;
                }
                else
                {
                    settings.Position.Minimized = false;
                    settings.Position.Maximized = false;
                    settings.Position.LocationX = form.Location.X;
                    settings.Position.LocationY = form.Location.Y;
                    settings.Position.Width = form.Size.Width;
                    settings.Position.Height = form.Size.Height;
                }
                // This is only reached after every field is filled, so an exception above means
                // nothing is written.
                SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception)
            {
                // do nothing, and just skip saving position
            }
        }
    }
}

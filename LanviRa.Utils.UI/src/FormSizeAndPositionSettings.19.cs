/*
 * Saves a Windows Forms window's location, size and maximized or minimized state through the
 * UserSettings base class, tagged with NameAttributeValue, and puts them back later. Save reads
 * the form's current or restore bounds into a FormSettings value and passes it to SetSettings.
 * Restore fetches that value with GetSettings and applies it to the form. Both methods swallow
 * every exception, so a failed load or store never reaches the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// Restore the size and location of a form.
        /// </summary>
        /// <param name="form"></param>
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

                // A stored value equal to EmptyFormSettings means nothing usable was saved, so the
                // form keeps its designed position and size.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual is needed for Location to be honoured instead of a start position
                    // chosen by Windows Forms.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                    // Fixed-size forms without maximize or minimize boxes keep their designed
                    // size, and only their location is restored.
                    if (form.MaximizeBox || form.MinimizeBox
                        || form.FormBorderStyle == FormBorderStyle.Sizable 
                        || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        form.Size = new Size(settings.Position.Width, settings.Position.Height);

                        if (settings.Position.Maximized)
                            form.WindowState = FormWindowState.Maximized;

                        // This is checked after Maximized, so if both flags were stored as true
                        // the form ends up minimized.
                        if (settings.Position.Minimized)
                            form.WindowState = FormWindowState.Minimized;
                    }

                    // For example, a form saved at (2500, 100) on a second monitor that is now
                    // unplugged misses a single 1920x1080 screen, so Windows picks the position
                    // instead.
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Determine if the passed rectangle has any intersection with the currently available 
        /// screen working areas
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            // Any overlap with a working area, even one pixel, counts as visible; an empty screen
            // list returns false.
            for (int x = 0; x < screens.Length; x++)
                if (screens[x].WorkingArea.IntersectsWith(rect))
                    return true;

            return false;
        }

        /// <summary>
        /// Store the size and location of a form.
        /// </summary>
        /// <param name="form"></param>
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = default(Settings.FormSettings);

                // Save the name that identifies this form

                settings.Name = NameAttributeValue;

                // Save the forms location and size
                if (form.WindowState == FormWindowState.Maximized)
                {
                    // RestoreBounds holds the normal-window bounds, so the stored size is the one
                    // the form returns to, not the full-screen size.
                    settings.Position.Maximized = true;
                    settings.Position.LocationX = form.RestoreBounds.Location.X;
                    settings.Position.LocationY = form.RestoreBounds.Location.Y;
                    settings.Position.Width = form.RestoreBounds.Size.Width;
                    settings.Position.Height = form.RestoreBounds.Size.Height;
                    settings.Position.Minimized = false;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.LocationX = form.RestoreBounds.Location.X;
                    settings.Position.LocationY = form.RestoreBounds.Location.Y;
                    settings.Position.Width = form.RestoreBounds.Size.Width;
                    settings.Position.Height = form.RestoreBounds.Size.Height;
                    settings.Position.Minimized = true;
                }
                else
                {
                    // In the normal state the current Location and Size are the bounds to keep.
                    settings.Position.Maximized = false;
                    settings.Position.LocationX = form.Location.X;
                    settings.Position.LocationY = form.Location.Y;
                    settings.Position.Width = form.Size.Width;
                    settings.Position.Height = form.Size.Height;
                    settings.Position.Minimized = false;
                }

                SetSettings(settings);
            }
            catch (Exception)
            {
                // ignored
            }
        }

    }
}

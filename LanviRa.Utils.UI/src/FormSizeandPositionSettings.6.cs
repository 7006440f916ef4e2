/*
 * Saves a form's window bounds and state through the inherited SetSettings, and reapplies them
 * from GetSettings so the window reopens where it was left. Save records the normal bounds even
 * when the form is maximized or minimized, along with flags for those states. Restore applies the
 * position, then the size (only for resizable forms), then the window state. When the resulting
 * rectangle overlaps no screen's working area, Restore switches to the system default start
 * position. Both methods swallow every exception, so a failure leaves the form with its own
 * defaults.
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
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                switch (formSettings)
                {
                    // When the stored settings equal EmptyFormSettings, the form keeps its
                    // designed start position and size.
                    case var _ when formSettings.Equals(Settings.EmptyFormSettings):
                        return;

                    default:
                        // Manual is required, otherwise the form's own start position would
                        // override the Location set next.
                        form.StartPosition = FormStartPosition.Manual;

                        form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                        // Size is applied only when the user could have changed it (a maximize or
                        // minimize box, or a sizable border), so fixed dialogs keep their designed
                        // size.
                        if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                        {
                            form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
                        }

                        if (formSettings.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }

                        // Checked after Maximized, so if both flags are set the window opens
                        // minimized.
                        if (formSettings.Position.Minimized)
                        {
                            form.WindowState = FormWindowState.Minimized;
                        }

                        // Uses the form's current size, which is the stored one only if it was
                        // applied above. Example: an 800x600 window at (-2000, 0), with one screen
                        // whose working area starts at (0, 0), overlaps nothing, so the default
                        // location is used.
                        if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                        {
                            form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any overlap with a working area counts, so a window that is mostly off-screen but still
        /// touches a monitor stays where it is.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;

            for (int i = 0; i < screens.Length; i++)
            {
                Rectangle workingArea = screens[i].WorkingArea;

                if (workingArea.IntersectsWith(rect))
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
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                Point location;
                Size size;
                Rectangle restoreBounds;
                switch (form.WindowState)
                {
                    case FormWindowState.Maximized:

                        // RestoreBounds holds the normal-state bounds, so a later Restore sizes
                        // the window to what it returns to, not to the full screen.
                        restoreBounds = form.RestoreBounds;
                        formSettings.Position.Minimized = false;
                        formSettings.Position.Maximized = true;
                        size = restoreBounds.Size;
                        location = restoreBounds.Location;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                        formSettings.Position.LocationX = location.X;
                        break;

                    case FormWindowState.Minimized:

                        // A minimized window likewise stores its restore bounds, not its minimized
                        // size.
                        restoreBounds = form.RestoreBounds;
                        formSettings.Position.Maximized = false;
                        formSettings.Position.Minimized = true;
                        size = restoreBounds.Size;
                        location = restoreBounds.Location;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                        formSettings.Position.LocationX = location.X;
                        break;

                    case FormWindowState.Normal:
                    default:
                        formSettings.Position.Minimized = false;
                        formSettings.Position.Maximized = false;
                        size = form.Size;
                        location = form.Location;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                        formSettings.Position.LocationX = location.X;
                        break;
                }
                // Set once after the switch, since every branch assigns location.
                formSettings.Position.LocationY = location.Y;

                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}

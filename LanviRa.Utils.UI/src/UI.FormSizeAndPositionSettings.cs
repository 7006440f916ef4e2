using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// Restore the form location, size and window state from the settings
        /// </summary>
        public void Restore(Form form)
        {
            // Any failure while reading or applying the settings leaves the form with whatever has
            // been set so far, and no error is raised.
            try
            {
                // Read the saved settings
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // If the settings are "empty" - then don't mess with the form defaults
                // (This might happen in the first ever run, or if the settings were deleted)
                if (formSettings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Start in "manual" mode so the saved location is used
                form.StartPosition = FormStartPosition.Manual;
                // Location and Size are set before WindowState so they become the normal bounds
                // the window returns to when restored.
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
                if (formSettings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                // Minimized is checked after Maximized, so if both flags were saved as true the
                // form opens minimized.
                if (formSettings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save the form location, size and window state to the settings
        /// </summary>
        public void Save(Form form)
        {
            Point location;
            Size size;
            // Failures are swallowed, so a failed save keeps the previously stored settings.
            try
            {
                // Define the new settings
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds while maximized; saving Location
                    // and Size here would store the full-screen rectangle, and restoring it would
                    // leave an oversized window once it is un-maximized.
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Minimized = true;
                    formSettings.Position.Maximized = false;
                    // A minimized form's Location is off-screen, so RestoreBounds is used to keep
                    // a usable position.
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }
                formSettings.Position.LocationX = location.X;
                formSettings.Position.LocationY = location.Y;
                formSettings.Position.Width = size.Width;
                formSettings.Position.Height = size.Height;

                // Save the form's settings
                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}

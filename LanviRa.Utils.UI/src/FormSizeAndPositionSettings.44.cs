/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state as a
 * Settings.FormSettings record, written with SetSettings and read back with GetSettings from the
 * UserSettings base. Save is meant to run before the form closes and Restore before it is shown.
 * Both methods catch and ignore every exception.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            // Any exception from reading or applying the settings is swallowed, so Restore never
            // throws.
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // A record equal to Settings.EmptyFormSettings means nothing was saved, so the
                // form keeps its own start position.
                if (!formSettings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position is required, or Windows Forms would override the
                    // Location assigned next.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                    // Normal bounds are set before WindowState so that they apply when the user
                    // restores the window; Minimized is checked last and wins if both flags are
                    // set.
                    if (formSettings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;

                    if (formSettings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings
                {
                    Name = this.NameAttributeValue
                };

                Point location;
                Size size;

                // When maximized or minimized, Location and Size describe that state, so
                // RestoreBounds supplies the normal-window rectangle instead.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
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
                formSettings.Position.Height = size.Height;
                formSettings.Position.Width = size.Width;

                SetSettings<Settings.FormSettings>(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}

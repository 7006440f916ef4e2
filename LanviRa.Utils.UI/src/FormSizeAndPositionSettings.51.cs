/*
 * Saves a WinForms window's bounds and maximized or minimized state through the inherited
 * UserSettings storage, and applies them back to a form later. Save records the normal-state
 * bounds even when the window is maximized or minimized, so Restore can set a usable size and then
 * reapply the window state. Both methods swallow every exception, so a failure leaves the form or
 * the stored settings unchanged.
 */
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            try
            {
                var positionSettings = GetSettings<Settings.FormSettings>();
                // A value equal to Settings.EmptyFormSettings leaves the form's own start position
                // and size untouched.
                if (!positionSettings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual placement makes the form use the assigned Location instead of its
                    // default start position.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new System.Drawing.Point(positionSettings.Position.LocationX, positionSettings.Position.LocationY);
                    // Bounds are set before the window state, so un-maximizing or restoring the
                    // window returns it to the saved size.
                    form.Size = new System.Drawing.Size(positionSettings.Position.Width, positionSettings.Position.Height);
                    if (positionSettings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // If both flags were stored as true, minimized wins because it is applied
                    // last.
                    if (positionSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        
        public void Save(Form form)
        {
            try
            {
                // Each save builds a new record under NameAttributeValue rather than changing a
                // previous one.
                var allSettings = new Settings.FormSettings
                {
                    Name = NameAttributeValue
                };

                if (form.WindowState == FormWindowState.Maximized)
                {
                    allSettings.Position.Maximized = true;
                    allSettings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds, so a maximized window does not
                    // store its screen-filling size.
                    var restore = form.RestoreBounds;
                    allSettings.Position.LocationX = restore.Location.X;
                    allSettings.Position.LocationY = restore.Location.Y;
                    allSettings.Position.Height = restore.Size.Height;
                    allSettings.Position.Width = restore.Size.Width;
                }
                else
                {
                    allSettings.Position.Maximized = false;
                    if (form.WindowState == FormWindowState.Minimized)
                    {
                        allSettings.Position.Minimized = true;
                        var restore = form.RestoreBounds;

                        var location = restore.Location;
                        var size = restore.Size;
                        allSettings.Position.LocationX = location.X;
                        allSettings.Position.LocationY = location.Y;

                        allSettings.Position.Height = size.Height;
                        allSettings.Position.Width = size.Width;
                    }
                    else
                    {
                        allSettings.Position.Minimized = false;

                        // In the normal state, the form's current Location and Size are its
                        // restore bounds.
                        var location = form.Location;
                        var size = form.Size;
                        allSettings.Position.LocationX = location.X;
                        allSettings.Position.LocationY = location.Y;

                        allSettings.Position.Height = size.Height;
                        allSettings.Position.Width = size.Width;
                    }
                }
                SetSettings(allSettings);
            }
            catch (Exception)
            {
                //ignored
            }
        }
    }
}

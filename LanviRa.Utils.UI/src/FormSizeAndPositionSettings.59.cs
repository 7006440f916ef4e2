/*
 * Saves a Windows Forms window's location, size and maximized or minimized state as user settings
 * and reapplies them later, through the GetSettings and SetSettings methods inherited from
 * UserSettings. Save records the normal-state bounds and the two state flags under the
 * NameAttributeValue name. Restore reads them back and skips forms with no stored entry, which it
 * detects by equality with Settings.EmptyFormSettings. Both methods catch every exception and
 * return without rethrowing.
 */
using System;
using System.Runtime.CompilerServices;
using LanviRa.Utils.SettingsUtils;
using LanviRa.Utils.UI;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// Restore and save form settings methods for windows forms
    /// </summary>
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// Restore the last user size and position
        /// </summary>
        /// <param name="form"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(System.Windows.Forms.Form form)
        {
            try
            {
                var userSetting = GetSettings<Settings.FormSettings>();

                // A result equal to Settings.EmptyFormSettings counts as nothing saved, so the
                // form keeps its own start position and size.
                if (userSetting.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // A manual start position is needed so that the Location set below is used instead
                // of the form's default placement when it is shown.
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.Location = new System.Drawing.Point(userSetting.Position.LocationX, userSetting.Position.LocationY);
                form.Size = new System.Drawing.Size(userSetting.Position.Width, userSetting.Position.Height);
                if (userSetting.Position.Maximized == true)
                {
                    form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                }

                // This is checked after Maximized, so if both flags are true the form ends up
                // minimized.
                if (userSetting.Position.Minimized == true)
                {
                    form.WindowState = System.Windows.Forms.FormWindowState.Minimized;
                }
            }
            catch (Exception )
            {

            }
        }


        /// <summary>
        /// Save the last user size and position
        /// </summary>
        /// <param name="form"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(System.Windows.Forms.Form form)
        {
            System.Drawing.Point position;
            System.Drawing.Size size;
            System.Drawing.Rectangle bounds;

            try
            {
                Settings.FormSettings newSettings = new Settings.FormSettings();
                newSettings.Name = NameAttributeValue;
                // For maximized or minimized windows, RestoreBounds gives the normal-state bounds,
                // so a later Restore gets a usable size rather than the full-screen or minimized
                // one.
                if (form.WindowState == System.Windows.Forms.FormWindowState.Maximized)
                {
                    newSettings.Position.Maximized = true;
                    newSettings.Position.Minimized = false;
                    bounds = form.RestoreBounds;
                    position = bounds.Location;
                    size = bounds.Size;
                }
                else if (form.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                {
                    newSettings.Position.Maximized = false;
                    newSettings.Position.Minimized = true;
                    bounds = form.RestoreBounds;
                    position = bounds.Location;
                    size = bounds.Size;
                }
                else
                {
                    newSettings.Position.Maximized = false;
                    newSettings.Position.Minimized = false;
                    position = form.Location;
                    size = form.Size;
                }

                newSettings.Position.LocationX = position.X;
                newSettings.Position.LocationY = position.Y;
                newSettings.Position.Height = size.Height;
                newSettings.Position.Width = size.Width;
                // Any exception thrown while building or storing the settings is caught below, and
                // nothing is stored.
                base.SetSettings(newSettings);
            }
            catch (Exception )
            {

            }
        }
    }
}

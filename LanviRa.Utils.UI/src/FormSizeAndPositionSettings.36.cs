/*
 * Saves and restores a Windows Forms form's location, size and maximized or minimized state
 * through the GetSettings and SetSettings calls inherited from UserSettings. Restore applies
 * stored values only when they differ from Settings.EmptyFormSettings. Save builds a fresh
 * FormSettings from the form's current state and hands it to SetSettings. Both methods discard any
 * exception.
 */
using LanviRa.UI;
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using System.Drawing;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            // Any exception is discarded, so the form keeps whatever properties were already
            // assigned before the failure.
            try
            {
                var formSettings = GetSettings<Settings.FormSettings>();
                if (!formSettings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position makes Windows Forms keep the assigned Location instead
                    // of applying its default placement when the form is shown.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                    // Bounds are applied before the window state so that leaving the maximized or
                    // minimized state returns to the stored size. If both flags were true,
                    // minimized wins because it is assigned last.
                    if (formSettings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    if (formSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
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
                var formSettings = new Settings.FormSettings();

                formSettings.Name = NameAttributeValue;

                // While maximized or minimized, the form's normal bounds come from RestoreBounds
                // rather than Location and Size. Storing those bounds lets Restore rebuild the
                // normal-state window underneath the saved state.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    var position = form.RestoreBounds;
                    formSettings.Position.LocationX = position.Location.X;
                    formSettings.Position.LocationY = position.Location.Y;
                    formSettings.Position.Width = position.Size.Width;
                    formSettings.Position.Height = position.Size.Height;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    var position = form.RestoreBounds;
                    formSettings.Position.LocationX = position.Location.X;
                    formSettings.Position.LocationY = position.Location.Y;
                    formSettings.Position.Width = position.Size.Width;
                    formSettings.Position.Height = position.Size.Height;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;
                    var location = form.Location;
                    var size = form.Size;
                    formSettings.Position.LocationX = location.X;
                    formSettings.Position.LocationY = location.Y;
                    formSettings.Position.Width = size.Width;
                    formSettings.Position.Height = size.Height;
                }

                // Exceptions from building or handing over the settings are discarded, so a failed
                // save raises nothing to the caller.
                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Persists and restores a Windows Forms window's location, size and maximized or minimized state
 * through the UserSettings base class. Restore reads a stored FormSettings via GetSettings and
 * applies it only when it differs from Settings.EmptyFormSettings. Save builds a new FormSettings
 * from the form and hands it to SetSettings. Both methods swallow every exception, so neither call
 * ever fails visibly.
 */
namespace LanviRa.Utils.UI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(System.Windows.Forms.Form form)
        {
            // Any exception is swallowed, so a failure partway leaves whatever properties were
            // already applied and the form otherwise opens with its defaults.
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();
                // Stored settings equal to the empty value are treated as nothing saved, so the
                // form keeps its designer position.
                if (!formSettings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position is required, otherwise the form's start position
                    // setting would override the Location assigned next when the form is shown.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new System.Drawing.Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                    form.Size = new System.Drawing.Size(formSettings.Position.Width, formSettings.Position.Height);
                    if (formSettings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // This is checked after Maximized, so if both flags were stored true the form
                    // ends up minimized.
                    if (formSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }
            }
            catch (Exception) { }
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings();
                {
                    formSettings.Name = NameAttributeValue;
                    if (form.WindowState == FormWindowState.Maximized)
                    {
                        formSettings.Position.Maximized = true;
                        formSettings.Position.Minimized = false;
                        // RestoreBounds holds the normal-state bounds, so Restore later sets the
                        // un-maximized size and position before maximizing on top of them.
                        System.Drawing.Point location = form.RestoreBounds.Location;
                        formSettings.Position.LocationX = location.X;
                        formSettings.Position.LocationY = location.Y;
                        System.Drawing.Size size = form.RestoreBounds.Size;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                    }
                    else if (form.WindowState == FormWindowState.Minimized)
                    {
                        formSettings.Position.Maximized = false;
                        formSettings.Position.Minimized = true;
                        System.Drawing.Point location = form.RestoreBounds.Location;
                        formSettings.Position.LocationX = location.X;
                        formSettings.Position.LocationY = location.Y;
                        System.Drawing.Size size = form.RestoreBounds.Size;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                    }
                    else
                    {
                        formSettings.Position.Maximized = false;
                        formSettings.Position.Minimized = false;
                        // In the normal state the live Location and Size are the bounds to keep.
                        System.Drawing.Point location = form.Location;
                        formSettings.Position.LocationX = location.X;
                        formSettings.Position.LocationY = location.Y;
                        System.Drawing.Size size = form.Size;
                        formSettings.Position.Width = size.Width;
                        formSettings.Position.Height = size.Height;
                    }
                    SetSettings(formSettings);
                }
            }
            catch (Exception) { }
        }
     }
}

/*
 * Writes a form's normal-state bounds and its maximized or minimized flag into a
 * Settings.FormSettings record through the inherited SetSettings, and reads such a record back
 * through GetSettings to place and size a form. Restore changes nothing while the stored record
 * equals Settings.EmptyFormSettings. Both methods catch every exception and return silently.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings: UserSettings
    {
        public void Restore(Form form)
        {
            try
            {

                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // A record equal to Settings.EmptyFormSettings is treated as nothing saved, so the
                // form keeps its own start position and size.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                {
                    //nothing to do
                }
                else
                {
                    // Without Manual, the form's StartPosition setting would override the Location
                    // assigned next when the form is shown.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
                    
                    // Bounds are set before WindowState, so they become the normal-state bounds
                    // behind a maximized or minimized window. If both flags are set, the Minimized
                    // check runs last and wins.
                    if (formSettings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;


                    if (formSettings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception) { }
        }

        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                Point location;
                Size size;
                Rectangle r;
                // When the form is maximized or minimized, RestoreBounds gives its normal-state
                // bounds, which are what Restore sets before applying the state flag.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    r = form.RestoreBounds;
                    location = r.Location; size = r.Size; ;

                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    r = form.RestoreBounds;
                    location = r.Location;
                    formSettings.Position.Minimized = true;
                    size = r.Size;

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

                SetSettings<Settings.FormSettings>(formSettings);
            }
            catch (Exception) { }
        }
    }
}

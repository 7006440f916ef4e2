/*
 * Keeps a Windows Forms window's location, size and maximized or minimized state across sessions
 * through the settings read and written by the inherited GetSettings and SetSettings. Save records
 * the normal bounds and the state flags, and Restore puts them back on a form. Both methods
 * swallow every exception, so a failure simply leaves the form as it was or only partly restored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {   
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();
                // When the stored value equals the empty settings, the form keeps its designer
                // placement.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                {   
                    return;
                }

                // Manual start position stops Windows Forms from overriding the restored Location
                // when the form is shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
                // Bounds go on before the window state, so leaving maximized later returns to
                // these saved normal bounds.
                form.Size = new System.Drawing.Size(formSettings.Position.Width, formSettings.Position.Height);
                if (formSettings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                // Checked after Maximized, so Minimized wins if both flags are set; Save never
                // sets both.
                if (formSettings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (System.Exception)
            {
                //ignore
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                Rectangle bounds;
                Point location;
                Size size;

                // In a maximized or minimized form, Location and Size describe that state, so
                // RestoreBounds supplies the normal bounds instead: maximized on a full screen but
                // normally 800x600 at (100,100) stores 800x600 at (100,100).
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    size = bounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    bounds = form.RestoreBounds;
                    location = bounds.Location;
                    size = bounds.Size;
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

                // Stored only after every field is filled, so an exception earlier stores nothing.
                SetSettings(formSettings);
            }
            catch (System.Exception)
            {
                //ignore
            }
        }        
    }
}

/*
 * Saves a form's normal-state bounds and its maximized or minimized flag through the inherited
 * settings store, and applies them to the form later. Save builds a FormSettings record named by
 * NameAttributeValue and passes it to SetSettings. Restore reads the record back with GetSettings.
 * Both methods discard any exception.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings: UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

                // A record equal to EmptyFormSettings leaves the form's own placement untouched.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position lets Windows Forms keep the assigned Location instead
                    // of choosing its own when the form is shown.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY); ;
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);
                    // Bounds are set before the window state, so they become the size the form
                    // returns to. If both flags were set, minimized wins because it is applied
                    // last.
                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Rectangle recBounds;
                Settings.FormSettings settings = new Settings.FormSettings()
                {
                    Name = NameAttributeValue,
                };

                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // While maximized or minimized, RestoreBounds gives the normal-state
                    // rectangle, so that size is saved rather than the screen-filling or iconic
                    // bounds.
                    recBounds = form.RestoreBounds;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    recBounds = form.RestoreBounds;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    recBounds = new Rectangle(form.Location, form.Size);
                }

                settings.Position.LocationX = recBounds.Location.X;
                settings.Position.LocationY = recBounds.Location.Y;
                settings.Position.Width = recBounds.Size.Width;
                settings.Position.Height = recBounds.Size.Height;

                SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}

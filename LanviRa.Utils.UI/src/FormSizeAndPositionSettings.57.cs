/*
 * Saves a window's position, size and maximized or minimized state through the inherited
 * user-settings store and applies them again later. Save builds a FormSettings value from the form
 * and passes it to SetSettings. Restore reads it back with GetSettings and applies it, doing
 * nothing when the stored value equals EmptyFormSettings. Both methods swallow any exception, so a
 * failure partway through stops the remaining steps without any error being reported.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<Settings.FormSettings>();

                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Manual start position makes Windows Forms use the Location assigned next rather
                // than its own placement.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                var size = new Size(settings.Position.Width, settings.Position.Height);
                // Size is set while the form is still in normal state, so these bounds are what
                // the window returns to after leaving maximized or minimized state.
                form.Size = size;

                if (settings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }

                // This check runs after the maximized one, so if both flags were stored, minimized
                // wins; Save never writes both as true.
                if (settings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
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
                // Every Position field is filled in below, so none keeps the struct's default
                // value.
                Settings.FormSettings settings = default(Settings.FormSettings);
                settings.Name = NameAttributeValue;
                Rectangle formBounds;
                Point location;
                Size size;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds, so the saved size is what the
                    // window returns to, not the maximized or minimized bounds.
                    formBounds = form.RestoreBounds;
                    location = formBounds.Location;
                    formBounds = form.RestoreBounds;
                    size = formBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    formBounds = form.RestoreBounds;
                    location = formBounds.Location;
                    formBounds = form.RestoreBounds;
                    size = formBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Height = size.Height;
                settings.Position.Width = size.Width;

                SetSettings(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}

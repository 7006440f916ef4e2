/*
 * Saves a Windows Forms window's location, size and maximized or minimized state through the
 * inherited settings store, and later applies them back to a form. Save records the normal-state
 * bounds even when the window is maximized or minimized, so Restore can place the normal-size
 * window first and then reapply the state. Both methods catch every exception, so a failure ends
 * the operation silently without reaching the caller.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {

            try
            {
                var formSettings = GetSettings<Settings.FormSettings>();

                // When the stored settings equal the empty settings value, the method returns
                // before touching the form, which keeps its own start position and bounds.
                if (Equals(formSettings, Settings.EmptyFormSettings)) return;

                // A manual start position makes the form use the assigned Location when shown,
                // instead of a system-chosen placement.
                form.StartPosition = FormStartPosition.Manual;

                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                // Bounds are set before the window state, so un-maximizing later returns to the
                // saved normal size.
                if (formSettings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }

                // Checked after Maximized, so if both flags were stored the window ends minimized.
                if (formSettings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (System.Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                var formSettings = new Settings.FormSettings {Name = NameAttributeValue};

                Point position;
                Size size;
                Rectangle restoreBounds;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;

                    // RestoreBounds gives the normal-state bounds; Location and Size would report
                    // the maximized or minimized geometry instead.
                    restoreBounds = form.RestoreBounds;
                    position = restoreBounds.Location;
                    size = restoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;

                    restoreBounds = form.RestoreBounds;
                    position = restoreBounds.Location;
                    size = restoreBounds.Size;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;

                    position = form.Location;
                    size = form.Size;
                }

                formSettings.Position.LocationX = position.X;
                formSettings.Position.LocationY = position.Y;
                formSettings.Position.Height = size.Height;
                formSettings.Position.Width = size.Width;

                // Reached only when every value was captured without an exception.
                SetSettings(formSettings);
            }
            catch (System.Exception)
            {
            }
        }
    }
}

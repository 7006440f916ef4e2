/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the base class's GetSettings and SetSettings. Save records the window's normal bounds
 * together with its state flags, and Restore applies them back to the form. If the restored
 * rectangle would fall outside every screen's working area, Restore hands placement back to
 * Windows. Both methods swallow any exception, so a settings failure leaves the form as it was.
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
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // A stored value equal to EmptyFormSettings means nothing has been saved yet, so
                // the form keeps its designed placement.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                    return;

                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                // Size and window state are applied only to forms that can be resized, maximized
                // or minimized, so fixed dialogs keep their designed size.
                if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                    if (formSettings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;
                    // This check runs after the maximized check, so if both flags were set, the
                    // form ends up minimized.
                    if (formSettings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }

                // A window saved on a monitor that is no longer attached overlaps no working area,
                // so it falls back to the default location.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                // Any overlap with a working area, even one pixel, counts as visible.
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings()
                {
                    Name = NameAttributeValue
                };

                //Workaround for restore bounds
                Rectangle rect;
                Point location;
                Size size;
                // In the normal state, Size and Location already are the bounds to restore.
                if (form.WindowState == FormWindowState.Normal)
                {
                    size = form.Size;
                    location = form.Location;
                    formSettings.Position.Minimized = false;
                    formSettings.Position.Maximized = false;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    // While minimized or maximized, Size and Location describe that state, so
                    // RestoreBounds supplies the normal bounds instead.
                    rect = form.RestoreBounds;
                    location = rect.Location;
                    rect = form.RestoreBounds;
                    size = rect.Size;
                }
                else
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    rect = form.RestoreBounds;
                    location = rect.Location;
                    rect = form.RestoreBounds;
                    size = rect.Size;
                }
                formSettings.Position.LocationX = location.X;
                formSettings.Position.LocationY = location.Y;
                formSettings.Position.Width = size.Width;
                formSettings.Position.Height = size.Height;

                SetSettings<Settings.FormSettings>(formSettings);
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}

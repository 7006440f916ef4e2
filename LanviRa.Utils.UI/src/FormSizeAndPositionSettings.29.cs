/*
 * Saves a window's position, size and maximized or minimized state into a Settings.FormSettings
 * record, and later applies that record to a form. Save takes normal-state bounds from
 * RestoreBounds when the window is maximized or minimized, otherwise its current Location and
 * Size, and passes the record to SetSettings. Restore reads the record back through GetSettings.
 * Restore sets StartPosition, which WinForms applies only when a form is first shown. Both methods
 * swallow every exception, so a failure never reaches the caller.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanviRa.Utils;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings      
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var formSettings = GetSettings<Settings.FormSettings>();
                // A stored record equal to Settings.EmptyFormSettings means there is nothing to
                // restore, so the form keeps its designed start position.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Without Manual, WinForms ignores the assigned Location when the form is first
                // shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                // Size and window state are applied only to forms the user could resize, minimize
                // or maximize; a fixed dialog keeps its designed size.
                if (form.MaximizeBox
                    || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
                    if (formSettings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // Checked after Maximized, so a record with both flags set ends up minimized.
                    if (formSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // For example, a form saved at X=2500 with width 800 spans 2500 to 3300; on a
                // single 1920-wide screen it meets no working area, so Windows picks a default
                // location instead.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            for (int index = 0; index < screens.Length; index++)
            {
                // Any overlap with a screen's working area, even one pixel, counts as visible.
                Rectangle r = screens[index].WorkingArea;
                if (r.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point location;
            Size size;
            Rectangle rectangle;
            try
            {
                var formSettings = new Settings.FormSettings();

                formSettings.Name = NameAttributeValue;

                // While maximized or minimized, Location and Size describe that state, so
                // RestoreBounds supplies the normal bounds that Restore reapplies before setting
                // WindowState.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    rectangle = form.RestoreBounds;
                    location = rectangle.Location;
                    rectangle = form.RestoreBounds;
                    size = rectangle.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    rectangle = form.RestoreBounds;
                    location = rectangle.Location;
                    rectangle = form.RestoreBounds;
                    size = rectangle.Size;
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

                SetSettings<Settings.FormSettings>(formSettings);
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the inherited settings storage. Save records the normal-state bounds even when the
 * window is maximized or minimized, so Restore can reapply them first and then set the window
 * state. Restore sets StartPosition, which only takes effect if it runs before the form is first
 * shown.
 */
using Artech.Architecture.UI.Framework.Services;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            // Any exception is swallowed, so the form keeps whatever properties were set before
            // the failure.
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // Nothing has been saved yet, so the designer placement stays as it is.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                    return;

                // Recuperar la posición del formulario                 
                form.StartPosition = FormStartPosition.Manual;
                // StartPosition was set to Manual just above so that WinForms uses this Location
                // instead of computing one.
                form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                // Size and window state are restored only for forms the user could resize,
                // maximize or minimize. If both saved flags were true, Minimized would win because
                // it is assigned last.
                if (form.MaximizeBox || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    // Recuperar el Size del formulario
                    form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);

                    //Si el formulario originalmente estaba maximizado
                    if (formSettings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;
                    //Si el formulario originalmente estaba minimizado
                    if (formSettings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }

                // If the saved bounds overlap no screen, for example because the monitor they were
                // on is gone, Windows chooses a default location instead.
                if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                {
                    form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses each screen's working area, which excludes the taskbar, and returns on the first
        /// overlap. With no screens it returns false.
        /// </summary>
        bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;

            int i = 0;
            while (i < screens.Length)
            {
                Rectangle screen = screens[i].WorkingArea;

                if (screen.IntersectsWith(rect))
                    return true;

                i++;
            }

            return false;
        }

        public void Save(Form form)
        {
            Rectangle bounds;
            Point location;
            Size size;
            try
            {
                // A fresh object is built on every save, so earlier values are replaced rather
                // than merged.
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                //Si el formulario se ha maximizado o minimizado, la posición y el tamaño del formulario 
                //deben ser los correspondientes al tamaño y posición del formulario antes
                //de ser maximizado o minimizado
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds. A window at (100,50) sized
                    // 800x600 that is later maximized still saves 100, 50, 800 and 600.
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
                    // In the normal state the current Location and Size are already the normal
                    // bounds.
                    location = form.Location;
                    size = form.Size;
                }

                formSettings.Position.LocationX = location.X;
                formSettings.Position.LocationY = location.Y;

                formSettings.Position.Width = size.Width;
                formSettings.Position.Height = size.Height;

                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }        
    }    
}

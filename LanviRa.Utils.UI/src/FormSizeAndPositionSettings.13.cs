/*
 * Saves and restores a Windows Forms window's bounds and window state through the UserSettings
 * base class. Save copies the form's location and size into a FormSettings record and stores it
 * with SetSettings. When the form is minimized or maximized, Save stores the restore bounds
 * instead. Restore reads the record with GetSettings, places the form manually, and applies size
 * and state only to forms that can be resized, minimized or maximized. If the result touches no
 * screen, Restore falls back to the Windows default location. Both methods swallow every
 * exception, so a failure ends the call silently.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRa.Utils.UI.Settings;

namespace LanviRa.Utils.UI
{

    public class FormSizeAndPositionSettings : UserSettings
    {

        /// <summary>
        /// Restores the size and position of the given form.
        /// </summary>
        /// <param name="form">The form that should be restored.</param>
        public void Restore(Form form)
        {
            try
            {
                FormSettings settings = GetSettings<FormSettings>();

                // Settings equal to Settings.EmptyFormSettings count as nothing saved, so the form
                // keeps its designer start position.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                    // A fixed-size dialog keeps its designed size and state and only gets the
                    // saved location.
                    if (form.MaximizeBox || form.MinimizeBox
                        || form.FormBorderStyle == FormBorderStyle.Sizable
                        || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        form.Size = new Size(settings.Position.Width, settings.Position.Height);

                        if (settings.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }
                        // If both flags were stored, Minimized is assigned last and wins.
                        if (settings.Position.Minimized)
                        {
                            form.WindowState = FormWindowState.Minimized;
                        }
                    }

                    // Checked after the size is applied; e.g. a form saved at X=3000 on a monitor
                    // that is no longer attached intersects no working area and falls back to the
                    // default location.
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    {
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                    }
                }


            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Returns true if the rectangle overlaps any screen's working area, which excludes
        /// taskbars and docked toolbars.
        /// </summary>
        bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            var screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)   
            {
                Rectangle r = screens[i].WorkingArea;
                if (r.IntersectsWith(rect))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Saves the size and position of the given form.
        /// </summary>
        /// <param name="form">The form that should be saved.</param>
        public void Save(Form form)
        {
            try
            {
                Point location;
                Size boundsSize;

                FormSettings settings = new FormSettings()
                {
                    Name = NameAttributeValue
                };

                bool isMinimized = form.WindowState == FormWindowState.Minimized;
                bool isMaximized = form.WindowState == FormWindowState.Maximized;
                // RestoreBounds holds the normal-state bounds, so a restored maximized form
                // un-maximizes to its earlier size rather than full-screen dimensions.
                if (isMinimized || isMaximized) // Not in normal state, save the restore bounds
                {
                    var bounds = form.RestoreBounds;
                    location = bounds.Location;
                    boundsSize = bounds.Size;
                } else
                {
                    location = form.Location;
                    boundsSize = form.Size;
                }

                settings.Position.Width = boundsSize.Width;
                settings.Position.Height = boundsSize.Height;
                settings.Position.Maximized = isMaximized;
                settings.Position.Minimized = isMinimized;
                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;

                SetSettings(settings);
            }
            catch (Exception)
            {
                // Ignore
            }
        }
    }
}

/*
 * Saves and restores a Windows Forms window's location, size and minimized or maximized state
 * through the inherited UserSettings storage. Save copies the current bounds, or RestoreBounds
 * when minimized or maximized, into a FormSettings record and stores it with SetSettings. Restore
 * reads the record back with GetSettings and applies it to the form. Both methods catch every
 * exception, so a failure leaves the form with its default placement.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Common.Properties;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings formSettings = GetSettings<Settings.FormSettings>();

                // A record equal to EmptyFormSettings is treated as nothing stored, so the form
                // keeps its own start position and size.
                if (!formSettings.Equals(Settings.EmptyFormSettings))
                {
                    // Location only takes effect when the form is shown if StartPosition is
                    // Manual.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);

                    // Size is applied only to forms that can be resized, maximized or minimized; a
                    // fixed dialog keeps its designed size and also ignores the saved maximized
                    // flag.
                    if (form.MaximizeBox
                        || form.MinimizeBox
                        || form.FormBorderStyle == FormBorderStyle.Sizable
                        || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        form.Size = new Size(formSettings.Position.Width,formSettings.Position.Height);
                        if (formSettings.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }
                    }

                    // Minimized is applied whatever the border style, and after the maximized
                    // check, so it wins if both flags are set.
                    if (formSettings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }

                    // If the restored rectangle touches no screen's working area, for example
                    // after a monitor is removed, Windows picks the location instead.
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    { 
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                    }
                }
            }
            catch (Exception ex)
            {
                //do nothing, if no setting is found, the default size and position will be used
            }
        }

        /// <summary>
        /// Returns true at the first working area that overlaps rect, so one pixel of overlap on
        /// any screen is enough.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            var screens = Screen.AllScreens;
            for (int x = 0; x < screens.Length; x++)
            {
                Rectangle r;
                r = screens[x].WorkingArea;
                if (r.IntersectsWith(rect))
                    return true;
            }
            return false;
        }

        public void Save(Form form)
        {
            try
            {

                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                Point p;
                Size s;

                //get form size and position for when in minimized or maximized state
                if (form.WindowState == FormWindowState.Minimized)
                {
                    //when the window is minimized, save its restore bounds location and 
                    //size so it can be restored later to the right place
                    p = form.RestoreBounds.Location;
                    // RestoreBounds holds the normal-state bounds, so the window reopens at its
                    // size from before it was minimized.
                    s = form.RestoreBounds.Size;

                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                }
                else
                {
                    //normal or maximized
                    if (form.WindowState == FormWindowState.Maximized)
                    {
                        // RestoreBounds contains the pre-maximized WindowState
                        formSettings.Position.Maximized = true;
                        formSettings.Position.Minimized = false;
                        p = form.RestoreBounds.Location;
                        s = form.RestoreBounds.Size;
                    }
                    else
                    {
                        formSettings.Position.Maximized = false;
                        formSettings.Position.Minimized = false;
                        //normal
                        p = form.Location;
                        s = form.Size;
                    }
                }

                formSettings.Position.LocationX = p.X;
                formSettings.Position.LocationY = p.Y;
                formSettings.Position.Height = s.Height;
                formSettings.Position.Width = s.Width;

                SetSettings<Settings.FormSettings>(formSettings);
            }
            catch (Exception ex)
            {
            }
        }
    }
}

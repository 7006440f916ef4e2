using LanviRa.Utils.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    /// <summary>
    /// Class that saves the forms settings (position,state and size) in which the form was the las time it was used
    /// </summary>
    public class FormSizeAndPositionSettings : UserSettings
    {
        /// <summary>
        /// Restore the form size &amp; position from the saved data
        /// </summary>
        /// <param name="form"></param>
        public void Restore(Form form)
        {
            // Any failure while reading or applying settings is swallowed, leaving the form with
            // its designer defaults.
            try
            {
                Settings.FormSettings formEntry = GetSettings<Settings.FormSettings>();

                //Do not restore if saved was EmptyFormEntry, means nothing was saved yet
                if (!formEntry.Equals(Settings.EmptyFormSettings))
                {
                    //override start location when the user changed size (when resolution changes fixes bug that keep the new sum of size+position out of screen
                    form.StartPosition = FormStartPosition.Manual;

                    //first adjust the position
                    form.Location = new Point(formEntry.Position.LocationX, formEntry.Position.LocationY);

                    //then adjust the size and the window state
                    if (form.MaximizeBox || form.MinimizeBox || form.FormBorderStyle == FormBorderStyle.Sizable || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        // Size is applied only to forms the user could resize or maximize; a fixed
                        // dialog keeps its designed size and just moves.
                        form.Size = new Size(formEntry.Position.Width, formEntry.Position.Height);

                        //restore maximized state
                        if (formEntry.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }

                        //restore minimized state
                        if (formEntry.Position.Minimized)
                        {
                            // Checked after Maximized, so if both flags were somehow set,
                            // Minimized wins.
                            form.WindowState = FormWindowState.Minimized;
                        }
                    }

                    //Ensure form is visible and not off-screen, otherwise let Windows place it
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                    {
                        // StartPosition only takes effect before the form is first shown, so
                        // Restore must run before Show for this fallback to move the window;
                        // Location and Size stay as restored.
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Save the form size and position:
        /// </summary>
        /// <param name="form"></param>
        public void Save(Form form)
        {
            // Any failure here is swallowed, so closing the form never throws because settings
            // could not be written.
            try
            {
                Point location ;
                Size size;
                Rectangle BorderSize;
                
                Settings.FormSettings formEntry = new Settings.FormSettings();
                // The entry is keyed by NameAttributeValue, so forms sharing that value overwrite
                // each other's saved position.
                formEntry.Name = NameAttributeValue;

                //get current state
                if (form.WindowState == FormWindowState.Maximized)
                {
                    formEntry.Position.Maximized = true;
                    formEntry.Position.Minimized = false;

                    //get the non maximized window coordinates
                    BorderSize = form.RestoreBounds;
                    // RestoreBounds holds the normal-state bounds, so reopening un-maximizes or
                    // un-minimizes to the size the user last chose rather than the full-screen or
                    // taskbar rectangle.
                    location = BorderSize.Location;
                    BorderSize = form.RestoreBounds;
                    size = BorderSize.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    formEntry.Position.Maximized = false;
                    formEntry.Position.Minimized = true;

                    //get the non minimized window coordinates
                    BorderSize = form.RestoreBounds;
                    location = BorderSize.Location;
                    BorderSize = form.RestoreBounds;
                    size = BorderSize.Size;
                }
                else
                {
                    formEntry.Position.Maximized = false;
                    formEntry.Position.Minimized = false;

                    //get current location and size
                    location = form.Location;
                    size = form.Size;
                }

                formEntry.Position.LocationX = location.X;
                formEntry.Position.LocationY = location.Y;

                formEntry.Position.Height = size.Height;
                formEntry.Position.Width = size.Width;

                SetSettings<Settings.FormSettings>(formEntry);
            }
            catch (Exception)
            {
            }

        }

        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                // Any overlap with a working area counts, so a window with one pixel on a screen
                // is still kept where it was saved; only a window touching no screen at all is
                // handed to the system.
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

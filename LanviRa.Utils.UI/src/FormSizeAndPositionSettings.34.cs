/*
 * Saves and restores a WinForms form's window placement through the storage of the UserSettings
 * base class. Save builds a Settings.FormSettings record from the form's location, size and
 * maximized or minimized state, then hands it to SetSettings. Restore reads that record back with
 * GetSettings and applies it, so it belongs before the form is shown. Both methods catch every
 * exception and return without rethrowing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        public void Restore(Form form)
        {
            try
            {
                Settings.FormSettings settings = base.GetSettings<Settings.FormSettings>();
                // When the stored record equals the empty settings, the form keeps its own start
                // position and size.
                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual makes the form honour the Location set next. Otherwise Windows
                    // chooses where the form first appears.
                    form.StartPosition = FormStartPosition.Manual;

                    // Apply Position
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                    // Size and window state are restored only for forms that can be resized,
                    // maximized or minimized. Fixed dialogs keep their designed size. If both
                    // flags are stored, Minimized is applied last and wins.
                    if (form.MaximizeBox || form.MinimizeBox || FormBorderStyle.Sizable == form.FormBorderStyle || FormBorderStyle.SizableToolWindow == form.FormBorderStyle)
                    {
                        form.Size = new Size(settings.Position.Width, settings.Position.Height);

                        if (settings.Position.Maximized)
                        {
                            form.WindowState = FormWindowState.Maximized;
                        }
                        if (settings.Position.Minimized)
                        {
                            form.WindowState = FormWindowState.Minimized;
                        }
                    }

                    // Falls back to the Windows default location when the stored rectangle meets
                    // no screen. For example, location (3000,100) with size 800x600 on a single
                    // 1920x1080 screen spans x 3000 to 3800 and misses the screen.
                    if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation; 
                }
            }
            catch (System.Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle screenRectangle = screen.WorkingArea;
                // Any overlap with a working area counts, even a single pixel.
                if (screenRectangle.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        public void Save(Form form)
        {

            Point formWindowLocation;
            Size formSize;
            Rectangle windowBounds;
            try
            {
                Settings.FormSettings settings;
                settings = new Settings.FormSettings();
                settings.Name = NameAttributeValue;

                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state bounds. This stores the size the window
                    // returns to, not the screen-filling maximized bounds.
                    windowBounds = form.RestoreBounds;
                    formWindowLocation = windowBounds.Location;
                    formSize = form.RestoreBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;

                    if (form.WindowState == FormWindowState.Minimized)
                    {
                        settings.Position.Minimized = true;
                        // For a minimized form, RestoreBounds again supplies the normal-state
                        // placement rather than the minimized one.
                        windowBounds = form.RestoreBounds;
                        formWindowLocation = windowBounds.Location;
                        formSize = form.RestoreBounds.Size;
                    }
                    else
                    {
                        settings.Position.Minimized = false;
                        formWindowLocation = form.Location;
                        formSize = form.Size;
                    }
                }

                settings.Position.LocationX = formWindowLocation.X;
                settings.Position.LocationY = formWindowLocation.Y;
                settings.Position.Width = formSize.Width;
                settings.Position.Height = formSize.Height;

                base.SetSettings<Settings.FormSettings>(settings);

            }
            catch(System.Exception)
            {
            }
        }
    }
}

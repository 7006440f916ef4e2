/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the settings storage inherited from UserSettings. Save turns the current window into a
 * Settings.FormSettings record and passes it to SetSettings. Restore reads the record back with
 * GetSettings and applies it to a form, which only fully works before the form is first shown,
 * because StartPosition is only honoured then. The small static helpers each cast an object
 * argument to Form or Screen and read or set one property.
 */
using LanviRa.Resources;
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
                // A stored record equal to Settings.EmptyFormSettings means there is nothing to
                // apply, so the form keeps its designed start position.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                    return;

                // Manual start position makes the form use the Location set next instead of a
                // system-chosen one.
                SetFormStartPosition(form, FormStartPosition.Manual);
                SetLocation(form, new Point(formSettings.Position.LocationX, formSettings.Position.LocationY));

                FormBorderStyle borderStyle = GetBorderStyle(form);
                // Size and window state are restored only for forms the user could resize,
                // maximize or minimize; a fixed dialog gets back just its location.
                if (GetMaximizeBox(form) || GetMinimizeBox(form) ||
                    borderStyle == FormBorderStyle.Sizable || borderStyle == FormBorderStyle.SizableToolWindow)
                {
                    SetSize(form, new Size(formSettings.Position.Width, formSettings.Position.Height));

                    if (formSettings.Position.Maximized)
                    {
                        SetWindowState(form, FormWindowState.Maximized);
                    }

                    // The two flags are checked separately and Save never sets both, but a record
                    // with both set ends up minimized because that state is applied last.
                    if (formSettings.Position.Minimized)
                    {
                        SetWindowState(form, FormWindowState.Minimized);
                    }
                }

                // A window saved at X=2500 on a second monitor that is no longer attached overlaps
                // no working area, so the system default location replaces the stored one.
                if (!IsVisibleOnAnyScreen(new Rectangle(GetLocation(form), GetSize(form))))
                {
                    SetFormStartPosition(form, FormStartPosition.WindowsDefaultLocation);
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = (Screen[])GetScreens();
            foreach (Screen screen in screens)
            {
                var workingArea = GetScreenWorkingArea(screen);
                // Any overlap, even a single pixel, counts as visible.
                if (workingArea.IntersectsWith(rect))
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
                Settings.FormSettings formSettings = new Settings.FormSettings
                {
                    Name = NameAttributeValue
                };

                Point location;
                Size size;

                // RestoreBounds holds the normal-state rectangle, so a maximized or minimized
                // window stores the size and place it returns to rather than the full-screen or
                // taskbar bounds.
                if (GetWindowState(form) == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;

                    location = GetRestoreBounds(form).Location;
                    size = GetRestoreBounds(form).Size;
                }
                else if (GetWindowState(form) == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;

                    location = GetRestoreBounds(form).Location;
                    size = GetRestoreBounds(form).Size;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;

                    // In the normal state the live Location and Size already describe the window,
                    // so they are read directly.
                    location = GetLocation(form);
                    size = GetSize(form);
                }

                formSettings.Position.LocationX = location.X;
                formSettings.Position.LocationY = location.Y;
                formSettings.Position.Height = size.Height;
                formSettings.Position.Width = size.Width;

                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These helpers throw InvalidCastException if the argument is not a Form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormStartPosition(object e, FormStartPosition x)
        {
            ((Form)e).StartPosition = x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object e, Point x)
        {
            ((Form)e).Location = x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetMaximizeBox(object e)
        {
            return ((Form)e).MaximizeBox;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetMinimizeBox(object e)
        {
            return ((Form)e).MinimizeBox;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FormBorderStyle GetBorderStyle(object e)
        {
            return ((Form)e).FormBorderStyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object e, Size x)
        {
            ((Form)e).Size = x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object e, FormWindowState x)
        {
            ((Form)e).WindowState = x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetLocation(object e)
        {
            return ((Form)e).Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size GetSize(object e)
        {
            return ((Form)e).Size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetScreens()
        {
            // The Screen array is returned as object and cast back to Screen[] in
            // IsVisibleOnAnyScreen.
            return Screen.AllScreens;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetScreenWorkingArea(object e)
        {
            // WorkingArea leaves out taskbars and docked toolbars, so a window hidden entirely
            // behind the taskbar counts as off screen.
            return ((Screen)e).WorkingArea;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FormWindowState GetWindowState(object e)
        {
            return ((Form)e).WindowState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetRestoreBounds(object e)
        {
            return ((Form)e).RestoreBounds;
        }
    }
}

/*
 * Saves and reapplies a WinForms form's window bounds and state through the UserSettings base.
 * Save reads the state and bounds into a Settings.FormSettings tagged with NameAttributeValue and
 * passes it to SetSettings. Restore fetches one with GetSettings and, unless it equals
 * Settings.EmptyFormSettings, applies the location, then the size and state, then checks the
 * result against the connected screens. Every form property read or written by Save and Restore
 * goes through small static helpers that cast an object to Form. Both public methods catch and
 * discard any exception, so a failure leaves the form or the stored settings as far as they got.
 */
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
                Settings.FormSettings settings = base.GetSettings<Settings.FormSettings>();

                if (!settings.Equals(Settings.EmptyFormSettings))
                {
                    // Manual start position makes the form honor the Location set next instead of
                    // letting Windows choose a place when it is shown.
                    SetStartPosition(form, FormStartPosition.Manual);
                    SetLocation(form, new Point(settings.Position.LocationX, settings.Position.LocationY));

                    // Size and window state are only reapplied to forms that can be resized or
                    // have a maximize or minimize box; a fixed dialog keeps its designed size but
                    // still gets its saved location.
                    if (GetMaximizeBox(form) || GetMinimizeBox(form) || GetFormBorderStyle(form) == FormBorderStyle.Sizable || GetFormBorderStyle(form) == FormBorderStyle.SizableToolWindow)
                    {
                        SetSize(form, new Size(settings.Position.Width, settings.Position.Height));
                        if (settings.Position.Maximized)
                        {
                            SetWindowState(form, FormWindowState.Maximized);
                        }
                        // If both flags were stored as true, Minimized wins because it is assigned
                        // last; Save never writes both as true.
                        if (settings.Position.Minimized)
                        {
                            SetWindowState(form, FormWindowState.Minimized);
                        }
                    }
                    // The rectangle is built from the form's current values, so a fixed-size form
                    // is checked at its designed size. Example: a form saved at X=3000 on a second
                    // monitor that is now gone, with one 1920-wide screen left, overlaps no
                    // working area and falls back to the default location.
                    if (!IsVisibleOnAnyScreen(new Rectangle(GetLocation(form), GetSize(form))))
                    {
                        SetStartPosition(form, FormStartPosition.WindowsDefaultLocation);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true at the first screen whose working area (which leaves out the taskbar)
        /// overlaps the rectangle by a positive area; rectangles that only share an edge do not
        /// count. With no overlap on any screen it returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] allScreens = Screen.AllScreens;
            for (int i = 0; i < allScreens.Length; i++)
            {
                if (allScreens[i].WorkingArea.IntersectsWith(rect))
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
                Settings.FormSettings t;

                t = new Settings.FormSettings();
                t.Name = NameAttributeValue;

                // Minimized and maximized forms store RestoreBounds, the normal-state rectangle,
                // so Restore sets the normal size before applying the state. Example: a form
                // maximized on a 1920x1080 screen, whose normal bounds are 800x600 at (100,100),
                // is saved as 800x600 at (100,100) with Maximized true.
                if (GetWindowState(form) == FormWindowState.Minimized)
                {
                    t.Position.Maximized = false;
                    t.Position.Minimized = true;

                    var restoreBounds = GetRestoreBounds(form);
                    Size size = restoreBounds.Size;

                    t.Position.Width = size.Width;
                    t.Position.Height = size.Height;
                    t.Position.LocationX = restoreBounds.Location.X;
                    t.Position.LocationY = restoreBounds.Location.Y;
                }
                else if (GetWindowState(form) == FormWindowState.Maximized)
                {
                    t.Position.Maximized = true;
                    t.Position.Minimized = false;

                    var restoreSize = GetRestoreBounds(form);
                    Size size = restoreSize.Size;


                    t.Position.Width = size.Width;
                    t.Position.Height = size.Height;
                    var restoreBounds = GetRestoreBounds(form);
                    var restoreLocation = restoreBounds.Location;
                    t.Position.LocationX = restoreLocation.X;

                    t.Position.LocationY = restoreSize.Location.Y;
                }
                else
                {
                    // In the normal state the current size and location already are the bounds to
                    // restore.
                    Size size = GetSize(form);
                    t.Position.Maximized = false;
                    t.Position.Minimized = false;
                    t.Position.Width = size.Width;
                    t.Position.Height = size.Height;
                    Point locationXY = GetLocation(form);
                    t.Position.LocationX = locationXY.X;
                    t.Position.LocationY = locationXY.Y;
                }
                
                // Reached only when every read above succeeded, so a failure part way through
                // stores nothing.
                base.SetSettings<Settings.FormSettings>(t);
            }
            catch
            {
            }
        }

        #region NIO Methods 

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        #endregion

        #region NIO2 Methods 

        /// <summary>
        /// These helpers cast their argument to Form or Screen and read or write one property; a
        /// wrong type throws InvalidCastException, which Save and Restore discard.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartPosition(object e, FormStartPosition x)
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
        internal static FormBorderStyle GetFormBorderStyle(object e)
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
        internal static object GetAllScreens()
        {
            return Screen.AllScreens;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetWorkingArea(object e)
        {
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

        #endregion
    }
}

/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the settings store inherited from UserSettings. Save reads the form's state and bounds
 * into a new Settings.FormSettings and writes it with SetSettings, and Restore reads it back with
 * GetSettings and applies it to the form. Every form property access goes through small static
 * helpers that cast an object to Form. Both public methods swallow any exception, so a failed load
 * or save never reaches the caller.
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
                Settings.FormSettings settings = GetSettings<Settings.FormSettings>();
                // When the stored settings equal EmptyFormSettings the form is left untouched and
                // keeps its current start position, location and size.
                if (settings.Equals(Settings.EmptyFormSettings)) return;
                // Manual start position is set first so Windows Forms uses the assigned Location
                // when the form is shown instead of choosing its own placement.
                SetFormStartPosition(form, FormStartPosition.Manual);
                SetFormLocation(form, new Point(settings.Position.LocationX, settings.Position.LocationY));
                SetFormSize(form, new Size(settings.Position.Width, settings.Position.Height));

                // Window state is applied after location and size, so the stored bounds become the
                // normal bounds the window returns to when restored.
                if (settings.Position.Maximized)
                {
                    SetWindowState(form, FormWindowState.Maximized);
                }

                // If both flags were set, minimized would win because it is applied last, but Save
                // never stores both as true.
                if (settings.Position.Minimized)
                {
                    SetWindowState(form, FormWindowState.Minimized);
                }
            }
            catch (System.Exception) {}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = this.NameAttributeValue;
                Point windowPosition;
                Size windowSize;

                // In maximized or minimized state Location and Size describe that state, so
                // RestoreBounds supplies the normal-window bounds; a maximized window filling a
                // 1920x1080 screen is saved with its earlier 800x600 bounds.
                if (GetWindowState(form) == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    windowPosition = GetRestoreBounds(form).Location;
                    windowSize = GetRestoreBounds(form).Size;
                }
                else if (GetWindowState(form) == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    windowPosition = GetRestoreBounds(form).Location;
                    windowSize = GetRestoreBounds(form).Size;
                }
                else
                {
                    // In normal state the current location and size already are the normal bounds.
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    windowPosition = GetWindowLocation(form);
                    windowSize = GetWindowSize(form);
                }

                settings.Position.LocationX = windowPosition.X;
                settings.Position.LocationY = windowPosition.Y;
                settings.Position.Height = windowSize.Height;
                settings.Position.Width = windowSize.Width;
                SetSettings<Settings.FormSettings>(settings);
            }
            catch (System.Exception) {}
        }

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

        /// <summary>
        /// Each helper casts its argument to Form, so any other object throws InvalidCastException,
        /// which the public methods catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormStartPosition(object o, FormStartPosition v)
        {
            ((Form)o).StartPosition = v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormLocation(object o, Point v)
        {
            ((Form)o).Location = v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormSize(object o, Size v)
        {
            ((Form)o).Size = v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowState(object o, FormWindowState v)
        {
            ((Form)o).WindowState = v;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FormWindowState GetWindowState(object o)
        {
            return ((Form)o).WindowState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetRestoreBounds(object o)
        {
            return ((Form)o).RestoreBounds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetWindowLocation(object o)
        {
            return ((Form)o).Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size GetWindowSize(object o)
        {
            return ((Form)o).Size;
        }
    }
}

/*
 * Stores a form's position, size and maximized or minimized state through the inherited
 * GetSettings and SetSettings, and applies them back to a form later. Save records the
 * normal-state bounds even for a maximized or minimized window, so Restore can set them directly
 * and then reapply the state. Restore takes the size and state only for forms that can be resized,
 * maximized or minimized. If the result touches no screen, it falls back to the system's default
 * placement.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var settings = GetSettings<Settings.FormSettings>();
                // A stored value equal to Settings.EmptyFormSettings leaves the form with its own
                // start position and size.
                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // A manual start position is needed so that the location set next is used when the
                // form is shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);

                if (form.MaximizeBox || form.MinimizeBox
                    || form.FormBorderStyle == FormBorderStyle.Sizable
                    || form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                {
                    // Fixed-size forms without maximize or minimize boxes keep their own size;
                    // only their location is restored.
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);
                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // Checked after Maximized, so a record with both flags set ends up minimized;
                    // Save never writes both.
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }

                // Uses the size left by the step above; for example, a window saved at (-3000,
                // 100) with no screen at negative coordinates misses every working area and is
                // placed by the system instead.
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
        /// Returns true as soon as the rectangle overlaps any screen's working area, even by one
        /// pixel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i].WorkingArea.IntersectsWith(rect))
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
                Settings.FormSettings settings = new Settings.FormSettings();
                settings.Name = this.NameAttributeValue;

                Point location;
                Size size;
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds gives the normal-state bounds, so after Restore, un-maximizing
                    // the form returns it to its earlier window rather than a full-screen one.
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = true;
                    location = form.RestoreBounds.Location;
                    size = form.RestoreBounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    location = form.Location;
                    size = form.Size;
                }

                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Height = size.Height;
                settings.Position.Width = size.Width;

                SetSettings<Settings.FormSettings>(settings);
            }
            catch (Exception)
            {
            }
        }
    }
}

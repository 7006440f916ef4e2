/*
 * Saves a form's bounds and window state into a settings record and later applies them back to a
 * form, with both operations going through the base class's GetSettings and SetSettings calls.
 * Save records the normal bounds even when the form is maximized or minimized, together with flags
 * for that state. Restore reads the record back, applies the location and, for resizable forms,
 * the size and state. If the resulting rectangle touches no screen's working area, Restore hands
 * placement back to Windows. Both public methods swallow every exception, so a failure leaves
 * whatever properties were already set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                Jalnora.Common.Properties.Settings.FormSettings settings = base.GetSettings<Jalnora.Common.Properties.Settings.FormSettings>();
                // A record equal to EmptyFormSettings means nothing usable was stored, so the form
                // keeps its designer placement.
                if (settings.Equals(Jalnora.Common.Properties.Settings.EmptyFormSettings))
                {
                    return;
                }
                // Without Manual, WinForms would ignore the Location assigned next and choose its
                // own start position.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                // Size and window state are applied only to forms that can be resized, maximized
                // or minimized; a fixed dialog keeps its designed size and gets only the location.
                if (form.MaximizeBox || form.MinimizeBox || (form.FormBorderStyle == FormBorderStyle.Sizable) || (form.FormBorderStyle == FormBorderStyle.SizableToolWindow))
                {
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);
                    if (settings.Position.Maximized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    // This check runs after the maximized check, so if both flags were stored as
                    // true, the form opens minimized.
                    if (settings.Position.Minimized)
                    {
                        form.WindowState = FormWindowState.Minimized;
                    }
                }
                // Partial overlap counts as visible. For example, a form at X = -2000 with width
                // 800 ends at -1200, which misses a single screen spanning 0 to 1920, so the
                // default location is used instead.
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
        /// Returns true as soon as any screen's working area intersects the rectangle. It returns
        /// false when none does, including when there are no screens at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVisibleOnAnyScreen(System.Drawing.Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new record keyed by NameAttributeValue from the form's current state and stores
        /// it through SetSettings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                Jalnora.Common.Properties.Settings.FormSettings settings = new Jalnora.Common.Properties.Settings.FormSettings();
                settings.Name = this.NameAttributeValue;
                Rectangle rectangle;
                Point location;
                Size size;
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    // RestoreBounds gives the normal-state bounds, so a later un-maximize returns
                    // the window to its previous size rather than full screen.
                    rectangle = form.RestoreBounds;
                    location = rectangle.Location;
                    settings.Position.LocationX = location.X;
                    location = rectangle.Location;
                    settings.Position.LocationY = location.Y;
                    size = rectangle.Size;
                    settings.Position.Height = size.Height;
                    size = rectangle.Size;
                    settings.Position.Width = size.Width;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    rectangle = form.RestoreBounds;
                    location = rectangle.Location;
                    settings.Position.LocationX = location.X;
                    location = rectangle.Location;
                    settings.Position.LocationY = location.Y;
                    size = rectangle.Size;
                    settings.Position.Height = size.Height;
                    size = rectangle.Size;
                    settings.Position.Width = size.Width;
                    // Minimized is reset first and set true only after the bounds are copied,
                    // leaving Maximized false.
                    settings.Position.Minimized = true;
                }
                else
                {
                    settings.Position.Maximized = false;
                    settings.Position.Minimized = false;
                    // In the normal state, the live Location and Size are the bounds worth
                    // keeping.
                    location = form.Location;
                    settings.Position.LocationX = location.X;
                    location = form.Location;
                    settings.Position.LocationY = location.Y;
                    size = form.Size;
                    settings.Position.Height = size.Height;
                    size = form.Size;
                    settings.Position.Width = size.Width;
                }
                base.SetSettings<Jalnora.Common.Properties.Settings.FormSettings>(settings);
            }
            catch (Exception){}
        }

    }
}

/*
 * Saves and restores a WinForms form's normal bounds and its maximized or minimized flag, using
 * storage inherited from UserSettings. Save records the bounds under NameAttributeValue and hands
 * them to SetSettings, and Restore reads them back through GetSettings. Restore is meant to run
 * before the form is shown and Save before it closes. Both methods discard any exception, so a
 * failure in Restore can leave the earlier property assignments in place.
 */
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
                var settings = GetSettings<Settings.FormSettings>();

                // A value equal to EmptyFormSettings means nothing was stored, so the form keeps
                // its default placement.
                if (settings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // Without Manual, WinForms ignores Location when the form is first shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                // The normal bounds are applied before WindowState, so they become the size the
                // window returns to when un-maximized.
                form.Size = new Size(settings.Position.Width, settings.Position.Height);

                if (settings.Position.Maximized)
                {
                    form.WindowState = FormWindowState.Maximized;
                }

                // This check comes second, so if both flags are true the form opens minimized.
                if (settings.Position.Minimized)
                {
                    form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// There are three basic attributes in play: Maximized, Minimized and Normal. Here are the rules for setting each:
        /// Maximized: Look at WindowState property, keep the restore bounds.
        /// Minimized: Look at WindowState property, keep the restore bounds.
        /// Normal: Keep the current location and size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                // A fresh record each time means every field is rewritten on each save.
                var position = new Settings.FormSettings
                {
                    Name = NameAttributeValue
                };

                switch (form.WindowState)
                {
                    case FormWindowState.Maximized:
                        position.Position.Maximized = true;
                        position.Position.Minimized = false;
                        // While maximized or minimized, Location and Size describe that state, so
                        // RestoreBounds supplies the normal-window bounds.
                        position.Position.LocationX = form.RestoreBounds.Location.X;
                        position.Position.LocationY = form.RestoreBounds.Location.Y;
                        position.Position.Height = form.RestoreBounds.Size.Height;
                        position.Position.Width = form.RestoreBounds.Size.Width;
                        break;
                    case FormWindowState.Minimized:
                        position.Position.Maximized = false;
                        position.Position.Minimized = true;
                        position.Position.LocationY = form.RestoreBounds.Location.Y;
                        position.Position.LocationX = form.RestoreBounds.Location.X;
                        position.Position.Width = form.RestoreBounds.Size.Width;
                        position.Position.Height = form.RestoreBounds.Size.Height;
                        break;
                    default:
                        position.Position.Maximized = false;
                        position.Position.Minimized = false;
                        // This branch handles Normal, where the live bounds are the normal ones.
                        position.Position.LocationY = form.Location.Y;
                        position.Position.Height = form.Size.Height;
                        position.Position.LocationX = form.Location.X;
                        position.Position.Width = form.Size.Width;
                        break;
                }

                SetSettings(position);
            }
            catch (Exception)
            {
            }
        }
    }
}

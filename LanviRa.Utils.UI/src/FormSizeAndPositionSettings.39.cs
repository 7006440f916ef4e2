/*
 * Stores and reapplies a WinForms window's normal bounds and its maximized or minimized state
 * through the inherited UserSettings storage. Save reads the form into a new FormSettings record
 * named by NameAttributeValue and hands it to SetSettings. Restore fetches the record with
 * GetSettings and applies it unless it equals EmptyFormSettings. Both methods swallow every
 * exception, so a settings failure never stops the form from opening or closing.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static LanviRa.Utils.UI.Settings;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings : UserSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                FormSettings settings = GetSettings<FormSettings>();
                // A stored record equal to EmptyFormSettings counts as nothing saved, so the form
                // keeps its default placement.
                if (!settings.Equals(EmptyFormSettings))
                {
                    // Manual start position keeps WinForms from overriding the Location assigned
                    // next.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
                    form.Size = new Size(settings.Position.Width, settings.Position.Height);
                    // The window state is set after the bounds, so those bounds become the restore
                    // size. If both flags are true, Minimized wins because it is applied last.
                    if (settings.Position.Maximized)
                        form.WindowState = FormWindowState.Maximized;
                    if (settings.Position.Minimized)
                        form.WindowState = FormWindowState.Minimized;
                }
            }
            catch (Exception)
            {
                // We don't mind if the setting's restore throws an exception
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                FormSettings settings = new FormSettings();
                settings.Name = NameAttributeValue;
                Point location;
                Size size;
                // While a form is maximized or minimized, its Location and Size describe that
                // state. RestoreBounds holds the normal-window bounds that Restore needs.
                if (form.WindowState == FormWindowState.Maximized)
                {
                    settings.Position.Maximized = true;
                    settings.Position.Minimized = false;
                    var bounds = form.RestoreBounds;
                    location = bounds.Location;
                    size = bounds.Size;
                }
                else
                {
                    settings.Position.Maximized = false;
                    if (form.WindowState == FormWindowState.Minimized)
                    {
                        settings.Position.Minimized = true;
                        var bounds = form.RestoreBounds;
                        location = bounds.Location;
                        size = bounds.Size;
                    }
                    else
                    {
                        settings.Position.Minimized = false;
                        location = form.Location;
                        size = form.Size;
                    }
                }

                settings.Position.LocationX = location.X;
                settings.Position.LocationY = location.Y;
                settings.Position.Height = size.Height;
                settings.Position.Width = size.Width;
                SetSettings<FormSettings>(settings);
            }
            catch (Exception)
            {
                // We don't mind if the setting saving throws an exception
            }
        }
    }
}

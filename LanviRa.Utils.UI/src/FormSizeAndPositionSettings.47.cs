/*
 * Keeps a form's window placement in user settings between sessions. Save captures the form's
 * normal-state location, size and maximized/minimized flags under this object's NameAttributeValue
 * and stores them with SetSettings. Restore reads them back with GetSettings and applies them only
 * when they differ from Settings.EmptyFormSettings. Both methods swallow every exception.
 */
using Artech.Architecture.UI.Framework;
using System;
using System.Drawing;
using System.Windows.Forms;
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
            var lcl_FormSettings = this.GetSettings<Settings.FormSettings>();

            // Stored settings equal to the empty value mean nothing usable was saved, so the form
            // keeps its own start position.
            if (!lcl_FormSettings.Equals(Settings.EmptyFormSettings))
            {
                // Location is honored only with a Manual start position, so this must precede the
                // Location assignment.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(lcl_FormSettings.Position.LocationX, lcl_FormSettings.Position.LocationY);
                form.Size = new Size(lcl_FormSettings.Position.Width, lcl_FormSettings.Position.Height);

                if (lcl_FormSettings.Position.Maximized) { form.WindowState = FormWindowState.Maximized; }
                // Minimized is applied second, so it wins if both flags were stored.
                if (lcl_FormSettings.Position.Minimized) { form.WindowState = FormWindowState.Minimized; }
            }
        }
        catch (Exception) { }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save(Form form)
    {           
        // On an exception, assignments already made stay in place and nothing propagates to the
        // caller.
        try
        {
            Settings.FormSettings lcl_FormSettings = new Settings.FormSettings { Name = this.NameAttributeValue };

            Rectangle l_RestoreBounds;
            Point l_Location;
            Size l_Size;

            // The controls is Maximized and is not minimized
            if (form.WindowState == FormWindowState.Maximized)
            {
                lcl_FormSettings.Position.Maximized = true;
                lcl_FormSettings.Position.Minimized = false;

                // RestoreBounds gives the normal-state bounds, so an 800x600 window maximized on a
                // 1920x1080 screen is saved as 800x600, not the full screen.
                l_RestoreBounds = form.RestoreBounds;
                l_Location = l_RestoreBounds.Location;
                l_Size = l_RestoreBounds.Size;
            }
            else if (form.WindowState == FormWindowState.Minimized)
            {
                lcl_FormSettings.Position.Maximized = false;
                lcl_FormSettings.Position.Minimized = true;

                l_RestoreBounds = form.RestoreBounds;
                l_Location = l_RestoreBounds.Location;
                l_Size = l_RestoreBounds.Size;
            }
            else
            {
                lcl_FormSettings.Position.Maximized = false;
                lcl_FormSettings.Position.Minimized = false;

                // In the normal state the live bounds are the ones to restore.
                l_Location = form.Location;
                l_Size = form.Size;
            }

            lcl_FormSettings.Position.LocationX = l_Location.X;
            lcl_FormSettings.Position.LocationY = l_Location.Y;
            lcl_FormSettings.Position.Height = l_Size.Height;
            lcl_FormSettings.Position.Width = l_Size.Width;

            this.SetSettings<Settings.FormSettings>(lcl_FormSettings);
        }
        catch (Exception) { }
    }
}
}

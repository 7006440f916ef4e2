/*
 * Saves and reapplies a Windows Forms window's location, size and maximized or minimized state
 * through the settings base class. Save reads the form and passes a FormSettings record to
 * SetSettings. Restore fetches that record with GetSettings and writes it back onto the form. Both
 * methods discard any exception, so a failure ends the call silently.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
    public class FormSizeAndPositionSettings
       : UserSettings
        
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restore(Form form)
        {
            try
            {
                var _Settings = GetSettings<Settings.FormSettings>();
                // A record equal to EmptyFormSettings means nothing usable was stored, so the form
                // keeps its own start position and size.
                if (_Settings.Equals(Settings.EmptyFormSettings) == true)
                {
                    return;
                }
                // Manual must be set first; otherwise the form's start-position rule would
                // override the assigned Location when it is shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(_Settings.Position.LocationX, _Settings.Position.LocationY);
                form.Size = new Size(_Settings.Position.Width, _Settings.Position.Height);
                // Bounds are set before the window state, so un-maximizing returns to the saved
                // normal size; if both flags were true, Minimized wins because it is applied last.
                if (_Settings.Position.Maximized == true)
                {
                    form.WindowState = FormWindowState.Maximized;
                }
                if (_Settings.Position.Minimized == true)
                {
                    form.WindowState = FormWindowState.Minimized;
                }

            }
            catch (Exception ex)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            try
            {
                var _Settings = new Settings.FormSettings();
                _Settings.Name = NameAttributeValue;
                Point _Location;
                Size _Size;
                Rectangle _Bounds;
                if (form.WindowState == FormWindowState.Maximized)
                {
                    _Settings.Position.Maximized = true;
                    _Settings.Position.Minimized = false;
                    // RestoreBounds holds the normal-state rectangle, so a later restore reopens
                    // at the pre-maximize size, not full screen.
                    _Bounds = form.RestoreBounds;
                    _Location = _Bounds.Location;
                    _Size = _Bounds.Size;
                }
                else if (form.WindowState == FormWindowState.Minimized)
                {
                    _Settings.Position.Maximized = false;
                    _Settings.Position.Minimized = true;
                    _Bounds = form.RestoreBounds;
                    _Location = _Bounds.Location;
                    _Size = _Bounds.Size;
                }
                else
                {
                    _Settings.Position.Maximized = false;
                    _Settings.Position.Minimized = false;
                    // In the normal state the current Location and Size already are the normal
                    // bounds.
                    _Location = form.Location;
                    _Size = form.Size;
                }
                _Settings.Position.LocationX = _Location.X;
                _Settings.Position.LocationY = _Location.Y;
                _Settings.Position.Width = _Size.Width;
                _Settings.Position.Height = _Size.Height;
                SetSettings(_Settings);

            }
            catch (Exception ex)
            {
            }
        }
    }
}

/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the inherited GetSettings and SetSettings calls. Save records the normal-state bounds
 * and the state flags. Restore applies them again, and does nothing when the value it reads equals
 * the empty settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

namespace LanviRa.Utils.UI
{
  public class FormSizeAndPositionSettings : UserSettings
  {
    public void Restore(Form form)
    {
      try
      {
        var settings = GetSettings<Settings.FormSettings>();
        if (settings.Equals(Settings.EmptyFormSettings))
          return;

        // Manual placement is needed so that the form's start position rule does not override the
        // Location set next.
        form.StartPosition = FormStartPosition.Manual;
        form.Location = new Point(settings.Position.LocationX, settings.Position.LocationY);
        form.Size = new Size(settings.Position.Width, settings.Position.Height);

        if (settings.Position.Maximized)
          form.WindowState = FormWindowState.Maximized;

        // This check runs after Maximized, so if both flags are true the form ends up minimized.
        if (settings.Position.Minimized)
          form.WindowState = FormWindowState.Minimized;
      }
      catch (Exception) { }
    }

    public void Save(Form form)
    {
      try
      {
        Settings.FormSettings settings = default(Settings.FormSettings);
        settings.Name = NameAttributeValue;
        Point pos;
        Size size;

        if (form.WindowState == FormWindowState.Maximized)
        {
          // RestoreBounds gives the bounds the window would have in normal state, so a later
          // restore does not reuse the full-screen size.
          var rect = form.RestoreBounds;
          pos = rect.Location;
          size = rect.Size;

          settings.Position.Maximized = true;
          settings.Position.Minimized = false;
        }
        else if (form.WindowState == FormWindowState.Minimized)
        {
          var rect = form.RestoreBounds;
          pos = rect.Location;
          size = rect.Size;

          settings.Position.Maximized = false;
          settings.Position.Minimized = true;
        }
        else
        {
          pos = form.Location;
          size = form.Size;
          settings.Position.Maximized = false;
          settings.Position.Minimized = false;
        }

        settings.Position.LocationX = pos.X;
        settings.Position.LocationY = pos.Y;
        settings.Position.Width = size.Width;
        settings.Position.Height = size.Height;

        SetSettings<Settings.FormSettings>(settings);
      }
      catch (Exception) { }
    }
  }
}

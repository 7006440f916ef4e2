/*
 * Saves a form's bounds and maximized or minimized state through the inherited settings store,
 * then reapplies them to a form later. Save records the normal bounds even while the window is
 * maximized or minimized, so Restore can set location and size first and the state flag after.
 */
using LanviRa.Utils;
using Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
  public class FormSizeAndPositionSettings : UserSettings
  {
    public void Restore(Form form)
    {
      try
      {
        FormSettings formSettings = this.GetSettings<FormSettings>();
        // A stored value equal to EmptyFormSettings leaves the form's own start position and size
        // untouched.
        if (formSettings.Equals(FormSizeAndPositionSettings.EmptyFormSettings))
          return;
        // Without Manual, the form ignores the assigned Location when shown.
        form.StartPosition = FormStartPosition.Manual;
        form.Location = new Point(formSettings.Position.LocationX, formSettings.Position.LocationY);
        form.Size = new Size(formSettings.Position.Width, formSettings.Position.Height);
        if (formSettings.Position.Maximized)
          form.WindowState = FormWindowState.Maximized;
        // Checked after Maximized, so if both flags are set the form ends minimized.
        if (formSettings.Position.Minimized)
          form.WindowState = FormWindowState.Minimized;
      }
      catch (Exception)
      {
      }
    }

    public void Save(Form form)
    {
      try
      {
        FormSettings settings = new FormSettings();
        settings.Name = this.NameAttributeValue;
        Point point;
        Size size;
        if (form.WindowState == FormWindowState.Maximized)
        {
          settings.Position.Maximized = true;
          settings.Position.Minimized = false;
          // RestoreBounds holds the normal-state bounds, so a later Restore does not reuse the
          // maximized size.
          Rectangle rectangle = form.RestoreBounds;
          point = rectangle.Location;
          size = rectangle.Size;
        }
        else if (form.WindowState == FormWindowState.Minimized)
        {
          settings.Position.Maximized = false;
          settings.Position.Minimized = true;
          Rectangle rectangle = form.RestoreBounds;
          point = rectangle.Location;
          size = rectangle.Size;
        }
        else
        {
          settings.Position.Maximized = false;
          settings.Position.Minimized = false;
          point = form.Location;
          size = form.Size;
        }
        settings.Position.LocationX = point.X;
        settings.Position.LocationY = point.Y;
        settings.Position.Height = size.Height;
        settings.Position.Width = size.Width;
        base.SetSettings<FormSettings>(settings);
      }
      catch (Exception)
      {
      }
    }
  }
}

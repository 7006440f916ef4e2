/*
 * Saves a Form's window placement through the UserSettings base and restores it later. Save
 * records the window state and the form's normal bounds into a FormSettings record, and Restore
 * reads that record back and applies it to the form. Both methods reach every Form property
 * through the small static accessors below and swallow any exception, so a failed step leaves the
 * form as far as it had got.
 */
using LanviRa.Utils;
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
                var formSettings = GetSettings<Settings.FormSettings>();

                // A stored record equal to EmptyFormSettings means no usable placement was saved,
                // so the form keeps its designer placement.
                if (formSettings.Equals(Settings.EmptyFormSettings))
                {
                    return;
                }

                // The start position is set to Manual first; otherwise the form's StartPosition
                // would place it again when shown, and the restored location would be lost.
                SetStartPosition(form, FormStartPosition.Manual);
                SetLocation(form, new Point(formSettings.Position.LocationX, formSettings.Position.LocationY));
                SetSize(form, new Size(formSettings.Position.Width, formSettings.Position.Height));

                // Both flags are checked on their own. If both were true, Minimized is applied
                // last and wins.
                if (formSettings.Position.Maximized)
                {
                    SetWindowState(form, FormWindowState.Maximized);
                }

                if (formSettings.Position.Minimized)
                {
                    SetWindowState(form, FormWindowState.Minimized);
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Form form)
        {
            Point formLocation = default(Point);
            Size formSize = default(Size);
            Rectangle bounds = default(Rectangle);
            try
            {
                Settings.FormSettings formSettings = new Settings.FormSettings();
                formSettings.Name = NameAttributeValue;

                // In the maximized or minimized state, Location and Size describe that state
                // rather than the normal window, so RestoreBounds is stored instead. For example,
                // an 800x600 window that is maximized on a 1920x1080 screen saves 800x600, not the
                // full screen.
                if (GetWindowState(form) == FormWindowState.Maximized)
                {
                    formSettings.Position.Maximized = true;
                    formSettings.Position.Minimized = false;
                    bounds = GetRestoreBounds(form);
                    formLocation = bounds.Location;
                    bounds = GetRestoreBounds(form);
                    formSize = bounds.Size;
                }
                else if (GetWindowState(form) == FormWindowState.Minimized)
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = true;
                    bounds = GetRestoreBounds(form);
                    formLocation = bounds.Location;
                    bounds = GetRestoreBounds(form);
                    formSize = bounds.Size;
                }
                else
                {
                    formSettings.Position.Maximized = false;
                    formSettings.Position.Minimized = false;
                    formLocation = GetLocation(form);
                    formSize = GetSize(form);
                }

                // The four values are copied after the branch, so every state writes the same
                // fields.
                formSettings.Position.LocationX = formLocation.X;
                formSettings.Position.LocationY = formLocation.Y;
                formSettings.Position.Height = formSize.Height;
                formSettings.Position.Width = formSize.Width;

                // The record passed here is built anew on each call and carries the name from
                // NameAttributeValue.
                SetSettings(formSettings);
            }
            catch (Exception)
            {
            }
        }

  /// <summary>
  /// Each accessor casts its argument to Form, so any other object throws InvalidCastException,
  /// which Restore and Save catch and discard.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void SetStartPosition(object @object, FormStartPosition value)
  {
    ((Form) @object).StartPosition = value;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void SetLocation(object @object, Point value)
  {
    ((Form) @object).Location = value;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void SetSize(object @object, Size value)
  {
    ((Form) @object).Size = value;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static void SetWindowState(object @object, FormWindowState value)
  {
    ((Form) @object).WindowState = value;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static FormWindowState GetWindowState(object @object)
  {
    return ((Form) @object).WindowState;
  }

  /// <summary>
  /// RestoreBounds gives the normal-state bounds, which Save uses for maximized and minimized
  /// windows.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static Rectangle GetRestoreBounds(object @object)
  {
    return ((Form) @object).RestoreBounds;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static Point GetLocation(object @object)
  {
    return ((Form) @object).Location;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static Size GetSize(object @object)
  {
    return ((Form) @object).Size;
  }
    }
}

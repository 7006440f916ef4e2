/*
 * Saves and restores a Windows Forms window's location, size and maximized or minimized state
 * through the settings store inherited from UserSettings. Save builds a FormSettings record named
 * by NameAttributeValue and passes it to SetSettings. Restore reads it back with GetSettings and
 * applies it to a form. Small static helpers do each cast to Form and each property access. Both
 * public methods swallow every exception, so a failure just ends the call silently.
 */
namespace LanviRa.Utils.UI
{
	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	public class FormSizeAndPositionSettings : UserSettings
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(Form form)
		{
			try
			{
				var settings = this.GetSettings<Settings.FormSettings>();
				// A record equal to the empty default means nothing was saved, so the form keeps
				// its own placement.
				if (settings.Equals(Settings.EmptyFormSettings))
				{
					return;
				}

				// Manual placement is set first because other start positions let Windows Forms
				// replace Location when the form is shown.
				SetStartPosition(form, FormStartPosition.Manual);
				SetLocation(form, new Point(settings.Position.LocationX, settings.Position.LocationY));
				SetSize(form, new Size(settings.Position.Width, settings.Position.Height));
				if (settings.Position.Maximized)
				{
					SetWindowState(form, FormWindowState.Maximized);
				}

				// If both flags were stored true, this later assignment wins and the form opens
				// minimized.
				if (settings.Position.Minimized)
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
			Point location = default;
			Size size = default;
			Rectangle bounds = default;
			try
			{
				var settings = new Settings.FormSettings();
				settings.Name = this.NameAttributeValue;
				// While maximized or minimized, RestoreBounds holds the normal window rectangle.
				// Storing that rectangle, and restoring it before the state, lets un-maximizing
				// return the window to its old size.
				if (GetWindowState(form) == FormWindowState.Maximized)
				{
					settings.Position.Maximized = true;
					settings.Position.Minimized = false;
					bounds = GetRestoreBounds(form);
					location = bounds.Location;
					bounds = GetRestoreBounds(form);
					size = bounds.Size;
				}
				else if (GetWindowState(form) == FormWindowState.Minimized)
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = true;
					bounds = GetRestoreBounds(form);
					location = bounds.Location;
					bounds = GetRestoreBounds(form);
					size = bounds.Size;
				}
				else
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = false;
					location = GetLocation(form);
					size = GetSize(form);
				}

				settings.Position.LocationX = location.X;
				settings.Position.LocationY = location.Y;
				settings.Position.Height = size.Height;
				settings.Position.Width = size.Width;
				this.SetSettings(settings);
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStartPosition(object e, FormStartPosition m)
		{
			((Form) e).StartPosition = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWindowState(object e, FormWindowState m)
		{
			((Form) e).WindowState = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Rectangle GetRestoreBounds(object e)
		{
			return ((Form) e).RestoreBounds;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocation(object e, Point m)
		{
			((Form) e).Location = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSize(object e, Size m)
		{
			((Form) e).Size = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FormWindowState GetWindowState(object e)
		{
			return ((Form) e).WindowState;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Size GetSize(object e)
		{
			return ((Form) e).Size;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point GetLocation(object e)
		{
			return ((Form) e).Location;
		}
	}
}

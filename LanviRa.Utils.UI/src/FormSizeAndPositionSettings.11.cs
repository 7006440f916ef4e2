/*
 * Saves and restores a window's location, size and maximized or minimized state through the
 * inherited user-settings store. Save reads the form's bounds into a FormSettings record and
 * passes it to SetSettings. Restore reads that record back and always applies the location. It
 * applies size and window state only to forms that look resizable. If the result overlaps no
 * screen's working area, it falls back to the system default placement. Both methods swallow every
 * exception, so any failure is silent.
 */
using Artech.Architecture.UI.Framework.Services;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		/// <summary>
		/// Thin static wrappers over Form and Screen members; each casts its object argument, so a
		/// non-Form argument throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartPos_Set(object Form, FormStartPosition val) { ((Form)Form).StartPosition = val; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Location_Set(object Form, Point location) { ((Form)Form).Location = location; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MaximizeBox_Get(object Form) { return ((Form)Form).MaximizeBox; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MinimizeBox_Get(object Form) { return ((Form)Form).MinimizeBox; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FormBorderStyle BorderStyle_Get(object Form) { return ((Form)Form).FormBorderStyle; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Size_Set(object Form, Size size) { ((Form)Form).Size = size; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WindowState_Set(object Form, FormWindowState windowState) { ((Form)Form).WindowState = windowState; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point Location_Get(object Form) { return ((Form)Form).Location; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Size Size_Get(object Form) { return ((Form)Form).Size; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Screen_GetAllScreens() { return Screen.AllScreens; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Rectangle Screen_GetWorkingArea(object Screen) { return ((Screen)Screen).WorkingArea; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FormWindowState WindowState_Get(object Form) { return ((Form)Form).WindowState; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Rectangle RestoreBounds_Get(object Form) { return ((Form)Form).RestoreBounds; }

		// ------- Methods -------
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

				// An empty record leaves the form's own start position and bounds in place.
				if (settings.Equals(Settings.EmptyFormSettings))
					return;

				// The assigned Location is only honored when the form is shown if the start
				// position is Manual.
				StartPos_Set(form, FormStartPosition.Manual);

				Location_Set(form, new Point(settings.Position.LocationX, settings.Position.LocationY));

				// A fixed dialog with no maximize or minimize box keeps its designed size but
				// still gets the saved location.
				if (MaximizeBox_Get(form) || MinimizeBox_Get(form) || (BorderStyle_Get(form) == FormBorderStyle.Sizable) || (BorderStyle_Get(form) == FormBorderStyle.SizableToolWindow))
				{
					Size_Set(form, new Size(settings.Position.Width, settings.Position.Height));

					if (settings.Position.Maximized)
						WindowState_Set(form, FormWindowState.Maximized);
					// This check runs after Maximized, so if both flags are set, the form ends up
					// minimized.
					if (settings.Position.Minimized)
						WindowState_Set(form, FormWindowState.Minimized);
				}

				// The form's current bounds are tested against every screen. For example, a saved
				// location of (5000, 100) with only one 1920-wide screen intersects no working
				// area, so Windows chooses the position instead.
				if (!IsVisibleOnAnyScreen(new Rectangle(Location_Get(form), Size_Get(form))))
					StartPos_Set(form, FormStartPosition.WindowsDefaultLocation);
			}
			catch (Exception) { }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			Screen[] screens = (Screen[])Screen_GetAllScreens();

			for (int i = 0; i < screens.Length; i++)
			{
				Rectangle screenRectangle = Screen_GetWorkingArea(screens[i]);

				// Any overlap, even one pixel, counts as visible. With an empty screen list, the
				// loop is skipped and false is returned.
				if (screenRectangle.IntersectsWith(rect))
					return true;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(Form form)
		{
			try
			{
				Settings.FormSettings settings = new Settings.FormSettings();
				settings.Name = NameAttributeValue;

				settings.Position.Minimized = WindowState_Get(form) == FormWindowState.Minimized;
				settings.Position.Maximized = WindowState_Get(form) == FormWindowState.Maximized;
				// While minimized or maximized, Location and Size describe that state, so the
				// normal-state RestoreBounds are stored instead. This lets Restore reopen the form
				// at its pre-maximize size.
				Point location = (WindowState_Get(form) == FormWindowState.Normal) ? Location_Get(form) : RestoreBounds_Get(form).Location;
				settings.Position.LocationX = location.X;
				settings.Position.LocationY = location.Y;
				Size size = (WindowState_Get(form) == FormWindowState.Normal) ? Size_Get(form) : RestoreBounds_Get(form).Size;
				settings.Position.Width = size.Width;
				settings.Position.Height = size.Height;
				SetSettings(settings);
			}
			catch (Exception) { }
		}
	}
}

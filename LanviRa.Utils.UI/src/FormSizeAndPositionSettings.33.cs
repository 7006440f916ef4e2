/*
 * Saves a Windows Forms window's location, size and maximized or minimized state to the
 * UserSettings store, and reapplies them later. Restore reads the stored FormSettings and, unless
 * they equal EmptyFormSettings, places the form manually. It applies size and window state only to
 * resizable or boxed forms, then falls back to the system default location if the result overlaps
 * no screen's working area. Save records the restore bounds of a maximized or minimized window, or
 * else the live location and size, and writes them back. Small static helpers wrap each Form and
 * Screen property access by casting an object argument.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static LanviRa.Utils.UI.Settings;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(System.Windows.Forms.Form form)
		{

			try
			{
				FormSettings currFormSettings = (FormSettings)GetSettings<FormSettings>();
				// Matching EmptyFormSettings means nothing usable is stored, so the form keeps its
				// designed start position and bounds.
				if (currFormSettings.Equals(EmptyFormSettings))
					return;
				// With a Manual start position, WinForms uses the Location assigned next instead
				// of computing its own placement.
				SetStartPosition(form, System.Windows.Forms.FormStartPosition.Manual);
				SetLocation(form, new System.Drawing.Point(currFormSettings.Position.LocationX, currFormSettings.Position.LocationY));
				// Fixed-size forms without maximize or minimize boxes keep their designed size,
				// and only their location is restored.
				if (HasMaximizeBox(form) || HasMinimizeBox(form)
					|| GetBorderStyle(form) == System.Windows.Forms.FormBorderStyle.Sizable || GetBorderStyle(form) == System.Windows.Forms.FormBorderStyle.SizableToolWindow)
				{
					SetSize(form, new System.Drawing.Size(currFormSettings.Position.Width, currFormSettings.Position.Height));
					if (currFormSettings.Position.Maximized)
						SetWindowState(form, System.Windows.Forms.FormWindowState.Maximized);
					// Save never sets both flags; if both were set here, Minimized would win
					// because it is applied last.
					if (currFormSettings.Position.Minimized)
						SetWindowState(form, System.Windows.Forms.FormWindowState.Minimized);
				}
				// The test uses the form's current Location and Size after the steps above. For
				// example, a position saved on a monitor that is no longer attached overlaps no
				// working area, so Windows picks the location instead.
				if (!IsVisibleOnAnyScreen(new Rectangle(GetLocation(form), GetSize(form))))
				{
					SetStartPosition(form, System.Windows.Forms.FormStartPosition.WindowsDefaultLocation);
				}

			}
			catch (Exception) { }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			// The cast holds because GetAllScreens returns Screen.AllScreens.
			Screen[] screens = (Screen[])GetAllScreens();
			for (int i = 0; i < screens.Length; i++)
			{
				Rectangle screenRectangle = GetWorkingArea(screens[i]);
				// An overlap of a single pixel with any working area is enough to count as
				// visible.
				if (screenRectangle.IntersectsWith(rect))
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(System.Windows.Forms.Form form)
		{
			try
			{
				FormSettings formSettings = new FormSettings();
				formSettings.Name = NameAttributeValue;
				Point formLocation;
				Size formSize;
				Rectangle formBounds;
				// When the form is maximized or minimized, RestoreBounds holds its normal-state
				// rectangle. Saving that keeps the window's normal size, so un-maximizing after
				// the next restore returns to it.
				if (GetWindowState(form) == FormWindowState.Maximized)
				{
					formSettings.Position.Maximized = true;
					formSettings.Position.Minimized = false;
					formBounds = GetRestoreBounds(form);
					formLocation = formBounds.Location;
					formSize = formBounds.Size;
				}
				else if (GetWindowState(form) == FormWindowState.Minimized)
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = true;
					formBounds = GetRestoreBounds(form);
					formLocation = formBounds.Location;
					formSize = formBounds.Size;
				}
				else
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = false;
					formLocation = GetLocation(form);
					formSize = GetSize(form);
				}
				formSettings.Position.LocationY = formLocation.Y;
				formSettings.Position.LocationX = formLocation.X;
				formSettings.Position.Width = formSize.Width;
				formSettings.Position.Height = formSize.Height;

				SetSettings<FormSettings>(formSettings);
			}
			catch (Exception) { }
		}


		/// <summary>
		/// Every helper casts its argument to Form or Screen, so any other object throws
		/// InvalidCastException, which Restore and Save catch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStartPosition(object e, System.Windows.Forms.FormStartPosition q)
		{
			((System.Windows.Forms.Form)e).StartPosition = q;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocation(object e, System.Drawing.Point q)
		{
			((System.Windows.Forms.Form)e).Location = q;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasMaximizeBox(object e)
		{
			return ((System.Windows.Forms.Form)e).MaximizeBox;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasMinimizeBox(object e)
		{
			return ((System.Windows.Forms.Form)e).MinimizeBox;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.FormBorderStyle GetBorderStyle(object e)
		{
			return ((System.Windows.Forms.Form)e).FormBorderStyle;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSize(object e, System.Drawing.Size q)
		{
			((System.Windows.Forms.Form)e).Size = q;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWindowState(object e, System.Windows.Forms.FormWindowState q)
		{
			((System.Windows.Forms.Form)e).WindowState = q;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Point GetLocation(object e)
		{
			return ((System.Windows.Forms.Form)e).Location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Size GetSize(object e)
		{
			return ((System.Windows.Forms.Form)e).Size;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAllScreens()
		{
			return System.Windows.Forms.Screen.AllScreens;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Rectangle GetWorkingArea(object e)
		{
			return ((System.Windows.Forms.Screen)e).WorkingArea;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.FormWindowState GetWindowState(object e)
		{
			return ((System.Windows.Forms.Form)e).WindowState;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Rectangle GetRestoreBounds(object e)
		{
			return ((System.Windows.Forms.Form)e).RestoreBounds;
		}
	}
}

/*
 * Saves a WinForms form's location, size and maximized/minimized state through the inherited
 * settings store, and applies them again later. Save records RestoreBounds for maximized or
 * minimized windows and the live Location and Size otherwise, then passes the record to
 * SetSettings. Restore loads the record and, unless it equals the empty record, applies position,
 * size and then state. Both methods discard every exception. The static helpers cast an object to
 * Form and read or write one property each.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public class FormSizeAndPositionSettings : UserSettings
	{
	#region Methods
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Restore(Form form)
		{
			try
			{
				Settings.FormSettings settings = GetSettings<Settings.FormSettings>();

				// A record equal to EmptyFormSettings means nothing was saved, so the form keeps
				// its designer start position.
				if (!settings.Equals(Settings.EmptyFormSettings))
				{
					// WinForms honours an assigned Location only when StartPosition is Manual, so
					// this must come before SetLocation.
					SetStartPosition(form, FormStartPosition.Manual);
					SetLocation(form, new Point(settings.Position.LocationX, settings.Position.LocationY));
					SetSize(form, new Size(settings.Position.Width, settings.Position.Height));

					if (settings.Position.Maximized)
					{
						SetWindowState(form, FormWindowState.Maximized);
					}

					// Minimized is applied last, so it wins if both flags are set; Save never
					// writes both as true.
					if (settings.Position.Minimized)
					{
						SetWindowState(form, FormWindowState.Minimized);
					}
				}
			}
			catch (Exception ex)
			{
				// ignore
			}
		}
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(Form form)
		{
			try
			{
				Settings.FormSettings settings = new Settings.FormSettings()
				{
					Name = NameAttributeValue,
				};

				Rectangle bounds;
				Size s;
				Point p;

				if (GetWindowState(form) == FormWindowState.Maximized)
				{
					settings.Position.Maximized = true;
					settings.Position.Minimized = false;
					// When maximized, Location and Size describe the enlarged window;
					// RestoreBounds keeps the normal rectangle, so a restored window gets its
					// earlier size back.
					bounds = GetRestoreBounds(form);
					p = bounds.Location;
					s = bounds.Size;
				}
				else if (GetWindowState(form) == FormWindowState.Minimized)
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = true;
					bounds = GetRestoreBounds(form);
					p = bounds.Location;
					s = bounds.Size;
				}
				else
				{
					settings.Position.Maximized = false;
					settings.Position.Minimized = false;
					p = GetLocation(form);
					s = GetSize(form);
				}

				settings.Position.LocationX = p.X;
				settings.Position.LocationY = p.Y;
				settings.Position.Height = s.Height;
				settings.Position.Width = s.Width;

				// Name comes from NameAttributeValue, which presumably keys the record that
				// GetSettings reads back in Restore.
				SetSettings(settings);
			}
			catch (Exception ex)
			{
				// ignore
			}
		}


	#region TestAsm
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TestAsm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}
		#endregion

		/// <summary>
		/// A non-Form argument throws InvalidCastException, which the catch blocks in Save and
		/// Restore swallow.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStartPosition(object form, FormStartPosition startPosition)
		{
			((Form)form).StartPosition = startPosition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocation(object form, Point point)
		{
			((Form)form).Location = point;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSize(object form, Size size)
		{
			((Form)form).Size = size;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWindowState(object form, FormWindowState state)
		{
			((Form)form).WindowState = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FormWindowState GetWindowState(object form)
		{
			return ((Form)form).WindowState;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Rectangle GetRestoreBounds(object form)
		{
			return ((Form)form).RestoreBounds;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point GetLocation(object form)
		{
			return ((Form)form).Location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Size GetSize(object form)
		{
			return ((Form)form).Size;
		}
		#endregion
	}
}

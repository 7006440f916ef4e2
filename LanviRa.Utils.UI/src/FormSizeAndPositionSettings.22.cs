/*
 * Keeps a form's position, size and maximized/minimized state in the inherited
 * GetSettings/SetSettings storage and applies it again later. Save records the restore bounds when
 * the window is maximized or minimized, so the normal size is kept. Restore applies the stored
 * values and falls back to the Windows default location when the window would land off every
 * screen's working area. Both methods ignore any exception.
 */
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
				Settings.FormSettings fromXml = GetSettings<Settings.FormSettings>();
				// If nothing has been stored yet, the form keeps its designer defaults.
				if (fromXml.Equals(Settings.EmptyFormSettings))
				{
					return;
				}

				// A Location assignment only takes effect at show time when StartPosition is
				// Manual.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(fromXml.Position.LocationX, fromXml.Position.LocationY);

				// Size is restored only for forms the user could resize, so fixed dialogs keep
				// their designed size.
				if (form.MaximizeBox
					|| form.MinimizeBox
					|| form.FormBorderStyle == FormBorderStyle.Sizable
					|| form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
				{
					form.Size = new Size(fromXml.Position.Width, fromXml.Position.Height);
				}

				if (fromXml.Position.Maximized)
				{
					form.WindowState = FormWindowState.Maximized;
				}
				// This check comes second, so if both flags are set, Minimized wins.
				if (fromXml.Position.Minimized)
				{
					form.WindowState = FormWindowState.Minimized;
				}

				if (!IsVisibleOnAnyScreen(new Rectangle(form.Location, form.Size)))
				{
					form.StartPosition = FormStartPosition.WindowsDefaultLocation;
				}
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			Screen[] array = Screen.AllScreens;
			for (int num = 0; num < array.Length; num++)
			{
				Rectangle workingArea = array[num].WorkingArea;
				// Any overlap counts, even a single pixel of the window on one working area.
				if (workingArea.IntersectsWith(rect))
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(Form form)
		{
			try
			{
				Settings.FormSettings formSettings = default(Settings.FormSettings);
				formSettings.Name = NameAttributeValue;
				Point location;
				Size size;
				if (form.WindowState == FormWindowState.Maximized)
				{
					formSettings.Position.Maximized = true;
					formSettings.Position.Minimized = false;
					// RestoreBounds gives the normal-state bounds rather than the maximized or
					// minimized ones.
					location = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else if (form.WindowState == FormWindowState.Minimized)
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = true;
					location = form.RestoreBounds.Location;
					size = form.RestoreBounds.Size;
				}
				else
				{
					formSettings.Position.Maximized = false;
					formSettings.Position.Minimized = false;
					location = form.Location;
					size = form.Size;
				}
				formSettings.Position.LocationX = location.X;
				formSettings.Position.LocationY = location.Y;
				formSettings.Position.Height = size.Height;
				formSettings.Position.Width = size.Width;
				SetSettings<Settings.FormSettings>(formSettings);
			}
			catch (Exception)
			{
			}
		}
	}
}

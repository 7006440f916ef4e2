/*
 * Adds a constructor that passes "FormSettings" and the given form name to the UserSettings base
 * constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public partial class FormSizeAndPositionSettings : UserSettings
	{
		public FormSizeAndPositionSettings(string formName) : base("FormSettings", formName)
		{
		}
	}
}

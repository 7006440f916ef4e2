/*
 * Holds the settings of a master-detail delete action, which has no options of its own beyond the
 * shared action settings of its base class. LoadFrom and SaveTo accept only elements of type
 * "TwoPaneDeleteAction" and leave all attribute work to the base class. Clone copies the base
 * settings one property at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Microsoft.Win32;

namespace GarmeLin.GarroTix
{
	[PropertyTab(typeof(ActionAppearanceTab), PropertyTabScope.Component)]
	[PropertyTab(typeof(ActionLayoutTab), PropertyTabScope.Component)]
	public class SettingsTwoPaneDeleteActionElement : SettingsActionElement, IGarroTixSettingsElement
	{
		public SettingsTwoPaneDeleteActionElement() : base()
		{
			Initialize();
		}

		/// <summary>
		/// Only resets the base settings, since this class has no fields of its own.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// InternalPath is copied before the type check, so it is updated even when the check
		/// throws. State is then reset and loaded by the base class, and the element's Name is
		/// stored in m_ElementName.
		/// </summary>
		internal override void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			this.InternalPath = element.InternalPath;
			if (element.Type != "TwoPaneDeleteAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "TwoPaneDeleteAction"));
			}

			Initialize();
			base.LoadFrom(element);
			m_ElementName = element.Name;
		}

		/// <summary>
		/// The element is initialized and the base settings are written before the serializing
		/// marker is set. No attributes of this class are written between setting the marker and
		/// resetting it.
		/// </summary>
		internal override void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "TwoPaneDeleteAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "TwoPaneDeleteAction"));
			}
			element.Initialize();
			base.SaveTo(element);
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes an attribute silently, only when it is non-default and its value is non-null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Builds a new instance and copies the fifteen base action settings through their public
		/// setters.
		/// </summary>
		public SettingsTwoPaneDeleteActionElement Clone()
		{
			SettingsTwoPaneDeleteActionElement newElement = new SettingsTwoPaneDeleteActionElement();
			newElement.Caption = this.Caption;
			newElement.Tooltip = this.Tooltip;
			newElement.Layout = this.Layout;
			newElement.DefaultMode = this.DefaultMode;
			newElement.Image = this.Image;
			newElement.DisabledImage = this.DisabledImage;
			newElement.ImageClass = this.ImageClass;
			newElement.AlternateText = this.AlternateText;
			newElement.ButtonClass = this.ButtonClass;
			newElement.EventKey = this.EventKey;
			newElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			newElement.ShowInExtraSmall = this.ShowInExtraSmall;
			newElement.ShowInSmall = this.ShowInSmall;
			newElement.ShowInMedium = this.ShowInMedium;
			newElement.ShowInLarge = this.ShowInLarge;
			return newElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// There are no children: an empty path gives this object, and any other path throws naming
		/// its first segment.
		/// </summary>
		internal override object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string name = path[0];
			throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Child '{0}' not found in '{1}'.", name, GetType()));
		}

		/// <summary>
		/// Fixed display text, independent of the element's name.
		/// </summary>
		public override string ToString()
		{
			return "Master detail delete";
		}
	}
}

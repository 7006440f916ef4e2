/*
 * Holds the settings of a two-pane action and moves them to and from pattern instance elements of
 * type "TwoPaneAction", relying on the base action element for the shared properties. LoadFrom and
 * SaveTo throw on a null element or one of any other type. Clone copies the action's display and
 * visibility settings into a new instance. GetElement resolves a settings path that can only end
 * at this element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
namespace GarmeLin.GarroTix
{
	public  class SettingsTwoPaneActionElement : SettingsActionElement, IGarroTixSettingsElement
	{
		#region Constructors
		public SettingsTwoPaneActionElement(): base()
		{
			this.Initialize();
		}
		#endregion

		#region Initialize/Load/Save overrides

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// InternalPath is copied before the type check, so it is already taken even when a
		/// wrong-type element then causes an exception.
		/// </summary>
		internal override void LoadFrom(PatternInstanceElement element)
		{
			if (element != null)
			{
				this.InternalPath = element.InternalPath;
				if (element.Type == "TwoPaneAction")
				{
					// Initialize runs before the base load, so loading starts from the initialized
					// state, and the element name is set after it.
					this.Initialize();
					base.LoadFrom(element);
					this.m_ElementName = element.Name;
				}
				else
				{
					throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TwoPaneAction"));
				}
			}
			else
			{
				throw new ArgumentNullException("element");
			}
		}
		
		internal override void SaveTo(PatternInstanceElement element)
		{
			if (element != null)
			{
				if (element.Type == "TwoPaneAction")
				{
					// The target element is initialized before the base writes into it.
					// InternalPath is then read back while the serializing flag is set, and the
					// flag is cleared afterwards.
					element.Initialize();
					base.SaveTo(element);
					element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
					this.InternalPath = element.InternalPath;
					element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
				}
				else
				{
					throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TwoPaneAction"));
				}
			}
			else
			{
				throw new ArgumentNullException("element");
			}
		}

		/// <summary>
		/// Writes a value only when it is not marked default and is not null, and leaves the
		/// element's attribute untouched otherwise.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault)
			{
				if (attValue != null)
				{
					element.Attributes.SilentSetPropertyValue(attName, attValue);
				}
			}
		}
		#endregion

		#region Clone implementation

		/// <summary>
		/// The new element has already run Initialize through its constructor, and InternalPath and
		/// the element name are not copied.
		/// </summary>
		public SettingsTwoPaneActionElement  Clone()
		{
			SettingsTwoPaneActionElement clonedElement  = new SettingsTwoPaneActionElement();
			clonedElement.Caption = this.Caption;
			clonedElement.Tooltip = this.Tooltip;
			clonedElement.Layout = this.Layout;
			clonedElement.DefaultMode = this.DefaultMode;
			clonedElement.Image = this.Image;
			clonedElement.DisabledImage = this.DisabledImage;
			clonedElement.ImageClass = this.ImageClass;
			clonedElement.AlternateText = this.AlternateText;
			clonedElement.ButtonClass = this.ButtonClass;
			clonedElement.EventKey = this.EventKey;
			clonedElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			clonedElement.ShowInExtraSmall = this.ShowInExtraSmall;
			clonedElement.ShowInSmall = this.ShowInSmall;
			clonedElement.ShowInMedium = this.ShowInMedium;
			clonedElement.ShowInLarge = this.ShowInLarge;

			return clonedElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region IGarroTixSettingsElement implementation
		/// <summary>
		/// An empty path means this element. Since it has no children, any remaining segment
		/// throws: for example, ["Grid"] gives "Child 'Grid' not found".
		/// </summary>
		internal override object GetElement(List<String> path)
		{
			IGarroTixSettingsElement patternElement = null;
			if (path.Count == 0)
			{
				patternElement  = this;
			}
			else
			{
				string childQualifier = path[0];
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childQualifier, this.GetType()));
			}
			return patternElement;
		}
		#endregion

		/// <summary>
		/// Returns the element name, which LoadFrom sets from the source element.
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0}", this.ElementName);
		}
	}
}

/*
 * Settings element for a TabularDeleteAction. It adds no values to SettingsActionElement and only
 * ties loading and saving to elements of that type. LoadFrom and SaveTo reject any element whose
 * Type is not exactly TabularDeleteAction, then hand over to the base to read or write the shared
 * action attributes. Clone copies the shared values through the setters, and ToString returns a
 * fixed label instead of the element name.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	//Clase para tabularDeleteAction
	public class SettingsTabularDeleteActionElement : SettingsActionElement, IGarroTixSettingsElement
	{
		public SettingsTabularDeleteActionElement(): base ()
		{
			// The base constructor has already applied the same defaults through the virtual
			// Initialize.
			Initialize();
		}

		/// <summary>
		/// There are no fields of its own, so the defaults are those of SettingsActionElement.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}

		internal override void LoadFrom ( PatternInstanceElement element )
		{
			this.InternalPath = element.InternalPath;
			if ( element == null )
			{
				throw new System.ArgumentNullException ( "element" );
			}
			// Checked before Initialize, so an element of another type leaves the current values
			// untouched apart from InternalPath, which is copied first.
			if ( element.Type != "TabularDeleteAction" )
			{
				throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TabularDeleteAction" ) );
			}
			Initialize ();
			// Reads every shared attribute and resets the fields first, so nothing from an earlier
			// load survives.
			base.LoadFrom(element);
			m_ElementName = element.Name;
		}	


		internal override void SaveTo ( PatternInstanceElement element )
{
	if ( element == null )
	{
		throw new ArgumentNullException ( "element" );
	}
	// The same exact, case-sensitive type check guards saving, so nothing is written to an element
	// of another type.
	if ( element.Type != "TabularDeleteAction" )
	{
		throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TabularDeleteAction" ) );
	}
	element.Initialize ();
	// All attribute values come from the base. This level only copies InternalPath back while the
	// serializing flag is set again.
	base.SaveTo(element);
	element.Attributes.SilentSetPropertyValue ( "PatternInstanceElementIsSerializing", true );
	this.InternalPath = element.InternalPath;
	element.Attributes.SilentResetProperty ( "PatternInstanceElementIsSerializing" );
}
private void SaveAttribute ( PatternInstanceElement element, string attName, object attValue, bool isAttDefault )
{
	if ( !isAttDefault && attValue != null )
	{
		element.Attributes.SilentSetPropertyValue ( attName, attValue );
	}
}
		/// <summary>
		/// Every shared value goes through its setter, so the copy has no default flags left.
		/// ElementName stays "&lt;Unknown&gt;", which ToString here does not use.
		/// </summary>
		public SettingsTabularDeleteActionElement Clone ()
		{
			SettingsTabularDeleteActionElement settingsTabularDeleteActionElement = new SettingsTabularDeleteActionElement ();
			settingsTabularDeleteActionElement.Caption = this.Caption;
			settingsTabularDeleteActionElement.Tooltip = this.Tooltip;
			settingsTabularDeleteActionElement.Layout = this.Layout;
			settingsTabularDeleteActionElement.DefaultMode = this.DefaultMode;
			settingsTabularDeleteActionElement.Image = this.Image;
			settingsTabularDeleteActionElement.DisabledImage = this.DisabledImage;
			settingsTabularDeleteActionElement.ImageClass = this.ImageClass;
			settingsTabularDeleteActionElement.AlternateText = this.AlternateText;
			settingsTabularDeleteActionElement.ButtonClass = this.ButtonClass;
			settingsTabularDeleteActionElement.EventKey = this.EventKey;
			settingsTabularDeleteActionElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			settingsTabularDeleteActionElement.ShowInExtraSmall = this.ShowInExtraSmall;
			settingsTabularDeleteActionElement.ShowInSmall = this.ShowInSmall;
			settingsTabularDeleteActionElement.ShowInMedium = this.ShowInMedium;
			settingsTabularDeleteActionElement.ShowInLarge = this.ShowInLarge;

			return settingsTabularDeleteActionElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone ()
		{
			// Lets a caller holding the interface get a SettingsTabularDeleteActionElement copy.
			return Clone ();
		}

		internal override object GetElement ( List<string> path )
		{
			// Has no children, so a non-empty path throws naming its first segment.
			if ( path.Count == 0 )
			{
				return this;
			}
			string childName = path[0];
			throw new PatternInstanceException ( string.Format ( "Child '{0}' not found in '{1}'.", childName, this.GetType () ) );
		}

		public override string ToString ()
		{
			// The label is the same for every instance, whatever element name was loaded.
			return "Delete in general and parallel";
		}
	}
}

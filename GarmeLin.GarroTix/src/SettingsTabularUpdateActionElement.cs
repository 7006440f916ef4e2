/*
 * Settings element for a TabularUpdateAction, with no values beyond those of
 * SettingsActionElement. Its LoadFrom and SaveTo accept only an element whose Type is exactly
 * TabularUpdateAction and pass the shared action attributes through the base methods. Clone
 * rebuilds the shared values on a new instance through the setters, and ToString returns a fixed
 * label rather than the loaded element name.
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
	//Clase para tabularUpdateAction
	public class SettingsTabularUpdateActionElement : SettingsActionElement, IGarroTixSettingsElement
	{
		public SettingsTabularUpdateActionElement(): base ()
		{
			// The base constructor has already run this override through the virtual Initialize,
			// so this applies the same defaults again.
			Initialize();
		}

		/// <summary>
		/// Adds nothing, so the defaults come entirely from SettingsActionElement.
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
			// A mismatch throws before Initialize, so the loaded values stay as they were, though
			// InternalPath has already been taken from the element.
			if ( element.Type != "TabularUpdateAction" )
			{
				throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TabularUpdateAction" ) );
			}
			Initialize ();
			// The base load resets all shared fields and then reads them, so values from an
			// earlier load do not carry over.
			base.LoadFrom(element);
			m_ElementName = element.Name;
		}	


		internal override void SaveTo ( PatternInstanceElement element )
{
	if ( element == null )
	{
		throw new ArgumentNullException ( "element" );
	}
	// Saving checks the type the same way, so an element of another type gets no attributes
	// written.
	if ( element.Type != "TabularUpdateAction" )
	{
		throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TabularUpdateAction" ) );
	}
	element.Initialize ();
	// Every attribute is written by the base; afterwards this level only records InternalPath with
	// the serializing flag set again.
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
		/// Values go through the setters, so each is marked non-default on the copy and will be
		/// written by its SaveTo unless null.
		/// </summary>
		public SettingsTabularUpdateActionElement Clone ()
		{
			SettingsTabularUpdateActionElement settingsTabularUpdateActionElement = new SettingsTabularUpdateActionElement ();
			settingsTabularUpdateActionElement.Caption = this.Caption;
			settingsTabularUpdateActionElement.Tooltip = this.Tooltip;
			settingsTabularUpdateActionElement.Layout = this.Layout;
			settingsTabularUpdateActionElement.DefaultMode = this.DefaultMode;
			settingsTabularUpdateActionElement.Image = this.Image;
			settingsTabularUpdateActionElement.DisabledImage = this.DisabledImage;
			settingsTabularUpdateActionElement.ImageClass = this.ImageClass;
			settingsTabularUpdateActionElement.AlternateText = this.AlternateText;
			settingsTabularUpdateActionElement.ButtonClass = this.ButtonClass;
			settingsTabularUpdateActionElement.EventKey = this.EventKey;
			settingsTabularUpdateActionElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			settingsTabularUpdateActionElement.ShowInExtraSmall = this.ShowInExtraSmall;
			settingsTabularUpdateActionElement.ShowInSmall = this.ShowInSmall;
			settingsTabularUpdateActionElement.ShowInMedium = this.ShowInMedium;
			settingsTabularUpdateActionElement.ShowInLarge = this.ShowInLarge;

			return settingsTabularUpdateActionElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone ()
		{
			// A call through IGarroTixSettingsElement returns a SettingsTabularUpdateActionElement
			// copy.
			return Clone ();
		}

		internal override object GetElement ( List<string> path )
		{
			// No children exist, so only an empty path resolves, to this object.
			if ( path.Count == 0 )
			{
				return this;
			}
			string childName = path[0];
			throw new PatternInstanceException ( string.Format ( "Child '{0}' not found in '{1}'.", childName, this.GetType () ) );
		}

		public override string ToString ()
		{
			// The same fixed label for every instance, independent of ElementName.
			return "Update in general and parallel";
		}
	}
}

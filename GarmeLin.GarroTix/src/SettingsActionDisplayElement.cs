/*
 * Holds the settings of an action element of type ActionDisplay. It keeps the base action
 * properties and the column width it inherits from SettingsActionWidthElement, and adds one
 * boolean, DefaultModeDA. Each value is paired with a flag that stays true until a setter or a
 * load marks the value non-default. LoadFrom fills the object from a PatternInstanceElement after
 * the base levels have loaded their own values. SaveTo writes only non-default values back, and
 * Clone copies every value through the public setters.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	//Clase para actionDisplay
	public class SettingsActionDisplayElement : SettingsActionWidthElement, IGarroTixSettingsElement
	{
		/// <summary>
		/// Starts as true here, unlike the inherited boolean settings, which all start as false.
		/// </summary>
		private bool m_DefaultModeDA;
		/// <summary>
		/// True after Initialize. It becomes false once the DefaultModeDA setter runs, and on load
		/// it is taken from the element's own default state for that attribute.
		/// </summary>
		private bool m_IsDefaultModeDADefault;
		public SettingsActionDisplayElement(): base ()
		{
			// The base constructor already calls the virtual Initialize, so this call resets every
			// level to its defaults once more.
			Initialize();
		}

		public override void Initialize()
		{
			base.Initialize();
			m_DefaultModeDA = true;
			m_IsDefaultModeDADefault = true;
		}

		public bool DefaultModeDA
		{
			get { return m_DefaultModeDA; }
			set { m_DefaultModeDA = value; m_IsDefaultModeDADefault = false; }
		}

		internal override void LoadFrom ( PatternInstanceElement element )
		{
			this.InternalPath = element.InternalPath;
			if ( element == null )
			{
				throw new System.ArgumentNullException ( "element" );
			}
			// The comparison is exact and case-sensitive, so an element of another type, such as
			// TabularDeleteAction, is rejected before Initialize clears the current values.
			if ( element.Type != "ActionDisplay" )
			{
				throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "ActionDisplay" ) );
			}
			Initialize ();
			// base.LoadFrom calls the virtual Initialize, and that resets DefaultModeDA as well,
			// so this class reads its own attribute only after the base call returns.
			base.LoadFrom(element);
			m_ElementName = element.Name;
			m_DefaultModeDA = element.Attributes.GetPropertyValue<bool> ( "DefaultModeDA" );
			m_IsDefaultModeDADefault = element.Attributes.IsPropertyDefault ( "DefaultModeDA" );
		}	


		internal override void SaveTo ( PatternInstanceElement element )
{
	if ( element == null )
	{
		throw new ArgumentNullException ( "element" );
	}
	if ( element.Type != "ActionDisplay" )
	{
		throw new PatternInstanceException ( string.Format ( "Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "ActionDisplay" ) );
	}
	element.Initialize ();
	base.SaveTo(element);
	// base.SaveTo resets the serializing flag when it finishes, so the flag is set again around
	// the one attribute this level adds.
	element.Attributes.SilentSetPropertyValue ( "PatternInstanceElementIsSerializing", true );
	SaveAttribute ( element, "DefaultModeDA",  m_DefaultModeDA, m_IsDefaultModeDADefault );
	this.InternalPath = element.InternalPath;
	element.Attributes.SilentResetProperty ( "PatternInstanceElementIsSerializing" );
}
/// <summary>
/// A boxed bool is never null, so DefaultModeDA is written whenever its flag is false and skipped
/// while it is still the default.
/// </summary>
private void SaveAttribute ( PatternInstanceElement element, string attName, object attValue, bool isAttDefault )
{
	if ( !isAttDefault && attValue != null )
	{
		element.Attributes.SilentSetPropertyValue ( attName, attValue );
	}
}
		public SettingsActionDisplayElement Clone ()
		{
			// Only the settable values are copied. The copy keeps ElementName "<Unknown>", no
			// Parent and no InternalPath.
			SettingsActionDisplayElement settingsActionDisplayElement = new SettingsActionDisplayElement ();
			settingsActionDisplayElement.Caption = this.Caption;
			settingsActionDisplayElement.Tooltip = this.Tooltip;
			settingsActionDisplayElement.Layout = this.Layout;
			settingsActionDisplayElement.DefaultMode = this.DefaultMode;
			settingsActionDisplayElement.Image = this.Image;
			settingsActionDisplayElement.DisabledImage = this.DisabledImage;
			settingsActionDisplayElement.ImageClass = this.ImageClass;
			settingsActionDisplayElement.AlternateText = this.AlternateText;
			settingsActionDisplayElement.ButtonClass = this.ButtonClass;
			settingsActionDisplayElement.EventKey = this.EventKey;
			settingsActionDisplayElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			settingsActionDisplayElement.ShowInExtraSmall = this.ShowInExtraSmall;
			settingsActionDisplayElement.ShowInSmall = this.ShowInSmall;
			settingsActionDisplayElement.ShowInMedium = this.ShowInMedium;
			settingsActionDisplayElement.ShowInLarge = this.ShowInLarge;
			settingsActionDisplayElement.ColumnWidth = this.ColumnWidth;
			// The setter marks DefaultModeDA non-default on the copy even when it is default here,
			// so a later SaveTo of the clone writes it.
			settingsActionDisplayElement.DefaultModeDA = this.DefaultModeDA;

			return settingsActionDisplayElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone ()
		{
			// This class lists the interface again, so a call through IGarroTixSettingsElement
			// reaches this Clone and returns a full SettingsActionDisplayElement.
			return Clone ();
		}

		internal override object GetElement ( List<string> path )
		{
			// ActionDisplay has no child elements, so only an empty path resolves, and it resolves
			// to this object.
			if ( path.Count == 0 )
			{
				return this;
			}
			string childName = path[0];
			throw new PatternInstanceException ( string.Format ( "Child '{0}' not found in '{1}'.", childName, this.GetType () ) );
		}

		public override string ToString ()
		{
			return string.Format ( CultureInfo.CurrentCulture, "{0}", this.ElementName );
		}
	}
}

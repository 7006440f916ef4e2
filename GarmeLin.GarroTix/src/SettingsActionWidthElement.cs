/*
 * Adds one integer setting, ColumnWidth, to the action settings of SettingsActionElement, and
 * serves as the base for SettingsActionDisplayElement. ColumnWidth starts at 0 with its default
 * flag set. LoadFrom reads it from the columnWidth attribute after the base level has loaded, and
 * SaveTo writes it after the base attributes only once it is no longer default. This level does
 * not check the element's Type, so it loads from and saves to an element of any type.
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
	//Clase base para actionWidth
	public class SettingsActionWidthElement : SettingsActionElement, IGarroTixSettingsElement
	{
		private int m_ColumnWidth;
		/// <summary>
		/// True until the setter runs or a load finds columnWidth set on the element.
		/// </summary>
		private bool m_IsColumnWidthDefault;
		public SettingsActionWidthElement(): base  ()
		{
			// The base constructor has already run the virtual Initialize, so this call resets
			// every level to its defaults again.
			Initialize();
		}

		public override void Initialize()
		{
			base.Initialize();
			m_ColumnWidth = 0;
			m_IsColumnWidthDefault = true;
		}

		public int ColumnWidth
		{
			get { return m_ColumnWidth; }
			set { m_ColumnWidth = value; m_IsColumnWidthDefault = false; }
		}

		internal override void LoadFrom ( PatternInstanceElement element )
		{
			this.InternalPath = element.InternalPath;
			if ( element == null )
			{
				throw new System.ArgumentNullException ( "element" );
			}
			Initialize ();
			// The base load resets ColumnWidth through the virtual Initialize, so columnWidth must
			// be read after this call.
			base.LoadFrom(element);
			m_ElementName = element.Name;
			m_ColumnWidth = element.Attributes.GetPropertyValue<int> ( "columnWidth" );
			m_IsColumnWidthDefault = element.Attributes.IsPropertyDefault ( "columnWidth" );
		}	


		internal override void SaveTo ( PatternInstanceElement element )
{
	if ( element == null )
	{
		throw new ArgumentNullException ( "element" );
	}
	element.Initialize ();
	base.SaveTo(element);
	// base.SaveTo resets the serializing flag at its end, so it is set again for the columnWidth
	// write.
	element.Attributes.SilentSetPropertyValue ( "PatternInstanceElementIsSerializing", true );
	// The int is boxed and never null, so it is written whenever the flag is false. An explicitly
	// set 0 is saved, while the initial 0 is not.
	SaveAttribute ( element, "columnWidth",  m_ColumnWidth, m_IsColumnWidthDefault );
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
		/// Copies the base values and ColumnWidth through the setters, which marks all of them
		/// non-default on the copy.
		/// </summary>
		public SettingsActionWidthElement Clone ()
		{
			SettingsActionWidthElement settingsActionWidthElement = new SettingsActionWidthElement ();
			settingsActionWidthElement.Caption = this.Caption;
			settingsActionWidthElement.Tooltip = this.Tooltip;
			settingsActionWidthElement.Layout = this.Layout;
			settingsActionWidthElement.DefaultMode = this.DefaultMode;
			settingsActionWidthElement.Image = this.Image;
			settingsActionWidthElement.DisabledImage = this.DisabledImage;
			settingsActionWidthElement.ImageClass = this.ImageClass;
			settingsActionWidthElement.AlternateText = this.AlternateText;
			settingsActionWidthElement.ButtonClass = this.ButtonClass;
			settingsActionWidthElement.EventKey = this.EventKey;
			settingsActionWidthElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			settingsActionWidthElement.ShowInExtraSmall = this.ShowInExtraSmall;
			settingsActionWidthElement.ShowInSmall = this.ShowInSmall;
			settingsActionWidthElement.ShowInMedium = this.ShowInMedium;
			settingsActionWidthElement.ShowInLarge = this.ShowInLarge;
			settingsActionWidthElement.ColumnWidth = this.ColumnWidth;

			return settingsActionWidthElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone ()
		{
			// Through the interface this returns a SettingsActionWidthElement, not a base-level
			// copy.
			return Clone ();
		}

		internal override object GetElement ( List<string> path )
		{
			// As in the base class, only an empty path resolves; any name in the path throws.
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

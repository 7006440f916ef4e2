/*
 * Base for the action settings elements. It keeps each action property (caption, tooltip, layout,
 * images, class names, event key, per-size visibility and more) beside a flag that records whether
 * the value is still the default. Initialize sets every value and flag to its default, each setter
 * clears its flag, and LoadFrom reads values and flags from a PatternInstanceElement's attributes.
 * SaveTo writes back only the values whose flag is false. Images are held as a KBObjectReference
 * and turned into the Image object and its name on first read, through the Settings reached via
 * Parent.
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
	//Clase base para action
	public class SettingsActionElement : IGarroTixSettingsElement
	{
		/// <summary>
		/// Protected so that subclasses can set it again after their own load. It stays
		/// "&lt;Unknown&gt;" until LoadFrom copies the element name, and ToString returns it.
		/// </summary>
		protected string m_ElementName;
		private string m_Caption;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field above it. It is true after Initialize and
		/// false once the matching setter runs, and on load it is taken from the element's default
		/// state for that attribute.
		/// </summary>
		private bool m_IsCaptionDefault;
		private string m_Tooltip;
		private bool m_IsTooltipDefault;
		private string m_Layout;
		private bool m_IsLayoutDefault;
		private bool m_DefaultMode;
		private bool m_IsDefaultModeDefault;
		private Image m_Image; 	 	
		/// <summary>
		/// The image is kept three ways: the reference, the resolved Image and its cached name.
		/// Only the reference is read by LoadFrom and written by SaveTo.
		/// </summary>
		private KBObjectReference m_ImageReference;	
		private string m_ImageName;
		private bool m_IsImageDefault;
		private Image m_DisabledImage; 	 	
		private KBObjectReference m_DisabledImageReference;	
		private string m_DisabledImageName;
		private bool m_IsDisabledImageDefault;
		private string m_ImageClass;
		private bool m_IsImageClassDefault;
		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;
		private string m_ButtonClass;
		private bool m_IsButtonClassDefault;
		private string m_EventKey;
		private bool m_IsEventKeyDefault;
		private bool m_ShowActionOnlyIfAvailable;
		private bool m_IsShowActionOnlyIfAvailableDefault;
		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;
		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;
		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;
		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;
		/// <summary>
		/// Set by owning code through the internal setter. Settings and the lazy image getters
		/// depend on it.
		/// </summary>
		private SettingsStandardActionsElement m_Parent; 
		private string m_InternalPath;
		public SettingsActionElement()
		{
			// Initialize is virtual, so a subclass override runs here before that subclass's own
			// constructor body does.
			Initialize();
		}

		/// <summary>
		/// Overrides call this first and then set their own defaults, so one call restores every
		/// level of the hierarchy.
		/// </summary>
		public virtual void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Caption = "";
			m_IsCaptionDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			// Layout starts as LayoutValue.Bottom and EventKey as EventKeyValue.None. The other
			// strings start empty and the image fields null.
			m_Layout = LayoutValue.Bottom;
			m_IsLayoutDefault = true;
			m_DefaultMode = false;
			m_IsDefaultModeDefault = true;
			m_Image = null; 	
			m_ImageReference = null;
			m_ImageName = null;
			m_IsImageDefault = true;
			m_DisabledImage = null; 	
			m_DisabledImageReference = null;
			m_DisabledImageName = null;
			m_IsDisabledImageDefault = true;
			m_ImageClass = "";
			m_IsImageClassDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			m_ButtonClass = "";
			m_IsButtonClassDefault = true;
			m_EventKey = EventKeyValue.None;
			m_IsEventKeyDefault = true;
			m_ShowActionOnlyIfAvailable = false;
			m_IsShowActionOnlyIfAvailableDefault = true;
			m_ShowInExtraSmall = false;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = false;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = false;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = false;
			m_IsShowInLargeDefault = true;
		}

		public GarroTixSettings Settings
		{
			// Delegates to the parent's Settings, so it throws a NullReferenceException while
			// Parent is null.
			get { return ( ( IGarroTixSettingsElement ) Parent ).Settings; }
		}

		public SettingsStandardActionsElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return Parent; }
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Caption
		{
			get { return m_Caption; }
			// As with every setter here, assigning even the current value clears the default flag,
			// which makes SaveTo write the value.
			set { m_Caption = value; m_IsCaptionDefault = false; }
		}

		public string Tooltip
		{
			get { return m_Tooltip; }
			set { m_Tooltip = value; m_IsTooltipDefault = false; }
		}

		public string Layout
		{
			get { return m_Layout; }
			set { m_Layout = value; m_IsLayoutDefault = false; }
		}

		/// <summary>
		/// Names the layout strings the code knows. The Layout property does not check values
		/// against them and accepts any string.
		/// </summary>
		public static class LayoutValue
		{
			public const string Bottom = "Bottom";
			public const string Top = "Top";
			public const string TopRight = "Top (Right)";
			public const string TopLeft = "Top (Left)";
			public const string InGrid = "InGrid";
			public const string GridAssociatedLeft = "Grid-Associated (Left)";
			public const string GridAssociatedRight = "Grid-Associated (Right)";
			public const string DownloadsSection = "Downloads Section";
			
		}

		public bool DefaultMode
		{
			get { return m_DefaultMode; }
			set { m_DefaultMode = value; m_IsDefaultModeDefault = false; }
		}

		public Image Image
		{
			get
			{
				// Resolves the reference against Settings.Model only while no Image is cached. The
				// result is stored, so later reads do not touch the model.
				if (m_Image == null && m_ImageReference != null)
				{
					m_Image = (Image) m_ImageReference.GetKBObject(Settings.Model);
				}
				return m_Image;
			}
			set
			{
				m_Image = value;
				// Setting null also clears the reference and the name. SaveTo then skips
				// ImageReference because its value is null, even though the default flag is now
				// false.
				m_ImageReference = (value != null) ? new KBObjectReference(value) : null;
				m_ImageName = (value != null) ? value.Name : null;
				m_IsImageDefault = false;
			}
		}

		public string ImageName
		{
			get 
			{ 
				// When the setter supplied no name, the name is looked up once from the reference
				// and cached. With neither a name nor a reference the result is null.
				if ( m_ImageName == null && m_ImageReference != null)
				{
					m_ImageName = m_ImageReference.GetName(Settings.Model);
				}
				return m_ImageName; 
			}
		}

		public Image DisabledImage
		{
			get
			{
				if (m_DisabledImage == null && m_DisabledImageReference != null)
				{
					m_DisabledImage = (Image) m_DisabledImageReference.GetKBObject(Settings.Model);
				}
				return m_DisabledImage;
			}
			set
			{
				m_DisabledImage = value;
				m_DisabledImageReference = (value != null) ? new KBObjectReference(value) : null;
				m_DisabledImageName = (value != null) ? value.Name : null;
				m_IsDisabledImageDefault = false;
			}
		}

		public string DisabledImageName
		{
			get 
			{ 
				if ( m_DisabledImageName == null && m_DisabledImageReference != null)
				{
					m_DisabledImageName = m_DisabledImageReference.GetName(Settings.Model);
				}
				return m_DisabledImageName; 
			}
		}

		public string ImageClass
		{
			get { return m_ImageClass; }
			set { m_ImageClass = value; m_IsImageClassDefault = false; }
		}

		public string AlternateText
		{
			get { return m_AlternateText; }
			set { m_AlternateText = value; m_IsAlternateTextDefault = false; }
		}

		public string ButtonClass
		{
			get { return m_ButtonClass; }
			set { m_ButtonClass = value; m_IsButtonClassDefault = false; }
		}

		/// <summary>
		/// The key names the code knows. None is the default, and ActualEventKey maps it to an
		/// empty string.
		/// </summary>
		public static class EventKeyValue
		{
			public const string None = "none";
			public const string F2 = "F2";
			public const string F7 = "F7";
			public const string F8 = "F8";
			public const string F9 = "F9";
			public const string F12 = "F12";
		}

		public string EventKey
		{
			get { return m_EventKey; }
			set { m_EventKey = value; m_IsEventKeyDefault = false; }
		}

		public bool ShowActionOnlyIfAvailable
		{
			get { return m_ShowActionOnlyIfAvailable; }
			set { m_ShowActionOnlyIfAvailable = value; m_IsShowActionOnlyIfAvailableDefault = false; }
		}

		public bool ShowInExtraSmall
		{
			get { return m_ShowInExtraSmall; }
			set { m_ShowInExtraSmall = value; m_IsShowInExtraSmallDefault = false; }
		}

		public bool ShowInSmall
		{
			get { return m_ShowInSmall; }
			set { m_ShowInSmall = value; m_IsShowInSmallDefault = false; }
		}

		public bool ShowInMedium
		{
			get { return m_ShowInMedium; }
			set { m_ShowInMedium = value; m_IsShowInMediumDefault = false; }
		}

		public bool ShowInLarge
		{
			get { return m_ShowInLarge; }
			set { m_ShowInLarge = value; m_IsShowInLargeDefault = false; }
		}

		/// <summary>
		/// Copied from the element on both load and save.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		internal virtual void LoadFrom ( PatternInstanceElement element )
		{
			this.InternalPath = element.InternalPath;
			if ( element == null )
			{
				throw new System.ArgumentNullException ( "element" );
			}
			// Initialize runs first, so every field is back at its default before any attribute is
			// read. Because it is virtual, a subclass's own fields are reset here too.
			Initialize ();
			m_ElementName = element.Name;
			m_Caption = element.Attributes.GetPropertyValue<string> ( "Caption" );
			m_IsCaptionDefault = element.Attributes.IsPropertyDefault ( "Caption" );
			m_Tooltip = element.Attributes.GetPropertyValue<string> ( "Tooltip" );
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault ( "Tooltip" );
			// Some attribute names are lower camel case (layout, eventKey and the show... flags),
			// and SaveTo writes the same spellings.
			m_Layout = element.Attributes.GetPropertyValue<string> ( "layout" );
			m_IsLayoutDefault = element.Attributes.IsPropertyDefault ( "layout" );
			m_DefaultMode = element.Attributes.GetPropertyValue<bool> ( "DefaultMode" );
			m_IsDefaultModeDefault = element.Attributes.IsPropertyDefault ( "DefaultMode" );


			// Only the reference is loaded. m_Image and m_ImageName stay null and are resolved
			// from the reference on the first read of Image or ImageName.
			m_ImageReference =  element.Attributes.GetPropertyValue<KBObjectReference> ( "ImageReference" );
			m_IsImageDefault = element.Attributes.IsPropertyDefault ( "Image" );


			m_DisabledImageReference =  element.Attributes.GetPropertyValue<KBObjectReference> ( "DisabledImageReference" );
			m_IsDisabledImageDefault = element.Attributes.IsPropertyDefault ( "DisabledImage" );
			m_ImageClass = element.Attributes.GetPropertyValue<string> ( "ImageClass" );
			m_IsImageClassDefault = element.Attributes.IsPropertyDefault ( "ImageClass" );
			m_AlternateText = element.Attributes.GetPropertyValue<string> ( "AlternateText" );
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault ( "AlternateText" );
			m_ButtonClass = element.Attributes.GetPropertyValue<string> ( "ButtonClass" );
			m_IsButtonClassDefault = element.Attributes.IsPropertyDefault ( "ButtonClass" );
			m_EventKey = element.Attributes.GetPropertyValue<string> ( "eventKey" );
			m_IsEventKeyDefault = element.Attributes.IsPropertyDefault ( "eventKey" );
			m_ShowActionOnlyIfAvailable = element.Attributes.GetPropertyValue<bool> ( "showActionOnlyIfAvailable" );
			m_IsShowActionOnlyIfAvailableDefault = element.Attributes.IsPropertyDefault ( "showActionOnlyIfAvailable" );
			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool> ( "showInExtraSmall" );
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault ( "showInExtraSmall" );
			m_ShowInSmall = element.Attributes.GetPropertyValue<bool> ( "showInSmall" );
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault ( "showInSmall" );
			m_ShowInMedium = element.Attributes.GetPropertyValue<bool> ( "showInMedium" );
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault ( "showInMedium" );
			m_ShowInLarge = element.Attributes.GetPropertyValue<bool> ( "showInLarge" );
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault ( "showInLarge" );
		}	


		/// <summary>
		/// Writes attributes under the same names LoadFrom reads, skipping any value still flagged
		/// default.
		/// </summary>
		internal virtual void SaveTo ( PatternInstanceElement element )
{
	if ( element == null )
	{
		throw new ArgumentNullException ( "element" );
	}
	element.Initialize ();
	// The serializing flag is set silently before the attributes are written and reset after them,
	// so every write happens with it on.
	element.Attributes.SilentSetPropertyValue ( "PatternInstanceElementIsSerializing", true );
	SaveAttribute ( element, "Caption",  m_Caption, m_IsCaptionDefault );
	SaveAttribute ( element, "Tooltip",  m_Tooltip, m_IsTooltipDefault );
	SaveAttribute ( element, "layout",  m_Layout, m_IsLayoutDefault );
	SaveAttribute ( element, "DefaultMode",  m_DefaultMode, m_IsDefaultModeDefault );
	// The image is saved as its reference, not as the Image object, which matches what LoadFrom
	// reads back.
	SaveAttribute ( element, "ImageReference",  m_ImageReference, m_IsImageDefault );
	SaveAttribute ( element, "DisabledImageReference",  m_DisabledImageReference, m_IsDisabledImageDefault );
	SaveAttribute ( element, "ImageClass",  m_ImageClass, m_IsImageClassDefault );
	SaveAttribute ( element, "AlternateText",  m_AlternateText, m_IsAlternateTextDefault );
	SaveAttribute ( element, "ButtonClass",  m_ButtonClass, m_IsButtonClassDefault );
	SaveAttribute ( element, "eventKey",  m_EventKey, m_IsEventKeyDefault );
	SaveAttribute ( element, "showActionOnlyIfAvailable",  m_ShowActionOnlyIfAvailable, m_IsShowActionOnlyIfAvailableDefault );
	SaveAttribute ( element, "showInExtraSmall",  m_ShowInExtraSmall, m_IsShowInExtraSmallDefault );
	SaveAttribute ( element, "showInSmall",  m_ShowInSmall, m_IsShowInSmallDefault );
	SaveAttribute ( element, "showInMedium",  m_ShowInMedium, m_IsShowInMediumDefault );
	SaveAttribute ( element, "showInLarge",  m_ShowInLarge, m_IsShowInLargeDefault );
	// Taken from the element just written, so InternalPath matches the element this object was
	// last saved to.
	this.InternalPath = element.InternalPath;
	element.Attributes.SilentResetProperty ( "PatternInstanceElementIsSerializing" );
}
/// <summary>
/// A value is written only when its flag is false and it is not null. A boxed bool is never null,
/// so a boolean is written whenever it was loaded as non-default or set. A null string or reference
/// is skipped.
/// </summary>
private void SaveAttribute ( PatternInstanceElement element, string attName, object attValue, bool isAttDefault )
{
	if ( !isAttDefault && attValue != null )
	{
		element.Attributes.SilentSetPropertyValue ( attName, attValue );
	}
}
		/// <summary>
		/// Each value passes through its public setter, so every copied property becomes
		/// non-default on the copy even when it was default here. ElementName, Parent and
		/// InternalPath are not copied.
		/// </summary>
		public SettingsActionElement Clone ()
		{
			SettingsActionElement settingsActionElement = new SettingsActionElement ();
			settingsActionElement.Caption = this.Caption;
			settingsActionElement.Tooltip = this.Tooltip;
			settingsActionElement.Layout = this.Layout;
			settingsActionElement.DefaultMode = this.DefaultMode;
			// Reading this.Image may resolve the reference through Settings. Cloning an element
			// whose image was only loaded as a reference therefore needs Parent to be set.
			settingsActionElement.Image = this.Image;
			settingsActionElement.DisabledImage = this.DisabledImage;
			settingsActionElement.ImageClass = this.ImageClass;
			settingsActionElement.AlternateText = this.AlternateText;
			settingsActionElement.ButtonClass = this.ButtonClass;
			settingsActionElement.EventKey = this.EventKey;
			settingsActionElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			settingsActionElement.ShowInExtraSmall = this.ShowInExtraSmall;
			settingsActionElement.ShowInSmall = this.ShowInSmall;
			settingsActionElement.ShowInMedium = this.ShowInMedium;
			settingsActionElement.ShowInLarge = this.ShowInLarge;

			return settingsActionElement;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone ()
		{
			// Returns this class's own Clone when the element is used through the interface.
			return Clone ();
		}

		internal virtual object GetElement ( List<string> path )
		{
			// Action elements have no children. An empty path returns this object, and any other
			// path throws with its first segment, e.g. a path of "Save" gives "Child 'Save' not
			// found in 'GarmeLin.GarroTix.SettingsActionElement'.".
			if ( path.Count == 0 )
			{
				return this;
			}
			string childName = path[0];
			throw new PatternInstanceException ( string.Format ( "Child '{0}' not found in '{1}'.", childName, this.GetType () ) );
		}

		public override string ToString ()
		{
			// Gives "<Unknown>" until LoadFrom has run.
			return string.Format ( CultureInfo.CurrentCulture, "{0}", this.ElementName );
		}
        public string ActualEventKey
        {
            get
            {
                // Compares with "none" ignoring case, so "NONE" gives an empty string while "F2"
                // is returned unchanged.
                return EventKey.Equals(SettingsActionElement.EventKeyValue.None, StringComparison.InvariantCultureIgnoreCase) ? string.Empty : EventKey;
            }
        }
	}
}

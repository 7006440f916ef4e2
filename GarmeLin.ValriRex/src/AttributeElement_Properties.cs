/*
 * Holds the persisted settings of one attribute element of a pattern instance and moves them to
 * and from a PatternInstanceElement. LoadFrom resets everything with Initialize, reads each
 * property value together with its default flag, builds the link, popOver and controlInfo
 * children, and then lets OnLoadedFrom fill the base class settings. SaveTo clears the target,
 * writes only non-default values through SaveAttribute and adds one child for each sub-element
 * that is present. Clone copies through the public setters, and GetElement follows a path of child
 * expressions down to a sub-element. The lazy attribute lookup and Instance both need Parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.ValriRex.Editor;
using Artech.Genexus.Common.Helpers;

namespace GarmeLin.ValriRex
{
	public partial class AttributeElement : CommonAttribute
	{
		#region Fields

		/// <summary>
		/// Every setting is stored as a value plus an Is...Default flag. Public setters clear the
		/// flag, and SaveTo writes only settings whose flag is false.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// Cached attribute object. After LoadFrom it stays null until the Attribute getter
		/// resolves m_AttributeReference.
		/// </summary>
		private Artech.Genexus.Common.Objects.Attribute m_Attribute;
		/// <summary>
		/// The persisted form of the attribute; this is what SaveTo writes and LoadFrom reads.
		/// </summary>
		private KBObjectReference m_AttributeReference;
		/// <summary>
		/// True until Attribute is assigned or a non-default flag is loaded; SaveTo skips the
		/// reference while it is true.
		/// </summary>
		private bool m_IsAttributeDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private bool m_Visible;
		private bool m_IsVisibleDefault;
		private bool m_ReadOnly;
		private bool m_IsReadOnlyDefault;
		private string m_InviteMessage;
		private bool m_IsInviteMessageDefault;
		private string m_Tooltip;
		private bool m_IsTooltipDefault;
		private string m_LeftText;
		private bool m_IsLeftTextDefault;
		private string m_RightText;
		private bool m_IsRightTextDefault;
		private string m_ContextualHelpValue;
		private bool m_IsContextualHelpValueDefault;
		private bool m_GenerateSeparatePromptImage;
		private bool m_IsGenerateSeparatePromptImageDefault;
		private string m_Format;
		private bool m_IsFormatDefault;
		private int m_MaxNumbersOfLines;
		private bool m_IsMaxNumbersOfLinesDefault;
		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;
		private string m_HorizontalAlignment;
		private bool m_IsHorizontalAlignmentDefault;
		private bool m_Autolink;
		private bool m_IsAutolinkDefault;
		private bool m_AutomaticSummaryPopOver;
		private bool m_IsAutomaticSummaryPopOverDefault;
		/// <summary>
		/// Required alone does not make the attribute required; IsRequired also asks the resolver
		/// about the parent transaction.
		/// </summary>
		private bool m_Required;
		private bool m_IsRequiredDefault;
		private string m_RequiredMessage;
		private bool m_IsRequiredMessageDefault;
		private bool m_RequiredRuleOnlyForWeb;
		private bool m_IsRequiredRuleOnlyForWebDefault;
		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;
		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		private string m_DescriptionThemeClass;
		private bool m_IsDescriptionThemeClassDefault;
		/// <summary>
		/// Held as text and turned into Display_Enum only when GetDisplay is called.
		/// </summary>
		private string m_Display;
		private bool m_IsDisplayDefault;
		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;
		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;
		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;
		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;
		private bool m_ReturnOnClick;
		private bool m_IsReturnOnClickDefault;

		// Subelements
		private LinkElement m_Link;
		private PopOverElement m_PopOver;
		private ControlInfoElement m_ControlInfo;

		// Owning element
		private IValriRexInstanceElement m_Parent;

		#endregion
		#region Constructors and initialization

		public AttributeElement()
		{
			// Every setting starts at its default value with its default flag set.
			Initialize();
		}

		public AttributeElement(Artech.Genexus.Common.Objects.Attribute attribute)
		{
			// Initialize runs first so the attribute assignment below is not undone by the reset.
			Initialize();
			// Assigning through the setter clears m_IsAttributeDefault, so the reference of an
			// element built this way is written on save.
			this.Attribute = attribute;
		}

		/// <summary>
		/// Resets every setting to its default and marks it as default. LoadFrom calls this before
		/// reading, so values left over from an earlier load never survive.
		/// </summary>
		public void Initialize()
		{
			// "<Unknown>" remains the element name until LoadFrom copies the stored element's
			// name.
			this.m_ElementName = "<Unknown>";
			this.m_Attribute = null;
			this.m_AttributeReference = null;
			this.m_IsAttributeDefault = true;
			// Strings default to empty rather than null, so a fresh element's string getters
			// return "". After LoadFrom they hold whatever GetPropertyValue returned.
			this.m_Description = "";
			this.m_IsDescriptionDefault = true;
			// Visible, Autolink, AutomaticSummaryPopOver and the four ShowIn flags default to
			// true; every other boolean defaults to false.
			this.m_Visible = true;
			this.m_IsVisibleDefault = true;
			this.m_ReadOnly = false;
			this.m_IsReadOnlyDefault = true;
			this.m_InviteMessage = "";
			this.m_IsInviteMessageDefault = true;
			this.m_Tooltip = "";
			this.m_IsTooltipDefault = true;
			this.m_LeftText = "";
			this.m_IsLeftTextDefault = true;
			this.m_RightText = "";
			this.m_IsRightTextDefault = true;
			this.m_ContextualHelpValue = "";
			this.m_IsContextualHelpValueDefault = true;
			this.m_GenerateSeparatePromptImage = false;
			this.m_IsGenerateSeparatePromptImageDefault = true;
			// "<default>" matches FormatValue.Default; likewise HorizontalAlignment's "<default>"
			// and Display's "Inline" match their value classes below.
			this.m_Format = "<default>";
			this.m_IsFormatDefault = true;
			this.m_MaxNumbersOfLines = 0;
			this.m_IsMaxNumbersOfLinesDefault = true;
			this.m_AlternateText = "";
			this.m_IsAlternateTextDefault = true;
			this.m_HorizontalAlignment = "<default>";
			this.m_IsHorizontalAlignmentDefault = true;
			this.m_Autolink = true;
			this.m_IsAutolinkDefault = true;
			this.m_AutomaticSummaryPopOver = true;
			this.m_IsAutomaticSummaryPopOverDefault = true;
			this.m_Required = false;
			this.m_IsRequiredDefault = true;
			this.m_RequiredMessage = "";
			this.m_IsRequiredMessageDefault = true;
			this.m_RequiredRuleOnlyForWeb = false;
			this.m_IsRequiredRuleOnlyForWebDefault = true;
			this.m_DatePicker = false;
			this.m_IsDatePickerDefault = true;
			this.m_DisplayFlat = false;
			this.m_IsDisplayFlatDefault = true;
			this.m_ThemeClass = "";
			this.m_IsThemeClassDefault = true;
			this.m_DescriptionThemeClass = "";
			this.m_IsDescriptionThemeClassDefault = true;
			this.m_Display = "Inline";
			this.m_IsDisplayDefault = true;
			this.m_ShowInExtraSmall = true;
			this.m_IsShowInExtraSmallDefault = true;
			this.m_ShowInSmall = true;
			this.m_IsShowInSmallDefault = true;
			this.m_ShowInMedium = true;
			this.m_IsShowInMediumDefault = true;
			this.m_ShowInLarge = true;
			this.m_IsShowInLargeDefault = true;
			this.m_ReturnOnClick = false;
			this.m_IsReturnOnClickDefault = true;
			// Sub-elements start absent; SaveTo writes no child for a null one and Clone copies
			// none.
			this.m_Link = null;
			this.m_PopOver = null;
			this.m_ControlInfo = null;
		}

		#endregion
		#region Instance property -  Reference to the owning Pattern Instance

		/// <summary>
		/// This throws if Parent is null, so the element must be attached before any
		/// model-dependent member is used. The explicit interface version below returns null
		/// instead.
		/// </summary>
		public ValriRexInstance Instance
		{
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get { return Parent?.Instance; }
		}

		public TData GetInstance<TData>() where TData : class
		{
			// The cast through object lets any reference type be requested. It throws
			// InvalidCastException unless the instance is a TData, and it throws like Instance
			// when Parent is null.
			return (TData)(object)Instance;
		}

		#endregion
		
		#region Parent property

		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			// LoadFrom and Clone do not set Parent, so a loaded or cloned element stays detached
			// until its owner assigns it.
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Both explicit Parent implementations return the same field, typed as the interface each
		/// one asks for.
		/// </summary>
		IValriRexInstanceElement IValriRexInstanceElement.Parent { get { return this.Parent; } }

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			// Returns the typed clone through the interface; like any clone it has no Parent.
			return this.Clone();
		}
		#endregion
		#region Element name

		internal string ElementName
		{
			// Holds the stored element's name after LoadFrom and "<Unknown>" otherwise. SaveTo
			// does not write it and Clone does not copy it, so a clone reports "<Unknown>".
			get { return this.m_ElementName; }
		}

		#endregion

		#region Attribute (Type KBObjectReference)

		/// <summary>
		/// The attribute is resolved lazily from the stored reference and cached. After LoadFrom,
		/// only the reference is set until the first read, which needs Instance and therefore
		/// Parent.
		/// </summary>
		public Artech.Genexus.Common.Objects.Attribute Attribute
		{
			get
			{
				// Once it succeeds, the lookup is not repeated for the same reference; a reference
				// that resolves to null is looked up again on every read.
				if(m_Attribute == null && this.m_AttributeReference != null)
				{
					// Throws InvalidCastException if the reference points to a KB object that is
					// not an Attribute.
					this.m_Attribute = (Artech.Genexus.Common.Objects.Attribute)this.m_AttributeReference.GetKBObject(this.Instance.Model);
				}
				return this.m_Attribute;
			}
			set
			{
				this.m_Attribute = value;
				// Assigning an attribute keeps the object and its reference in sync, and assigning
				// null clears both.
				this.m_AttributeReference = this.m_Attribute != null ? new KBObjectReference(this.m_Attribute) : null;
				// Even assigning null marks the attribute as non-default, but SaveAttribute skips
				// null values, so nothing is written for it.
				this.m_IsAttributeDefault = false;
			}
		}

		public string AttributeName
		{
			get
			{
				// Reading the name can trigger the lazy lookup, so an element loaded with only a
				// reference needs Parent before its name is read.
				return (this.Attribute != null) ? this.Attribute.Name : default(string);
			}
		}

		#endregion

		#region Description (Type String)

		public string Description
		{
			get { return this.m_Description; }
			set
			{
				// Like every setter in this class, assigning any value, even the current default,
				// clears the default flag so that SaveTo writes the value.
				this.m_Description = value;
				this.m_IsDescriptionDefault = false;
			}
		}

		#endregion

		#region Visible (Type Boolean)

		public bool Visible
		{
			get { return this.m_Visible; }
			set
			{
				this.m_Visible = value;
				this.m_IsVisibleDefault = false;
			}
		}

		#endregion

		#region ReadOnly (Type Boolean)

		public bool ReadOnly
		{
			get { return this.m_ReadOnly; }
			set
			{
				this.m_ReadOnly = value;
				this.m_IsReadOnlyDefault = false;
			}
		}

		#endregion

		#region InviteMessage (Type String)

		public string InviteMessage
		{
			get { return this.m_InviteMessage; }
			set
			{
				this.m_InviteMessage = value;
				this.m_IsInviteMessageDefault = false;
			}
		}

		#endregion

		#region Tooltip (Type String)

		public string Tooltip
		{
			get { return this.m_Tooltip; }
			set
			{
				this.m_Tooltip = value;
				this.m_IsTooltipDefault = false;
			}
		}

		#endregion

		#region LeftText (Type String)

		public string LeftText
		{
			get { return this.m_LeftText; }
			set
			{
				this.m_LeftText = value;
				this.m_IsLeftTextDefault = false;
			}
		}

		#endregion

		#region RightText (Type String)

		public string RightText
		{
			get { return this.m_RightText; }
			set
			{
				this.m_RightText = value;
				this.m_IsRightTextDefault = false;
			}
		}

		#endregion

		#region ContextualHelpValue (Type String)

		public string ContextualHelpValue
		{
			get { return this.m_ContextualHelpValue; }
			set
			{
				this.m_ContextualHelpValue = value;
				this.m_IsContextualHelpValueDefault = false;
			}
		}

		#endregion

		#region GenerateSeparatePromptImage (Type Boolean)

		public bool GenerateSeparatePromptImage
		{
			get { return this.m_GenerateSeparatePromptImage; }
			set
			{
				this.m_GenerateSeparatePromptImage = value;
				this.m_IsGenerateSeparatePromptImageDefault = false;
			}
		}

		#endregion

		#region Format (Type String)

		public string Format
		{
			get { return this.m_Format; }
			set
			{
				this.m_Format = value;
				this.m_IsFormatDefault = false;
			}
		}

		public static class FormatValue
		{
			/// <summary>
			/// These constants list the texts Format is expected to hold; the setter does not check
			/// values against them.
			/// </summary>
			public const string Default = "<default>";
			public const string Text = "Text";
			public const string HTML = "HTML";
			public const string RawHTML = "Raw HTML";
			public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
		}

		#endregion

		#region MaxNumbersOfLines (Type Integer)

		public int MaxNumbersOfLines
		{
			get { return this.m_MaxNumbersOfLines; }
			set
			{
				this.m_MaxNumbersOfLines = value;
				this.m_IsMaxNumbersOfLinesDefault = false;
			}
		}

		#endregion

		#region AlternateText (Type String)

		public string AlternateText
		{
			get { return this.m_AlternateText; }
			set
			{
				this.m_AlternateText = value;
				this.m_IsAlternateTextDefault = false;
			}
		}

		#endregion

		#region HorizontalAlignment (Type String)

		public string HorizontalAlignment
		{
			get { return this.m_HorizontalAlignment; }
			set
			{
				this.m_HorizontalAlignment = value;
				this.m_IsHorizontalAlignmentDefault = false;
			}
		}


		public static class HorizontalAlignmentValue
		{
			/// <summary>
			/// As with FormatValue, the HorizontalAlignment setter accepts any text, not only these
			/// constants.
			/// </summary>
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Center = "Center";
			public const string Right = "Right";
		}
		#endregion

		#region Autolink (Type Boolean)

		public bool Autolink
		{
			get { return this.m_Autolink; }
			set
			{
				this.m_Autolink = value;
				this.m_IsAutolinkDefault = false;
			}
		}

		#endregion

		#region AutomaticSummaryPopOver (Type Boolean)

		public bool AutomaticSummaryPopOver
		{
			get { return this.m_AutomaticSummaryPopOver; }
			set
			{
				this.m_AutomaticSummaryPopOver = value;
				this.m_IsAutomaticSummaryPopOverDefault = false;
			}
		}

		#endregion

		#region Required (Type Boolean)

		/// <summary>
		/// Setting this to true is only the first condition IsRequired checks.
		/// </summary>
		public bool Required
		{
			get { return this.m_Required; }
			set
			{
				this.m_Required = value;
				this.m_IsRequiredDefault = false;
			}
		}

		#endregion

		#region RequiredMessage (Type String)

		public string RequiredMessage
		{
			get { return this.m_RequiredMessage; }
			set
			{
				this.m_RequiredMessage = value;
				this.m_IsRequiredMessageDefault = false;
			}
		}

		#endregion

		#region RequiredRuleOnlyForWeb (Type Boolean)

		public bool RequiredRuleOnlyForWeb
		{
			get { return this.m_RequiredRuleOnlyForWeb; }
			set
			{
				this.m_RequiredRuleOnlyForWeb = value;
				this.m_IsRequiredRuleOnlyForWebDefault = false;
			}
		}

		#endregion

		#region DatePicker (Type Boolean)

		public bool DatePicker
		{
			get { return this.m_DatePicker; }
			set
			{
				this.m_DatePicker = value;
				this.m_IsDatePickerDefault = false;
			}
		}

		#endregion

		#region DisplayFlat (Type Boolean)

		public bool DisplayFlat
		{
			get { return this.m_DisplayFlat; }
			set
			{
				this.m_DisplayFlat = value;
				this.m_IsDisplayFlatDefault = false;
			}
		}

		#endregion
		#region ThemeClass (Type String)

		public string ThemeClass
		{
			get { return this.m_ThemeClass; }
			set
			{
				this.m_ThemeClass = value;
				this.m_IsThemeClassDefault = false;
			}
		}

		#endregion

		#region DescriptionThemeClass (Type String)

		public string DescriptionThemeClass
		{
			get { return this.m_DescriptionThemeClass; }
			set
			{
				this.m_DescriptionThemeClass = value;
				this.m_IsDescriptionThemeClassDefault = false;
			}
		}

		#endregion

		#region Display (Type String)

		public string Display
		{
			get { return this.m_Display; }
			set
			{
				this.m_Display = value;
				this.m_IsDisplayDefault = false;
			}
		}

		public static class DisplayValue
		{
			/// <summary>
			/// GetDisplay hands the Display text to Enum.Parse, so these values are parsed as
			/// Display_Enum member names.
			/// </summary>
			public const string Inline = "Inline";
			public const string Link = "Link";
		}
		#endregion

		#region ShowInExtraSmall (Type Boolean)

		public bool ShowInExtraSmall
		{
			get { return this.m_ShowInExtraSmall; }
			set
			{
				this.m_ShowInExtraSmall = value;
				this.m_IsShowInExtraSmallDefault = false;
			}
		}

		#endregion

		#region ShowInSmall (Type Boolean)

		public bool ShowInSmall
		{
			get { return this.m_ShowInSmall; }
			set
			{
				this.m_ShowInSmall = value;
				this.m_IsShowInSmallDefault = false;
			}
		}

		#endregion

		#region ShowInMedium (Type Boolean)

		public bool ShowInMedium
		{
			get { return this.m_ShowInMedium; }
			set
			{
				this.m_ShowInMedium = value;
				this.m_IsShowInMediumDefault = false;
			}
		}

		#endregion

		#region ShowInLarge (Type Boolean)

		public bool ShowInLarge
		{
			get { return this.m_ShowInLarge; }
			set
			{
				this.m_ShowInLarge = value;
				this.m_IsShowInLargeDefault = false;
			}
		}

		#endregion

		#region ReturnOnClick (Type Boolean)

		public bool ReturnOnClick
		{
			get { return this.m_ReturnOnClick; }
			set
			{
				this.m_ReturnOnClick = value;
				this.m_IsReturnOnClickDefault = false;
			}
		}

		#endregion
		#region Sub-Element: Link - "link"

		/// <summary>
		/// Each sub-element setter re-parents the assigned child to this element, so the child
		/// reaches the instance through it.
		/// </summary>
		public LinkElement Link
		{
			get { return this.m_Link; }
			set {
				this.m_Link = value;
				if(this.m_Link != null)
				{
					// Assigning null only clears the field.
					this.m_Link.Parent = this;
				}
			}
		}

		#endregion
		#region Sub-Element: PopOver - "popOver"

		public PopOverElement PopOver
		{
			get { return this.m_PopOver; }
			set {
				this.m_PopOver = value;
				if(this.m_PopOver != null)
				{
					this.m_PopOver.Parent = this;
				}
			}
		}

		#endregion
		#region Sub-Element: ControlInfo - "controlInfo"

		public ControlInfoElement ControlInfo
		{
			get { return this.m_ControlInfo; }
			set {
				this.m_ControlInfo = value;
				if(this.m_ControlInfo != null)
				{
					this.m_ControlInfo.Parent = this;
				}
			}
		}

		#endregion
		#region InternalPath

		// (Note: This property is here to keep a reference to the original path of this object.)

		public string InternalPath
		{
			// Assigned from the element's path on both load and save.
			get { return this.m_InternalPath; }
			internal set { this.m_InternalPath = value; }
		}

		/// <summary>
		/// Initialize does not reset this field and Clone does not copy it.
		/// </summary>
		string m_InternalPath;
		#endregion
		#region Loading method

		// LoadFrom
		internal void LoadFrom(PatternInstanceElement element)
		{
			// This reads element before the null check below, so a null argument throws
			// NullReferenceException rather than ArgumentNullException.
			this.InternalPath = element.InternalPath;
			
			if(element == null)
				throw new ArgumentNullException("element");
			// This type check runs before Initialize, so a rejected element leaves every setting
			// unchanged except InternalPath.
			if(element.Type != "Attribute")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Attribute"));

			Initialize();

			// Kept so that ElementName reports the stored element's name.
			this.m_ElementName = element.Name;

			// The value is read under "attributeReference" but its default flag is read under
			// "attribute". The same name pair appears in SaveTo.
			this.m_AttributeReference = element.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("attributeReference");
			this.m_IsAttributeDefault = element.Attributes.IsPropertyDefault("attribute");
			
			this.m_Description = element.Attributes.GetPropertyValue<string>("description");
			this.m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			
			// Each value is read together with its default flag, so a later SaveTo writes back
			// only the values that were stored explicitly.
			this.m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			this.m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");
			
			this.m_ReadOnly = element.Attributes.GetPropertyValue<bool>("readOnly");
			this.m_IsReadOnlyDefault = element.Attributes.IsPropertyDefault("readOnly");
			
			this.m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
			this.m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");
			
			this.m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			this.m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");
			
			this.m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
			this.m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");
			
			this.m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
			this.m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");
			
			this.m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			this.m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");
			
			this.m_GenerateSeparatePromptImage = element.Attributes.GetPropertyValue<bool>("generateSeparatePromptImage");
			this.m_IsGenerateSeparatePromptImageDefault = element.Attributes.IsPropertyDefault("generateSeparatePromptImage");
			
			this.m_Format = element.Attributes.GetPropertyValue<string>("format");
			this.m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");
			
			this.m_MaxNumbersOfLines = element.Attributes.GetPropertyValue<int>("maxNumbersOfLines");
			this.m_IsMaxNumbersOfLinesDefault = element.Attributes.IsPropertyDefault("maxNumbersOfLines");
			
			this.m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			this.m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");
			
			this.m_HorizontalAlignment = element.Attributes.GetPropertyValue<string>("horizontalAlignment");
			this.m_IsHorizontalAlignmentDefault = element.Attributes.IsPropertyDefault("horizontalAlignment");
			
			this.m_Autolink = element.Attributes.GetPropertyValue<bool>("autolink");
			this.m_IsAutolinkDefault = element.Attributes.IsPropertyDefault("autolink");
			
			this.m_AutomaticSummaryPopOver = element.Attributes.GetPropertyValue<bool>("automaticSummaryPopOver");
			this.m_IsAutomaticSummaryPopOverDefault = element.Attributes.IsPropertyDefault("automaticSummaryPopOver");
			
			// The keys Required, RequiredMessage and RequiredRuleOnlyForWeb start with a capital
			// letter, unlike the other keys, and must match SaveTo exactly.
			this.m_Required = element.Attributes.GetPropertyValue<bool>("Required");
			this.m_IsRequiredDefault = element.Attributes.IsPropertyDefault("Required");
			
			this.m_RequiredMessage = element.Attributes.GetPropertyValue<string>("RequiredMessage");
			this.m_IsRequiredMessageDefault = element.Attributes.IsPropertyDefault("RequiredMessage");
			
			this.m_RequiredRuleOnlyForWeb = element.Attributes.GetPropertyValue<bool>("RequiredRuleOnlyForWeb");
			this.m_IsRequiredRuleOnlyForWebDefault = element.Attributes.IsPropertyDefault("RequiredRuleOnlyForWeb");
			
			this.m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			this.m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");
			
			this.m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			this.m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");
			
			this.m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			this.m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			
			this.m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			this.m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");
			
			this.m_Display = element.Attributes.GetPropertyValue<string>("display");
			this.m_IsDisplayDefault = element.Attributes.IsPropertyDefault("display");
			
			this.m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			this.m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
			
			this.m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			this.m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
			
			this.m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			this.m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
			
			this.m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			this.m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
			
			this.m_ReturnOnClick = element.Attributes.GetPropertyValue<bool>("returnOnClick");
			this.m_IsReturnOnClickDefault = element.Attributes.IsPropertyDefault("returnOnClick");
			
			
			// Child names not listed here are ignored. If a name repeats, the last child with that
			// name wins.
			foreach(PatternInstanceElement childElement in element.Children)
			{
				// Each child is loaded into a new element and then assigned through its setter,
				// which makes this attribute its Parent. Children absent from the stored element
				// stay null after the reset.
				switch(childElement.Name)
				{
					case "link":
					{
						LinkElement _link = new LinkElement();
						_link.LoadFrom(childElement);
						this.Link = _link;
					}
					break;

					case "popOver":
					{
						PopOverElement _popOver = new PopOverElement();
						_popOver.LoadFrom(childElement);
						this.PopOver = _popOver;
					}
					break;

					case "controlInfo":
					{
						ControlInfoElement _controlInfo = new ControlInfoElement();
						_controlInfo.LoadFrom(childElement);
						this.ControlInfo = _controlInfo;
					}
					break;
				}
			}

			// Called last, after this element's own fields and children are in place.
			OnLoadedFrom(element);
		}

		/// <summary>
		/// Runs after the pattern-specific properties are read. Aggregation settings are always
		/// reset because they do not apply to this element, and size settings come from the shared
		/// property definitions.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// The base class properties are read from the same element first, and the lines after
			// it override aggregation and size.
			base.LoadPropertiesFromElement(element);
			// IncludeAggregation is set to the enum's zero value and AggregateBy to null, whatever
			// the stored element holds.
			this.m_IncludeAggregation = default(IncludeAggregation_Enum);
			this.m_AggregateBy = null;
			// AutoResize, Width and Height are read through the shared property definitions after
			// the base load, so these values replace any the base load set.
			base.AutoResize = PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
			base.Width = PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
			base.Height = PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
		}

		#endregion
		#region Saving method

		// SaveTo
		internal void SaveTo(PatternInstanceElement element)
		{
			// Unlike LoadFrom, this null check runs before element is used.
			if(element == null)
				throw new ArgumentNullException("element");
			if(element.Type != "Attribute")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Attribute"));
			
			// Clears the target element first so stale values and children are not mixed with the
			// new ones. The serializing flag stays set while writing and is reset at the end.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// Booleans and integers are boxed and never null, so they are written whenever their
			// flag is false. Strings and the reference are skipped when they are null.
			SaveAttribute(element, "attributeReference", this.m_AttributeReference, this.m_IsAttributeDefault);
			SaveAttribute(element, "description", this.m_Description, this.m_IsDescriptionDefault);
			SaveAttribute(element, "visible", this.m_Visible, this.m_IsVisibleDefault);
			SaveAttribute(element, "readOnly", this.m_ReadOnly, this.m_IsReadOnlyDefault);
			SaveAttribute(element, "inviteMessage", this.m_InviteMessage, this.m_IsInviteMessageDefault);
			SaveAttribute(element, "tooltip", this.m_Tooltip, this.m_IsTooltipDefault);
			SaveAttribute(element, "leftText", this.m_LeftText, this.m_IsLeftTextDefault);
			SaveAttribute(element, "rightText", this.m_RightText, this.m_IsRightTextDefault);
			SaveAttribute(element, "contextualHelpValue", this.m_ContextualHelpValue, this.m_IsContextualHelpValueDefault);
			SaveAttribute(element, "generateSeparatePromptImage", this.m_GenerateSeparatePromptImage, this.m_IsGenerateSeparatePromptImageDefault);
			SaveAttribute(element, "format", this.m_Format, this.m_IsFormatDefault);
			SaveAttribute(element, "maxNumbersOfLines", this.m_MaxNumbersOfLines, this.m_IsMaxNumbersOfLinesDefault);
			SaveAttribute(element, "alternateText", this.m_AlternateText, this.m_IsAlternateTextDefault);
			SaveAttribute(element, "horizontalAlignment", this.m_HorizontalAlignment, this.m_IsHorizontalAlignmentDefault);
			SaveAttribute(element, "autolink", this.m_Autolink, this.m_IsAutolinkDefault);
			SaveAttribute(element, "automaticSummaryPopOver", this.m_AutomaticSummaryPopOver, this.m_IsAutomaticSummaryPopOverDefault);
			SaveAttribute(element, "Required", this.m_Required, this.m_IsRequiredDefault);
			SaveAttribute(element, "RequiredMessage", this.m_RequiredMessage, this.m_IsRequiredMessageDefault);
			SaveAttribute(element, "RequiredRuleOnlyForWeb", this.m_RequiredRuleOnlyForWeb, this.m_IsRequiredRuleOnlyForWebDefault);
			SaveAttribute(element, "datePicker", this.m_DatePicker, this.m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", this.m_DisplayFlat, this.m_IsDisplayFlatDefault);
			SaveAttribute(element, "themeClass", this.m_ThemeClass, this.m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", this.m_DescriptionThemeClass, this.m_IsDescriptionThemeClassDefault);
			SaveAttribute(element, "display", this.m_Display, this.m_IsDisplayDefault);
			SaveAttribute(element, "showInExtraSmall", this.m_ShowInExtraSmall, this.m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", this.m_ShowInSmall, this.m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", this.m_ShowInMedium, this.m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", this.m_ShowInLarge, this.m_IsShowInLargeDefault);
			SaveAttribute(element, "returnOnClick", this.m_ReturnOnClick, this.m_IsReturnOnClickDefault);
			
			// Children are added in the fixed order link, popOver, controlInfo, at most one of
			// each, under the freshly cleared element.
			if (this.m_Link != null)
			{
				PatternInstanceElement linkElement = element.Children.AddNewElement("link");
				this.m_Link.SaveTo(linkElement);
			}
			if (this.m_PopOver != null)
			{
				PatternInstanceElement popOverElement = element.Children.AddNewElement("popOver");
				this.m_PopOver.SaveTo(popOverElement);
			}
			if (this.m_ControlInfo != null)
			{
				PatternInstanceElement controlInfoElement = element.Children.AddNewElement("controlInfo");
				this.m_ControlInfo.SaveTo(controlInfoElement);
			}
			// InternalPath is taken from the target after writing, so the element records the path
			// it was last saved to.
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Default or null values are never written, so on reload they come back from
		/// IsPropertyDefault and the property definitions rather than from stored data.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// For example, Visible set to false through its setter is written as false, while
			// Visible left at its initial true is not written at all.
			if(!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion
		#region Clone method

		/// <summary>
		/// Every setter marks its value as non-default, so a clone saves all settings explicitly
		/// even where the source used defaults. Parent and InternalPath are not copied.
		/// </summary>
		public AttributeElement Clone()
		{
			// Starts from a fresh element's defaults before the setters below overwrite them.
			AttributeElement _element = new AttributeElement();
			
			// This goes through the Attribute getter, so an unresolved reference is resolved here
			// and needs Parent. The clone builds a new reference from the resolved object.
			_element.Attribute = this.Attribute;
			_element.Description = this.Description;
			_element.Visible = this.Visible;
			_element.ReadOnly = this.ReadOnly;
			_element.InviteMessage = this.InviteMessage;
			_element.Tooltip = this.Tooltip;
			_element.LeftText = this.LeftText;
			_element.RightText = this.RightText;
			_element.ContextualHelpValue = this.ContextualHelpValue;
			_element.GenerateSeparatePromptImage = this.GenerateSeparatePromptImage;
			_element.Format = this.Format;
			_element.MaxNumbersOfLines = this.MaxNumbersOfLines;
			_element.AlternateText = this.AlternateText;
			_element.HorizontalAlignment = this.HorizontalAlignment;
			_element.Autolink = this.Autolink;
			_element.AutomaticSummaryPopOver = this.AutomaticSummaryPopOver;
			_element.Required = this.Required;
			_element.RequiredMessage = this.RequiredMessage;
			_element.RequiredRuleOnlyForWeb = this.RequiredRuleOnlyForWeb;
			_element.DatePicker = this.DatePicker;
			_element.DisplayFlat = this.DisplayFlat;
			_element.ThemeClass = this.ThemeClass;
			_element.DescriptionThemeClass = this.DescriptionThemeClass;
			_element.Display = this.Display;
			_element.ShowInExtraSmall = this.ShowInExtraSmall;
			_element.ShowInSmall = this.ShowInSmall;
			_element.ShowInMedium = this.ShowInMedium;
			_element.ShowInLarge = this.ShowInLarge;
			_element.ReturnOnClick = this.ReturnOnClick;
			
			// Sub-elements are cloned through their own Clone, and the setters make the new
			// element each copy's Parent.
			if ((this.Link != null))
			{
				_element.Link = this.Link.Clone();
			}
			if ((this.PopOver != null))
			{
				_element.PopOver = this.PopOver.Clone();
			}
			if ((this.ControlInfo != null))
			{
				_element.ControlInfo = this.ControlInfo.Clone();
			}

			return _element;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone() { return this.Clone(); }
		#endregion
		#region Element retrieval

		// GetElement
		// (Note: This method is here to help retrieving elements under properties other than GXObject references)

		internal object GetElement(List<string> path)
		{
			// An empty path means this element itself is the target.
			if(path.Count == 0)
				return this;

			string childType;
			int childRank;

			// Parse the element expression and update path to be the path of the child
			ValriRexInstance.ParseChildPath(path[0], out childType, out childRank);
			// The caller's list is changed in place and loses its first entry before the rest of
			// the path is passed to the child.
			path.RemoveAt(0);

			// Only the three known child types are matched; any other type throws
			// PatternInstanceException.
			switch(childType)
			{

				case "link":
				{
					if(this.Link != null)
					{
						return this.Link.GetElement(path);
					}
				} break;

				case "popOver":
				{
					if(this.PopOver != null)
					{
						return this.PopOver.GetElement(path);
					}
				} break;

				case "controlInfo":
				{
					if(this.ControlInfo != null)
					{
						return this.ControlInfo.GetElement(path);
					}
				} break;

				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childType, this.GetType()));
			}

			// Reached only for a known child type whose sub-element is null.
			return null;
		}

		#endregion
	}
}

/*
 * Holds the settings of one attribute inside a pattern instance tree and moves them to and from a
 * PatternInstanceElement of type "Attribute". Each setting has a value field and a matching flag
 * that stays true while the value is the one set by Initialize or marked default in the loaded
 * element; setters clear the flag, and SaveTo writes only settings whose flag is false. LoadFrom
 * fills the fields, builds the link, popOver and controlInfo children, and finally reads extra
 * base-class values, while SaveTo writes the same shape back. Instance, the lazy Attribute lookup
 * and the ancestor walks all go through Parent, so Parent must be set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Udm.Framework;
using LanviRa.Utils;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Display_Enum = Artech.Genexus.Common.Properties.ATT.Display_Enum;


namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Both instance-element interfaces are served by the same object; the explicit members further
	/// down route their Parent, Instance and Clone to the members of this class.
	/// </summary>
	public class AttributeElement : CommonAttribute, IGarroTixInstanceElement, IK2BInstanceElement, ILinkAttribute
	{
		/// <summary>
		/// Strings accepted for Display; Initialize stores the Inline value, and GetDisplay parses
		/// whatever string is stored into Display_Enum.
		/// </summary>
		public static class DisplayValue
		{
			public const string Inline = "Inline";

			public const string Link = "Link";
		}

		/// <summary>
		/// Strings for Format; Initialize stores the same text as Default.
		/// </summary>
		public static class FormatValue
		{
			public const string Default = "<default>";

			public const string Text = "Text";

			public const string HTML = "HTML";

			public const string RawHTML = "Raw HTML";

			public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
		}

		/// <summary>
		/// Strings for HorizontalAlignment; Initialize stores the same text as Default.
		/// </summary>
		public static class HorizontalAlignmentValue
		{
			public const string Default = "<default>";

			public const string Left = "Left";

			public const string Center = "Center";

			public const string Right = "Right";
		}

		/// <summary>
		/// Set to "&lt;Unknown&gt;" by Initialize and replaced by the loaded element's Name in
		/// LoadFrom; read through ElementName.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Cache of the resolved attribute, filled on first read of the Attribute getter from
		/// m_AttributeReference.
		/// </summary>
		private Attribute m_Attribute;

		/// <summary>
		/// The reference is what SaveTo writes and LoadFrom reads; GetAttribute and
		/// GetAttributeName(KBModel) resolve from it on every call rather than from the cache.
		/// </summary>
		private KBObjectReference m_AttributeReference;

		/// <summary>
		/// Each m_IsXDefault flag pairs with the value field just above it: true means the value
		/// came from Initialize or was default in the loaded element, so SaveTo leaves that setting
		/// out.
		/// </summary>
		private bool m_IsAttributeDefault;

		private string m_Description;

		private bool m_IsDescriptionDefault;

		private bool m_Visible;

		private bool m_IsVisibleDefault;

		private string m_Tooltip;

		private bool m_IsTooltipDefault;

		private string m_LeftText;

		private bool m_IsLeftTextDefault;

		private string m_RightText;

		private bool m_IsRightTextDefault;

		private string m_ContextualHelpValue;

		private bool m_IsContextualHelpValueDefault;

		private string m_Format;

		private bool m_IsFormatDefault;

		private string m_AlternateText;

		private bool m_IsAlternateTextDefault;

		private string m_HorizontalAlignment;

		private bool m_IsHorizontalAlignmentDefault;

		private bool m_Autolink;

		private bool m_IsAutolinkDefault;

		private bool m_AutomaticSummaryPopOver;

		private bool m_IsAutomaticSummaryPopOverDefault;

		private bool m_AllowRuntimeColumnSelection;

		private bool m_IsAllowRuntimeColumnSelectionDefault;

		private bool m_SelectedByDefault;

		private bool m_IsSelectedByDefaultDefault;

		private bool m_UseInWorkWith;

		private bool m_IsUseInWorkWithDefault;

		private bool m_UseInReport;

		private bool m_IsUseInReportDefault;

		private bool m_UseInExport;

		private bool m_IsUseInExportDefault;

		private int m_ReportWidth;

		private bool m_IsReportWidthDefault;

		private bool m_SelectedKey;

		private bool m_IsSelectedKeyDefault;

		private string m_ThemeClass;

		private bool m_IsThemeClassDefault;

		private string m_DescriptionThemeClass;

		private bool m_IsDescriptionThemeClassDefault;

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

		private bool m_DatePicker;

		private bool m_IsDatePickerDefault;

		private bool m_DisplayFlat;

		private bool m_IsDisplayFlatDefault;

		/// <summary>
		/// The three optional children; their setters point the child's Parent back at this
		/// element, which the children need to reach the instance.
		/// </summary>
		private LinkElement m_Link;

		private PopOverElement m_PopOver;

		private ControlInfoElement m_ControlInfo;

		private IGarroTixInstanceElement m_Parent;

		/// <summary>
		/// Taken from the element in both LoadFrom and SaveTo, so it reflects the last element this
		/// object was read from or written to.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// Read only in OnLoadedFrom and exposed through IsMultilineReportColumn; no setter changes
		/// it and Clone leaves it false in the copy.
		/// </summary>
		private bool m_IsMultilineReportColumn;

		/// <summary>
		/// Read only in OnLoadedFrom; Clone leaves it false in the copy.
		/// </summary>
		protected bool m_UseInCSVImportExport;

		/// <summary>
		/// Throws NullReferenceException when Parent is null, whereas the IK2B version below uses
		/// ?. and returns null in that case.
		/// </summary>
		public GarroTixInstance Instance => Parent.Instance;

		IK2BInstance IK2BInstanceElement.Instance => ((IK2BInstanceElement)Parent)?.Instance;

		/// <summary>
		/// The cast goes through object so the generic compiles; a TData the instance is not throws
		/// InvalidCastException, and a null instance returns null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public IGarroTixInstanceElement Parent
		{
			get
			{
				return m_Parent;
			}
			// Internal so only the tree code and the child setters can re-parent an element.
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;

		internal string ElementName => m_ElementName;

		public Attribute Attribute
		{
			get
			{
				// Resolves lazily through Instance.Model, so the first read needs a parent chain
				// that reaches an instance; later reads return the cached object.
				if (m_Attribute == null && m_AttributeReference != null)
				{
					m_Attribute = (Attribute)m_AttributeReference.GetKBObject(Instance.Model);
				}
				return m_Attribute;
			}
			set
			{
				m_Attribute = value;
				// Keeps the saved reference in step with the cache; setting null clears both, so
				// SaveTo then skips the attribute.
				m_AttributeReference = ((value != null) ? new KBObjectReference(value) : null);
				m_IsAttributeDefault = false;
			}
		}

		/// <summary>
		/// Null when no attribute is set or resolved.
		/// </summary>
		public string AttributeName => Attribute?.Name;

		public string Description
		{
			get
			{
				return m_Description;
			}
			// Like every setting property below, the setter marks the value explicit, so SaveTo
			// writes it even when it equals the Initialize value; for example, Description = ""
			// still saves an empty "description".
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			set
			{
				m_Visible = value;
				m_IsVisibleDefault = false;
			}
		}

		public string Tooltip
		{
			get
			{
				return m_Tooltip;
			}
			set
			{
				m_Tooltip = value;
				m_IsTooltipDefault = false;
			}
		}

		public string LeftText
		{
			get
			{
				return m_LeftText;
			}
			set
			{
				m_LeftText = value;
				m_IsLeftTextDefault = false;
			}
		}

		public string RightText
		{
			get
			{
				return m_RightText;
			}
			set
			{
				m_RightText = value;
				m_IsRightTextDefault = false;
			}
		}

		public string ContextualHelpValue
		{
			get
			{
				return m_ContextualHelpValue;
			}
			set
			{
				m_ContextualHelpValue = value;
				m_IsContextualHelpValueDefault = false;
			}
		}

		public string Format
		{
			get
			{
				return m_Format;
			}
			set
			{
				m_Format = value;
				m_IsFormatDefault = false;
			}
		}

		public string AlternateText
		{
			get
			{
				return m_AlternateText;
			}
			set
			{
				m_AlternateText = value;
				m_IsAlternateTextDefault = false;
			}
		}

		public string HorizontalAlignment
		{
			get
			{
				return m_HorizontalAlignment;
			}
			set
			{
				m_HorizontalAlignment = value;
				m_IsHorizontalAlignmentDefault = false;
			}
		}

		public bool Autolink
		{
			get
			{
				return m_Autolink;
			}
			set
			{
				m_Autolink = value;
				m_IsAutolinkDefault = false;
			}
		}

		public bool AutomaticSummaryPopOver
		{
			get
			{
				return m_AutomaticSummaryPopOver;
			}
			set
			{
				m_AutomaticSummaryPopOver = value;
				m_IsAutomaticSummaryPopOverDefault = false;
			}
		}

		public bool AllowRuntimeColumnSelection
		{
			get
			{
				return m_AllowRuntimeColumnSelection;
			}
			set
			{
				m_AllowRuntimeColumnSelection = value;
				m_IsAllowRuntimeColumnSelectionDefault = false;
			}
		}

		public bool SelectedByDefault
		{
			get
			{
				return m_SelectedByDefault;
			}
			set
			{
				m_SelectedByDefault = value;
				m_IsSelectedByDefaultDefault = false;
			}
		}

		public bool UseInWorkWith
		{
			get
			{
				return m_UseInWorkWith;
			}
			set
			{
				m_UseInWorkWith = value;
				m_IsUseInWorkWithDefault = false;
			}
		}

		public bool UseInReport
		{
			get
			{
				return m_UseInReport;
			}
			set
			{
				m_UseInReport = value;
				m_IsUseInReportDefault = false;
			}
		}

		public bool UseInExport
		{
			get
			{
				return m_UseInExport;
			}
			set
			{
				m_UseInExport = value;
				m_IsUseInExportDefault = false;
			}
		}

		public int ReportWidth
		{
			get
			{
				return m_ReportWidth;
			}
			set
			{
				m_ReportWidth = value;
				m_IsReportWidthDefault = false;
			}
		}

		public bool SelectedKey
		{
			get
			{
				return m_SelectedKey;
			}
			set
			{
				m_SelectedKey = value;
				m_IsSelectedKeyDefault = false;
			}
		}

		public string ThemeClass
		{
			get
			{
				return m_ThemeClass;
			}
			set
			{
				m_ThemeClass = value;
				m_IsThemeClassDefault = false;
			}
		}

		public string DescriptionThemeClass
		{
			get
			{
				return m_DescriptionThemeClass;
			}
			set
			{
				m_DescriptionThemeClass = value;
				m_IsDescriptionThemeClassDefault = false;
			}
		}

		public string Display
		{
			get
			{
				return m_Display;
			}
			set
			{
				m_Display = value;
				m_IsDisplayDefault = false;
			}
		}

		public bool ShowInExtraSmall
		{
			get
			{
				return m_ShowInExtraSmall;
			}
			set
			{
				m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		public bool ShowInSmall
		{
			get
			{
				return m_ShowInSmall;
			}
			set
			{
				m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		public bool ShowInMedium
		{
			get
			{
				return m_ShowInMedium;
			}
			set
			{
				m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		public bool ShowInLarge
		{
			get
			{
				return m_ShowInLarge;
			}
			set
			{
				m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}

		public bool DatePicker
		{
			get
			{
				return m_DatePicker;
			}
			set
			{
				m_DatePicker = value;
				m_IsDatePickerDefault = false;
			}
		}

		public bool DisplayFlat
		{
			get
			{
				return m_DisplayFlat;
			}
			set
			{
				m_DisplayFlat = value;
				m_IsDisplayFlatDefault = false;
			}
		}

		public LinkElement Link
		{
			get
			{
				return m_Link;
			}
			set
			{
				// Assigning null clears the field but leaves the old child's Parent pointing here.
				m_Link = value;
				if (m_Link != null)
				{
					m_Link.Parent = this;
				}
			}
		}

		public PopOverElement PopOver
		{
			get
			{
				return m_PopOver;
			}
			set
			{
				m_PopOver = value;
				if (m_PopOver != null)
				{
					m_PopOver.Parent = this;
				}
			}
		}

		public ControlInfoElement ControlInfo
		{
			get
			{
				return m_ControlInfo;
			}
			set
			{
				m_ControlInfo = value;
				if (m_ControlInfo != null)
				{
					m_ControlInfo.Parent = this;
				}
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		/// <summary>
		/// All fields start at the Initialize values, with every default flag true.
		/// </summary>
		public AttributeElement()
		{
			Initialize();
		}

		public AttributeElement(Attribute attribute)
		{
			Initialize();
			// Going through the setter marks the attribute as explicit, so SaveTo writes its
			// reference.
			Attribute = attribute;
		}

		/// <summary>
		/// Resets every setting, the children and the attribute cache; base-class values and
		/// InternalPath are not touched here. The string defaults match the constants in the nested
		/// classes, such as "&lt;default&gt;" and "Inline".
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Attribute = null;
			m_AttributeReference = null;
			m_IsAttributeDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Visible = true;
			m_IsVisibleDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			m_LeftText = "";
			m_IsLeftTextDefault = true;
			m_RightText = "";
			m_IsRightTextDefault = true;
			m_ContextualHelpValue = "";
			m_IsContextualHelpValueDefault = true;
			m_Format = "<default>";
			m_IsFormatDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			m_HorizontalAlignment = "<default>";
			m_IsHorizontalAlignmentDefault = true;
			m_Autolink = true;
			m_IsAutolinkDefault = true;
			m_AutomaticSummaryPopOver = true;
			m_IsAutomaticSummaryPopOverDefault = true;
			m_AllowRuntimeColumnSelection = false;
			m_IsAllowRuntimeColumnSelectionDefault = true;
			m_SelectedByDefault = false;
			m_IsSelectedByDefaultDefault = true;
			m_UseInWorkWith = true;
			m_IsUseInWorkWithDefault = true;
			m_UseInReport = true;
			m_IsUseInReportDefault = true;
			m_UseInExport = true;
			m_IsUseInExportDefault = true;
			m_ReportWidth = 0;
			m_IsReportWidthDefault = true;
			m_SelectedKey = false;
			m_IsSelectedKeyDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			m_DescriptionThemeClass = "";
			m_IsDescriptionThemeClassDefault = true;
			m_Display = "Inline";
			m_IsDisplayDefault = true;
			m_ShowInExtraSmall = true;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = true;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = true;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = true;
			m_IsShowInLargeDefault = true;
			m_DatePicker = true;
			m_IsDatePickerDefault = true;
			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;
			m_Link = null;
			m_PopOver = null;
			m_ControlInfo = null;
		}

		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Only elements typed "Attribute" are accepted; any other type throws before state is
			// changed.
			if (element.Type != "Attribute")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Attribute"));
			}
			// Clears earlier state so a reused object carries nothing over, including a cached
			// attribute that no longer matches the reference read next.
			Initialize();
			m_ElementName = element.Name;
			// Each setting is read as a value plus its default flag, with the key names SaveTo
			// uses.
			m_AttributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
			m_IsAttributeDefault = element.Attributes.IsPropertyDefault("attribute");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");
			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");
			m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
			m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");
			m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
			m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");
			m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");
			m_Format = element.Attributes.GetPropertyValue<string>("format");
			m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");
			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");
			m_HorizontalAlignment = element.Attributes.GetPropertyValue<string>("horizontalAlignment");
			m_IsHorizontalAlignmentDefault = element.Attributes.IsPropertyDefault("horizontalAlignment");
			m_Autolink = element.Attributes.GetPropertyValue<bool>("autolink");
			m_IsAutolinkDefault = element.Attributes.IsPropertyDefault("autolink");
			m_AutomaticSummaryPopOver = element.Attributes.GetPropertyValue<bool>("automaticSummaryPopOver");
			m_IsAutomaticSummaryPopOverDefault = element.Attributes.IsPropertyDefault("automaticSummaryPopOver");
			m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");
			m_SelectedByDefault = element.Attributes.GetPropertyValue<bool>("SelectedByDefault");
			m_IsSelectedByDefaultDefault = element.Attributes.IsPropertyDefault("SelectedByDefault");
			m_UseInWorkWith = element.Attributes.GetPropertyValue<bool>("UseInWorkWith");
			m_IsUseInWorkWithDefault = element.Attributes.IsPropertyDefault("UseInWorkWith");
			m_UseInReport = element.Attributes.GetPropertyValue<bool>("UseInReport");
			m_IsUseInReportDefault = element.Attributes.IsPropertyDefault("UseInReport");
			m_UseInExport = element.Attributes.GetPropertyValue<bool>("UseInExport");
			m_IsUseInExportDefault = element.Attributes.IsPropertyDefault("UseInExport");
			m_ReportWidth = element.Attributes.GetPropertyValue<int>("ReportWidth");
			m_IsReportWidthDefault = element.Attributes.IsPropertyDefault("ReportWidth");
			m_SelectedKey = element.Attributes.GetPropertyValue<bool>("selectedKey");
			m_IsSelectedKeyDefault = element.Attributes.IsPropertyDefault("selectedKey");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");
			m_Display = element.Attributes.GetPropertyValue<string>("display");
			m_IsDisplayDefault = element.Attributes.IsPropertyDefault("display");
			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");
			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");
			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");
			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");
			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");
			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");
			// Only children named link, popOver and controlInfo are read; others are ignored, and
			// if a name repeats, the last child wins because each assignment replaces the previous
			// one.
			foreach (PatternInstanceElement child in element.Children)
			{
				string name = child.Name;
				if (name == "link")
				{
					LinkElement linkElement = new LinkElement();
					linkElement.LoadFrom(child);
					Link = linkElement;
				}
				else if (name == "popOver")
				{
					PopOverElement popOverElement = new PopOverElement();
					popOverElement.LoadFrom(child);
					PopOver = popOverElement;
				}
				else if (name == "controlInfo")
				{
					ControlInfoElement controlInfoElement = new ControlInfoElement();
					controlInfoElement.LoadFrom(child);
					ControlInfo = controlInfoElement;
				}
			}
			// Runs after the fields and children are set, reading the base-class properties and
			// the values that have no setting property here.
			OnLoadedFrom(element);
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			LoadPropertiesFromElement(element);
			// These values come from property definitions, not from the per-setting keys, and have
			// no default flag of their own.
			m_UseInCSVImportExport = PropertiesDefinition.UseInCSVImportExportProperty.Instance.GetValue(element.Attributes);
			m_IsMultilineReportColumn = IsMultiLineReportColumnProperty.Instance.GetValue(element.Attributes);
			base.AutoResize = PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
			base.Width = PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
			base.Height = PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Attribute")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Attribute"));
			}
			// Clears the target element first, so anything not written below, such as default
			// settings or absent children, is gone after the save.
			element.Initialize();
			// The serializing marker is set silently before the writes and reset at the end of the
			// method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Written under "attributeReference" only when the attribute was set explicitly and
			// the reference is not null.
			SaveAttribute(element, "attributeReference", m_AttributeReference, m_IsAttributeDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "leftText", m_LeftText, m_IsLeftTextDefault);
			SaveAttribute(element, "rightText", m_RightText, m_IsRightTextDefault);
			SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
			SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "horizontalAlignment", m_HorizontalAlignment, m_IsHorizontalAlignmentDefault);
			SaveAttribute(element, "autolink", m_Autolink, m_IsAutolinkDefault);
			SaveAttribute(element, "automaticSummaryPopOver", m_AutomaticSummaryPopOver, m_IsAutomaticSummaryPopOverDefault);
			SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);
			SaveAttribute(element, "SelectedByDefault", m_SelectedByDefault, m_IsSelectedByDefaultDefault);
			SaveAttribute(element, "UseInWorkWith", m_UseInWorkWith, m_IsUseInWorkWithDefault);
			SaveAttribute(element, "UseInReport", m_UseInReport, m_IsUseInReportDefault);
			SaveAttribute(element, "UseInExport", m_UseInExport, m_IsUseInExportDefault);
			SaveAttribute(element, "ReportWidth", m_ReportWidth, m_IsReportWidthDefault);
			SaveAttribute(element, "selectedKey", m_SelectedKey, m_IsSelectedKeyDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);
			SaveAttribute(element, "display", m_Display, m_IsDisplayDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);
			SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
			// A child is written only when present; on the next LoadFrom a missing child leaves
			// the property null.
			if (m_Link != null)
			{
				PatternInstanceElement linkChild = element.Children.AddNewElement("link");
				m_Link.SaveTo(linkChild);
			}
			if (m_PopOver != null)
			{
				PatternInstanceElement popOverChild = element.Children.AddNewElement("popOver");
				m_PopOver.SaveTo(popOverChild);
			}
			if (m_ControlInfo != null)
			{
				PatternInstanceElement controlInfoChild = element.Children.AddNewElement("controlInfo");
				m_ControlInfo.SaveTo(controlInfoChild);
			}
			// Read after the children are added, so the path is the one the target element holds
			// at the end of the save.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes one setting only when it is explicit and not null; for example, Tooltip = null is
		/// skipped even though its flag is false, and a default Visible = true is skipped too.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Every property is copied through its setter, so all default flags in the copy end up
		/// false and a later SaveTo writes every non-null setting. Element name, internal path,
		/// parent and the values read in OnLoadedFrom are not copied; children are cloned, not
		/// shared.
		/// </summary>
		public AttributeElement Clone()
		{
			AttributeElement attributeElement = new AttributeElement();
			// Reading Attribute here resolves it through Instance when it is not yet cached, so
			// the source needs a parent chain at this point.
			attributeElement.Attribute = Attribute;
			attributeElement.Description = Description;
			attributeElement.Visible = Visible;
			attributeElement.Tooltip = Tooltip;
			attributeElement.LeftText = LeftText;
			attributeElement.RightText = RightText;
			attributeElement.ContextualHelpValue = ContextualHelpValue;
			attributeElement.Format = Format;
			attributeElement.AlternateText = AlternateText;
			attributeElement.HorizontalAlignment = HorizontalAlignment;
			attributeElement.Autolink = Autolink;
			attributeElement.AutomaticSummaryPopOver = AutomaticSummaryPopOver;
			attributeElement.AllowRuntimeColumnSelection = AllowRuntimeColumnSelection;
			attributeElement.SelectedByDefault = SelectedByDefault;
			attributeElement.UseInWorkWith = UseInWorkWith;
			attributeElement.UseInReport = UseInReport;
			attributeElement.UseInExport = UseInExport;
			attributeElement.ReportWidth = ReportWidth;
			attributeElement.SelectedKey = SelectedKey;
			attributeElement.ThemeClass = ThemeClass;
			attributeElement.DescriptionThemeClass = DescriptionThemeClass;
			attributeElement.Display = Display;
			attributeElement.ShowInExtraSmall = ShowInExtraSmall;
			attributeElement.ShowInSmall = ShowInSmall;
			attributeElement.ShowInMedium = ShowInMedium;
			attributeElement.ShowInLarge = ShowInLarge;
			attributeElement.DatePicker = DatePicker;
			attributeElement.DisplayFlat = DisplayFlat;
			if (Link != null)
			{
				attributeElement.Link = Link.Clone();
			}
			if (PopOver != null)
			{
				attributeElement.PopOver = PopOver.Clone();
			}
			if (ControlInfo != null)
			{
				attributeElement.ControlInfo = ControlInfo.Clone();
			}
			return attributeElement;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		internal Artech.Genexus.Common.Objects.Transaction GetParentTransaction()
		{
			// Walks up from Parent; the first ancestor of one of the four kinds decides the
			// result, and null is returned when none is found before the root.
			for (IK2BInstanceElement element = Parent; element != null; element = element.Parent)
			{
				if (element is WorkWithElement)
				{
					// Requires a WorkWithElement's parent to be a TransactionElement; otherwise
					// the as-cast yields null and reading Transaction throws.
					return (element.Parent as TransactionElement).Transaction;
				}
				if (element is SubWorkWithElement)
				{
					return (element as SubWorkWithElement).RelatedTransaction;
				}
				if (element is GeneralElement)
				{
					return (element as GeneralElement).RelatedTransaction;
				}
				if (element is ParalelTransactionElement)
				{
					return (element as ParalelTransactionElement).RelatedTransaction;
				}
			}
			return null;
		}

		internal bool GetDisplayDA()
		{
			// Same walk as GetParentTransaction: work-with and sub-work-with ancestors answer with
			// their Modes.DisplayDA, while general and parallel-transaction ancestors, or no
			// match, give false.
			for (IK2BInstanceElement element = Parent; element != null; element = element.Parent)
			{
				if (element is WorkWithElement)
				{
					return (element as WorkWithElement).Modes.DisplayDA;
				}
				if (element is SubWorkWithElement)
				{
					return (element as SubWorkWithElement).Modes.DisplayDA;
				}
				if (element is GeneralElement)
				{
					return false;
				}
				if (element is ParalelTransactionElement)
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Resolves a path below this element by consuming the list passed in: each level removes
		/// its first segment before handing the rest to the child, so the caller's list is
		/// shortened.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			// Only the type part of the segment is used; the parsed index is discarded because
			// each child kind occurs once.
			GarroTixInstance.ParseChildPath(path[0], out string type, out int _);
			path.RemoveAt(0);
			switch (type)
			{
			case "link":
				if (Link != null)
				{
					return Link.GetElement(path);
				}
				// A known child kind that is not present ends with null rather than an exception.
				break;
			case "popOver":
				if (PopOver != null)
				{
					return PopOver.GetElement(path);
				}
				break;
			case "controlInfo":
				if (ControlInfo != null)
				{
					return ControlInfo.GetElement(path);
				}
				break;
			default:
				// An unknown child kind throws, unlike a known but absent one.
				throw new PatternInstanceException($"Child '{type}' not found in '{GetType()}'.");
			}
			return null;
		}

		public override string ToString()
		{
			// Empty string when there is no attribute, since the null name interpolates as
			// nothing.
			return $"{AttributeName}";
		}

		public override Attribute GetAttribute()
		{
			// Resolves from the reference on every call without touching the cache; the as-cast
			// gives null when the object is not an Attribute.
			return m_AttributeReference?.GetKBObject(Instance.Model) as Attribute;
		}

		public override string GetAttributeName()
		{
			return AttributeName;
		}

		protected override string GetAttributeName(KBModel model)
		{
			// Assumes the reference is set; with no attribute this throws NullReferenceException.
			return m_AttributeReference.GetKBObject(model).Name;
		}

		public override bool GetAutolink()
		{
			return Autolink;
		}

		public override string GetDescription()
		{
			return Description;
		}

		public override bool GetVisible()
		{
			return Visible;
		}

		public override string GetThemeClass()
		{
			return ThemeClass;
		}

		public override string GetFormat()
		{
			return Format;
		}

		public override string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public override CommonLink GetLink()
		{
			// Returns Link through the CommonLink-typed ILink property.
			return ILink;
		}

		public override CommonPopOver GetPopOver()
		{
			return PopOver;
		}

		public override bool GetAutoPopOver()
		{
			return AutomaticSummaryPopOver;
		}

		/// <summary>
		/// Replaces any existing popOver with a fresh one and attaches it through the setter, so
		/// its Parent is this element.
		/// </summary>
		public override CommonPopOver CreateAndSetPopOverElement()
		{
			PopOverElement popOverElement = new PopOverElement();
			PopOver = popOverElement;
			return popOverElement;
		}

		public override CommonControlInfo GetControlInfo()
		{
			return ControlInfo;
		}

		public override ElementRelativePositionEnum GetElementRelativePosition()
		{
			return base.ElementRelativePosition;
		}

		public override string GetDescriptionThemeClass()
		{
			return DescriptionThemeClass;
		}

		public override bool GetDatePicker()
		{
			return DatePicker;
		}

		public override bool GetDisplayFlat()
		{
			return DisplayFlat;
		}

		public override string GetTooltip()
		{
			return Tooltip;
		}

		public override string GetAlternateText()
		{
			return AlternateText;
		}

		public override string GetInviteMessage()
		{
			return InviteMessage;
		}

		/// <summary>
		/// Always 0 for this element.
		/// </summary>
		public override int GetMaxNumberOfLines()
		{
			return 0;
		}

		public override string GetHorizontalAlignment()
		{
			return HorizontalAlignment;
		}

		public override bool GetShowInExtraSmall()
		{
			return ShowInExtraSmall;
		}

		public override bool GetShowInSmall()
		{
			return ShowInSmall;
		}

		public override bool GetShowInMedium()
		{
			return ShowInMedium;
		}

		public override bool GetShowInLarge()
		{
			return ShowInLarge;
		}

		public override string GetLeftText()
		{
			return LeftText;
		}

		public override string GetRightText()
		{
			return RightText;
		}

		public override bool IsRequired()
		{
			return Required;
		}

		public override string GetRequiredMessage()
		{
			return RequiredMessage;
		}

		/// <summary>
		/// The web panel grid uses the UseInWorkWith setting.
		/// </summary>
		public override bool IsUsedInWebPanelGrid()
		{
			return UseInWorkWith;
		}

		public override bool IsUsedInReport => UseInReport;

		public override bool IsUsedInExport()
		{
			return UseInExport;
		}

		public override bool IsUsedInCSVImportExport()
		{
			return m_UseInCSVImportExport;
		}

		public override int GetReportWidth()
		{
			return ReportWidth;
		}

		public override bool IsDefaultReportWidth => m_IsReportWidthDefault;

		public override bool IsMultilineReportColumn => m_IsMultilineReportColumn;

		/// <summary>
		/// True only when UseInWorkWith, Visible and AllowRuntimeColumnSelection are all true; with
		/// the Initialize values AllowRuntimeColumnSelection is false, so the result is false.
		/// </summary>
		public override bool ShouldGenerateRuntimeColumnSelection()
		{
			if (UseInWorkWith && Visible)
			{
				return AllowRuntimeColumnSelection;
			}
			return false;
		}

		public override bool ShouldBeSelectedByDefault()
		{
			return SelectedByDefault;
		}

		public override Display_Enum GetDisplay()
		{
			// The stored Display string must match a member name of Display_Enum exactly, since
			// Enum.Parse is case-sensitive here and throws ArgumentException on an unknown name.
			return (Display_Enum)Enum.Parse(typeof(Display_Enum), Display);
		}

		public override bool HasAssociatedOrder()
		{
			// Only grid attributes, whose parent is an AttributesElement, can have an associated
			// order.
			if (IsGridAttribute)
			{
				// Assumes the grid attribute's grandparent implements IGridElement; otherwise
				// gridElement is null and the next call throws.
				IGridElement gridElement = Parent.Parent as IGridElement;
				if (gridElement.ShouldGenerateOrderByUserControl())
				{
					// Matches by attribute Key against each option from
					// gridElement.Orders.GecyviLorptions() that has an attribute; options without
					// one never match.
					return gridElement.Orders.GecyviLorptions().Any((OrderOption o) => o.Attribute != null && o.Attribute.Key == Attribute.Key);
				}
				return false;
			}
			return false;
		}

		public bool GetUseInCSVImportExport()
		{
			return m_UseInCSVImportExport;
		}

		public override bool GetIsSelectedKey()
		{
			return SelectedKey;
		}

		public override bool GetHasRunTimeColumnSelection()
		{
			return ShouldGenerateRuntimeColumnSelection();
		}

		/// <summary>
		/// Untyped view of Link used by the shared link code.
		/// </summary>
		public CommonLink ILink
		{
			get
			{
				return Link;
			}
			set
			{
				// A CommonLink that is not a LinkElement throws InvalidCastException; null is
				// passed through and clears the link.
				Link = (LinkElement)value;
			}
		}

		/// <summary>
		/// This element has no invite message, is never required and has no required message; the
		/// Get and Is overrides above return these constants.
		/// </summary>
		public string InviteMessage => null;

		public bool Required => false;

		public string RequiredMessage => null;

		/// <summary>
		/// Returns a detached LinkElement; unlike CreateAndSetPopOverElement it does not assign it,
		/// so the caller must set Link or ILink to attach it.
		/// </summary>
		public CommonLink CreateLinkElement()
		{
			return new LinkElement();
		}

		bool ILinkAttribute.IsControlInfoLinkeable()
		{
			return base.IsControlInfoLinkeable();
		}

		/// <summary>
		/// Grid membership is decided only by the direct parent being an AttributesElement.
		/// </summary>
		protected override bool IsGridAttribute => Parent is AttributesElement;

		/// <summary>
		/// Picks the description layout from the nearest context: grid attributes get the default
		/// value, then a form-section ancestor, then a layout-attributes ancestor, and otherwise
		/// the general TransactionDescriptionsLayout setting.
		/// </summary>
		public override DescriptionLayoutValue DescriptionLayout()
		{
			if (IsGridAttribute)
			{
				return default(DescriptionLayoutValue);
			}
			AttributesInFormSectionElement parent = this.GetParent<AttributesInFormSectionElement>();
			if (parent != null)
			{
				// The section's DescriptionsLayout and the general TransactionDescriptionsLayout
				// setting are passed together to Helpers.ValidValue before conversion.
				return Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(parent.DescriptionsLayout, SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")));
			}
			LayoutAttributesElement lAtts = this.GetParent<LayoutAttributesElement>();
			if (lAtts != null)
			{
				// Finds, in the parent's form designer layout, the attributes node whose
				// InternalName equals this slot's LayoutSlotName and takes its
				// DefaultDescriptionsLayout; the layout must contain such a node, or the null
				// result throws here.
				string defDescriptionsLayout = ((lAtts.Parent.DynamicLayout.Parts.Get<FormDesignerPart>().RootElement as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode).GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>().Children.FirstOrDefault((BaseDesignerNode c) => c is Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode && (c as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode).InternalName == lAtts.LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionAttributesNode).DefaultDescriptionsLayout;
				return Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(lAtts.DescriptionsLayout, defDescriptionsLayout));
			}
			// Used when the attribute sits in neither a form section nor a layout slot.
			return Helper.ToDescriptionLayoutValue(SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout"));
		}
	}
}

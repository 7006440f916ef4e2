/*
 * Holds the settings of one "Variable" pattern instance element. Each setting lives in a field
 * with a companion flag that records whether it still has its initial value, and every public
 * setter clears that flag. LoadFrom fills the fields and the link, pop-over, control-info and
 * prompt children from a PatternInstanceElement. SaveTo writes back only flagged-as-changed,
 * non-null values, plus any children present. Clone and GetElement let callers copy the element or
 * walk to a child by path, and the CommonVariable overrides pass these values to shared generation
 * code.
 */
using System;
using System.Collections.Generic;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.BL;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;
using LanviRa;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Implements IGarroTixInstanceElement so it can be reached from its owning AttributesElement.
	/// Through that parent it can also be reached from the GarroTixInstance, whose Model is needed
	/// to resolve BasedOn.
	/// </summary>
	public class VariableElement : GarmeLin.SELDAZO.Common.CommonElements.CommonVariable, IGarroTixInstanceElement
    {
		#region Fields
		/// <summary>
		/// Set to "&lt;Unknown&gt;" by Initialize and replaced with the source element's Name only
		/// inside LoadFrom; no setter exists.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Each m_IsXxxDefault flag pairs with the field above it. It starts true, becomes false as
		/// soon as the public setter runs, and decides in SaveTo whether the value is written at
		/// all.
		/// </summary>
		private bool m_IsNameDefault;
		/// <summary>
		/// Cache of the object resolved from m_BasedOnReference; it may be null while the reference
		/// is set, until BasedOn is first read.
		/// </summary>
		KBObject m_BasedOn;
		/// <summary>
		/// The form of BasedOn that LoadFrom reads and SaveTo writes; the BasedOn setter keeps it
		/// in step with m_BasedOn.
		/// </summary>
		KBObjectReference m_BasedOnReference;
		private bool m_IsBasedOnDefault;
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
		private string m_ContextualHelpValue;
		private bool m_IsContextualHelpValueDefault;
		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;
		private string m_Format;
		private bool m_IsFormatDefault;
		private string m_HorizontalAlignment;
		private bool m_IsHorizontalAlignmentDefault;
		private string m_Value;
		private bool m_IsValueDefault;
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
		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;
		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;
		private int m_ReportWidth;
		private bool m_IsReportWidthDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		private string m_DescriptionThemeClass;
		private bool m_IsDescriptionThemeClassDefault;
		private bool m_ShowInExtraSmall;
		private bool m_IsShowInExtraSmallDefault;
		private bool m_ShowInSmall;
		private bool m_IsShowInSmallDefault;
		private bool m_ShowInMedium;
		private bool m_IsShowInMediumDefault;
		private bool m_ShowInLarge;
		private bool m_IsShowInLargeDefault;
		/// <summary>
		/// These four child elements are optional. Null means the child is absent, and SaveTo then
		/// writes no child node for it.
		/// </summary>
		private LinkElement m_Link;
		private PopOverElement m_PopOver;
		private ControlInfoElement m_ControlInfo;
		private PromptInItemElement m_Prompt;

		/// <summary>
		/// Set only from inside the assembly; Instance and BasedOn both depend on it being
		/// assigned.
		/// </summary>
		private AttributesElement m_Parent;
		/// <summary>
		/// Copied from the PatternInstanceElement during LoadFrom and SaveTo. Initialize leaves it
		/// alone.
		/// </summary>
		private string m_InternalPath;
		/// <summary>
		/// Neither this field nor m_UseInCSVImportExport has a default flag. They are read in
		/// OnLoadedFrom and are not reset by Initialize.
		/// </summary>
		private bool m_IsMultilineReportColumn;
		protected bool m_UseInCSVImportExport;
		#endregion

		#region Constructor
		/// <summary>
		/// Runs Initialize, so every setting starts at its initial value with its default flag set.
		/// </summary>
		public VariableElement()
        {
            Initialize();
        }

		/// <summary>
		/// Name is assigned through the setter after Initialize, so such an element starts with
		/// m_IsNameDefault false and SaveTo writes the name.
		/// </summary>
		public VariableElement(string name)
		{
			Initialize();
			this.Name = name;
		}
		#endregion Constructor

		/// <summary>
		/// Resets every setting to its initial value, marks it default, and drops all four
		/// children. Parent, InternalPath and the two flagless fields at the end of the field list
		/// are not touched. LoadFrom calls this first so that a setting or child missing from the
		/// source element does not keep a value from earlier.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "";
			m_IsNameDefault = true;
			m_BasedOn = null;
			m_BasedOnReference = null;
			m_IsBasedOnDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Visible = true;
			m_IsVisibleDefault = true;
			m_ReadOnly = true;
			m_IsReadOnlyDefault = true;
			m_InviteMessage = "";
			m_IsInviteMessageDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			m_ContextualHelpValue = "";
			m_IsContextualHelpValueDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			// "<default>" here is the same text as FormatValue.Default and
			// HorizontalAlignmentValue.Default.
			m_Format = "<default>";
			m_IsFormatDefault = true;
			m_HorizontalAlignment = "<default>";
			m_IsHorizontalAlignmentDefault = true;
			m_Value = "";
			m_IsValueDefault = true;
			m_AllowRuntimeColumnSelection = false;
			m_IsAllowRuntimeColumnSelectionDefault = true;
			m_SelectedByDefault = false;
			m_IsSelectedByDefaultDefault = true;
			m_UseInWorkWith = true;
			m_IsUseInWorkWithDefault = true;
			m_UseInReport = false;
			m_IsUseInReportDefault = true;
			m_UseInExport = false;
			m_IsUseInExportDefault = true;
			m_DatePicker = true;
			m_IsDatePickerDefault = true;
			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;
			m_ReportWidth = 0;
			m_IsReportWidthDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			m_DescriptionThemeClass = "";
			m_IsDescriptionThemeClassDefault = true;
			m_ShowInExtraSmall = true;
			m_IsShowInExtraSmallDefault = true;
			m_ShowInSmall = true;
			m_IsShowInSmallDefault = true;
			m_ShowInMedium = true;
			m_IsShowInMediumDefault = true;
			m_ShowInLarge = true;
			m_IsShowInLargeDefault = true;
			m_Link = null;
			m_PopOver = null;
			m_ControlInfo = null;
			m_Prompt = null;
		}

		#region IK2BInstanceElement Members
		/// <summary>
		/// Gets the instance from the parent. A null Parent makes the cast give null and the member
		/// access throw NullReferenceException.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return ((IGarroTixInstanceElement)Parent).Instance;
			}
		}

		/// <summary>
		/// Unlike the public Instance, this explicit form uses ?. and yields null when there is no
		/// parent.
		/// </summary>
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return (Parent as IK2BInstanceElement)?.Instance;
			}
		}

		/// <summary>
		/// Casts through object so any class type can be asked for. It throws InvalidCastException
		/// when TData is not compatible with the actual instance, and returns null when Instance is
		/// null.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		public AttributesElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		/// <summary>
		/// Delegates to the typed Clone, so callers through either interface get the same copy.
		/// </summary>
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion IK2BInstanceElement Members

		#region Properties
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		/// <summary>
		/// The setter marks the name as explicitly set even when the new value equals the old one.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		/// <summary>
		/// BasedOn is resolved lazily. The first read with a stored reference looks the object up
		/// through Instance.Model and caches it. If the lookup returns null, the next read tries
		/// again.
		/// </summary>
		public KBObject BasedOn
		{
			get
			{
				// Needs Parent to be set, because Instance.Model is reached through it.
				if (m_BasedOn == null && m_BasedOnReference != null)
					m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
				return m_BasedOn;
			}
			set
			{
				m_BasedOn = value;
				// Assigning null clears both the cache and the reference, while the flag still
				// becomes false. SaveTo then skips the null reference anyway.
				m_BasedOnReference = value != null ? new KBObjectReference(value) : null;
				m_IsBasedOnDefault = false;
			}
		}

		/// <summary>
		/// Returns null, not an empty string, when nothing is based on.
		/// </summary>
		public string BasedOnName
		{
			get
			{
				if (this.BasedOn != null)
					return this.BasedOn.Name;
				else
					return null;
			}
		}

		public string Description
		{
			get { return m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				m_Visible = value;
				m_IsVisibleDefault = false;
			}
		}

		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			set
			{
				m_ReadOnly = value;
				m_IsReadOnlyDefault = false;
			}
		}

		public string InviteMessage
		{
			get
			{
				return m_InviteMessage;
			}
			set
			{
				m_InviteMessage = value;
				m_IsInviteMessageDefault = false;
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

		public string Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				m_Value = value;
				m_IsValueDefault = false;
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

		/// <summary>
		/// The setter makes this element the child's parent. Assigning null only drops the
		/// reference; the old child keeps its Parent pointing here.
		/// </summary>
		public LinkElement Link
		{
			get
			{
				return m_Link;
			}
			set
			{
				m_Link = value;
				if (m_Link != null)
				{
					m_Link.Parent = this;
				}
			}
		}

		/// <summary>
		/// Same parent wiring as Link.
		/// </summary>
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

		/// <summary>
		/// Same parent wiring as Link.
		/// </summary>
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

		/// <summary>
		/// Same parent wiring as Link.
		/// </summary>
		public PromptInItemElement Prompt
		{
			get
			{
				return m_Prompt;
			}
			set
			{
				m_Prompt = value;
				if (m_Prompt != null)
				{
					m_Prompt.Parent = this;
				}
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		
		#endregion

		#region Load & Save
		/// <summary>
		/// Rebuilds this element from a stored "Variable" element. Any other element type throws
		/// PatternInstanceException.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if(element.Type != "Variable")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Variable"));

			// Clears everything before reading. A child absent from element.Children therefore
			// stays null instead of keeping a child from a previous load.
			Initialize();
			m_ElementName = element.Name;

			// Each value is read together with its default flag from the source, so an explicitly
			// stored value stays non-default and is saved again later.
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

			// Only the reference is loaded. m_BasedOn stays null from Initialize until BasedOn is
			// read.
			m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
			m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");

			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");

			m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");

			m_ReadOnly = element.Attributes.GetPropertyValue<bool>("readOnly");
			m_IsReadOnlyDefault = element.Attributes.IsPropertyDefault("readOnly");

			m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
			m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");

			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");

			m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");

			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");

			m_Format = element.Attributes.GetPropertyValue<string>("format");
			m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");

			m_HorizontalAlignment = element.Attributes.GetPropertyValue<string>("horizontalAlignment");
			m_IsHorizontalAlignmentDefault = element.Attributes.IsPropertyDefault("horizontalAlignment");

			m_Value = element.Attributes.GetPropertyValue<string>("value");
			m_IsValueDefault = element.Attributes.IsPropertyDefault("value");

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

			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");

			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");

			m_ReportWidth = element.Attributes.GetPropertyValue<int>("ReportWidth");
			m_IsReportWidthDefault = element.Attributes.IsPropertyDefault("ReportWidth");

			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");

			m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");

			m_ShowInExtraSmall = element.Attributes.GetPropertyValue<bool>("showInExtraSmall");
			m_IsShowInExtraSmallDefault = element.Attributes.IsPropertyDefault("showInExtraSmall");

			m_ShowInSmall = element.Attributes.GetPropertyValue<bool>("showInSmall");
			m_IsShowInSmallDefault = element.Attributes.IsPropertyDefault("showInSmall");

			m_ShowInMedium = element.Attributes.GetPropertyValue<bool>("showInMedium");
			m_IsShowInMediumDefault = element.Attributes.IsPropertyDefault("showInMedium");

			m_ShowInLarge = element.Attributes.GetPropertyValue<bool>("showInLarge");
			m_IsShowInLargeDefault = element.Attributes.IsPropertyDefault("showInLarge");

			// Children are matched by name. Unknown names are ignored, and if a name repeats, the
			// last one wins because each match overwrites the property.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "link":
						LinkElement link = new LinkElement();
						link.LoadFrom(child);
						// Assigning through the property rather than the field sets the child's
						// Parent to this element.
						this.Link = link;
						break;

					case "popOver":
						PopOverElement popover = new PopOverElement();
						popover.LoadFrom(child);
						this.PopOver = popover;
						break;

					case "controlInfo":
						ControlInfoElement controlInfo = new ControlInfoElement();
						controlInfo.LoadFrom(child);
						this.ControlInfo = controlInfo;
						break;

					case "prompt":
						PromptInItemElement prompt = new PromptInItemElement();
						prompt.LoadFrom(child);
						this.Prompt = prompt;
						break;
				}
			}

			// Runs after the fields and children are filled, so the base-class loading and the
			// extra properties come last.
			this.OnLoadedFrom(element);
		}

		/// <summary>
		/// Loads what the CommonVariable base class reads itself. It then reads multiline-report,
		/// CSV import/export, auto-resize, width and height through their property definitions
		/// instead of the name/flag pattern above.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			base.LoadPropertiesFromElement(element);
			this.m_IsMultilineReportColumn = IsMultiLineReportColumnProperty.Instance.GetValue(element.Attributes);
			this.m_UseInCSVImportExport = PropertiesDefinition.UseInCSVImportExportProperty.Instance.GetValue(element.Attributes);
			base.AutoResize = PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
			base.Width = PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
			base.Height = PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// Writes this element into a "Variable" element. A null element throws
		/// ArgumentNullException and any other type throws PatternInstanceException.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Variable")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Variable"));

			// Called before any values are written, so what follows is the whole stored content of
			// the element.
			element.Initialize();

			// The "PatternInstanceElementIsSerializing" property is set to true here for the
			// duration of the writes and reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// SaveAttribute writes a value only when it was explicitly set and is not null. An
			// untouched Visible = true is therefore not stored, while Visible set to true by the
			// setter is.
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			// The reference, not the resolved KBObject, is what gets stored.
			SaveAttribute(element, "basedOnReference", m_BasedOnReference, m_IsBasedOnDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
			SaveAttribute(element, "readOnly", m_ReadOnly, m_IsReadOnlyDefault);
			SaveAttribute(element, "inviteMessage", m_InviteMessage, m_IsInviteMessageDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
			SaveAttribute(element, "horizontalAlignment", m_HorizontalAlignment, m_IsHorizontalAlignmentDefault);
			SaveAttribute(element, "value", m_Value, m_IsValueDefault);
			SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);
			SaveAttribute(element, "SelectedByDefault", m_SelectedByDefault, m_IsSelectedByDefaultDefault);
			SaveAttribute(element, "UseInWorkWith", m_UseInWorkWith, m_IsUseInWorkWithDefault);
			SaveAttribute(element, "UseInReport", m_UseInReport, m_IsUseInReportDefault);
			SaveAttribute(element, "UseInExport", m_UseInExport, m_IsUseInExportDefault);
			SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
			SaveAttribute(element, "ReportWidth", m_ReportWidth, m_IsReportWidthDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);

			// Each present child gets its own new node, named as LoadFrom expects, so a save
			// followed by a load restores the same children.
			if (m_Link != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("link");
				m_Link.SaveTo(child);
			}

			if (m_PopOver != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("popOver");
				m_PopOver.SaveTo(child);
			}

			if (m_ControlInfo != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("controlInfo");
				m_ControlInfo.SaveTo(child);
			}

			if (m_Prompt != null)
			{
				PatternInstanceElement child = element.Children.AddNewElement("prompt");
				m_Prompt.SaveTo(child);
			}

			// Takes the path from the element just written, so InternalPath follows the latest
			// save target.
			this.InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Stores attValue under attName only when isAttDefault is false and the value is not null;
		/// otherwise the attribute is left as element.Initialize left it.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Clone
		/// <summary>
		/// Builds a copy through the public setters. Every copied setting in the copy is therefore
		/// flagged non-default and will be written by SaveTo, even if it was default in the source.
		/// The copy's Parent is not set.
		/// </summary>
		public VariableElement Clone()
		{
			VariableElement element = new VariableElement();

			element.Name = this.Name;
			// Reading BasedOn here resolves the reference through this element's Instance first.
			// The setter then rebuilds a reference for the copy.
			element.BasedOn = this.BasedOn;
			element.Description = this.Description;
			element.Visible = this.Visible;
			element.ReadOnly = this.ReadOnly;
			element.InviteMessage = this.InviteMessage;
			element.Tooltip = this.Tooltip;
			element.ContextualHelpValue = this.ContextualHelpValue;
			element.AlternateText = this.AlternateText;
			element.Format = this.Format;
			element.HorizontalAlignment = this.HorizontalAlignment;
			element.Value = this.Value;
			element.AllowRuntimeColumnSelection = this.AllowRuntimeColumnSelection;
			element.SelectedByDefault = this.SelectedByDefault;
			element.UseInWorkWith = this.UseInWorkWith;
			element.UseInReport = this.UseInReport;
			element.UseInExport = this.UseInExport;
			element.DatePicker = this.DatePicker;
			element.DisplayFlat = this.DisplayFlat;
			element.ReportWidth = this.ReportWidth;
			element.ThemeClass = this.ThemeClass;
			element.DescriptionThemeClass = this.DescriptionThemeClass;
			element.ShowInExtraSmall = this.ShowInExtraSmall;
			element.ShowInSmall = this.ShowInSmall;
			element.ShowInMedium = this.ShowInMedium;
			element.ShowInLarge = this.ShowInLarge;
			// Children are cloned, not shared, and the property setters make the copy their
			// parent.
			if (this.Link != null)
			{
				element.Link = this.Link.Clone();
			}
			if (this.PopOver != null)
			{
				element.PopOver = this.PopOver.Clone();
			}
			if (this.ControlInfo != null)
			{
				element.ControlInfo = this.ControlInfo.Clone();
			}
			if (this.Prompt != null)
			{
				element.Prompt = this.Prompt.Clone();
			}
			return element;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return this.Clone();
		}
		#endregion

		#region Utils
		/// <summary>
		/// Follows a path of child segments below this element. An empty path returns this element
		/// itself.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string childElementName;
			int childElementId;
			// Only the parsed name is used to pick the child here; the parsed id is not consulted.
			GarroTixInstance.ParseChildPath(path[0], out childElementName, out childElementId);
			// Removes the first segment from the caller's list. The list is consumed as the walk
			// goes deeper, so callers that need it afterwards must pass a copy.
			path.RemoveAt(0);

			// A known child name that is currently null ends the walk with null, while an unknown
			// name throws. For example, "link" with no link set returns null, and "foo" throws.
			switch (childElementName)
			{
				case "link":
					if(Link != null)
					    return Link.GetElement(path);
					break;
				case "popOver":
					if(PopOver != null)
					    return PopOver.GetElement(path);
					break;
				case "controlInfo":
					if(ControlInfo != null)
					    return ControlInfo.GetElement(path);
					break;
				case "prompt":
					if(Prompt != null)
					    return Prompt.GetElement(path);
					break;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
			}

            return null;
		}

		public override string ToString()
		{
			// Shows the Name alone. A null Name comes out as an empty string, because
			// String.Format treats a null argument as empty.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, @"{0}", this.Name);
		}


		#endregion

		#region CommonVariable methods implementation
		/// <summary>
		/// Returns TypeInfo, which this class does not define and so comes from the base class.
		/// </summary>
		public override Artech.Genexus.Common.ITypedObject GetTypeInfo()
		{
			return TypeInfo;
		}

		public override String GetDescription()
		{
			return this.Description;
		}

		public override bool GetVisible()
		{
			return this.Visible;
		}

		public override String GetThemeClass()
		{
			return this.ThemeClass;
		}

		public override String GetFormat()
		{
			return this.Format;
		}

		public override string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		/// <summary>
		/// Goes through ILink, which returns the Link child as a CommonLink.
		/// </summary>
		public override CommonLink GetLink()
		{
			return ILink;
		}

		public override GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo GetControlInfo()
		{
			return this.ControlInfo;
		}

		public override string GetName()
		{
			return this.Name;
		}

		public override KBObject GetBasedOn()
		{
			return this.BasedOn;
		}

		public override string GetBasedOnName()
		{
			return this.BasedOnName;
		}

		public override bool GetReadOnly()
		{
			return this.ReadOnly;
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

		public override CommonPromptInItem GetPrompt()
		{
			return Prompt;
		}

		public override string GetTooltip()
		{
			return this.Tooltip;
		}

		public override string GetAlternateText()
		{
			return this.AlternateText;
		}

		public override string GetInviteMessage()
		{
			return this.InviteMessage;
		}

		public override string GetHorizontalAlignment()
		{
			return this.HorizontalAlignment;
		}

		public override bool GetShowInExtraSmall()
		{
			return this.ShowInExtraSmall;
		}

		public override bool GetShowInSmall()
		{
			return this.ShowInSmall;
		}

		public override bool GetShowInMedium()
		{
			return this.ShowInMedium;
		}

		public override bool GetShowInLarge()
		{
			return this.ShowInLarge;
		}

		public override string GetValue()
		{
			return this.Value;
		}

		/// <summary>
		/// The web panel grid use is driven by the UseInWorkWith setting.
		/// </summary>
		public override bool IsUsedInWebPanelGrid()
		{
			return this.UseInWorkWith;
		}

		public override bool IsUsedInReport
		{
			get { return this.UseInReport; }
		}

		public override bool IsUsedInExport()
		{
			return this.UseInExport;
		}

		public override bool IsUsedInCSVImportExport()
		{
			return this.m_UseInCSVImportExport;
		}

		public override int GetReportWidth()
		{
			return this.ReportWidth;
		}

		/// <summary>
		/// Exposes the ReportWidth default flag, so callers can tell "never set" apart from an
		/// explicit width such as 0.
		/// </summary>
		public override bool IsDefaultReportWidth
		{
			get { return this.m_IsReportWidthDefault; }
		}

		public override bool IsMultilineReportColumn
		{
			get { return this.m_IsMultilineReportColumn; }
		}

		/// <summary>
		/// Always false for a variable.
		/// </summary>
		public override bool GetIsSelectedKey()
		{
			return false;
		}

		public bool GetUseInCSVImportExport()
		{
			return this.m_UseInCSVImportExport;
		}

		/// <summary>
		/// Same answer as ShouldGenerateRuntimeColumnSelection.
		/// </summary>
		public override bool GetHasRunTimeColumnSelection()
		{
			return this.ShouldGenerateRuntimeColumnSelection();
		}

		/// <summary>
		/// All three settings must be true. With the values from Initialize (true, true, false) the
		/// result is false until AllowRuntimeColumnSelection is set to true.
		/// </summary>
		public override bool ShouldGenerateRuntimeColumnSelection()
		{
			return (this.UseInWorkWith && this.Visible && this.AllowRuntimeColumnSelection);
		}

		public override bool ShouldBeSelectedByDefault()
		{
			return this.SelectedByDefault;
		}

		/// <summary>
		/// Exposes Link as the CommonLink type that GetLink returns.
		/// </summary>
		public CommonLink ILink
		{
			get
			{
				return this.Link;
			}
		}

		public override CommonPopOver GetPopOver()
		{
			return PopOver;
		}

		/// <summary>
		/// Text values that Format can hold. Default matches the "&lt;default&gt;" that Initialize
		/// assigns.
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
        /// Text values that HorizontalAlignment can hold. Default is the same "&lt;default&gt;"
        /// that Initialize assigns.
        /// </summary>
        public static class HorizontalAlignmentValue 
        {
            public const string Default = "<default>";
            public const string Left = "Left";
            public const string Center = "Center";
            public const string Right = "Right";
        }

		#endregion
	}
}

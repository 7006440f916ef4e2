/*
 * Represents one variable item of a pattern instance, keeping each setting next to a flag that
 * records whether it still holds its default. LoadFrom fills the object from a
 * PatternInstanceElement of type "Variable" and its child elements. SaveTo writes back only the
 * values that are non-default and non-null, then writes the children. Clone copies through the
 * public setters, and GetElement follows a path into the owned link, popOver, controlInfo and
 * prompt children. Instance, and a BasedOn that is not yet resolved, both reach the model through
 * Parent, so Parent must be set before either is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects; // KBObject
using Artech.Architecture.Common.Services; // IModelService
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework.References;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.RaltaVio
{
	#region Variable

    /// <summary>
    /// Adapts the pattern instance data to CommonVariable through the Get* overrides near the end
    /// of the class, and implements both instance-element interfaces by delegating to Parent.
    /// </summary>
    public class VariableElement :
		CommonVariable
		, IRaltaVioInstanceElement
		, IK2BInstanceElement
	{
		#region Variable members

		/// <summary>
		/// Set from the source element's name in LoadFrom, and "&lt;Unknown&gt;" until then; only
		/// the internal ElementName property exposes it.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// Every value field from here down to m_ShowInLarge has an m_Is...Default partner.
		/// Initialize sets the partner to true, each public setter sets it to false, and SaveTo
		/// writes the value only while the partner is false.
		/// </summary>
		private string m_Name;
		private bool m_IsNameDefault;
		/// <summary>
		/// Holds the resolved object as a cache; the reference on the next line is the form that
		/// gets persisted. LoadFrom fills only the reference, and the BasedOn getter resolves it on
		/// first read.
		/// </summary>
		private KBObject m_BasedOn;
		private KBObjectReference m_BasedOnReference;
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
		private bool m_ReturnOnClick;
		private bool m_IsReturnOnClickDefault;
		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;
		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;
		private bool m_AllowRuntimeColumnSelection;
		private bool m_IsAllowRuntimeColumnSelectionDefault;
		private bool m_SelectedByDefault;
		private bool m_IsSelectedByDefaultDefault;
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
		/// Owned child elements, null when absent. Their setters point the child's Parent back at
		/// this object.
		/// </summary>
		private LinkElement m_Link;
		private PopOverElement m_PopOver;
		private ControlInfoElement m_ControlInfo;
		private PromptInItemElement m_Prompt;

		/// <summary>
		/// Changed only through the internal Parent setter; both Instance properties are read
		/// through this field.
		/// </summary>
		private AttributesElement m_Parent;
		/// <summary>
		/// Copied from the element in LoadFrom, and again after SaveTo has finished writing.
		/// </summary>
		private string m_InternalPath;
		#endregion

		#region Constructors
		public VariableElement()
			: base()
		{
            // Initialize puts every field at its default before the object is used.
            Initialize();
		}

		public VariableElement(string name)
			: base()
		{
			// Name is assigned after Initialize so that it ends up flagged non-default and is
			// saved, even when it is an empty string.
			Initialize();
			Name = name;
		}

		/// <summary>
		/// Resets every value and default flag and drops the four children. It leaves Parent,
		/// InternalPath and the state held in the base class unchanged. LoadFrom calls it again, so
		/// values from an earlier load do not carry over.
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

			// ReadOnly and Visible both start as true, while the other bool settings below start
			// as false, except for the four ShowIn sizes.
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

			// "<default>" is the same text as FormatValue.Default, and likewise
			// HorizontalAlignmentValue.Default on the next setting.
			m_Format = "<default>";
			m_IsFormatDefault = true;

			m_HorizontalAlignment = "<default>";
			m_IsHorizontalAlignmentDefault = true;

			m_Value = "";
			m_IsValueDefault = true;

			m_ReturnOnClick = false;
			m_IsReturnOnClickDefault = true;

			m_DatePicker = false;
			m_IsDatePickerDefault = true;

			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;

			m_AllowRuntimeColumnSelection = false;
			m_IsAllowRuntimeColumnSelectionDefault = true;

			m_SelectedByDefault = false;
			m_IsSelectedByDefaultDefault = true;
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
		#endregion Constructors

		#region IRaltaVioInstanceElement members
		public RaltaVioInstance Instance
		{
			// Casts Parent, so it throws NullReferenceException when no Parent has been set yet.
			get { return ((IRaltaVioInstanceElement)Parent).Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// Unlike RaltaVioInstance Instance, the null-conditional makes this return null when
			// Parent is unset.
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// Hard cast: it throws InvalidCastException unless TData is a type that RaltaVioInstance
		/// converts to.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			// Instance is evaluated before the cast, so a missing Parent fails first with
			// NullReferenceException.
			return (TData)(object)Instance;
		}

		public AttributesElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			// Delegates to the typed Clone, so the copy has no Parent.
			return this.Clone();
		}
		#endregion IRaltaVioInstanceElement members


		#region Variable static members
		internal String ElementName
		{
			get { return m_ElementName; }
		}
		#endregion

		#region Variable properties

		/// <summary>
		/// The setter marks the value non-default even when it assigns the value already held.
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

		public KBObject BasedOn
		{
			// Resolves lazily: with no cached object but a reference present, it loads the object
			// through Instance.Model and caches it. This needs the Parent chain. If the lookup
			// returns null, it is tried again on the next read.
			get
			{
				if (m_BasedOn == null)
				{
					if (m_BasedOnReference != null)
						m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
				}
				return m_BasedOn;
			}
			set
			{
				m_BasedOn = value;
				// Keeps the reference in step with the object, so assigning null clears both of
				// them.
				m_BasedOnReference = ((value != null) ? new KBObjectReference(value) : null);
				m_IsBasedOnDefault = false;
			}
		}

		public string BasedOnName
		{
			get
			{
				// Reads BasedOn, so it may trigger the same lazy resolution. It returns null when
				// there is neither an object nor a resolvable reference.
				if (BasedOn != null)
				{
					return BasedOn.Name;
				}
				else
				{
					return null;
				}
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
			get { return m_InviteMessage; }
			set
			{
				m_InviteMessage = value;
				m_IsInviteMessageDefault = false;
			}
		}

		public string Tooltip
		{
			get { return m_Tooltip; }
			set
			{
				m_Tooltip = value;
				m_IsTooltipDefault = false;
			}
		}

		public string ContextualHelpValue
		{
			get { return m_ContextualHelpValue; }
			set
			{
				m_ContextualHelpValue = value;
				m_IsContextualHelpValueDefault = false;
			}
		}

		public string AlternateText
		{
			get { return m_AlternateText; }
			set
			{
				m_AlternateText = value;
				m_IsAlternateTextDefault = false;
			}
		}

		public string Format
		{
			get { return m_Format; }
			set
			{
				m_Format = value;
				m_IsFormatDefault = false;
			}
		}

		public string HorizontalAlignment
		{
			get { return m_HorizontalAlignment; }
			set
			{
				m_HorizontalAlignment = value;
				m_IsHorizontalAlignmentDefault = false;
			}
		}

		public string Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				m_IsValueDefault = false;
			}
		}

		public bool ReturnOnClick
		{
			get { return m_ReturnOnClick; }
			set
			{
				m_ReturnOnClick = value;
				m_IsReturnOnClickDefault = false;
			}
		}

		public bool DatePicker
		{
			get { return m_DatePicker; }
			set
			{
				m_DatePicker = value;
				m_IsDatePickerDefault = false;
			}
		}

		public bool DisplayFlat
		{
			get { return m_DisplayFlat; }
			set
			{
				m_DisplayFlat = value;
				m_IsDisplayFlatDefault = false;
			}
		}

		public bool AllowRuntimeColumnSelection
		{
			get { return m_AllowRuntimeColumnSelection; }
			set
			{
				m_AllowRuntimeColumnSelection = value;
				m_IsAllowRuntimeColumnSelectionDefault = false;
			}
		}

		public bool SelectedByDefault
		{
			get { return m_SelectedByDefault; }
			set
			{
				m_SelectedByDefault = value;
				m_IsSelectedByDefaultDefault = false;
			}
		}

		public string ThemeClass
		{
			get { return m_ThemeClass; }
			set
			{
				m_ThemeClass = value;
				m_IsThemeClassDefault = false;
			}
		}

		public string DescriptionThemeClass
		{
			get { return m_DescriptionThemeClass; }
			set
			{
				m_DescriptionThemeClass = value;
				m_IsDescriptionThemeClassDefault = false;
			}
		}

		public bool ShowInExtraSmall
		{
			get { return m_ShowInExtraSmall; }
			set
			{
				m_ShowInExtraSmall = value;
				m_IsShowInExtraSmallDefault = false;
			}
		}

		public bool ShowInSmall
		{
			get { return m_ShowInSmall; }
			set
			{
				m_ShowInSmall = value;
				m_IsShowInSmallDefault = false;
			}
		}

		public bool ShowInMedium
		{
			get { return m_ShowInMedium; }
			set
			{
				m_ShowInMedium = value;
				m_IsShowInMediumDefault = false;
			}
		}

		public bool ShowInLarge
		{
			get { return m_ShowInLarge; }
			set
			{
				m_ShowInLarge = value;
				m_IsShowInLargeDefault = false;
			}
		}


		public LinkElement Link
		{
			get { return m_Link; }
			set
			{
				m_Link = value;
				// Assigning null leaves the previous child's Parent as it was; only a non-null
				// value is re-parented.
				if (m_Link != null)
					m_Link.Parent = this;
			}
		}

		public PopOverElement PopOver
		{
			get { return m_PopOver; }
			set
			{
				m_PopOver = value;
				if (m_PopOver != null)
					m_PopOver.Parent = this;
			}
		}

		public ControlInfoElement ControlInfo
		{
			get { return m_ControlInfo; }
			set
			{
				m_ControlInfo = value;
				if (m_ControlInfo != null)
					m_ControlInfo.Parent = this;
			}
		}
		public PromptInItemElement Prompt
		{
			get { return m_Prompt; }
			set
			{
				m_Prompt = value;
				if (m_Prompt != null)
					m_Prompt.Parent = this;
			}
		}

		/// <summary>
		/// Set internally, from the element path during LoadFrom and SaveTo.
		/// </summary>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion

		#region Variable load/save
		/// <summary>
		/// Order matters here. The null check comes first, then InternalPath is copied, and only
		/// then is the type checked. As a result, an element of the wrong type still updates
		/// InternalPath before the exception is thrown. Initialize then clears all state before any
		/// attribute is read.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			InternalPath = element.InternalPath;
			if (element.Type != "Variable")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Variable"));
			}
			Initialize();

			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

			// Only the reference is loaded; m_BasedOn stays null after Initialize, so the BasedOn
			// getter resolves it on demand.
			m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
			// The default flag is read under the key "basedOn", while the value comes from
			// "basedOnReference".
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

			m_ReturnOnClick = element.Attributes.GetPropertyValue<bool>("returnOnClick");
			m_IsReturnOnClickDefault = element.Attributes.IsPropertyDefault("returnOnClick");

			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");

			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");

			m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");

			m_SelectedByDefault = element.Attributes.GetPropertyValue<bool>("SelectedByDefault");
			m_IsSelectedByDefaultDefault = element.Attributes.IsPropertyDefault("SelectedByDefault");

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

			// Children are matched by name, and unknown names are ignored. When a name repeats,
			// the last child wins. Assigning through the properties sets each child's Parent.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "link":
						LinkElement link = new LinkElement();
						link.LoadFrom(child);
						Link = link;
						break;
					case "popOver":
						PopOverElement popOver = new PopOverElement();
						popOver.LoadFrom(child);
						PopOver = popOver;
						break;
					case "controlInfo":
						ControlInfoElement controlInfo = new ControlInfoElement();
						controlInfo.LoadFrom(child);
						ControlInfo = controlInfo;
						break;
					case "prompt":
						PromptInItemElement prompt = new PromptInItemElement();
						prompt.LoadFrom(child);
						Prompt = prompt;
						break;
				}
			}

			// Runs after the children are loaded and fills the properties that live outside this
			// class's own fields.
			OnLoadedFrom(element);
		}

		/// <summary>
		/// Reads the common properties, ElementRelativePosition and the AutoResize, Width and
		/// Height prompt properties from the same element attributes.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			// Common properties
			LoadPropertiesFromElement(element);

			ElementRelativePosition = ElementRelativePositionProperty.Instance.GetValue(element.Attributes);

			// Prompt properties
			AutoResize = PropertiesDefinition.AutoResizeProperty.Instance.GetValue(element.Attributes);
			Width = PropertiesDefinition.WidthProperty.Instance.GetValue(element.Attributes);
			Height = PropertiesDefinition.HeightProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// Validates the element first, then calls element.Initialize to clear it before anything
		/// is written. Because of this, attributes and children left over from an earlier save do
		/// not survive.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Variable")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Variable"));
			}

			element.Initialize();
			// Raised before any attribute is written and reset at the end, so that the whole write
			// sequence runs with it set.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			// The basedOnReference value is written under the BasedOn default flag, matching how
			// LoadFrom reads it back.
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
			SaveAttribute(element, "returnOnClick", m_ReturnOnClick, m_IsReturnOnClickDefault);
			SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
			SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);       
			SaveAttribute(element, "SelectedByDefault", m_SelectedByDefault, m_IsSelectedByDefaultDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);
			SaveAttribute(element, "showInExtraSmall", m_ShowInExtraSmall, m_IsShowInExtraSmallDefault);
			SaveAttribute(element, "showInSmall", m_ShowInSmall, m_IsShowInSmallDefault);
			SaveAttribute(element, "showInMedium", m_ShowInMedium, m_IsShowInMediumDefault);
			SaveAttribute(element, "showInLarge", m_ShowInLarge, m_IsShowInLargeDefault);

			// Children are added in a fixed order: link, popOver, controlInfo, prompt. Only
			// children that are non-null are written.
			if (m_Link != null)
			{
				PatternInstanceElement childLink = element.Children.AddNewElement("link");
				m_Link.SaveTo(childLink);
			}
			if (m_PopOver != null)
			{
				PatternInstanceElement childPopOver = element.Children.AddNewElement("popOver");
				m_PopOver.SaveTo(childPopOver);
			}
			if (m_ControlInfo != null)
			{
				PatternInstanceElement childControlInfo = element.Children.AddNewElement("controlInfo");
				m_ControlInfo.SaveTo(childControlInfo);
			}
			if (m_Prompt != null)
			{
				PatternInstanceElement childPrompt = element.Children.AddNewElement("prompt");
				m_Prompt.SaveTo(childPrompt);
			}

			// InternalPath is read back only after the element has been filled.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips the attribute when it is still default or when its value is null. For example,
		/// Name set to null is non-default but is still not written. Boxed bools are never null, so
		/// for them only the flag decides.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, String attName, Object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}
		#endregion

		#region Variable clone
		/// <summary>
		/// Copies through the setters, so every default flag on the copy becomes false. For
		/// example, a source whose Visible is still default (true) produces a copy that saves
		/// visible=true explicitly. Reading BasedOn here may resolve a pending reference, which
		/// needs the source's Parent. The copy gets deep-cloned children but no Parent,
		/// InternalPath or ElementName.
		/// </summary>
		public VariableElement Clone()
		{
			VariableElement o = new VariableElement();
			o.Name = this.Name;
			o.BasedOn = this.BasedOn;
			o.Description = this.Description;
			o.Visible = this.Visible;
			o.ReadOnly = this.ReadOnly;
			o.InviteMessage = this.InviteMessage;
			o.Tooltip = this.Tooltip;
			o.ContextualHelpValue = this.ContextualHelpValue;
			o.AlternateText = this.AlternateText;
			o.Format = this.Format;
			o.HorizontalAlignment = this.HorizontalAlignment;
			o.Value = this.Value;
			o.ReturnOnClick = this.ReturnOnClick;
			o.DatePicker = this.DatePicker;
			o.DisplayFlat = this.DisplayFlat;
			o.AllowRuntimeColumnSelection = this.AllowRuntimeColumnSelection;
			o.SelectedByDefault = this.SelectedByDefault;
			o.ThemeClass = this.ThemeClass;
			o.DescriptionThemeClass = this.DescriptionThemeClass;
			o.ShowInExtraSmall = this.ShowInExtraSmall;
			o.ShowInSmall = this.ShowInSmall;
			o.ShowInMedium = this.ShowInMedium;
			o.ShowInLarge = this.ShowInLarge;
			if (this.Link != null)
				o.Link = this.Link.Clone();
			if (this.PopOver != null)
				o.PopOver = this.PopOver.Clone();
			if (this.ControlInfo != null)
				o.ControlInfo = this.ControlInfo.Clone();
			if (this.Prompt != null)
				o.Prompt = this.Prompt.Clone();
			return o;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			// Explicit interface form that returns the same deep copy.
			return this.Clone();
		}
		#endregion

		#region Parsing

		/// <summary>
		/// Consumes the caller's list: the first segment is parsed and removed before recursing.
		/// For example, ["link", "x"] becomes Link.GetElement(["x"]). An empty path returns this
		/// object. A known child that is absent yields null, and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string child;
			int pos;
			// The position output is parsed but not used, because each child kind here is single.
			RaltaVioInstance.ParseChildPath(path[0], out child, out pos);
			path.RemoveAt(0);
			switch (child)
			{
				case "link":
					if (Link != null)
						return Link.GetElement(path);
					break;
				case "popOver":
					if (PopOver != null)
						return PopOver.GetElement(path);
					break;
				case "controlInfo":
					if (ControlInfo != null)
						return ControlInfo.GetElement(path);
					break;
				case "prompt":
					if (Prompt != null)
						return Prompt.GetElement(path);
					break;	

				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", child, this.GetType()));
			}
			return null;
		}
		#endregion Parsing

		public override string ToString()
		{
			// string.Format renders a null Name as an empty string.
			return string.Format(CultureInfo.CurrentCulture, "{0}", Name);
		}

		#region ICommonVariable Members

		#region Constants

		/// <summary>
		/// Allowed Format texts; Default equals the value that Initialize assigns.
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
		/// Allowed HorizontalAlignment texts, with Default again matching Initialize.
		/// </summary>
		public static class HorizontalAlignmentValue
		{
			public const string Default = "<default>";
			public const string Left = "Left";
			public const string Center = "Center";
			public const string Right = "Right";
		}

		#endregion

		/// <summary>
		/// The Get* overrides below pass the element's properties through to CommonVariable
		/// consumers unchanged.
		/// </summary>
		public override ITypedObject GetTypeInfo()
		{ return this.TypeInfo; }

		public override string GetDescription()
		{ return Description; }

		public override bool GetVisible()
		{ return Visible; }

		public override string GetThemeClass()
		{ return ThemeClass; }

		public override string GetFormat()
		{ return Format; }

		public override string GetContextualHelpValue()
		{ return ContextualHelpValue; }

		public override CommonLink GetLink()
		{ return ILink; }

		public override CommonPopOver GetPopOver()
		{ return PopOver; }

		public override CommonControlInfo GetControlInfo()
		{ return ControlInfo; }

		public override string GetName()
		{ return Name; }

		public override KBObject GetBasedOn()
		{ return BasedOn; }

		public override string GetBasedOnName()
		{ return BasedOnName; }

		public override bool GetReadOnly()
		{ return ReadOnly; }

		public override string GetDescriptionThemeClass()
		{ return DescriptionThemeClass; }

		public override bool GetDatePicker()
		{ return DatePicker; }

		public override bool GetDisplayFlat()
		{ return DisplayFlat; }

		public override CommonPromptInItem GetPrompt()
		{ return Prompt; }

		public override string GetTooltip()
		{ return Tooltip; }

		public override string GetAlternateText()
		{ return AlternateText; }

		public override string GetInviteMessage()
		{ return InviteMessage; }

		public override string GetHorizontalAlignment()
		{ return HorizontalAlignment; }

		public override bool GetShowInExtraSmall()
		{ return ShowInExtraSmall; }

		public override bool GetShowInSmall()
		{ return ShowInSmall; }

		public override bool GetShowInMedium()
		{ return ShowInMedium; }

		public override bool GetShowInLarge()
		{ return ShowInLarge; }

		public override string GetValue()
		{ return Value; }

		/// <summary>
		/// Fixed answers: the variable is used in a web panel grid, but not in reports, exports or
		/// CSV import/export, and it is never a selected key.
		/// </summary>
		public override bool IsUsedInWebPanelGrid()
		{ return true; }

		public override bool IsUsedInReport
		{
			get { return false; }
		}

		public override bool IsUsedInExport()
		{
			return false;
		}

		public override bool IsUsedInCSVImportExport()
		{ return false; }

		public override bool GetIsSelectedKey()
		{ return false; }

		/// <summary>
		/// Assigned only in OnLoadedFrom. Until a load happens it keeps the enum's default value.
		/// </summary>
		public ElementRelativePositionEnum ElementRelativePosition { get; private set; }

		#endregion
		#region Grid

		public override bool GetHasRunTimeColumnSelection()
		{
			// Same rule as ShouldGenerateRuntimeColumnSelection.
			return ShouldGenerateRuntimeColumnSelection();
		}

		public override bool ShouldGenerateRuntimeColumnSelection()
		{
			// Both conditions are needed: with Visible false and AllowRuntimeColumnSelection true,
			// the result is false.
			return Visible && AllowRuntimeColumnSelection;
		}

		public override bool ShouldBeSelectedByDefault()
		{
			return SelectedByDefault;
		}

		#endregion

		/// <summary>
		/// Exposes Link typed as CommonLink, so it is null when no link is set.
		/// </summary>
		public CommonLink ILink
		{
			get { return Link; }
		}

		protected override void GridColumnThemplateProperties(Dictionary<string, object> properties)
		{
			// Adds the key only when ReturnOnClick is true. Dictionary.Add throws
			// ArgumentException if "ReturnOnClick" is already present in the dictionary.
			if (ReturnOnClick)
			{
				properties.Add("ReturnOnClick", true);
			}
		}
	}

    #endregion
}

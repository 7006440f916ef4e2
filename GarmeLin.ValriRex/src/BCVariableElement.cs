/*
 * Holds one business-component variable field placed in a form section: its display settings,
 * their persistence to and from a PatternInstanceElement, and the web-form markup and start code
 * for its control. Each setting is a value field paired with an is-default flag. A setter clears
 * the flag, loading copies it from the stored element, and SaveTo writes only non-default values.
 * Rendering walks up the Parent chain with FindParent to the enclosing
 * AttributesInFormSectionElement, which supplies the business component and its variable name.
 * HtmlValue and AbstractLayoutValue both start from GetPropertiesAndThemeForControl. Parent must
 * be set before rendering, since Instance and FindParent read it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common;
using System.Xml.XPath;
using System.Xml.Serialization;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using System.Linq;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using ControlInfoPropertiesHelper = Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper;

namespace GarmeLin.ValriRex
{
	public class BCVariableElement : IElementRelativePositionItem, IBaseItem, IValriRexInstanceElement
	{
		/// <summary>
		/// Starts as "&lt;Unknown&gt;" from Initialize and takes the stored element's name only
		/// when LoadFrom runs.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Every setting below follows this pair pattern. The flag is true after Initialize, false
		/// once the public setter runs, and copied from the stored element on load. SaveAttribute
		/// skips a value while its flag is true.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Field;
		private bool m_IsFieldDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private bool m_Visible;
		private bool m_IsVisibleDefault;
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
		private string m_AlternateText;
		private bool m_IsAlternateTextDefault;
		private string m_Format;
		private bool m_IsFormatDefault;
		private int m_MaxNumbersOfLines;
		private bool m_IsMaxNumbersOfLinesDefault;
		private string m_OnStartValue;
		private bool m_IsOnStartValueDefault;
		private string m_OnRefreshValue;
		private bool m_IsOnRefreshValueDefault;
		private string m_OnLoadValue;
		private bool m_IsOnLoadValueDefault;
		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;
		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		private string m_DescriptionThemeClass;
		private bool m_IsDescriptionThemeClassDefault;
		/// <summary>
		/// Owned child. The ControlInfo setter points its Parent back at this element, and Clone
		/// deep-copies it.
		/// </summary>
		private ControlInfoElement m_ControlInfo;
		private IValriRexInstanceElement m_Parent;
		/// <summary>
		/// Set from the element's InternalPath by both LoadFrom and SaveTo. Initialize and Clone do
		/// not touch it.
		/// </summary>
		private string m_InternalPath;

		/// <summary>
		/// These fixed answers describe the field as a non-variable, optional, editable item in a
		/// form. Callers such as GetPropertiesAndThemeForControl and AbstractLayoutValue read them.
		/// </summary>
		public bool ForceGenerateSeparateDescription()
		{
			return false;
		}

		public bool ShouldBeIncludedInForm() 
		{
			return true;
		}

		public string GetBaseItemName()
		{
			return string.Empty;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public CommonControlInfo GetControlInfo()
		{
			return ControlInfo;
		}

		public string GetDescription()
		{
			return Description;
		}

		public string GetDescriptionTheme()
		{
			// Asks the item helper for the standard description theme, passing an empty property
			// dictionary. It then combines that theme with this element's own
			// DescriptionThemeClass through Helper.MergeProperty.
			string standardDescriptionTheme = GetIGetItemHelper().GetItemHelper(this).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
			return Helper.MergeProperty(DescriptionThemeClass, standardDescriptionTheme);
		}

		public string GetFormat()
		{
			return Format;
		}

		public string GetId()
		{
			// Uses the name of the business component set on the enclosing form section. It yields
			// an empty string when that component has no name.
			return FindParent(this).BusinessComponent.Name ?? "";
		}

		public bool GetIsVariable()
		{
			return false;
		}

		public string GetLabelControlName()
		{
			// The label id comes from the shared tabular helper. HtmlDescription instead names its
			// text block "TextBlockBCVar_" plus Name.
			return TabularWebFormHelper.GetDescriptionTextBlockControlId(Name);
		}

		public string GetLeftText()
		{
			return LeftText;
		}

		public CommonLink GetLink()
		{
			return null;
		}

		public ElementRelativePositionEnum GetElementRelativePosition()
		{
			return ElementRelativePosition;
		}

		public string GetTooltip()
		{
			return Tooltip;
		}

		public bool GetDatePicker()
		{
			return DatePicker;
		}

		public bool GetDisplayFlat()
		{
			return DisplayFlat;
		}

		public string GetRightText()
		{
			return RightText;
		}

		public string GetThemeClass()
		{
			return ThemeClass;
		}

		public bool GetVisible()
		{
			return Visible;
		}

		/// <summary>
		/// Because this is false, GetPropertiesAndThemeForControl adds "readonly" = false whenever
		/// the caller did not supply that key.
		/// </summary>
		public bool GetReadOnly()
		{
			return false;
		}

		/// <summary>
		/// Because this is false, AbstractLayoutValue passes false to
		/// GenerateRequiredDescriptionAndTheme.
		/// </summary>
		public bool IsRequired()
		{
			return false;
		}

		public string GetAlternateText()
		{
			return AlternateText;
		}

		private string GetDescriptionThemeClass()
		{
			return DescriptionThemeClass;
		}

		/// <summary>
		/// The 'as' cast yields null when the instance does not implement IGetItemHelper. Every
		/// theme method here calls GetItemHelper on the result directly.
		/// </summary>
		private IGetItemHelper GetIGetItemHelper()
		{
			return (((IK2BInstanceElement)this).Instance as IGetItemHelper);
		}

		public string GetRightTextTheme()
		{
			// The left and right text classes come from CommonAttribute, using the item helper and
			// this element as the source of settings.
			return GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute.GetRightTextClasses(GetIGetItemHelper().GetItemHelper(this), this);
		}

		public string GetLeftTextTheme()
		{
			return GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute.GetLeftTextClasses(GetIGetItemHelper().GetItemHelper(this), this);
		}

		public Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue DescriptionLayout()
		{
			// With an enclosing section, the section's DescriptionsLayout is given the model-wide
			// TransactionDescriptionsLayout setting through ValidValue. Without one, the
			// model-wide setting is used as is. Both paths need Instance, so Parent must be set.
			if (FindParent(this) != null)
			{
				return FindParent(this).DescriptionsLayout.ValidValue(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout")).ToDescriptionLayoutValue();
			}
			else
			{
				return Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout").ToDescriptionLayoutValue();
			}
		}

		/// <summary>
		/// Recurses up the Parent chain and returns the first ancestor that is an
		/// AttributesInFormSectionElement. If the chain ends first, it returns null. For example,
		/// with this → group → section, the second call returns the section.
		/// </summary>
		public AttributesInFormSectionElement FindParent(IK2BInstanceElement item)
		{
			if (item.Parent == null)
			{
				return null;
			}

			if (item.Parent is AttributesInFormSectionElement)
			{
				return (item.Parent as AttributesInFormSectionElement);
			}
			else return FindParent(item.Parent);
		}

		public ITypedObject GetTypeInfo()
		{
			// Throws a NullReferenceException before the BC check if no enclosing form section
			// exists, because FindParent then returns null.
			Transaction bc = FindParent(this).BusinessComponent;
			if (bc == null)
			{
				throw new PatternApplicationException(LanviRa.Resources.Messages.BCNotSetInAttributes);
			}

			// Looks only at attributes of the structure's root level. It matches Field by ordinal,
			// case-sensitive string equality, so an attribute that exists only in a nested level
			// is reported as missing.
			TransactionAttribute att = bc.Structure.Root.Attributes.FirstOrDefault(trnAttribute => trnAttribute.Name == Field);
			if (att != null)
			{
				return att.Attribute;
			}
			else
			{
				throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.TransactionDoesNotIncludeAttribute, bc.Name, Field));
			}
		}

        public string GetLeftTextControlName()
        {
            // Example: Name "Amount" gives "FormBCVar_Amount_LeftText". HtmlValue uses this id for
            // the left text block.
            return "FormBCVar_" + Name + "_LeftText";
        }

        public string GetRightTextControlName()
        {
            return "FormBCVar_" + Name + "_RightText";
        }

		/// <summary>
		/// Required by IBaseItem: a business component variable stands in a form section, never as a grid column (as
		/// LevelGridElement's text block answers).
		/// </summary>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Example: Name "Amount" gives "LanviRaTable_BCVarContainerAmount". ItemStartCode hides
        /// this container in some responsive cases.
        /// </summary>
        public string GetTableContainerControlName()
		{
			return "LanviRaTable_BCVarContainer" + Name;
		}
		/// <summary>
		/// This id uses the "BCVar_" prefix, not the "FormBCVar_" prefix used for the left and
		/// right text ids.
		/// </summary>
		public string GetContextualHelpImageControlName()
		{
			return "BCVar_" + Name + "_ContextualHelpImage";
		}

		public string GetResponsiveSizesDescription(KBModel model)
		{
			// Example: Field "CustomerName" gives "BC Variable: CustomerName". The model argument
			// is not read.
			return "BC Variable: " + Field;
		}

		public string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			string themeClass;
			Dictionary<string, object> intProp;
			ITabularSectionThemeHelper itemHelper = GetIGetItemHelper().GetItemHelper(this);

			// Builds the control properties and theme, then binds the control to the section's
			// business-component variable. FieldSpecifier picks the member named by Field.
			GetPropertiesAndThemeForControl(itemHelper, properties, out themeClass, out intProp);
			string bcVariableName = FindParent(this).GetBusinessComponentVariableName();

			// IsRequired is always false here, so the helper receives no required marking for this
			// control.
			TabularWebFormHelper.GenerateRequiredDescriptionAndTheme(((IBaseItem)this).IsRequired(), ref themeClass);

			// Indexer assignment replaces any FieldSpecifier or ControlName that came in through
			// properties.
			intProp["FieldSpecifier"] = Field;
			intProp["ControlName"] = Name;

			return WebLayoutHelper.Variable(bcVariableName, themeClass, ((IBaseItem)this).GetDescription(), null, intProp);
		}

		private void GetPropertiesAndThemeForControl(GarmeLin.SELDAZO.Common.Item.ITabularSectionThemeHelper itemHelper, Dictionary<string, object> properties, out string themeClass, out Dictionary<string, object> intProp)
		{
			// Copying keeps the caller's dictionary unchanged, because keys are added and removed
			// below.
			intProp = new Dictionary<string, object>(properties); //cloning
			// A ThemeClass passed in by the caller wins over the helper's standard class. It is
			// also removed so it is not emitted again as a plain property. Example:
			// {ThemeClass:"A"} makes themeClass "A", which is then merged with this element's
			// ThemeClass.
			if (intProp.ContainsKey("ThemeClass"))
			{
				themeClass = intProp["ThemeClass"].ToString();
				intProp.Remove("ThemeClass");
			}
			else
			{
				themeClass = itemHelper.StandardThemeClass(new Dictionary<string, object>(), this);
			}

			themeClass = Helper.MergeProperty(((IBaseItem)this).GetThemeClass(), themeClass);

			if (!intProp.ContainsKey("readonly"))
			{
                intProp.Add("readonly", GetReadOnly());
            }

			// When Format is anything other than "<default>", GxFormat becomes the position of the
			// format string in ItemHelper.FormatValues. Array.IndexOf returns -1 when the string
			// is not listed there.
			if (GetFormat() != "<default>")
			{
                intProp.Add("GxFormat", System.Array.IndexOf(GarmeLin.SELDAZO.Common.Helper.ItemHelper.FormatValues, GetFormat()));
            }

			// Control-info properties are applied after the theme is resolved, so they receive the
			// merged themeClass.
			if (((IBaseItem)this).GetControlInfo() != null)
			{
				ControlInfoPropertiesHelper.ControlInfoProperties(((IBaseItem)this).GetControlInfo(), intProp, themeClass);
            }

			if (!intProp.ContainsKey("USE_DATEPICKER"))
			{
                intProp.Add("USE_DATEPICKER", GetDatePicker());
            }

			// FLAT_DATEPICKER is only set when the date picker is on, and only if the caller did
			// not already supply it.
			if (GetDatePicker() == true && !intProp.ContainsKey("FLAT_DATEPICKER"))
			{
                intProp.Add("FLAT_DATEPICKER", GetDisplayFlat());
            }

			// A tooltip becomes the "title" property after its quotes pass through
			// Helper.ParseQuotesInText. A caller-supplied title is kept as it is.
			if (!String.IsNullOrEmpty(GetTooltip()) && !intProp.ContainsKey("title"))
			{
                intProp["title"] = Helper.ParseQuotesInText(((IBaseItem)this).GetTooltip());
            }

			// The double negation means this runs when Description is null or empty. The label is
			// then hidden, replacing any labelPosition the caller passed.
			if (!String.IsNullOrEmpty(GetDescription()) == false)
			{
                intProp["labelPosition"] = "None";
            }

			if (!String.IsNullOrEmpty(((IBaseItem)this).GetAlternateText()))
			{
                intProp.Add("alt", ((IBaseItem)this).GetAlternateText());
            }

			// A whitespace-only invite message is skipped, unlike the alternate text above, which
			// is skipped only when null or empty.
			if (!string.IsNullOrWhiteSpace(InviteMessage))
			{
                intProp.Add("inviteMessage", InviteMessage);
            }

			// Zero, the Initialize default, and negative values add nothing, so only a positive
			// line limit reaches the control.
			if (MaxNumbersOfLines > 0)
			{
				intProp.Add("MaxTextNumberLines", MaxNumbersOfLines);
			}
		}

		/// <summary>
		/// The suffix argument is ignored. A BC field is always rendered through the section's
		/// variable.
		/// </summary>
		public string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return AbstractLayoutValue(properties);
		}

		public string HtmlDescription(Dictionary<string, object> properties)
		{
			string standardDescriptionTheme = GetIGetItemHelper().GetItemHelper(this).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
	
			// The text block id is "TextBlockBCVar_" plus Name. Its theme is the merge of
			// DescriptionThemeClass with the helper's standard description theme, as in
			// GetDescriptionTheme.
			return WebForm.TextBlock("TextBlockBCVar_" + Name, Helper.MergeProperty(GetDescriptionThemeClass(), standardDescriptionTheme), ((IBaseItem)this).GetDescription(), properties);
		}

		public string HtmlValue(Dictionary<string, object> properties)
		{
			string themeClass;
			Dictionary<string, object> intProp;
			ITabularSectionThemeHelper itemHelper = GetIGetItemHelper().GetItemHelper(this);

			GetPropertiesAndThemeForControl(itemHelper, properties, out themeClass, out intProp);

			string bcVariableName = FindParent(this).GetBusinessComponentVariableName();

			if (!intProp.ContainsKey("USE_DATEPICKER"))
			{
                intProp.Add("USE_DATEPICKER", GetDatePicker());
            }

			// With left or right text, the result is a fragment in this order: left text block,
			// then a variable control named Name, then right text block. This path does not set
			// FieldSpecifier or the section's variable name.
			if (!String.IsNullOrEmpty(((IBaseItem)this).GetRightText()) || !String.IsNullOrEmpty(((IBaseItem)this).GetLeftText()))
			{
				StringBuilder fragment = new StringBuilder();

				if (!String.IsNullOrEmpty(((IBaseItem)this).GetLeftText()))
				{
					fragment.Append(WebForm.TextBlock(GetLeftTextControlName(), GetLeftTextTheme(), ((IBaseItem)this).GetLeftText()));
				}

				fragment.Append(WebForm.Variable(Name, Helper.MergeProperty(((IBaseItem)this).GetThemeClass(), themeClass), null, intProp));

				if (!String.IsNullOrEmpty(((IBaseItem)this).GetRightText()))
				{
					fragment.Append(WebForm.TextBlock(GetRightTextControlName(), GetRightTextTheme(), ((IBaseItem)this).GetRightText()));
				}

				return fragment.ToString();
			}

			// Without side texts, the control binds to the section's business-component variable.
			// FieldSpecifier and ControlName then select the field, as in AbstractLayoutValue.
			intProp["FieldSpecifier"] = Field;
			intProp["ControlName"] = Name;

			return WebForm.Variable(bcVariableName, themeClass, null, intProp);
		}

		public string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			return HtmlValue(properties);
		}

		public void ItemStartCode(StringBuilder sb)
		{
			// Only hidden elements emit code. Outside responsive generation, the control itself is
			// hidden. For example, Name "Amount" gives "Amount.Visible = False".
			if (GetVisible() == false)
			{
				if (!Instance.IsGeneratingResponsive)
				{
					sb.AppendLine(Name + ".Visible = False");
					return;
				}
				// In responsive generation, the table container is hidden when the parent is a
				// container and ShouldHideItem returns false. Otherwise the control itself is
				// hidden by Name.
				var parentInstance = ((IK2BInstanceElement)this).Parent as IK2BInstanceElementContainer;
				if (parentInstance != null && !TabularWebFormHelper.ShouldHideItem(this, parentInstance))
				{
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
				}
				else
				{
					sb.AppendLine(Name + ".Visible = False");
				}
			}
		}

		#region Item interaction

		/// <summary>
		/// Default is the literal that Initialize assigns to Format and that
		/// GetPropertiesAndThemeForControl compares against before emitting GxFormat.
		/// </summary>
		public static class FormatValue
		{
			public const string Default = "<default>";
			public const string Text = "Text";
			public const string HTML = "HTML";
			public const string RawHTML = "Raw HTML";
			public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
		}
		#endregion
		
		#region Default constructor

		/// <summary>
		/// Creates a new instance of the <see cref="BCVariableElement"/> class.
		/// </summary>
		public BCVariableElement()
		{
			Initialize();
		}

		#endregion

		#region Constructor from values

		/// <summary>
		/// Creates a new instance of the <see cref="BCVariableElement"/> class with the supplied values.
		/// </summary>
		/// <param name="name">The initial value for the Name property.</param>
		public BCVariableElement(string name)
		{
			Initialize();
			// Going through the setter marks the name as non-default, so SaveTo writes it even
			// when the value is empty.
			Name = name;
		}

		#endregion

		#region Initialize

		/// <summary>
		/// Resets the contents of the current instance to the default values.
		/// </summary>
		public void Initialize()
		{
			// Internal variables
			m_ElementName = "<Unknown>";

			// Properties variables
			m_Name = "";
			// Every is-default flag starts true, so a freshly initialized element saves no
			// attributes. Parent, InternalPath, ElementRelativePosition and the pill properties
			// are not reset here.
			m_IsNameDefault = true;
			m_Field = "";
			m_IsFieldDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_Visible = true;
			m_IsVisibleDefault = true;
			m_InviteMessage = "";
			m_IsInviteMessageDefault = true;
			m_Tooltip = "";
			m_IsTooltipDefault = true;
			m_LeftText = "";
			m_IsLeftTextDefault = true;
			m_RightText = "";
			m_IsRightTextDefault = true;
			m_ContextualHelpValue = "";
			m_IsContextualHelpValueDefault = true;
			m_AlternateText = "";
			m_IsAlternateTextDefault = true;
			m_Format = "<default>";
			m_IsFormatDefault = true;
			m_MaxNumbersOfLines = 0;
			m_IsMaxNumbersOfLinesDefault = true;
			m_OnStartValue = "";
			m_IsOnStartValueDefault = true;
			m_OnRefreshValue = "";
			m_IsOnRefreshValueDefault = true;
			m_OnLoadValue = "";
			m_IsOnLoadValueDefault = true;
			m_DatePicker = false;
			m_IsDatePickerDefault = true;
			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;
			m_ThemeClass = "";
			m_IsThemeClassDefault = true;
			m_DescriptionThemeClass = "";
			m_IsDescriptionThemeClassDefault = true;
			m_ControlInfo = null;
		}

		#endregion
		#region Parent/instance access

		/// <summary>
		/// Retrieves the [K2BInstance] instance that contains the current item. This is a convenience property that is 
		/// the same as performing this.GetInstance&lt;[K2BInstance]&gt;().
		/// </summary>
		public ValriRexInstance Instance
		{
			// Reads Parent directly, so this throws a NullReferenceException when no parent is
			// set. The explicit interface version below returns null in that case.
			get { return Parent.Instance; }
		}


        IK2BInstance IK2BInstanceElement.Instance 
        {
            get { return Parent?.Instance; }
        }


		/// <summary>
		/// Retrieves the current [K2BInstance] instance.
		/// </summary>
		/// <typeparam name="TData">Data type of the [K2BInstance] instance; to obtain the current instance.</typeparam>
		public TData GetInstance<TData>() where TData : class
		{
			// The cast throws InvalidCastException unless TData is compatible with
			// ValriRexInstance.
			return (TData)(object)Instance;
		}


		public IValriRexInstanceElement Parent
		{
			get { return m_Parent; }
			// Assigned by containing code in this assembly. FindParent, Instance and every
			// rendering method depend on it.
			internal set { m_Parent = value; }
		}


		/// <summary>
		/// These explicit interface members forward to the public Parent and Clone, so callers
		/// typed to the interfaces see the same object and copy.
		/// </summary>
		IValriRexInstanceElement IValriRexInstanceElement.Parent
        {
            get { return Parent; }
        }


        IK2BInstanceElement IK2BInstanceElement.Parent
        {
            get { return Parent; }
        }


        IK2BInstanceElement IK2BInstanceElement.Clone()
        {
            return Clone();
        }


        /// <summary>
        /// The stored element's name recorded by LoadFrom, kept apart from the user-facing Name
        /// property.
        /// </summary>
        internal string ElementName
		{
			get { return m_ElementName; }
		}


		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public string Field
		{
			get
			{
				return m_Field;
			}
			set
			{
				m_Field = value;
				m_IsFieldDefault = false;
			}
		}

		public string Description
		{
			get
			{
				return m_Description;
			}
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

		public int MaxNumbersOfLines
		{
			get
			{
				return m_MaxNumbersOfLines;
			}
			set
			{
				m_MaxNumbersOfLines = value;
				m_IsMaxNumbersOfLinesDefault = false;
			}
		}

		public string OnStartValue
		{
			get
			{
				return m_OnStartValue;
			}
			set
			{
				m_OnStartValue = value;
				m_IsOnStartValueDefault = false;
			}
		}

		public string OnRefreshValue
		{
			get
			{
				return m_OnRefreshValue;
			}
			set
			{
				m_OnRefreshValue = value;
				m_IsOnRefreshValueDefault = false;
			}
		}

		public string OnLoadValue
		{
			get
			{
				return m_OnLoadValue;
			}
			set
			{
				m_OnLoadValue = value;
				m_IsOnLoadValueDefault = false;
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

		/// <summary>
		/// These properties are filled only by OnLoadedFrom, and a fresh or cloned element leaves
		/// them at their type defaults.
		/// </summary>
		public ElementRelativePositionEnum ElementRelativePosition { get; private set; }

		public ConditionalPills ConditionalPills { get; protected set; }
		public KBObjectReference PillProvider { get; protected set; }
		public ObjectParametersType PillProviderParameters { get; protected set; }
		public bool ShowPillsOnly { get; protected set; }

		public ControlInfoElement ControlInfo
		{
			get
			{
				return m_ControlInfo;
			}
			set
			{
				m_ControlInfo = value;
				// A null value is stored as is. Otherwise the child gets its back-reference so it
				// can reach this element and its instance.
				if (m_ControlInfo != null)
				{
					m_ControlInfo.Parent = this;
				}
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region LoadFrom / LoadLegacyVersionFrom

		/// <summary>
		/// Loads the current object with the parameters stored in the supplied <see cref="PatternInstanceElement"/>.
		/// </summary>
		/// <param name="element">A reference to the <see cref="PatternInstanceElement"/> to load from.</param>
		internal void LoadFrom(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			// InternalPath is read before the null check, so a null element throws a
			// NullReferenceException here rather than the ArgumentNullException below.
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "BCVariable")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "BCVariable"));
			}
			// Resetting first clears ControlInfo and all values, so nothing from an earlier load
			// survives. Every value and its default flag are then copied from the element's
			// attributes.
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Field = element.Attributes.GetPropertyValue<string>("field");
			m_IsFieldDefault = element.Attributes.IsPropertyDefault("field");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");
			m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
			m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");
			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");
			m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
			m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");
			m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
			m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");
			m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");
			m_AlternateText = element.Attributes.GetPropertyValue<string>("alternateText");
			m_IsAlternateTextDefault = element.Attributes.IsPropertyDefault("alternateText");
			m_Format = element.Attributes.GetPropertyValue<string>("format");
			m_IsFormatDefault = element.Attributes.IsPropertyDefault("format");
			m_MaxNumbersOfLines = element.Attributes.GetPropertyValue<int>("maxNumbersOfLines");
			m_IsMaxNumbersOfLinesDefault = element.Attributes.IsPropertyDefault("maxNumbersOfLines");
			m_OnStartValue = element.Attributes.GetPropertyValue<string>("onStartValue");
			m_IsOnStartValueDefault = element.Attributes.IsPropertyDefault("onStartValue");
			m_OnRefreshValue = element.Attributes.GetPropertyValue<string>("onRefreshValue");
			m_IsOnRefreshValueDefault = element.Attributes.IsPropertyDefault("onRefreshValue");
			m_OnLoadValue = element.Attributes.GetPropertyValue<string>("onLoadValue");
			m_IsOnLoadValueDefault = element.Attributes.IsPropertyDefault("onLoadValue");
			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");
			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");
			// Only children named "controlInfo" are recognized, and other child names are ignored.
			// If several are present, the last one loaded is the one kept.
			foreach (Artech.Packages.Patterns.Objects.PatternInstanceElement childElement in element.Children)
			{
				switch (childElement.Name)
				{
					case "controlInfo":
						ControlInfoElement newControlInfo = new ControlInfoElement();
						newControlInfo.LoadFrom(childElement);
						ControlInfo = newControlInfo;
						break;
				}
			}


			// The position and pill settings are read after the plain attributes. ConditionalPills
			// is always cleared in that step.
			OnLoadedFrom(element);
			return;
		}

		private void OnLoadedFrom(PatternInstanceElement element)
		{
			ElementRelativePosition = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
			ConditionalPills = null;
			PillProvider = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty.Instance.GetValue(element.Attributes);
			PillProviderParameters = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty.Instance.GetValue(element.Attributes);
			ShowPillsOnly = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty.Instance.GetValue(element.Attributes);
		}

		#endregion

		#region SaveTo

		/// <summary>
		/// Saves the contents of the current instance to the supplied <see cref="PatternInstanceElement"/>.
		/// </summary>
		/// <param name="element">The <see cref="PatternInstanceElement"/> to save to.</param>
		/// <exception cref="ArgumentNullException"><i>element</i> is null (<i>Nothing</i> in Visual Basic).</exception>
		/// <exception cref="PatternInstanceException"><i>element.Type</i> is not "BCVariable".</exception>
		internal void SaveTo(Artech.Packages.Patterns.Objects.PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "BCVariable")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "BCVariable"));
			}

			// The element is cleared first, so attributes left out because their values are
			// default are truly absent afterwards. The serializing flag is set silently around the
			// writes and reset at the end.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "field", m_Field, m_IsFieldDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "visible", m_Visible, m_IsVisibleDefault);
			SaveAttribute(element, "inviteMessage", m_InviteMessage, m_IsInviteMessageDefault);
			SaveAttribute(element, "tooltip", m_Tooltip, m_IsTooltipDefault);
			SaveAttribute(element, "leftText", m_LeftText, m_IsLeftTextDefault);
			SaveAttribute(element, "rightText", m_RightText, m_IsRightTextDefault);
			SaveAttribute(element, "contextualHelpValue", m_ContextualHelpValue, m_IsContextualHelpValueDefault);
			SaveAttribute(element, "alternateText", m_AlternateText, m_IsAlternateTextDefault);
			SaveAttribute(element, "format", m_Format, m_IsFormatDefault);
			SaveAttribute(element, "maxNumbersOfLines", m_MaxNumbersOfLines, m_IsMaxNumbersOfLinesDefault);
			SaveAttribute(element, "onStartValue", m_OnStartValue, m_IsOnStartValueDefault);
			SaveAttribute(element, "onRefreshValue", m_OnRefreshValue, m_IsOnRefreshValueDefault);
			SaveAttribute(element, "onLoadValue", m_OnLoadValue, m_IsOnLoadValueDefault);
			SaveAttribute(element, "datePicker", m_DatePicker, m_IsDatePickerDefault);
			SaveAttribute(element, "displayFlat", m_DisplayFlat, m_IsDisplayFlatDefault);
			SaveAttribute(element, "themeClass", m_ThemeClass, m_IsThemeClassDefault);
			SaveAttribute(element, "descriptionThemeClass", m_DescriptionThemeClass, m_IsDescriptionThemeClassDefault);

			// A control-info child is written only when one exists. Without it, a later LoadFrom
			// leaves ControlInfo null.
			if (m_ControlInfo != null)
			{
				Artech.Packages.Patterns.Objects.PatternInstanceElement controlInfoElement = element.Children.AddNewElement("controlInfo");
				m_ControlInfo.SaveTo(controlInfoElement);
			}

			// Taken after saving, so this element records the path of the element it was just
			// saved to.
			InternalPath = element.InternalPath;

			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Saves an element's attribute to the supplied <see cref="PatternInstanceElement"/>.
		/// </summary>
		/// <param name="element">The <see cref="PatternInstanceElement"/> to save to.</param>
		/// <param name="attName">The name of the attribute to save.</param>
		/// <param name="attValue">The value of the attribute to save.</param>
		/// <param name="isAttDefault">true if the attribute's value is the default one (the equivalent property has never been 
		/// explicitly assigned a value); false otherwise.</param>
		private void SaveAttribute(Artech.Packages.Patterns.Objects.PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// A value is written only when it was explicitly set and is not null. Default or null
			// values are left out of the stored element.
			if (isAttDefault == false && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion

		#region Clone

		/// <summary>
		/// Returns a deep copy of the current instance.
		/// </summary>
		public BCVariableElement Clone()
		{
			// Values are copied through the public setters, so every is-default flag in the copy
			// becomes false. SaveTo on the copy therefore writes all non-null attributes. The copy
			// has no Parent, InternalPath, ElementName or pill settings.
			BCVariableElement element = new BCVariableElement();
			element.Name = Name;
			element.Field = Field;
			element.Description = Description;
			element.Visible = Visible;
			element.InviteMessage = InviteMessage;
			element.Tooltip = Tooltip;
			element.LeftText = LeftText;
			element.RightText = RightText;
			element.ContextualHelpValue = ContextualHelpValue;
			element.AlternateText = AlternateText;
			element.Format = Format;
			element.MaxNumbersOfLines = MaxNumbersOfLines;
			element.OnStartValue = OnStartValue;
			element.OnRefreshValue = OnRefreshValue;
			element.OnLoadValue = OnLoadValue;
			element.DatePicker = DatePicker;
			element.DisplayFlat = DisplayFlat;
			element.ThemeClass = ThemeClass;
			element.DescriptionThemeClass = DescriptionThemeClass;
			if (ControlInfo != null)
			{
				element.ControlInfo = ControlInfo.Clone();
			}

			return element;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
        {
            return Clone();
        }


        #endregion

        #region Internal operation

        /// <summary>
        /// Returns a reference to the child element of the current object specified by path, so that it can be modified.
        /// </summary>
        /// <param name="path">A string containing information about the child element to look for. Format is specified by the
        /// internal core of the K2B Service Pattern.</param>
        internal object GetElement(System.Collections.Generic.List<string> path)
		{
			string childName;
			int childIndex;

			// The path list is consumed in place. Example: ["controlInfo"] is parsed, its first
			// entry removed, and the now-empty list passed to ControlInfo, which returns itself.
			if (path.Count == 0)
			{
				return this;
			}

			ValriRexInstance.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);
			// "controlInfo" is the only child this element knows. It returns null when that child
			// is absent, and any other name throws.
			if (childName == "controlInfo")
			{
				if (ControlInfo != null)
				{
					return ControlInfo.GetElement(path);
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}
		}

		#endregion

		#region ToString

		/// <summary>
		/// Returns a string representation of the current object. This method is used by the IDE to update the icon's point caption.
		/// </summary>
		public override string ToString()
		{
			// A null Name formats as an empty string, so this never returns null.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", Name);
		}

		#endregion
	}
}

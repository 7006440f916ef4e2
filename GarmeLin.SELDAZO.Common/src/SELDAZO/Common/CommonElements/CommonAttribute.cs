using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
// Its callers are CommonAttributes, CommonGridGenerationHelper, CommonActions, CommonOrders, CommonFixedData, CommonFilter(Attribute), AutoLinkGenerator and the patterns' AttributeElement, which derives from it.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Display_Enum = Artech.Genexus.Common.Properties.ATT.Display_Enum;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	/// <summary>
	/// An attribute shown by a pattern element (in a grid or a form): the attribute counterpart of
	/// CommonVariable. The element subclasses supply the settings; this class derives the names
	/// the generators use from them.
	/// </summary>
	public abstract class CommonAttribute : BaseAttributeElement, IGenericGridItem, IStandardGridItem, IBaseItem, ICustomizableColumn, IElementRelativePositionItem, IDataItemWithControlInfo, IStandardGridDataColumn
	{
		/// <summary>Member of the grid configuration SDT that holds the user's column order.</summary>
		public const string GridColumnsOrderPartKey = "GridColumnsOrder";

		#region Abstract Methods

		public abstract string GetAttributeName();
		public abstract string GetDescription();
		public abstract string GetThemeClass();
		public abstract string GetFormat();
		public abstract string GetContextualHelpValue();
		public abstract CommonLink GetLink();
		public abstract CommonPopOver GetPopOver();
		public abstract bool GetAutoPopOver();
		public abstract CommonPopOver CreateAndSetPopOverElement();
		public abstract CommonControlInfo GetControlInfo();
		public abstract string GetDescriptionThemeClass();
		public abstract bool GetDatePicker();
		public abstract bool GetDisplayFlat();
		public abstract string GetTooltip();
		public abstract string GetAlternateText();
		public abstract string GetInviteMessage();
		public abstract int GetMaxNumberOfLines();
		public abstract string GetHorizontalAlignment();
		public abstract bool GetShowInExtraSmall();
		public abstract bool GetShowInSmall();
		public abstract bool GetShowInMedium();
		public abstract bool GetShowInLarge();
		public abstract string GetLeftText();
		public abstract string GetRightText();
		public abstract bool IsRequired();
		public abstract string GetRequiredMessage();
		public abstract bool IsUsedInWebPanelGrid();
		public abstract bool IsUsedInReport { get; }
		public abstract bool IsUsedInExport();
		public abstract bool IsUsedInCSVImportExport();
		public abstract bool GetIsSelectedKey();
		public abstract bool GetHasRunTimeColumnSelection();
		public abstract bool ShouldGenerateRuntimeColumnSelection();
		public abstract bool ShouldBeSelectedByDefault();
		public abstract bool HasAssociatedOrder();
		protected abstract string GetAttributeName(KBModel model);
		public abstract bool GetAutolink();
		public abstract ElementRelativePositionEnum GetElementRelativePosition();
		public abstract Display_Enum GetDisplay();
		public abstract DescriptionLayoutValue DescriptionLayout();
		protected abstract bool IsGridAttribute { get; }

		/// <summary>Only elements with a read-only setting override these two.</summary>
		public virtual bool CanBeReadonly()
		{
			return false;
		}

		public virtual bool IsReadonly()
		{
			return false;
		}

		/// <summary>The column's aggregation settings (None when the column is not aggregated), set by the element's loading.</summary>
		protected IncludeAggregation_Enum m_IncludeAggregation = IncludeAggregation_Enum.None;
		protected Attribute m_AggregateBy;

		public virtual IncludeAggregation_Enum IncludeAggregation
		{
			get { return m_IncludeAggregation; }
		}

		public virtual Attribute AggregateBy
		{
			get { return m_AggregateBy; }
		}

		/// <summary>The names 006's attribute node gives its aggregation variables (Aggregation_{name}, Aggregations_{name}).</summary>
		public string AggregationVariableName
		{
			get { return "Aggregation_" + GetAttributeName(); }
		}

		public string AggregationCollectionVariableName
		{
			get { return "Aggregations_" + GetAttributeName(); }
		}

		#endregion Abstract Methods

		/// <summary>Conditional classes of the column's cells; null means no conditions.</summary>
		public ConditionalThemeClasses ConditionalCellClasses { get; protected set; }

		public ElementRelativePositionEnum ElementRelativePosition { get; set; }

		public bool AutoResize { get; set; }
		public string Width { get; protected set; }
		public string Height { get; protected set; }

		/// <summary>Zero together with IsDefaultReportWidth being true means no explicit width, as for CommonVariable.</summary>
		public virtual int GetReportWidth()
		{
			return 0;
		}

		public virtual bool IsDefaultReportWidth
		{
			get { return true; }
		}

		public virtual bool IsMultilineReportColumn
		{
			get { return false; }
		}

		public string GetId()
		{
			return GetAttributeName();
		}

		/// <summary>Reads the settings every attribute element has: cell classes and position.</summary>
		protected void LoadPropertiesFromElement(PatternInstanceElement element)
		{
			ConditionalCellClasses = element.Attributes.GetPropertyValue<ConditionalThemeClasses>("conditionalCellClasses");
			ElementRelativePosition = ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
		}

		/// <summary>
		/// A plain or dynamic-with-description control shows a value that can be linked
		/// (AutoLinkGenerator links the description attribute of the latter).
		/// </summary>
		public bool IsControlInfoLinkeable()
		{
			CommonControlInfo controlInfo = GetControlInfo();
			return controlInfo == null || controlInfo.ControlType == LanviRaControlType_Enum.Edit || controlInfo.IsDynamicControlInfoWithDescription();
		}

		/// <summary>Properties a pattern adds to the attribute's grid column.</summary>
		protected virtual void AddGridColumnPatternSpecificProperties(Dictionary<string, object> properties)
		{
		}

		/// <summary>Generates the attribute's control in the HTML layout, as CommonVariable's HtmlValue does for a variable.</summary>
		public virtual string HtmlValue(Dictionary<string, object> properties)
		{
			string themeClass = GetPropertiesAndThemeForControl(properties);
			properties["inviteMessage"] = GetInviteMessage().ParseQuotesInText();
			return WebForm.Attribute(GetAttributeName(), themeClass, null, properties);
		}

		public virtual string AbstractLayoutValue(Dictionary<string, object> properties)
		{
			string themeClass = GetPropertiesAndThemeForControl(properties);
			if (!string.IsNullOrWhiteSpace(GetInviteMessage()))
				properties["inviteMessage"] = GetInviteMessage().ParseQuotesInText();
			return WebLayoutHelper.Attribute(GetAttributeName(), themeClass, null, null, properties);
		}

		/// <summary>A caller-supplied "ThemeClass" wins over the attribute's own; grid columns get the pattern's column properties.</summary>
		private string GetPropertiesAndThemeForControl(Dictionary<string, object> properties)
		{
			string themeClass = GetThemeClass();
			if (properties.ContainsKey("ThemeClass"))
			{
				themeClass = Helper.MergeProperty(themeClass, properties["ThemeClass"].ToString());
				properties.Remove("ThemeClass");
			}
			properties["readonly"] = IsReadonly();
			if (IsGridAttribute)
				AddGridColumnPatternSpecificProperties(properties);
			return themeClass;
		}

		public override string K2BItemName
		{
			get { return GetAttributeName(); }
		}

		public string GetBaseItemName()
		{
			return GetAttributeName();
		}

		public string GetColumnName()
		{
			return GetAttributeName();
		}

		public ITypedObject GetTypeInfo()
		{
			return TypeInfo;
		}

		public string GetBaseItemBasedOn()
		{
			return GetAttributeName();
		}

		public string GetMultiRowSdtMemberName()
		{
			return GetAttributeName();
		}

		/// <summary>
		/// Variable that carries the attribute's value in a grid generated without base table.
		/// </summary>
		public string GetInGridVariableName()
		{
			return "Att" + GetAttributeName();
		}

		/// <summary>
		/// In a grid without base table the column shows the in-grid variable; otherwise the attribute itself.
		/// </summary>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			return shouldGenerateGridWithoutBaseTable ? GetInGridVariableName() : GetAttributeName();
		}

		public string GridColumn
		{
			get
			{
				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(GetAttributeName(), GetThemeClass(), GetDescription());
			}
		}

		public string GetAbstractFormForGridColumn(bool shouldGenerateGridWithoutBaseTable)
		{
			if (shouldGenerateGridWithoutBaseTable)
				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetInGridVariableName(), GetThemeClass(), GetDescription());
			var properties = new Dictionary<string, object>();
			AddGridColumnPatternSpecificProperties(properties);
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(GetAttributeName(), GetThemeClass(), GetDescription(), null, properties);
		}

		/// <summary>Attributes have no section of column filters of their own.</summary>
		public string GetColumnFiltersSectionControlName()
		{
			return null;
		}

		/// <summary>Attributes need no start code.</summary>
		public void ItemStartCode(StringBuilder sb)
		{
		}

		/// <summary>Variables the attribute needs in the generated object; an attribute needs none of its own.</summary>
		public virtual IEnumerable<VariableDefinition> DefineVariables()
		{
			yield break;
		}

		/// <summary>Name of the variable that holds whether the attribute's column is visible.</summary>
		public static string GetIsVisibleVariableNameForAttribute(string attributeName)
		{
			return "Att_" + attributeName + "_Visible";
		}

		// The attribute as a column the user shows or hides at run time, as CommonVariable is one.
		string ICustomizableColumn.Description => GetDescription();
		string ICustomizableColumn.IsVisibleColumnVariableName => GetIsVisibleVariableNameForAttribute(GetAttributeName());
		string ICustomizableColumn.GridSettingsAttributeContainerControlName => GetAttributeName() + "_GridSettingsContainer";

		public static string GetLeftTextClasses(ITabularSectionThemeHelper itemHelper, IBaseItem item)
		{
			return itemHelper.StandardLeftTextThemeClass(item);
		}

		public static string GetRightTextClasses(ITabularSectionThemeHelper itemHelper, IBaseItem item)
		{
			return itemHelper.StandardRightTextThemeClass(item);
		}

		public static string GetLeftTextControlId(string attributeName)
		{
			return attributeName + "LeftText";
		}

		public static string GetRightTextControlId(string attributeName)
		{
			return attributeName + "RightText";
		}

		/// <summary>
		/// Emits the column header class of the attribute's grid column (the responsive classes of
		/// the four screen-size flags, or the plain HTML column classes).
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb, bool shouldGenerateGridWithoutBaseTable)
		{
			string gridClasses = string.Join(" + !\" \" + ", GetColumnClasses().Select(s => "StyleClass:" + s).ToArray());
			sb.AppendLine(GetGridColumnControlName(shouldGenerateGridWithoutBaseTable) + ".ColumnHeaderClass = " + gridClasses);
		}

		/// <summary>
		/// Emits the column class of the attribute's cells: one assignment when there are no
		/// conditional cell classes, else a Do Case over them (first matching condition wins);
		/// the row class joins the unconditional value and the Otherwise branch only.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass, bool shouldGenerateGridWithoutBaseTable)
		{
			string controlName = GetGridColumnControlName(shouldGenerateGridWithoutBaseTable);
			List<string> classes = GetColumnClasses();
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses == null || ConditionalCellClasses.ConditionalClasses.Count == 0)
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				sb.AppendLine(controlName + ".ColumnClass = " + JoinClasses(classes));
				return;
			}

			string defaultValue = JoinClasses(classes);
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass c in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + c.Condition);
				sb.AppendLine(controlName + ".ColumnClass = " + defaultValue + " + !\" \" + StyleClass:" + c.ClassName);
			}
			sb.AppendLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			sb.AppendLine(controlName + ".ColumnClass = " + JoinClasses(classes));
			sb.AppendLine("EndCase");
		}

		private List<string> GetColumnClasses()
		{
			if (GetIK2BInstance().IsGeneratingResponsive)
				return WebLayoutHelper.GetResponsiveColumnClasses(false, false, GetShowInExtraSmall(), GetShowInSmall(), GetShowInMedium(), GetShowInLarge());
			return WebLayoutHelper.GetHTMLColumnClasses(false);
		}

		private static string JoinClasses(IEnumerable<string> classes)
		{
			return string.Join(" + !\" \" + ", classes.Select(s => "StyleClass:" + s).ToArray());
		}

		// The attribute as an item of a form section (IElementRelativePositionItem), after CommonVariableInFormSection's
		// members for a variable.
		protected IGetItemHelper GetIGetItemHelper()
		{
			return GetIK2BInstance() as IGetItemHelper;
		}

		private ITabularSectionThemeHelper FormItemHelper()
		{
			return GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
		}

		/// <summary>
		/// The control's theme class and properties for a form: a copy of the caller's properties, the section's
		/// standard class when the caller gives none, as HtmlValue writes them.
		/// </summary>
		protected void GetThemeAndPropertiesForControl(ITabularSectionThemeHelper itemHelper, Dictionary<string, object> properties, out Dictionary<string, object> toPropagate, out string themeClass)
		{
			toPropagate = new Dictionary<string, object>(properties);
			if (!toPropagate.ContainsKey("ThemeClass"))
				toPropagate["ThemeClass"] = itemHelper.StandardThemeClass(new Dictionary<string, object>(), this);
			themeClass = GetPropertiesAndThemeForControl(toPropagate);
		}

		/// <summary>
		/// Hides a hidden attribute of a form section, as CommonVariableInFormSection.VisibilityCode hides a variable
		/// (its container in a responsive form); useInRule ends the line with a semicolon.
		/// </summary>
		public void VisibilityCode(StringBuilder sb, bool useInRule)
		{
			IElementRelativePositionItem item = this;
			if (item == null || item.GetVisible())
				return;
			string semicolon = useInRule ? ";" : string.Empty;
			IK2BInstanceElementContainer parentCont = (this as IK2BInstanceElement).Parent as IK2BInstanceElementContainer;
			if (GetIK2BInstance().IsGeneratingResponsive && parentCont != null && !GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.ShouldHideItem(item, parentCont))
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False" + semicolon);
			else
				sb.AppendLine(GetBaseItemName() + ".Visible = False" + semicolon);
		}

		/// <summary>The attribute shown as the variable of its name and the suffix (fixed data, attributes as variables).</summary>
		public string HtmlVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			string themeClass = GetPropertiesAndThemeForControl(properties);
			return WebForm.Variable(GetAttributeName() + suffixAttAsVarName, themeClass, null, properties);
		}

		public string AbstractLayoutVariableValue(Dictionary<string, object> properties, string suffixAttAsVarName)
		{
			string themeClass = GetPropertiesAndThemeForControl(properties);
			return WebLayoutHelper.Variable(GetAttributeName() + suffixAttAsVarName, themeClass, GetDescription(), null, properties);
		}

		public virtual string HtmlDescription(Dictionary<string, object> properties)
		{
			return WebForm.TextBlock(GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.GetDescriptionTextBlockControlId(GetAttributeName()), GetDescriptionTheme(), GetDescription(), properties);
		}

		public virtual bool ForceGenerateSeparateDescription()
		{
			return false;
		}

		public string GetResponsiveSizesDescription(KBModel model)
		{
			return string.Format("Attribute: {0}", GetAttributeName());
		}

		public bool GetIsVariable()
		{
			return false;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			string itemHelperClasses = FormItemHelper().StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
			return Helper.MergeProperty(GetDescriptionThemeClass(), itemHelperClasses);
		}

		/// <summary>The container VisibilityCode hides in a responsive form, as the variable's.</summary>
		public string GetTableContainerControlName()
		{
			return LanviRa.Utils.Constants.ControlPrefix.AttributeContainerTable + GetAttributeName();
		}

		public string GetLabelControlName()
		{
			return GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.GetDescriptionTextBlockControlId(GetAttributeName());
		}

		public string GetLeftTextControlName()
		{
			return GetLeftTextControlId(GetAttributeName());
		}

		public string GetLeftTextTheme()
		{
			return GetLeftTextClasses(FormItemHelper(), this);
		}

		public string GetRightTextControlName()
		{
			return GetRightTextControlId(GetAttributeName());
		}

		public string GetRightTextTheme()
		{
			return GetRightTextClasses(FormItemHelper(), this);
		}

		public string GetContextualHelpImageControlName()
		{
			return "Att_" + GetAttributeName() + "_ContextualHelpImage";
		}

		// The attribute's control (IDataItemWithControlInfo): the values of its dynamic combo, list or suggest and the
		// item its add-item option creates, as CommonVariableInFormSection writes them for a variable.
		IControlInfoProperties IDataItemWithControlInfo.GetControlInfo() => GetControlInfo();
		LanviRaControlType_Enum IDataItemWithControlInfo.ControlType => GetControlInfo()?.ControlType ?? LanviRaControlType_Enum.Edit;
		bool IDataItemWithControlInfo.IsCollection => false;
		public string GetControlName() => GetAttributeName();
		public string GetFieldName() => GetAttributeName();
		public string GetCollectionItemVariableName() => K2BItemName + "_Item";
		public string GetIteratorVariableName() => K2BItemName + "_Iterator";
		public string GetMatchCountVariableName() => K2BItemName + "_MatchCount";
		public string GetSetValuesSubroutineName() => "'" + GetAttributeName() + "_SetValues'";
		public string GetDomainElementVariableName() => GetAttributeName() + "_DomainElement";
		public string GetK2BDynamicComboValueVariableName() => GetAttributeName() + "_DynamicComboValue";
		public string GetK2BDynamicComboCategoryValueVariableName() => GetAttributeName() + "_DynamicComboCategoryValue";
		public string GetK2BDynamicComboValuesVariableName() => GetAttributeName() + "_DynamicComboValues";
		public string GetK2BDynamicComboSourceDataProviderItemVariableName() => "K2BDynCombo_DPValue_Att_" + GetAttributeName();
		public string GetControlInfoItemCategory() => GetControlInfo() == null ? null : Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetItemCategoryAttribute(GetControlInfo())?.Name;
		public bool GetControlInfoEnableAddItem() => GetControlInfo() != null && Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(GetControlInfo());
		public KBObject GetControlInfoNewItemComponent() => GetControlInfo()?.AddItemComponent?.GetKBObject(Model);

		public Domain GetEnumeratedBasedOnDomain()
		{
			EDBTypeHelper.IsBasedOnEnumeratedDomain((KBObject)GetAttribute(), out Domain domain);
			return domain;
		}

		/// <summary>The control info's source, honoured for a control other than a plain editable Edit; else Values.</summary>
		public ControlDataSourceFrom_Enum GetDataSourceFrom()
		{
			CommonControlInfo controlInfo = GetControlInfo();
			if (controlInfo != null && (controlInfo.ControlType != LanviRaControlType_Enum.Edit || controlInfo.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Read))
				return controlInfo.DataSourceFrom;
			return ControlDataSourceFrom_Enum.Values;
		}

		public DataProvider GetValuesDataProvider()
		{
			CommonControlInfo controlInfo = GetControlInfo();
			if (controlInfo != null && (controlInfo.ControlType != LanviRaControlType_Enum.Edit || controlInfo.InputType == Artech.Genexus.Common.Properties.ATT.InputType_Enum.Read))
				return Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetDataProvider(controlInfo);
			return null;
		}

		/// <summary>
		/// The list-like controls get their SetValues subroutine, SearchSelect its SeekSuggestValues event and, with
		/// add-item on, the CreateItem event that opens the modal window, as for a variable.
		/// </summary>
		public void AppendControlInfoRelatedMethods(StringBuilder sb)
		{
			CommonControlInfo controlInfo = GetControlInfo();
			if (controlInfo == null || (controlInfo.ControlType != LanviRaControlType_Enum.ComboBox && controlInfo.ControlType != LanviRaControlType_Enum.AutoComplete &&
				controlInfo.ControlType != LanviRaControlType_Enum.SelectList && controlInfo.ControlType != LanviRaControlType_Enum.SearchSelect))
				return;
			string name = GetAttributeName();
			sb.AppendLine($"Sub {GetSetValuesSubroutineName()}");
			LanviRaExtendedControlsHelper.AppendSetValuesSubroutine(sb, Model, GetDataSourceFrom(), controlInfo, GetK2BDynamicComboValuesVariableName(),
				GetK2BDynamicComboCategoryValueVariableName(), GetK2BDynamicComboValueVariableName(), K2BItemName + "_PendingValues",
				GetK2BDynamicComboSourceDataProviderItemVariableName(), name, false, GetAttribute(), GetDomainElementVariableName(),
				GetCollectionItemVariableName(), GetMatchCountVariableName(), GetIteratorVariableName());
			sb.AppendLine("EndSub");
			sb.AppendLine();
			if (controlInfo.ControlType == LanviRaControlType_Enum.SearchSelect)
			{
				sb.AppendLine($"Event {name}.SeekSuggestValues");
				sb.AppendLine($"Do {GetSetValuesSubroutineName()}");
				sb.AppendLine("EndEvent");
			}
			if (Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(controlInfo))
			{
				sb.AppendLine($"Event {name}.CreateItem");
				LanviRaExtendedControlsHelper.CreateItemCodeParameters createItemParameters = new LanviRaExtendedControlsHelper.CreateItemCodeParameters();
				createItemParameters.createItemOriginValue = name;
				createItemParameters.createItemOriginVariableName = "ModalWindowOrigin";
				createItemParameters.modalWindowControlName = "K2BT_ModalWindow";
				createItemParameters.modalWebComponentControlName = "K2BT_ModalWindowComponent";
				createItemParameters.ModalWindowTitle = controlInfo.AddItemComponentTitle;
				createItemParameters.WebComponent = controlInfo.AddItemComponent?.GetKBObject(Model);
				createItemParameters.WebComponentParameters = ((Artech.Genexus.Common.CustomTypes.ParseableString)controlInfo.AddItemParameters)?.Data;
				createItemParameters.SetAsContextualDefaultForAttribute = controlInfo.SetAsContextualDefaultForAttribute;
				createItemParameters.ContextualValueExpression = $"{name}.Prefix";
				LanviRaExtendedControlsHelper.AppendCreateItemCode(createItemParameters, sb);
				sb.AppendLine("EndEvent");
				sb.AppendLine();
			}
		}

		#region IStandardGridDataColumn members
		// The grid's data columns are read through IStandardGridDataColumn, as CommonVariable's are; an attribute column
		// is its attribute (006's attribute node answers the same), aggregated on that attribute.
		public bool IsVisible => GetVisible();
		public string AggregationRelatedAttribute => GetAttributeName();
		public bool IsBasedOnAttribute() => true;
		public string GetName() => GetAttributeName();
		public string GetColumnType() => "att";
		string Jalnora.SELDAZO.Common.Report.IDataItem.Description => GetDescription();
		public void AppendAssignmentValueCode(StringBuilder sb) { }
		public string FieldName => GetAttributeName();
		public string ValueExpression => GetAttributeName();
		public bool IsVariable => false;
		public bool HasDefinedControlType => GetControlInfo() != null;
		public LanviRaControlType_Enum DefinedControlType => GetControlInfo().ControlType;
		public bool IsUseInReport => IsUsedInReport;
		#endregion IStandardGridDataColumn members
	}
}

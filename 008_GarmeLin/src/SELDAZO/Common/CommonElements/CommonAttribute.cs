using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
// Written for the gap: no file declared GarmeLin.SELDAZO.Common.CommonElements.CommonAttribute; its callers are CommonAttributes, CommonGridGenerationHelper, CommonActions, CommonOrders, CommonFixedData, CommonFilter(Attribute), AutoLinkGenerator and the patterns' AttributeElement, which derives from it.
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
	public abstract class CommonAttribute : BaseAttributeElement, IGenericGridItem, IStandardGridItem, IBaseItem, ICustomizableColumn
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
		protected IncludeAggregation_Enum m_IncludeAggregation;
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
			return WebLayoutHelper.Attribute(GetAttributeName(), themeClass, null, (Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes.ControlInfo)null, properties);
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
			return GridColumn;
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
	}
}

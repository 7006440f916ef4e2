/*
 * Generates code text for an SDT variable placed in a web panel designer. It covers the subroutine
 * that fills a dynamic combo or toggle control, the event that creates a new combo item, and the
 * header and cell class assignments for the variable's grid column. The class attributes declare
 * the controls, variables and methods the node owns, each with a name template built around
 * {InternalName}. The combo generators read their settings from the child ControlInfoNode and the
 * node's own properties, then pass them to LanviRaExtendedControlsHelper, which writes into a
 * shared StringBuilder. The column-class methods choose between responsive and plain HTML classes
 * depending on the main web form's generator.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Toolkit;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CustomHeaders;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Factory;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Nodes.UI;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.ControlModifier;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each entry's first argument is the key used elsewhere in this class through GetProperty,
	// such as "Variable" or "K2BDynamicComboValues". The two MethodDef entries are matched by name
	// to the methods marked with BaseDesignerNodeMethodImplementer below.
	[
		ControlDef("Variable", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "SDTVar_{InternalName}", true),
		VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ui_visible, "SelectionSummary_{InternalName}", true),
		ControlDef("Label", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "TextBlock_var_{InternalName}", true),
		ControlDef("LeftText", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "{InternalName}_var_LeftText", true),
		ControlDef("RightText", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "{InternalName}_var_RightText", true),
		ControlDef("ColumnsFilterSection", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "{InternalName}_ColumnsFilterSection", true),
		ControlDef("ContextHelpImage", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "{InternalName}_var_ContextHelpImage", true),
		ControlDef("RequiredTextBlock", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "TextBlock_var_Required_{InternalName}", true),
		ControlDef("TableContainer", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "Table_Container_{InternalName}", true),
		ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "RunTimeSelector_TextBlock_{InternalName}", true),
		ControlDef("GridSettingsContainer", ControlType_Enum.text, ControlVisibilityType_Enum.ui_visible, "{InternalName}_GridSettingsContainer", true),
		VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ui_visible, "IsVisibleSDTVar_{InternalName}", true),
		VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ui_visible, "S_{InternalName}", true),
		VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.ui_visible, "{InternalName}_DynamicComboValue", true),
		VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.ui_visible, "{InternalName}_DynamicComboValues", true),
		VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.ui_visible, "{InternalName}_SourceDPItem", true),
		VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.ui_visible, "{InternalName}_DynamicComboCategoryValue", true),
		NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
			InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"),
		MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.ui_visible, "&{InternalName}.CreateItem", true),
		MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.ui_visible, "'{InternalName}_SetValues'", true),
		VariableDef("GridKeySDT", VariableVisibilityType_Enum.ui_visible, "GridKey_{InternalName}", true)
	]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Ties this generator to the "LanviRaDynamicComboSetValues" MethodDef, whose subroutine
		// name is '{InternalName}_SetValues'.
		[
			BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")
		]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			// Returns null rather than an empty string when the variable uses neither the dynamic
			// combobox nor the toggle control type.
			if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
				return null;

			// Every setting is read here before branching, so each data-source branch below takes
			// only the values it needs.
			ControlInfoNode ctrInfo = GetChildByType<ControlInfoNode>();
			var attDataSourceFrom = ctrInfo.DataSourceFrom;
			// Each optional attribute reference is resolved against Model; the null-conditional
			// call together with "as" leaves the variable null when the reference is unset or
			// doesn't resolve to an Attribute.
			var attRelatedDescription = ctrInfo.DescriptionAttribute?.GetAttribute(Model) as Attribute;
			var attRelatedOrder = ctrInfo.OrderAttribute?.GetAttribute(Model) as Attribute;
			var attHidden = ctrInfo.HiddenAttribute?.GetAttribute(Model) as Attribute;
			var attCondition = ctrInfo.ConditionAttribute?.GetAttribute(Model) as Attribute;
			var attCategory = ctrInfo.CategoryAttribute?.GetAttribute(Model) as Attribute;
			var attributeFilter = ctrInfo.FilterAttribute?.GetAttribute(Model) as Attribute;
			// Splits the semicolon-separated list, trims each entry and drops blanks; for example
			// "CustomerName; CustomerId;;" gives two names. A null property gives an empty
			// sequence.
			IEnumerable<String> orderableAttributes = ctrInfo.OrderableAttributes?.ToString()?.Split(new Char[1] {';'})?
					.Select(v => v.Trim())
					.Where(v => !String.IsNullOrEmpty(v)) ?? System.Linq.Enumerable.Empty<String>();

			var hasOrderDescendingOption = ctrInfo.HasOrderDescendingOption;
			// These names come from this node's own VariableDef entries, so the generated code
			// refers to the variables this node declares.
			var comboValues = (string)GetProperty("K2BDynamicComboValues");
			var category = (string)GetProperty("K2BDynamicComboCategoryValue");
			var comboValue = (string)GetProperty("K2BDynamicComboValue");
			var controlName = (string)GetProperty("Variable");
			DataProvider dataSourceItem = ctrInfo.DataProvider?.GetObject(Model) as DataProvider;
			var dataProviderParameters = ctrInfo.DataProviderParameters?.ToString();
			var comboSource = (string)GetProperty("K2BDynamicComboSourceDPItem");
			var valueField = (string)ctrInfo.DataProviderValueField;
			var descriptionField = (string)ctrInfo.DataProviderDescriptionField;
			var categoryField = (string)ctrInfo.DataProviderCategoryField;
			var orderField = (string)ctrInfo.DataProviderOrderField;
			var hiddenField = (string)ctrInfo.DataProviderHiddenField;
			var model = (KBModel)Model;

			StringBuilder sb = new StringBuilder();

			// Only the Attributes, DataProvider and Domain source kinds write anything; any other
			// value leaves sb empty, and the method returns "".
			if (attDataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				// Uses the ControlInfoNode's main SDT business component as the source of the
				// attribute-based values.
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, ctrInfo.MainSDTBusinessComponent, attRelatedDescription, attRelatedOrder, attHidden, attCondition,
					attCategory, attributeFilter, orderableAttributes, hasOrderDescendingOption, comboValues, category, comboValue, controlName,
					ctrInfo.IsExpandable, ctrInfo.HasIdentifiers, ctrInfo.EnableUseOfChildComboWhenSelectedValueIsNullOrEmpty);

			}
			else if (attDataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProvider(sb, comboValues, comboValue, controlName, dataSourceItem, dataProviderParameters, comboSource,
					valueField, descriptionField, categoryField, orderField, hiddenField, model);

			}
			else if (attDataSourceFrom == ControlDataSourceFrom_Enum.Domain)
			{
				Domain domain;
				// Domain as a data source requires the variable's type to be based on an
				// enumerated domain; otherwise generation stops with a WebPanelDesignerException.
				if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain))
					throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");

				// The domain element name is passed along with the domain resolved by the check
				// above.
				var domainElement = (string)GetProperty("DomainElement");
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb, comboValues, comboValue, controlName, domainElement, domain, model);
			}

			return sb.ToString();
		}

		// Appends one GeneXus assignment that sets the variable control's ColumnHeaderClass from
		// the column's layout classes.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			String cntName = ((String)GetProperty("Variable"));
			List<String> columnClasses;

			var mainNode = this.GetMainNode() as WebFormNode;
			var genType = WebFormHelper.GetWebFormGenerator(mainNode);

			// With the Katana generator, classes come from the parent grid's conditional classes
			// for this column, filtered by the four ShowIn* size flags; any other generator gets
			// the plain HTML column classes.
			if (genType == WebFormGenerators_Enum.Katana)
			{
				var gridNode = base.GetParent<GridNode>();
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(gridNode.GetAvailableConditionalColumnClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			// Builds a concatenation expression; for example, the classes "a" and "b" give !"a" +
			// !" " + !"b".
			String gxTextBlockCellClass = String.Join(" + !\" \" + ", columnClasses.Select(oneClass => "!\"" + oneClass + "\"").ToArray());
			sb.AppendLine(cntName + ".ColumnHeaderClass = " + gxTextBlockCellClass);
		}

		// Appends code that sets the variable control's ColumnClass. When conditional cell classes
		// are defined it writes a Do Case block, with one Case per condition plus an Otherwise;
		// otherwise it writes a single assignment. rowClass, when not empty, is added only to the
		// Otherwise branch or the single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var cntName = (string)GetProperty("Variable");
			List<String> classList;
			String rowColumnClasses;
			var mainNode = this.GetMainNode() as WebFormNode;
			var genType = WebFormHelper.GetWebFormGenerator(mainNode);

			if (genType == WebFormGenerators_Enum.Katana)
			{
				var gridNode = base.GetParent<GridNode>();
				classList = WebLayoutHelper.GetResponsiveColumnClasses(gridNode.GetAvailableConditionalColumnClasses(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				classList = WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			// A non-null ConditionalCellClasses with an empty list takes the plain path, so no
			// empty Do Case is emitted.
			if (ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Computed before rowClass is added, so the Case branches carry the layout classes
				// and their own style class but not the row class.
				rowColumnClasses = String.Join(" + !\" \" + ", classList.Select(oneClass => "!\"" + oneClass + "\"").ToArray());

				sb.AppendLine("Do Case");
				foreach (var oneConditionalClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + oneConditionalClass.Condition);
					// For a condition "&Qty > 0" with class "Red" and layout class "a", this
					// writes "Case &Qty > 0" followed by Var.ColumnClass = !"a" + !" " +
					// StyleClass:Red, where Var is the control name.
					sb.AppendLine(cntName + ".ColumnClass = " + rowColumnClasses + " + !\" \" + StyleClass:" + oneConditionalClass.Class);
				}

				sb.AppendLine("Otherwise");
				// Adds rowClass to the list returned by the layout helper, so the Otherwise
				// assignment joins one more class than the cases.
				if (!String.IsNullOrEmpty(rowClass))
					classList.Add(rowClass);
				rowColumnClasses = String.Join(" + !\" \" + ", classList.Select(oneClass => "!\"" + oneClass + "\"").ToArray());
				sb.AppendLine(cntName + ".ColumnClass = " + rowColumnClasses);
				sb.AppendLine("EndCase");
			}
			else
			{
				// Same rule on the path without conditions: an empty or null rowClass adds
				// nothing.
				if (!String.IsNullOrEmpty(rowClass))
					classList.Add(rowClass);
				rowColumnClasses = String.Join(" + !\" \" + ", classList.Select(oneClass => "!\"" + oneClass + "\"").ToArray());
				sb.AppendLine(cntName + ".ColumnClass = " + rowColumnClasses);
			}
		}

		// Ties this generator to the "LanviRaDynamicComboCreateItem" MethodDef, whose event is
		// &{InternalName}.CreateItem.
		[
			BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")
		]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			// Unlike the SetValues generator, a toggle control type alone doesn't qualify. The
			// event is produced only for a dynamic combobox that has a ControlInfoNode with
			// EnableAddItem set; any other case returns null.
			if (!HasDynamicComboboxLanviRaControlType())
				return null;

			var controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return null;

			if (!controlInfoNode.EnableAddItem)
				return null;

			var webPanel = this.GetMainNode() as WebFormNode;

			StringBuilder sb = new StringBuilder();

			// CreateItemObject is optional; when it isn't set, null is passed on to the helper.
			var createItemObject = controlInfoNode.CreateItemObject?.GetObject(Model);

			// The modal window settings come from the main web form's properties, while the item
			// object and modal height come from the control's ControlInfoNode.
			LanviRaExtendedControlsHelper.GenerateCreateItemEvent(sb,
				webPanel.GetPropertyValue("ModalWindowOrigin"),
				InternalName,
				webPanel.GetPropertyValue("ModalWindow"),
				webPanel.GetPropertyValue("ModalWebComponent"),
				createItemObject,
				controlInfoNode.ModalHeight.ToString());

			return sb.ToString();
		}
	}
}

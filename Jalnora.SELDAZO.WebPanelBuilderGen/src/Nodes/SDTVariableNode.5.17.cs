/*
 * Generates source text for an SDT variable node in a web panel designer: a subroutine that loads
 * values for dynamic combo or toggle controls, column header and cell class assignments for grid
 * columns, and the event that opens a modal to create a combo item. Each method reads the node's
 * child ControlInfoNode settings and resolves identifiers through the calculated names of the
 * control, variable and method definitions declared on the class. Modal-related names come from
 * the designer's root WebFormNode. Column and modal methods write into a StringBuilder owned by
 * the caller, while the two event or subroutine generators build and return their own string.
 */
using Jalnora.SELDAZO.GlobalConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.CalculatedValue;
using Artech.Common.Collections;
using Artech.Core.Evaluator.Interfaces;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition below pairs a lookup key, such as "Variable" or "SELDAZODynamicComboValues",
	// with a name template built from the node's internal name; the methods in this class resolve
	// generated identifiers by passing these keys to GetCalculatedControlValue,
	// GetCalculatedVariableValue and GetCalculatedMethodValue.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.CONTROLKK, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{

		#region IMethodsGenerator
		// Binds this generator to the "LanviRaDynamicComboSetValues" method definition above. It
		// returns null when the control is neither a dynamic combobox nor a toggle, and an empty
		// string when the data source matches no case in the switch.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
			{
				return null;
			}

			// A ControlInfoNode child is expected here, because its properties are read directly
			// from this point on; its DataSourceFrom value picks which helper writes the
			// subroutine body.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			ControlDataSourceFrom_Enum dataSourceFrom = controlInfoNode.DataSourceFrom;

			// Each attribute reference is resolved against the model. An unset reference, or one
			// that does not resolve to an Attribute, becomes null and is passed to the helper
			// unchanged.
			Genexus.Common.Objects.Attribute keyAttribute = controlInfoNode.KeyAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;
			Genexus.Common.Objects.Attribute titleAttribute = controlInfoNode.TitleAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;
			Genexus.Common.Objects.Attribute parentAttribute = controlInfoNode.ParentAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;
			Genexus.Common.Objects.Attribute sortAttribute = controlInfoNode.SortAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;
			Genexus.Common.Objects.Attribute hierarchicalCodeAttribute = controlInfoNode.HierarchicalCodeAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;
			Genexus.Common.Objects.Attribute categoryAttribute = controlInfoNode.CategoryAttribute?.GetObject(Model) as Genexus.Common.Objects.Attribute;

			// Splits the semicolon-separated filter text, trims each piece and drops empty ones.
			// For example, "A; B ;;C " yields "A", "B" and "C". An unset property yields an empty
			// sequence rather than null.
			IEnumerable<string> additionalFilters = controlInfoNode.AdditionalFilters?.ToString()?.Split(new char[] { ';' })?.Select(v => v.Trim()).Where(v => !string.IsNullOrEmpty(v)) ?? System.Linq.Enumerable.Empty<string>();
			bool excludeNullTags = controlInfoNode.ExcludeNullTags;

			// These are the calculated names of the variables and the control declared on the
			// class, so the generated subroutine refers to the same identifiers that the form
			// defines.
			string valuesVariableName = (string)GetCalculatedVariableValue("SELDAZODynamicComboValues");
			string categoryValueVariableName = (string)GetCalculatedVariableValue("SELDAZODynamicComboCategoryValue");
			string valueVariableName = (string)GetCalculatedVariableValue("SELDAZODynamicComboValue");
			string variable = (string)GetCalculatedControlValue("Variable");

			DataProvider dataProvider = controlInfoNode.DataProvider?.GetObject(Model) as DataProvider;
			string sourceDPItem = controlInfoNode.SourceDPItem?.ToString();
			String sourceDPItemVariableName = (string)GetCalculatedVariableValue("SELDAZODynamicComboSourceDPItem");
			string valueItem = (string)controlInfoNode.ValueItem;
			string descriptionItem = (string)controlInfoNode.DescriptionItem;
			string parentItem = (string)controlInfoNode.ParentItem;
			string categoryItem = (string)controlInfoNode.CategoryItem;
			string sortItem = (string)controlInfoNode.SortItem;

			KBModel model = (KBModel)Model;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			Domain domain;

			// Attributes and DataProvider each delegate to a dedicated helper. Domain is valid
			// only for a variable typed by an enumerated domain.
			switch (dataSourceFrom)
			{
				case ControlDataSourceFrom_Enum.Attributes:
					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, controlInfoNode.LanviRaControlType, keyAttribute, titleAttribute, parentAttribute, sortAttribute, hierarchicalCodeAttribute, categoryAttribute, additionalFilters, excludeNullTags, valuesVariableName, categoryValueVariableName, valueVariableName, variable, controlInfoNode.GroupBy, controlInfoNode.RectangleFilter, controlInfoNode.EnableToggleAll);
					break;
				case ControlDataSourceFrom_Enum.DataProvider:
					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProvider(sb, valuesVariableName, valueVariableName, variable, dataProvider, sourceDPItem, sourceDPItemVariableName, valueItem, descriptionItem, parentItem, categoryItem, sortItem, model);
					break;
				case ControlDataSourceFrom_Enum.Domain:
					// The out parameter supplies the domain whose values the helper writes; any
					// other variable type stops generation with a designer exception.
					if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain))
					{
						throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
					}

					String attribute = (String)GetCalculatedVariableValue("DomainElement");
					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb, valuesVariableName, valueVariableName, variable, attribute, domain, model);

					break;
			}

			return sb.ToString();
		}
		#endregion

		// Appends a single assignment of ColumnHeaderClass for this column. Every generator except
		// Abstract uses the fixed HTML column classes. Abstract uses responsive classes computed
		// from this node's index in its parent GridNode and its ShowIn size flags.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variable = (String)GetCalculatedControlValue("Variable");
			List<string> columnClasses;
			if ((Designer.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class becomes a quoted literal, and the literals are joined with a space
			// literal. For example, classes "a" and "b" produce !"a" + !" " + !"b".
			string columnHeaderClass = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
			sb.AppendLine(variable + ".ColumnHeaderClass = " + columnHeaderClass);
		}

		#region ICustomizableColumn
		// With no conditional classes, appends one ColumnClass assignment that includes rowClass
		// when it is given. Otherwise it writes a Do Case block: each case adds its StyleClass to
		// the base classes, and the Otherwise branch adds rowClass instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, String rowClass)
		{
			String variable = (String)GetCalculatedControlValue("Variable");
			List<string> columnClasses;
			// Classes are chosen the same way as in AppendColumnHeaderInitialization, so header
			// and cells stay aligned for each generator type.
			if ((Designer.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				sb.AppendLine(variable + ".ColumnClass = " + String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray()));
				return;
			}

			// The expression is built before rowClass is added to the list, so the Case branches
			// carry only the base classes plus their own StyleClass, and the row class appears
			// only under Otherwise.
			String columnClassesExpression = String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray());
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass cc in ConditionalCellClasses.ConditionalClasses)
			{
				// The condition text is emitted verbatim as the case condition, and the matching
				// ColumnClass is appended as a StyleClass reference.
				sb.AppendLine("Case " + cc.Condition);
				sb.AppendLine(variable + ".ColumnClass = " + columnClassesExpression + " + !\" \" + StyleClass:" + cc.ColumnClass);
			}
			sb.AppendLine("Otherwise");
			if (!String.IsNullOrEmpty(rowClass))
			{
				columnClasses.Add(rowClass);
			}
			sb.AppendLine(variable + ".ColumnClass = " + String.Join(" + !\" \" + ", columnClasses.Select(c => "!\"" + c + "\"").ToArray()));
			sb.AppendLine("EndCase");
		}
		#endregion ICustomizableColumn

		#region IWebFormGenerator
		// Binds to the "LanviRaDynamicComboCreateItem" event definition. Code is produced only for
		// a dynamic combobox with EnableAddItem set; a missing ControlInfoNode or any other setup
		// returns null, so no event is generated.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			if (HasDynamicComboboxLanviRaControlType() && controlInfoNode != null && controlInfoNode.EnableAddItem)
			{
				var webFormNode = Designer.RootNode as WebFormNode;
				StringBuilder sb = new StringBuilder();

				// The modal origin, window and web component names belong to the root form, which
				// means all nodes share one modal. This node's valid control-id prefix is also
				// passed along with the configured modal form and its title.
				sb.AppendGeneratedModalCallForDynamicCombo((string)webFormNode.GetCalculatedVariableValue("ModalWindowOrigin"), DesignerHelper.GetValidContIdPrefix(this), (string)webFormNode.GetCalculatedControlValue("ModalWindow"), (string)webFormNode.GetCalculatedControlValue("ModalWebComponent"), controlInfoNode.ModalForm?.GetObject(Model), controlInfoNode.ModalFormTitle.ToString());
				return sb.ToString();
			}
			return null;
		}

		// Appends the code that handles confirmation of the shared modal for this combo. Unlike
		// the create-item event, it reads the ControlInfoNode without checking that it exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode webFormNode = Designer.RootNode as WebFormNode;
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			// Among the form-level modal names, it passes the calculated name of this node's
			// SetValues subroutine, the variable control name and the control-id prefix.
			sb.AppendModalConfirmedCodeForDynamicCombo(controlInfoNode.LanviRaControlType, (string)webFormNode.GetCalculatedVariableValue("ModalEventProgramName"), (string)webFormNode.GetCalculatedVariableValue("ModalEventReturnValues"), (string)webFormNode.GetCalculatedVariableValue("ModalWindowOrigin"), controlInfoNode.ModalForm?.GetObject(Model), (string)GetCalculatedMethodValue("LanviRaDynamicComboSetValues"), (string)webFormNode.GetCalculatedControlValue("ModalWindow"), (string)webFormNode.GetCalculatedControlValue("ModalWebComponent"), (string)GetCalculatedControlValue("Variable"), DesignerHelper.GetValidContIdPrefix(this));
		}
		#endregion IWebFormGenerator
	}
}

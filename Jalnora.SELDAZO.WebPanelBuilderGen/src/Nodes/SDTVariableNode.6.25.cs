/*
 * Generates code text for a designer node that stands for an SDT variable: the set-values
 * subroutine and the create-item event of a dynamic combo box, plus the column class assignments
 * used when the variable sits in a grid. The dynamic-combo methods read their settings from the
 * node's ControlInfoNode child, resolve referenced model objects, and hand everything to helper
 * classes that write into a StringBuilder. They return null when the node's settings do not call
 * for that code. The column-class methods pick responsive classes when the root web form generates
 * to BC and plain HTML column classes otherwise, then emit assignments whose right side
 * concatenates class literals with a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Core.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework.Exceptions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Controls;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.CommonPropGridControls;
using Jalnora.SELDAZO.ObjectDesigner.PropertyEditor;
using Artech.Common.Framework.Selection;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.Common.PropertyGridControls;
using Jalnora.SELDAZO.Common.Infrastructure;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a key with a name template in which {InternalName} is substituted;
	// keys such as "Variable" and "K2BDynamicComboValues" match the strings the methods below pass
	// to GetControlName and GetParseAssignmentValues.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true )]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", isDefaultMethod:true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", isDefaultMethod: true)]
	[ControlDef("Variable", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", isDefaultControl:true)]
	[ControlDef("TableContainer", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", isDefaultControl: true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", isDefaultControl: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", isDefaultControl: true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", isDefaultControl: true)]
	[ControlDef("LeftText", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", isDefaultControl: true)]
	[ControlDef("RightText", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", isDefaultControl: true)]
	[ControlDef("Label", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", isDefaultControl: true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", isDefaultControl: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Layout, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", isDefaultControl: true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// Produces the combo's set-values subroutine text only when the node has the dynamic combo
		// control type and the data source is Attribute or DataProvider. Any other DataSourceFrom
		// value falls through to the final null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (HasDynamicComboboxLanviRaControlType())
			{
				ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
				ATT.DataSourceFrom_Enum datasourceFrom = controlInfo.DataSourceFrom;

				// Each reference is resolved only when set, and the "as" cast yields null if the
				// resolved object is not an Attribute, so the helper can receive null for any of
				// these six.
				Attribute valuesAttribute = controlInfo.Values != null ? GetModelByContext().GetObject(controlInfo.Values) as Attribute : null;
				Attribute descriptionAttribute = controlInfo.ValueDescription != null ? GetModelByContext().GetObject(controlInfo.ValueDescription) as Attribute : null;
				Attribute acceptedValuesAttribute = controlInfo.AcceptedValues != null ? GetModelByContext().GetObject(controlInfo.AcceptedValues) as Attribute : null;
				Attribute categoryValuesAttribute = controlInfo.CategoryValues != null ? GetModelByContext().GetObject(controlInfo.CategoryValues) as Attribute : null;
				Attribute categoryDescriptionAttribute = controlInfo.CategoryDescription != null ? GetModelByContext().GetObject(controlInfo.CategoryDescription) as Attribute : null;
				Attribute categoryAcceptedValuesAttribute = controlInfo.CategoryAcceptedValues != null ? GetModelByContext().GetObject(controlInfo.CategoryAcceptedValues) as Attribute : null;

				// Splits the categorization text on semicolons, trims each piece and drops empty
				// ones; for example "A; B ;;C" yields A, B, C. A null CategorizationLevel or Text
				// gives an empty sequence instead of null.
				IEnumerable<string> categorizationAttributeStringList = controlInfo.CategorizationLevel?.Text?.Split(new char[] { ';' }).Select(v => v.Trim()).Where(v => !string.IsNullOrEmpty(v)) ?? System.Linq.Enumerable.Empty<string>();
				bool isCategorized = controlInfo.IsCategorized;

				// These are the generated names of the internal variables declared on the class,
				// shared by both data-source branches.
				string valuesProvider = GetParseAssignmentValues("K2BDynamicComboValues");
				string categoryValue = GetParseAssignmentValues("K2BDynamicComboCategoryValue");
				string comboValue = GetParseAssignmentValues("K2BDynamicComboValue");
				string variableText = GetControlName("Variable");

				// The data-provider settings are gathered even on the attribute path; each branch
				// below passes only the subset its helper needs.
				DataProvider dpObj = controlInfo.DataProvider != null ? GetModelByContext().GetObject(controlInfo.DataProvider) as DataProvider : null;
				string dataProviderText = controlInfo.DataProviderParameters != null ? controlInfo.DataProviderParameters.Text : null;
				string valuesProviderText = GetParseAssignmentValues("K2BDynamicComboSourceDPItem");
				string dataProviderValueField = controlInfo.DataProviderValueField;
				string dataProviderDescriptionField = controlInfo.DataProviderDescriptionField;
				string dataProviderCategoryField = controlInfo.DataProviderCategoryField;
				string acceptedValuesDataProviderFieldId = controlInfo.DataProviderAcceptedValuesField;
				string dataProviderFilter = controlInfo.DataProviderFilter;
				KBModel model = (KBModel)GetModel();

				// The attribute path uses the six attributes and the categorization settings; the
				// data-provider values gathered above are ignored here.
				if (datasourceFrom == ATT.DataSourceFrom_Enum.Attribute)
				{
					StringBuilder subroutineCodeBlock = new StringBuilder();
					LanviRaDynamicComboHelper.GenerateSetValuesSubroutineForDatasourceAttributes(subroutineCodeBlock, valuesAttribute, descriptionAttribute, acceptedValuesAttribute, categoryValuesAttribute, categoryDescriptionAttribute, categoryAcceptedValuesAttribute, categorizationAttributeStringList, isCategorized, valuesProvider, categoryValue, comboValue, variableText);
					return subroutineCodeBlock.ToString();
				}

				// The data-provider path ignores the attributes and categorization and passes the
				// provider object, its parameter text, the field identifiers, the filter and the
				// model.
				if (datasourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					StringBuilder subroutineCodeBlock = new StringBuilder();
					LanviRaDynamicComboHelper.GenerateSetValuesSubroutineForDatasourceDataProvider(subroutineCodeBlock, valuesProvider, comboValue, variableText, dpObj, dataProviderText, valuesProviderText, dataProviderValueField, dataProviderDescriptionField, dataProviderCategoryField, acceptedValuesDataProviderFieldId, dataProviderFilter, model);
					return subroutineCodeBlock.ToString();
				}
			}
			// Reached when the combo type does not apply or the data source is neither of the two
			// handled kinds.
			return null;
		}

		// Emits one line assigning ColumnHeaderClass on the variable's control, built from the
		// same class choice as the cell classes but without row or conditional classes.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string varStr = GetControlName("Variable");
			List<string> columnClasses;
			WebFormNode webFormNode = GetDesigner().RootNode as WebFormNode;
			// For BC output the classes come from the parent grid's column layout for this node
			// and the per-breakpoint visibility flags; otherwise only the HTML column classes are
			// used.
			if (webFormNode.GetWebFormGeneratorTo() == WebFormGenerators_Enum.BC)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnLayout(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			// Joins literal forms with the separator + !" " + so the generated expression
			// concatenates the classes with a space; two classes x and y become literal(x) + !" "
			// + literal(y).
			string responsiveClasesText = string.Join(" + !\" \" + ", columnClasses.Select(v => v.ToLiteral()).ToArray());
			sb.AppendLine(varStr + ".ColumnHeaderClass = " + responsiveClasesText);
		}

		// When conditional classes exist, writes a Do Case block with one Case per condition, an
		// Otherwise with the base classes, and EndCase; without them it writes a single
		// ColumnClass assignment. In both forms rowClass is added only to the fallback assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string varStr = GetControlName("Variable");
			List<string> columnClasses;
			WebFormNode webFormNode = GetDesigner().RootNode as WebFormNode;
			if (webFormNode.GetWebFormGeneratorTo() == WebFormGenerators_Enum.BC)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnLayout(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Built before rowClass is appended below, so the Case branches never include the
				// row class.
				string conditionalClassesText = string.Join(" + !\" \" + ", columnClasses.Select(v => v.ToLiteral()).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Condition);
					// Each case keeps the base column classes and appends the condition's theme
					// class after a space.
					sb.AppendLine(varStr + ".ColumnClass = " + conditionalClassesText + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClass);
				}
				sb.AppendLine("Otherwise");
				// Appending mutates columnClasses, which is why the Case text was computed first;
				// a null or empty rowClass adds nothing.
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string otherwiseClassesText = string.Join(" + !\" \" + ", columnClasses.Select(v => v.ToLiteral()).ToArray());
				sb.AppendLine(varStr + ".ColumnClass = " + otherwiseClassesText);
				sb.AppendLine("EndCase");
			}
			else
			{
				// Same fallback as the Otherwise branch, without a Do Case wrapper.
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string columnClassesText = string.Join(" + !\" \" + ", columnClasses.Select(v => v.ToLiteral()).ToArray());
				sb.AppendLine(varStr + ".ColumnClass = " + columnClassesText);
			}
		}

		// Produces the combo's create-item event text, which opens the configured add-item panel.
		// Returns null when the node has no ControlInfoNode, lacks the dynamic combo control type,
		// or has EnableAddItem turned off.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				if (HasDynamicComboboxLanviRaControlType() && controlInfo.EnableAddItem)
				{
					WebFormNode webFormNode = GetDesigner().RootNode as WebFormNode;
					StringBuilder sb = new StringBuilder();

					// The modal window origin, window and web component come from the root form's
					// properties; the add-item panel is resolved only when set, and the add-item
					// parameters are turned into call text by FrmNodeHelper.
					FrmNodeHelper.AppendOpenWindowInstance(sb,
						webFormNode.GetPropertyValue<ModalWindowOrigin_Enum>("ModalWindowOrigin"),
						GetVariableText(),
						webFormNode.GetPropertyValue<string>("ModalWindow"),
						webFormNode.GetPropertyValue<string>("ModalWebComponent"),
						controlInfo.AddItemPanel != null ? this.GetModelByContext().GetObject(controlInfo.AddItemPanel) : null,
						FrmNodeHelper.GetOpenWindowRowGridVariableText(controlInfo.AddItemParameters));

					return sb.ToString();
				}
			}
			return null;
		}
	}
}

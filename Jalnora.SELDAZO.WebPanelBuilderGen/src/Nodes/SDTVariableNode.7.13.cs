/*
 * Part of a designer node for a structured-data variable in a web panel builder. The class
 * attributes declare the controls, variables and methods the node may emit, each with a name
 * template built from {InternalName}, and the methods here supply the code behind several of them.
 * When NeedSetValuesSubroutineForDatasourceDomainLimited() holds, a SetValues subroutine is
 * written into the method body and also into the variable definitions, each time with a Domain
 * read from the checkout cache. GetVariablesNeeded yields form variables whose role names match
 * the VariableDef names above. GetAvailableConditionalColumnClasses lists which node types a
 * condition on this column may hold.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.TreeVision;
using LanviRa.Controls;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.WebProperties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.External;

using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using System.Text;
using System.Collections;

using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Common.Documentation.Plugins.Contents;

using Artech.Common.Commands;

using static Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using static Jalnora.SELDAZO.Common.CommonConstants;
using static Jalnora.SELDAZO.ObjectDesigner.WebControlConstants;
using Commands = Artech.Genexus.Common.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ConsumerAPIClient;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node type SDTVariable with its icon resource. The caption comes from the
	// SDT:Field property, and the internal name is not visible, with Name as its description.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false, 
		InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	#region ControlDefs for SDTVariableNode

	[ControlDef("Label", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.User, ControlVisibilityType_Enum.Conditional, "{InternalName}_ColumnsFilterSection", true)]


	[ControlDef("Variable",
		ControlType_Enum.User, ControlVisibilityType_Enum.Conditional,
		"SDTVar_{InternalName}", true)]

	#endregion

	#region VariablesDefs for SDTVariableNode

	[VariableDef("SELDAZODynamicComboSourceDPItem",
			VariableVisibilityType_Enum.Conditional,
			"{InternalName}_SourceDPItem", true)]

	[VariableDef("SELDAZODynamicComboCategoryValue",
		VariableVisibilityType_Enum.Conditional,
		"{InternalName}_DynamicComboCategoryValue", true)]

	[VariableDef("SELDAZODynamicComboValues",
		VariableVisibilityType_Enum.Conditional,
		"{InternalName}_DynamicComboValues", true)]

	[VariableDef("SELDAZODynamicComboValue",
		VariableVisibilityType_Enum.Conditional,
		"{InternalName}_DynamicComboValue", true)]

	[VariableDef("GridKeySDT",
		VariableVisibilityType_Enum.Conditional,
		"GridKey_{InternalName}", true)]

	[VariableDef("IsVisibleSDTVariable",
		VariableVisibilityType_Enum.Conditional,
		"IsVisibleSDTVar_{InternalName}", true)]

	[VariableDef("SelectionSummaryVariable",
		VariableVisibilityType_Enum.Conditional,
		"SelectionSummary_{InternalName}", true)]

	#endregion VariablesDefs for SDTVariableNode

	[MethodDef("LanviRaDynamicComboCreateItem",
		MethodType_Enum.Successive,
		MethodVisibilityType_Enum.Conditional,
		"&{InternalName}.CreateItem", true)]

	[MethodDef("LanviRaDynamicComboSetValues",
		MethodType_Enum.Programmer,
		MethodVisibilityType_Enum.Conditional,
		"'{InternalName}_SetValues'", true)]

	[VariableDef("RowSelectionVariable",
		VariableVisibilityType_Enum.Conditional,
		"S_{InternalName}", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, Common.IStandardGridDataColumn
	{ 

		#region Implementation of IMethodsGenerator

		// Appends the SetValues subroutine to the method body. The domain comes from a two-step
		// lookup: the domain table node, then an Sdt-type node found under it. If either step
		// gives null, nothing is written.
		public void GenerateMethodCode(MethodGenerationContext generationContext)
		{
			if (NeedSetValuesSubroutineForDatasourceDomainLimited())
			{
				BaseObjectDesignerNode parent = GetDomainTableNode();
				// The null-conditional call lets a missing table node fall through to the null
				// check below instead of throwing.
				parent = parent?.FindNode(NodeType.Sdt);

				if (parent != null)
				{
					// The cache is keyed by an EntityKey built from the found node's Id. The
					// as-cast gives null when the cached entry is not a Domain, and that null is
					// passed on to the helper as is.
					Domain domain = Cache.GetCheckout(new EntityKey(parent.Id)) as Domain;

					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(generationContext.Body_SB, InternalName, NormalizedMappedTo,
						Entity.Name, GridDomainLimitedSDTOutputName, domain, KB);
				}
			}
		}

		#endregion IMethodsGenerator

		#region Implementation of IVariablesDefinitionGenerator

		// Like GenerateMethodCode, this runs only when a limited domain data source needs it
		// and GetChildInDataMemberNode() returns a node.
		public void GenerateVariablesDefinition(StringBuilder sb)
		{
			if (NeedSetValuesSubroutineForDatasourceDomainLimited() && GetChildInDataMemberNode() != null)
			{
				// Unlike GenerateMethodCode, the node's Id is passed straight to GetCheckout, and
				// the domain node is the data-member child rather than one found through the
				// domain table node.
				Domain domain = Cache.GetCheckout(GetChildInDataMemberNode().Id) as Domain;
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(sb, InternalName, NormalizedMappedTo, Entity.Name,
					GridDomainLimitedSDTOutputName, domain, KB);
			}
		}
		#endregion

		// Runs lazily, so nothing is checked until the caller enumerates. Yields zero to four
		// variables in a fixed order: visibility flag, grid key, row selection, selection summary.
		// Each one is built from the same varParts, and its role string must match a VariableDef
		// on the class so the right name template is used.
		public IEnumerable<FormVariable> GetVariablesNeeded(ParseableString[] varParts)
		{
			#region IsVisibleAsUtils
			// The flag exists only when the node is visible and NeedsIsVisibleVariable() agrees.
			// It is always typed BOOLEAN, unlike the variables below, which take their type from
			// the SDT item.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable varIsVisible = new Variable(varParts);
				varIsVisible.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varIsVisible, "IsVisibleSDTVariable");
			}
			#endregion

			#region GridKey
			// Both SelectedKey and NeedShowGridKey must be true. For example, a selected key whose
			// grid does not show keys produces no GridKey variable.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable varGridKeySDT = new Variable(varParts);
				DefineVariableBasedOnSDTITem(varGridKeySDT);
				yield return new FormVariable(varGridKeySDT, "GridKeySDT");
			}
			#endregion

			#region RowSelectionVariable

			if (GenerateRowSelectionVariable)
			{
				Variable varRowSelection = new Variable(varParts);
				// Typed like the SDT item, so a selection variable holds values of the same type
				// as the column it selects.
				DefineVariableBasedOnSDTITem(varRowSelection);
				yield return new FormVariable(varRowSelection, "RowSelectionVariable");
			}
			#endregion

			#region SelectionSummary
			// Needs an enclosing BaseGridNode whose summary includes this node. A node outside any
			// grid never gets a summary variable.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable varSelectionSummary = new Variable(varParts);
				DefineVariableBasedOnSDTITem(varSelectionSummary);
				yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
			}
			#endregion
		}

		#region IGetAvailableConditionalColumnClasses implementation

		// ControlInfoNode is always offered. PopOverNode is added only for a read-only node, so a
		// read-only column yields two types and an editable one yields one.
		public System.Collections.Generic.IEnumerable<Type> GetAvailableConditionalColumnClasses(ParseableConditionNode conditionNode)
		{
			yield return typeof(ControlInfoNode);

			if (Readonly)
				yield return typeof(PopOverNode);
		}

		#endregion
	}
}

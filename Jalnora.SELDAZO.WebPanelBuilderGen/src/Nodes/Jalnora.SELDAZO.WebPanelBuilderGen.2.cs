/*
 * Describes one attribute placed on a web panel form. The class attributes declare the optional
 * controls, variables and icons the node can produce, with names built from patterns that embed
 * its internal name. Both methods here are lazy iterators, so their checks run only when the
 * caller enumerates them. GetCommands offers design commands only inside a grid. GetVariables
 * yields form variables, each tagged with a key that matches one of the VariableDef names declared
 * above the class.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef pairs a control key with a name pattern. For example, a node whose internal
	// name is X gets the pattern "{InternalName}_GridSettingsContainer" for its grid settings
	// container.
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Optional, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Optional, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Takes and returns object, so callers need no reference to SimpleOrderNode. NoInlining
		// keeps this call as a separate frame.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOrderNodeAttribute(object orderNode)
		{
			// The direct cast throws InvalidCastException for any other node type. A null argument
			// passes the cast but then fails on the member access.
			return ((SimpleOrderNode)orderNode).Attribute;
		}

		/// <summary>
		/// <para>Dentro de una grilla, retorna un <see cref="AddOrderFromAttributeCommand"></see> si el orden no se genera en el título de la columna.</para>
		/// <para>Luego, <see cref="AddFilterFromAttributeCommand"></see> si no existe un filtro en la sección de detalle para él.</para>
		/// <para>Por último, <see cref="AddColumnFilterFromAttributeCommand"></see> si no existe un filtro de columna asociado a él.</para>
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Outside a grid the sequence is empty, so none of the attribute-based commands is
			// offered.
			if (!this.IsInsideParentType<BaseGridNode>())
			{
				yield break;
			}
			// The three checks are independent, so zero to three commands come back, always in
			// this order: order, filter, column filter.
			if (!ShouldGenerateOrderOnColumnTitle())
			{
				yield return new AddOrderFromAttributeCommand();
			}
			if (!DetailedSectionFilterExistsForAttribute())
			{
				yield return new AddFilterFromAttributeCommand();
			}
			if (!ColumnFilterExistsForAttribute())
			{
				yield return new AddColumnFilterFromAttributeCommand();
			}
		}

		// Variables are yielded in a fixed order. The first three need no grid, and the last two
		// depend on a parent grid.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// A grid key variable needs both flags. With SelectedKey alone, none is produced.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				// Basing the variable on the attribute gives it the attribute's type. The `as`
				// cast yields null when the resolved object is not an Attribute.
				gridKeyVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}
			// Only a visible node that needs it gets a Boolean IsVisible variable.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				rowSelectionVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			// Without a parent grid, neither the summary variable nor the aggregation variable can
			// apply, so the sequence ends here.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid == null)
			{
				yield break;
			}
			// The summary variable appears only when the grid lists this node among its summary
			// items.
			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				selectionSummaryVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
			// None ends the sequence. Any other aggregation setting produces one numeric
			// aggregation variable.
			if (GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.None)
			{
				yield break;
			}
			// The later reads of Decimals and Signed need this lookup to return an Attribute; a
			// null result throws there.
			Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			Variable aggregationVariable = new Variable(varParts);
			aggregationVariable.Type = eDBType.NUMERIC;
			aggregationVariable.Decimals = attribute.Decimals;
			aggregationVariable.Signed = attribute.Signed;
			// When the attribute is based on a domain, the thousand separator setting is read from
			// the domain; otherwise it is read from the attribute.
			if (attribute.DomainBasedOn != null)
			{
				ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute.DomainBasedOn));
			}
			else
			{
				ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attribute));
			}
			// Decimals and sign are copied from the attribute, but the length is the target
			// model's MAX_NUMERIC_LEN value rather than the attribute's own length.
			aggregationVariable.Length = ((PropertiesObject)Model.Environment.TargetModel).GetPropertyValue<int>("MAX_NUMERIC_LEN");
			yield return new FormVariable(aggregationVariable, "AggregationVariable");
		}
	}
}

/*
 * Part of the AttributeNode class, a designer node bound to one attribute. Its class attributes
 * declare the controls, variables and icons the node generates. The members shown report the
 * node's control type, help page, attribute key and name. They also provide private matchers that
 * compare transaction attributes, variable nodes and order nodes with the node's own Attribute,
 * either by name or by model-level entity key.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name template below contains the {InternalName} placeholder,
	// which ties each generated name to this node.
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "{InternalName}_att_ContextHelpImage", true)]
	[NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NonVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.NonVisible, "Aggregations_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NonVisible, "Aggregation_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NonVisible, "IsVisible_{InternalName}", true)]
	[IconDef("InvisibleAtt")]
	[IconDef("NoSkipAtt")]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NonVisible, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NonVisible, "GridKey_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.NonVisible, "Table_Container_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,  Common.Report.IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				// Recomputed on every read from the current ControlInfoNode child, so later edits
				// to that child show up here.
				return DefinedControlType_Logic(GetChildByType<ControlInfoNode>());
			}
		}

		public override int GetHelpPageId()
		{
			// The help page depends only on whether the node's direct parent is a GridColumnsNode;
			// any other parent gets the other page.
			if (Parent is GridColumnsNode)
				return 20007;
			else
				return 19988;
		}

		public bool IsBasedOnAttribute()
		{
			return true;
		}

		public EntityKey AttributeBasedOn()
		{
			// Yields null when no attribute is set, so callers must handle a null key.
			return Attribute != null ? Attribute.GetEntityKeyAtModelLevel() : null;
		}

		public string GetName()
		{
			return Attribute.GetName(Model);
		}

		public string GetColumnType()
		{
			return "att";
		}

		// Explicit interface implementation that exposes the inherited InternalName through
		// IGridItem.
		string IGridItem.InternalName { get { return InternalName; } }

		private bool TAttHasAttributeName(TransactionAttribute tAtt)
		{
			// When Attribute is null, the right side is null, so this is true only if tAtt.Name is
			// also null.
			return tAtt.Name == Attribute?.GetName(FormDesignerPart.Model);
		}

		private bool TAttIsFromAttribute(TransactionAttribute trnAtt)
		{
			// Compares against the knowledge-base object's Name instead of GetName. If the object
			// is not that Attribute type, the as-cast gives null and the comparison is against
			// null.
			return trnAtt.Name == (Attribute?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name;
		}

		private bool VariableBasedOnAttribute(VariableNode v)
		{
			// Matches variables based on this node's attribute that are shown as a grid filter.
			// The cast throws InvalidCastException when BasedOn is not a BasedOnReference.
			return (((BasedOnReference)v.BasedOn).ObjKey == Attribute.GetEntityKeyAtModelLevel())
			  && (v.FilterDisplayIn == FilterDisplayIn_Enum.GridFilter);
		}

		private bool VariableBasedOnAttribute(BaseDesignerNode v)
		{
			// Unlike the VariableNode overload, this requires ViewGrid. If v is not a
			// VariableNode, the as-cast gives null and reading BasedOn throws
			// NullReferenceException.
			return ((((BasedOnReference)(v as VariableNode).BasedOn).ObjKey == Attribute.GetEntityKeyAtModelLevel())
			  && ((v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.ViewGrid));
		}

		private bool SimpleOrderNodeBasedOnAttribute(SimpleOrderNode s)
		{
			// Matches order nodes by model-level entity key rather than by attribute name.
			return (s.Attribute.GetEntityKeyAtModelLevel() == Attribute.GetEntityKeyAtModelLevel());
		}
	}
}

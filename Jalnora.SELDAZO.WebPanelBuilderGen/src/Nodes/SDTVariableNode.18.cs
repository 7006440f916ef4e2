/*
 * Decides which properties the designer shows for one SDT-variable node, and declares through
 * attributes the controls, variables, methods and icons the node carries, each named by a template
 * built from {InternalName}. IsVisibleProperty takes a property name and the node's property bag.
 * It answers from the node's own flags, values read from the bag, the container from
 * GetRelativeContainer and the generator set on the design model's root WebFormNode.
 * NeedShowGridKey serves the SelectedKey case by asking the enclosing grid, if there is one,
 * whether it has actions. Unknown property names throw rather than default to hidden.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

#pragma warning disable 1591
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// With {InternalName} filled in, a node named Total gets a Variable control named
	// SDTVar_Total, a Label named TextBlock_var_Total and an Iterator variable named
	// Total_Iterator.
	[ControlDef("Variable", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Custom, ControlVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleAndGenerated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VisibleAndGenerated, "GridKey_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_MatchCount", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleAndGenerated, "S_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleAndGenerated, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleAndGenerated, "&{InternalName}.CreateItem", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.VisibleAndGenerated, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleAndGenerated, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// True only when GetBaseGridNodeIfInsideGrid finds a grid and that grid has actions;
		// outside any grid it is false, so SelectedKey stays hidden.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				return gridNode != null && gridNode.IsGridWithAction;
			}
		}

		// Each listed name returns a bool, and any other name reaches the default branch and
		// throws, so a new property on this node needs its own case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "RequiredSymbol":
			case "RequiredSymbolTheme":
				// The required marker shows only for required, editable items, and even then not
				// when the root form's generator is ObjectDesigner; the root is expected to be a
				// WebFormNode.
				if (Required && !Readonly)
				{
					return (DesignModel.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ObjectDesigner;
				}
				return false;
			case "LeftText":
			case "RightText":
				if (!Visible)
				{
					return false;
				}
				// This compares exact types, so only a container whose runtime type is
				// GridColumnsNode hides the texts, while the later cases use 'is' and also accept
				// subclasses.
				return GetRelativeContainer().GetType() != typeof(GridColumnsNode);
			case "LeftTextTheme":
				if (!Visible)
				{
					return false;
				}
				// A theme follows its text: with Visible true and LeftText null or empty,
				// LeftTextTheme is hidden.
				return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
			case "RightTextTheme":
				if (!Visible)
				{
					return false;
				}
				return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
			case "MaxNumbersOfLines":
				return false;
			case "Tooltip":
				// Tooltip, ContextualHelpValue and InviteMessage read their flags from the
				// property bag, not from the node's own Visible and Readonly properties.
				return propertyBag.GetPropertyValue<bool>("Visible");
			case "DisplayFlat":
				if (!DatePicker)
				{
					return false;
				}
				// DisplayFlat needs DatePicker on and then applies the DatePicker rule, so it is
				// also hidden for read-only items or items not based on a date type.
				return IsVisibleProperty("DatePicker", propertyBag);
			case "Height":
			case "Width":
				// Height and Width can be edited only while AutoResize is off in the bag.
				return !propertyBag.GetPropertyValue<bool>("AutoResize");
			case "ContextualHelpValue":
				if (!propertyBag.GetPropertyValue<bool>("Visible"))
				{
					return false;
				}
				return !propertyBag.GetPropertyValue<bool>("ReadOnly");
			case "InviteMessage":
				return !propertyBag.GetPropertyValue<bool>("Readonly");
			case "DescriptionTheme":
				if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
				{
					return false;
				}
				return GetRelativeContainer().GetType() != typeof(GridColumnsNode);
			case "DatePicker":
			{
				// The item is read before the Readonly check; a null item hides the property,
				// as in AlternateText.
				SDTItem dateItem = PropertyToSDTITem(propertyBag);
				if (Readonly)
				{
					return false;
				}
				if (dateItem == null)
				{
					return false;
				}
				// The item's BasedOn type is checked against the model from GetModel(), while
				// AlternateText below checks against DesignModel.KBModel.
				return IsDateVariable(dateItem.BasedOn, GetModel());
			}
			case "Required":
				if (!Visible)
				{
					return false;
				}
				// Required is offered only for visible items whose bag value for Readonly is
				// false.
				return !propertyBag.GetPropertyValue<bool>("Readonly");
			case "AllowRuntimeColumnSelection":
				// Shown only for grid columns whose grid allows runtime column selection; the
				// container's parent is expected to be a GridNode.
				if (!(GetRelativeContainer() is GridColumnsNode))
				{
					return false;
				}
				return (GetRelativeContainer().Parent as GridNode).AllowRuntimeColumnSelection;
			// Adds a third condition to the one above: for example, if the grid allows runtime
			// selection but this node's own AllowRuntimeColumnSelection is false,
			// SelectedByDefault is hidden.
			case "SelectedByDefault":
				if (!(GetRelativeContainer() is GridColumnsNode))
				{
					return false;
				}
				if (!(GetRelativeContainer().Parent as GridNode).AllowRuntimeColumnSelection)
				{
					return false;
				}
				return AllowRuntimeColumnSelection;
			case "ShowInExtraSmall":
			case "ShowInSmall":
			case "ShowInMedium":
			case "ShowInLarge":
				// The ShowIn* sizes appear only for grid columns under the ObjectDesigner
				// generator, which is the same generator that hides the required symbol above.
				if (!(GetRelativeContainer() is GridColumnsNode))
				{
					return false;
				}
				return (DesignModel.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ObjectDesigner;
			case "ReturnOnClick":
				// ReturnOnClick is offered only for read-only items.
				return Readonly;
			case "ConditionalCellClasses":
				// Conditional cell classes apply only when the node is placed as a grid column.
				return GetRelativeContainer() is GridColumnsNode;
			case "AlternateText":
			{
				SDTItem imageItem = PropertyToSDTITem(propertyBag);
				if (imageItem == null)
				{
					return false;
				}
				// AlternateText appears only when the bag resolves to an SDT item whose BasedOn
				// type is an image.
				return IsImageVariable(imageItem.BasedOn, DesignModel.KBModel);
			}
			case "SelectedKey":
				return NeedShowGridKey;
			default:
				// The message is formatted with the requested property name and this node's Name.
				throw new WebPanelDesignerException(string.Format(Messages.WebNodePropertyNotFound, propertyName, Name));
			}
		}
	}
}

#pragma warning restore 1591

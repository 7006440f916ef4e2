/*
 * Decides, for each designer property of an SDT variable node, whether the property grid should
 * show it. The answer depends on values in the property bag being edited, on the node's own flags,
 * on whether the parent is a grid column container, and on the generator chosen for the root web
 * form. Some cases read a value such as Visible or Readonly from the bag and others read the
 * node's member of the same name, so the two sources can differ while an edit is pending.
 * NeedShowGridKey asks the enclosing grid, if there is one, whether it needs a row key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework;
using Artech.Common.Framework.UI;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Structure.DataTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Resources;
using LanviRa.Resources;
using Artech.Architecture.Common.Storage;
using Artech.Common.TypeUsageDataTypeHelper;
using LanviRa.Utils;
using Artech.Common.Helpers.TypeNameParser;
using LanviRa.Resources.Extensions;
using Artech.Common.Helpers.Errors;
using Artech.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.NodesEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Structures;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.NodesSelectorUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.StructureUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.HelperUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.DataTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.GXStructureXML;
using LanviRa.Utils.Extensions;
using LanviRa.Media;
using Artech.Common.Branches;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes register the node type and its icons, and they name the variables, controls
	// and methods it generates from templates containing {InternalName}. For a node named Cust,
	// for example, the Variable control becomes SDTVar_Cust and the row selection variable becomes
	// S_Cust.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof (Icons), InternalNameDescription="Name", CaptionProperties="SDT:Field", ImageProperties="ElementRelativePosition:Visible:Required", InternalNameVisible=false)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof (Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof (Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof (Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof (Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof (Icons))]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Protected, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Protected, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Protected, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Protected, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Protected, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Protected, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Protected, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Protected, "{InternalName}_Iterator", true)]
	[ControlDef("Variable", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Php, ControlVisibilityType_Enum.Protected, "{InternalName}_GridSettingsContainer", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Callers must pass one of the names handled below, because any other name throws
		// WebPanelDesignerException with the name and the node type. The propertyBag holds the
		// values currently being edited.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			// Width and Height are offered only while AutoResize is off.
			case "Width":
			case "Height":
				return !propertyBag.GetPropertyValue<bool>("AutoResize");
			case "Tooltip":
				return propertyBag.GetPropertyValue<bool>("Visible");
			// ContextualHelpValue needs Visible true and ReadOnly false, both read from the bag.
			case "ContextualHelpValue":
				if (propertyBag.GetPropertyValue<bool>("Visible"))
				{
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
				return false;
			// Required uses the node's own Visible, then needs the bag's Readonly to be false.
			case "Required":
				if (Visible)
				{
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
				return false;
			case "InviteMessage":
				return !propertyBag.GetPropertyValue<bool>("Readonly");
			// Both symbol properties need the node to be required and editable, and the root web
			// form must use a generator other than NetPartial.
			case "RequiredSymbol":
			case "RequiredSymbolTheme":
				if (Required && !Readonly)
				{
					return (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NetPartial;
				}
				return false;
			// ReturnOnClick is offered only on read-only nodes.
			case "ReturnOnClick":
				return Readonly;
			// DatePicker is shown only when the node is editable and the SDT item's type passes
			// IsDateVariable against Model.
			case "DatePicker":
			{
				// The resolved SDT item's type decides whether DatePicker applies. As with
				// AlternateText, an unresolved SDT item keeps it hidden.
				SDTItem sDTItem = PropertyToSDTITem(propertyBag);
				if (!Readonly && sDTItem != null)
				{
					return IsDateVariable((BasedOnReference)sDTItem.Type, Model);
				}
				return false;
			}
			// When DatePicker is on, DisplayFlat reuses the DatePicker rule through a recursive
			// call, so it disappears along with DatePicker once the node turns read-only or the
			// item is not a date.
			case "DisplayFlat":
				if (DatePicker)
				{
					return IsVisibleProperty("DatePicker", propertyBag);
				}
				return false;
			// The parent's exact runtime type must be GridColumnsNode, so a subclass of it would
			// not match, unlike the "is" checks further down.
			case "RightText":
			case "LeftText":
				if (Visible)
				{
					return Parent.GetType() == typeof(GridColumnsNode);
				}
				return false;
			// Each theme entry appears only when its matching text in the bag is non-empty and the
			// node is visible.
			case "LeftTextTheme":
				if (Visible)
				{
					return !propertyBag.GetPropertyValue<string>("LeftText").IsEmpty();
				}
				return false;
			case "RightTextTheme":
				if (Visible)
				{
					return !propertyBag.GetPropertyValue<string>("RightText").IsEmpty();
				}
				return false;
			// DescriptionTheme needs a non-empty Description and a parent whose exact type is
			// GridColumnsNode.
			case "DescriptionTheme":
				if (!propertyBag.GetPropertyValue<string>("Description").IsEmpty())
				{
					return Parent.GetType() == typeof(GridColumnsNode);
				}
				return false;
			// MaxNumbersOfLines is never shown for this node.
			case "MaxNumbersOfLines":
				return false;
			// Inside a grid column, this follows the grandparent GridNode's
			// AllowRuntimeColumnSelection setting.
			case "AllowRuntimeColumnSelection":
				if (Parent is GridColumnsNode)
				{
					return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				}
				return false;
			// Both the grid's setting and the node's own flag must hold. If the grid allows
			// runtime selection but this node's AllowRuntimeColumnSelection is false,
			// SelectedByDefault stays hidden.
			case "SelectedByDefault":
				if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
				{
					return AllowRuntimeColumnSelection;
				}
				return false;
			// The breakpoint flags appear only for grid columns under the NetPartial generator,
			// which is the reverse of the RequiredSymbol condition.
			case "ShowInExtraSmall":
			case "ShowInSmall":
			case "ShowInMedium":
			case "ShowInLarge":
				if (Parent is GridColumnsNode)
				{
					return (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NetPartial;
				}
				return false;
			// AlternateText is offered only when the SDT item resolves and its type passes
			// IsImageVariable. An unresolved item keeps it hidden.
			case "AlternateText":
			{
				SDTItem sDTItem = PropertyToSDTITem(propertyBag);
				if (sDTItem != null)
				{
					return IsImageVariable((BasedOnReference)sDTItem.Type, Instance.Model);
				}
				return false;
			}
			// ConditionalCellClasses is offered only when the node sits in a grid column
			// container.
			case "ConditionalCellClasses":
				return Parent is GridColumnsNode;
			// SelectedKey is shown only when the enclosing grid needs a key.
			case "SelectedKey":
				return NeedShowGridKey;
			}
			throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.ObjectDesigner.StringLiteralsResources.GUI_general_InvalidPropertyName, propertyName, this.GetNodeType()));
		}

		// The pattern match yields false when GetBaseGridNodeIfInsideGrid returns null or a value
		// that is not a BaseGridNode. Otherwise it passes on the grid's NeedGridKey.
		internal bool NeedShowGridKey
		{
			get
			{
				if (GetBaseGridNodeIfInsideGrid() is BaseGridNode baseGridNode)
				{
					return baseGridNode.NeedGridKey;
				}
				return false;
			}
		}
	}
}

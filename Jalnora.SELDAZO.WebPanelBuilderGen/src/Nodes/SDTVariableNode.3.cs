/*
 * Decides, for the designer, which properties of an SDT variable node are shown, and declares
 * through attributes the variables, methods, controls and icons the node contributes. Visibility
 * is answered per property name by IsVisibleProperty, which reads the property bag being edited
 * and the node's own state (Visible, Readonly, Required, DatePicker), and checks whether the
 * parent is a grid columns node and which generator the root web form uses. NeedShowGridKey feeds
 * the SelectedKey case from the enclosing grid's security setting. Unknown property names end in
 * an exception rather than a default.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Localization;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern takes the node's internal name in place of {InternalName}; with an
	// internal name of Customer, the Iterator variable reads Customer_Iterator and the Label
	// control reads TextBlock_var_Customer.
	[NodeDefinitionAttribute("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
	[VariableDefAttribute("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue")]
	[VariableDefAttribute("Iterator", VariableVisibilityType_Enum.Internal, "{InternalName}_Iterator")]
	[VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem")]
	[VariableDefAttribute("MatchCount", VariableVisibilityType_Enum.Internal, "{InternalName}_MatchCount")]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}")]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}")]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem")]
	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'")]
	[VariableDefAttribute("K2BDynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues")]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}")]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}")]
	[VariableDefAttribute("K2BDynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue")]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection")]
	[ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText")]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage")]
	[ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText")]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}")]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}")]
	[ControlDefAttribute("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}")]
	[ControlDefAttribute("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}", true, "SDTVar_{InternalName}")]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer")]
	[IconDefAttribute("SDTItemSameRowRequired")]
	[IconDefAttribute("InvisibleSDTItem")]
	[IconDefAttribute("SDTItemRequired")]
	[IconDefAttribute("SDTItemSameRow")]
	[IconDefAttribute("SDT")]
	public partial class SDTVariableNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IElementRelativePosition, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, Jalnora.SELDAZO.Common.IStandardGridDataColumn, Jalnora.SELDAZO.Common.IStandardGridColumn
	{
		// True only when the node sits inside a grid whose IntegratedSecurityLevel, read as a
		// string, is anything other than "None"; outside a grid it is false.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNodeIfInsideGrid = this.GetBaseGridNodeIfInsideGrid();
				// The null check comes first so that a node outside any grid never reads a
				// property from a missing grid.
				if (baseGridNodeIfInsideGrid != null && baseGridNodeIfInsideGrid.GetProperty("IntegratedSecurityLevel").ValueAsString() != "None")
				{
					return true;
				}
				return false;
			}
		}

		// Returns whether the named property is shown for this node, given the bag being edited.
		// Some cases read the bag and others read the node's own properties, so the result can
		// depend on both. Any name not listed throws WebPanelDesignerException with the property
		// name and node ID.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ContextualHelpValue":
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");
				// The required symbol matters only for an editable, required field, and it is
				// hidden when the root form uses the abstract layout generator.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					if (!Required)
					{
						return false;
					}
					if (Readonly)
					{
						return false;
					}
					return (ParentData.GetBaseNodeFromRoot() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout;
				case "DescriptionTheme":
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return false;
					}
					// This compares exact types, so a parent whose type derives from
					// GridColumnsNode still shows the theme, unlike the "is" checks used for the
					// ShowIn and selection cases.
					return ParentData.GetType() != typeof(GridColumnsNode);
				// Responsive column visibility applies only to grid columns on a form generated
				// with the abstract layout; every other layout hides all four sizes.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					if (!(ParentData is GridColumnsNode))
					{
						return false;
					}
					return (ParentData.GetBaseNodeFromRoot() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
				case "DatePicker":
				{
					// As with AlternateText, an unresolved sdtItem hides the property, and its
					// result is not used when the node is read-only.
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					if (Readonly)
					{
						return false;
					}
					if (sdtItem == null)
					{
						return false;
					}
					return IsDateVariable(sdtItem.VariableType, Model);
				}
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "LeftText":
				case "RightText":
					if (!Visible)
					{
						return false;
					}
					return ParentData.GetType() != typeof(GridColumnsNode);
				case "Required":
					if (!Visible)
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "ConditionalCellClasses":
					return ParentData is GridColumnsNode;
				// These are always hidden, whatever the bag or node state.
				case "SDT":
				case "FieldSpecifier":
				case "MaxNumbersOfLines":
					return false;
				case "RightTextTheme":
					if (!Visible)
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "LeftTextTheme":
					if (!Visible)
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				// Shown only when the enclosing grid uses integrated security, as NeedShowGridKey
				// computes.
				case "SelectedKey":
					return NeedShowGridKey;
				case "DisplayFlat":
					// DisplayFlat needs the date picker turned on and then repeats the DatePicker
					// rule, so it hides again when the node is read-only or its SDT item is not a
					// date.
					if (!DatePicker)
					{
						return false;
					}
					return IsVisibleProperty("DatePicker", propertyBag);
				// Offered only for read-only nodes; an editable field hides it.
				case "ReturnOnClick":
					return Readonly;
				case "AlternateText":
				{
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					if (sdtItem == null)
					{
						return false;
					}
					return IsImageVariable(sdtItem.VariableType, ParentData.Model);
				}
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				// Both selection cases require a grid column whose enclosing grid, if any, is not
				// a GridNode. SelectedByDefault then also depends on AllowRuntimeColumnSelection,
				// so turning that off hides it.
				case "SelectedByDefault":
					if (!(ParentData is GridColumnsNode))
					{
						return false;
					}
					if (!(this.GetBaseGridNodeIfInsideGrid() as GridNode == null))
					{
						return false;
					}
					return AllowRuntimeColumnSelection;
				case "AllowRuntimeColumnSelection":
					if (!(ParentData is GridColumnsNode))
					{
						return false;
					}
					return this.GetBaseGridNodeIfInsideGrid() as GridNode == null;
				default:
					// Reaching here means the name has no case above, and the message names both
					// the property and this node's ID.
					throw new WebPanelDesignerException(string.Format(Messages.PropertyNotDefinedForNode, propertyName, ID));
			}
		}
	}
}

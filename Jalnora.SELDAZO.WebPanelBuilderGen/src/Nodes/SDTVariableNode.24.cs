/*
 * Decides which designer properties of a structured-data-type variable node are shown, using the
 * node's own state, the supplied property bag, the node's parent and the root web form's
 * generator. The class attributes declare the node's generated controls, variables, methods and
 * icons. Each of those declarations uses a name template built around {InternalName}.
 * IsVisibleProperty answers one property name per call and throws for any name it does not handle.
 * NeedShowGridKey backs the SelectedKey answer by looking for an enclosing grid.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms.Design;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Common;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Core.UI;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a key with a name template containing
	// {InternalName}, so renaming a key or template changes the names the node declares.
	[ControlDef("ContextHelpImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "TextBlock_var_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "GridKey_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.OutputParam, MethodVisibilityType_Enum.VisibleIfAllConditionsMet, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ReadonlyOnlyNoParams, MethodVisibilityType_Enum.VisibleIfAllConditionsMet, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.VisibleIfAllConditionsMet, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_Iterator", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleIfAllConditionsMet, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode:BaseDesignerNode,
		IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Some cases read the node's own properties (Visible, Readonly, Required) and others read
		// the property bag, so an answer can combine both sources.
		[MethodImpl(MethodImplOptions.NoInlining)] public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Required is offered only for a visible node whose bag value "Readonly" is false;
				// a hidden node never shows it.
				case "Required":
					if (Visible)
					{
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					}
					else
					{
						return false;
					}
				case "ContextualHelpValue":
					if (propertyBag.GetPropertyValue<bool>("Visible"))
					{
						return !propertyBag.GetPropertyValue<bool>("ReadOnly");
					}
					else
					{
						return false;
					}
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// Needs a root node that is a WebFormNode; the symbol is hidden for the
					// abstract generator even when the item is required and editable.
					return Required && !Readonly && (ParentKBObject.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Abstract;
				// Side texts are hidden when the node sits directly under a GridColumnsNode, which
				// makes it a grid column. The check is an exact type comparison, so a subclass
				// parent still shows them.
				case "LeftText":
				case "RightText":
					if (Visible)
					{
						return Parent.GetType() != typeof(GridColumnsNode);
					}
					else
					{
						return false;
					}
				// The theme is only meaningful once LeftText has a value; a null or empty text
				// hides it.
				case "LeftTextTheme":
					if (Visible)
					{
						return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
					}
					else
					{
						return false;
					}
				case "RightTextTheme":
					if (Visible)
					{
						return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
					}
					else
					{
						return false;
					}
				// Offered only for read-only nodes.
				case "ReturnOnClick":
					return Readonly;
				case "AlternateText":
				{
					// Resolves the SDT item from the bag; a null result hides the property before
					// the image check runs.
					SDTItem sdtItemAlternateTextProperty = PropertyToSDTITem(propertyBag);
					return sdtItemAlternateTextProperty != null && IsImageVariable(sdtItemAlternateTextProperty.BasedOn, ParentKBObject.Model);
				}
				// True only when the node is inside a grid whose HasToSelect is set.
				case "SelectedKey":
					return NeedShowGridKey;
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				// Explicit size matters only when AutoResize is off.
				case "Width":
				case "Height":
				{
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				// The responsive visibility flags apply only to grid columns generated with the
				// abstract generator.
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
				{
					return (Parent is GridColumnsNode) && (ParentKBObject.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;
				}
				// Requires the grandparent to be a GridNode with runtime column selection enabled;
				// the cast assumes a grid-column parent's parent is a GridNode.
				case "AllowRuntimeColumnSelection":
				{
					return (Parent is GridColumnsNode) && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				}
				// Adds this column's own AllowRuntimeColumnSelection to the grid-level condition,
				// so both flags must be true.
				case "SelectedByDefault":
				{
					return (Parent is GridColumnsNode) && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				}
				// Shown only for an editable node whose SDT item is based on a date type, checked
				// against Model.
				case "DatePicker" :
				{
					SDTItem sdtItemDatePickerProperty = PropertyToSDTITem(propertyBag);
					return !Readonly && sdtItemDatePickerProperty != null && IsDateVariable(sdtItemDatePickerProperty.BasedOn, Model);
				}
				// Reuses the DatePicker rule. For example, with DatePicker set, Readonly false and
				// a date-based item, both parts are true; any one of these failing hides
				// DisplayFlat.
				case "DisplayFlat":
				{
					return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
				}
				case "DescriptionTheme" :
				{
					// Needs a non-empty Description and a parent that is not exactly a
					// GridColumnsNode.
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
				}
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "MaxNumbersOfLines":
				{
					// Always hidden for this node type.
					return false;
				}
			}

			// Any property name without a case ends here, so adding a property to the node needs a
			// matching case.
			throw new WebPanelDesignerException(MessagesPropertyGrid.InvalidProperty_Err(propertyName, FQN));
		}
		// Used by the SelectedKey case to decide whether the grid key is shown.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get
			{
				// A null result means the node is not inside a grid, which yields false.
				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				return baseGridNode != null && baseGridNode.HasToSelect;
			}
		}
	}
}

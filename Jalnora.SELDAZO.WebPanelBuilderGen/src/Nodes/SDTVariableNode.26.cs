/*
 * Decides, one property name at a time, whether the web panel designer shows a property of an SDT
 * variable node. Each decision draws on the node's own flags (Visible, Readonly, Required,
 * DatePicker, AllowRuntimeColumnSelection), on values in the passed property bag, on the node's
 * parent and grandparent in the designer tree, and on the generator of the enclosing web form. The
 * class attributes declare the internal variables, controls and methods this node owns, each named
 * by a pattern built from the node's internal name. NeedShowGridKey ties the SelectedKey property
 * to grid selection.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using Jalnora.Architecture.Common.Descriptors;
	using Jalnora.Architecture.Common.Entities;
	using Jalnora.Architecture.Common.Exceptions;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Assets;
	using Jalnora.Genexus.Common.CustomControls;
	using Jalnora.Genexus.Common.Entities;
	using Jalnora.Genexus.Common.Entities.SDT;
	using Jalnora.Genexus.Common.Expressions.Base;
	using Jalnora.Genexus.Common.Objects.SDT;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Entities;
	using Jalnora.SELDAZO.ObjectDesigner.Composite;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions.WPCFG7_Expressions;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions.WPCFG09_Formatting;
	using LanviRa.Resources;

	// Each pattern carries an {InternalName} placeholder, so for a node whose internal name is
	// Customer the Variable control pattern reads SDTVar_Customer and the row selection variable
	// pattern reads S_Customer.
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IVariablesGenerator, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region INodeIsVisibleProperty Members

		// Any property name without a case falls through the switch and throws
		// WebPanelDesignerException carrying the property and node names, so every property added
		// to this node needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AlternateText":
				{
					// AlternateText applies only when the bag resolves to an SDT item of image
					// type; an unresolved item hides it.
					var sdtItem = PropertyToSDTITem(propertyBag);
					if (sdtItem == null)
					{
						return false;
					}
					return IsImageVariable(sdtItem.Type, KBModel(this));
				}

				case "Tooltip":
						// Tooltip follows the Visible value held in the bag, not the node's own
						// Visible flag.
						return propertyBag.GetPropertyValue<bool>(PROPERTY_NAME.VISIBLE);

				case "ReturnOnClick":
					// ReturnOnClick uses the node's Readonly flag, so it is offered only for
					// read-only variables.
					return Readonly;

			   // Left and right texts are hidden when the parent's exact type is GridColumnsNode,
			   // because the check compares types rather than using "is".
			   case "LeftText":
			   case "RightText":
				{
					if (!Visible)
					{
						return false;
					}
					return this.GetParentNode().GetType() != typeof(GridColumnsNode);
				}
			   case "LeftTextTheme":
				{
					if (!Visible)
					{
						return false;
					}
					// A theme is only offered once its matching text is non-empty, e.g. LeftText
					// "" hides LeftTextTheme.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				}
			   case "RightTextTheme":
				{
					if (!Visible)
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				}
			   case "Required":
				{
					if (!Visible)
					{
						return false;
					}
					// Required is hidden whenever the bag's Readonly value is true, even if the
					// node is visible.
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
			   case "DescriptionTheme":
				{
					// DescriptionTheme needs a non-empty Description and a parent that is not a
					// grid column.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return false;
					}
					return this.GetParentNode().GetType() != typeof(GridColumnsNode);
				}
			   case "RequiredSymbol":
			   case "RequiredSymbolTheme":
				{
					if (!Required || Readonly)
					{
						return false;
					}
					// The required symbol is not shown for the SELDAZOForms generator, and never
					// for read-only or non-required nodes.
					return (ParentWebFormNode as WebFormNode).Generator != WebFormGenerators_Enum.SELDAZOForms;
				}
				case "DatePicker":
				{
					var sdtItem = PropertyToSDTITem(propertyBag);
					// DatePicker is offered only for editable nodes whose SDT item has a date
					// type.
					if (Readonly || sdtItem == null)
					{
						return false;
					}
					return IsDateVariable(sdtItem.Type, KBModel(this));
				}
				case "DisplayFlat":
				{
					// DisplayFlat needs the node's DatePicker flag and then reuses the DatePicker
					// rule through a recursive call, so a read-only node with DatePicker set still
					// hides DisplayFlat.
					if (!DatePicker)
					{
						return false;
					}
					return IsVisibleProperty("DatePicker", propertyBag);
				}
				case "ConditionalCellClasses":
				{
					return this.GetParentNode() is GridColumnsNode;
				}
				case "Width":
				case "Height":
				{
					// Width and Height are only editable when AutoResize is off.
					return !(propertyBag.GetPropertyValue<bool>("AutoResize"));
				}
				case "AllowRuntimeColumnSelection":
				{
					// Column selection at run time is offered only for grid columns whose
					// grandparent grid enables it; any other parent hides it.
					if (this.GetParentNode() is GridColumnsNode)
					{
						return (this.GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection;
					}
					else
					{
						return false;
					}
				}
				case "SelectedByDefault":
				{
					// Both levels must agree: with the grid allowing run-time selection but this
					// column's AllowRuntimeColumnSelection false, SelectedByDefault stays hidden.
					if (this.GetParentNode() is GridColumnsNode && (this.GetParentNode().GetParentNode() as GridNode).AllowRuntimeColumnSelection)
					{
						return this.AllowRuntimeColumnSelection;
					}
					else
					{
						return false;
					}
				}
				case "SelectedKey":
					{
						// SelectedKey is shown exactly when the enclosing grid allows row
						// selection, per NeedShowGridKey.
						return NeedShowGridKey;
					}
				case "MaxNumbersOfLines":
				   // MaxNumbersOfLines is hidden in every case.
				   return false;

				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
				{
					// A parent that is not a GridColumnsNode hides all four responsive ShowIn
					// properties.
					if ((this.GetParentNode() as GridColumnsNode) == null)
					{
						return false;
					}

					// Responsive ShowIn settings apply only to grid columns under the
					// SELDAZOForms generator.
					return (ParentWebFormNode as WebFormNode).Generator == WebFormGenerators_Enum.SELDAZOForms;
				}

				case "InviteMessage":
					// InviteMessage is hidden for read-only variables, as read from the bag.
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "ContextualHelpValue":
				{
					// ContextualHelpValue requires the bag's Visible value to be true before the
					// read-only check applies.
					if (!propertyBag.GetPropertyValue<bool>(PROPERTY_NAME.VISIBLE))
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
			}
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(ResourceSDTVariableNode.PROPERTY_NAME_NOT_FOUND, propertyName, this.Name));
		}

		#endregion

		// True only when the node sits inside a grid and that grid has AllowSelection set; outside
		// any grid GetBaseGridNodeIfInsideGrid yields null and the result is false.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				return gridNode != null && gridNode.AllowSelection;
			}
		}
	}
}

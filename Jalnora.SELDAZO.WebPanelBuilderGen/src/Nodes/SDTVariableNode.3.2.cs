/*
 * Declares, through attributes, the generated variables, controls, subroutines and icons tied to
 * an SDT variable node, and decides which of the node's designer properties are shown.
 * IsVisibleProperty maps each property name to a rule that reads either the property bag being
 * edited or the node's own state and its place in the tree, such as whether its parent is a
 * GridColumnsNode and which generator the instance's web form uses. NeedShowGridKey feeds the
 * SelectedKey rule from the enclosing grid, if there is one.
 */
using System;

using Jalnora.Common;
using Jalnora.Common.Classes;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Language;
using Jalnora.Common.Properties;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.GXplorer.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.SortAndDragDrop;
using Jalnora.SELDAZO.SELDAZOResources;
using Jalnora.SELDAZO.ObjectDesigner.UICodeHelper;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.AssemblyBuilder;
using Jalnora.Udm.Framework.AssemblyBuilder.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common.MethodGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Logger;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuildBackgroundEvents;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Button;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Combo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.ActionGroup;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.OutputText;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Variable;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.DateTime;
using Jalnora.SELDAZO.Common.WorkWith;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// Every variable, control and method name pattern declared below embeds the {InternalName}
	// placeholder.
	[NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible=true, InternalNameDescription="Control Name", CaptionProperties = "Field", ImageProperties="ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter="Field")]
	[VariableDef("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("MatchCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("SELDAZODynamicComboValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Variable", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}", true, "SDTVar_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Manual, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Call, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true)]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IGridSDTVariableNode,
		IGridItem,
		IGetAvailableConditionalColumnClasses,
		ICustomizableColumn,
		IMethodsGenerator,
		IVariablesDefinitionGenerator,
		IVariablesGenerator,
		IStandardGridDataColumn,
		IStandardGridColumn
	{
		// Returns whether the named property is shown for this node; any name without a case here
		// reaches the default branch and throws, so a new property on this node also needs a case
		// in this switch.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// The tooltip is offered only while the Visible value in the bag is true.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The required symbol needs the node to be required and editable, and is still
					// hidden under the AbstractLayout generator; for example Required true,
					// Readonly false and an AbstractLayout web form gives false.
					if (!this.Required || this.Readonly)
						return false;
					else
						return (this.Instance.WebForm as WebFormNode).Generator != WebFormGenerators_Enum.AbstractLayout;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "Required":
					// Required is hidden for invisible nodes, and otherwise follows the read-only
					// value in the bag.
					if (!this.Visible)
						return false;
					else
						return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "AllowRuntimeColumnSelection":
					// Only grid columns can offer runtime selection; the column's parent is the
					// columns node, so the grid whose setting decides is the grandparent.
					if (!(this.Parent is GridColumnsNode))
						return false;
					else
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "ContextualHelpValue":
					// Contextual help needs the node to be visible and not read-only, both read
					// from the bag.
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
						return false;
					else
						return !propertyBag.GetPropertyValue<bool>("ReadOnly");
				case "MaxNumbersOfLines":
				case "SDT":
				case "FieldSpecifier":
					// These properties are never shown for this node type.
					return false;
				case "SelectedKey":
					// The selected key is shown only when the enclosing grid uses two-column
					// navigation.
					return this.NeedShowGridKey;
				case "ReturnOnClick":
					return this.Readonly;
				case "DatePicker":
				{
					// When the bag yields no SDT item, or the node is read-only, the picker is
					// hidden; otherwise it is shown only when the item's type is a date type
					// according to the knowledge base model.
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = this.PropertyToSDTITem(propertyBag);
					if (this.Readonly || sdtItem == null)
						return false;
					return this.IsDateVariable(sdtItem.Type, this.KBModel);
				}
				case "DisplayFlat":
					// DisplayFlat needs the picker switched on and the DatePicker rule itself to
					// pass, so a read-only node with DatePicker still true hides it.
					if (!this.DatePicker)
						return false;
					else
						return this.IsVisibleProperty("DatePicker", propertyBag);
				case "DescriptionTheme":
					// The theme is useless without a description; the parent check compares the
					// exact type, so a parent whose type is derived from GridColumnsNode still
					// counts as outside a grid here, unlike the is checks in other cases.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					else
						return this.Parent.GetType() != typeof(GridColumnsNode);
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// Per-screen-size flags apply only to grid columns and only when the web form
					// uses the AbstractLayout generator.
					if (!(this.Parent is GridColumnsNode))
						return false;
					else
						return (this.Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.AbstractLayout;
				case "ConditionalCellClasses":
					// Conditional cell classes exist only for nodes placed as grid columns.
					return this.Parent is GridColumnsNode;
				case "SelectedByDefault":
					// All three conditions must hold: the node is a grid column, its grid allows
					// runtime column selection, and this column itself allows it.
					if (!(this.Parent is GridColumnsNode) || !(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					else
						return this.AllowRuntimeColumnSelection;
				case "RightText":
				case "LeftText":
					// Side texts are offered for visible nodes outside a columns node, compared by
					// exact parent type.
					if (!this.Visible)
						return false;
					else
						return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					// A theme for the right text is shown only once a right text has been entered.
					if (!this.Visible)
						return false;
					else
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "LeftTextTheme":
					// A theme for the left text is shown only once a left text has been entered.
					if (!this.Visible)
						return false;
					else
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				case "AlternateText":
					// Alternate text only applies when the selected SDT item's type is an image
					// type.
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem1 = this.PropertyToSDTITem(propertyBag);
					if (sdtItem1 != null)
						return this.IsImageVariable(sdtItem1.Type, this.Instance.KBModel);
					return false;
				default:
					// Unknown names fail loudly with the property name and the node's relative
					// name in the message.
					throw new WebPanelDesignerException(string.Format(Strings.IsVisibleProperty_UnknownProperty, propertyName, this.RelativeName));
			}
		}

		// False outside any grid; inside one, it mirrors the grid's TwoColumnNavigationEnabled
		// flag.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode baseGridNodeIfInsideGrid = this.GetBaseGridNodeIfInsideGrid();
				if (baseGridNodeIfInsideGrid != null)
					return baseGridNodeIfInsideGrid.TwoColumnNavigationEnabled;
				return false;
			}
		}
	}
}

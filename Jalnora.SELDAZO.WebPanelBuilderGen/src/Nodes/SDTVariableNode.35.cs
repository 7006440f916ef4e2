/*
 * Decides, for each property of an SDT variable node, whether the designer shows it, and whether
 * the grid key selector applies. IsVisibleProperty switches on the property name and combines
 * several sources: the node's own fields (Readonly, Visible, Required, DatePicker), the values in
 * the property bag being edited, the parent node's type, and the generation type of the root
 * WebFormNode. Some cases call back into IsVisibleProperty, and SelectedKey depends on
 * NeedShowGridKey. NeedShowGridKey finds the enclosing grid and checks whether that grid has a
 * selection.
 */
using System.Windows;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Wiki.Contents;
using Jalnora.Common.Controls.Bindings;
using Jalnora.Common.Framework.Dialogs;
using Jalnora.Common.Framework.Parts;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Framework.Types;
using Jalnora.Common.Framework.Validations;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Algebra.Lookup;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Default;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Parts.Dynamic;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.Procedural;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Attributes.VariablesGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Context;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Impl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper.Gx;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Att;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Binding;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Toolbar;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Tab;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utils.BindingDefinitionHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utils.SDTVariableUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper.MVVM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper.MVVM.NodeRenderer;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Utils.WebPanelUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NetShowDesigner;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.CodeGenHelper.Grid.CellContents;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Class to represent the node type "SDTVariable"
	/// </summary>
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.RunTime, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.WebRunTime, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.WebRunTime, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WebRunTime, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WebRunTime, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.WebRunTime, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.WebRunTime, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.WebRunTime, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WebRunTime, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.WebRunTime, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.WebRunTime, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Public Methods

		// Returns true when the named property should be shown. Any name without a case here
		// throws, so a property whose visibility is queried needs its own case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(DatePicker):
					// The SDT item is read before the read-only check; a null item hides the
					// property, as in the AlternateText case.
					SDTItem sdtItemDP = PropertyToSDTITem(propertyBag);
					if ( Readonly || sdtItemDP == null )
						return false;
					// Shown only when the item's variable is a date, checked against the node's
					// Model.
					return IsDateVariable(sdtItemDP.VariableReference, Model);
				case nameof(Tooltip):
					return propertyBag.GetPropertyValue<bool>("Visible");
				case nameof(AllowRuntimeColumnSelection):
					// Relies on the grandparent of a GridColumnsNode being a GridNode. The &&
					// stops before that cast when the node is not under grid columns.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case nameof(ReturnOnClick):
					// ReturnOnClick is offered only on read-only nodes.
					return Readonly;
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				case nameof(LeftText):
				case nameof(RightText):
					// Uses an exact type comparison, so a subclass of GridColumnsNode would count
					// as not being grid columns. The Is checks in other cases behave differently.
					return Visible && Parent.GetType() != typeof(GridColumnsNode);
				case nameof(RequiredSymbol):
					// Relies on the root node being a WebFormNode. The symbol is hidden for
					// Abstract generation even when the node is required and editable.
					return Required && !Readonly && (Part.RootNode as WebFormNode).GenerationType != WebFormGenerators_Enum.Abstract;
				case nameof(RightTextTheme):
				case nameof(LeftTextTheme):
					// Each theme follows its own text. For LeftTextTheme, the bag's "LeftText" is
					// checked, and a null or empty value hides the theme even on a visible node.
					return Visible ? !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>( (propertyName == nameof(LeftTextTheme)) ? "LeftText" : "RightText")) : false;
				case nameof(DescriptionTheme):
					// Hidden when Description is null or empty. Otherwise shown everywhere except
					// directly under grid columns.
					return string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) ? false : Parent.GetType() != typeof(GridColumnsNode);
				case nameof(ShowInSmall):
				case nameof(ShowInMedium):
				case nameof(ShowInLarge):
				case nameof(ShowInExtraSmall):
					// The size breakpoints apply only to grid columns under Abstract generation,
					// the reverse of the generation condition used for RequiredSymbol.
					return Parent is GridColumnsNode && (Part.RootNode as WebFormNode).GenerationType == WebFormGenerators_Enum.Abstract;
				case nameof(NoSkip):
					return Parent.GetType() != typeof(GridColumnsNode);
				case "DisplayFlat":
					// Re-enters this method with "DatePicker", which matches nameof(DatePicker).
					// DisplayFlat therefore also needs the date check and a non-read-only node, on
					// top of the DatePicker flag being set.
					return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
				case nameof(SelectedByDefault):
					// Repeats the AllowRuntimeColumnSelection condition and adds the node's own
					// flag. Default selection is offered only when both the grid and this column
					// allow runtime selection.
					return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case nameof(Height):
				case nameof(Width):
					// Width and Height are hidden while AutoResize is true in the bag.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case nameof(RequiredSymbolTheme):
					return Required && !Readonly && (Part.RootNode as WebFormNode).GenerationType != WebFormGenerators_Enum.Abstract;
				case "Required":
					// Combines the node's Visible field with the bag's "Readonly" value. A hidden
					// node never offers Required.
					return Visible ? !propertyBag.GetPropertyValue<bool>("Readonly") : false;
				case nameof(SelectedKey):
					// The key selector follows the enclosing grid's selection setting.
					return NeedShowGridKey;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case nameof(MaxNumbersOfLines):
					// Never shown for this node type.
					return false;
				case nameof(AlternateText):
					SDTItem sdtItemImage = PropertyToSDTITem(propertyBag);
					// Uses Part.Model rather than Model. A property bag with no SDT item hides the
					// alternate text.
					return sdtItemImage != null && IsImageVariable(sdtItemImage.VariableReference, Part.Model);
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				default:
					// The message names both the property and the node's InternalName.
					throw new WebPanelDesignerException(MessageHelper.GetMessage("MSG_WEBPANELDESIGNER_NODE_PROPERTY_VISIBILITY_NODEFINED_VALUE", propertyName, this.InternalName));
			}
		}

		#endregion

		// Outside a grid, GetBaseGridNodeIfInsideGrid yields null and this returns false. Inside a
		// grid, it mirrors the grid's HasSelection.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				return baseGridNode != null && baseGridNode.HasSelection;
			}
		}
	}
}

/*
 * Decides, property by property, whether the designer shows a setting for an SDT variable node.
 * Each answer comes from the node's own flags (Required, Readonly, Visible, DatePicker,
 * AllowRuntimeColumnSelection), from values read out of the supplied property bag, from the parent
 * and grandparent node types, or from the root web form's generator. The class attributes declare
 * the controls, variables, methods and icons tied to the node, each with a name template
 * containing {InternalName}. NeedShowGridKey supplies the SelectedKey answer from the enclosing
 * grid. A property name with no case throws, so every property the designer asks about needs its
 * own case.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using Jalnora.Common.Properties;
	using Jalnora.Elderen.Common.CustomTypes;
	using Jalnora.Elderen.Common.Parts.SDT;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;

	// Each name template is joined at compile time; the trailing ("") pieces add nothing, so this
	// one folds to "{InternalName}_var_ContextHelpImage".
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "{InternalName}"+"_"+"var"+"_"+"ContextHelpImage"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "TextBlock"+"_"+"var"+"_"+"Required"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "{InternalName}"+"_"+"var"+"_"+"LeftText"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "{InternalName}"+"_"+"var"+"_"+"RightText"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "Table"+"_"+"Container"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "{InternalName}"+"_"+"GridSettingsContainer"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "RunTimeSelector"+"_"+"TextBlock"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "{InternalName}"+"_"+"ColumnsFilterSection"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "TextBlock"+"_"+"var"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "IsVisibleSDTVar_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "GridKey"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboSetValues", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)(1), (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)(2), "\'{InternalName}"+"_"+"SetValues"+"\'"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboCreateItem", (Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum)(0), (Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum)(2), "&"+"{InternalName}"+"."+"CreateItem"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZODynamicComboCategoryValue", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"DynamicComboCategoryValue"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum)(1), (Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum)(2), "SDTVar"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZODynamicComboSourceDPItem", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"SourceDPItem"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MatchCount", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"MatchCount"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Iterator", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"Iterator"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "S_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZODynamicComboValues", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"DynamicComboValues"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZODynamicComboValue", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "{InternalName}"+"_"+"DynamicComboValue"+("")+("")+("")+("")+(""), true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", (Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum)(2), "SelectionSummary"+"_"+"{InternalName}"+("")+("")+("")+("")+(""), true)]
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGridSDTVariableNode, IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.Common.IStandardGridDataColumn, Jalnora.SELDAZO.Common.IStandardGridColumn
	{
		// Some cases read state from the node itself (this.Visible, this.Readonly) and others read
		// the same-named value from propertyBag, so a check can see the node and the bag disagree;
		// keep each case's source as it is when editing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Declared outside the switch so the DatePicker and AlternateText cases can share one
			// local.
			Jalnora.Elderen.Common.Parts.SDT.SDTItem sDTItem;
			switch ( propertyName )
			{
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The required marker and its theme are hidden unless the field is required
					// and editable; past that, the root form's generator decides.
					if ( !this.Required || this.Readonly )
					{
						return false;
					}
					// The RequiredSymbol cases show only when the generator is not the enum's
					// default value, the reverse of the ShowIn* cases below.
					return (this.Instance.RootNode as WebFormNode).Generator != default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum);
				case "RightText":
				case "LeftText":
					if ( !this.Visible )
					{
						return false;
					}
					// Left and right texts are offered only when the node is visible and not
					// placed directly under a grid's column list.
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "DescriptionTheme":
					// A null or empty Description in the bag hides its theme, and so does sitting
					// in a grid column.
					if ( string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) )
					{
						return false;
					}
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "MaxNumbersOfLines":
					// This property is hidden in every case.
					return false;
				case "Tooltip":
					// Tooltip follows the bag's Visible value, not the node's own Visible
					// property.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "DisplayFlat":
					// DisplayFlat needs the DatePicker flag set and the DatePicker property itself
					// shown. The recursive call ends after one step, because the DatePicker case
					// makes no further calls to this method.
					if ( !this.DatePicker )
					{
						return false;
					}
					return this.IsVisibleProperty("DatePicker", propertyBag);
				case "Height":
				case "Width":
					// Fixed dimensions are offered only when AutoResize is off; for example,
					// AutoResize true hides both Height and Width.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ContextualHelpValue":
					// Both flags come from the bag: the help value is shown only for a visible,
					// non-read-only entry.
					if ( !propertyBag.GetPropertyValue<bool>("Visible") )
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "InviteMessage":
					// An invite message only makes sense for editable input, so a read-only bag
					// value hides it.
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "DatePicker":
					// The item is read before the read-only check. As in the AlternateText case,
					// an item that cannot be resolved from the bag hides the property.
					sDTItem = this.PropertyToSDTITem(propertyBag);
					if ( this.Readonly || sDTItem == null )
					{
						return false;
					}
					// The date check uses this.Model, while the AlternateText case uses
					// this.Instance.Model.
					return this.IsDateVariable(sDTItem.BasedOn, this.Model);
				case "Required":
					// Visibility comes from the node, while read-only status comes from the bag.
					if ( !this.Visible )
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "AllowRuntimeColumnSelection":
					// Only grid columns can take part in run-time column selection. The answer
					// then copies the grandparent GridNode's own AllowRuntimeColumnSelection
					// setting.
					if ( !(this.Parent is GridColumnsNode) )
					{
						return false;
					}
					return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				case "SelectedByDefault":
					// Both levels must allow selection. For example, a grid that allows it with
					// this column set to false gives false; a grid that forbids it gives false
					// whatever the column says.
					if ( !(this.Parent is GridColumnsNode) || !(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection )
					{
						return false;
					}
					return this.AllowRuntimeColumnSelection;
				case "LeftTextTheme":
					// The theme is offered only once the bag holds non-empty left text for a
					// visible node.
					if ( !this.Visible )
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				case "RightTextTheme":
					// Same rule as LeftTextTheme, applied to the right text.
					if ( !this.Visible )
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The per-breakpoint visibility flags are offered only for grid columns.
					if ( !(this.Parent is GridColumnsNode) )
					{
						return false;
					}
					// These cases show only under the default generator, so for any one form they
					// never appear together with RequiredSymbol.
					return (this.Instance.RootNode as WebFormNode).Generator == default(Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum);
				case "ReturnOnClick":
					// Offered only for read-only entries; an editable one hides it.
					return this.Readonly;
				case "AlternateText":
					// If the bag does not resolve to an SDT item, the property is hidden.
					// Otherwise it is shown only when the item is based on an image type.
					sDTItem = this.PropertyToSDTITem(propertyBag);
					if ( sDTItem == null )
					{
						return false;
					}
					return this.IsImageVariable(sDTItem.BasedOn, this.Instance.Model);
				case "ConditionalCellClasses":
					// Conditional cell classes apply only when the node sits under a grid's column
					// list.
					return this.Parent is GridColumnsNode;
				case "SelectedKey":
					// Delegates to NeedShowGridKey, which walks up to the enclosing grid.
					return this.NeedShowGridKey;
				default:
					// Any property name not listed above ends up here, and the message gives both
					// the property name and this node's name.
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format("Property '{0}' is not handled by node '{1}'.", propertyName, this.Name));
			}
		}
		// True only when the node has an enclosing grid and that grid's ShowGridKey is set.
		// Outside a grid, the lookup returns null and the result is false.
		internal  bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
				return baseGridNode != null && baseGridNode.ShowGridKey;
			}
		}
	}
}

/*
 * Decides, at design time, which properties of an SDTVariable node a property editor shows. It
 * weighs this node's own flags, values read from the supplied property bag, the kind of parent
 * node, and the generator chosen on the root web form node. Cases such as DisplayFlat and
 * SelectedByDefault reuse another property's rule, and NeedShowGridKey adds a grid lookup for
 * SelectedKey.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef attribute pairs a key with a name pattern built around
	// {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
				[ControlDef("RequiredTextBlock", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "TextBlock_var_Required_{InternalName}", true)]
				[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
				[ControlDef("TableContainer", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "Table_Container_{InternalName}", true)]
				[ControlDef("Label", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "TextBlock_var_{InternalName}", true)]
				[ControlDef("Variable", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "SDTVar_{InternalName}", true)]
				[ControlDef("LeftText", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "{InternalName}_var_LeftText", true)]
				[ControlDef("ContextHelpImage", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "{InternalName}_var_ContextHelpImage", true)]
				[ControlDef("RightText", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "{InternalName}_var_RightText", true)]
				[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ExtendedWhenVisible, "S_{InternalName}", true)]
				[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ExtendedWhenVisible, "IsVisibleSDTVar_{InternalName}", true)]
				[ControlDef("GridSettingsContainer", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "{InternalName}_GridSettingsContainer", true)]
				[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ExtendedWhenVisible, "SelectionSummary_{InternalName}", true)]
				[ControlDef("ColumnsFilterSection", ControlType_Enum.Static, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ExtendedWhenVisible, "{InternalName}_ColumnsFilterSection", true)]
				[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ExtendedWhenVisible, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		#pragma warning disable 1591
		// The result for a property name comes from a switch. Checks on this.Readonly or
		// this.Visible read the node itself, while checks through propertyBag read the values
		// being edited, so the two can disagree during an edit.
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty( string propertyName ,IPropertyBag  propertyBag)
		{
			switch ( propertyName)
			{
				// DatePicker is hidden for read-only nodes and when the bag maps to no SDTItem;
				// otherwise the item's BasedOn must be a date.
				case "DatePicker" :
					SDTItem  datePickerItem = this.PropertyToSDTITem( propertyBag );
					if ( this.Readonly )
					{
						return false;
					}
					
					if ( datePickerItem == null )
					{
						return false;
					}
					
					return this.IsDateVariable( datePickerItem.BasedOn,  base.KBModel );
					
				// DisplayFlat needs DatePicker switched on and also calls back into the DatePicker
				// case, so it is hidden whenever DatePicker would be.
				case "DisplayFlat" :
					if ( !this.DatePicker )
					{
						return false;
					}
					
					return this.IsVisibleProperty( "DatePicker", propertyBag );
					
				// This case reads the model through base.Document.KBModel, while the DatePicker
				// case uses base.KBModel.
				case "AlternateText" :
					SDTItem  imageItem = this.PropertyToSDTITem( propertyBag );
					if ( imageItem == null )
					{
						return false;
					}
					
					return this.IsImageVariable( imageItem.BasedOn,  base.Document.KBModel );
					
				// The size flags appear only for grid columns and only when the root form's
				// generator equals the enum's default value.
				case "ShowInExtraSmall" :
				case "ShowInSmall" :
				case "ShowInMedium" :
				case "ShowInLarge" :
					if ( base.Parent is GridColumnsNode )
					{
						return (base.Document.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
					}
					else 
					{
						return false;
					}
					
				// Unlike the size flags, the required symbol needs a generator other than the
				// default, plus a required node that is not read-only.
				case "RequiredSymbol" :
				case "RequiredSymbolTheme" :
					if ( ! this.Required)
					{
						return false;
					}
					
					if ( this.Readonly )
					{
						return false;
					}
					
					return (base.Document.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
					
				// The exact type comparison here rejects subclasses of GridColumnsNode, which the
				// is checks in other cases accept.
				case "DescriptionTheme" :
					if ( string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>( "Description")) )
					{
						return false;
					}
					
					return base.Parent.GetType() == typeof( GridColumnsNode);
					
				// The grandparent is cast with as, so a non-GridNode grandparent reaches
				// UseColumnSelector as null.
				case "AllowRuntimeColumnSelection" :
					if ( base.Parent is GridColumnsNode)
					{
						return WebFormNode.UseColumnSelector( (base.Parent.Parent as GridNode) );
					}
					else 
					{
						return false;
					}
					
				// SelectedByDefault follows the AllowRuntimeColumnSelection value, and only under
				// the same rule that shows that property.
				case "SelectedByDefault" :
					if ( base.Parent is GridColumnsNode && WebFormNode.UseColumnSelector( (base.Parent.Parent as GridNode) ) )
					{
						return this.AllowRuntimeColumnSelection;
					}
					else 
					{
						return false;
					}
					
				case "NoSkip" :
					return base.Parent.GetType() == typeof( GridColumnsNode);
					
				// LeftText and RightText require a visible node whose parent is exactly
				// GridColumnsNode.
				case "LeftText" :
				case "RightText" :
					if ( !this.Visible )
					{
						return false;
					}
					
					return base.Parent.GetType() == typeof( GridColumnsNode);
					
				// Width and Height are offered only when AutoResize is false in the bag.
				case "Width" :
				case "Height" :
					return ! propertyBag.GetPropertyValue<bool>("AutoResize");
					
				// MaxNumbersOfLines is hidden in every case.
				case "MaxNumbersOfLines" :
					return false;
					
				// Tooltip follows the bag's Visible value, not this.Visible.
				case "Tooltip" :
					return propertyBag.GetPropertyValue<bool>("Visible");
					
				// A text theme is offered only once its text is set: an empty or null LeftText
				// hides LeftTextTheme.
				case "LeftTextTheme" :
					if ( ! this.Visible)
					{
						return false;
					}
					
					return ! string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>( "LeftText"));
					
				case "RightTextTheme" :
					if ( ! this.Visible )
					{
						return false;
					}
					
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>( "RightText"));
					
				// Required uses this.Visible but the bag's Readonly, so a pending read-only edit
				// hides it at once.
				case "Required" :
					if ( ! this.Visible )
					{
						return false;
					}
					
					return !propertyBag.GetPropertyValue<bool>("Readonly");
					
				// ReturnOnClick is shown only for read-only nodes.
				case "ReturnOnClick" :
					return this.Readonly;
					
				case "ContextualHelpValue" :
					if ( !  propertyBag.GetPropertyValue<bool>("Visible") )
					{
						return false;
					}
					
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");
					
				case "InviteMessage" :
					return !propertyBag.GetPropertyValue<bool>("Readonly");
					
				// SelectedKey defers to NeedShowGridKey.
				case "SelectedKey" :
					return this.NeedShowGridKey;
					
				case "ConditionalCellClasses" :
					return base.Parent is GridColumnsNode;
					
				// Any name without a case throws, so each new property that asks this method for
				// visibility needs its own case.
				default :
					throw new WebPanelDesignerException(string.Format(Messages.NotImplementedProperty, propertyName, this.Caption));

			}
			
		} //IsVisibleProperty
		
		// This is true only when the node sits inside a grid and
		// GridNode_Handlers.IsGridSelectionVariable accepts that grid; outside a grid the null
		// result yields false without calling the handler.
		internal bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode  gridNode = this.GetBaseGridNodeIfInsideGrid();
				return (gridNode != null && GridNode_Handlers.IsGridSelectionVariable(gridNode));
			}
			
		}
		#pragma warning restore 1591
		
	} //SDTVariableNode
	
} //Jalnora.SELDAZO.WebPanelBuilderGen.Nodes

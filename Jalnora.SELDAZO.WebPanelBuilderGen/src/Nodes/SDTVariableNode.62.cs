/*
 * Defines the designer node for a variable based on an SDT item. Class-level attributes register
 * the node kind and a set of subcontrols and variables, each named from a pattern built around the
 * node's internal name. The layout properties are thin wrappers that read and write the node's
 * property bag through GetPropertyValue and SetPropertyValue. Their resolver attributes link each
 * property to another property whose value drives its visibility or default. IsVisibleProperty
 * decides whether the designer shows a named property, combining values from the bag with the
 * node's parent, grandparent grid and the root web form's generator.
 */
using System;
using System.ComponentModel;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RenderSyntax;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generators;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName},
	// so every instance of this node gets its own distinct set of subcontrol and variable names.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "TextBlock_var_{InternalName}",always: true)]
	[ControlDef("LeftText", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "{InternalName}_var_LeftText",always: true)]
	[ControlDef("RightText", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "{InternalName}_var_RightText",always: true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "TextBlock_var_Required_{InternalName}",always: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "{InternalName}_var_ContextHelpImage",always: true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SUBCONTROL, "S_{InternalName}",always: true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SUBCONTROL, "SelectionSummary_{InternalName}",always: true)]
	[ControlDef("Variable", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "SDTVar_{InternalName}",always: true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "RunTimeSelector_TextBlock_{InternalName}",always: true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SUBCONTROL, "IsVisibleSDTVar_{InternalName}",always: true)]
	[ControlDef("TableContainer", ControlType_Enum.GX_SPECIFIC, ControlVisibilityType_Enum.SUBCONTROL, "Table_Container_{InternalName}",always: true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.SUBCONTROL, "GridKey_{InternalName}",always: true)]
	public partial class SDTVariableNode : BaseDesignerNode , IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{		
        #region Layout properties

        // The visibility and default of ShowInExtraSmall are both resolved against OnParentChange,
        // so they are reevaluated when the node moves to another parent.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        // The defaults form a chain: ShowInSmall takes its default from ShowInMedium, which takes
        // it from ShowInLarge, whose DefaultValue is true. On a fresh node, all three therefore
        // start out true.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        // AutoResize takes its default from BasedOn and in turn drives the Width and Height
        // visibility below.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { SetPropertyValue("AutoResize", value); }
        }

        // Width is tied to AutoResize for visibility, and IsVisibleProperty shows it only while
        // AutoResize is false.
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }


        // Tied to RightText for visibility, RightTextTheme is shown only when the node is visible
        // and RightText is not empty.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.SDT_Panel)]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { SetPropertyValue("RightTextTheme", value); }
        }
        #endregion

        #region INodeIsVisibleProperty implementation 

        // A single switch covers every property the designer asks about, and any name without a
        // case throws. Some checks read from the passed property bag, while others use this node's
        // own properties, such as Visible, Required and Readonly.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch (propertyName)
			{
				case "ContextualHelpValue":
				{
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				{
					// The responsive show-in-size flags appear only for grid columns, and only
					// when the root form uses the default generator value.
					return (this.Parent is GridColumnsNode) && (Parent.GetRootNode() as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				}
                case "RightText":
                case "LeftText":
				{
					// Comparing with GetType() matches only a parent of exactly GridColumnsNode
					// and rejects subclasses, unlike the "is" checks elsewhere in this switch.
					return Visible && (this.Parent.GetType() == typeof(GridColumnsNode));
				}
				case "RightTextTheme":
				{
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				}
				case "LeftTextTheme":
				{
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				}
				case "AlternateText":
				{
					// When no SDT item can be resolved from the bag, the property is hidden.
					// Otherwise it is shown only when the KB model classifies the item's BasedOn
					// reference as an image.
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					return  (sdtItem != null) && (IsImageVariable((BasedOnReference)sdtItem.BasedOn, Parent.GetKBModel()));
				}
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                {
					// This is the opposite generator test from the show-in-size case: the required
					// symbol appears only when the root form's generator differs from the default
					// value.
					return Required && !Readonly && (Parent.GetRootNode() as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                }
				case "Required":
				{
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				}
                case "DescriptionTheme":
				{
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (this.Parent.GetType() == typeof(GridColumnsNode));
				}
				// Width and Height are hidden whenever AutoResize is true, because the size is
				// then computed rather than entered.
				case "Width":
                case "Height":
				{
					return propertyBag.GetPropertyValue<bool>("AutoResize") == false;
				}
                case "Tooltip":
				{
					return propertyBag.GetPropertyValue<bool>("Visible");
				}
				case "InviteMessage":
                {
                    return propertyBag.GetPropertyValue<bool>("Readonly") == false;
				}
				case "ConditionalCellClasses":
				{
					return ( this.Parent is GridColumnsNode);
				}
				case "AllowRuntimeColumnSelection":
				{
					// This needs both a grid-column parent and a grandparent GridNode that itself
					// allows runtime column selection.
					return ( this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				}
                case "MaxNumbersOfLines":
                {
                    // MaxNumbersOfLines is hidden for this node in every case.
                    return false;
                }
                case "ReturnOnClick":
                {
                    // ReturnOnClick is shown only for read-only nodes.
                    return Readonly;
                }
                case "NoSkip":
                {
                    return (this.Parent.GetType() == typeof(GridColumnsNode));
                }
				case "SelectedByDefault":
				{
					// SelectedByDefault requires three conditions: a grid-column parent, runtime
					// column selection enabled on the grid, and enabled on this node.
					return (this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				}	
				case "SelectedKey":
				{
					// SelectedKey visibility follows NeedShowGridKey, so it appears only inside a
					// multi-select grid.
					return NeedShowGridKey;
				}	
				default:
					// The message is formatted with the unknown property name and this node's
					// runtime type.
					throw new WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.UnknownProperty, propertyName, this.GetType()));
			}
        }

        #endregion

        // This is true only when the node sits inside a grid and that grid is multi-select. When
        // no enclosing grid is found, the helper's null result yields false.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode grid = this.GetBaseGridNodeIfInsideGrid();
                return (grid != null) && grid.IsMultiSelect;
            }
        }
	}
}

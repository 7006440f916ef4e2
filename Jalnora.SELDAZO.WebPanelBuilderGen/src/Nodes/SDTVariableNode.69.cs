/*
 * Designer node for an SDT variable placed on a web panel form. The class attributes declare the
 * hidden controls and variables the node owns, each named from a pattern built on its internal
 * name. IsVisibleProperty decides which properties the designer shows. It reads values from the
 * supplied property bag, the node's own Visible, Readonly and Required flags, the parent node's
 * type and the web panel generator chosen for the parent form. Each property reads and writes
 * through GetPropertyValue and SetPropertyValue under its own name, and resolver attributes name
 * the rule for its default and visibility.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Mappers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Links;
using Jalnora.Udm.Framework.Models;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Core;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Entities.Variables;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DataTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using DS;
using DS.Core;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Converters;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable name pattern below embeds {InternalName}, so with an internal
	// name of Customer the Variable control pattern reads SDTVar_Customer.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false
	, InternalNameDescription="Name"
	, CaptionProperties="SDT:Field"
	
	)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "Table_Container_{InternalName}"
	)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "SDTVar_{InternalName}"
	)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "{InternalName}_var_ContextHelpImage"
	)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "TextBlock_var_Required_{InternalName}"
	)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "{InternalName}_var_LeftText"
	)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "{InternalName}_var_RightText"
	)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "TextBlock_var_{InternalName}"
	)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden
		, "RunTimeSelector_TextBlock_{InternalName}"
	)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden
		, "SelectionSummary_{InternalName}"
	)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden
		, "S_{InternalName}"
	)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden
		, "GridKey_{InternalName}"
	)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden
		, "IsVisibleSDTVar_{InternalName}"
	)]
	public partial class SDTVariableNode: BaseDesignerNode , INoSkip
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator
		, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
		, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator
		, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridSDTVariableNode
		, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridItem
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses

		{
			
			// Maps a property name to whether it is shown; any name without a case falls to the
			// default branch and throws. Some cases read the property bag and others read the
			// node's own properties, so both sources must agree for consistent results.
			public bool IsVisibleProperty (String propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
			{
				switch(propertyName)
				{
					case "Tooltip":
						// Tooltip is offered only while the bag's Visible value is true.
						return propertyBag.GetPropertyValue<bool>("Visible");
					case "Height":
						// Height and Width are offered only while AutoResize is off, e.g.
						// AutoResize true hides both.
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					case "Width":
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					case "ReturnOnClick":
						// Follows the node's own Readonly property, not the bag's value.
						return Readonly;
					case "MaxNumbersOfLines":
						return false;
					case "AlternateText":
						// Resolves the SDT item from the bag and shows the text only when that
						// item's base type and model form an image variable.
						Jalnora.Genexus.Common.Parts.SDT.SDTItem item = PropertyToSDTITem(propertyBag);
						return IsImageVariable(item.BaseType, item.Model);
					case "RightTextTheme":
						// Requires the node to be visible and the bag to hold a non-empty
						// RightText, e.g. Visible true with RightText "" gives false.
						if (Visible)
						{
							return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
						}
						else
						{
							return false;
						}
					case "RightText":
					case "LeftText":
						if (Visible)
						{
							// Exact type comparison, so a subclass of GridColumnsNode does not
							// match, unlike the is checks used further down.
							return this.Parent.GetType() == typeof(GridColumnsNode);
						}
						else
						{
							return false;
						}
					case "LeftTextTheme":
						if (Visible)
						{
							return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
						}
						else
						{
							return false;
						}
					case "DescriptionTheme":
						// Needs a non-empty Description and a direct GridColumnsNode parent.
						if (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						{
							return this.Parent.GetType() == typeof(GridColumnsNode);
						}
						else
						{
							return false;
						}
					case "RequiredSymbol":
					case "RequiredSymbolTheme":
						// Shown only when required, not read-only and the parent form's generator
						// is not GeneXusBootstrap; Required true, Readonly false with
						// GeneXusBootstrap gives false.
						if(Required)
						{
							if(Readonly)
								return false;
							return File1.WebPanelGenerator(Parent as WebFormNode) != WebFormGenerators_Enum.GeneXusBootstrap;
						}
						else
						{
							return false;
						}
					case "Required":
						// Required itself is offered only for a visible node whose bag marks it as
						// not read-only.
						if(Visible)
						{
							return !propertyBag.GetPropertyValue<bool>("Readonly");
						}
						else
						{
							return false;
						}
					case "InviteMessage":
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					case "SelectedKey":
						// Visible only inside a free-style grid, through NeedShowGridKey.
						return NeedShowGridKey;
					case "SelectedByDefault":
						// Needs a grid column parent, a grid allowing runtime column selection,
						// and this node's own AllowRuntimeColumnSelection set.
						if(this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
							return this.AllowRuntimeColumnSelection;
						return false;
					case "AllowRuntimeColumnSelection":
						// Mirrors the owning grid's setting; the grandparent is expected to be the
						// GridNode holding the columns.
						if(this.Parent is GridColumnsNode)
							return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
						return false;
					case "NoSkip":
						return this.Parent.GetType() == typeof(GridColumnsNode);
					case "ConditionalCellClasses":
						return this.Parent is GridColumnsNode;
					case "ContextualHelpValue":
					{
						if (propertyBag.GetPropertyValue<bool>("Visible"))
						{
							// Reads the bag key ReadOnly, spelled differently from the Readonly
							// key used by the Required and InviteMessage cases.
							return !propertyBag.GetPropertyValue<bool>("ReadOnly");
						}
						return false;
					}
					case "ShowInLarge":
					case "ShowInSmall":
					case "ShowInMedium":
					case "ShowInExtraSmall":
					{
						// Responsive flags apply only to grid columns under the GeneXusBootstrap
						// generator, the reverse of the generator test for RequiredSymbol.
						if(this.Parent is GridColumnsNode)
							return File1.WebPanelGenerator((Parent as WebFormNode)) == WebFormGenerators_Enum.GeneXusBootstrap;else return false;
					}
					default:
						// The message is formatted with the unknown property name and this node's
						// Name.
						throw new WebPanelDesignerException(string.Format(Properties.Resources.InvalidProperty, propertyName, Name));
				}
			}

			// Stored as a class type limited to the custom-properties base class kind; its display
			// is governed by the RightTextTheme case above.
			[NodePropertyDefinitionAttribute]
			[BaseDesignerNodeDefaultValueResolver ("OnParentChange")]
			[BaseDesignerNodeVisibleResolver ("RightText")]
			[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType (BaseClassTypesEnum.CustomProperties)]
			[Description("Right Text Class")]
			[Category("Appearance")]
			public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RightTextTheme
			{
				get{ return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RightTextTheme"); }
				set{ SetPropertyValue("RightTextTheme", value); }
			}

			// Switching this value flips the Width and Height cases in IsVisibleProperty.
			[NodePropertyDefinitionAttribute]
			[BaseDesignerNodeDefaultValueResolver ("BasedOn")]
			[Category("Appearance")]
			public bool AutoResize
			{
				get{ return GetPropertyValue<bool>("AutoResize"); }
				set{ SetPropertyValue("AutoResize", value); }
			}

	 
	
			// Values are checked by MeasureValidResolver; the visibility resolver names
			// AutoResize, the property that controls it in IsVisibleProperty.
			[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
			[BaseDesignerNodeVisibleResolver ("AutoResize")]
			[BaseDesignerNodeDefaultValueResolver ("BasedOn")]
			[Category("Appearance")]
			public string Width
			{
				get{ return GetPropertyValue<string>("Width"); }
				set{ SetPropertyValue("Width", value); }
			}

	 
	
			[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
			[BaseDesignerNodeVisibleResolver ("AutoResize")]
			[BaseDesignerNodeDefaultValueResolver ("BasedOn")]
			[Category("Appearance")]
			public string Height
			{
				get{ return GetPropertyValue<string>("Height"); }
				set{ SetPropertyValue("Height", value); }
			}


			// The four responsive flags share the same visibility rule, matched by one group of
			// cases in IsVisibleProperty.
			[NodePropertyDefinition]
			[BaseDesignerNodeDefaultValueResolver ("OnParentChange")]
			[BaseDesignerNodeVisibleResolver ("OnParentChange")]
			[Category("Responsive Design")]
			public bool ShowInExtraSmall
			{
				get{ return GetPropertyValue<bool>("ShowInExtraSmall"); }
				set{ SetPropertyValue("ShowInExtraSmall", value); }
			}

			// Default resolvers name a chain: ShowInSmall names ShowInMedium, ShowInMedium names
			// ShowInLarge, and ShowInLarge ends it with a fixed default of true.
			[NodePropertyDefinition]
			[BaseDesignerNodeDefaultValueResolver ("ShowInMedium")]
			[BaseDesignerNodeVisibleResolver ("OnParentChange")]
			[Category("Responsive Design")]
			public bool ShowInSmall
			{
				get{ return GetPropertyValue<bool>("ShowInSmall"); }
				set{ SetPropertyValue("ShowInSmall", value); }
			}

			[NodePropertyDefinition]
			[BaseDesignerNodeDefaultValueResolver ("ShowInLarge")]
			[BaseDesignerNodeVisibleResolver ("OnParentChange")]
			[Category("Responsive Design")]
			public bool ShowInMedium
			{
				get{ return GetPropertyValue<bool>("ShowInMedium"); }
				set{ SetPropertyValue("ShowInMedium", value); }
			}

			[NodePropertyDefinition]
			[BaseDesignerNodeVisibleResolver ("OnParentChange")]
			[Category("Responsive Design")]
			[DefaultValue (true)]
			public bool ShowInLarge
			{
				// Only this flag carries a DefaultValue attribute, true.
				get{ return GetPropertyValue<bool>("ShowInLarge"); }
				set{ SetPropertyValue("ShowInLarge", value); }
			}









			// True only when the node sits inside a grid that is free-style; outside a grid the
			// lookup yields null and the short-circuit returns false without touching IsFreeStyle.
			internal bool NeedShowGridKey
			{
				get
				{
					BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
					return gridNode!=null && gridNode.IsFreeStyle;
				}
			}
		}
}

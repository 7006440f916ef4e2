/*
 * Defines part of a designer node for a variable whose type is an SDT item, used in a web panel
 * designer. Class attributes declare the controls and variables the node generates, each with a
 * name template built around the node's internal name. The appearance and responsive-design
 * properties store their values through GetPropertyValue and SetPropertyValue, keyed by the
 * property's own name, and name their default and visibility resolvers in attributes.
 * IsVisibleProperty decides, one property name at a time, whether a property is shown. Most of its
 * answers depend on whether the parent is a grid columns node, on the web form generator, or on
 * other values in the property bag.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Web;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Importer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForms;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef template contains the {InternalName} placeholder, so a node
	// named Customer yields names such as SDTVar_Customer for the variable control and
	// GridKey_Customer for the grid key variable.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.VisibleWhenNoParent, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region UI Styles
		// IsVisibleProperty shows this theme only while the node is visible and RightText in the
		// property bag is non-empty.
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("RightText")]
		[Category("Appearance")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.AllThemeClasses)]
		public ClassType RightTextTheme
		{
			get
			{
				return GetPropertyValue<ClassType>("RightTextTheme");
			}
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}
		#endregion //UI Styles

		#region Appearance
		// Values are checked by MeasureValidResolver, and the property is hidden whenever
		// AutoResize is true in the property bag.
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		// Like Width, this is validated as a measure and hidden while AutoResize is on.
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		// Turning this on hides Width and Height in IsVisibleProperty.
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute()]
		[Category("Appearance")]
		public bool AutoResize
		{
			get
			{
				return GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		#endregion //Appearance

		#region Responsive Design
		// The default resolver names ShowInMedium, ShowInMedium's names ShowInLarge, and
		// ShowInLarge has DefaultValue(true), which forms a chain from the smaller breakpoint up
		// to the largest.
		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		// The one breakpoint flag with a fixed default, true, which ends the default chain that
		// starts at ShowInSmall.
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}

		// Unlike ShowInSmall, this flag takes its default from the OnParentChange resolver, not
		// from a larger breakpoint.
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}
		#endregion //Responsive Design

		// Values are read from propertyBag rather than from this node's own properties, so the
		// answer follows the values held in the given bag. Any name not listed in the switch
		// throws, so every property that asks about its visibility must have a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "RightText":
					// The exact type comparison means a subclass of GridColumnsNode does not
					// qualify here, unlike the `is` checks used for other cases.
					return Visible && ParentNode.GetType() == typeof(GridColumnsNode);
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				case "LeftText":
					return Visible && ParentNode.GetType() == typeof(GridColumnsNode);
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// All four breakpoint flags appear only for a column inside a grid's columns
					// node when the web form is generated with the ColVertical generator.
					return (ParentNode is GridColumnsNode) && GenerationUtilities.GetWebFormNodeGenerator(Instance.WebForm as WebFormNode) == WebFormGenerators_Enum.ColVertical;
				case "Required":
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case "SelectedKey":
					// This depends on the enclosing grid's selection setting, not on any value in
					// the bag.
					return NeedShowGridKey;
				case "SelectedByDefault":
					// Selection by default is offered only when the grandparent grid is a web grid
					// or table grid and runtime column selection is enabled on this node.
					return ParentNode is GridColumnsNode && (ParentNode.ParentNode as GridNode).IsWebGridOrTableGrid() && AllowRuntimeColumnSelection;
				case "ConditionalCellClasses":
					return ParentNode is GridColumnsNode;

				case "DescriptionTheme":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && ParentNode.GetType() == typeof(GridColumnsNode);

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The required symbol applies to an editable required field and is hidden
					// under the ColVertical generator, which is where the breakpoint flags appear
					// instead.
					return Required && !Readonly && GenerationUtilities.GetWebFormNodeGenerator(Instance.WebForm as WebFormNode) != WebFormGenerators_Enum.ColVertical;
				case "ReturnOnClick":
					return Readonly;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "NoSkip":
					return ParentNode.GetType() == typeof(GridColumnsNode);
				case "AllowRuntimeColumnSelection":
					return ParentNode is GridColumnsNode && (ParentNode.ParentNode as GridNode).IsWebGridOrTableGrid();
				case "MaxNumbersOfLines":
					// This property is never shown for this node.
					return false;

				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				case "AlternateText":
					// The bag is resolved to an SDT item, and alternate text is offered only when
					// that item's BasedOn type is an image; a null item hides it.
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					return sdtItem != null && IsImageVariable(sdtItem.BasedOn, Instance.Model);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				default:
					// The message is formatted with the unknown property name and this node's Key.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Resources.Nodes_UnknownProperty, propertyName, this.Key));
			}
		}

		// Returns true only when the node sits inside a grid and that grid has EnableSelection
		// set; outside a grid the lookup yields null, which gives false.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				return baseGridNode != null && baseGridNode.EnableSelection;
			}
		}

	}
}

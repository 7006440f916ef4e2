/*
 * Describes a designer node for a variable based on a structured data type (SDT), and declares the
 * panels and variables it generates through the class attributes. Each generated name is a pattern
 * built around an {InternalName} placeholder. The layout properties store and fetch their values
 * by string key through the base node. Their attributes name the resolvers that supply defaults
 * and decide visibility. IsVisibleProperty answers visibility per property name, using the
 * property bag, the parent node type, the root web form's layout, the enclosing grid's settings
 * and NeedShowGridKey.
 */
using System.Design;
using System.ComponentModel;

using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VisibleIfPropertyTrueOrUnset, "GridKey_{InternalName}", true)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// The getter and setter share the key "RightTextTheme", so both must keep the same text as
		// the property name. If the keys differ, the setter writes one stored entry while the
		// getter reads another.
		[NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Theme)]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Description("Right Text Class")]
		[System.ComponentModel.Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RightTextTheme
		{
			get { return base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RightTextTheme"); }
			set { this.SetPropertyValue("RightTextTheme", value); } 
		}

		// IsVisibleProperty shows Width and Height only while AutoResize is false. The value must
		// be a valid measure, as checked by the MeasureValidResolver.
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); } 
		}

		[NodePropertyDefinition(ValidResolverType = typeof(Artech.Genexus.Common.Resolvers.MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); } 
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return base.GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); } 
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); } 
		}

		// The default resolvers form a chain: ShowInSmall names ShowInMedium, ShowInMedium names
		// ShowInLarge, and ShowInLarge has a DefaultValue of true.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); } 
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); } 
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); } 
		}

		// Some cases read values from propertyBag, while others read this node's own properties or
		// its parents. Any name without a case throws, so every property routed to this method
		// needs a case here.
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
				{
					return propertyBag.GetPropertyValue<bool>("Visible");
				}
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
				{
					// The required symbol and its theme are hidden when the variable is not
					// required or is read-only. Otherwise they are hidden only when the root web
					// form uses the Bootstrap responsive layout.
					if (!this.Required || this.Readonly)
						return false;
					return (this.Instance.RootNode as WebFormNode).WebFormLayout != WebFormGenerators_Enum.BootstrapResponsive;
				}
				case "DescriptionTheme":
				{
					// IsSubclassOf is true only for types derived from GridColumnsNode, not for
					// GridColumnsNode itself. The "is" checks used further down also accept the
					// exact type.
					return false == string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
				}
				case "LeftTextTheme":
				{
					return this.Visible && false == string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				}
				case "RightTextTheme":
				{
					return this.Visible && false == string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				}
				case "LeftText":
				case "RightText":
				{
					return this.Visible && this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
				}
		 		case "AlternateText":
		 		{
			  		// AlternateText is shown only when the SDT item resolved from the bag is based
			  		// on an image type. If no SDT item can be resolved, the property is hidden.
			  		SDTItem sdtItem = this.PropertyToSDTITem(propertyBag);
			  		if (sdtItem == null)
			  			return false;
			  		return this.IsImageVariable(sdtItem.GetPropertyValue<BasedOnReference>(SDTItemProperties.PROP_BASED_ON), (KBModel)this.Instance.Model);
		 		}
				case "ReturnOnClick":
			 	{
					return this.Readonly;
			 	}
			 	case "Required":
			 	{
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
			 	}
			 	case "SelectedKey":
			 	{
					return this.NeedShowGridKey;
			 	}
				case "ConditionalCellClasses":
				{
					return this.ParentNode is GridColumnsNode;
				}
				// Example: when AutoResize is true, both Width and Height return false and are
				// hidden.
				case "Width":
			 	case "Height":
				{
					return !(propertyBag.GetPropertyValue<bool>("AutoResize"));
				}
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInLarge":
				case "ShowInMedium":
				{
					// The four responsive visibility flags appear only for a column inside a grid
					// whose root web form uses the Bootstrap responsive layout. Outside a grid
					// they are always hidden.
					if (this.ParentNode is GridColumnsNode)
					{
						WebFormNode formParent = this.Instance.RootNode as WebFormNode;
						return formParent.WebFormLayout == WebFormGenerators_Enum.BootstrapResponsive;
					}
					else
						return false;
				}
				case "NoSkip":
				{
					return this.ParentNode.GetType().IsSubclassOf(typeof(GridColumnsNode));
				}
				case "InviteMessage":
			 	{
					return !propertyBag.GetPropertyValue<bool>("Readonly");
			 	}
				case "ContextualHelpValue":
				{
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
				// This property is hidden in every case.
				case "MaxNumbersOfLines":
				{
					return false;
				}
				case "AllowRuntimeColumnSelection":
				{
					// The parent's parent is read as a GridNode, and this column shows the option
					// only when that grid allows runtime column selection.
					if (this.ParentNode is GridColumnsNode)
					{
						return (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
					}
					return false;
				}
				case "SelectedByDefault":
				{
					// All three conditions must hold: the node sits in grid columns, the grid
					// allows runtime column selection, and this column itself allows it. For
					// example, a column whose own flag is false hides SelectedByDefault even when
					// the grid enables selection.
					return (this.ParentNode is GridColumnsNode) && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				}
				default:
				{
					// Reaching this point means the property name has no case above, and the
					// message includes both the property name and the node name.
					throw new WebPanelDesignerException(MessageResources.UnknownProperty(propertyName, this.Name));
				}
		 	}
		}

		// Decides whether the SelectedKey property is shown.
		internal bool NeedShowGridKey
		{
			get
			{
				// The result is false when the node is not inside a grid, which gives a null
				// gridNode. It is also false when that grid has no grid key in its SDT.
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				return (gridNode != null && gridNode.HasGridKeyInSDT());
			}
		}
	}
}

/*
 * Describes a designer node for a variable of a structured data type shown on a web panel. The
 * class attributes declare the variables and controls it brings along, each named from a template
 * with an {InternalName} placeholder. Each property keeps its value in the base node's property
 * bag under its own name, through GetPropertyValue and SetPropertyValue. IsVisibleProperty decides
 * which properties the designer shows. It weighs the node's parent (directly under grid columns or
 * not), the root web form's generator kind, and other values in the bag. NeedShowGridKey carries
 * the grid selection mode into that decision.
 */
using System;
using System.ComponentModel;

using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Properties.Exception;
using Jalnora.SELDAZO.Common.GUIManager;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("GridKeySDT", VariableVisibilityType.Always, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Variable", ControlType.Always, ControlVisibilityType.Always, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType.Always, ControlVisibilityType.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType.Always, ControlVisibilityType.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType.Always, ControlVisibilityType.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType.Always, ControlVisibilityType.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType.Always, ControlVisibilityType.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType.Always, ControlVisibilityType.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.Always, ControlVisibilityType.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.Always, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.Always, "SelectionSummary_{InternalName}", true)]
	public  partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode
		, IGridItem
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
	{
		// Its visible resolver is keyed to RightText, and IsVisibleProperty shows it only while
		// the node is visible and RightText in the bag is non-empty.
		[BaseDesignerNodeVisibleResolverAttribute("RightText")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		[BaseClassType(BaseClassTypesEnum.Pattern)]
		[Category("Appearance")]
		[Description("Right Text Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RightTextTheme
		{
			get
			{
				// The key string must match the property name exactly, since the bag is looked up
				// by this string; a wrong key would read or overwrite another property.
				return base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RightTextTheme");
			}
			set
			{
				base.SetPropertyValue("RightTextTheme", value);
			}
		}
		
		// When this is true, IsVisibleProperty hides Width and Height, because their visible
		// resolver is keyed to AutoResize.
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		public bool AutoResize
		{
			get
			{
				return base.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				base.SetPropertyValue("AutoResize", value);
			}
		}
		
		// Values are checked by MeasureValidResolver, and the property is shown only while
		// AutoResize is false.
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get
			{
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}
		
		// All four responsive flags are visible only for a node directly under grid columns when
		// the root web form uses the Abstract generator.
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				base.SetPropertyValue("ShowInExtraSmall", value);
			}
		}
		
		// ShowInSmall names ShowInMedium as its default resolver key, ShowInMedium names
		// ShowInLarge, and ShowInLarge has a plain default of true.
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
		[NodePropertyDefinitionAttribute]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				base.SetPropertyValue("ShowInSmall", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
		[NodePropertyDefinitionAttribute]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				base.SetPropertyValue("ShowInMedium", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinitionAttribute]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				base.SetPropertyValue("ShowInLarge", value);
			}
		}
		// Some cases read pending values from propertyBag, while others read the node's own
		// Visible, Readonly and Required properties. Any property whose name is not listed ends in
		// the default branch and throws. So each property given a visible resolver needs a case
		// here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RightTextTheme":
					return(Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")));
				case "Width":
					// Width and Height are visible exactly when AutoResize in the bag is false;
					// for example, AutoResize true hides both.
					if (!propertyBag.GetPropertyValue<bool>("AutoResize"))
						return true;
					else
						return false;
				case "Height":
					if (!propertyBag.GetPropertyValue<bool>("AutoResize"))
						return true;
					else
						return false;
				case "ShowInExtraSmall":
					// The node must sit under GridColumnsNode, and the root node, read as a
					// WebFormNode, must use the Abstract generator.
					return(Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators.Abstract);
				case "ShowInSmall":
					return(Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators.Abstract);
				case "ShowInMedium":
					return(Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators.Abstract);
				case "ShowInLarge":
					return(Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators.Abstract);
				case "ContextualHelpValue":
					return(propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly"));
				case "SelectedByDefault":
					// The grid is the grandparent here. Only when that grid allows runtime column
					// selection does this follow the column's own AllowRuntimeColumnSelection
					// flag; otherwise it is hidden.
					if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return AllowRuntimeColumnSelection;
					else
						return false;
				case "RequiredSymbolTheme":
					// This is the reverse of the responsive flags' generator test: the required
					// symbol settings disappear under the Abstract generator, and also when the
					// node is read-only or not required.
					return(Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Abstract);
				case "RightText":
					// This compares exact types, so a parent whose type derives from
					// GridColumnsNode counts as outside a grid here, unlike the "is" checks in
					// other cases.
					if (Visible)
						return Parent.GetType() != typeof(GridColumnsNode);
					else
						return false;
				case "RequiredSymbol":
					return(Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators.Abstract);
				case "MaxNumbersOfLines":
					return false;
				case "LeftTextTheme":
					return(Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")));
				case "LeftText":
					if (Visible)
						return Parent.GetType() != typeof(GridColumnsNode);
					else
						return false;
				case "AlternateText":
					// The bag is turned into an SDT item, and alternate text is offered only when
					// that item's BasedOn is an image variable in the model.
					var sdtItem = PropertyToSDTITem(propertyBag);
					return IsImageVariable(sdtItem.BasedOn, Instance.Model);
				case "DescriptionTheme":
					if (!String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return Parent.GetType() != typeof(GridColumnsNode);
					else
						return false;
				case "NoSkip":
					return Parent.GetType() != typeof(GridColumnsNode);
				case "Required":
					// Required can be edited only on a visible node whose bag value for Readonly
					// is false.
					if (Visible)
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					else
						return false;
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "AllowRuntimeColumnSelection":
					// Outside grid columns the option is hidden; inside, it follows the
					// grandparent grid's setting.
					if (Parent is GridColumnsNode)
					{
						return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					}
					else
					{
						return false;
					}
				case "SelectedKey":
					// The grid key choice is shown only when NeedShowGridKey holds, which needs an
					// enclosing grid in Selected mode.
					return(NeedShowGridKey);
				case "ConditionalCellClasses":
					return Parent is GridColumnsNode;
				case "ReturnOnClick":
					// ReturnOnClick is shown only for read-only nodes, while InviteMessage below
					// is shown only when the bag says the node is editable.
					return Readonly;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				default:
					// The message is formatted with the unknown property name and this node.
					throw new WebPanelDesignerException(string.Format(WebPanelDesignerMessages.WEBPANEL_ERR_UNKNOWN_PROPERTY, propertyName, this));
			}
		}
		// True only when GetBaseGridNodeIfInsideGrid finds a grid and that grid's
		// SelectionVariable is Selected. Outside a grid the lookup yields null, so the result is
		// false.
		internal bool NeedShowGridKey
		{
			get
			{
				var baseGridNode = GetBaseGridNodeIfInsideGrid();
				return (baseGridNode != null && baseGridNode.SelectionVariable == Jalnora.SELDAZO.ObjectDesigner.Types.GridSelectionVariableTypes.Selected);
			}
		}
	}
}

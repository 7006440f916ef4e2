/*
 * Describes an SDT variable as a node in the web panel designer. Class attributes give the node's
 * icon and caption source, plus the hidden controls and variables it owns; each name pattern
 * contains {InternalName}, so names differ per node. Each property reads and writes the node's
 * property store by its own name, and resolver attributes name the defaults and visibility rules
 * that apply. IsVisibleProperty decides which properties the designer shows. It looks at the
 * edited values, the node's own state, whether the parent is a grid columns node, and the root
 * form's generator. NeedShowGridKey feeds the SelectedKey case.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.HIDDEN, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.HIDDEN, "S_{InternalName}", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.HIDDEN, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.HIDDEN, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.HIDDEN, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses
	{
		// Shown only while the node is visible and RightText is non-empty, as handled in
		// IsVisibleProperty.
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("RightText")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Css)]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Appearance")]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// When true, Width and Height are hidden, because IsVisibleProperty negates this value for
		// both.
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// The value is a measure string checked by MeasureValidResolver, and it is only editable
		// while AutoResize is false.
		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinitionAttribute(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The responsive flags form a default chain: Small takes its default from Medium, and
		// Medium takes its default from Large.
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		// The only fixed default in the chain. Clearing it changes the defaults of Medium and
		// Small through their resolvers.
		[NodePropertyDefinitionAttribute]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		// Decides visibility by property name. Some cases read the bag being edited, and others
		// read this node's own Visible, Readonly and Required values. A name with no case throws
		// instead of returning a default.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// A theme for the right text matters only when there is right text to style and
				// the node is shown.
				case "RightTextTheme":
					if (Visible)
						return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
					return false;
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				// Needs two levels of opt-in: the owning grid must allow runtime column selection,
				// and this node's own AllowRuntimeColumnSelection must be set.
				case "SelectedByDefault":
					if (this.RelatedNode is GridColumnsNode && (this.RelatedNode.RelatedNode as GridNode).AllowRuntimeColumnSelection)
					{
						return AllowRuntimeColumnSelection;
					}
					return false;
				case "Required":
					if (this.Visible)
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					return false;
				// Responsive flags apply only to grid columns in a form built by the Bootstrap
				// generator. Outside a grid they are always hidden.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					if (this.RelatedNode is GridColumnsNode)
					{ return (this.Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BOOTSTRAP; }
					return false;
				case "ConditionalCellClasses":
					return this.RelatedNode is GridColumnsNode;
				case "ReturnOnClick":
					return Readonly;
				// Shown only for a required, editable field on a form that does not use the
				// Bootstrap generator, which is the reverse of the responsive flags' generator
				// test.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					if (Required && !Readonly)
						return (this.Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BOOTSTRAP;
					return false;
				// Resolves the SDT item from the bag. With no item the property is hidden;
				// otherwise it shows only when the item is based on an image type.
				case "AlternateText":
					{
						var SDTItem = PropertyToSDTITem(propertyBag);
						if (SDTItem == null)
							return false;
						return IsImageVariable(SDTItem.BasedOnReference, this.Instance.Model);
					}
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				// Never shown for this node.
				case "MaxNumbersOfLines":
					return false;
				case "ContextualHelpValue":
					if (propertyBag.GetPropertyValue<bool>("Visible"))
						return !propertyBag.GetPropertyValue<bool>("ReadOnly");
					return false;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				// Uses an exact type comparison, so a subclass of GridColumnsNode does not qualify
				// here, unlike the "is" checks in other cases.
				case "DescriptionTheme":
					if (!String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return this.RelatedNode.GetType() == typeof(GridColumnsNode);
					return false;
				case "AllowRuntimeColumnSelection":
					if (this.RelatedNode is GridColumnsNode)
						return (this.RelatedNode.RelatedNode as GridNode).AllowRuntimeColumnSelection;
					return false;
				// Left and right text apply only to a visible node whose parent is exactly
				// GridColumnsNode.
				case "LeftText":
				case "RightText":
					if (Visible)
						return this.RelatedNode.GetType() == typeof(GridColumnsNode);
					return false;
				case "NoSkip":
					return this.RelatedNode.GetType() == typeof(GridColumnsNode);
				// The selected key is offered only when the grid has more than one data selector.
				case "SelectedKey":
					return this.NeedShowGridKey;
				case "LeftTextTheme":
					if (Visible)
						return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
					return false;
				// The exception message carries both the property name and this node's name.
				default:
					throw new WebPanelDesignerException(String.Format(Constants.PROPERTY_NOT_HANDLED, propertyName, this.Name));
			}
		}

		// False when the node is not inside a grid. Inside a grid it needs at least two data
		// selectors: with one selector the result is false, and with two or more it is true.
		internal bool NeedShowGridKey
		{
			get
			{
				var parentGrid = this.GetBaseGridNodeIfInsideGrid();
				return parentGrid != null && parentGrid.DataSelectors.Count > 1;
			}
		}
	}
}

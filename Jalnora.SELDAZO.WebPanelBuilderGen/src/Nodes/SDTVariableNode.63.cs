/*
 * Defines the designer node for an SDT variable placed on a web panel. Class-level attributes
 * declare the controls and variables the node generates, each with a name template containing an
 * {InternalName} placeholder. Each property is stored in the base property bag under a string key
 * equal to its own name. Resolver attributes tie property defaults and visibility to other
 * properties. IsVisibleProperty decides, per property name, whether the designer shows it, based
 * on the parent node, flags such as Readonly and Visible, and the selected web form generator.
 */
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types.UDMNodebles;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Attributes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Framework.InfoProviders;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef gives a control key, its type, its visibility and a name template; all eight
	// here are private web user controls.
	[ControlDef("Label", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, @"Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, @"{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, @"{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, @"SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, @"{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = @"SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses	{
		
		#region Properties

		// The visibility resolver is keyed to RightText. IsVisibleProperty shows this theme only
		// when the node is Visible and RightText is non-empty.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.ButtonClass)]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			// The key string must match the property name. IsVisibleProperty reads values from the
			// bag with the same literal keys, such as "RightText" and "AutoResize".
			get { return base.GetPropertyValue<ClassType>("RightTextTheme"); }
			set { base.SetPropertyValue("RightTextTheme", value); }
		}

		#endregion

		#region Responsive properties

		// When true, IsVisibleProperty hides both Width and Height.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return base.GetPropertyValue<bool>("AutoResize"); }
			set { base.SetPropertyValue("AutoResize", value); }
		}

		// Values are checked by MeasureValidResolver. The field is shown only while AutoResize is
		// false.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { base.SetPropertyValue("Width", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { base.SetPropertyValue("Height", value); }
		}

		// Only ShowInExtraSmall takes its default from the parent-change resolver; the other three
		// breakpoints form their own chain.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { base.SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The default resolver is keyed to ShowInMedium, which in turn is keyed to ShowInLarge.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { base.SetPropertyValue("ShowInSmall", value); }
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { base.SetPropertyValue("ShowInMedium", value); }
		}

		// ShowInLarge is the only breakpoint with a fixed default, true, which ends the chain
		// ShowInSmall → ShowInMedium → ShowInLarge.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { base.SetPropertyValue("ShowInLarge", value); }
		}
		#endregion

		#region IsVisibleProperty Members
		// Returns whether the designer shows the named property. Any name without a case falls to
		// the default branch and throws, so each property that asks for visibility resolution
		// needs a case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// The exact type comparison excludes subclasses of GridColumnsNode, unlike the
					// is checks used in other cases.
					return this.ParentNode.GetType() == typeof(GridColumnsNode);
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					{
						// The required symbol and its theme are shown only for a required,
						// editable variable when the generator is Web.
						return Required && !Readonly && this.GetNetpatWebFormGenerator() == WebFormGenerators_Enum.Web;
					}
				case "LeftText":
				case "RightText":
					// Left and right texts appear only for a visible node whose parent is exactly
					// a GridColumnsNode.
					return Visible && this.ParentNode.GetType() == typeof(GridColumnsNode);
				case "RightTextTheme":
					{
						return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
					}
				case "LeftTextTheme":
					{
						return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
					}
				case "AlternateText":
					{
						// If the bag's selection does not resolve to an SDT item, the null result
						// hides AlternateText. Otherwise it is shown only when the item's BasedOn
						// is an image.
						SDTItem selectedItem = PropertyToSDTITem(propertyBag);
						return selectedItem != null && IsImageVariable(selectedItem.BasedOn, this.GetModel());
					}
				case "Tooltip":
					{
						return propertyBag.GetPropertyValue<bool>("Visible");
					}
				case "DescriptionTheme":
					{
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.ParentNode.GetType() == typeof(GridColumnsNode);
					}
				case "ContextualHelpValue":
					{
						// Contextual help needs both Visible and not ReadOnly, both read from the
						// bag rather than from the node's own properties.
						return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
					}
				case "SelectedKey":
					return this.NeedShowGridKey;
				case "AllowRuntimeColumnSelection":
					// Shown only for a grid column whose owning grid allows runtime column
					// selection.
					return this.ParentNode is GridColumnsNode && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
				case "ReturnOnClick":
					return this.Readonly;
				case "ConditionalCellClasses":
					return this.ParentNode is GridColumnsNode;
				case "SelectedByDefault":
					// Requires runtime selection to be allowed both by the owning grid and by this
					// column itself.
					return (this.ParentNode is GridColumnsNode) && (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// Responsive flags are offered only for grid columns, and only when the
					// generator is not Web, which is the opposite of the RequiredSymbol condition.
					return this.ParentNode is GridColumnsNode && this.GetNetpatWebFormGenerator() != WebFormGenerators_Enum.Web;
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "MaxNumbersOfLines":
					// MaxNumbersOfLines is never shown for this node.
					return false;
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Required":
					// Required is offered only for a visible node whose bag value for Readonly is
					// false.
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				default:
					// The message is formatted with the requested property name and this node's
					// InternalName.
					throw new WebPanelDesignerException(string.Format(MessageId.UnknowPropertyRequested, propertyName, this.InternalName));
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Return true if, there is a BaseGridNode, and the BaseGridNode select by default.
		/// </summary>
		internal bool NeedShowGridKey
		{
			get
			{
				// GetBaseGridNodeIfInsideGrid returns null outside a grid, and the null check then
				// makes the result false. Inside a grid, the result follows the grid's
				// NeedShowSelectedKeyProperty, which drives the SelectedKey case above.
				BaseGridNode baseGridCtrlGlobal = GetBaseGridNodeIfInsideGrid();
				return baseGridCtrlGlobal != null && baseGridCtrlGlobal.NeedShowSelectedKeyProperty;
			}
		}
		#endregion
	}
}

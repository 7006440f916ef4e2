/*
 * Declares a designer node for a structured-data variable in a web panel. Its attributes list the
 * controls and variables the node defines. Its properties read and write through the base class's
 * named property store, with attributes naming the resolvers for visibility and defaults.
 * IsVisibleProperty decides, per property name, whether a property is shown. It consults the
 * supplied property bag, this node's own values, its parent's type and the root web form's
 * generator. NeedShowGridKey links row selection in an enclosing grid to the SelectedKey property.
 */
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef gives a logical name, a required visibility and a name
	// template built around the {InternalName} placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Required, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.AsParameter, ControlVisibilityType_Enum.Required, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// IsVisibleProperty shows this only while the node is visible and the bag holds a
		// non-empty LeftText.
		[NodePropertyDefinition,
		Category("Appearance"),
		BaseDesignerNodeVisibleResolver("LeftText"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		BaseClassType(BaseClassTypesEnum.Text),
		Description("Left Text Class")]
		public ClassType LeftTextTheme
		{
			get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		// IsVisibleProperty shows this only while the node is visible and the bag holds a
		// non-empty RightText.
		[NodePropertyDefinition,
		Category("Appearance"),
		BaseDesignerNodeVisibleResolver("RightText"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		BaseClassType(BaseClassTypesEnum.Text),
		Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}

		// Width and Height are shown only while the bag's AutoResize is false.
		[NodePropertyDefinition,
		Category("Appearance"),
		BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}

		// MeasureValidResolver checks the entered value, and its visibility depends on AutoResize
		// as described above.
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)),
		Category("Appearance"),
		BaseDesignerNodeVisibleResolver("AutoResize"),
		BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)),
		Category("Appearance"),
		BaseDesignerNodeVisibleResolver("AutoResize"),
		BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		#region Responsive Properties

		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		// The default resolvers form a chain: ShowInSmall names ShowInMedium, which names
		// ShowInLarge, whose plain default is true.
		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition,
		Category("Responsive Design"),
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}
		#endregion

		// Cases mix two sources: some read the supplied property bag, while others (Visible,
		// Required, Readonly, AllowRuntimeColumnSelection) read this node's current values.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				case "ContextualHelpValue":
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "Required":
					// Uses this node's own Visible, not the bag's, before checking the bag's
					// Readonly flag.
					if (!Visible)
					{
						return false;
					}
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					if (!Required || Readonly)
					{
						return false;
					}
					// Shown only when the root's generator differs from the enum default, the
					// opposite of the ShowIn* cases below. A given form therefore shows either
					// these symbols or the responsive flags, never both. This needs the root node
					// to be a WebFormNode.
					return (Instance.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);

				case "ReturnOnClick":
					return Readonly;

				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "LeftText":
				case "RightText":
					if (!Visible)
					{
						return false;
					}
					// An exact type comparison, so a subclass of GridColumnsNode does not match,
					// unlike the `is` checks used for ConditionalCellClasses and the ShowIn*
					// cases.
					return this.Parent.GetType() == typeof(GridColumnsNode);

				case "LeftTextTheme":
					if (!Visible)
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightTextTheme":
					if (!Visible)
					{
						return false;
					}
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));

				case "DescriptionTheme":
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return false;
					}
					return this.Parent.GetType() == typeof(GridColumnsNode);

				case "AlternateText":
					// Resolves the SDT item from the bag. Without an item the text is hidden;
					// otherwise it is shown only when the item's BasedOn is an image type in the
					// model.
					SDTItem sdtitem = this.PropertyToSDTITem(propertyBag);
					if (sdtitem == null)
					{
						return false;
					}
					return IsImageVariable(sdtitem.BasedOn, Instance.Model);

				case "NoSkip":
					return this.Parent.GetType() == typeof(GridColumnsNode);

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				case "MaxNumbersOfLines":
					// Always hidden for this node type.
					return false;

				case "SelectedKey":
					return this.NeedShowGridKey;

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					// Responsive flags apply only inside grid columns and only when the root's
					// generator equals the enum's default value.
					return (Instance.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);

				case "AllowRuntimeColumnSelection":
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					// This assumes the grid columns node sits directly under a GridNode. Otherwise
					// the as-cast yields null and reading the property throws.
					return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case "SelectedByDefault":
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}
					// Both the grid and this column must allow runtime selection. For example,
					// with the grid allowing it but the column not, the result is false.
					if (!(this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return false;
					}
					return AllowRuntimeColumnSelection;

				default:
					// Any property name without a case ends here. The message is formatted with
					// that name and the node's internal name.
					throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.IsVisibleProperyDisplayMessage, propertyName, base.InternalName));
			}
		}

		// True only when the node lies inside a grid whose row selection is enabled. It drives the
		// visibility of SelectedKey.
		internal bool NeedShowGridKey
		{
			get
			{
				// This is null when the node is not inside a grid, which gives false rather than
				// an exception.
				BaseGridNode baseGridNodeIfInsideGrid = base.GetBaseGridNodeIfInsideGrid();
				return baseGridNodeIfInsideGrid != null && baseGridNodeIfInsideGrid.HasRowSelection;
			}
		}
	}
}

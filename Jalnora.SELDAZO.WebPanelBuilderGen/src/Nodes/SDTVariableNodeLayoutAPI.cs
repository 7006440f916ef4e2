/*
 * Defines a designer node for a structured-data-type variable placed on a web panel. Its class
 * attributes register the node kind and the named controls and variables tied to it, each name
 * pattern built around the {InternalName} placeholder. Its properties keep their values in the
 * base node's property bag, under the same strings that IsVisibleProperty switches on.
 * IsVisibleProperty decides, per property name, whether the designer shows that property, using
 * the node's parent, the root web form's generator and the values in the supplied bag. A name
 * without a case throws instead of defaulting to visible or hidden.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using SCat = Jalnora.SELDAZO.WebPanelBuilderGen.VariableGenerator.WebPanelVariableCategories_Enum;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions are not hidden designer settings but the names this
	// node contributes. Renaming a pattern changes every identifier generated from it.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.DataViewLabel, ControlVisibilityType_Enum.NeverVisible, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Visibility is decided in IsVisibleProperty under "RightTextTheme": shown only while the
		// node is Visible and RightText is non-empty.
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Description("Right Text Class")]
		[NodePropertyDefinition]
		public ClassType RightTextTheme
		{
			// The bag key is the property's own name. Changing it without changing the matching
			// case label in IsVisibleProperty makes that method throw for this property.
			get { return base.GetPropertyValue<ClassType>("RightTextTheme"); }
			set { base.SetPropertyValue<ClassType>("RightTextTheme", value); }
		}

		// Its value gates Width and Height: both are offered only while AutoResize is false.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public bool AutoResize
		{
			get { return base.GetPropertyValue<bool>("AutoResize"); }
			set { base.SetPropertyValue<bool>("AutoResize", value); }
		}

		// Validated through MeasureValidResolver, so the stored string must pass that resolver
		// rather than being free text.
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return base.GetPropertyValue<string>("Width"); }
			set { base.SetPropertyValue<string>("Width", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			get { return base.GetPropertyValue<string>("Height"); }
			set { base.SetPropertyValue<string>("Height", value); }
		}

        // The four responsive flags share one visibility rule, and their default resolvers form a
        // chain: ShowInSmall names ShowInMedium, and ShowInMedium names ShowInLarge. ShowInLarge
        // has the fixed default true.
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { base.SetPropertyValue<bool>("ShowInExtraSmall", value); }
		}

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return base.GetPropertyValue<bool>("ShowInSmall"); }
			set { base.SetPropertyValue<bool>("ShowInSmall", value); }
		}

        [Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [NodePropertyDefinition]
		public bool ShowInMedium
		{
			get { return base.GetPropertyValue<bool>("ShowInMedium"); }
			set { base.SetPropertyValue<bool>("ShowInMedium", value); }
		}

		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return base.GetPropertyValue<bool>("ShowInLarge"); }
			set { base.SetPropertyValue<bool>("ShowInLarge", value); }
		}

		// The root node must be a WebFormNode. Otherwise the as-cast yields null and reading
		// WebFormGenerator throws.
		private WebFormGenerators_Enum CurrentWebFormGenerator
		{
			get { return (this.Instance.RootNode as WebFormNode).WebFormGenerator; }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ShowInMedium":
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInLarge":
				{
					// Responsive flags apply only to grid columns under the abstract web form
					// generator. The RequiredSymbol case uses the opposite generator test.
					return this.Parent is GridColumnsNode && this.CurrentWebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
				}

				case "Width":
				case "Height":
				{
					// The bag is read here, not this node's property, so the answer follows the
					// edited values being shown.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}

				case "MaxNumbersOfLines":
				{
					// Always hidden for this node type, whatever the bag holds.
					return false;
				}

				case "Required":
				{
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				}

				case "RightText":
				case "LeftText":
				{
					// An exact type comparison, so a subclass of GridColumnsNode does not qualify.
					// The cases that use "is" do accept subclasses.
					return this.Visible && this.Parent.GetType() == typeof(GridColumnsNode);
				}

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
				{
					// Uses the node's own Required and Readonly values rather than the bag. For
					// example, a required, editable variable under a non-abstract generator shows
					// both symbol properties.
					return this.Required && !this.Readonly && this.CurrentWebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;
				}

				case "NoSkip":
				{
					return this.Parent.GetType() == typeof(GridColumnsNode);
				}

				case "ReturnOnClick":
				{
					return this.Readonly;
				}

				case "AlternateText":
				{
					// When no SDT item resolves from the bag, the property is hidden without
					// checking for an image type.
					SDTItem sdtItem = this.PropertyToSDTITem(propertyBag);
					return sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Instance.Model);
				}

				case "RightTextTheme":
				{
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				}

				case "LeftTextTheme":
				{
					return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				}

				case "InviteMessage":
				{
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}

				case "DescriptionTheme":
				{
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);
				}

				case "ConditionalCellClasses":
				{
					return this.Parent is GridColumnsNode;
				}

				case "AllowRuntimeColumnSelection":
				{
					// Assumes a grid column's grandparent is a GridNode. Any other grandparent
					// makes the as-cast null and the property read throws.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				}
				
				case "Tooltip":
				{
					return propertyBag.GetPropertyValue<bool>("Visible");
				}

                case "ContextualHelpValue":
				{
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}

				case "SelectedByDefault":
				{
					// Needs runtime column selection on both the grid and this node, and adds no
					// further condition.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
				}

				case "SelectedKey":
				{
					// Delegates to NeedShowGridKey, so the selected key is offered only inside a
					// grid that has a keys SDT.
					return this.NeedShowGridKey;
				}
			}

			// Any property name not listed above raises a translated error naming the property and
			// this node's full name.
			throw new WebPanelDesignerException(string.Format("PropertyNotImplemented".Translate(), propertyName, this.FullName));
		}

		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNodeIfInsideGrid;
				// The grid node is assigned inside the condition. Short-circuit evaluation keeps
				// gridNodeHasKeysSDT from ever receiving null, so outside a grid the result is
				// false.
				return (baseGridNodeIfInsideGrid = this.GetBaseGridNodeIfInsideGrid()) != null && gridNodeHasKeysSDT(baseGridNodeIfInsideGrid);
			}
		}
	}
}

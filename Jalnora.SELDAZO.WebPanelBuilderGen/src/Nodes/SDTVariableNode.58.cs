/*
 * Describes an SDT-backed variable node for a web panel designer, along with the controls and
 * helper variables it declares. Each property keeps its value in the node's property store under a
 * key equal to its own name. IsVisibleProperty answers, by property name, whether the designer
 * should show that property. The answer mostly depends on the node's container, with grid columns
 * behaving differently from forms. It also depends on the root web form's generator setting and on
 * sibling values read from the supplied property bag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using LanviRa.Resources;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Intermediate;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable name template below contains the {InternalName} placeholder, so
    // the names differ from node to node only through that placeholder. Each control here is
    // declared with the image-control type and is visible.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("ContextHelpImage", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("Variable", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ImageControl, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        #region [Controls Properties]    

        // Shown only while AutoResize is false (see IsVisibleProperty). Its default comes from the
        // BasedOn resolver, and MeasureValidResolver checks the entered measure.
        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Width
        {
            // The string key must stay identical to the property name, because the property bag
            // queries in IsVisibleProperty look up values by these same names.
            get { return this.GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("AutoResize")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public string Height
        {
            get { return this.GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }

        // When true, IsVisibleProperty hides both Width and Height. Like them, its default is
        // resolved from BasedOn.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("BasedOn")]
        public bool AutoResize
        {
            get { return this.GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }

        // Visible only while the node is visible and RightText holds a non-empty string. The class
        // choice is restricted to text classes.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Right Text Class")]
        [BaseDesignerNodeVisibleResolver("RightText")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseClassType(BaseClassTypesEnum.TextClass)]
        public ClassType RightTextTheme
        {
            get { return this.GetPropertyValue<ClassType>("RightTextTheme"); }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }
        #endregion

        #region [Responsive Design Properties]
        // Head of a default chain. With no explicit values, ShowInMedium takes its default from
        // ShowInLarge and ShowInSmall takes it from ShowInMedium, so unsetting Large can change
        // the defaults of both.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }
        
        // Unlike the other sizes, its default does not follow the chain; it is resolved on parent
        // change.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }
        #endregion
        // Names not listed in the switch throw WebPanelDesignerException with the property name
        // and node name. Any property that relies on this resolver therefore needs its own case
        // here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			switch(propertyName)
			{
				// The responsive flags are shown only inside grid columns and only when the root
				// form's generator equals the enum's default value. RequiredSymbol below uses the
				// opposite generator test.
				case "ShowInExtraSmall":
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
					return NavigationUtility.FindContainer(this) is GridColumnsNode && (this.Instance.RootNode as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				// All three conditions must hold: the container is grid columns, the enclosing
				// GridNode allows runtime column selection, and this node allows it too.
				case "SelectedByDefault":
					BaseDesignerNode parentNode = NavigationUtility.FindContainer(this);
					return (parentNode is GridColumnsNode) && (NavigationUtility.FindContainer(this).Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				// The SDT item is resolved from the bag. If none is found, the property is hidden;
				// otherwise it is shown only when the item's BasedOn denotes an image variable.
				case "AlternateText":
					SDTItem item = this.PropertyToSDTITem(propertyBag);
					return item != null && IsImageVariable(item.BasedOn, this.Instance.Model);
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				// Unlike most cases, this reads Required and Readonly from the node itself rather
				// than from the property bag.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					return Required && !Readonly && (this.Instance.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				// Required can only be edited on a visible, editable variable.
				case "Required":
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				case "Height":
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				// The column-level option appears only when the parent grid has runtime column
				// selection enabled.
				case "AllowRuntimeColumnSelection":
					return NavigationUtility.FindContainer(this) is GridColumnsNode && (NavigationUtility.FindContainer(this).Parent as GridNode).AllowRuntimeColumnSelection;
				// This uses an exact type comparison, not the is test used by other cases. A
				// container whose type derives from GridColumnsNode therefore counts here as not
				// being grid columns.
				case "LeftText":
				case "RightText":
					return Visible && NavigationUtility.FindContainer(this).GetType() != typeof(GridColumnsNode);
				case "NoSkip":
					return NavigationUtility.FindContainer(this).GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				// Always hidden, regardless of container or values.
				case "MaxNumbersOfLines":
					return false;
				case "ConditionalCellClasses":
					return NavigationUtility.FindContainer(this) is GridColumnsNode;
				// Mirrors whether a grid key is needed, so the key property appears only inside
				// grids that create a data provider.
				case "SelectedKey":
					return NeedShowGridKey;
				// Click-return is offered only for read-only variables.
				case "ReturnOnClick":
					return Readonly;
				case "DescriptionTheme":
					// The theme is offered only when a description text exists and the node is
					// outside grid columns.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && NavigationUtility.FindContainer(this).GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				default:
					throw new WebPanelDesignerException(String.Format(Messages.UnknownIsVisiblePropertyName, propertyName, this.GetName()));
            }
        }

        // Yields false when the node is not inside a base grid, since the lookup then returns
        // null. Otherwise it yields the grid's CreateDataProvider flag.
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
                return (baseGridNode != null && baseGridNode.CreateDataProvider);
            }
        }
    }
}

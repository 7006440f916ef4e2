/*
 * Defines the designer node for an SDT variable on a web panel. The class attributes declare the
 * native controls and hidden variables generated for the node, with names built from templates
 * that contain {InternalName}. The properties store appearance and responsive-design settings by
 * name through the base class's GetPropertyValue and SetPropertyValue. IsVisibleProperty decides
 * which properties the designer shows, based on the node's own flags, the pending values in the
 * property bag, whether the parent is a grid column collection, and the generator of the root web
 * form.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control and variable name template embeds the {InternalName} placeholder, so each SDT
    // variable node gets its own set of names.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage")]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}")]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}")]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection")]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDefAttribute("RightText", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText")]

    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}")]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}")]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}")]
    [ControlDefAttribute("Label", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}")]
    [ControlDefAttribute("LeftText", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText")]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}")]
    [ControlDefAttribute("Variable", ControlType_Enum.Native, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, Interop.IWebFormGenerator, IGridSDTVariableNode, IGridItem, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
	    // Shown only while the node is visible and the bag holds a non-empty RightText (see the
	    // RightTextTheme case below); its default is resolved when the parent changes.
	    [BaseDesignerNodeVisibleResolver("RightText")]
	    [NodePropertyDefinition]
	    [Category("Appearance")]
	    [BaseClassType(BaseClassTypesEnum.Text)]
	    [Description("Right Text Class")]
	    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
	    public ClassType RightTextTheme
	    {
		    get { return GetPropertyValue<ClassType>("RightTextTheme"); }
		    set { this.SetPropertyValue("RightTextTheme", value); }
	    }

	    // When true, the Width and Height cases of IsVisibleProperty hide those two properties.
	    [NodePropertyDefinition]
	    [Category("Appearance")]
	    [BaseDesignerNodeDefaultValueResolver("BasedOn")]
	    public bool AutoResize
	    {
		    get { return GetPropertyValue<bool>("AutoResize"); }
		    set { this.SetPropertyValue("AutoResize", value); }
	    }

	    [Category("Appearance")]
	    [BaseDesignerNodeVisibleResolver("AutoResize")]
	    [BaseDesignerNodeDefaultValueResolver("BasedOn")]
	    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	    public string Width
	    {
		    get { return GetPropertyValue<string>("Width"); }
		    set { this.SetPropertyValue("Width", value); }
	    }

	    [BaseDesignerNodeVisibleResolver("AutoResize")]
	    [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
	    [BaseDesignerNodeDefaultValueResolver("BasedOn")]
	    [Category("Appearance")]
	    public string Height
	    {
		    get { return GetPropertyValue<string>("Height"); }
		    set { this.SetPropertyValue("Height", value); }
	    }

	    [Category("Responsive Design")]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
	    [NodePropertyDefinition]
	    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
	    public bool ShowInExtraSmall
	    {
		    get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
		    set { this.SetPropertyValue("ShowInExtraSmall", value); }
	    }

	    // The defaults cascade downward: ShowInSmall takes ShowInMedium, which takes ShowInLarge,
	    // whose default is true. With nothing set explicitly, all three come out true.
	    [Category("Responsive Design")]
	    [NodePropertyDefinition]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
	    [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
	    public bool ShowInSmall
	    {
		    get { return GetPropertyValue<bool>("ShowInSmall"); }
		    set { this.SetPropertyValue("ShowInSmall", value); }
	    }

	    [Category("Responsive Design")]
	    [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
	    [NodePropertyDefinition]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
	    public bool ShowInMedium
	    {
		    get { return GetPropertyValue<bool>("ShowInMedium"); }
		    set { this.SetPropertyValue("ShowInMedium", value); }
	    }

	    [Category("Responsive Design")]
	    [BaseDesignerNodeVisibleResolver("OnParentChange")]
	    [NodePropertyDefinition]
	    [DefaultValue(true)]
	    public bool ShowInLarge
	    {
		    get { return GetPropertyValue<bool>("ShowInLarge"); }
		    set { this.SetPropertyValue("ShowInLarge", value); }
	    }	

        // Each property named in a visibility resolver needs a case here, because an unknown name
        // throws. Some cases read the node's current Required, Readonly and Visible values, while
        // others read the pending values in propertyBag.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // The required-symbol settings appear only for a required, editable variable, and
                // only when the root web form's generator is not Abstract.
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    return (Required && !Readonly && (Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Abstract);
                case "Required":
                    return (Visible && !propertyBag.GetPropertyValue<bool>("Readonly"));
                case "DescriptionTheme":
                    // GetType equality matches GridColumnsNode exactly and excludes subclasses,
                    // whereas the responsive-design, NoSkip and ConditionalCellClasses cases below
                    // use "is" and also accept derived types.
                    return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);
                case "InviteMessage":
                    return !(propertyBag.GetPropertyValue<bool>("Readonly"));

                // Always hidden for this node type, whatever the bag holds.
                case "MaxNumbersOfLines":
                    return false;

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                // Shown only when the bag marks the variable visible and not read-only. If Visible
                // is false, the read-only check is skipped and the result is false.
                case "ContextualHelpValue":
                    if (propertyBag.GetPropertyValue<bool>("Visible"))
                    {
                        return !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    }
                    return false;
                case "AlternateText":
                    {
                        // When the bag resolves to no SDT item, the property is hidden. Otherwise
                        // it is shown only if the item, treated as a BasedOnReference, is an image
                        // variable in the KB model.
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        if (item != null)
                        {
                            return (IsImageVariable((BasedOnReference)item, (KBModel)Model));
                        }
                        return false;
                    }
                case "RightText":
                case "LeftText":
                    return Visible && Parent.GetType() == typeof(GridColumnsNode);
                case "Width":
                case "Height":
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "LeftTextTheme":
                    return this.Visible && !(String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")));
                case "RightTextTheme":
                    return this.Visible && !(String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")));
                // The four breakpoint flags matter only for a grid column under the Abstract
                // generator. Anywhere else they stay hidden and keep their defaults.
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return Parent is GridColumnsNode && (Instance.Root as WebFormNode).Generator == WebFormGenerators_Enum.Abstract;	
                // Shown only when the node sits inside a grid that uses server communication (see
                // NeedShowGridKey).
                case "SelectedKey":	
                    return NeedShowGridKey;
				case "NoSkip":
                    return Parent is GridColumnsNode;
                case "ReturnOnClick":
                    return (Readonly);
                case "AllowRuntimeColumnSelection":
                    // The grandparent is the owning GridNode, and the column-level option is
                    // offered only when that grid allows runtime column selection.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "ConditionalCellClasses":
                    return (Parent is GridColumnsNode);
				case "SelectedByDefault":
                    // Requires both the grid's switch and this column's own
                    // AllowRuntimeColumnSelection. For example, if the grid allows it but the
                    // column does not, the result is false.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                default:
                    // Reached for any property name without a case above. The message includes the
                    // property name and the node's Name.
                    throw new WebPanelDesignerException(string.Format(WebFormResources.PropertyNotFoundInIsVisiblePropertyMethod, propertyName, Name));
            }
        }

        // This is false when the node is not inside a grid. Because && short-circuits,
        // UsesServerCommunication is called only with a non-null grid node.
        internal bool NeedShowGridKey 
        {
           get 
           {
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                return gridNode != null && UsesServerCommunication(gridNode);
           }
        }
    }
}

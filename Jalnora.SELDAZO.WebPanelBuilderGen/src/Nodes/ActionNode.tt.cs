/*
 * Defines the designer node for a single action in a web panel, shown as a button, an image or a
 * text link, and how it becomes form markup. Property values live in the node's property bag;
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer per property name, often
 * reading sibling values such as Type. Two output paths exist: GetWebForm builds markup through
 * the Artech WebForm helpers, and GetAbstractWebForm builds it through WebLayoutHelper. Both
 * branch first on the parent (grid column, combo or other container) and then on Type. The node
 * also emits GeneXus code lines for column classes and visibility checks, and exposes the control
 * and variable names other nodes use to refer to it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Language.Parser;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.WebForm;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.Common.Helpers;
    using Artech.Genexus.Common.Helpers;
    
    
    #line 1 "ActionNode.cs"

    #line default
    #line hidden

    #line 2 "ActionNode.cs"



#line default
#line hidden

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using System.Linq;
using System.ComponentModel;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;





    /// <summary>
    /// The ControlDef attribute declares a container table control named by the pattern
    /// "ActionContainerTable_{InternalName}", under the same "ContainerTable" id that
    /// GetTableContainerControlName passes to GetControlNameFromId.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.GXtextblock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always,
    "ActionContainerTable_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameDescription = "ActionName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
    

#line 1 "ActionNode.cs"
        
    #line default
    #line hidden

    /// <summary>
    /// Holds no state of its own; every property below reads and writes the property bag managed by
    /// the base node.
    /// </summary>
    public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : 
            base(parent, formDesignerPart)
        {
        }
    /// <summary>
    /// Type drives almost every other decision here: the default Theme, which properties are
    /// visible, and which markup branch runs. Its default comes from the "Type" case of
    /// GetDefaultValue, and IsValid refuses Button inside a grid column.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("OnParentChange")]
    public override Jalnora.SELDAZO.ObjectDesigner.Types.ActionTypeEnum Type
    {
        get
        {
            // The value comes from the property bag, so a stored value is returned even if it no
            // longer passes IsValid; GetWebForm and GenerateActionInGrid guard against a stored
            // Button in a grid column.
            return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ActionTypeEnum>("Type");
        }
        set
        {
            this.SetPropertyValue("Type", value);
        }
    }
    /// <summary>
    /// NoSkip is only shown when the parent is an AttributesNode, as decided in IsVisibleProperty;
    /// nothing in this node's generation code reads it.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.DefaultValue(true)]
    public override bool NoSkip
    {
        get
        {
            return this.GetPropertyValue<bool>("NoSkip");
        }
        set
        {
            this.SetPropertyValue("NoSkip", value);
        }
    }
    /// <summary>
    /// Theme is the CSS class of the action. Its default is chosen by GetThemeDefaultValue from
    /// Type and the parent, and IsValid accepts any value for it.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [System.ComponentModel.Description("Class")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("Type")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Type")]
    [System.ComponentModel.Category("Appearance")]
    public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
    {
        get
        {
            // Read through the shared BaseDesignerNode.GetClassType helper rather than
            // GetPropertyValue, then cast to ClassType; the Image and Button branches below call
            // ToString on the result directly.
            return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)BaseDesignerNode.GetClassType(this, "Theme");
        }
        set
        {
            this.SetPropertyValue("Theme", value);
        }
    }
    /// <summary>
    /// Width for an image action placed as a grid column; its default is the designer setting
    /// ImageActionColumnWidth. Being unsigned, it cannot go negative, and 0 is the "no fixed width"
    /// value tested before generation.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Type")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver(null)]
    public uint ImageColumnWidth
    {
        get
        {
            return this.GetPropertyValue<uint>("ImageColumnWidth");
        }
        set
        {
            this.SetPropertyValue("ImageColumnWidth", value);
        }
    }
    /// <summary>
    /// Region is only visible for actions in an actions container that is not under a grid;
    /// Position plays that role for grid actions.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [System.ComponentModel.DefaultValue(Region_Enum.Left)]
    [System.ComponentModel.Description("Position")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.Category("Layout")]
    public Jalnora.SELDAZO.ObjectDesigner.Interop.Region_Enum Region
    {
        get
        {
            return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Interop.Region_Enum>("Region");
        }
        set
        {
            this.SetPropertyValue("Region", value);
        }
    }
    /// <summary>
    /// The default is a fixed string, while the choices offered in the designer come from
    /// GetValues, read from the layout object's available action regions.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver()]
    [System.ComponentModel.Category("Layout")]
    public string Position
    {
        get
        {
            return this.GetPropertyValue<string>("Position");
        }
        set
        {
            this.SetPropertyValue("Position", value);
        }
    }
    /// <summary>
    /// ReturnOnClick is only written into the generated properties on the grid-column paths; it is
    /// hidden for actions inside a combo.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.Category("Prompt")]
    public bool ReturnOnClick
    {
        get
        {
            return this.GetPropertyValue<bool>("ReturnOnClick");
        }
        set
        {
            this.SetPropertyValue("ReturnOnClick", value);
        }
    }
    /// <summary>
    /// The four responsive flags feed WebLayoutHelper's responsive class helpers. Each smaller size
    /// defaults to the next larger one through GetDefaultValue, and IsVisibleProperty shows them
    /// only for the GeneXus web panel generator.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
    [System.ComponentModel.Category("Responsive Design")]
    public bool ShowInExtraSmall
    {
        get
        {
            return this.GetPropertyValue<bool>("ShowInExtraSmall");
        }
        set
        {
            this.SetPropertyValue("ShowInExtraSmall", value);
        }
    }
    /// <summary>
    /// Default follows ShowInMedium, see the "ShowInSmall" case of GetDefaultValue.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.Category("Responsive Design")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
    public bool ShowInSmall
    {
        get
        {
            return this.GetPropertyValue<bool>("ShowInSmall");
        }
        set
        {
            this.SetPropertyValue("ShowInSmall", value);
        }
    }
    /// <summary>
    /// Default follows ShowInLarge, the top of the default chain.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
    [System.ComponentModel.Category("Responsive Design")]
    public bool ShowInMedium
    {
        get
        {
            return this.GetPropertyValue<bool>("ShowInMedium");
        }
        set
        {
            this.SetPropertyValue("ShowInMedium", value);
        }
    }
    /// <summary>
    /// The only size with a fixed default, true; the three smaller sizes derive their defaults from
    /// it in turn.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("Responsive Design")]
    public bool ShowInLarge
    {
        get
        {
            return this.GetPropertyValue<bool>("ShowInLarge");
        }
        set
        {
            this.SetPropertyValue("ShowInLarge", value);
        }
    }
    /// <summary>
    /// Default is the ShowActionsOnlyIfAvailable designer setting. HasConditionalVisibility reads
    /// it as the last deciding factor.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver(@"")]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
    [System.ComponentModel.Category("Grid")]
    public bool ShowActionOnlyIfAvailable
    {
        get
        {
            return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
        }
        set
        {
            this.SetPropertyValue("ShowActionOnlyIfAvailable", value);
        }
    }
    /// <summary>
    /// Supplies the drop-down choices for properties that declare a values resolver; only
    /// "Position" gets a list, every other name gets an empty sequence.
    /// </summary>
    public IEnumerable<ValuesItem> GetValues(string propertyName)
    {
        if (propertyName == "Position")
        {
            Jalnora.SELDAZO.Common.LayoutObject theLayoutObject = null;
            // The form's root element must be a WebFormNode, since its generator and layout object
            // references are read right after the cast.
            WebFormNode theWebFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            // The responsive layout object is used for GeneXus web panels, the plain one
            // otherwise; both must exist, as they are dereferenced without checks.
            if (theWebFormNode.WebFormGenerator == WebFormGenerators_Enum.GeneXusWebPanel)
            {
                theLayoutObject = LayoutObjectCache.GetLayoutObject(theWebFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
            }
            else
            {
                theLayoutObject = LayoutObjectCache.GetLayoutObject(theWebFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
            }
            // Each available region is offered with the same string as value and caption.
            return theLayoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
        }
        return Enumerable.Empty<ValuesItem>();
    }

        /// <summary>
        /// Answers default values by property name; returning true means value holds a usable
        /// default, and any name not listed is handed to the base class.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object
            value)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    // Only image actions get a default tooltip, built from the name by splitting
                    // camel case, e.g. "DeleteItem" becomes "Delete Item". Other types default to
                    // empty.
                    if ((properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image))
                    {
                        // The regex only splits a lowercase letter followed by an uppercase one,
                        // so "SaveXML" becomes "Save XML", while "PDFExport" stays as it is.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                case "Theme":
                    // GetThemeDefaultValue reads Type from this node itself, not from the
                    // properties bag passed in here.
                    value = this.GetThemeDefaultValue();
                    // No default is reported when no class can be found, leaving the property
                    // unset.
                    return (value != null);
                case "Type":
                    value = null;
                    // Grid columns cannot hold buttons, see IsValid, so Text is the default there.
                    if ((this.Parent is GridColumnsNode))
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    // For an action directly in an actions container, that container decides the
                    // default type; a null answer falls through to Button below.
                    ActionsNode theActionsNode = this.Parent as ActionsNode;
                    if ((theActionsNode != null))
                    {
                        value = theActionsNode.GetDefaultActionType();
                    }
                    // Falls back to Button when the actions container gives no preference or the
                    // parent is not an actions container.
                    if ((value == null))
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                // Screen-size defaults chain downward: Large defaults to true, each smaller size
                // inherits the next larger one, so by default an action shows on all sizes.
                case "ShowInExtraSmall":
                    // ShowInExtraSmall's default is whatever ShowInSmall reads from the bag at
                    // that moment, so changing a larger size moves the smaller defaults along with
                    // it.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowActionOnlyIfAvailable":
                    // Both settings-based defaults come from the WebPanelDesignerSettings of the
                    // form designer part, so they follow the designer settings rather than any
                    // value on this node.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                default:
                    // Other names, including those without a case here, are resolved by the base
                    // standalone action.
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        /// <summary>
        /// Layout-defined classes from the parent actions container win; otherwise a fixed class
        /// per type is used. The button class depends on the form generator.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            // Stays null when the type matches none of the cases below, which makes
            // GetDefaultValue report no default for Theme.
            object resultObject = null;
            ActionsNode theActionsNode;
            ActionTypeEnum actionType;

            // The layout-defined class lookup is only possible when the parent is an actions
            // container; grid-column or combo actions go straight to the fixed classes.
            if ((this.Parent is ActionsNode))
            {
                theActionsNode = this.Parent as ActionsNode;
                actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Image:
                        resultObject = theActionsNode.GetLayoutDefinedImageClassValue();
                        break;

                    case ActionTypeEnum.Button:
                        resultObject = theActionsNode.GetLayoutDefinedButtonClassValue();
                        break;

                    case ActionTypeEnum.Text:
                        resultObject = theActionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            // A null layout answer, for example when the layout defines no button class, falls
            // back to the fixed classes below.
            if ((resultObject != null))
            {
                return resultObject;
            }

            actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    resultObject = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "Image_Action");
                    break;

                case ActionTypeEnum.Button:
                    // Example: a Button action with no layout-defined class gets
                    // "LanviRaButton_MainAction" on a GeneXus web panel form and "Button_Standard"
                    // on any other generator.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebPanel)
                    {
                        resultObject = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "LanviRaButton_MainAction");
                    }
                    else
                    {
                        resultObject = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "Button_Standard");
                    }

                    break;

                case ActionTypeEnum.Text:
                    // Text actions default to an empty class name.
                    resultObject = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "");
                    break;
            }

            return resultObject;
        }

        /// <summary>
        /// Decides which properties the designer shows, based mostly on where the action sits in
        /// the node tree; unlisted names go to the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "NoSkip":
                    // NoSkip only makes sense for actions placed among attributes.
                    return (this.Parent is AttributesNode);
                case "Region":
                    // Region applies to actions outside grids; Position is its counterpart for
                    // grid-associated actions.
                    if ((this.Parent is ActionsNode))
                    {
                        // Visible only for an actions container that is not itself inside a grid.
                        return !(this.Parent.Parent is BaseGridNode);
                    }
                    return false;
                case "Position":
                    if ((this.Parent is ActionsNode))
                    {
                        // The inverse of Region: visible only when the actions container sits
                        // directly inside a grid.
                        return (this.Parent.Parent is BaseGridNode);
                    }
                    return false;
                case "Theme":
                case "ReturnOnClick":
                case "Type":
                    // In a combo, look, type and click behaviour come from the combo, so these are
                    // hidden.
                    return !(this.Parent is ComboNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Screen-size settings only matter for the GeneXus web panel generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebPanel;
                case "ShowActionOnlyIfAvailable":
                    // Visible only for grid actions, directly or through a combo in the grid's
                    // actions.
                    if ((this.Parent is ActionsNode)
                        && (this.Parent.Parent != null)
                        && (this.Parent.Parent is BaseGridNode))
                    {
                        return true;
                    }
                    if ((this.Parent is ComboNode)
                        && (this.Parent.Parent is ActionsNode))
                    {
                        // Covers a combo inside a grid's actions container: combo, actions
                        // container, then grid, three levels up.
                        return (this.Parent.Parent.Parent is BaseGridNode);
                    }
                    return false;
                case "ImageColumnWidth":
                    // Column width only applies to images placed as grid columns.
                    if ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image))
                    {
                        // An image action elsewhere never shows the width, because only grid
                        // column generation reads it.
                        return (this.Parent is GridColumnsNode);
                    }
                    return false;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }
        
        /// <summary>
        /// Validates a proposed value before it is stored. For "Type", value must be a boxed
        /// ActionTypeEnum, since it is unboxed by a direct cast.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Any class value is accepted.
            if ((propertyName == "Theme"))
            {
                return true;
            }
            if ((propertyName == "Type"))
            {
                // Blocks choosing Button for an action in a grid column, matching the generation
                // rules.
                if ((((ActionTypeEnum)(value) == ActionTypeEnum.Button)
                    && (this.Parent is GridColumnsNode)))
                {
                    return false;
                }
                return true;
            }
            // Every property other than Theme and Type is validated by the base class.
            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// The caption shown for this node in the designer tree, taken from the action's internal
        /// name once one is set.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption until the action has a name.
                if (String.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                return this.InternalName;
            }
        }

        /// <summary>
        /// Builds the form markup through the Artech WebForm helpers. The parent decides the shape
        /// first (combo, grid column, or standalone), then Type picks the control.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            ActionTypeEnum theActionType;
            string theThemeName;
            // Actions inside a combo yield empty markup here, while the abstract form throws for
            // the same case.
            if ((this.Parent is ComboNode))
            {
                return sb.ToString();
            }
            if ((this.Parent is GridColumnsNode))
            {
                // Collects the column options handed to GridVariable; keys such as "eventGX" and
                // "ColReadOnly" are passed as they stand.
                Dictionary<string, object> theControlProperties = new Dictionary<string, object>();
                theActionType = this.Type;
                switch (theActionType)
                {
                    case ActionTypeEnum.Button:
                        // Buttons cannot live in a grid column; Type validation rejects it too,
                        // but a stored value can still reach this point.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);

                    case ActionTypeEnum.Image:
                        // Zero means no fixed width, so the column keeps auto-resize; any positive
                        // width turns it off and fixes the column at that size.
                        if (this.ImageColumnWidth > 0)
                        {
                            theControlProperties["ColAutoResize"] = false;
                            theControlProperties["ColWidth"] = this.ImageColumnWidth;
                        }
                        // "Enter" is the fallback event when the action has no user event of its
                        // own.
                        theControlProperties["eventGX"] = (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter";
                        // ReturnOnClick is written for both Image and Text grid columns, so the
                        // property matters only on this grid path.
                        theControlProperties["ReturnOnClick"] = this.ReturnOnClick;
                        if ((this.AlternateText != null))
                        {
                            theControlProperties.Add("alt", this.AlternateText);
                        }
                        // The image column has no ColReadOnly entry, unlike the Text column that
                        // follows.
                        sb.Append(
                            Artech.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"),
                            this.Theme.ToString(),
                            string.Empty,
                            true,
                            null,
                            theControlProperties));
                        break;

                    case ActionTypeEnum.Text:
                        theControlProperties["eventGX"] = (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter";
                        // The text column is read-only, so the cell serves only as a clickable
                        // value.
                        theControlProperties["ColReadOnly"] = true;
                        theControlProperties["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(
                            Artech.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"),
                            this.Theme.ToString(),
                            string.Empty,
                            true,
                            null,
                            theControlProperties));
                        break;
                }

                // Reached only for Image and Text; Button has thrown above, and any other type
                // yields an empty string.
                return sb.ToString();
            }

            // Standalone actions: Text becomes a read-only variable, Image an image control and
            // Button a button control, each tied to the action's event or "Enter".
            theActionType = this.Type;
            switch (theActionType)
            {
                case ActionTypeEnum.Text:
                    {
                        theThemeName = string.Empty;
                        // Text actions tolerate a null Theme, since the Text default class can be
                        // empty; Image and Button call Theme.ToString() directly.
                        if ((this.Theme != null))
                        {
                            theThemeName = this.Theme.ToString();
                        }

                        Dictionary<string, object> theControlProperties = new Dictionary<string, object>();
                        theControlProperties.Add("eventGX", (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter");
                        theControlProperties.Add("ReadOnly", true);
                        theControlProperties.Add("title", this.Tooltip);

                        sb.Append(
                            Artech.Genexus.Common.Helpers.WebForm.Variable(
                                this.GetVariableNameFromId("Action"),
                                theThemeName,
                                null,
                                theControlProperties
                            )
                        );
                        break;
                    }

                case ActionTypeEnum.Image:
                    {
                        // Unlike the abstract path, the theme is used as is here, without any
                        // responsive classes added.
                        theThemeName = this.Theme.ToString();

                        // A missing reference or one that no longer resolves to an Image gives an
                        // empty URL rather than an error.
                        KBObjectReference theImageReference = this.Image;
                        Image theImage = null;
                        string imageURL = string.Empty;
                        if ((theImageReference != null))
                        {
                            // The reference is resolved against the designer part's model;
                            // GetKBObject returning something other than an Image is turned into
                            // null by the "as" cast.
                            theImage = theImageReference.GetKBObject(this.FormDesignerPart.Model) as Image;
                            if ((theImage != null))
                            {
                                // The image's key, not a file path, is what the WebForm.Image
                                // helper receives as its URL argument.
                                imageURL = theImage.Key.ToString();
                            }
                        }

                        Dictionary<string, object> theControlProperties = new Dictionary<string, object>();
                        if ((this.AlternateText != null))
                        {
                            theControlProperties.Add("alt", this.AlternateText);
                        }
                        // Image controls are named with GetControlNameFromId("ActionControl"), the
                        // same name ControlName returns for an image outside a grid column.
                        sb.Append(
                            Artech.Genexus.Common.Helpers.WebForm.Image(
                                this.GetControlNameFromId("ActionControl"),
                                theThemeName,
                                imageURL,
                                (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter",
                                this.Tooltip,
                                theControlProperties
                            )
                        );

                        break;
                    }

                case ActionTypeEnum.Button:
                    {
                        // The button label is the action's Caption; its tooltip goes in the
                        // "title" entry.
                        theThemeName = this.Theme.ToString();

                        Dictionary<string, object> theControlProperties = new Dictionary<string, object>();
                        theControlProperties.Add("title", this.Tooltip);
                        sb.Append(Artech.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"),
                            theThemeName,
                            this.Caption,
                            (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter",
                            theControlProperties));
                        break;
                    }
            }
            // Any type outside the three handled ones yields an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Grid-column output for the abstract path, built with WebLayoutHelper.SimpleGridVariable.
        /// Beyond GetWebForm's grid case, it adds the responsive column classes and, for text, the
        /// "K2BT_TextAction" class.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            // One dictionary is filled per branch; only one branch runs, so keys never collide.
            Dictionary<string, object> theControlProperties = new Dictionary<string, object>();
            ActionTypeEnum theActionType = this.Type;
            string theThemeName;
            switch (theActionType)
            {
                case ActionTypeEnum.Text:
                    theControlProperties["eventGX"] = (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter";
                    // The cell is read-only, so the variable shows its caption-like value and is
                    // used only for its click event.
                    theControlProperties["ColReadOnly"] = true;
                    theControlProperties["ReturnOnClick"] = this.ReturnOnClick;
                    // Only the text column receives ColVisible from the Visible property; the
                    // image branch does not set it.
                    theControlProperties["ColVisible"] = this.Visible;
                    // The responsive classes are joined with single spaces, e.g. two classes "a"
                    // and "b" give "a b", and an empty list gives an empty string.
                    theControlProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

                    theThemeName = string.Empty;
                    if ((this.Theme != null))
                    {
                        theThemeName = this.Theme.ToString();
                    }
                    // AddUniqueWord adds "K2BT_TextAction" only if it is not already among the
                    // class words, so a theme that already holds it is not duplicated.
                    theThemeName = UniqueWordList.AddUniqueWord(theThemeName, "K2BT_TextAction");

                    sb.Append(
                        WebLayoutHelper.SimpleGridVariable(
                                this.GetVariableNameFromId("Action"),
                                theThemeName,
                                "",
                                null,
                                theControlProperties
                        )
                    );
                    break;

                case ActionTypeEnum.Image:
                    // Same width rule as in GetWebForm: 0 leaves the column auto-sized.
                    if (this.ImageColumnWidth > 0)
                    {
                        theControlProperties["ColAutoResize"] = false;
                        theControlProperties["ColWidth"] = this.ImageColumnWidth;
                    }

                    theControlProperties["eventGX"] = (this.EventType == EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter";
                    theControlProperties["ReturnOnClick"] = this.ReturnOnClick;
                    // Same responsive column class string as the text branch, built from the four
                    // ShowIn flags.
                    theControlProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

                    if ((this.AlternateText != null))
                    {
                        theControlProperties.Add("alt", this.AlternateText);
                    }

                    // The theme is passed as is for images, without the text-action class.
                    sb.Append(
                        WebLayoutHelper.SimpleGridVariable(
                                this.GetVariableNameFromId("Action"),
                                this.Theme.ToString(),
                                "",
                                null, theControlProperties
                        )
                    );

                    break;
                case ActionTypeEnum.Button:
                    // Same rule as in GetWebForm: a button in a grid column is refused at
                    // generation time as well.
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            // Only Text and Image reach here; any other type returns an empty string.
            return sb.ToString();
        }


        // Used to early create actions outside grid to take class into account
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName,
            string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall,
           bool ShowInSmall,
           bool ShowInMedium,
           bool ShowInLarge)
        {
            // Each branch adds one responsive class to baseTheme and returns at once; controlName
            // is used by Image and Button, variableName only by Text, caption only by Button, and
            // image and alternateText only by Image.
            string imageURL;
            Dictionary<string, object> theControlProperties;
            Dictionary<string, object> commonParameters;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    // Text actions get the attribute-style responsive class, images the image
                    // class and buttons the button class.
                    baseTheme = (baseTheme + (" " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));
                    theControlProperties = new Dictionary<string, object>();
                    // eventName is used as given; the caller has already chosen between the
                    // action's event and "Enter".
                    theControlProperties.Add("eventGX", eventName);
                    theControlProperties.Add("ReadOnly", true);
                    theControlProperties.Add("title", tooltip);
                    // Only this text variable turns off its label, so the value shows without a
                    // caption beside it.
                    theControlProperties["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName,
                        baseTheme,
                        "",
                        null,
                        theControlProperties);
                case ActionTypeEnum.Image:
                    baseTheme = (baseTheme + (" " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));
                    // With no image the control gets an empty URL; the image's key is used
                    // otherwise.
                    if (image != null)
                    {
                        imageURL = image.Key.ToString();
                    }
                    else
                    {
                        imageURL = string.Empty;
                    }
                    // The "alt" entry is added only when alternate text is non-null, so an empty
                    // string is still written.
                    commonParameters = new Dictionary<string, object>();
                    commonParameters.Add("eventGX", eventName);
                    commonParameters.Add("title", tooltip);
                    if ((alternateText != null))
                    {
                        commonParameters.Add("alt", alternateText);
                    }
                    // The image's click event travels in the "eventGX" entry rather than as a
                    // separate argument.
                    return WebLayoutHelper.Image(controlName,
                        baseTheme,
                        imageURL,
                        commonParameters);
                case ActionTypeEnum.Button:
                    baseTheme = (baseTheme + (" " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));
                    theControlProperties = new Dictionary<string, object>();
                    theControlProperties.Add("title", tooltip);
                    // Button is the only branch that passes eventName as its own argument to the
                    // helper.
                    return WebLayoutHelper.Button(controlName,
                        baseTheme,
                        caption,
                        eventName,
                        theControlProperties);
            }
            // Reached only for action types outside the three handled ones.
            return null;
        }

        /// <summary>
        /// Gathers this node's values and hands them to the static overload; fields a type does not
        /// use stay null.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            ActionTypeEnum theActionType = this.Type;
            Image theImage = null;
            string themeName = null;
            string actionVariableName = null;
            string theControlName = null;
            string eventName = null;
            switch (theActionType)
            {
                case ActionTypeEnum.Text:
                    if ((this.Theme != null))
                    {
                        themeName = this.Theme.ToString();
                    }
                    else
                    {
                        themeName = string.Empty;
                    }
                    // Same rule as in the grid case: the text action class is added once, whatever
                    // the theme already contains.
                    themeName = UniqueWordList.AddUniqueWord(themeName, "K2BT_TextAction");
                    actionVariableName = this.GetVariableNameFromId("Action");
                    if ((EventType == Jalnora.SELDAZO.ObjectDesigner.Types.EventTypeEnum.Event))
                    {
                        eventName = this.GetEventNameFromId("Event");
                    }
                    else
                    {
                        // This is used when the webform does not have an event defined; e.g.: on a detail page
                        eventName = "Enter";
                    }
                    break;

                case ActionTypeEnum.Image:
                    // A missing reference leaves theImage null, and a reference that does not
                    // resolve to an Image gives null too; the static method turns either into an
                    // empty URL.
                    if ((this.Image != null))
                    {
                        theImage = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
                    }
                    // Like Text and Button, Image falls back to "Enter" when EventType is not
                    // Event.
                    eventName = (EventType == Jalnora.SELDAZO.ObjectDesigner.Types.EventTypeEnum.Event) ? this.GetEventNameFromId("Event") : "Enter";
                    // Image and Button call Theme.ToString() directly, unlike Text, which
                    // tolerates a null Theme.
                    themeName = this.Theme.ToString();
                    theControlName = this.GetControlNameFromId("ActionControl");
                    break;

                case ActionTypeEnum.Button:
                    themeName = this.Theme.ToString();
                    theControlName = this.GetControlNameFromId("ActionControl");
                    if ((EventType == Jalnora.SELDAZO.ObjectDesigner.Types.EventTypeEnum.Event))
                    {
                        eventName = this.GetEventNameFromId("Event");
                    }
                    else
                    {
                        eventName = "Enter";
                    }
                    break;
            }
            // The overload passes this.Type rather than theActionType; both read the same property
            // here. For Text, actionVariableName is set and controlName stays null; for Image and
            // Button the reverse, so the static method only gets the name it uses.
            return GenerateActionOutsideGrid(this.Type, themeName, theImage, theControlName, actionVariableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall,
           this.ShowInSmall,
           this.ShowInMedium,
           this.ShowInLarge);
        }
        
        /// <summary>
        /// Entry point of the WebLayoutHelper path; it picks between the grid-column and standalone
        /// builders by parent type.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
            {
                // A combo action has no form of its own; the combo node is expected to render it,
                // so asking for one is an error.
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            // Grid actions become grid column variables; all others become standalone controls.
            if((this.Parent is GridColumnsNode)){
            	return this.GenerateActionInGrid();
            }
            else{
            	return this.GenerateActionOutsideGrid();
            }
        }

        /// <summary>
        /// Writes one GeneXus code line that sets the column header class of this action's grid
        /// column, only when responsive classes exist.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // The "&" prefix is GeneXus syntax for a variable, so the line targets the action
            // variable's column.
            string columnName = string.Format("&{0}", this.GetVariableNameFromId("Action"));
            List<string> classList = new List<string>();
            string classString;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebPanel)
            { 
                // Responsive classes exist only for the GeneXus web panel generator; other
                // generators keep the empty list from above.
                classList = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model ,this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            // Joins classes as GeneXus expression terms, e.g. classes A and B give "ThemeClass:A +
            // !" " + ThemeClass:B". With an empty list, which happens when the generator is not
            // GeneXusWebPanel, no assignment is emitted.
            classString = string.Join(" + !\" \" + ", classList.Select(s => string.Format("ThemeClass:{0}", s)).ToArray());
            if (classList.Count > 0)
            {
                // Output example for classes A and B: the action variable, then
                // ".ColumnHeaderClass = ThemeClass:A + !\" \" + ThemeClass:B".
                sb.AppendLine(string.Concat(columnName, ".ColumnHeaderClass = ", classString));
            }
        }

        /// <summary>
        /// Writes a GeneXus code line setting the cell class of this action's column for a row,
        /// combining the responsive classes with an optional row class.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Built the same way as in AppendColumnHeaderInitialization, so both lines target the
            // same column.
            string columnName = string.Format("&{0}", this.GetVariableNameFromId("Action"));

            List<string> classList = new List<string>();

            string classString;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXusWebPanel)
            {
                 classList = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model ,this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            // The row class goes last, after the responsive column classes; null or empty row
            // classes are skipped so no stray "ThemeClass:" term is emitted.
            if (!string.IsNullOrEmpty(rowClass))
            {
                classList.Add(rowClass);
            }

            // Same joined expression as the header init; on a non-GeneXusWebPanel form with no row
            // class, nothing follows "= ".
            classString = string.Join(" + !\" \" + ", classList.Select(s => string.Format("ThemeClass:{0}", s)).ToArray());

            // Unlike the header method, the line is always written. Example: one responsive class
            // "A" and row class "Odd" give ".ColumnClass = ThemeClass:A + !\" \" + ThemeClass:Odd"
            // after the variable name.
            sb.AppendLine(string.Concat(columnName, ".ColumnClass = ", classString));
        }

        /// <summary>
        /// Returns a GeneXus condition text, such as a control name followed by ".Visible = True",
        /// that tests whether the action is currently shown.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            // Buttons and images are tested through their control, text actions through their
            // variable.
            switch (Type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    // Buttons and images use the same control name that ControlName gives for them
                    // outside a grid column.
                    return (this.GetControlNameFromId("ActionControl") + ".Visible = True");
                case ActionTypeEnum.Text:
                    return ("&" + this.GetVariableNameFromId("Action") + ".Visible = True");
            }
            // Any type outside the three handled ones is reported with the action's internal name.
            throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// True when generated code must test visibility at runtime. Order matters: condition and
        /// security win over the row selection check.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            // A Condition object whose Data is null or empty counts as no condition.
            if (((this.Condition != null)
                        && !string.IsNullOrEmpty(this.Condition.Data)))
            {
                return true;
            }
            if (this.HasSecurityEnabled)
            {
                return true;
            }
            // Under conditional search row selection, availability alone does not make visibility
            // conditional; an explicit condition or security, checked before, still does.
            if ((this.EffectiveRowSelection() == RowSelectionMethodEnum.ConditionalSearch))
            {
                return false;
            }
            // Reached only without a condition and without security; the grid setting then
            // decides.
            return ShowActionOnlyIfAvailable;
        }

        /// <summary>
        /// The name other generated code uses to refer to this action; buttons use a control name,
        /// text actions a variable name with the "&amp;" prefix.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                if ((Type == ActionTypeEnum.Button))
                {
                    return this.GetControlNameFromId("ActionControl");
                }
                if ((Type == ActionTypeEnum.Text))
                {
                    return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                // In a grid column an image is a variable, so its name carries the "&" prefix;
                // outside it is a control.
                if ((Type == ActionTypeEnum.Image))
                {
                    if ((this.Parent is GridColumnsNode))
                    {
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    }
                    return this.GetControlNameFromId("ActionControl");
                }
                // Any other type is reported with the type value in the message.
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
            }
        }

        /// <summary>
        /// Matches the "Action" id passed to GetVariableNameFromId throughout this node.
        /// </summary>
        internal override string VariableInternalId
        {
            get
            {
                return "Action";
            }
        }

        /// <summary>
        /// True only when the direct parent is a combo; GetWebForm and GetAbstractWebForm both
        /// special-case this.
        /// </summary>
        public override bool IsComboAction
        {
            get
            {
                return this.Parent is ComboNode;
            }
        }

        /// <summary>
        /// Gets the Grid node containing this action
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // A row action sits in a grid's columns, directly or through a combo; both cases
                // walk up to the nearest grid.
                if ((this.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }
                if ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }
                // Actions in a free style section belong to the grid above that section; null when
                // there is none.
                FreeStyleSectionNode fss = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if ((fss == null))
                {
                    return null;
                }
                // An action in a grid's actions container that is not inside a free style section
                // falls through to here and gets null.
                return fss.GetParent<BaseGridNode>();
            }
        }

        /// <summary>
        /// Uses the "ContainerTable" id declared by the ControlDef attribute on the class.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}


#pragma warning restore 1591

/*
 * Describes an action node in the web panel designer, keeps its designer properties in a property
 * bag and emits the markup and generated code for the action. The designer asks it for the
 * defaults, visibility, validity and allowed values of those properties, and most answers depend
 * on where the node sits in the tree. Under a combo it gives no classic markup, under grid columns
 * it becomes a grid variable, and elsewhere it becomes a button, an image or a read-only text
 * variable. GetWebForm writes the classic form, while GetAbstractWebForm sends the work to
 * GenerateActionInGrid or GenerateActionOutsideGrid, which add responsive classes taken from the
 * four ShowIn flags. Other members write generated-code lines for column classes and for the
 * visibility check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Strings;
using System.Text;

using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The container table definition names its control with the InternalName placeholder;
    /// GetTableContainerControlName resolves it through the same ContainerTable id.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons),
        InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Control, 
        ControlVisibilityType_Enum.Inner, "ActionContainerTable_{InternalName}", 
        avoidCreatingControl: true)]    
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        /// <summary>
        /// Many later decisions test the runtime type of the parent passed here, such as
        /// GridColumnsNode, ComboNode or ActionsNode.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            :base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Default, validity and visibility of Type are resolved on parent change; GetDefaultValue
        /// forces Text under grid columns, and IsValid rejects Button there.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]        
        public override ActionTypeEnum Type
        {
            // The property name string must match the names tested in GetDefaultValue,
            // IsVisibleProperty and IsValid, or those rules will not apply.
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// NoSkip is shown only when the parent is an AttributesNode, as IsVisibleProperty decides.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip",value);
            }
        }

        /// <summary>
        /// Theme's default and validity are resolved against Type, so a change of Type gives a new
        /// suggested class through GetThemeDefaultValue.
        /// </summary>
        [Category("Appearance")]
        [System.ComponentModel.Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        public ClassType Theme
        {
            get
            {
                return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Visible only for Image actions directly under grid columns. Its default comes from the
        /// designer settings' ImageActionColumnWidth, and zero leaves the grid column to size
        /// itself.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public uint ImageColumnWidth
        {
            get
            {
                return GetPropertyValue<uint>("ImageColumnWidth");
            }
            set
            {
                SetPropertyValue("ImageColumnWidth", value);
            }
        }

        /// <summary>
        /// Region and Position never both show: Region is for actions under an ActionsNode outside
        /// a grid, and Position covers the grid case.
        /// </summary>
        [Category("Layout")]
        [System.ComponentModel.Description("Position")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]        
        public Region_Enum Region
        {
            get
            {
                return GetPropertyValue<Region_Enum>("Region");
            }

            set
            {
                SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// The allowed values come from GetValues, which lists the regions that the active layout
        /// object offers for actions.
        /// </summary>
        [Category("Layout")]
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            get
            {
                return GetPropertyValue<string>("Position");
            }

            set
            {
                SetPropertyValue("Position", value);
            }
        }

        /// <summary>
        /// Returns the possibles values of a Property by its name.
        /// </summary>
        /// <param name="propertyName">Name of the NodePropertyDefinition.</param>
        /// <returns>Returns the IEnumerable of ValuesItem</returns>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a value list; any other property name gets an empty sequence
            // rather than null.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;

                WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                // The form's generator picks the layout object: responsive forms read the
                // responsive layout and others the classic one, both looked up through the cache
                // by entity key and model.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }

                // Each region name serves as both the value and the display text of its item, and
                // the query is deferred until the caller enumerates it.
                return from s in layoutObject.AvailableActionsRegions
                       select new ValuesItem(s, s);

            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Hidden when the parent is a ComboNode; for Image and Text actions in a grid it is copied
        /// into the grid variable options.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]        
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The four ShowIn flags form a default chain: ExtraSmall defaults to the bag's Small
        /// value, Small to Medium, Medium to Large, and Large to true. They are visible only when
        /// the form uses the responsive generator.
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]        
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// The default comes from the designer settings' ShowActionsOnlyIfAvailable.
        /// HasConditionalVisibility reads this flag when the row selection is narrower than All.
        /// </summary>
        [Category("Grid")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Returns true with the default in value when a rule applies; names not handled here go to
        /// the base class. Several rules read sibling properties from the passed bag rather than
        /// from this node.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    // Starting from null lets the later check tell whether the ActionsNode parent
                    // supplied a type.
                    value = null;
                    // Grid columns always default to Text, since Button is invalid there.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    if (Parent is ActionsNode ActionsNodeParent)
                    {
                        value = ActionsNodeParent.GetDefaultActionType();
                    }
                    // Button is the fallback when the parent is neither a grid column nor an
                    // ActionsNode, or when the ActionsNode returns null.
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                case "Theme":
                    value = GetThemeDefaultValue();
                    // False means there is no Theme default, which happens when
                    // GetThemeDefaultValue finds no case for the current Type.
                    return value != null;
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // The regex puts a space between a lowercase letter and the uppercase
                        // letter after it, so an InternalName of DeleteAllRows gives the tooltip
                        // Delete All Rows; only image actions get this default.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                case "ShowActionOnlyIfAvailable":
                    // Both this default and ImageColumnWidth below come from the same
                    // WebPanelDesignerSettings object of the form part.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// First takes the class that the parent ActionsNode's layout defines for the current Type.
        /// Only when that gives null does it build a fixed class for the model. For Text the fixed
        /// class has an empty name, which is a non-null ClassType.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object defaultValue = null;

            if (Parent is ActionsNode actionsNodeParent)
            {
                switch (Type)
                {
                    case ActionTypeEnum.Image:
                        defaultValue = actionsNodeParent.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        defaultValue = actionsNodeParent.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        defaultValue = actionsNodeParent.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }

            if (defaultValue != null)
            {
                return defaultValue;
            }

            ActionTypeEnum currentType = Type;
            switch (currentType)
            {
                case ActionTypeEnum.Image:
                    defaultValue = new ClassType(Model, "Image_Action");
                    break;
                case ActionTypeEnum.Text:
                    defaultValue = new ClassType(Model, "");
                    break;
                case ActionTypeEnum.Button:
                    // The Button fallback class depends on the form generator, with one name for
                    // responsive forms and another for all others.
                    if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebForm)
                    {
                        defaultValue = new ClassType(Model, "Button_Standard");
                    }
                    else
                    {
                        defaultValue = new ClassType(Model, "LanviRaButton_MainAction");
                    }                    
                    break;
            }
            return defaultValue;
        }

        /// <summary>
        /// Each rule reads the node's position in the tree or the form generator; names not listed
        /// here defer to the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // Type, Theme and ReturnOnClick are hidden for actions inside a combo.
                    return !(Parent is ComboNode);
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The size flags only matter for responsive output, so other generators hide
                    // them.
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
                case "ImageColumnWidth":
                    // Reads Type from the bag rather than the node, so choosing another type in
                    // the designer hides the width at once.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "ShowActionOnlyIfAvailable":
                    // Visible for an action in a grid's ActionsNode, or for one inside a combo
                    // that sits in such an ActionsNode, two levels further up.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }
                    return this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Any non-Button Type is accepted, and Button is rejected only under grid columns, the
        /// same case in which generation throws. Every Theme passes.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value != ActionTypeEnum.Button)
                        return true;
                    return !(Parent is GridColumnsNode);
                case "Theme":
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        public override string InternalCaption
        {
            get
            {
                // Both null and empty names fall back to the base caption.
                if (!string.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                else
                {
                    return base.InternalCaption;
                }
            }
        }

        /// <summary>
        /// Builds the classic form markup as a string; an action under a combo yields an empty
        /// string here.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            var webFormPartBuilder = new StringBuilder();
            if (this.Parent is ComboNode)
            {
                return webFormPartBuilder.ToString();
            }

            // Actions of the Event type bind to the event name made from the Event id, and all
            // others bind to Enter. GenerateActionInGrid and GenerateActionOutsideGrid repeat the
            // same choice.
            string eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";

            if (this.Parent is GridColumnsNode)
            {
                var gridVariableOptions = new Dictionary<string, object>();
                switch (Type)
                {
                    case ActionTypeEnum.Image:
                        // A width of zero keeps automatic column resizing, and any positive width
                        // turns it off and fixes the column, e.g. 40 gives ColAutoResize false and
                        // ColWidth 40.
                        if (ImageColumnWidth > 0)
                        {
                            gridVariableOptions["ColAutoResize"] = false;
                            gridVariableOptions["ColWidth"] = ImageColumnWidth;
                        }
                        gridVariableOptions["eventGX"] = eventName;
                        gridVariableOptions["ReturnOnClick"] = this.ReturnOnClick;
                        // Alt text is added only when not null, so an empty string is still passed
                        // through as an alt option.
                        if (AlternateText != null)
                        {
                            gridVariableOptions.Add("alt", AlternateText);
                        }
                        break;
                    case ActionTypeEnum.Text:
                        gridVariableOptions["eventGX"] = eventName;
                        gridVariableOptions["ColReadOnly"] = true;
                        gridVariableOptions["ReturnOnClick"] = this.ReturnOnClick;
                        break;
                    case ActionTypeEnum.Button:
                        // Button actions cannot be grid columns; generation stops with a designer
                        // exception carrying the message.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    default:
                        // A Type outside the three handled values produces no markup.
                        return webFormPartBuilder.ToString();
                }
                // The grid variable is named from the Action id, which is why ControlName reports
                // the &-prefixed variable for Image actions in grid columns.
                webFormPartBuilder.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridVariableOptions));
                return webFormPartBuilder.ToString();
            }

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    {
                        string themeClass = Theme.ToString();
                        var buttonOptions = new Dictionary<string, object>();
                        buttonOptions.Add("title", Tooltip);
                        webFormPartBuilder.Append(WebForm.Button(GetControlNameFromId("ActionControl"), themeClass, Caption, eventName, buttonOptions));
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        string themeClass = Theme.ToString();
                        string imageKey = string.Empty;
                        // The image key stays empty when there is no reference or the reference
                        // does not resolve to an Image in the model.
                        KBObjectReference imageReference = Image;
                        if (imageReference != null)
                        {
                            var image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                            if (image != null)
                            {
                                imageKey = image.Key.ToString();
                            }
                        }
                        var imageOptions = new Dictionary<string, object>();
                        if (AlternateText != null)
                        {
                            imageOptions.Add("alt", AlternateText);
                        }
                        webFormPartBuilder.Append(WebForm.Image(GetControlNameFromId("ActionControl"), themeClass, imageKey, eventName, Tooltip, imageOptions));
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // A null Theme turns into an empty class for text actions.
                        string themeClass = (Theme != null) ? Theme.ToString() : string.Empty;
                        var variableOptions = new Dictionary<string, object>();
                        variableOptions.Add("eventGX", eventName);
                        variableOptions.Add("ReadOnly", true);
                        variableOptions.Add("title", Tooltip);
                        webFormPartBuilder.Append(WebForm.Variable(GetVariableNameFromId("Action"), themeClass, null, variableOptions));
                        break;
                    }
            }
            return webFormPartBuilder.ToString();
        }

        #region Internal base methods
        /// <summary>
        /// Generar el codigo del action para cuando es un columna de grilla
        /// </summary>
        /// <returns>String con html</returns>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();

            // The options match the grid branch of GetWebForm, plus a ColumnClass from the
            // responsive flags and, for text actions, ColVisible from the node's Visible value.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            switch (Type)
            {
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        dictionary["ColAutoResize"] = false;
                        dictionary["ColWidth"] = ImageColumnWidth;
                    }
                    dictionary["eventGX"] = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
                    dictionary["ReturnOnClick"] = this.ReturnOnClick;
                    // The column classes are computed from the model and the four ShowIn flags,
                    // then joined with single spaces into one attribute value.
                    dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                    {
                        dictionary.Add("alt", AlternateText);
                    }
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, dictionary));
                    break;
                case ActionTypeEnum.Text:
                    {
                        dictionary["eventGX"] = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
                        dictionary["ColReadOnly"] = true;
                        dictionary["ReturnOnClick"] = this.ReturnOnClick;
                        dictionary["ColVisible"] = Visible;
                        dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                        string baseTheme = (Theme != null) ? Theme.ToString() : string.Empty;
                        // The fixed text-action class is merged into the theme through
                        // AddUniqueWord, the same step used outside the grid.
                        baseTheme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
                        sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), baseTheme, "", null, dictionary));
                        break;
                    }
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            // A Type that no case handles leaves the builder empty, so the result is an empty
            // string.
            return sb.ToString();
        }

        /// <summary>
        /// Each branch appends the responsive class for its control kind to baseTheme after one
        /// space; e.g. an image with base Image_Action becomes Image_Action followed by the image
        /// class chosen by the four flags. Image and Button use controlName while Text uses
        /// variableName, so callers fill only the one their type needs.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string themeClass;
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    {
                        themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        string imageKey = string.Empty;
                        // A null image leaves the key empty rather than stopping generation.
                        if (image != null)
                        {
                            imageKey = image.Key.ToString();
                        }
                        var imageOptions = new Dictionary<string, object>();
                        imageOptions.Add("eventGX", eventName);
                        imageOptions.Add("title", tooltip);
                        if (alternateText != null)
                        {
                            imageOptions.Add("alt", alternateText);
                        }
                        return WebLayoutHelper.Image(controlName, themeClass, imageKey, imageOptions);
                    }
                case ActionTypeEnum.Button:
                    {
                        themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        var buttonOptions = new Dictionary<string, object>();
                        buttonOptions.Add("title", tooltip);
                        return WebLayoutHelper.Button(controlName, themeClass, caption, eventName, buttonOptions);
                    }
                case ActionTypeEnum.Text:
                    {
                        themeClass = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        var variableOptions = new Dictionary<string, object>();
                        variableOptions.Add("eventGX", eventName);
                        variableOptions.Add("ReadOnly", true);
                        variableOptions.Add("title", tooltip);
                        // The text variable is emitted with its label position set to None.
                        variableOptions["labelPosition"] = "None";
                        return WebLayoutHelper.Variable(variableName, themeClass, "", null, variableOptions);
                    }
            }
            // An unhandled action type returns null, not an empty string.
            return null;
        }

        /// <summary>
        /// Collects only the inputs each type needs from this node's properties; the rest stay null
        /// and the static overload ignores them.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Jalnora.Genexus.Common.Objects.Image image = null;
            string baseTheme = null;
            string variableName = null;
            string controlName = null;
            string eventName = null;

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    baseTheme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                    {
                        image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    }
                    eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
                    baseTheme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    // Text applies the same text-action class merge as the grid case before the
                    // responsive class is added.
                    baseTheme = UniqueWordList.AddUniqueWord((Theme != null) ? Theme.ToString() : string.Empty, "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            return GenerateActionOutsideGrid(Type, baseTheme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Unlike GetWebForm, a combo parent is an error here, not an empty result. Grid columns go
        /// to GenerateActionInGrid and every other parent goes to the instance
        /// GenerateActionOutsideGrid.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            if (this.Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }
            return GenerateActionOutsideGrid();
        }

        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Writes one generated-code assignment that sets the ColumnHeaderClass of the action
            // variable, whose name has the & prefix.
            string variableName = "&" + GetVariableNameFromId("Action");
            List<string> columnClasses = new List<string>();
            // Only responsive forms get column classes; other forms keep an empty list, which
            // leaves the joined expression empty.
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class gets a ThemeClass: prefix and the parts are joined with + !" " +, so
            // classes a and b give ThemeClass:a + !" " + ThemeClass:b.
            string classExpression = string.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(variableName + ".ColumnHeaderClass = " + classExpression);
        }

        /// <summary>
        /// Builds the same expression for ColumnClass and puts a non-empty rowClass last; a
        /// non-responsive form with row class X gives ThemeClass:X alone.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variableName = "&" + GetVariableNameFromId("Action");
            List<string> columnClasses = new List<string>();
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClasses.Add(rowClass);
            }
            string classExpression = string.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(variableName + ".ColumnClass = " + classExpression);
        }

        internal override string ControlName
        {
            get
            {
                // Button actions, and Image actions outside grids, are controls named from
                // ActionControl. Text actions, and Image actions in grid columns, are variables
                // with an & prefix, matching what GetWebForm emits; other types throw.
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Text:
                        return String.Format("&{0}", GetVariableNameFromId("Action"));

                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                        {
                            return String.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        return GetControlNameFromId("ActionControl");

                    default:
                        throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
                }
            }
        }

        internal override string VariableInternalId
        {
            get
            {
                // This matches the Action id passed to GetVariableNameFromId throughout this
                // class.
                return "Action";
            }
        }

        public override bool IsComboAction
        {
            get
            {
                // GetWebForm and GetAbstractWebForm test the same parent condition.
                return this.Parent is ComboNode;
            }
        }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // Actions in grid columns, directly or through a combo, belong to the nearest
                // BaseGridNode found by GetParent.
                if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }
                // Failing that, a FreeStyleSection ancestor at any depth leads to its grid;
                // otherwise the result is null.
                var freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection != null)
                {
                    return freeStyleSection.GetParent<BaseGridNode>();
                }
                return null;
            }

        }

        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// A fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }
        #endregion

        #region Control Generation Definition
        /// <summary>
        /// Builds the generated-code condition that tests whether the action is visible: controls
        /// are referenced by their ActionControl name, text actions by the &amp; variable, and
        /// other types throw.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    {
                        return GetControlNameFromId("ActionControl") + ".Visible = True";
                    }
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }


        /// <summary>
        /// This method describes if and only if the action has a condition, security properties o limits the rows that can be executed
        /// </summary>
        /// <returns></returns>
        public bool HasConditionalVisibility()
        {
            // A non-empty condition or enabled security always makes visibility conditional; the
            // null-conditional access treats a missing Condition as empty.
            if (!string.IsNullOrEmpty(Condition?.Data) || this.HasSecurityEnabled)
            {
                return true;
            }
            // Otherwise a row selection narrower than All counts only when
            // ShowActionOnlyIfAvailable is set, and with All selected the result is false.
            if (this.EffectiveRowSelection() != RowSelectionEnum.All)
            {
                return ShowActionOnlyIfAvailable;
            }
            return false;
        }

        #endregion
    }
}

/*
 * Models one action placed in a web panel form designer and turns it into form markup and
 * generated code. Its settings live in a property bag read through GetPropertyValue and
 * SetPropertyValue, and GetDefaultValue, IsVisibleProperty and IsValid answer per property name,
 * mostly by looking at the parent node: GridColumnsNode, ActionsNode, ComboNode or AttributesNode.
 * The Type value (Text, Image or Button) picks the kind of control produced. GetWebForm builds
 * plain form markup, while GetAbstractWebForm sends the work to an in-grid or an outside-grid
 * builder that also adds responsive classes. The column helpers write lines that set an action
 * column's header and cell classes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Exceptions;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Nodes;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandAlone;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.Models;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The "ContainerTable" id declared here is the same id that GetTableContainerControlName
    /// passes to GetControlNameFromId, and its name pattern includes the node's InternalName.
    /// </summary>
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Conditional, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        #region Constructors
        /// <summary>
        /// Only forwards the parent node and the designer part to the base class; this class keeps
        /// no fields of its own, and all its state lives in the property bag.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// When Type is not set, its value comes from the "Type" case of GetDefaultValue: Text
        /// under a GridColumnsNode, otherwise the ActionsNode parent's default, otherwise Button.
        /// IsValid rejects Button under a GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValidResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }
        [NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            // Defaults to true and is shown only when the parent is an AttributesNode, as
            // IsVisibleProperty decides.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }
        [NodePropertyDefinition, Category("Appearance"), Description("Class"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeValidResolver("Type"), BaseDesignerNodeDefaultValueResolver("Type")]
        public ClassType Theme
        {
            // When no class is stored, its default comes from GetThemeDefaultValue, which depends
            // on Type, so the default and validity resolvers here are keyed to "Type".
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type"), BaseDesignerNodeDefaultValueResolver((string)null)]
        public uint ImageColumnWidth
        {
            // Shown only for Image actions directly under a GridColumnsNode, and its default comes
            // from the designer settings. A value of 0 makes the grid builders leave out the
            // column width attributes, so auto resize stays on.
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }
        [NodePropertyDefinition, Category("Layout"), Description("Position"), DefaultValue(Region_Enum.Left), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Shown only for an action inside an ActionsNode that is not itself in a grid, which
            // is the exact opposite of when Position is shown.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }
        //Position of the action inside the Region of the Grid/level
        [NodePropertyDefinition, DefaultValue("Grid-Associated (Left)"), Category("Layout"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            // The choices offered for this value come from GetValues, which lists the regions
            // available in the form's layout. It is shown only when the parent ActionsNode sits
            // directly in a grid.
            get { return GetPropertyValue<string>("Position"); }
            set { this.SetPropertyValue("Position", value); }
        }
        [NodePropertyDefinition, Category("Prompt"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            // Hidden for actions inside a combo. In grids it is written as the "ReturnOnClick"
            // attribute of the action's variable.
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }
        /// <summary>
        /// The responsive flags default in a chain: ShowInLarge defaults to true, ShowInMedium to
        /// ShowInLarge, ShowInSmall to ShowInMedium and ShowInExtraSmall to ShowInSmall. For
        /// example, setting only ShowInLarge to false makes all three smaller flags default to
        /// false. All four are shown only when the form's generator is Table.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInSmall"), Category("Responsive Design"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInMedium"), Category("Responsive Design"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("ShowInLarge"), Category("Responsive Design"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition, DefaultValue(true), Category("Responsive Design"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), Category("Grid"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowActionOnlyIfAvailable
        {
            // Its default comes from the ShowActionsOnlyIfAvailable designer setting.
            // HasConditionalVisibility checks it last.
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }
        #endregion

        #region INodeGetValues Members
        /// <summary>
        /// Only "Position" has a list of values; any other property name gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                // The Table generator reads regions from the responsive layout object and every
                // other generator reads them from the plain layout object. Both go through
                // LayoutObjectCache for the part's model.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Table)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
                }
                // Each region string serves both as the stored value and as the text shown.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }
        #endregion
        #region  INodeGetDefaultValue Members (overridable default implementation)
        /// <summary>
        /// Returns true when this class supplies the value; any property name not handled here is
        /// passed on to the base implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                //Properties defaults when the node is in a webform action
                case "Tooltip":
                    // For Image actions the tooltip defaults to the InternalName with a space put
                    // between each lowercase letter and the uppercase letter after it. For
                    // example, "GoToURL" becomes "Go To URL", because "RL" is two capitals and
                    // stays joined. Other types get an empty tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "Theme":
                    value = GetThemeDefaultValue();
                    // A null theme default makes this return false, so no default is reported for
                    // Theme.
                    return value != null;
                case "Type":
                    value = null;
                    // Grid columns default to Text because a Button there is rejected by IsValid
                    // and makes generation throw.
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    if (this.Parent is ActionsNode actionsNode)
                        value = actionsNode.GetDefaultActionType();
                    // Falls back to Button when the parent is not an ActionsNode or when the
                    // ActionsNode gives no default.
                    if (value == null)
                        value = ActionTypeEnum.Button;
                    return true;
                case "ShowInSmall":
                    // Each smaller screen size takes the current value of the next larger size,
                    // which builds the cascade described on the properties.
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ImageColumnWidth":
                    // Both settings-based defaults read the WebPanelDesignerSettings of the
                    // current designer part each time they are asked for.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                default:
                    break;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }
        /// <summary>
        ///     Returns the default value for the style class deppending on the method type
        /// </summary>
        /// <returns>Default class value or null if no default value is defined</returns>
        private object GetThemeDefaultValue()
        {
            // First it tries the class the parent ActionsNode's layout defines for this Type. Only
            // when that gives null, or when the parent is not an ActionsNode, does it use the
            // fixed class names below. Types other than Image, Text and Button end with null.
            object defaultValue = null;
            //Get Parent Node:
            ActionsNode actionsNode = this.Parent as ActionsNode;
            if (actionsNode != null)
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Image:
                        defaultValue = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        defaultValue = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        defaultValue = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    default:
                        break;
                }
            }
            if (defaultValue != null)
                return defaultValue;

            ActionTypeEnum type = this.Type;

            switch (type)
            {
                case ActionTypeEnum.Image:
                    defaultValue = new ClassType(this.FormDesignerPart.Model, "Image_Action");
                    break;
                case ActionTypeEnum.Text:
                    defaultValue = new ClassType(this.FormDesignerPart.Model, "Attribute");
                    break;
                case ActionTypeEnum.Button:
                    // Buttons get one class name under the Table generator and another under every
                    // other generator.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Table)
                        defaultValue = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
                    else
                        defaultValue = new ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
                    break;
                default:
                    break;
            }
            return defaultValue;
        }

        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Returns true if a property should be visible in the action properties page 
        /// (so far so good) in the controls tab (that's the difficult part)
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Decides per property whether it appears in the property page, based on the parent
            // chain and the generator; names not handled here go to the base implementation.
            switch (propertyName)
            {
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // Inside a combo these three are hidden.
                    return !(this.Parent is ComboNode);
                case "Position":
                    // Position is shown only when the parent ActionsNode sits directly under a
                    // grid node.
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "ShowActionOnlyIfAvailable":
                    // Also shown for an action in a combo whose parent is an ActionsNode directly
                    // under a grid.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                        return true;
                    return this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
                case "Region":
                    // Region is shown only for an ActionsNode parent that is not under a grid, so
                    // Region and Position are never shown together.
                    if (this.Parent is ActionsNode)
                        return !(this.Parent.Parent is BaseGridNode);
                    return false;
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ShowInLarge":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInExtraSmall":
                    //set visibility when the node is in a responsive design web form
                    WebFormNode wfn = this.FormDesignerPart.RootElement as WebFormNode;
                    // The responsive flags matter only for the Table generator, which is also the
                    // only case in which the column helpers add responsive classes.
                    return wfn.WebFormGenerator == WebFormGenerators_Enum.Table;
                case "ImageColumnWidth":
                    // Reads Type from the property bag being edited rather than from this node, so
                    // a Type change not yet saved is taken into account.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return this.Parent is GridColumnsNode;
                    return false;
                default:
                    break;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        #region INodeValidProperty Members
        /// <summary>
        /// Only Type and Theme are checked here. Theme always passes, and a Type of Button is
        /// refused under a GridColumnsNode to match the exception thrown by the grid generators.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    {
                        // value is cast straight to ActionTypeEnum, so this case expects the boxed
                        // enum.
                        if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                            return false;
                        return true;
                    }
                case "Theme":
                    {
                        return true;
                    }
                default:
                    break;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }
        #endregion
        public override string InternalCaption
        {
            get
            {
                // Uses the InternalName when it is set, otherwise the base caption.
                if (!string.IsNullOrEmpty(this.InternalName))
                    return (this.InternalName);
                return base.InternalCaption;
            }
        }

        #region IWebFormGenerator implementation
        /// <summary>
        /// Builds plain form markup. Combo actions produce an empty string. In a grid column, Text
        /// and Image become grid variables and Button throws. Anywhere else, each type becomes a
        /// read-only variable, an image control or a button.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is ComboNode)
                return sb.ToString();
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> atributesVar = new Dictionary<string, object>();
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        // The event is the user event's name when EventType is GX_EV_USER;
                        // otherwise it is "Enter". All the builders in this class repeat this
                        // choice.
                        atributesVar["eventGX"] = (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter";
                        atributesVar["ColReadOnly"] = true;
                        atributesVar["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, atributesVar));
                        break;
                    case ActionTypeEnum.Image:
                        // A width of 0 writes neither ColAutoResize nor ColWidth, so the column
                        // keeps its default sizing.
                        if (this.ImageColumnWidth > 0)
                        {
                            //Add column width atribute for the variable
                            atributesVar["ColAutoResize"] = false;
                            atributesVar["ColWidth"] = this.ImageColumnWidth;
                        }
                        atributesVar["eventGX"] = (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter";
                        atributesVar["ReturnOnClick"] = this.ReturnOnClick;
                        // The alt attribute is added only when AlternateText is not null; an empty
                        // string still gets added.
                        if (AlternateText != null)
                            atributesVar.Add("alt", AlternateText);
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, atributesVar));
                        break;
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                    default:
                        break;
                }
            }
            else
            {
                ActionTypeEnum type = this.Type;
                switch (type)
                {
                    case ActionTypeEnum.Text:
                        // Outside a grid, a Text action with no theme gets an empty class name
                        // instead of a null.
                        string className = (Theme == null) ? string.Empty : Theme.ToString();
                        Dictionary<string, object> atributes = new Dictionary<string, object>();
                        atributes.Add("eventGX", (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter");
                        atributes.Add("ReadOnly", true);
                        atributes.Add("title", this.Tooltip);
                        sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), className, null, atributes));
                        break;
                    case ActionTypeEnum.Image:
                        string imageClassName = Theme.ToString();
                        //Generate image and append AlternateText
                        Image imageAction = null;
                        string imageKey = string.Empty;
                        // The image key stays empty when no image is set or when the reference
                        // does not resolve to an Image object in the model.
                        if (this.Image != null)
                            imageAction = this.Image.GetKBObject(FormDesignerPart.Model) as Image;
                        if (imageAction != null)
                            imageKey = imageAction.Key.ToString();
                        Dictionary<string, object> attributesImg = new Dictionary<string, object>();
                        if (AlternateText != null)
                            attributesImg.Add("alt", AlternateText);
                        sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), imageClassName, imageKey, (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter", Tooltip, attributesImg));
                        break;
                    case ActionTypeEnum.Button:
                        string buttonClassName = Theme.ToString();
                        Dictionary<string, object> attributesButton = new Dictionary<string, object>();
                        attributesButton.Add("title", Tooltip);
                        sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), buttonClassName, this.Caption, (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter", attributesButton));
                        break;
                    default:
                        break;
                }
            }
            return sb.ToString();
        }

        #endregion
        #region IAbstractWebFormGenerator implementation
        /// <summary>
        /// Works like the grid branch of GetWebForm, but goes through WebLayoutHelper and adds a
        /// ColumnClass built from the responsive flags. Text columns also carry the node's Visible
        /// value as ColVisible.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> attributes = new Dictionary<string, object>();

            ActionTypeEnum type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Text:
                    attributes["eventGX"] = (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter";
                    attributes["ColReadOnly"] = true;
                    attributes["ReturnOnClick"] = this.ReturnOnClick;
                    attributes["ColVisible"] = this.Visible;
                    // The responsive classes for the four flags are joined with single spaces into
                    // one class attribute.
                    attributes["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, attributes));
                    break;
                case ActionTypeEnum.Image:
                    if (this.ImageColumnWidth > 0)
                    {
                        attributes["ColAutoResize"] = false;
                        attributes["ColWidth"] = this.ImageColumnWidth;
                    }
                    attributes["eventGX"] = (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter";
                    attributes["ReturnOnClick"] = this.ReturnOnClick;
                    attributes["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (this.AlternateText != null)
                        attributes.Add("alt", this.AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, attributes));
                    break;
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                default:
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each branch adds a space and a responsive class to the theme class. For example, theme
        /// "Attribute" becomes "Attribute " followed by the responsive attribute class. With a null
        /// theme the Text branch's class starts with a space. Types other than the three listed
        /// return null.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            ActionTypeEnum type = this.Type;
            string className;

            switch (type)
            {
                case ActionTypeEnum.Text:
                    className = (this.Theme == null) ? string.Empty : this.Theme.ToString();
                    className += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> attributesVar = new Dictionary<string, object>();
                    attributesVar.Add("eventGX", (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter");
                    attributesVar.Add("ReadOnly", true);
                    attributesVar.Add("title", this.Tooltip);
                    // Setting labelPosition to None keeps a label from being drawn next to the
                    // read-only action variable.
                    attributesVar["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), className, "", null, attributesVar);
                case ActionTypeEnum.Image:
                    className = this.Theme.ToString();
                    className += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    //Image
                    Image image = null;
                    string imgFilename = string.Empty;
                    if (Image != null)
                        image = Image.GetKBObject(this.FormDesignerPart.Model) as Image;
                    if (image != null)
                        imgFilename = image.Key.ToString();
                    Dictionary<string, object> atributesImg = new Dictionary<string, object>();
                    atributesImg.Add("eventGX", (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter");
                    atributesImg.Add("title", this.Tooltip);
                    if (this.AlternateText != null)
                        atributesImg.Add("alt", this.AlternateText);
                    return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), className, imgFilename, atributesImg);
                case ActionTypeEnum.Button:
                    className = this.Theme.ToString();
                    className += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> attributesButton = new Dictionary<string, object>();
                    attributesButton.Add("title", this.Tooltip);
                    return WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), className, this.Caption, (this.EventType == EventType_Enum.GX_EV_USER) ? this.GetEventNameFromId("Event") : "Enter", attributesButton);
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Unlike GetWebForm, which returns an empty string for a combo action, this throws. A grid
        /// column parent selects the in-grid builder and any other parent selects the outside-grid
        /// builder.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            if (!(this.Parent is GridColumnsNode))
                return this.GenerateActionOutsideGrid();
            else
                return this.GenerateActionInGrid();
        }
        #endregion

        #region Column helpers code generation

        /// <summary>
        /// Generates code to set the action column header class.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Writes one line that sets the action variable's ColumnHeaderClass. Responsive
            // classes are used only under the Table generator. Each class is prefixed with
            // "ThemeClass:" and joined with + !" " +, so classes A and B give "= ThemeClass:A + !"
            // " + ThemeClass:B". With no classes the line ends right after "= ".
            string name = "&" + this.GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Table)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            string columnHeaderClassCode = string.Join(" + !\" \" + ", classes.Select(s => String.Concat("ThemeClass:", s)).ToArray());

            sb.AppendLine(name + ".ColumnHeaderClass = " + columnHeaderClassCode);
        }
        /// <summary>
        /// Generates code to set the class of the action column
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Works like the header helper, but a non-empty rowClass is added as the last class
            // and also gets the "ThemeClass:" prefix. Under a non-Table generator with rowClass R,
            // the line is "= ThemeClass:R".
            string name = "&" + this.GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Table)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if (!string.IsNullOrEmpty(rowClass))
            {
                classes.Add(rowClass);
            }
            string columnClassCode = string.Join(" + !\" \" + ", classes.Select(s => String.Concat("ThemeClass:", s)).ToArray());

            sb.AppendLine(name + ".ColumnClass = " + columnClassCode);
        }
        #endregion

        internal override string ControlName
        {
            get
            {
                // Buttons always use the ActionControl control. Text always uses the variable with
                // an ampersand. Images use the variable inside a grid column and the control
                // elsewhere, which matches what the generators emit. Any other type throws.
                if (this.Type == ActionTypeEnum.Button)
                    return this.GetControlNameFromId("ActionControl");

                if (this.Type == ActionTypeEnum.Text)
                    return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                else if (this.Type == ActionTypeEnum.Image)
                {
                    if (this.Parent is GridColumnsNode)
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    return this.GetControlNameFromId("ActionControl");
                }
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        internal override string VariableInternalId
        {
            get
            {
                // This is the id the rest of the class passes to GetVariableNameFromId when naming
                // the action variable.
                return "Action";
            }
        }

        public override bool IsComboAction
        {
            get
            {
                // True exactly when the direct parent is a combo. Such actions are skipped by
                // GetWebForm and rejected by GetAbstractWebForm.
                return this.Parent is ComboNode;
            }
        }
        /// <summary>
        /// Returns the action grid if the action is in a Row Grid, or null otherwise
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // Covers an action directly in a grid column and one in a combo inside a grid
                // column. Otherwise it uses the nearest FreeStyleSection ancestor's grid and
                // returns null when there is no such ancestor.
                if (this.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();
                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();
                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection == null)
                    return null;
                return freeStyleSection.GetParent<BaseGridNode>();
            }
        }

        public override string GetTableContainerControlName()
        {
            // Uses the same "ContainerTable" id declared in the ControlDef attribute on the class.
            return this.GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }

        public string GetVisibilityCheckCondition()
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    // Buttons and Images both check their ActionControl control here, even an
                    // Image in a grid column, which ControlName names by its variable instead.
                    // Text checks the variable.
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }

        /// <summary>
        /// Checks in this order: a non-empty Condition gives true, then enabled security gives
        /// true, then a row selection of None gives false, and otherwise the result is
        /// ShowActionOnlyIfAvailable. For example, with no condition, no security and some row
        /// selection, the result equals that flag.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
                return true;
            if (this.HasSecurityEnabled)
                return true;
            if (this.EffectiveRowSelection() == RowSelection_Enum.None)
                return false;
            return this.ShowActionOnlyIfAvailable;
        }
    }
}

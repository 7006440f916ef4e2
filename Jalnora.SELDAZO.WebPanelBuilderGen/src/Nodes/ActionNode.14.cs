/*
 * Models one action placed in a web panel designer, such as a button, an image or a text link, and
 * turns it into form markup and event code. The node's parent decides most behaviour: a grid
 * column (GridColumnsNode), an action group (ActionGroupNode), or an actions container
 * (ActionsNode) that may sit under a grid. Properties are stored in the node's property bag. The
 * overrides GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer designer queries by
 * property name, so the rules for one property are spread across those switches. GetWebForm
 * produces the classic form. GetAbstractWebForm routes to GenerateActionInGrid or
 * GenerateActionOutsideGrid for the layout-based form. AppendColumnHeaderInitialization and
 * AppendConditionalCellClassCode emit assignment lines for grid column classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Strings;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Exception = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    /// <summary>
    /// The container table control declared here has an id built from the InternalName.
    /// GetTableContainerControlName resolves it through the same "ContainerTable" id, so both
    /// strings must change together.
    /// </summary>
    [ControlDef(ControlName = "ContainerTable", ControlType = ControlType_Enum.Transparent, ControlVisibility = ControlVisibilityType_Enum.Show, InternalId = "ActionContainerTable_{InternalName}", ForceColumnCreation = true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
    {
        #region Constructors

        /// <summary>
        /// Nothing is set here. Parent and FormDesignerPart, held by the base, are read on almost
        /// every later call to choose placement rules and the form generator.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The default, validity and visibility of Type are all decided by the parent. Grid columns
        /// default to Text and reject Button, and the property is hidden inside action groups (see
        /// the switches below).
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get
            {
                return GetPropertyValue<ActionTypeEnum>("Type");
            }
            set
            {
                SetPropertyValue("Type", value);
            }
        }

        /// <summary>
        /// Stored through a shared property definition instance over Attributes rather than
        /// GetPropertyValue. InternalValidateData uses the same definition to emit its warning.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get
            {
                return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value);
            }
        }

        /// <summary>
        /// The default comes from GetThemeDefaultValue, which switches on the action type, so the
        /// default shifts when Type changes. IsValid accepts any value. The property is hidden for
        /// members of an action group.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Category("Appearance")]
        [Description("Class")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Type")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("Type")]
        public ClassType Theme
        {
            get
            {
                return GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// The default comes from the designer settings. The property is shown only for Image
        /// actions in a grid column. During generation only a value above 0 fixes the column width
        /// and turns auto-resize off, so 0 leaves the column auto-sized.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Type")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver((string)null)]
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
        /// The default comes from the designer settings. It is shown only for actions of a grid's
        /// ActionsNode or of a group inside one. HasConditionalVisibility counts it only when row
        /// selection is in effect.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            get
            {
                return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
            }
            set
            {
                SetPropertyValue("ShowActionOnlyIfAvailable", value);
            }
        }

        /// <summary>
        /// Shown only when the parent is an ActionsNode that is not under a grid. That is the exact
        /// complement of Position within ActionsNode parents, so an action never shows both.
        /// </summary>
        [Description("Position")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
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
        /// The allowed values come from the layout object's AvailableActionsRegions (see
        /// GetValues). The value "Downloads Section" changes the default button class in
        /// GetThemeDefaultValue, so a rename in the layout would silently change that default.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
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
        /// Defaults to "Never" and is shown only in grid columns. Any other value hides the ShowIn*
        /// flags for grid column actions. GetColumnClassListForAction passes it to the responsive
        /// class helper.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public string MoveToOverflowMenu 
        {
            get
            {
                return GetPropertyValue<string>("MoveToOverflowMenu");
            }
            set
            {
                SetPropertyValue("MoveToOverflowMenu", value);
            }
        }

        /// <summary>
        /// Hidden inside action groups. Grid column markup copies it into the "ReturnOnClick"
        /// parameter.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get
            {
                return GetPropertyValue<bool>("ReturnOnClick");
            }
            set
            {
                SetPropertyValue("ReturnOnClick", value);
            }
        }

        #region Responsive design layout properties
        
        /// <summary>
        /// The responsive defaults cascade downward: ExtraSmall takes Small, Small takes Medium,
        /// Medium takes Large, and Large defaults to true. For example, if ShowInMedium is set to
        /// false and the smaller sizes are left alone, ShowInSmall reads false and ShowInExtraSmall
        /// reads that false in turn.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get
            {
                return GetPropertyValue<bool>("ShowInExtraSmall");
            }
            set
            {
                SetPropertyValue("ShowInExtraSmall", value);
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get
            {
                return GetPropertyValue<bool>("ShowInSmall");
            }
            set
            {
                SetPropertyValue("ShowInSmall", value);
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get
            {
                return GetPropertyValue<bool>("ShowInMedium");
            }
            set
            {
                SetPropertyValue("ShowInMedium", value);
            }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get
            {
                return GetPropertyValue<bool>("ShowInLarge");
            }
            set
            {
                SetPropertyValue("ShowInLarge", value);
            }
        }
        #endregion
      
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Supplies the drop-down choices for Position and MoveToOverflowMenu. Each value is used
        /// as both the stored value and the displayed text. Other property names get an empty list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    {
                        LayoutObject layout = null;
                        WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
                        // The Web20 generator keeps its regions on the responsive layout object.
                        // Other generators use the classic layout object, so the Position choices
                        // differ by generator.
                        if (webform.WebFormGenerator == WebFormGenerators_Enum.Web20)
                            layout = LayoutObjectCache.GetLayoutObject(webform.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                        else
                            layout = LayoutObjectCache.GetLayoutObject(webform.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                        return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                    }
                case "MoveToOverflowMenu":
                    {
                        return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
                    }
            }
            // An empty sequence, rather than null, for properties without a fixed list.
            return Enumerable.Empty<ValuesItem>();
        }
        
        #region IBaseDesignerNode members
        /// <summary>
        /// Returning true means this method supplied the value. Names not handled here fall through
        /// to the base class.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    // Image actions get a tooltip made from InternalName by inserting a space
                    // wherever a lower-case letter meets an upper-case one. For example,
                    // "DeleteRow" becomes "Delete Row", while "URLLink" becomes "URLLink"
                    // unchanged, since no lower-case letter precedes an upper-case one. Other
                    // types default to an empty tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "Theme":
                    value = GetThemeDefaultValue();
                    // Reports no default when GetThemeDefaultValue could not work out a class.
                    return value != null;
                case "Type":
                    // A grid column forces Text. An ActionsNode parent is asked for its default,
                    // and that may come back null. Any other parent, or a null answer, ends at
                    // Button.
                    value = null;
                    if (this.Parent is GridColumnsNode)
                        value = ActionTypeEnum.Text;
                    else if (this.Parent is ActionsNode)
                        value = (this.Parent as ActionsNode).GetDefaultActionType();
                    if (value == null)
                        value = ActionTypeEnum.Button;
                    return true;
                case "MoveToOverflowMenu":
                    {
                        value = "Never";
                        return true;
                    }
                case "ImageColumnWidth":
                    {
                        // Read from the WebPanelDesignerSettings at call time, so changing the
                        // setting changes the default of actions that were never set explicitly.
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                        return true;
                    }
                case "ShowActionOnlyIfAvailable":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;

                // Each size defaults to the value the property bag currently holds for the next
                // larger size, building the cascade described on ShowInExtraSmall.
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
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
        /// Works in two stages. First, under an ActionsNode, the layout-defined class for the
        /// stored Type is used. If that gives null, or the parent is something else, a fixed class
        /// is chosen by the effective action type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object result = null;
            ActionsNode parentNode;
            ActionTypeEnum actionType;
            if (this.Parent is ActionsNode)
            {
                parentNode = this.Parent as ActionsNode;
                actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        result = parentNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        result = parentNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        result = parentNode.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }
            if (result == null)
            {
                // The fallback switches on GetEffectiveActionType rather than the stored Type used
                // above, so the two stages can look at different types.
                actionType = this.GetEffectiveActionType();
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // Text actions fall back to an empty class name.
                        result = new ClassType(this.Model, "");
                        break;
                    case ActionTypeEnum.Image:
                        result = new ClassType(this.Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Button:
                        // A button in a grid's "Downloads Section" takes the button class of the
                        // global export standard action. When no export action is configured, the
                        // class is built from null.
                        if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && this.Position == "Downloads Section")
                        {
                            IStandardAction exportAction = GlobalSettings.ExportStandardAction;
                            result = new ClassType(this.Model, exportAction != null ? exportAction.ButtonClass : null);
                        }
                        else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20)
                            result = new ClassType(this.Model, "LanviRaButton_MainAction");
                        else
                            result = new ClassType(this.Model, "Button_Standard");
                        break;
                }
            }
            // Stays null only when no layout class was found and the effective type matched none
            // of the three cases.
            return result;
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    // Position applies only to actions in a grid's ActionsNode, and Region (next
                    // case) only to ActionsNode parents outside a grid.
                    return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
                case "Region":
                    return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
                case "ReturnOnClick":
                    return !(this.Parent is ActionGroupNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive flags exist only for the Web20 generator. In a grid column they
                    // are also hidden unless MoveToOverflowMenu is "Never".
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Web20)
                        return false;
                    if (this.Parent is GridColumnsNode)
                        return MoveToOverflowMenu == "Never";
                    return true;

                case "Theme":
                    return !(this.Parent is ActionGroupNode);

                case "Type":
                    return !(this.Parent is ActionGroupNode);

                case "ImageColumnWidth":
                    // Reads Type from the supplied property bag rather than this.Type, so
                    // visibility follows the value being edited.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && 
                        (this.Parent is GridColumnsNode);

                case "ShowActionOnlyIfAvailable":
                    // True for an action directly in a grid's ActionsNode, or for one in an
                    // ActionGroupNode that sits in such an ActionsNode.
                    return ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode)) ||
                        ((this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode));
                case "MoveToOverflowMenu":
                    return (this.Parent is GridColumnsNode);
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Rejects Button for grid column actions. This matches the exceptions thrown by GetWebForm
        /// and GenerateActionInGrid for that combination.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                        return false;
                    return true;
                case "Theme":
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Always reports success. Its only effect is the warning that the relative position
        /// property definition may add to output.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }
        #endregion

        #region Abstract Properties

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return !string.IsNullOrEmpty((string)InternalName) ? (string)InternalName : base.InternalCaption;
            }
        }
        #endregion

        #region IWebFormAction

        /// <summary>
        /// The action's Id seen by the web form is the node Name, not InternalName.
        /// </summary>
        string IWebFormAction.Id
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// This node never opts out of generation through this flag.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get
            {
                return true;
            }
        }

        #endregion IWebFormAction

        #region IWebFormGenerator Members
        /// <summary>
        /// Produces the classic web form markup. Members of an action group produce an empty string
        /// here, while GetAbstractWebForm throws for them. Grid column actions become grid
        /// variables, and all other actions become stand-alone controls.
        /// </summary>
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is ActionGroupNode)
                return sb.ToString();

            ActionTypeEnum actionType;

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                actionType = Type;

                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // A client event uses the generated event name. Any other event type binds
                        // to "Enter". The same rule recurs in every generation branch.
                        parameters["eventGX"] = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                        parameters["ColReadOnly"] = true;
                        parameters["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, parameters));
                        break;
                    case ActionTypeEnum.Image:
                        // A fixed width is emitted only for a positive ImageColumnWidth. At 0 the
                        // column keeps auto-resizing.
                        if (ImageColumnWidth > 0)
                        {
                            parameters["ColAutoResize"] = false;
                            parameters["ColWidth"] = ImageColumnWidth;
                        }
                        parameters["eventGX"] = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                        parameters["ReturnOnClick"] = ReturnOnClick;

                        // The "alt" parameter is added only when AlternateText is not null. An
                        // empty string is still passed through.
                        if (AlternateText != null)
                            parameters.Add("alt", AlternateText);
                        
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, parameters));
                        break;
                    case ActionTypeEnum.Button:
                        // Buttons cannot be grid columns. IsValid already rejects this pairing, so
                        // this throw is reached only with data that bypassed validation.
                        throw new Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                    
                }
                return sb.ToString();
            }
            else
            {
                string imageControlSuffix = string.Empty;

                Dictionary<string, object> parameters;
                actionType = Type;
                
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        {
                            // For buttons, the theme string is passed as the control's class
                            // suffix, and the tooltip travels as the "title" parameter.
                            imageControlSuffix = Theme.ToString();
                            parameters = new Dictionary<string, object>();
                            parameters.Add("title", Tooltip);
                            sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), imageControlSuffix, Caption,
                                (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter", parameters));
                            break;
                        }
                    case ActionTypeEnum.Image:
                        {
                            imageControlSuffix = Theme.ToString();
                            Jalnora.Architecture.Common.Objects.KBObjectReference imageReference = Image;
                            Genexus.Common.Objects.Image image = null;
                            string url = string.Empty;
                            // The image URL is the image object's key as a string. It stays empty
                            // when there is no reference or the referenced object is not an Image.
                            if (imageReference != null)
                            {
                                image = imageReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Image;
                                if (image != null)
                                    url = image.Key.ToString();
                            }
                            parameters = new Dictionary<string, object>();
                            if (AlternateText != null)
                                parameters.Add("alt", AlternateText);
                            sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), imageControlSuffix, url,
                                (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter", Tooltip, parameters));
                            break;
                        }
                    case ActionTypeEnum.Text:
                        {
                            string theme_sufix;
                            // Only the text branch guards against a null Theme, falling back to an
                            // empty class.
                            if (Theme != null)
                                theme_sufix = Theme.ToString();
                            else
                                theme_sufix = string.Empty;
                            imageControlSuffix = theme_sufix;
                            parameters = new Dictionary<string, object>();
                            parameters.Add("eventGX", (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter");
                            parameters.Add("ReadOnly", true);
                            parameters.Add("title", Tooltip);
                            sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), imageControlSuffix, null, parameters));
                            break;
                        }
                }

                return sb.ToString();
            }
        }
#endregion

#region Action GenerateAction Methods

        /// <summary>
        /// Builds the layout-based markup for a grid column action from the effective action type.
        /// The column classes come from GetColumnClassListForAction, so group membership and
        /// responsive flags shape the ColumnClass parameter.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();

            // A null-safe copy of the theme, used only by the text branch.
            string theme = string.Empty;
            if (Theme != null)
                theme = Theme.ToString();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            CssClasses columnClassList = GetColumnClassListForAction();
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        parameters["ColAutoResize"] = false;
                        parameters["ColWidth"] = ImageColumnWidth;
                    }
                    parameters["eventGX"] = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                    parameters["ReturnOnClick"] = ReturnOnClick;
                    // The column class list is serialized for a web form property.
                    // AppendConditionalCellClassCode serializes the same list for event code.
                    parameters["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
                    if (AlternateText != null)
                        parameters.Add("alt", AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, parameters));
                    break;
                
                case ActionTypeEnum.Button:
                    throw new Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);

                case ActionTypeEnum.Text:
                    parameters["eventGX"] = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                    parameters["ColReadOnly"] = true;
                    parameters["ReturnOnClick"] = ReturnOnClick;
                    // Only the text column carries the node's Visible value into "ColVisible".
                    parameters["ColVisible"] = Visible;
                    parameters["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
                    // The text column's class combines the theme with a fixed text-action class
                    // word through UniqueWordList.
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction"), "", null, parameters));
                    break;
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Group members get a fixed set of hidden-column and action-column classes plus their
        /// group's column class. They also get a row-hover class when the general setting's
        /// GridActionsVisibility is RowHover. Other actions get responsive classes built from
        /// MoveToOverflowMenu and the four ShowIn flags.
        /// </summary>
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses columnClassList;
            // parentGroup is non-null exactly when the check below succeeds, so it is dereferenced
            // only in that branch.
            ActionGroupNode parentGroup = this.Parent as ActionGroupNode;
            if (this.Parent is ActionGroupNode)
            {
                columnClassList = new CssClasses();
                columnClassList.AddClass("K2BT_InvisibleColumn");
                columnClassList.AddClass("ActionColumn");
                columnClassList.AddClass(parentGroup.GetGridActionColumnClass());
                if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.RowHover)
                    columnClassList.AddClass("ActionVisibleOnRowHover");
            }
            else
            {
                columnClassList = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            return columnClassList;
        }

        /// <summary>
        /// Returns the generated code for an action placed outside the grid
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Genexus.Common.Objects.Image image, string controlName,
            string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            // Appends a responsive class for the action type to baseTheme, separated by a space,
            // then renders the control. For example, a baseTheme of "Button_Standard" becomes
            // "Button_Standard " followed by the button responsive class. Any other action type
            // returns null.
            string theme;
            string url;
            Dictionary<string, object> parameters;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    theme = baseTheme;
                    theme += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    // For buttons, the event name goes in as a direct argument. Image and text
                    // actions pass it as the "eventGX" parameter.
                    return WebLayoutHelper.Button(controlName, theme, caption, eventName, new Dictionary<string, object> { { "title", tooltip } });
                case ActionTypeEnum.Image:
                    theme = baseTheme;
                    theme += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    // A missing image yields an empty URL rather than an error.
                    url = image != null ? image.Key.ToString() : "";

                    parameters = new Dictionary<string, object>();
                    parameters.Add("eventGX", eventName);
                    parameters.Add("title", tooltip);
                    if (alternateText != null)
                        parameters.Add("alt", alternateText);

                    return WebLayoutHelper.Image(controlName, theme, url, parameters);
                case ActionTypeEnum.Text:

                    theme = baseTheme;
                    theme += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    parameters = new Dictionary<string, object>();
                    parameters.Add("eventGX", eventName);
                    parameters.Add("ReadOnly", true);
                    parameters.Add("title", tooltip);
                    // Text actions outside a grid are rendered with no label.
                    parameters["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, theme, "", null, parameters);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Collects the per-type inputs from the node's properties, then calls the static overload.
        /// Inputs that a type does not use stay null: Image and Button have no variable name, and
        /// Text has no control name or image.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Genexus.Common.Objects.Image image = null;
            string theme = null;
            string variableName = null;
            string controlName = null;
            string eventName = null;

            ActionTypeEnum actionType = Type;

            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    // The KB object is resolved only when an image reference is set, and only kept
                    // if it is an Image.
                    if (Image != null)
                        image = Image.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Image;
                    eventName = GetEventNameFromId("Event");
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    string textTheme;
                    if (this.Theme != null)
                        textTheme = Theme.ToString();
                    else
                        textTheme = String.Empty;
                    // Text actions combine their theme with the fixed text-action class word
                    // before the responsive class is appended.
                    theme = UniqueWordList.AddUniqueWord(textTheme, "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventName = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventName = (EventType == EventTypeEnum.ClientEvent) ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            // Passes Type again, which is the same value as the switch above, plus all four
            // responsive flags. Each branch of the static method reads its own subset of these.
            return GenerateActionOutsideGrid(Type, theme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        #endregion

        #region IWebFormActionN

        /// <summary>
        /// Members of an action group cannot be rendered on their own here and throw. Grid column
        /// actions use the grid generator, and everything else uses the outside-grid generator.
        /// </summary>
        public override string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (Parent is ActionGroupNode)
                throw new Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            else if (this.Parent is GridColumnsNode)
                return GenerateActionInGrid();
            else
                return this.GenerateActionOutsideGrid();
        }

        /// <summary>
        /// Emits one event code line of the form "&amp;&lt;variable&gt;.ColumnHeaderClass =
        /// &lt;classes&gt;". Under Web20 the header reuses the column class list. Other generators
        /// assign an empty class list.
        /// </summary>
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
        {
            string forWF = "&" + GetVariableNameFromId("Action");
            CssClasses columnHeaderClassList;
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20)
            {
                columnHeaderClassList = GetColumnClassListForAction();
            }
            else
            {
                columnHeaderClassList = new CssClasses();
            }
            string columnHeaderClass = columnHeaderClassList.GetValueForEventCodeAssignment();
            sb.AppendLine(forWF + ".ColumnHeaderClass = " + columnHeaderClass);
        }

        /// <summary>
        /// Appends the code for each grid row's cell class specification according to the action's properties
        /// </summary>
        /// <param name="rowClass">String representing a conditional class that should be added to the cell class</param>
        public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
        {
            // Emits one event code line assigning "&<variable>.ColumnClass". The class list is
            // built as for the header, with rowClass added when it is not empty.
            CssClasses classList;
            string controlName = GetVariableNameFromId("Action");

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web20)
            {
                classList = GetColumnClassListForAction();
            }
            else
            {
                classList = new CssClasses();
            }
            if (!String.IsNullOrEmpty(rowClass))
                classList.AddClass(rowClass);
            string classes = classList.GetValueForEventCodeAssignment();
            string cellClassAction = "&" + controlName + ".ColumnClass = " + classes;
            sb.AppendLine(cellClassAction);
        }

        /// <summary>
        /// Builds the condition used to test whether the action is shown. Button and Image refer to
        /// the control name, Text refers to the "&amp;"-prefixed variable, and any other type
        /// throws. It switches on the stored Type, not the effective type.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            switch (Type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        /// <summary>
        /// True when the action has condition text, has security enabled, or allows some row
        /// selection and is set to show only when available. The row-selection part needs both of
        /// its conditions.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return ((!String.IsNullOrEmpty(this.GetConditionText()) ||
                this.HasSecurityEnabled ||
                (this.EffectiveRowSelection() != RowSelectionAllowedValue.None && this.ShowActionOnlyIfAvailable)));
        }


        #endregion
        #endregion

        #region Abstract WebPanelNode Properties

        #region IStandardGridActionElement interface
        /// <summary>
        /// Chooses the name that event code uses to address the action, from the effective type. An
        /// image in a grid column is a variable, other images and buttons are controls, text is
        /// always a variable, and any other type throws.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                            return "&" + GetVariableNameFromId("Action");
                        else
                            return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return "&" + GetVariableNameFromId("Action");
                    default:
                        throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
                }
            }
        }
        #endregion

        internal override string VariableInternalId
        {
            get { return "Action"; }
        }
        #endregion

        /// <summary>
        /// True only for members of an ActionGroupNode.
        /// </summary>
        public override bool IsComboAction
        {
            get { return (Parent is ActionGroupNode); }
        }

        /// <summary>
        /// Returns the grid an action acts on per row. That is the nearest BaseGridNode ancestor
        /// for grid column actions and for groups placed in grid columns. Otherwise it is the grid
        /// above the nearest FreeStyleSection ancestor, or null when there is no such section.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                FreeStyleSectionNode section;
                if (Parent is GridColumnsNode) // Action columns
                {
                    return GetParent<BaseGridNode>();
                }
                else if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode) // Action groups associated to action columns
                {
                    return GetParent<BaseGridNode>();
                }
                else
                    section = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                // An action that is neither in a grid column nor inside a free-style section has
                // no row grid.
                if (section == null)
                    return null;
                return section.GetParent<BaseGridNode>();
            }
        }

        #region Methods

        /// <summary>
        /// Resolves the container table declared by the class's ControlDef attribute through the
        /// same "ContainerTable" id.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// A constant help page id, the same for every action type and placement.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }

        /// <summary>
        /// Returns InternalName cast to string, with no fallback when it is empty, unlike
        /// InternalCaption.
        /// </summary>
        public string GetName()
        {
            return (string)this.InternalName;
        }

        #endregion
    }
}

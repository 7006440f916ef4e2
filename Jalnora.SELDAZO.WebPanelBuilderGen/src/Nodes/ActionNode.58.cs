/*
 * Represents one action (a button, an image or a text link) inside a web panel form designer,
 * keeping every setting in the node's property bag through GetPropertyValue and SetPropertyValue.
 * The parent node shapes each setting: GetDefaultValue, IsValid and IsVisibleProperty depend on
 * whether the action sits under a grid column list, an actions container, a combo or an attributes
 * node. They also depend on whether the root WebFormNode uses the Responsive generator. GetWebForm
 * renders markup through WebForm helpers, and GetAbstractWebForm renders layout markup through
 * WebLayoutHelper, adding responsive classes. A third group of methods emits code lines for column
 * classes and visibility checks, built from the same control and variable names used in the
 * markup.
 */
using System;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Definition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using Jalnora.SELDAZO.Packages.Editors.UI.Validation.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using System.Linq;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using System.Text;
using System.Text.RegularExpressions;
using Connector;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node as "Action" with its icon resource, and declares a ContainerTable HTML
    /// table named from InternalName; GetTableContainerControlName resolves the control through
    /// that same "ContainerTable" id.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.HTMLTable, ControlVisibilityType_Enum.Enable, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues
    {
        /// <summary>
        /// Holds no fields of its own; every property below is stored in and read from the base
        /// node's property bag.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
            
        }

        #region UDM

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            // When no value is stored, GetDefaultValue picks the default: Text under a grid column
            // list, the container's choice under an actions node, otherwise Button. IsValid
            // rejects Button under a grid column list.
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            // Defaults to true, and IsVisibleProperty shows it only when the parent is an
            // AttributesNode.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue; when unset,
            // GetThemeDefaultValue supplies a class chosen from the current Type.
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            // Only a value above zero fixes the grid column width in generated markup; zero leaves
            // the column auto-resizing. The default comes from the designer settings.
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [Description("Position")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Shown only for an action in an actions container that is not inside a grid; inside a
            // grid, Position replaces it.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            // The list of allowed values comes from GetValues, which reads the regions the form's
            // layout object offers for actions.
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        [Category("Prompt")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            // Copied into the grid column's custom properties when the action is rendered as a
            // grid variable (Text or Image in a grid).
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }


        //RESPONSIVE PROPERTIES

        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            // The responsive flags form a default chain: an unset size takes the value of the next
            // larger size, ending at ShowInLarge. For example, with ShowInLarge false,
            // ShowInMedium set to true and the two smaller flags unset, both smaller flags resolve
            // to true.
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [Category("Responsive Design")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            // Anchors the responsive default chain; because its default is true, an action with
            // none of the four flags set shows at every size.
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowActionOnlyIfAvailable
        {
            // Defaults to the designer setting ShowActionsOnlyIfAvailable.
            // HasConditionalVisibility uses it only when the effective row selection is not None.
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }


        #endregion

        #region INodeGetValues Members

        /// <summary>
        /// Supplies a value list only for Position; every other name gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;

                // Assumes the form's root element is a WebFormNode, as the other generator checks
                // in this class also do.
                WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

                // The Responsive generator takes its regions from the responsive layout object;
                // any other generator uses the regular layout object, and both are fetched through
                // the layout cache for this model.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region string serves as both the stored value and the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Handled names always return true with a value, except Theme, which returns false when no
        /// class could be chosen; other names go to the base implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    value = null;

                    // A grid column cannot hold a Button, which IsValid and both grid generators
                    // refuse, so Text is the default there.
                    if (this.Parent as GridColumnsNode != null)
                    {
                        value = ActionTypeEnum.Text;
                    }
                    else if (this.Parent as ActionsNode != null)
                    {
                        value = (this.Parent as ActionsNode).GetDefaultActionType();
                    }

                    // Covers parents that are neither a grid column list nor an actions container,
                    // and an actions container that yields no type.
                    if (value == null)
                        value = ActionTypeEnum.Button;

                    return true;

                case "Tooltip":
                    // For an Image action, the tooltip is built from InternalName by inserting a
                    // space at each lowercase-to-uppercase boundary. "DeleteCustomer" becomes
                    // "Delete Customer", while "HTMLView" stays as is because no lowercase letter
                    // precedes an uppercase one. Other types get an empty tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", @"$1 $2"); //LowerUpperCaseLetterRule
                        return true;
                    }
                    else
                    {
                        value = string.Empty;
                        return true;
                    }

                // Each responsive flag defaults to the next larger size's current value; see the
                // chain described at the properties.
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;

                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;

                case "Theme":
                    // Returning false when GetThemeDefaultValue yields null lets callers tell that
                    // no default exists for this Type.
                    value = GetThemeDefaultValue();
                    return value != null;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Tries two sources in order. First, when the parent is an actions container, it asks the
        /// container for its layout-defined class for the current type. Second, if that gives
        /// nothing or the parent is something else, it uses a built-in class name per type, with
        /// the Button class depending on whether the generator is Responsive. A Type outside
        /// Button, Image and Text leaves the result null.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;

            if (this.Parent as ActionsNode != null)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                // Reads Type through the property, so an unset type resolves through
                // GetDefaultValue before the class is chosen.
                ActionTypeEnum actionType = this.Type;

                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        value = parent.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = parent.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = parent.GetLayoutDefinedTextClassValue();
                        break;
                }

            }

            // Also reached when the actions container returned null for a type it has no layout
            // class for.
            if (value == null)
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                            value = new ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
                        break;
                    case ActionTypeEnum.Image:
                        value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Text:
                        value = new ClassType(this.FormDesignerPart.Model, "Attribute");
                        break;
                }
            }

            return value;
        }

        #endregion

        #region Valid a property

        /// <summary>
        /// Only the Button-in-grid-columns case is invalid for Type. Theme accepts any value, and
        /// other names defer to the base class.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                    {
                        return false;
                    }
                    return true;
                case "Theme":
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        #endregion

        # region IIsVisibleProperty Members

        /// <summary>
        /// Validates if the given property should be visible.
        /// </summary>
        /// <param name="propertyName">The name of the property that should be visible or not.</param>
        /// <param name="propertyBag">The value of properties of the current instances of the node.</param>
        /// <returns>true if the property should be shown; otherwise false.</returns>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Matches AppendColumnHeaderInitialization and AppendConditionalCellClassCode,
                    // which emit responsive column classes only for the Responsive generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

                case "Theme":
                case "Type":
                case "ReturnOnClick":
                    // Combo actions hide these properties: GetWebForm renders nothing for them and
                    // GetAbstractWebForm throws.
                    return !(this.Parent is ComboNode);

                case "NoSkip":
                    return this.Parent is AttributesNode;

                case "Region":
                    // Region and Position are never shown together: both need an actions container
                    // parent, and a grid grandparent decides which one appears.
                    if (!(this.Parent is ActionsNode))
                        return false;
                    return !(this.Parent.Parent is BaseGridNode);

                case "Position":
                    if (!(this.Parent is ActionsNode))
                        return false;
                    return this.Parent.Parent is BaseGridNode;

                case "ImageColumnWidth":
                    // Only grid column images read ImageColumnWidth during generation, so the
                    // property is hidden for every other combination.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    return this.Parent is GridColumnsNode;

                case "ShowActionOnlyIfAvailable":
                    // Shown for an actions container placed directly in a grid, or for a combo
                    // inside such a container. In the combo case the grid must be three levels up.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                        return true;
                    if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
                        return this.Parent.Parent.Parent is BaseGridNode;
                    return false;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption only when InternalName is null or empty.
                if (!string.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;

                return base.InternalCaption;
            }
        }

        #region IWebFormGenerator

        #region IWebFormGenerator Members

        /// <summary> Get WebForm of KBObject (Root element) </summary>
        /// <param name="webFormPart">Ibb part</param>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            //SD27602
            //This method returns the inner html of the variable, which is an img tag or a button. 
            //This same HTML code is used also, in the GetAbstractForm method, so any change done here must be double checked over there too.

            StringBuilder sb = new StringBuilder();

            // A combo's actions produce no markup of their own here, so an empty string is
            // returned.
            if (this.Parent as ComboNode != null)
                return sb.ToString();

            ActionTypeEnum actionType = this.Type;

            // Inside a grid column list the action becomes a grid variable. The event is the name
            // from the "Event" id for a Standard event type, and "Enter" otherwise.
            if (this.Parent as GridColumnsNode != null)
            {
                var customproperties = new Dictionary<string, object>();

                switch (actionType)
                {
                    case ActionTypeEnum.Image:
                        {
                            // A width of zero keeps the column's automatic sizing; only a positive
                            // width turns auto-resize off and fixes ColWidth.
                            if (this.ImageColumnWidth > 0)
                            {
                                customproperties["ColAutoResize"] = false;
                                customproperties["ColWidth"] = this.ImageColumnWidth;
                            }

                            customproperties["eventGX"] = this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter";
                            customproperties["ReturnOnClick"] = this.ReturnOnClick;

                            // The "alt" entry is added only when AlternateText is not null, so an
                            // empty string still produces an alt attribute.
                            if (this.AlternateText != null)
                                customproperties.Add("alt", this.AlternateText);

                            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, customproperties));
                        }
                        break;
                    case ActionTypeEnum.Text:
                        {
                            customproperties["eventGX"] = this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter";
                            customproperties["ColReadOnly"] = true;
                            customproperties["ReturnOnClick"] = this.ReturnOnClick;

                            sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, customproperties));
                        }
                        break;
                    case ActionTypeEnum.Button:
                        // Matches IsValid, which already marks Button invalid under a grid column
                        // list.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
            else
            {
                // Outside a grid, each type maps to its own WebForm helper. A type not listed in
                // the switch returns an empty string.
                var parameters = new Dictionary<string, object>();
                string theme;

                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        {
                            theme = this.Theme.ToString();

                            parameters.Add("title", this.Tooltip);

                            sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter", parameters));
                        }
                        break;
                    case ActionTypeEnum.Image:
                        {
                            theme = this.Theme.ToString();
                            // The image URL is the resolved Image object's key as text; it stays
                            // empty when there is no reference or the reference does not resolve
                            // to an Image.
                            KBObjectReference imageReference = this.Image;
                            Image imageKBObject = null;
                            string imageUrl = string.Empty;

                            if (imageReference != null)
                            {
                                imageKBObject = imageReference.GetKBObject(this.FormDesignerPart.Model) as Image;

                                if (imageKBObject != null)
                                    imageUrl = imageKBObject.Key.ToString();
                            }

                            if (this.AlternateText != null)
                                parameters.Add("alt", this.AlternateText);

                            sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, imageUrl, this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, parameters));
                        }
                        break;
                    case ActionTypeEnum.Text:
                        {
                            // Unlike Button and Image, a Text action accepts a null Theme and then
                            // renders with an empty class.
                            theme = this.Theme != null ? this.Theme.ToString() : string.Empty;

                            parameters.Add("eventGX", this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter");
                            parameters.Add("ReadOnly", true);
                            parameters.Add("title", this.Tooltip);

                            sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, parameters));
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Generates the layout for the frame according to the theme specified.
        /// </summary>
        /// <returns>String representing the XML layout for the theme.</returns>
        private string GenerateActionInGrid()
        {

            // Builds the same grid variable as GetWebForm's grid branch, with two additions.
            // ColVisible comes from Visible, and ColumnClass holds the responsive column classes
            // joined by single spaces. A type not handled by the switch yields an empty string.
            StringBuilder sb = new StringBuilder();
            var customproperties = new Dictionary<string, object>();
            ActionTypeEnum actionType = this.Type;

            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    {
                        customproperties["eventGX"] = this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter";
                        customproperties["ColReadOnly"] = true;
                        customproperties["ReturnOnClick"] = this.ReturnOnClick;
                        customproperties["ColVisible"] = this.Visible;
                        // The four responsive flags are turned into column classes through the
                        // model. For example, two returned classes "a" and "b" become ColumnClass
                        // "a b".
                        customproperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction((KBModel)this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

                        sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, customproperties));
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        if (this.ImageColumnWidth > 0)
                        {
                            customproperties["ColAutoResize"] = false;
                            customproperties["ColWidth"] = this.ImageColumnWidth;
                        }

                        customproperties["eventGX"] = this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter";
                        customproperties["ReturnOnClick"] = this.ReturnOnClick;
                        customproperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction((KBModel)this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());

                        if (this.AlternateText != null)
                            customproperties.Add("alt", this.AlternateText);

                        sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, customproperties));
                        break;
                    }
                case ActionTypeEnum.Button:
                    {
                        // Same rule as IsValid and GetWebForm: a Button cannot live in a grid
                        // column.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates the layout for the frame according to the theme specified.
        /// </summary>
        /// <returns>String representing the XML layout for the theme.</returns>
        private string GenerateActionOutsideGrid()
        {
            // Each type's class is its Theme plus a space plus the responsive class for that kind
            // of control. A type outside the three cases returns null.
            ActionTypeEnum actionType = this.Type;
            string theme;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        theme = this.Theme.ToString();

                        // With Theme "Button_Standard" and responsive class "r", the final theme
                        // is "Button_Standard r".
                        theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

                        var parameters = new Dictionary<string, object>();
                        parameters.Add("title", this.Tooltip);

                        return WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter", parameters);
                    }
                case ActionTypeEnum.Image:
                    {
                        theme = this.Theme.ToString();

                        theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

                        KBObjectReference imageReference = this.Image;
                        Image imageKBObject = null;
                        string imageUrl = string.Empty;

                        if (imageReference != null)
                        {
                            imageKBObject = imageReference.GetKBObject(this.FormDesignerPart.Model) as Image;

                            if (imageKBObject != null)
                                imageUrl = imageKBObject.Key.ToString();
                        }

                        var parameters = new Dictionary<string, object>();
                        // Unlike GetWebForm's Image branch, the event travels inside the
                        // parameters dictionary rather than as a separate argument.
                        parameters.Add("eventGX", this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter");
                        parameters.Add("title", this.Tooltip);
                        if (this.AlternateText != null)
                            parameters.Add("alt", this.AlternateText);

                        return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), theme, imageUrl, parameters);
                    }
                case ActionTypeEnum.Text:
                    {
                        // A null Theme leaves the base class empty, so the result starts with a
                        // space followed by the responsive class.
                        theme = string.Empty;

                        if (this.Theme != null)
                            theme = this.Theme.ToString();

                        theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

                        var parameters = new Dictionary<string, object>();
                        parameters.Add("eventGX", this.EventType == EventType_Enum.Standard ? this.GetEventNameFromId("Event") : "Enter");
                        parameters.Add("ReadOnly", true);
                        parameters.Add("title", this.Tooltip);
                        // Text actions render without a label.
                        parameters["labelPosition"] = "None";

                        return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), theme, "", null, parameters);
                    }
                default:
                    return null;
            }


        }

        #endregion

        #region IWebFormActionGenerator Members

        /// <summary> Get WebForm of KBObject (Root element) </summary>
        /// <param name="webFormPart">Ibb part</param>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // A combo's actions cannot be rendered on their own, so this is an error here rather
            // than the empty string GetWebForm returns.
            if (this.Parent as ComboNode != null)
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            if (this.Parent as GridColumnsNode != null)
            {
                return this.GenerateActionInGrid();
            }
            else
            {
                return this.GenerateActionOutsideGrid();
            }
        }

        #endregion

        #endregion

        #region IWebFormAction 

        /// <summary>
        /// Emits one assignment of the column header class for the action's variable. Each class is
        /// written as ThemeClass:&lt;class&gt;, joined by + !" " +, so classes "x" and "y" produce
        /// &amp;&lt;name&gt;.ColumnHeaderClass = ThemeClass:x + !" " + ThemeClass:y. Without the
        /// Responsive generator the class list stays empty.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string actionCode;
            List<string> cssClasses;
            string cssClassesString;

            actionCode = "&" + this.GetVariableNameFromId("Action");
            cssClasses = new List<string>();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                cssClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction((KBModel)this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            cssClassesString = string.Join(" + !\" \" + ", cssClasses.Select(x => "ThemeClass:" + x).ToArray());

            sb.AppendLine(actionCode + ".ColumnHeaderClass = " + cssClassesString);
        }

        /// <summary>
        /// Works like AppendColumnHeaderInitialization but assigns ColumnClass and appends rowClass
        /// after the responsive classes. For example, with a non-Responsive generator and rowClass
        /// "Odd", the line is &amp;&lt;name&gt;.ColumnClass = ThemeClass:Odd.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string actionCode;
            List<string> cssClasses;
            string cssClassesString;

            actionCode = "&" + this.GetVariableNameFromId("Action");
            cssClasses = new List<string>();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                cssClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction((KBModel)this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            // A null or empty rowClass adds nothing, so only the responsive classes are emitted.
            if (!string.IsNullOrEmpty(rowClass))
            {
                cssClasses.Add(rowClass);
            }
                
            cssClassesString = string.Join(" + !\" \" + ", cssClasses.Select(x => "ThemeClass:" + x).ToArray());

            sb.AppendLine(actionCode + ".ColumnClass = " + cssClassesString);
        }

        /// <summary>
        /// Button and Image are checked through their control name, and Text through its variable
        /// prefixed with "&amp;". Any other type throws NotImplementedException with the internal
        /// name in the message.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            switch (this.Type)
            {

                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
            }

            throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// Returns true when any of three things holds: the condition has non-empty data, security
        /// is enabled, or row selection is active and the action is set to show only when
        /// available. A null Condition counts as no condition.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            ConditionType condition = this.Condition;

            if (string.IsNullOrEmpty(condition == null ? null : condition.Data) == false ||
                HasSecurityEnabled == true ||
                (this.EffectiveRowSelection() != SelectGridRow_LayoutItemEnum.None && ShowActionOnlyIfAvailable == true)
                )
            {
                return true;
            }

            return false;
        }

        #endregion IWebFormAction

        #region Private Properties

        /// <summary>
        /// Follows how the action is rendered. Button is a control, and Text is a variable. Image
        /// is a variable inside a grid column list, where GetWebForm renders it as a grid variable,
        /// and a control elsewhere. Any other type throws.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                if (this.Type == ActionTypeEnum.Button)
                    return this.GetControlNameFromId("ActionControl");

                if (this.Type == ActionTypeEnum.Text)
                    return string.Format("&{0}", this.GetVariableNameFromId("Action"));

                if (this.Type == ActionTypeEnum.Image)
                {
                    if (this.Parent as GridColumnsNode != null)
                    {
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    }
                    else
                    {
                        return this.GetControlNameFromId("ActionControl");
                    }
                }

                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        /// <summary>
        /// The id passed to GetVariableNameFromId wherever this class builds the action's variable
        /// name.
        /// </summary>
        internal override string VariableInternalId { get { return "Action"; } }

        public override bool IsComboAction { get { return (base.Parent is ComboNode); } }

        #endregion Private Properties

        #region others

        /// <summary>
        /// Returns the owning grid in three cases: the action sits directly in a grid column list,
        /// it sits in a combo inside a grid column list, or it has a FreeStyleSection ancestor, in
        /// which case the section's grid is used. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                FreeStyleSectionNode freestyleSectionNode;
                if (base.Parent as GridColumnsNode != null)
                    return base.GetParent<BaseGridNode>();
                if (base.Parent as ComboNode != null && base.Parent.Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();
                freestyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freestyleSectionNode != null)
                    return freestyleSectionNode.GetParent<BaseGridNode>();
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Uses the same "ContainerTable" id that the ControlDef attribute on the class declares.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}

/*
 * Defines the designer node for a single action (Image, Text or Button) in a web panel form, and
 * turns it into form markup and generated code. Most properties decide their defaults, visibility
 * and validity from where the node sits: a grid's columns, an actions container inside or outside
 * a grid, a combo, or an attributes list. Defaults are filled from the parent actions container,
 * the layout object and the designer settings, and the four responsive flags default in a chain
 * from larger to smaller screens. Markup comes from two paths: GetWebForm, which uses the WebForm
 * helpers, and GetAbstractWebForm, which uses the WebLayoutHelper ones and adds responsive
 * classes. Each path has a grid-column shape, where images and texts become grid variables, and a
 * standalone shape. ControlName and VariableInternalId use the same "Action" and "ActionControl"
 * ids as the markup, so code that refers to the control matches what was emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Model;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Model.PropertyHelpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ContainerTable control declared here is the one that GetTableContainerControlName looks
    /// up by id, and its name is built from the action's InternalName.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.NONE, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize
    {
        /// <summary>
        /// The default comes from the "Type" case of GetDefaultValue, validity from IsValid, and
        /// visibility from IsVisibleProperty, which hides it when the parent is a combo.
        /// </summary>
        [BaseDesignerNodeValidResolver("OnParentChange"),BaseDesignerNodeDefaultValueResolver("OnParentChange"),BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Shown only when the parent is an AttributesNode; in every other placement the property
        /// stays hidden and keeps its declared default of true.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The getter reads the class under the explicit name "Theme". The default is computed by
        /// GetThemeDefaultValue from the current Type, and IsValid accepts any value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange"),BaseDesignerNodeValidResolver("Type"),BaseDesignerNodeDefaultValueResolver("Type")]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        /// <summary>
        /// A value of zero means no fixed width: the grid markup adds ColAutoResize and ColWidth
        /// only when this is above zero. The default comes from the designer settings'
        /// ImageActionColumnWidth, and the property is shown only for Image actions that sit
        /// directly in grid columns.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type"),BaseDesignerNodeDefaultValueResolver]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Shown only for actions in an ActionsNode that is not inside a grid; Position is its
        /// counterpart inside a grid, so at most one of the two is visible.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout"),DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>(); }
            set { SetPropertyValue(value); }
        }


        /// <summary>
        /// The allowed values come from GetValues, which reads the action regions that the active
        /// layout object offers.
        /// </summary>
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        
        /// <summary>
        /// The four responsive flags default in a chain: ExtraSmall follows Small, Small follows
        /// Medium, Medium follows Large, and Large defaults to true. For example, if only
        /// ShowInLarge is set to false, Medium, Small and ExtraSmall all default to false. They are
        /// shown only under the CLASIC generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }


        /// <summary>
        /// The default is read from the designer settings' ShowActionsOnlyIfAvailable. The property
        /// is shown only for actions in a grid's ActionsNode or in a combo inside one, and
        /// HasConditionalVisibility consults it as its last test.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange") , BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Only "Position" has a value list. The layout object is chosen by generator: CLASIC reads
        /// the ResponsiveLayoutObject, any other generator reads the LayoutObject. Both are fetched
        /// through LayoutObjectCache for the current model.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

                if (webForm.WebFormGenerator == WebFormGenerators_Enum.CLASIC)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region string serves as both the stored value and the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            else
            {
                return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// Returns true when this node supplies the default in value, and otherwise defers to the
        /// base class. The "Theme" case is the exception: a null default returns false without
        /// consulting the base.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // A grid column defaults to Text because Button is rejected there. Under an
                // ActionsNode the parent picks the type. The null check then turns both a null
                // answer from that parent and any other parent into Button.
                case "Type":
                    {
                        value = null;
                        if (Parent is GridColumnsNode)
                        {
                            value = ActionTypeEnum.Text;
                            return true;
                        }
                        if (Parent is ActionsNode)
                        {
                            value = (Parent as ActionsNode).GetDefaultActionType();
                        }
                        if (value == null)
                        {
                            value = ActionTypeEnum.Button;
                        }
                        return true;
                    }
                // Returning false when GetThemeDefaultValue yields null tells the caller there is
                // no default, instead of storing a null class.
                case "Theme":
                    value = GetThemeDefaultValue();
                    return value != null;

                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                // Only Image actions get a derived tooltip: the InternalName with a space inserted
                // at each lowercase-to-uppercase boundary. For example "DeleteRecord" becomes
                // "Delete Record", while "OpenURLView" becomes "Open URLView" because the pattern
                // needs a lowercase letter before the uppercase one. Other types get an empty
                // string.
                case "Tooltip":
                    {
                        if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        {
                            value = string.Empty;
                            return true;
                        }
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                // Both settings-based defaults are read fresh from the designer settings on each
                // call, not cached on the node.
                case "ShowActionOnlyIfAvailable":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ShowActionsOnlyIfAvailable;
                        return true;
                    }
                case "ImageColumnWidth":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ImageActionColumnWidth;
                        return true;
                    }
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// First asks an ActionsNode parent for the class its layout defines for the current Type.
        /// If that yields nothing, or the parent is something else, a fixed class is built against
        /// the model instead. Buttons get a generator-dependent class: non-CLASIC generators use
        /// "Button_Standard", and CLASIC uses a separate main-action class.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;

            if (this.Parent is ActionsNode)
            {
                ActionsNode parentActionNode = this.Parent as ActionsNode;

                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        value = parentActionNode.GetLayoutDefinedButtonClassValue();
                        break;

                    case ActionTypeEnum.Image:
                        value = parentActionNode.GetLayoutDefinedImageClassValue();
                        break;

                    case ActionTypeEnum.Text:
                        value = parentActionNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            if (value != null)
            {
                return value;
            }

            ActionTypeEnum type = (this.Type);

            switch (type)
            {
                case ActionTypeEnum.Text:
                    return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model, "Attribute");

                case ActionTypeEnum.Image:
                    return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model, "Image_Action");

                case ActionTypeEnum.Button:
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.CLASIC)
                    {
                        return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model, "Button_Standard");
                    }
                    return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model, "LanviRaButton_MainAction");
            }

            // Reached only for type values outside the three handled cases; the null makes the
            // "Theme" default report that there is none.
            return null;
        }

        /// <summary>
        /// Properties not handled here fall through to the base class. The conditions mirror where
        /// each property is actually used during generation.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    if (!(Parent is ActionsNode))
                    {
                        return false;
                    }
                    // Position applies only to actions in an ActionsNode whose own parent is a
                    // grid; Region, below, applies to the opposite case.
                    return Parent.Parent is BaseGridNode;
                case "Region":
                    if (!(Parent is ActionsNode))
                    {
                        return false;
                    }
                    return !(Parent.Parent is BaseGridNode);
                // An action inside a combo produces no markup of its own, so its Type, Theme and
                // ReturnOnClick are hidden.
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    return !(Parent is ComboNode);
                case "ShowActionOnlyIfAvailable":
                    {
                        if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        {
                            return true;
                        }
                        // A combo placed in a grid's actions container counts as a grid action
                        // here too, three levels up.
                        if (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
                        {
                            return true;
                        }
                        return false;
                    }
                case "ImageColumnWidth":
                    {
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        {
                            return false;
                        }
                        return Parent is GridColumnsNode;
                    }
                case "NoSkip":
                    {
                        return Parent is AttributesNode;
                    }
                case "ShowInSmall":
                        case "ShowInMedium":
                        case "ShowInLarge":
                        case "ShowInExtraSmall":
                    {
                        return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.CLASIC;
                    }

             }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Button is the only type rejected, and only in grid columns, which matches the exception
        /// both grid generators throw for buttons. Theme is always accepted.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value != ActionTypeEnum.Button)
                    {
                        return true;
                    }

                    if (Parent is GridColumnsNode)
                    {
                        return false;
                    }
                    return true;
                case "Theme":
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Prefers the user-given InternalName and falls back to the base caption when it is null
        /// or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }

                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Combo children yield an empty string. Grid columns emit Image or Text as grid variables,
        /// and a Button there throws. Outside grids, Image becomes a WebForm image control, Text a
        /// read-only variable, and Button a button. In every variant the event is the node's own
        /// "Event" name when EventType is Internal, and "Enter" otherwise.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string theme;
            Dictionary<string, object> optionsDictionary;

            if (this.Parent is ComboNode)
            {
                return sb.ToString();
            }

            if (this.Parent is GridColumnsNode)
            {
                optionsDictionary = new Dictionary<string, object>();
                ActionTypeEnum gridActionType = this.Type;

                switch (gridActionType)
                {
                    case ActionTypeEnum.Image:
                        {
                            // A positive width pins the column. For example, 40 gives
                            // ColAutoResize false and ColWidth 40, while 0 leaves both options
                            // out.
                            if (ImageColumnWidth > 0u)
                            {
                                optionsDictionary["ColAutoResize"] = false;
                                optionsDictionary["ColWidth"] = ImageColumnWidth;
                            }
                            optionsDictionary["eventGX"] = (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter");
                            optionsDictionary["ReturnOnClick"] = ReturnOnClick;

                            // The alt option is added only when AlternateText is set, so a null
                            // value never reaches the markup.
                            if (AlternateText != null)
                            {
                                optionsDictionary.Add("alt", AlternateText);
                            }

                            sb.Append(
                                WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, optionsDictionary)
                            );
                            break;
                        }
                    case ActionTypeEnum.Text:
                        {
                            optionsDictionary["eventGX"] = (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter");
                            optionsDictionary["ColReadOnly"] = true;
                            optionsDictionary["ReturnOnClick"] = ReturnOnClick;

                            sb.Append(
                                WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, optionsDictionary)
                            );
                            break;
                        }
                    // Buttons cannot be rendered as grid columns; IsValid already rejects this
                    // Type under GridColumnsNode, and this guards against stored values that
                    // bypassed it.
                    case ActionTypeEnum.Button:
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                }

                return sb.ToString();
            }

            ActionTypeEnum type = this.Type;

            switch (type)
            {
                case ActionTypeEnum.Image:
                    {
                        theme = Theme.ToString();

                        // The image title is the referenced KB object's key. It stays empty when
                        // there is no reference or the reference does not resolve to an Image.
                        KBObjectReference imageReminder = this.Image;
                        Jalnora.Genexus.Common.Objects.Image image = null;
                        string imageTitle = string.Empty;

                        if (imageReminder != null)
                        {
                            image = imageReminder.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                            if (image != null)
                            {
                                imageTitle = image.Key.ToString();
                            }
                        }

                        optionsDictionary = new Dictionary<string, object>();

                        if (AlternateText != null)
                        {
                            optionsDictionary.Add("alt", AlternateText);
                        }

                        sb.Append(
                            WebForm.Image(GetControlNameFromId("ActionControl"), theme, imageTitle,
                                (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter"),
                                Tooltip, optionsDictionary)
                        );
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // Unlike the Image and Button branches, the Text branch accepts a null
                        // Theme and emits an empty class.
                        theme = (Theme != null) ? Theme.ToString() : string.Empty;
                        optionsDictionary = new Dictionary<string, object>
                        {
                            { "eventGX", (this.EventType == EventType.Internal? GetEventNameFromId("Event") : "Enter") },
                            { "ReadOnly", true },
                        };
                        optionsDictionary.Add("title", Tooltip);

                        sb.Append(
                            WebForm.Variable(GetVariableNameFromId("Action"), theme, null, optionsDictionary)
                        );
                        break;
                    }
                case ActionTypeEnum.Button:
                    {
                        theme = Theme.ToString();
                        optionsDictionary = new Dictionary<string, object>();
                        optionsDictionary.Add("title", Tooltip);

                        sb.Append(
                            WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption,
                                (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter"),
                                optionsDictionary)
                        );
                        break;
                    }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the options for a grid-column action and emits a single SimpleGridVariable.
        /// Compared with the grid path of GetWebForm, it adds a ColumnClass made of the responsive
        /// column classes joined by spaces, and Text actions also pass their Visible value as
        /// ColVisible.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> dic = new Dictionary<string, object>();
            ActionTypeEnum type = this.Type;

            switch (type)
            {
                case ActionTypeEnum.Image:
                    {
                        if (ImageColumnWidth > 0u)
                        {
                            dic["ColAutoResize"] = false;
                            dic["ColWidth"] = ImageColumnWidth;
                        }
                        dic["eventGX"] = (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter");
                        dic["ReturnOnClick"] = ReturnOnClick;
                        dic["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction((this.FormDesignerPart.Model), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                        if (AlternateText != null)
                        {
                            dic.Add("alt", AlternateText);
                        }
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        dic["eventGX"] = (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter");
                        dic["ColReadOnly"] = true;
                        dic["ReturnOnClick"] = ReturnOnClick;
                        dic["ColVisible"] = Visible;
                        dic["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction((this.FormDesignerPart.Model), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                        break;
                    }
                case ActionTypeEnum.Button:
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                // Unknown types emit nothing and return an empty string, not null.
                default:
                    return sb.ToString();
            }

            sb.Append(
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "",
                 null, dic)
            );

            return sb.ToString();
        }

        /// <summary>
        /// Each branch appends one responsive class, computed from the four ShowIn flags, to the
        /// theme after a space. Image, Text and Button each use their own helper for this. Unknown
        /// types return null, unlike the empty string of the grid variant.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            ActionTypeEnum type = (this.Type);
            string theme = string.Empty;
            Jalnora.Genexus.Common.Objects.Image imageObject = null;
            string imageTitle = string.Empty;
            Dictionary<string, object> optionsDictionary;

            switch (type)
            {
                case ActionTypeEnum.Image:
                    {
                        theme = Theme.ToString();
                        theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        KBObjectReference imageReminder = Image;
                        if (imageReminder != null)
                        {
                            imageObject = imageReminder.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                            if (imageObject != null)
                            {
                                imageTitle = imageObject.Key.ToString();
                            }
                        }

                        // The outside-grid image carries the event only as the eventGX option,
                        // while GetWebForm passes it to WebForm.Image as a separate argument.
                        optionsDictionary = new Dictionary<string, object> 
                        { 
                            { "eventGX", (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter") }
                        };

                        optionsDictionary.Add("title", Tooltip);

                        if (AlternateText != null)
                        {
                            optionsDictionary.Add("alt", AlternateText);
                        }

                        return WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), theme, imageTitle, optionsDictionary);
                    }
                case ActionTypeEnum.Text:
                    {
                        theme = (Theme != null) ? Theme.ToString() : string.Empty;
                        theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        optionsDictionary = new Dictionary<string, object>
                        {
                            { "eventGX", (this.EventType == EventType.Internal? GetEventNameFromId("Event") : "Enter") },
                            { "ReadOnly", true }
                        };

                        optionsDictionary.Add("title", Tooltip);
                        // Text actions outside grids set labelPosition to "None", an option
                        // GetWebForm's Text branch does not set.
                        optionsDictionary["labelPosition"] = "None";

                        return WebLayoutHelper.Variable(GetVariableNameFromId("Action"), theme, "", null, optionsDictionary);
                    }
                case ActionTypeEnum.Button:
                    {
                        theme = Theme.ToString();

                        theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        optionsDictionary = new Dictionary<string, object>();
                        optionsDictionary.Add("title", Tooltip);

                        return WebLayoutHelper.Button(GetControlNameFromId("ActionControl"), theme, Caption,
                            (this.EventType == EventType.Internal ? GetEventNameFromId("Event") : "Enter"),
                            optionsDictionary);
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike GetWebForm, which returns an empty string for combo children, this path throws
        /// for them. Grid-column actions go to GenerateActionInGrid, and everything else to
        /// GenerateActionOutsideGrid.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            if (this.Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }
            return GenerateActionOutsideGrid();
        }
        
		/// <summary>
		/// Writes one generated assignment of the column header class. Each class is prefixed with
		/// "ThemeClass:" and the parts are chained with a quoted space. For example, classes a and
		/// b with variable V give: &amp;V.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b.
		/// Classes are computed only under CLASIC; other generators keep the empty list.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string controlName;
            List<string> classes;
            string hc;

            controlName = "&" + this.GetVariableNameFromId("Action");
            classes = new List<string>();

            switch ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator)
            {
                case WebFormGenerators_Enum.CLASIC:
                    classes = WebLayoutHelper.GetResponsiveColumnClassesForAction((this.FormDesignerPart.Model), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
            }

            hc = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine(controlName + ".ColumnHeaderClass = " + hc);
        }

        /// <summary>
        /// Builds the same joined expression as AppendColumnHeaderInitialization but assigns
        /// ColumnClass. A non-empty rowClass is added after the responsive classes, so it appears
        /// last in the chain.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlName;
            List<string> classes;

            controlName = "&" + this.GetVariableNameFromId("Action");
            classes = new List<string>();

            switch ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator)
            {
                case WebFormGenerators_Enum.CLASIC:
                    classes = WebLayoutHelper.GetResponsiveColumnClassesForAction((this.FormDesignerPart.Model), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                classes.Add(rowClass);
            }

            string classesCsv = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(controlName + ".ColumnClass = " + classesCsv);
        }

        /// <summary>
        /// Buttons and images are tested through their "ActionControl" control, and texts through
        /// the "&amp;"-prefixed variable, matching how each type is emitted. Any other type throws.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";

                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                    
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        /// <summary>
        /// The checks run in order. A non-empty appearance condition or enabled security makes the
        /// visibility conditional whatever the row selection. Otherwise, an effective row selection
        /// of NONE means no conditional visibility, and only then does ShowActionOnlyIfAvailable
        /// decide.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            ConditionType AppearanceCondition = this.Condition;

            if (AppearanceCondition != null && !string.IsNullOrEmpty(AppearanceCondition.Data))
            {
                return true;
            }

            if (this.HasSecurityEnabled)
            {
                return true;
            }

            if (this.EffectiveRowSelection() == RowSelectionTypes.NONE)
            {
                return false;
            }

            return ShowActionOnlyIfAvailable;
        }

        /// <summary>
        /// Texts, and images in grid columns, are emitted as variables and so are referenced with
        /// "&amp;" plus the variable name. Buttons and standalone images are controls named from
        /// VariableInternalId plus "Control", which is the same "ActionControl" id used when
        /// generating their markup.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId(VariableInternalId));

                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId(VariableInternalId));
                        }
                        else
                        {
                            return GetControlNameFromId(this.VariableInternalId + "Control");
                        }
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId(this.VariableInternalId + "Control");
                    default:
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(
                            string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));


                }
            }
        }

        /// <summary>
        /// This id must stay "Action": ControlName builds on it, and the markup generators use the
        /// literal ids "Action" and "ActionControl".
        /// </summary>
        internal override string VariableInternalId
        {
            get
            {
                return "Action";
            }
        }



        public override bool IsComboAction
        {
            get { return Parent is ComboNode; }
        }

		
		public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {				
				// Get the grid (in row) related with action
				if (this.Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();

				if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();

                // Outside grid columns, an action can still belong to a grid's rows through an
                // enclosing free-style section, found by an ancestor query; that section's grid is
                // returned, or null when there is none.
                FreeStyleSectionNode fsec = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (fsec != null) return fsec.GetParent<BaseGridNode>();
                return null;
            }
        }

        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}

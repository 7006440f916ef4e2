/*
 * Describes an action inside a web panel form designer: it exposes the action's editable
 * properties and turns them into form markup and generated code lines. Property accessors read and
 * write the shared base property bag by name. GetDefaultValue, IsVisibleProperty, IsValid and
 * GetValues answer the per-property questions that the resolver attributes route to them. Output
 * depends on the parent node: inside a combo no markup is produced, inside grid columns the action
 * becomes a grid variable column and buttons are rejected, and elsewhere it renders as a read-only
 * variable, an image or a button. The root web form's WebFormGenerator value chooses the layout
 * object, the fallback button theme and whether the responsive show flags apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Action;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.RichText;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Output;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LiveNodeResolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node is registered as "Action" and its caption is taken from InternalName. The
    /// ControlDef declares a wrapping table whose name embeds InternalName;
    /// GetTableContainerControlName resolves that table through the same "ContainerTable" id.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.ControlVisibility_Apply_To_Children, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
    {

        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The three resolvers are keyed on "OnParentChange", so validity, default and visibility
        /// are evaluated again when the node is moved. The default comes from the "Type" case of
        /// GetDefaultValue, and validity from IsValid.
        /// </summary>
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Declared default is true. IsVisibleProperty shows this property only when the parent is
        /// an AttributesNode.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// The default and validity resolvers are keyed on "Type", so the default theme is
        /// recomputed whenever the action type changes. The getter goes through GetClassType
        /// instead of the generic property read.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)this.GetClassType("Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visibility depends on Type, and the property is shown only for image actions whose
        /// parent is GridColumnsNode. The default comes from the designer settings. A value of 0
        /// leaves the column width alone, because the grid generators fix a width only when it is
        /// greater than zero.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        [BaseDesignerNodeVisibleResolverAttribute("Type")]
        [NodePropertyDefinition]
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
        /// Shown only for actions under an ActionsNode that is not inside a grid. Position covers
        /// the grid case, so at most one of the two is visible at a time.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        [NodePropertyDefinition]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The allowed values come from GetValues, which lists the regions of the active layout
        /// object. The property is visible only for actions under an ActionsNode whose parent is a
        /// grid.
        /// </summary>
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Hidden when the parent is a combo. The value is copied into the grid column settings for
        /// text and image actions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The four responsive flags form a default chain: ExtraSmall defaults to Small, Small to
        /// Medium, Medium to Large, and Large is declared true. If only ShowInLarge is set to
        /// false, the defaults of the three smaller sizes resolve to false as well.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }


        /// <summary>
        /// The default comes from the ShowActionsOnlyIfAvailable designer setting.
        /// HasConditionalVisibility reads this value only when the action has row selection.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies the list of choices for "Position" only. Any other property name gets an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject lo = null;
                WebFormNode webForm = (this.FormDesignerPart.RootElement as WebFormNode);
                // A nonzero WebFormGenerator reads the regions from LayoutObject, and zero reads
                // them from ResponsiveLayoutObject. In both cases the object is fetched through
                // LayoutObjectCache for the current model.
                if (webForm.WebFormGenerator != 0)
                {
                    lo = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    lo = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region name is used as both the stored value and the displayed text.
                return lo.AvailableActionsRegions.Select((string s) => { return new ValuesItem(s, s); });
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true when a default was produced. For "Theme" it returns whether the computed
        /// value is non-null. Names not listed here are passed to the base implementation, whose
        /// result is returned.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            switch (propertyName)
            {
                case "ShowInExtraSmall":
                    // The responsive defaults are read from the property bag passed in, so each
                    // one follows the current value of the next larger size.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    break;
                case "Theme":
                    // The theme default can be null for an unrecognised type, and in that case the
                    // method reports that no default exists.
                    value = GetThemeDefaultValue();
                    return value != null;
                case "Type":
                    value = null;
                    // Grid columns default to Text because IsValid rejects Button there and the
                    // grid generators throw for buttons.
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        break;
                    }
                    // An ActionsNode parent can supply its own default type. If it gives null, or
                    // the parent is some other node, Button is used.
                    if (this.Parent is ActionsNode)
                        value = (this.Parent as ActionsNode).GetDefaultActionType();
                    if (value == null)
                        value = ActionTypeEnum.Button;
                    break;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    break;
                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    break;
                case "Tooltip":
                    // For images, the default tooltip is InternalName with a space inserted
                    // wherever a lowercase letter is followed by an uppercase one. "DeleteRecord"
                    // becomes "Delete Record", while "XMLExport" stays unchanged because no
                    // lowercase letter precedes an uppercase one. Other types default to an empty
                    // string.
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
                    break;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    break;
                case "ImageColumnWidth":
                    // The image column width default is read from the WebPanelDesignerSettings of
                    // the form designer part.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    break;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
            return true;
        }

        /// <summary>
        /// Resolves the default theme in two stages. First an ActionsNode parent is asked for the
        /// class its layout defines for the current type. Only if that yields nothing does the
        /// method fall back to fixed class names per type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;
            ActionTypeEnum actionType;

            if (this.Parent is ActionsNode)
            {
                var action = this.Parent as ActionsNode;
                // Reading Type here may itself go through the Type default when no type has been
                // set.
                actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        value = action.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = action.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = action.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            // A non-null layout-defined class takes priority over the fixed names below.
            if (value != null)
            {
                return value;
            }

            actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    // The fallback class for a button differs between a nonzero and a zero
                    // WebFormGenerator.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != 0)
                    {
                        value = new ClassType(this.Model, "Button_Standard");
                    }
                    else
                    {
                        value = new ClassType(this.Model, "LanviRaButton_MainAction");
                    }
                    break;
                case ActionTypeEnum.Image:
                    value = new ClassType(this.Model, "Image_Action");
                    break;
                case ActionTypeEnum.Text:
                    // Text actions get a ClassType with an empty name. It is non-null, so
                    // GetDefaultValue still reports that a default exists.
                    value = new ClassType(this.Model, "");
                    break;
                default:
                    // Any other type has no theme default, which makes GetDefaultValue return
                    // false for "Theme".
                    value = null;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Visibility rules are keyed on the parent chain. Properties not listed here are decided
        /// by the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    // Region and Position both require an ActionsNode parent. Whether the
                    // grandparent is a BaseGridNode decides which one of the two appears.
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "ReturnOnClick":
                case "Theme":
                case "Type":
                    // Actions inside a combo hide these three properties.
                    return !(this.Parent is ComboNode);
                case "ShowActionOnlyIfAvailable":
                    // Covers two placements: an ActionsNode directly under a grid, and a combo
                    // inside an ActionsNode whose own parent is a grid.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                        return true;
                    if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
                        return this.Parent.Parent.Parent is BaseGridNode;
                    return false;
                case "ImageColumnWidth":
                    // Type is read from the property bag, so the check follows the value currently
                    // being edited.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The responsive flags are shown only when WebFormGenerator is zero, the same
                    // case in which responsive column classes are generated.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0;
                case "NoSkip":
                    return this.Parent is AttributesNode;
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Rejects a Button type under grid columns. Every theme value is accepted, and other
        /// properties defer to the base class.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    // The cast assumes the incoming value is an ActionTypeEnum.
                    var actionType = (ActionTypeEnum)value;
                    return !(actionType == ActionTypeEnum.Button && this.Parent is GridColumnsNode);
                case "Theme":
                    return true;
            }

            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Shows the InternalName when it is set and falls back to the base caption when it is null
        /// or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!String.IsNullOrEmpty(InternalName))
                    return InternalName;
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Builds the form markup in three branches. A combo parent gets an empty string, a
        /// grid-column parent gets a grid variable, and any other parent gets a variable, image or
        /// button, depending on Type.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();
            ActionTypeEnum actionType;
            string baseTheme;
            string eventName;
            Dictionary<string, object> variableSettings;

            if (this.Parent is ComboNode)
            {
                return sb.ToString();
            }

            // Under grid columns one settings dictionary holds the column options for whichever
            // case runs.
            if (this.Parent is GridColumnsNode)
            {
                variableSettings = new Dictionary<string, object>();
                actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // User events use the event name configured under the "Event" id, and
                        // every other event type is bound to "Enter". The same rule is repeated in
                        // each generator below.
                        variableSettings["eventGX"] = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                        variableSettings["ColReadOnly"] = true;
                        variableSettings["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, variableSettings));
                        break;
                    case ActionTypeEnum.Image:
                        // Only a positive width turns off auto-resize and fixes the column width.
                        // With 0 the column sizes itself.
                        if (ImageColumnWidth > 0)
                        {
                            variableSettings["ColAutoResize"] = false;
                            variableSettings["ColWidth"] = ImageColumnWidth;
                        }
                        variableSettings["eventGX"] = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                        variableSettings["ReturnOnClick"] = ReturnOnClick;
                        // The alt entry is added whenever AlternateText is not null, including
                        // when it is an empty string.
                        if (AlternateText != null)
                            variableSettings.Add("alt", AlternateText);
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, variableSettings));
                        break;
                    case ActionTypeEnum.Button:
                        // Button actions cannot be rendered as grid columns. The Type default and
                        // IsValid steer away from this case, but an explicit Button value still
                        // reaches this throw.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }

                return sb.ToString();
            }

            actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    // The text branch accepts a null Theme. The image and button branches call
                    // ToString on Theme directly.
                    baseTheme = (this.Theme == null ? String.Empty : this.Theme.ToString());
                    variableSettings = new Dictionary<string, object>();
                    variableSettings.Add("eventGX", (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter"));
                    variableSettings.Add("ReadOnly", true);
                    variableSettings.Add("title", Tooltip);
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), baseTheme, null, variableSettings));
                    break;
                case ActionTypeEnum.Image:
                    baseTheme = this.Theme.ToString();
                    Jalnora.Genexus.Common.Objects.Image image = null;
                    string imageReference = String.Empty;
                    // The image reference stays empty when no image is set or when the resolved
                    // object is not an Image.
                    if (this.Image != null)
                    {
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                        if (image != null)
                            imageReference = image.Key.ToString();
                    }
                    variableSettings = new Dictionary<string, object>();
                    if (AlternateText != null)
                        variableSettings.Add("alt", AlternateText);
                    eventName = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                    // Images are named through the "ActionControl" control id, whereas text
                    // actions use the "Action" variable id.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), baseTheme, imageReference, eventName, Tooltip, variableSettings));
                    break;
                case ActionTypeEnum.Button:
                    baseTheme = this.Theme.ToString();
                    Dictionary<string, object> buttonSettings = new Dictionary<string, object>();
                    buttonSettings.Add("title", Tooltip);
                    eventName = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                    // Caption is used as the button text, and Tooltip goes into the title setting.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), baseTheme, Caption, eventName, buttonSettings));
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Grid-column generator used by GetAbstractWebForm. Unlike GetWebForm, it adds responsive
        /// column classes, sets column visibility for text actions and appends a fixed text-action
        /// class to the theme.
        /// </summary>
        private string GenerateActionInGrid()
        {
            var sb = new StringBuilder();
            Dictionary<String, Object> parameters = new Dictionary<String, Object>();
            var actionType = this.Type;
            string baseTheme;
            var eventName = this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter";
            var ctrlName = this.GetVariableNameFromId("Action");

            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        parameters["ColAutoResize"] = false;
                        parameters["ColWidth"] = ImageColumnWidth;
                    }
                    parameters["eventGX"] = eventName;
                    parameters["ReturnOnClick"] = ReturnOnClick;
                    // The responsive column classes computed from the four show flags are joined
                    // into a single space-separated ColumnClass value.
                    parameters["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                        parameters.Add("alt", AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(ctrlName, this.Theme.ToString(), "", null, parameters));
                    break;
                case ActionTypeEnum.Text:
                    parameters["eventGX"] = eventName;
                    parameters["ColReadOnly"] = true;
                    parameters["ReturnOnClick"] = ReturnOnClick;
                    parameters["ColVisible"] = Visible;
                    parameters["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    // The theme, or an empty string when Theme is null, is combined with the fixed
                    // text-action class through UniqueWordList.AddUniqueWord.
                    baseTheme = UniqueWordList.AddUniqueWord(this.Theme == null ? String.Empty : this.Theme.ToString(), "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(ctrlName, baseTheme, "", null, parameters));
                    break;
                case ActionTypeEnum.Button:
                    // Buttons are rejected in grids here too, with the same message as GetWebForm.
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shared generator for actions outside grids. Each type appends its own responsive class
        /// to baseTheme after a space; if baseTheme is null, the concatenation treats it as empty
        /// and the result starts with a space. It returns null for any type it does not handle.
        /// </summary>
        public static String GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string imageReference = String.Empty;
            Dictionary<String, Object> variableSettings;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    // A theme of "Main" with responsive class "R" becomes "Main R". Images and
                    // buttons follow the same pattern with their own responsive class helpers.
                    baseTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    variableSettings = new Dictionary<String, Object>();
                    variableSettings.Add("eventGX", eventName);
                    variableSettings.Add("ReadOnly", true);
                    variableSettings.Add("title", tooltip);
                    // Text actions render with no label.
                    variableSettings["labelPosition"] = "None";

                    return WebLayoutHelper.Variable(variableName, baseTheme, "", null, variableSettings);
                case ActionTypeEnum.Image:
                    baseTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    // Without an image, an empty reference is passed to the image helper.
                    if (image != null)
                        imageReference = image.Key.ToString();
                    var imageSettings = new Dictionary<String, Object>();
                    imageSettings.Add("eventGX", eventName);
                    imageSettings.Add("title", tooltip);
                    if (alternateText != null)
                        imageSettings.Add("alt", alternateText);

                    return WebLayoutHelper.Image(controlName, baseTheme, imageReference, imageSettings);
                case ActionTypeEnum.Button:
                    baseTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    var buttonSettings = new Dictionary<string, object>();
                    // Buttons receive only the title setting, while caption and event are passed
                    // as separate arguments.
                    buttonSettings.Add("title", tooltip);

                    return WebLayoutHelper.Button(controlName, baseTheme, caption, eventName, buttonSettings);
                default:
                    break;
            }

            // Reached only for action types none of the cases handle.
            return null;
        }

        /// <summary>
        /// Gathers the inputs the static overload needs for the current type. Text actions are
        /// addressed by a variable name, images and buttons by a control name, and inputs not used
        /// by a type stay null.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Jalnora.Genexus.Common.Objects.Image image = null;
            ActionTypeEnum actionType;
            String controlName = null;
            String variableName = null;
            String baseTheme = null;
            String eventName = null;

            actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    // Text actions get the fixed text-action class here, the same way as in the
                    // grid generator.
                    baseTheme = UniqueWordList.AddUniqueWord(this.Theme == null ? String.Empty : this.Theme.ToString(), "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    eventName = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                    break;
                case ActionTypeEnum.Image:
                    if (this.Image != null)
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    eventName = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                    baseTheme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Button:
                    baseTheme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    eventName = (this.EventType == ActionEventTypeEnum.User ? this.GetEventNameFromId("Event") : "Enter");
                    break;
            }

            // Tooltip, AlternateText and the show flags are passed for every type, and the static
            // overload ignores the ones a type does not use.
            return GenerateActionOutsideGrid(this.Type, baseTheme, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
        }

        /// <summary>
        /// Unlike GetWebForm, which returns an empty string for a combo parent, this path throws
        /// for actions inside a combo.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            }

            // Any parent other than grid columns goes through the outside-grid generator.
            if (!(this.Parent is GridColumnsNode))
                return GenerateActionOutsideGrid();


            return GenerateActionInGrid();
        }

        /// <summary>
        /// Writes one generated-code line that sets the column header class of the action's
        /// variable. Responsive classes are added only when WebFormGenerator is zero.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string prefix;
            List<String> classes;
            string classExpression;
            prefix = "&" + this.GetVariableNameFromId("Action");

            //Columns header class
            classes = new List<String>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0)
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            // Each class becomes a ThemeClass reference, and the references are joined by a space
            // literal. Classes "a" and "b" produce `ThemeClass:a + !" " + ThemeClass:b`.
            classExpression = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(prefix + ".ColumnHeaderClass = " + classExpression);
        }

        /// <summary>
        /// Like the header version, but it assigns ColumnClass and places the given rowClass after
        /// the responsive classes.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string prefix;
            List<String> classes;
            string classExpression;
            prefix = "&" + this.GetVariableNameFromId("Action");

            classes = new List<String>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == 0)
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

            // A null or empty rowClass is skipped, so the line then carries only the responsive
            // classes.
            if (!String.IsNullOrEmpty(rowClass))
            {
                classes.Add(rowClass);
            }

            classExpression = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine(prefix + ".ColumnClass = " + classExpression);
        }


        /// <summary>
        /// Gets the check condition for the GX visibility property control.
        /// </summary>
        /// <returns>The check condition statement. For example "villagefan.Visible=True"</returns>
        public string GetVisibilityCheckCondition()
        {
            // Buttons and images are checked through their control name, and text actions through
            // their variable name prefixed with "&". Any other type throws.
            var type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
            }
            throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// Visibility is conditional when security is enabled or a non-empty condition exists.
        /// Otherwise it depends on row selection and on ShowActionOnlyIfAvailable.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (this.HasSecurityEnabled || !String.IsNullOrEmpty(this.Condition?.Data))
                return true;

            // Without row selection the action never counts as conditionally visible, even when
            // ShowActionOnlyIfAvailable is true.
            switch (this.EffectiveRowSelection())
            {
                case RowSelectionEnum.No:
                    return false;
                default:
                    return this.ShowActionOnlyIfAvailable;
            }
        }

        /// <summary>
        /// Mirrors how each type is rendered. An image inside grid columns is a grid variable and
        /// so gets the "&amp;" prefix, while other images and all buttons use the control name. Any
        /// other type throws.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                if (this.Type == ActionTypeEnum.Image)
                {
                    if (this.Parent is GridColumnsNode)
                    {
                        return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                    }
                    return this.GetControlNameFromId("ActionControl");
                }
                else if (this.Type == ActionTypeEnum.Text)
                {
                    return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                else if (this.Type == ActionTypeEnum.Button)
                {
                    return this.GetControlNameFromId("ActionControl");
                }
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        /// <summary>
        /// Returns the "Action" id that every GetVariableNameFromId call in this class uses.
        /// </summary>
        internal override string VariableInternalId
        {
            get
            {
                return "Action";
            }
        }

        /// <summary>
        /// True only when the direct parent is a combo.
        /// </summary>
        public override bool IsComboAction
        {
            get
            {
                return this.Parent is ComboNode;
            }
        }

        /// <summary>
        ///Get the grid if is in a row Grid Action...In other cases returns null
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Returns the enclosing grid for a direct grid-column action or for a combo inside
            // grid columns. Otherwise it uses the nearest FreeStyleSection ancestor's grid, and it
            // returns null when neither case applies.
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }

                // Searches the node's ancestors for a FreeStyleSection element; a null result
                // means the action is not inside one.
                FreeStyleSectionNode freeStyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyle != null)
                {
                    return freeStyle.GetParent<BaseGridNode>();
                }

                return null;
            }
        }

        /// <summary>
        /// Resolves the wrapping table declared by the ControlDef attribute on this class.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns a fixed help page id for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}

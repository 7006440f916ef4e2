/*
 * Represents one action in a web panel designer tree and turns it into generated form markup and
 * run-time code lines. The class has no fields: every property reads and writes the base property
 * bag by a string key. The property defaults, visibility and validity rules all depend on where
 * the node sits: in a grid's columns, in an actions group, in a combo, or in an attributes group.
 * Markup is built along two paths. GetWebForm uses the WebForm helpers, while GetAbstractWebForm
 * routes to GenerateActionInGrid or to the static GenerateActionOutsideGrid, which its instance
 * overload fills with names, theme and event taken from the node. Other methods emit assignment
 * lines for column header and cell classes, a visibility check and the control name, and these
 * depend on Type and on whether the parent is a grid columns node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerControls.ReferenceControls;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerControls.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the name Action with InternalName as its caption property. It also
    /// declares an optional container table control whose name template embeds InternalName, and
    /// GetTableContainerControlName resolves that name.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Optional, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues
    {
        /// <summary>
        /// Hands parent and form part to the base unchanged; nothing else is set up here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The default, visibility and validity of Type are re-resolved when the parent changes.
        /// GetDefaultValue picks the default from the parent kind, and IsValid rejects Button under
        /// grid columns.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Defaults to true, but IsVisibleProperty shows it only when the parent is an attributes
        /// node.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// The default and validity are re-resolved when Type changes, because GetThemeDefaultValue
        /// chooses a different class for each action type. The getter goes through GetClassType
        /// instead of a plain typed read.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Shown only for an action in an actions group that is not directly inside a grid. In the
        /// grid case Position is shown instead.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Visible only for Image actions in grid columns, so it is re-resolved on Type change. Its
        /// default comes from the designer settings, and only a value above zero fixes the
        /// generated column width.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// The allowed values come from GetValues, which lists the action regions of the form's
        /// layout object. It is visible only in an actions group directly inside a grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Hidden for actions inside a combo. For Text and Image actions in grid columns the value
        /// is copied into the grid variable's properties.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        [NodePropertyDefinition]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The four size flags chain their defaults downward: ExtraSmall defaults to Small, Small
        /// to Medium, Medium to Large, and Large to true. For example, setting only ShowInLarge to
        /// false makes Medium, Small and ExtraSmall false as well, as long as they are left at
        /// their defaults. All four are shown only under the ResponsiveNew generator.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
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
        /// The default is taken from the web panel designer settings in GetDefaultValue.
        /// HasConditionalVisibility falls back to this flag when no other rule decides.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        [NodePropertyDefinition]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies a list of choices only for Position; any other property name gets an empty
        /// sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObj;
                // The root element is used as a WebFormNode without a null check, so this path
                // expects the form root to be one.
                WebFormNode wb = FormDesignerPart.RootElement as WebFormNode;
                // Under ResponsiveNew the responsive layout object is used, and under any other
                // generator the classic one. Both are fetched from the cache by entity key and
                // model.
                if (wb.WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew)
                {
                    layoutObj = LayoutObjectCache.GetLayoutObject(wb.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObj = LayoutObjectCache.GetLayoutObject((((WebFormNode)(FormDesignerPart.RootElement)).LayoutObject).EntityKey, FormDesignerPart.Model);
                }

                // Each region name serves as both the stored value and the displayed text.
                return layoutObj.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            else
                return Enumerable.Empty<ValuesItem>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    {
                        value = null;
                        // Grid columns default to Text because IsValid rejects Button there. An
                        // actions group may supply its own default type, and a null from the
                        // group, or any other parent, falls back to Button.
                        if (Parent is GridColumnsNode)
                            value = ActionTypeEnum.Text;
                        else if (Parent is ActionsNode)
                            value = (Parent as ActionsNode).GetDefaultActionType();

                        if (value == null)
                            value = ActionTypeEnum.Button;
                        return true;
                    }
                case "Theme":
                    {
                        // Reports a default only when GetThemeDefaultValue found a class; a null
                        // result returns false.
                        value = GetThemeDefaultValue();
                        return value != null;
                    }
                case "ShowInExtraSmall":
                    {
                        // Reads the next larger size flag from the same bag. That flag may itself
                        // be a default, which is what makes the cascade run down to ExtraSmall.
                        value = properties.GetPropertyValue<bool>("ShowInSmall");
                        return true;
                    }
                case "ShowInSmall":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInMedium");
                        return true;
                    }
                case "ShowInMedium":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInLarge");
                        return true;
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        // Both this flag and ImageColumnWidth take their defaults from the shared
                        // designer settings, not from a value fixed in this class.
                        value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                        return true;
                    }
                case "ImageColumnWidth":
                {
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                }
                case "Tooltip":
                    // Image actions get a tooltip built from the internal name, with a space
                    // inserted at each lowercase-to-uppercase boundary. For example,
                    // DeleteSelected becomes Delete Selected. Other types default to an empty
                    // tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;

                    return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            object value = null;
            ActionTypeEnum type;

            if ((this.Parent is ActionsNode))
            {
                ActionsNode parent = this.Parent as ActionsNode;
                type = Type;
                switch (type)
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

            // A class supplied by the layout skips the fixed fallback entirely.
            if (value != null)
                return value;

            type = Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                    // Buttons choose their fallback class by generator: one class under
                    // ResponsiveNew, a different one under any other generator.
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew)
                        value = new ClassType(Model, "LanviRaButton_MainAction");
                    else
                        value = new ClassType(Model, "Button_Standard");
                    break;
                case ActionTypeEnum.Image:
                    value = new ClassType(Model, "Image_Action");
                    break;
                case ActionTypeEnum.Text:
                    // Text actions get a ClassType built from an empty name rather than null, so
                    // GetDefaultValue still reports a default for them.
                    value = new ClassType(Model, "");
                    break;
            }
            // A type outside the three cases leaves value null, and GetDefaultValue then returns
            // false.
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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
                    return Parent is AttributesNode;
                case "Region":
                    // Region needs an actions-group parent whose own parent is not a grid. It is
                    // the complement of Position below.
                    if (!(Parent is ActionsNode))
                        return false;
                    return !(Parent.Parent is BaseGridNode);
                case "ShowActionOnlyIfAvailable":
                    // True for an action directly in a grid's actions group. It is also true for
                    // an action in a combo when the combo sits in an actions group whose parent is
                    // a grid.
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        return true;
                    if (!(Parent is ComboNode) || !(Parent.Parent is ActionsNode))
                        return false;
                    return Parent.Parent.Parent is BaseGridNode;
                case "ImageColumnWidth":
                    // Type is read from the bag passed in, so a Type change that has not yet been
                    // stored already affects visibility.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") !=
                        ActionTypeEnum.Image)
                        return false;
                    return Parent is GridColumnsNode;
                case "Position":
                    if (!(Parent is ActionsNode))
                        return false;
                    return Parent.Parent is BaseGridNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The four responsive flags matter only under ResponsiveNew, which is also the
                    // only generator for which the header and cell class code includes their
                    // classes.
                    return
                        ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew);
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    return true;
                case "Type":
                    {
                        // value is unboxed as ActionTypeEnum, so it must hold that enum. Button is
                        // rejected only under grid columns, matching the generation paths that
                        // throw in that case.
                        if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                            return false;
                        return true;
                    }
                default:
                    break;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Uses InternalName as the caption and falls back to the base caption when it is null or
        /// empty.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : this.InternalName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            var sb = new StringBuilder();

            if (Parent is ComboNode)
                return sb.ToString();

            if (Parent is GridColumnsNode)
            {
                // Collects the column properties that WebForm.GridVariable receives together with
                // the theme and the Action variable name.
                var controlProperties = new Dictionary<string, object>();
                switch (Type)
                {
                    case ActionTypeEnum.Image:
                        // Only a positive width fixes the column. For example, 40 sets ColWidth to
                        // 40 and turns ColAutoResize off, while 0 leaves both keys out.
                        if (ImageColumnWidth > 0)
                        {
                            controlProperties["ColAutoResize"] = false;
                            controlProperties["ColWidth"] = ImageColumnWidth;
                        }
                        // The event is the node's own event name when EventType is Object, and
                        // Enter for any other event type. The same rule is repeated in every
                        // branch below.
                        controlProperties["eventGX"] = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                        controlProperties["ReturnOnClick"] = ReturnOnClick;
                        // The alt key is added only when AlternateText is not null, so a null
                        // alternate text adds no attribute.
                        if (AlternateText is not null)
                        {
                            controlProperties.Add("alt", AlternateText);
                        }
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, controlProperties));
                        break;
                    case ActionTypeEnum.Text:
                        controlProperties["eventGX"] = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                        controlProperties["ColReadOnly"] = true;
                        controlProperties["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, controlProperties));
                        break;
                    case ActionTypeEnum.Button:
                        // A button in grid columns throws WebPanelDesignerException, consistent
                        // with IsValid rejecting that combination.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                // A type outside the three cases leaves the builder empty, so the result is an
                // empty string.
                return sb.ToString();
            }

            string variableTheme;

            switch (Type)
            {
                case ActionTypeEnum.Image:
                    var image = string.Empty;
                    variableTheme = Theme.ToString();

                    Image webPanelImage = null;
                    // The image reference is resolved to an Image in the form's model. If the
                    // reference is absent or does not resolve to an Image, the image key stays
                    // empty.
                    if (Image != null)
                    {
                        webPanelImage = Image.GetKBObject(FormDesignerPart.Model) as Image;
                    }

                    if (webPanelImage != null)
                    {
                        image = webPanelImage.Key.ToString();
                    }

                    var properties = new Dictionary<string, object>();
                    if (AlternateText is not null)
                    {
                        properties.Add("alt", AlternateText);
                    }

                    // Image and Button use the control name built from the ActionControl id, while
                    // Text uses the variable name built from the Action id. ControlName follows
                    // the same split.
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), variableTheme, image,
                        (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter", Tooltip, properties));
                    break;
                case ActionTypeEnum.Button:
                    variableTheme = Theme.ToString();
                    var buttonProperties = new Dictionary<string, object>();
                    // The tooltip goes into the button's title property.
                    buttonProperties.Add("title", Tooltip);
                    sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), variableTheme, Caption,
                        (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter", buttonProperties));
                    break;
                case ActionTypeEnum.Text:
                {
                    // A null Theme gives an empty class name for Text actions.
                    variableTheme = (Theme is null) ? string.Empty : Theme.ToString();
                    var textProperties = new Dictionary<string, object>();
                    textProperties.Add("eventGX", (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter");
                    textProperties.Add("ReadOnly", true);
                    textProperties.Add("title", Tooltip);
                    // The read-only variable carries the event and the title, so the action
                    // renders through a variable rather than a button or image control.
                    sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), variableTheme, null, textProperties));
                    break;
                }
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionInGrid()
        {
            var sb = new StringBuilder();
            var properties = new Dictionary<string, object>();

            switch (Type)
            {
                case ActionTypeEnum.Text:
                    properties["eventGX"] = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                    properties["ColReadOnly"] = true;
                    properties["ReturnOnClick"] = ReturnOnClick;
                    // Only Text columns copy the node's Visible flag into ColVisible.
                    properties["ColVisible"] = Visible;
                    // The responsive classes for the four flags are joined with single spaces into
                    // one ColumnClass string. For example, classes A and B give "A B".
                    properties["ColumnClass"] =
                        string.Join(" ",
                            Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model,
                                ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    var _Theme = (Theme is null) ? string.Empty : Theme.ToString();
                    // UniqueWordList.AddUniqueWord combines the node's theme, or an empty string
                    // when Theme is null, with the fixed text-action class.
                    string variableTheme = UniqueWordList.AddUniqueWord(_Theme, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), variableTheme, string.Empty, null, properties));
                    break;
                case ActionTypeEnum.Image:
                    // The same positive-width rule as in GetWebForm: only a width above zero sets
                    // ColWidth and turns ColAutoResize off.
                    if (ImageColumnWidth > 0)
                    {
                        properties["ColAutoResize"] = false;
                        properties["ColWidth"] = ImageColumnWidth;
                    }
                    properties["eventGX"] = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                    properties["ReturnOnClick"] = ReturnOnClick;
                    properties["ColumnClass"] =
                        string.Join(" ",
                            Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model,
                                ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    if (AlternateText is not null)
                    {
                        properties.Add("alt", AlternateText);
                    }

                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, null, properties));
                    break;
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(
            ActionTypeEnum actionType,
            string baseTheme,
            Image image,
            string controlName,
            string variableName,
            string caption,
            string eventName,
            string tooltip,
            string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string variableTheme;
            string variableImage;

            // Button and Image use controlName while Text uses variableName, so a caller needs to
            // fill only the name its type reads.
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    variableTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> buttonProperties = new();
                    buttonProperties.Add("title", tooltip);
                    // The tooltip becomes the button's title, and eventName is passed directly as
                    // the button's event.
                    return WebLayoutHelper.Button(controlName, variableTheme, caption, eventName, buttonProperties);
                case ActionTypeEnum.Text:
                    variableTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> textInProperties = new();
                    textInProperties.Add("eventGX", eventName);
                    textInProperties.Add("ReadOnly", true);
                    textInProperties.Add("title", tooltip);
                    // Text actions are emitted with labelPosition set to None, along with the
                    // event, read-only flag and title.
                    textInProperties["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, variableTheme, string.Empty, null, textInProperties);
                case ActionTypeEnum.Image:
                    variableTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    variableImage = string.Empty;
                    // With no image the key passed on is empty, and the control is still
                    // generated.
                    if (image != null)
                    {
                        variableImage = image.Key.ToString();
                    }

                    Dictionary<string, object> allImageProperties = new();
                    allImageProperties.Add("eventGX", eventName);
                    allImageProperties.Add("title", tooltip);
                    if (alternateText is not null)
                    {
                        allImageProperties.Add("alt", alternateText);
                    }

                    return WebLayoutHelper.Image(controlName, variableTheme, variableImage,
                        allImageProperties);
            }
            // A type outside the three cases returns null rather than an empty string.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            Image webPanelImage = null;

            var _Theme = string.Empty;

            string variableTheme = null;
            string variableControlName = null;
            string variableActionName = null;
            string variableEvent = null;

            switch (Type)
            {
                case ActionTypeEnum.Text:
                    _Theme = (Theme is null) ? string.Empty : Theme.ToString();
                    // Text combines the theme with the fixed text-action class, as
                    // GenerateActionInGrid does.
                    variableTheme = UniqueWordList.AddUniqueWord(_Theme, "K2BT_TextAction");
                    variableActionName = GetVariableNameFromId("Action");
                    variableEvent = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                    {
                        // The image is resolved against the form's model. If it does not resolve
                        // to an Image, a null image is passed and the key becomes empty.
                        webPanelImage = Image.GetKBObject(FormDesignerPart.Model) as Image;
                    }
                    variableEvent = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                    variableTheme = Theme.ToString();
                    variableControlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Button:
                    variableTheme = Theme.ToString();
                    variableControlName = GetControlNameFromId("ActionControl");
                    variableEvent = (EventType == ActionEventType_Enum.Object) ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            // The four responsive flags are passed as stored or defaulted, so the cascade from
            // ShowInLarge applies here too.
            return GenerateActionOutsideGrid(
                Type,
                variableTheme,
                webPanelImage,
                variableControlName,
                variableActionName,
                Caption,
                variableEvent,
                Tooltip,
                AlternateText,
                ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is ComboNode)
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            if (Parent is GridColumnsNode)
            {
                var result = GenerateActionInGrid();
                return result;
            }
            var result2 = GenerateActionOutsideGrid();
            return result2;
        }

        /// <summary>
        /// Appends the initialization for this action as a column header property to the specified StringBuilder instance.
        /// </summary>
        /// <param name="sb">The StringBuilder instance the code will be appended to.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // The left-hand side is the Action variable prefixed with &, the same form ControlName
            // returns for Text.
            string actionTextVariable = "&" + GetVariableNameFromId("Action");
            string classes;

            var headerThemeClasses = new List<string>();
            // Outside ResponsiveNew the list stays empty, so the emitted line assigns an empty
            // right-hand side.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew)
            {
                headerThemeClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class is prefixed with ThemeClass: and the pieces are joined with + !" " +. For
            // example, classes A and B give ThemeClass:A + !" " + ThemeClass:B.
            classes = string.Join(" + !\" \" + ", headerThemeClasses.Select(s => "ThemeClass:" + s).ToArray());

            sb.AppendLine($"{actionTextVariable}.ColumnHeaderClass = {classes}");
        }

        /// <summary>
        /// Appends the code needed to apply conditional styles to the action cell dynamically, at run-time, using the rowClass parameter as the base class.
        /// </summary>
        /// <param name="sb">The StringBuilder instance the code will be appended to.</param>
        /// <param name="rowClass">A run-time, data-dependent base class that will apply to all conditional classes.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string actionTextVariable;
            List<string> cellThemeClasses;
            string classes;

            // Builds the same responsive list as the header code and then appends rowClass last.
            actionTextVariable = "&" + GetVariableNameFromId("Action");
            cellThemeClasses = new List<string>();
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveNew)
            {
                cellThemeClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // An empty or null rowClass adds nothing. Otherwise it also gets the ThemeClass:
            // prefix, so responsive class A plus rowClass R give ThemeClass:A + !" " +
            // ThemeClass:R.
            if (!string.IsNullOrEmpty(rowClass))
            {
                cellThemeClasses.Add(rowClass);
            }

            classes = string.Join(" + !\" \" + ", cellThemeClasses.Select(s => "ThemeClass:" + s).ToArray());
            
            sb.AppendLine($"{actionTextVariable}.ColumnClass = {classes}");
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // Image and Button test the control's Visible, and Text tests the &-prefixed variable.
            // Any other type throws with a message naming InternalName.
            switch (Type)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
            }

            throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // The checks run in order. A non-empty condition or enabled security means true.
            // Otherwise row-only selection means false, and in all remaining cases the
            // ShowActionOnlyIfAvailable flag decides. For example, with no condition, no security
            // and row-only selection, the result is false even if the flag is set.
            if ((Condition is not null) && !string.IsNullOrEmpty(Condition.Data))
            {
                return true;
            }

            if (HasSecurityEnabled)
                return true;

            if (EffectiveRowSelection() == ActionRowSelection_Enum.ActionsRowSelection_RowOnly)
            {
                return false;
            }

            return ShowActionOnlyIfAvailable;
        }

        internal override string ControlName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Button always uses the control name and Text always uses the &-prefixed
                // variable. Image depends on placement: the variable inside grid columns, since it
                // is generated as a grid variable there, and the control elsewhere.
                if (Type == ActionTypeEnum.Button)
                {
                    return GetControlNameFromId("ActionControl");
                }
                if (Type == ActionTypeEnum.Text)
                {
                    return "&" + GetVariableNameFromId("Action");
                }
                if (Type == ActionTypeEnum.Image)
                {
                    if (Parent is GridColumnsNode)
                        return "&" + GetVariableNameFromId("Action");
                    return GetControlNameFromId("ActionControl");
                }

                // A type outside the three cases throws, with the type in the message.
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
            }
        }

        /// <summary>
        /// Matches the Action id passed to GetVariableNameFromId throughout this class.
        /// </summary>
        internal override string VariableInternalId => "Action";

        public override bool IsComboAction
        {
            // True only when the direct parent is a combo; a combo further up the tree does not
            // count.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Parent is ComboNode; }
        }

        // Returns the parent grid when the action is in a grid row: in the grid's columns, in a combo within them, or in a free style section of the grid
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A combo counts only when it sits directly in grid columns.
                if (Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();

                if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();

                // When neither column case applies, the nearest FreeStyleSection ancestor is
                // looked up, and the grid enclosing it is returned. Null is returned when there is
                // no such ancestor.
                var freestyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

                if (freestyleSection is null)
                {
                    return null;
                }

                return freestyleSection.GetParent<BaseGridNode>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Uses the ContainerTable id declared by the ControlDef attribute on the class.
            return GetControlNameFromId("ContainerTable");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 19952;
        }
    }
}

/*
 * Defines the designer node for a single web panel action, which can be a button, an image or a
 * text link. Its properties live in the node's property bag. The GetDefaultValue,
 * IsVisibleProperty and IsValid overrides supply defaults, hide fields and reject values, mostly
 * according to the parent node's kind: grid columns, an actions container, or an action group,
 * together with the grandparent grid. GetWebForm and GetAbstractWebForm turn the same settings
 * into markup. The abstract path sends grid-column actions to GenerateActionInGrid and the others
 * to GenerateActionOutsideGrid, and it refuses actions inside a group. Helper methods also emit
 * event-code lines for column classes and visibility checks.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef declares a persistent container table named from the InternalName, which
    /// GetTableContainerControlName later resolves through the "ContainerTable" id. Most behaviour
    /// below branches on which kind of node Parent is, so moving an action to another parent
    /// changes its defaults, its visible fields and its generated markup.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.Persistent, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
    {
        /// <summary>
        /// All state is kept by the base node through the parent and the designer part; the
        /// constructor adds nothing of its own.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        /// <summary>
        /// The default for Type comes from GetDefaultValue: Text under grid columns, the
        /// ActionsNode's own default under an actions container, and Button otherwise. IsValid
        /// rejects Button under grid columns, because both grid generators throw for that type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Unlike the other properties, this value is read and written through the shared
        /// ElementRelativePositionProperty definition on Attributes rather than by a named bag
        /// entry. InternalValidateData uses the same definition to raise its warning.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// The default depends on Type through GetThemeDefaultValue, which is why the default and
        /// valid resolvers are keyed on "Type". The getter goes through GetClassType rather than
        /// GetPropertyValue, and several generators call ToString on the result.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The default is the designer settings' ImageActionColumnWidth. The property is shown only
        /// for Image actions placed directly in grid columns. A value of 0 leaves the column
        /// auto-sized during generation; any positive value fixes the width.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("Type")]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Shown only for an action under an ActionsNode that does not sit inside a grid. Position
        /// plays this role in the grid case.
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
        /// The list of choices comes from GetValues, which reads the layout object's available
        /// action regions. Choosing "Downloads Section" for a button in a grid's actions container
        /// switches its default theme to the export action's button class.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver()]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Defaults to "Never" and is shown only in grid columns. Any other choice hides the four
        /// ShowIn flags there, and the value is passed into the responsive column classes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver()]
        [Category("Layout")]
        public string MoveToOverflowMenu
        {
            get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { SetPropertyValue("MoveToOverflowMenu", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The defaults form a chain: ExtraSmall copies Small, Small copies Medium, Medium copies
        /// Large, and Large defaults to true. For example, with only ShowInLarge set to false, all
        /// four resolve to false. With only ShowInMedium set to false, Medium, Small and ExtraSmall
        /// are false and Large stays true.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// This is the top of the default chain; it is the only ShowIn flag with a fixed default,
        /// and the smaller breakpoints inherit from it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// The default is taken from the designer settings. The property is shown for actions in a
        /// grid's actions container, or in an action group inside one. HasConditionalVisibility
        /// returns it once the condition, security and row-selection checks have not decided.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies the choice lists for the two string properties that carry a values resolver.
        /// Any other property name gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layoutObject = null;
                    // The root element is read as a WebFormNode. Its generator decides whether the
                    // responsive or the regular layout object is consulted, so the available
                    // Position values change with the chosen generator.
                    WebFormNode webPanel = FormDesignerPart.RootElement as WebFormNode;
                    if (webPanel.WebFormGenerator == WebFormGenerators_Enum.vBootstrap3Responsive)
                        layoutObject = LayoutObjectCache.GetLayoutObject(webPanel.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    else
                        layoutObject = LayoutObjectCache.GetLayoutObject(webPanel.LayoutObject.EntityKey, FormDesignerPart.Model);
                    return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                case "MoveToOverflowMenu":
                    return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true when this node supplies a default for the property. Names not handled here
        /// fall through to the base implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Tooltip":
                    value = string.Empty;
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // For Image actions the tooltip is built by inserting a space wherever a
                        // lowercase letter is followed by an uppercase one. "ExportToPdf" becomes
                        // "Export To Pdf", while consecutive capitals such as "PDFExport" stay
                        // unchanged. Other types get an empty tooltip.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                case "Type":
                    value = null;
                    // Grid columns force Text. An ActionsNode parent may supply its own default,
                    // and if that yields null, or the parent is of any other kind, Button is used.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                    }
                    else if (Parent is ActionsNode)
                    {
                        value = (Parent as ActionsNode).GetDefaultActionType();
                    }
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                case "Theme":
                    // Returning false when no theme can be derived tells the caller that no
                    // default exists, rather than offering a null class.
                    value = GetThemeDefaultValue();
                    return value != null;
                case "ImageColumnWidth":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;

                case "ShowActionOnlyIfAvailable":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;

                case "MoveToOverflowMenu":
                    // Matches the "Never" comparison in IsVisibleProperty, so new actions in a
                    // grid show their ShowIn flags until an overflow choice is made.
                    value = "Never";
                    return true;
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        /// <summary>
        /// The layout-defined class from an ActionsNode parent, chosen by Type, takes priority.
        /// Only when that is null does the method fall back to fixed classes chosen by the
        /// effective action type. If neither step matches, it returns null, and the Theme default
        /// is then reported as absent.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;

            if (Parent is ActionsNode)
            {
                ActionsNode actionsNode = Parent as ActionsNode;
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        value = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                }
            }
            if (value != null)
            {
                return value;
            }

            ActionTypeEnum actionType = GetEffectiveActionType();

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    // A button in a grid's actions container placed in the downloads section
                    // borrows the export standard action's button class. A ClassType with a null
                    // name is built when no export action exists.
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
                    {
                        IStandardAction exportAction = GlobalSettings.GetExportStandardAction(Model);
                        value = new ClassType(Model, exportAction == null ? null : exportAction.ButtonClass);
                    }
                    else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.vBootstrap3Responsive)
                    {
                        value = new ClassType(Model, "LanviRaButton_MainAction");
                    }
                    else
                    {
                        value = new ClassType(Model, "Button_Standard");
                    }
                    break;
                case ActionTypeEnum.Image:
                    value = new ClassType(Model, "Image_Action");
                    break;
                case ActionTypeEnum.Text:
                    // Text actions default to a ClassType with an empty name rather than null, so
                    // the Theme default still counts as present.
                    value = new ClassType(Model, "");
                    break;
            }
            return value;
        }

        /// <summary>
        /// Property visibility follows the node's position in the tree. Properties not listed here
        /// are delegated to the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ImageColumnWidth":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        return false;
                    }
                    // Image column width matters only where a grid column is generated, so it
                    // needs both an Image type and a grid-columns parent.
                    return Parent is GridColumnsNode;
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // Inside an action group these three are not shown. GetWebForm also emits
                    // nothing there, and GetAbstractWebForm throws for such actions.
                    return !(Parent is ActionGroupNode);
                case "MoveToOverflowMenu":
                    return Parent is GridColumnsNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The breakpoint flags apply only to the responsive generator. In grid columns
                    // they are further hidden once MoveToOverflowMenu is anything but "Never".
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.vBootstrap3Responsive)
                    {
                        return false;
                    }
                    if (Parent is GridColumnsNode)
                    {
                        return MoveToOverflowMenu == "Never";
                    }
                    return true;
                case "Region":
                    // Region and Position are mutually exclusive under an ActionsNode: Region is
                    // shown outside a grid and Position inside one. Under any other parent, both
                    // are hidden.
                    if (!(Parent is ActionsNode))
                    {
                        return false;
                    }
                    return !(Parent.Parent is BaseGridNode);
                case "Position":
                    if (!(Parent is ActionsNode))
                    {
                        return false;
                    }
                    return Parent.Parent is BaseGridNode;
                case "ShowActionOnlyIfAvailable":
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }
                    // Besides direct membership in a grid's actions container, an action group
                    // whose parent is such a container also qualifies, which is checked three
                    // levels up.
                    if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
                    {
                        return Parent.Parent.Parent is BaseGridNode;
                    }
                    return false;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    // Button is the only value refused, and only under grid columns. The cast
                    // assumes that the value passed for "Type" is an ActionTypeEnum.
                    if (((ActionTypeEnum)value == ActionTypeEnum.Button) && (Parent is GridColumnsNode))
                    {
                        return false;
                    }
                    return true;
                case "Theme":
                    return true;
                default:
                    return base.IsValid(propertyName, propertyBag, value);
            }

        }

        /// <summary>
        /// Validation only adds the element-relative-position warning to the output. It returns
        /// true in every case, so the node is never marked invalid here.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        #region IWebFormAction Members

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption while no InternalName has been entered.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        string IWebFormAction.Id
        {
            // The interface id exposes Name, while GetName at the end of the class returns
            // InternalName.
            get { return Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            // Every action node reports itself as generated, whatever its parent.
            get { return true; }
        }

        /// <summary>
        /// Builds the markup for the classic web form. Actions inside a group contribute an empty
        /// string. Grid-column actions become grid variables, and other actions become a variable,
        /// an image or a button according to Type.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            var html = new StringBuilder();
            if (Parent is ActionGroupNode)
            {
                return html.ToString();
            }

            // Only the Regular event type uses the node's named event; every other event type
            // binds to "Enter". The same rule is repeated in each generator below.
            var eventType = EventType == EventTypeEnum.Regular ? GetEventNameFromId("Event") : "Enter";

            if (Parent is GridColumnsNode)
            {
                var gridParms = new Dictionary<string, object>();
                switch (Type)
                {
                    case ActionTypeEnum.Text:
                        gridParms["eventGX"] = eventType;
                        gridParms["ColReadOnly"] = true;
                        gridParms["ReturnOnClick"] = ReturnOnClick;
                        html.Append(Jalnora.Elderen.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridParms));
                        break;

                    case ActionTypeEnum.Image:
                        // A width of 0 keeps the column auto-resizing. A width of 40, for example,
                        // sets ColAutoResize to false and ColWidth to 40.
                        if (ImageColumnWidth > 0)
                        {
                            gridParms["ColAutoResize"] = false;
                            gridParms["ColWidth"] = ImageColumnWidth;
                        }
                        gridParms["eventGX"] = eventType;
                        gridParms["ReturnOnClick"] = ReturnOnClick;
                        if (AlternateText != null)
                            gridParms.Add("alt", AlternateText);
                        html.Append(Jalnora.Elderen.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridParms));
                        break;

                    case ActionTypeEnum.Button:
                        // Button actions cannot be generated inside grid columns. IsValid keeps
                        // users from choosing that type there, and this throw stops generation if
                        // the type is still Button.
                        throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                return html.ToString();
            }

            string themeValue;
            switch (Type)
            {
                case ActionTypeEnum.Text:
                    // Only the Text branch guards against a null Theme; it emits an empty class in
                    // that case.
                    themeValue = Theme != null ? Theme.ToString() : string.Empty;
                    var textParms = new Dictionary<string, object>();
                    textParms.Add("eventGX", eventType);
                    textParms.Add("ReadOnly", true);
                    textParms.Add("title", Tooltip);
                    html.Append(Jalnora.Elderen.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), themeValue, null, textParms));
                    break;

                case ActionTypeEnum.Image:
                    themeValue = Theme.ToString();
                    string style = string.Empty;
                    // The style passed to the image is the key of the referenced image object. It
                    // stays empty when no image is set or the resolved object is not an Image.
                    if (Image != null)
                    {
                        var image = Image.GetKBObject(FormDesignerPart.Model) as Elderen.Common.Objects.Image;
                        if (image != null)
                            style = image.Key.ToString();
                    }
                    var imgParms = new Dictionary<string, object>();
                    if (AlternateText != null)
                        imgParms.Add("alt", AlternateText);
                    html.Append(Jalnora.Elderen.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), themeValue, style, eventType, Tooltip, imgParms));
                    break;

                case ActionTypeEnum.Button:
                    themeValue = Theme.ToString();
                    var btnParms = new Dictionary<string, object>();
                    btnParms.Add("title", Tooltip);
                    html.Append(Jalnora.Elderen.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), themeValue, Caption, eventType, btnParms));
                    break;
            }
            return html.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members
        /// <summary>
        /// Builds the abstract markup for a grid-column action. It uses the effective action type
        /// rather than Type, and it adds the column class computed by GetColumnClassListForAction.
        /// Text columns also carry the node's Visible value as ColVisible.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            var html = new StringBuilder();
            var parms = new Dictionary<string, object>();
            CssClasses themeInGrid = GetColumnClassListForAction();
            string eventType = EventType == EventTypeEnum.Regular ? GetEventNameFromId("Event") : "Enter";

            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Text:
                    parms["eventGX"] = eventType;
                    parms["ColReadOnly"] = true;
                    parms["ReturnOnClick"] = ReturnOnClick;
                    parms["ColVisible"] = Visible;
                    parms["ColumnClass"] = themeInGrid.GetValueForWebFormProperty();
                    string themeValue = Theme != null ? Theme.ToString() : string.Empty;
                    // The text-action class is combined with the theme through AddUniqueWord.
                    // GenerateActionOutsideGrid builds text actions the same way, so text actions
                    // carry that class both in and out of grids.
                    string textClass = UniqueWordList.AddUniqueWord(themeValue, "K2BT_TextAction");
                    html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), textClass, string.Empty, null, parms));
                    break;

                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        parms["ColAutoResize"] = false;
                        parms["ColWidth"] = ImageColumnWidth;
                    }
                    parms["eventGX"] = eventType;
                    parms["ReturnOnClick"] = ReturnOnClick;
                    parms["ColumnClass"] = themeInGrid.GetValueForWebFormProperty();
                    if (AlternateText != null)
                        parms.Add("alt", AlternateText);
                    html.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, null, parms));
                    break;

                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            return html.ToString();
        }

        /// <summary>
        /// Inside an action group, the column is hidden and marked with the group's own
        /// action-column class. The row-hover class is added only when the general settings' grid
        /// actions visibility is OnMouseOver. Otherwise the classes come from the overflow choice
        /// and the four breakpoint flags.
        /// </summary>
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses responsiveClassesForAction;
            if (Parent is ActionGroupNode)
            {
                responsiveClassesForAction = new CssClasses();
                responsiveClassesForAction.AddClass("K2BT_InvisibleColumn");
                responsiveClassesForAction.AddClass("ActionColumn");
                responsiveClassesForAction.AddClass((Parent as ActionGroupNode).GetGridActionColumnClass());
                if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnMouseOver)
                {
                    responsiveClassesForAction.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                responsiveClassesForAction = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            return responsiveClassesForAction;
        }

        /// <summary>
        /// Appends a responsive class that depends on the type to the given base theme, then builds
        /// the markup. Text uses variableName, and Image and Button use controlName. Only Image
        /// uses image and alternateText, and only Button uses caption. An action type with no case
        /// returns null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Elderen.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string themeValue;
            var parms = new Dictionary<string, object>();

            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    parms.Add("eventGX", eventName);
                    parms.Add("ReadOnly", true);
                    parms.Add("title", tooltip);
                    // The text variable is emitted with no label.
                    parms["labelPosition"] = "None";
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, themeValue, string.Empty, null, parms);

                case ActionTypeEnum.Image:
                    themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    string style = string.Empty;
                    if (image != null)
                        style = image.Key.ToString();
                    parms.Add("eventGX", eventName);
                    parms.Add("title", tooltip);
                    if (alternateText != null)
                        parms.Add("alt", alternateText);
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, themeValue, style, parms);

                case ActionTypeEnum.Button:
                    themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    parms.Add("title", tooltip);
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, themeValue, caption, eventName, parms);
            }
            return null;
        }

        /// <summary>
        /// Fills in only the values the chosen Type needs and leaves the others null, then hands
        /// everything to the static overload. For a Text action, for example, controlName stays
        /// null and only variableName is set.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Elderen.Common.Objects.Image image = null;
            string baseTheme, controlName, variableName, eventType;
            baseTheme = controlName = variableName = eventType = null;

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    baseTheme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventType = EventType == EventTypeEnum.Regular ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                    {
                        image = Image.GetKBObject(FormDesignerPart.Model) as Elderen.Common.Objects.Image;
                    }
                    eventType = EventType == EventTypeEnum.Regular ? GetEventNameFromId("Event") : "Enter";
                    baseTheme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    // Text actions tolerate a null Theme, which becomes an empty base before the
                    // text-action class is added.
                    string themeValue = Theme != null ? Theme.ToString() : string.Empty;
                    baseTheme = UniqueWordList.AddUniqueWord(themeValue, "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventType = EventType == EventTypeEnum.Regular ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            return GenerateActionOutsideGrid(Type, baseTheme, image, controlName, variableName, Caption, eventType, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Chooses between the in-grid and outside-grid generators by the parent's kind. Actions in
        /// a group cannot be generated on their own, which matches IsComboAction.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (!(Parent is ActionGroupNode))
            {
                if (!(Parent is GridColumnsNode))
                {
                    return GenerateActionOutsideGrid();
                }
                else
                {
                    return GenerateActionInGrid();
                }
            }
            else
            {
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
        }

        /// <summary>
        /// Appends an event-code line of the form "&amp;&lt;variable&gt;.ColumnHeaderClass =
        /// &lt;classes&gt;". The responsive column classes are used only under the responsive
        /// generator; otherwise the list stays empty.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string task = "&" + GetVariableNameFromId("Action");
            CssClasses resposiveClassesForAction = new CssClasses();

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.vBootstrap3Responsive)
            {
                resposiveClassesForAction = GetColumnClassListForAction();
            }
            string cssClass = resposiveClassesForAction.GetValueForEventCodeAssignment();
            sb.AppendLine(task + ".ColumnHeaderClass = " + cssClass);
        }
        /// <summary>
        /// Works like AppendColumnHeaderInitialization but assigns ColumnClass. A non-empty
        /// rowClass is added to the class list, even when the list is otherwise empty because a
        /// non-responsive generator is in use.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string task = "&" + GetVariableNameFromId("Action");
            CssClasses resposiveClassesForAction = new CssClasses();

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.vBootstrap3Responsive)
            {
                resposiveClassesForAction = GetColumnClassListForAction();
            }
            if (!string.IsNullOrEmpty(rowClass))
            {
                resposiveClassesForAction.AddClass(rowClass);
            }
            string cssClass = resposiveClassesForAction.GetValueForEventCodeAssignment();
            sb.AppendLine(task + ".ColumnClass = " + cssClass);
        }
        /// <summary>
        /// Builds the event-code condition for checking visibility. It goes by Type: Button and
        /// Image test the action control and Text tests the "&amp;"-prefixed variable. Any other
        /// type throws.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = Type;
            switch (actionType)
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
        /// The checks run in order. A condition text or enabled security always makes visibility
        /// conditional. Otherwise, no row selection means it is not conditional, and any other row
        /// selection defers to ShowActionOnlyIfAvailable.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
            {
                return true;
            }
            if (HasSecurityEnabled)
            {
                return true;
            }
            if (EffectiveRowSelection() == WebPanelBase.RowSelectionMethod.None)
            {
                return false;
            }
            return ShowActionOnlyIfAvailable;
        }
        #endregion

        #region IAbstractActionGenerator

        /// <summary>
        /// Name of the control or variable on the web form
        /// </summary>
        internal override string ControlName
        {
            // Buttons always use the action control and text actions always use the "&"-prefixed
            // variable. Images use the variable in grid columns and the control elsewhere,
            // matching what GenerateActionInGrid and GenerateActionOutsideGrid emit. Any other
            // effective type throws.
            get
            {
                ActionTypeEnum actionType = GetEffectiveActionType();

                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        else
                        {
                            return GetControlNameFromId("ActionControl");
                        }
                }

                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, Type));
            }
        }

        internal override string VariableInternalId
        {
            get
            {
                // This id matches the "Action" id passed to GetVariableNameFromId throughout the
                // generators.
                return "Action";
            }
        }

        public override bool IsComboAction
        {
            get
            {
                // True exactly when the parent is an action group. The same condition makes
                // GetAbstractWebForm throw and GetWebForm emit nothing.
                return Parent is ActionGroupNode;
            }
        }
        #endregion

        #region GridAction members

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Returns the owning grid when the action is a row action: directly in grid columns,
            // in an action group inside grid columns, or anywhere below a free-style section. In
            // every other case it returns null.
            get
            {
                if (this.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                // Free-style sections are found through an ancestor query, so they may sit at any
                // depth above the action, not only directly above it.
                FreeStyleSectionNode freestyleSectionParent = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freestyleSectionParent != null)
                {
                    return freestyleSectionParent.GetParent<BaseGridNode>();
                }
                return null;
            }
        }


        #endregion

        #region IBaseActionNode methods

        public override string GetTableContainerControlName()
        {
            // Resolves the container table that the class-level ControlDef declares under the
            // "ContainerTable" id.
            return GetControlNameFromId("ContainerTable");
        }

        #endregion

        public override int GetHelpPageId()
        {
            // Returns a constant; no property of the node affects the result.
            return 19952;
        }

        public string GetName()
        {
            // Returns InternalName, which can differ from Name, the value exposed as the
            // IWebFormAction id.
            return InternalName;
        }
    }
}

/*
 * Models one action in a web-panel designer tree and turns its settings into web-form markup,
 * choosing the output from its parent node. Under a grid-columns node it becomes a grid variable
 * column (image or text; a button throws). Under an action group it produces nothing, or throws
 * when abstract markup is requested. Anywhere else it renders a button, an image or a read-only
 * text variable. Property defaults, visibility and validity are answered by property name in
 * GetDefaultValue, IsVisibleProperty and IsValid, mostly from the parent's type and from whether
 * the root web form uses the Responsive generator. The four ShowIn flags, MoveToOverflowMenu and
 * the action-group parent feed the CSS column classes used both in layout markup and in generated
 * event code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "ContainerTable" id in this control definition is the same id that
    /// GetTableContainerControlName passes to GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Html, ControlVisibilityType_Enum.ByNameConvention, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues
    {
        /// <summary>
        /// Parent and FormDesignerPart are handed to the base node, and most resolvers below branch
        /// on the type of Parent.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The default comes from the "Type" case of GetDefaultValue and depends on the parent.
        /// IsValid rejects Image under a grid-columns node, and IsVisibleProperty hides this
        /// property inside an action group.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is an AttributesNode, so elsewhere the
        /// declared default of true stays in effect.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Read through GetClassType rather than GetPropertyValue. When no value is set, the
        /// default comes from GetThemeDefaultValue, and GetDefaultValue reports no default when
        /// that returns null. IsValid accepts any value for this property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Description("Class")]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visible only for Image actions directly under a grid-columns node. The default comes
        /// from the designer settings' ImageActionColumnWidth. A value of 0 leaves the column
        /// auto-resizing, because the generators set ColAutoResize and ColWidth only for non-zero
        /// widths.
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
        /// Shown only for actions in an ActionsNode whose own parent is not a grid. Position covers
        /// the grid case, so at most one of the two is ever visible.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// GetValues supplies the choices from the layout object's available action regions. The
        /// value "Downloads Section" also changes the default button class in GetThemeDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        

        /// <summary>
        /// Choices come from CommonGenerationHelpers.MoveToOverflowMenuValues, and the default is
        /// "Never". For actions under grid columns, any other value hides the four ShowIn flags.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public string MoveToOverflowMenu
        {
            get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { SetPropertyValue("MoveToOverflowMenu", value); }
        }

        /// <summary>
        /// The responsive flags form a cascade: ExtraSmall defaults to the bag's Small value, Small
        /// to Medium and Medium to Large. Only Large has a fixed default (true). For example, with
        /// ShowInLarge false and ShowInMedium explicitly true, ShowInSmall defaults to true and
        /// ShowInExtraSmall then follows ShowInSmall.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// Top of the cascade: changing this value moves the defaults of every smaller size that
        /// has not been set explicitly.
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
        /// The default is read from the designer settings' ShowActionsOnlyIfAvailable.
        /// HasConditionalVisibility uses this flag only when the effective row selection is not
        /// NoRowSelection.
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
        /// Copied into the grid variable properties for Image and Text actions in a grid column. It
        /// is hidden for members of an action group.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        #region Values Resolvers

        /// <summary>
        /// Supplies the drop-down list for a property name. Any name other than the two handled
        /// here yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layoutObject = null;
                    WebFormNode rootNode = FormDesignerPart.RootElement as WebFormNode;

                    // Responsive web forms take their regions from ResponsiveLayoutObject and all
                    // others from LayoutObject. Both are fetched through LayoutObjectCache by
                    // entity key.
                    if (rootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive) //Responsive Design
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    else
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }

                    // Each region string serves as both the stored value and the displayed text.
                    return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                case "MoveToOverflowMenu":
                    return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
                default:
                    return Enumerable.Empty<ValuesItem>();
            }
        }

        #endregion

        #region Default values resolvers

        /// <summary>
        /// Returns true when a default was supplied through value. Property names not handled here
        /// fall through to the base implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    value = null;
                    // Actions in grid columns default to Text, since IsValid rejects Image there
                    // and both generators throw for Button.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }

                    // Actions in an ActionsNode take the container's default type. When that
                    // yields null, or the parent is neither kind of node, the default falls back
                    // to Button.
                    if (Parent is ActionsNode)
                    {
                        value = ((ActionsNode)Parent).GetDefaultActionType();
                    }

                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                // Each ShowIn size defaults to the bag's value for the next larger size; see the
                // example on ShowInExtraSmall.
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "Theme":
                    value = GetThemeDefaultValue();
                    // A null class from GetThemeDefaultValue makes this report that no default
                    // exists rather than supplying null.
                    return value != null;
                case "Tooltip":
                    // Image actions get a tooltip derived from InternalName by inserting a space
                    // wherever a lowercase letter is followed by an uppercase one. For example,
                    // "ExportToPdf" becomes "Export To Pdf". Other action types default to an
                    // empty tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                case "MoveToOverflowMenu":
                    value = "Never";
                    return true;
                case "ShowActionOnlyIfAvailable":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                case "ImageColumnWidth":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Resolves the default class in two stages. First an ActionsNode parent may supply a
        /// layout-defined class for the stored Type. If that yields nothing, a fixed class name is
        /// chosen by the effective action type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object classType;
            ActionsNode actionsNode;
            ActionTypeEnum actionType;

            classType = null;

            if (Parent is ActionsNode)
            {
                actionsNode = Parent as ActionsNode;
                switch (Type)
                {
                    case ActionTypeEnum.Text:
                        classType = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        classType = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        classType = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }

            if (classType != null)
            {
                return classType;
            }

            // The fallback switches on GetEffectiveActionType(), whereas the layout lookup above
            // switches on the stored Type.
            actionType = GetEffectiveActionType();
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    return new ClassType(Model, "Image_Action");
                case ActionTypeEnum.Text:
                    // Text actions get a class with an empty name; the generators later add the
                    // text-action class on top of it.
                    return new ClassType(Model, "");
                case ActionTypeEnum.Button:
                    // A button in a grid's ActionsNode positioned in "Downloads Section" borrows
                    // the button class of the global export standard action. When no export action
                    // is configured, the ClassType is built with a null name.
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
                    {
                        IStandardAction exportAction = GlobalSettings.ExportStandardAction;
                        return new ClassType(Model, exportAction == null ? null : exportAction.ButtonClass);
                    }

                    // Other buttons get one class name for the Responsive generator and another
                    // for every other generator.
                    if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    {
                        return new ClassType(Model, "LanviRaButton_MainAction");
                    }
                    else
                    {
                        return new ClassType(Model, "Button_Standard");
                    }
            }

            // Reached only when the effective type is none of Image, Text or Button.
            return null;
        }

        #endregion

        #region Visible resolvers

        /// <summary>
        /// Answers visibility by property name. Names not listed here are delegated to the base
        /// implementation.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                //GridColumns
                case "ImageColumnWidth":
                    // Image actions show the width only under grid columns; every other type hides
                    // it.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        return Parent is GridColumnsNode;
                    }

                    return false;
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // Members of an action group hide these three properties, because such members
                    // produce no markup of their own: GetWebForm returns an empty string and
                    // GetAbstractWebForm throws.
                    return !(Parent is ActionGroupNode);

                case "Region":
                    // Outside grids the action is placed by Region, which is shown only when the
                    // ActionsNode does not belong to a grid.
                    if (Parent is ActionsNode)
                    {
                        return !(Parent.Parent is BaseGridNode);
                    }

                    return false;

                case "Position":
                    // Inside grids the action is placed by Position, which is shown only when the
                    // ActionsNode belongs to a grid.
                    if (Parent is ActionsNode)
                    {
                        return Parent.Parent is BaseGridNode;
                    }

                    return false;

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // Responsive flags mean nothing to non-responsive generators, so they are
                    // hidden there.
                    if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                    {
                        return false;
                    }

                    if (Parent is GridColumnsNode)
                    {
                        // For grid-column actions the flags are shown only while the action is not
                        // moved to the overflow menu.
                        return MoveToOverflowMenu == "Never";
                    }

                    return true;

                case "MoveToOverflowMenu":
                    return Parent is GridColumnsNode;

                case "ShowActionOnlyIfAvailable":
                    // Shown for actions directly in a grid's ActionsNode, and for actions in an
                    // action group one level below such an ActionsNode.
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }

                    if (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }

                    return false;

                case "NoSkip":
                    return (Parent is AttributesNode);

                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        #endregion

        #region IsValid methods

        /// <summary>
        /// Returns false for an Image type under grid columns. Any theme is valid, and other names
        /// are delegated to the base implementation.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            if (propertyName == "Type")
                return !(((ActionTypeEnum)value) == ActionTypeEnum.Image && Parent is GridColumnsNode);
            if (propertyName == "Theme")
                return true;

            return base.IsValid(propertyName, propertyBag, value);
        }

        #endregion
        #region Caption & images

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption until an InternalName has been set.
                return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
            }
        }
        string IWebFormAction.Id
        {
            get
            {
                // The web-form action id is the node's Name.
                return Name;
            }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds classic web-form markup. Action-group members produce an empty string. Under grid
        /// columns the action becomes a grid variable, and Button throws there. Elsewhere it
        /// becomes a button, an image or a read-only variable.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            ActionTypeEnum action;
            string theme;
            KBObjectReference imageReference;
            Image image;
            string caption;
            Dictionary<string, object> controlProperties, variableProperties, additionalProperties;

            if (Parent is ActionGroupNode)
            {
                return sb.ToString();
            }

            action = Type;

            if (Parent is GridColumnsNode)
            {
                variableProperties = new Dictionary<string, object>();

                switch (action)
                {
                    case ActionTypeEnum.Image:
                        // A zero width sets no width properties, so the column keeps
                        // auto-resizing.
                        if (ImageColumnWidth > 0)
                        {
                            variableProperties["ColAutoResize"] = false;
                            variableProperties["ColWidth"] = ImageColumnWidth;
                        }
                        // When EventType is Event, the event name comes from
                        // GetEventNameFromId("Event"); for any other event type the literal
                        // "Enter" is used. The same choice recurs throughout this class.
                        variableProperties["eventGX"] = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                        variableProperties["ReturnOnClick"] = ReturnOnClick;

                        // The alt property is added only when AlternateText is not null. An empty
                        // string is still added.
                        if (AlternateText != null)
                            variableProperties.Add("alt", AlternateText);

                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableProperties));
                        break;
                    case ActionTypeEnum.Text:
                        variableProperties["eventGX"] = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                        variableProperties["ColReadOnly"] = true;
                        variableProperties["ReturnOnClick"] = ReturnOnClick;

                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableProperties));
                        break;
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }

                return sb.ToString();
            }

            switch (action)
            {
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    controlProperties = new Dictionary<string, object>();
                    controlProperties.Add("title", Tooltip);

                    sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption, (EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter"), controlProperties));
                    break;
                case ActionTypeEnum.Image:
                    theme = Theme.ToString();
                    imageReference = Image;
                    image = null;
                    caption = string.Empty;

                    // The image caption is the key of the referenced Image. It stays empty when no
                    // image is referenced or the reference does not resolve to an Image in the
                    // model.
                    if (imageReference != null)
                    {
                        image = imageReference.GetKBObject(FormDesignerPart.Model) as Image;
                        if (image != null)
                        {
                            caption = image.Key.ToString();
                        }
                    }

                    additionalProperties = new Dictionary<string, object>();
                    if (AlternateText != null)
                        additionalProperties.Add("alt", AlternateText);

                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), theme, caption, (EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter"), Tooltip, additionalProperties));
                    break;
                case ActionTypeEnum.Text:
                    // A null Theme yields an empty class for text actions.
                    theme = (Theme == null ? string.Empty : Theme.ToString());
                    controlProperties = new Dictionary<string, object>();
                    controlProperties.Add("eventGX", EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter");
                    controlProperties.Add("ReadOnly", true);
                    controlProperties.Add("title", Tooltip);

                    sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), theme, null, controlProperties));
                    break;
            }

            return sb.ToString();
        }

        #region Actions outside Grid

        /// <summary>
        /// Builds the layout markup for an action shown as a grid column. It uses the effective
        /// type and attaches the column classes from GetColumnClassListForAction as ColumnClass.
        /// Button throws, exactly as it does in GetWebForm.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            StringBuilder sb;
            Dictionary<string, object> variableProperties;
            CssClasses columnClasses;
            ActionTypeEnum realType;
            string defaultTheme;

            sb = new StringBuilder();
            variableProperties = new Dictionary<string, object>();

            columnClasses = GetColumnClassListForAction();
            realType = GetEffectiveActionType();

            switch (realType)
            {
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth != 0)
                    {
                        variableProperties["ColAutoResize"] = false;
                        variableProperties["ColWidth"] = ImageColumnWidth;
                    }
                    variableProperties["eventGX"] = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                    variableProperties["ReturnOnClick"] = ReturnOnClick;
                    variableProperties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                    if (AlternateText != null)
                        variableProperties.Add("alt", AlternateText);

                    // VariableInternalId is "Action", so the variable name matches the one that
                    // GetWebForm and ControlName derive from the literal "Action".
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId(VariableInternalId), Theme.ToString(), string.Empty, null, variableProperties));
                    break;
                case ActionTypeEnum.Text:
                    variableProperties["eventGX"] = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                    variableProperties["ColReadOnly"] = true;
                    variableProperties["ReturnOnClick"] = ReturnOnClick;
                    // Only text columns carry ColVisible from the node's Visible property.
                    variableProperties["ColVisible"] = Visible;
                    variableProperties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

                    // Adds the text-action class to the theme through
                    // UniqueWordList.AddUniqueWord, starting from an empty string when Theme is
                    // null.
                    defaultTheme = UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");

                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId(VariableInternalId), defaultTheme, string.Empty, null, variableProperties));
                    break;
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns CssClasses object to be used on Grid Column Definition
        /// </summary>
        /// <returns></returns>
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses colClass;
            // Actions not in a group take responsive column classes built from MoveToOverflowMenu
            // and the four ShowIn flags. Group members instead get an invisible action-column
            // class set plus the group's own column class, and add the row-hover class only when
            // the general GridActionsVisibility setting is RowHover.
            if (!(Parent is ActionGroupNode))
            {
                return WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            colClass = new CssClasses();
            colClass.AddClass("K2BT_InvisibleColumn");
            colClass.AddClass("ActionColumn");
            colClass.AddClass((Parent as ActionGroupNode).GetGridActionColumnClass());

            if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.RowHover)
            {
                colClass.AddClass("ActionVisibleOnRowHover");
            }

            return colClass;
        }
        #endregion
        #endregion

        /// <summary>
        /// Produces layout markup for an action outside a grid from explicit inputs. The theme is
        /// the base theme plus a space and a responsive class derived from the four flags. Button
        /// adds only title, Image adds eventGX, title and an optional alt, and Text adds eventGX,
        /// ReadOnly, title and labelPosition "None". Any other type returns null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            Dictionary<string, object> additionalProperties;
            string theme;
            string imageCaption = string.Empty;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    theme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    additionalProperties = new Dictionary<string, object>();
                    additionalProperties.Add("title", tooltip);
                    return WebLayoutHelper.Button(controlName, theme, caption, eventName, additionalProperties);
                case ActionTypeEnum.Image:
                    theme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    if (image != null)
                    {
                        // imageCaption stays empty when no Image is passed.
                        imageCaption = image.Key.ToString();
                    }

                    additionalProperties = new Dictionary<string, object>();
                    additionalProperties.Add("eventGX", eventName);
                    additionalProperties.Add("title", tooltip);

                    if (alternateText != null)
                        additionalProperties.Add("alt", alternateText);
                    return WebLayoutHelper.Image(controlName, theme, imageCaption, additionalProperties);

                case ActionTypeEnum.Text:
                    theme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    additionalProperties = new Dictionary<string, object>();
                    additionalProperties.Add("eventGX", eventName);
                    additionalProperties.Add("ReadOnly", true);
                    additionalProperties.Add("title", tooltip);
                    additionalProperties["labelPosition"] = "None";

                    return WebLayoutHelper.Variable(variableName, theme, string.Empty, null, additionalProperties);
            }

            return null;
        }

        /// <summary>
        /// Gathers the inputs for the static overload according to the stored Type. Inputs a type
        /// does not use stay null, such as variableName for Button and Image or controlName for
        /// Text.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            string theme;
            Image image;
            string controlName;
            string variableName;
            string eventName;

            image = null;
            theme = null;
            variableName = null;
            controlName = null;
            eventName = null;

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventName = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Text:
                    theme = UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventName = EventType == EventType_Enum.Event ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    image = Image == null ? null : Image.GetKBObject(FormDesignerPart.Model) as Image;
                    // Image actions always pass the generated event name, whatever the EventType,
                    // unlike the Button and Text cases.
                    eventName = GetEventNameFromId("Event");
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
            }

            return GenerateActionOutsideGrid(Type, theme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Dispatches by parent type: grid-column actions go to GenerateActionInGrid, and other
        /// non-group actions go to GenerateActionOutsideGrid. An action-group member throws.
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
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
        }

        /// <summary>
        /// Appends one event-code line assigning the column header class. For example, if
        /// GetVariableNameFromId returns Edit, the line is &amp;Edit.ColumnHeaderClass = followed
        /// by the class value. Non-responsive forms assign an empty class list.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string actionVariable;
            CssClasses classList;
            string value;

            actionVariable = "&" + GetVariableNameFromId("Action");

            classList = new CssClasses();

            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classList = GetColumnClassListForAction();
            }

            value = classList.GetValueForEventCodeAssignment();

            sb.AppendLine(actionVariable + ".ColumnHeaderClass = " + value);
        }

        /// <summary>
        /// Builds the same class list as the header method and then appends rowClass when it is not
        /// empty, emitting a ColumnClass assignment for the cell.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string actionVariable;
            CssClasses classList;
            string value;

            actionVariable = "&" + GetVariableNameFromId("Action");

            classList = new CssClasses();

            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                classList = GetColumnClassListForAction();
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                classList.AddClass(rowClass);
            }

            value = classList.GetValueForEventCodeAssignment();

            sb.AppendLine(actionVariable + ".ColumnClass = " + value);
        }

        /// <summary>
        /// Buttons and images are tested through their control's Visible property, and text actions
        /// through the variable with an &amp; prefix. Any other type throws
        /// NotImplementedException.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            switch (Type)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        public bool HasConditionalVisibility()
        {
            // Visibility is conditional when the Condition has non-empty data, when security is
            // enabled, or when row selection is active and ShowActionOnlyIfAvailable is set. A
            // null Condition counts as no condition.
            return !string.IsNullOrEmpty(Condition == null ? null : Condition.Data) || HasSecurityEnabled || (EffectiveRowSelection() != RowSelectionEnum.NoRowSelection && ShowActionOnlyIfAvailable);
        }

        #region Internal properties
        internal override string ControlName
        {
            get
            {
                // Switches on the effective type. An image is referenced as a variable when it
                // sits in grid columns and as a control elsewhere, while text is always a
                // variable.
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        else
                        {
                            return GetControlNameFromId("ActionControl");
                        }

                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    default:
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
                }
            }
        }

        internal override string VariableInternalId
        {
            // Shared id behind the action variable's name, used by GenerateActionInGrid.
            get { return "Action"; }
        }
        #endregion


        public override bool IsComboAction
        {
            get
            {
                // An action counts as a combo action exactly when its parent is an action group.
                return Parent is ActionGroupNode;
            }
        }

        /// <summary>
        /// Finds the grid an action belongs to. For a group member every test moves one level up,
        /// to the group's parent. Grid-column actions take the enclosing BaseGridNode. Other
        /// actions take the grid above their nearest FreeStyleSection ancestor, or null when no
        /// such section exists.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                FreeStyleSectionNode freeStyleSection;
                if (Parent is ActionGroupNode)
                {
                    if (Parent.Parent is GridColumnsNode)
                    {
                        return base.GetParent<BaseGridNode>();
                    }
                    else
                    {
                        freeStyleSection = ((FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection"));
                        if (freeStyleSection != null)
                        {
                            return freeStyleSection.GetParent<BaseGridNode>();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    if (Parent is GridColumnsNode)
                    {
                        return base.GetParent<BaseGridNode>();
                    }
                    else
                    {
                        freeStyleSection = ((FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection"));
                        if (freeStyleSection != null)
                        {
                            return freeStyleSection.GetParent<BaseGridNode>();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

            }
        }

        public override string GetTableContainerControlName()
        {
            // Resolves the container table named by the ControlDef on this class.
            return GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19952;
        }
    }
}

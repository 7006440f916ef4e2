/*
 * Describes one action (a button, image or text link) in a web panel designer tree and turns it
 * into web-form markup and event code. The node's parent decides most behaviour. Under a
 * grid-columns node it becomes a grid column variable, and a Button there is rejected. Under an
 * action group it generates no markup of its own. Anywhere else it becomes a standalone button,
 * image or read-only variable. Property defaults, visibility and validity are answered by the
 * resolver overrides, which read the parent kind, the form's generator (responsive or not) and
 * sibling property values. The generators then read those resolved properties when they emit
 * markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Jalnora.Common.Settings;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Utils;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Messages;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Entities.Node.Search;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef attribute declares a hidden container table whose control id is
    /// "ContainerTable". GetTableContainerControlName resolves that same id, so the two must stay
    /// in step.
    /// </summary>
    [ControlDef("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Hidden, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinition("Action", true, "Action", InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The default, validity and visibility of Type are recomputed when the parent changes,
        /// because GetDefaultValue and IsValid both branch on whether the parent is a grid-columns
        /// node.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
        {
            // Unlike the other properties, this value is read from the node's Attributes through
            // the shared ElementRelativePositionProperty instance rather than through
            // GetPropertyValue.
            get { return ((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).GetValue(this.Attributes); }
            set { ((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The default of Theme depends on Type (see GetThemeDefaultValue), so changing Type
        /// re-resolves the class. Its visibility depends on the parent, because actions inside a
        /// group do not show it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Description("Class")]
        [Category("Appearance")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            // Reads the value through GetClassType rather than GetPropertyValue, so the result may
            // be null. GetWebForm guards against null only for text actions.
            get { return ((ClassType)GetClassType(this, "Theme")); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Width of the grid column for an image action. The generators apply it only when it is
        /// greater than zero; zero leaves the column auto-resizing. It is visible only for image
        /// actions in a grid column.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Region is visible only for actions in an actions node that is not inside a grid.
        /// Position plays the same role when the actions node is inside a grid.
        /// </summary>
        [Description("Position")]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The allowed values come from GetValues, which reads the current layout object's
        /// available action regions. The "Downloads Section" value changes the default button class
        /// in GetThemeDefaultValue.
        /// </summary>
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        [NodePropertyDefinition]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Defaults to "Never" and is shown only for grid-column actions. Any other value hides the
        /// four ShowIn* breakpoint flags for those actions.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        [NodePropertyDefinition]
        public string MoveToOverflowMenu
        {
            get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { SetPropertyValue("MoveToOverflowMenu", value); }
        }

        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The ShowIn* flags form a default chain: ExtraSmall defaults to Small, Small to Medium,
        /// Medium to Large, and Large defaults to true. Setting only ShowInLarge to false therefore
        /// hides the action at every size that was not set explicitly.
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
        /// The default comes from the panel designer settings (see GetDefaultValue).
        /// HasConditionalVisibility consults this flag only when the action uses row selection.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies the drop-down values for Position and MoveToOverflowMenu. Every other property
        /// gets an empty list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject responsiveLayoutObject = null;
                    // The root element is assumed to be a WebFormNode. Its generator decides
                    // whether the responsive layout object or the classic layout object is
                    // consulted.
                    WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    {
                        responsiveLayoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    else
                    {
                        responsiveLayoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }

                    // Each region name is used as both the stored value and the displayed text.
                    return responsiveLayoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s,s));
                case "MoveToOverflowMenu":
                    return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s,s));
                default:
                    return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// Handles this node's own properties and passes anything else to the base class. Each
        /// branch returns true when it supplies a value. The Theme branch returns false when no
        /// class could be resolved.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Type")
            {
                value = null;
                // Grid columns cannot hold buttons (IsValid rejects Button there), so Text is the
                // default. Returning early also skips the parent's default.
                if (this.Parent is GridColumnsNode)
                {
                    value = ActionTypeEnum.Text;
                    return true;
                }
                // Under an actions node, the parent supplies the default type. If that yields
                // null, the code falls through to Button.
                if (this.Parent is ActionsNode)
                {
                    value = ((ActionsNode)this.Parent).GetDefaultActionType();
                }
                if (value == null)
                {
                    value = ActionTypeEnum.Button;
                }
                return true;
            }
            else if (propertyName == "Theme")
            {
                value = GetThemeDefaultValue();
                return value != null;
            }
            else if (propertyName == "Tooltip")
            {
                // Only image actions get a generated tooltip; other types default to an empty
                // string.
                if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                {
                    value = string.Empty;
                    return true;
                }
                // Inserts a space wherever a lowercase letter is followed by an uppercase one. For
                // example, "DeleteRow" becomes "Delete Row", and "doPDFExport" becomes "do
                // PDFExport" because only the o–P boundary matches.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", @"$1 $2");
                return true;
            }
            else if (propertyName == "ImageColumnWidth")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                return true;
            }
            else if (propertyName == "ShowInExtraSmall")
            {
                // Reads the neighbouring breakpoint from the same property bag, which produces the
                // default chain down from ShowInLarge.
                value = properties.GetPropertyValue<bool>("ShowInSmall");
                return true;
            }
            else if (propertyName == "ShowInSmall")
            {
                value = properties.GetPropertyValue<bool>("ShowInMedium");
                return true;
            }
            else if (propertyName == "ShowInMedium")
            {
                value = properties.GetPropertyValue<bool>("ShowInLarge");
                return true;
            }
            else if (propertyName == "MoveToOverflowMenu")
            {
                value = "Never";
                return true;
            }
            else if (propertyName == "ShowActionOnlyIfAvailable")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Resolves the default CSS class in two stages. First it uses the class the parent actions
        /// node takes from the layout for the current Type. If that yields nothing, or the parent
        /// is not an actions node, it falls back to a fixed class chosen by the effective action
        /// type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;

            if (this.Parent is ActionsNode)
            {
                ActionsNode actionsNode = this.Parent as ActionsNode;
                // A Type outside these three cases leaves the value null, so the fallback below
                // runs.
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        value = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            if (value == null)
            {
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        // A button in a grid's "Downloads Section" takes the class of the global
                        // export standard action. If no such action exists, a ClassType is still
                        // built, with a null class name.
                        if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && Position == "Downloads Section")
                        {
                            IStandardAction action = GlobalSettings.GetExportStandardAction(Model);
                            string defaultClass = action != null ? action.ButtonClass : null;
                            value = new ClassType(Model, defaultClass);
                        }
                        else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                        {
                            // Responsive forms and classic forms use different fixed button
                            // classes.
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
                        // Text actions fall back to an empty class, so a non-null ClassType is
                        // still returned. GetDefaultValue then reports that a default exists.
                        value = new ClassType(Model, "");
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// Decides which properties the designer shows, mostly from the parent kind and the form
        /// generator. Properties not listed here are left to the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "MoveToOverflowMenu")
            {
                return (this.Parent is GridColumnsNode);
            }
            else if (propertyName == "ShowInExtraSmall" || propertyName == "ShowInSmall" ||
                propertyName == "ShowInMedium" || propertyName == "ShowInLarge")
            {
                // The breakpoint flags only make sense for responsive forms, so they are hidden
                // for any other generator.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                {
                    return false;
                }
                if (this.Parent is GridColumnsNode)
                {
                    // In a grid column, the breakpoint flags matter only while the action stays
                    // out of the overflow menu.
                    return this.MoveToOverflowMenu == "Never";
                }
                return true;
            }
            else if (propertyName == "Theme" || propertyName == "Type" || propertyName == "ReturnOnClick")
            {
                // Actions inside a group take their look and behaviour from the group, so these
                // three properties are hidden there.
                return !(this.Parent is ActionGroupNode);
            }
            else if (propertyName == "Region")
            {
                return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
            }
            else if (propertyName == "Position")
            {
                return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
            }
            else if (propertyName == "ImageColumnWidth")
            {
                // The Type is read from the property bag rather than the node, so the answer
                // reflects the value being edited.
                return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && (this.Parent is GridColumnsNode);
            }
            else if (propertyName == "ShowActionOnlyIfAvailable")
            {
                // Visible for actions directly in a grid's actions node, or in an action group
                // inside such an actions node. Both cases are checked by walking up to three
                // parent levels.
                if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                {
                    return true;
                }
                return (this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode);
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Rejects Button as a Type when the parent is a grid-columns node. This matches the
        /// generators, which throw for grid buttons. Any Theme value is accepted.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            if (propertyName == "Type")
            {
                return (((ActionTypeEnum)value != ActionTypeEnum.Button) || (!(this.Parent is GridColumnsNode)));
            }
            else if (propertyName == "Theme")
            {
                return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }


        /// <summary>
        /// Only adds a possible warning about element relative position to the output. It returns
        /// true, so this step never fails validation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        /// <summary>
        /// Shows the internal name when one is set. Otherwise the base caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        #region IWebFormAction Members

        string IWebFormAction.Id
        {
            get { return this.InternalName; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the classic web-form markup. Actions inside an action group produce an empty
        /// string, because the group renders them. The event is the id-derived event for
        /// client-side actions and "Enter" otherwise.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder retVal = new StringBuilder();

            if (!(this.Parent is ActionGroupNode))
            {
                string eventName = (this.EventType == ActionEventTypeEnum.Client) ? this.GetEventNameFromId("Event") : "Enter";

                // Inside a grid, the action becomes a grid variable column, and the per-column
                // options go into dict.
                if (this.Parent is GridColumnsNode)
                {
                    #region GridColumn Action

                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    switch (this.Type)
                    {
                        case ActionTypeEnum.Text:
                            dict["eventGX"] = eventName;
                            dict["ColReadOnly"] = true;
                            dict["ReturnOnClick"] = this.ReturnOnClick;

                            retVal.Append(
                                WebForm.GridVariable(
                                    GetVariableNameFromId("Action")
                                    , this.Theme.ToString()
                                    , string.Empty
                                    , isImage: true
                                    , controlInfo: null
                                    , additionalProperties: dict));
                            break;
                        case ActionTypeEnum.Image:
                            // A width of zero keeps the column auto-resizing. Any positive width
                            // turns auto-resize off and fixes the column width.
                            if (this.ImageColumnWidth > 0)
                            {
                                dict["ColAutoResize"] = false;
                                dict["ColWidth"] = ImageColumnWidth;
                            }

                            dict["eventGX"] = eventName;
                            dict["ReturnOnClick"] = this.ReturnOnClick;

                            // The alt entry is added only when alternate text exists, so no empty
                            // attribute is written.
                            if (this.AlternateText != null)
                            {
                                dict.Add("alt", this.AlternateText);
                            }

                            retVal.Append(
                                WebForm.GridVariable(
                                    GetVariableNameFromId("Action")
                                    , this.Theme.ToString()
                                    , string.Empty
                                    , isImage: true
                                    , controlInfo: null
                                    , additionalProperties: dict));
                            break;
                        case ActionTypeEnum.Button:
                            // Button is reached only if Type was set despite IsValid rejecting it
                            // for grid columns. Generation then stops with a designer exception.
                            throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    }

                    #endregion
                }
                else
                {
                    #region Normal Action
                    string theme = string.Empty;

                    switch (this.Type)
                    {
                        case ActionTypeEnum.Text:
                            // Text actions tolerate a missing theme and fall back to an empty
                            // class. The Image and Button branches below call ToString on Theme
                            // directly.
                            theme = (this.Theme == null) ? string.Empty : this.Theme.ToString();
                            retVal.Append(WebForm.Variable(GetVariableNameFromId("Action"), theme,
                                controlInfo: null,
                                options: new Dictionary<string, object>()
                                {
                                    { "eventGX", eventName },
                                    { "readonly", true },
                                    { "title", this.Tooltip }
                                }));
                            break;

                        case ActionTypeEnum.Image:
                            theme = this.Theme.ToString();
                            string image = string.Empty;
                            // The image reference is resolved against the model. If it is missing,
                            // or does not resolve to an Image object, an empty image key is
                            // passed.
                            if (this.Image != null)
                            {
                                Jalnora.Genexus.Common.Objects.Image imageObject = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                                if (imageObject != null)
                                {
                                    image = imageObject.Key.ToString();
                                }
                            }

                            Dictionary<string, object> imageOptions = new Dictionary<string, object>();
                            if (this.AlternateText != null)
                            {
                                imageOptions.Add("alt", this.AlternateText);
                            }

                            retVal.Append(WebForm.Image(
                                          this.GetControlNameFromId("ActionControl"),
                                          theme,
                                          image,
                                          eventName,
                                          this.Tooltip,
                                          imageOptions));
                            break;

                        case ActionTypeEnum.Button:
                            theme = this.Theme.ToString();
                            retVal.Append(WebForm.Button(
                                          this.GetControlNameFromId("ActionControl"),
                                          theme,
                                          this.Caption,
                                          eventName,
                                          new Dictionary<string, object>()
                                          {
                                              {"title", this.Tooltip}
                                          }));
                            break;
                    }
                    #endregion
                }
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Builds the abstract (layout-helper based) markup for an action placed in a grid column.
        /// It switches on the effective action type rather than the stored Type. The column CSS
        /// classes come from GetColumnClassListForAction, so grouped and responsive column classes
        /// are both covered.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            StringBuilder retVal = new StringBuilder();
            Dictionary<string, object> options = new Dictionary<string, object>();
            CssClasses columnClassList = this.GetColumnClassListForAction();

            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Text:
                    options["eventGX"] = (this.EventType == ActionEventTypeEnum.Client) ? this.GetEventNameFromId("Event") : "Enter";
                    options["ColReadOnly"] = true;
                    options["ReturnOnClick"] = this.ReturnOnClick;
                    options["ColVisible"] = this.Visible;
                    options["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

                    string baseTheme = string.Empty;
                    if (this.Theme != null)
                    {
                        baseTheme = this.Theme.ToString();
                    }
                    // The theme is passed through UniqueWordList.AddUniqueWord with the
                    // text-action class. A null theme is first turned into an empty string.
                    string theme1 = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
                    retVal.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme1, "", controlInfo: null, options: options));
                    break;
                case ActionTypeEnum.Image:
                    // Same rule as the classic generator: only a positive width disables
                    // auto-resize.
                    if (this.ImageColumnWidth > 0)
                    {
                        options["ColAutoResize"] = false;
                        options["ColWidth"] = ImageColumnWidth;
                    }
                    options["eventGX"] = (this.EventType == ActionEventTypeEnum.Client) ? this.GetEventNameFromId("Event") : "Enter";
                    options["ReturnOnClick"] = this.ReturnOnClick;
                    options["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
                    if (this.AlternateText != null)
                    {
                        options.Add("alt", this.AlternateText);
                    }

                    retVal.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), "", controlInfo: null, options: options));
                    break;
                case ActionTypeEnum.Button:
                    // Grid columns cannot render buttons; IsValid rejects that combination while
                    // the form is being designed.
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Actions in a group get a fixed set of column classes plus the group's own column class.
        /// A row-hover class is added when the general settings make grid actions visible on hover.
        /// All other actions get responsive classes derived from MoveToOverflowMenu and the four
        /// breakpoint flags.
        /// </summary>
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses retVal = null;

            if (this.Parent is ActionGroupNode)
            {
                retVal = new CssClasses();
                retVal.AddClass("K2BT_InvisibleColumn");
                retVal.AddClass("ActionColumn");
                retVal.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());

                if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.VisibleOnRowHover)
                {
                    retVal.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                retVal = WebLayoutHelper.GetResponsiveColumnClassesForAction(
                    FormDesignerPart.Model, 
                    this.MoveToOverflowMenu, 
                    this.ShowInExtraSmall,
                    this.ShowInSmall,
                    this.ShowInMedium,
                    this.ShowInLarge);
            }

            return retVal;

        }

        /// <summary>
        /// Builds the markup for an action outside a grid from explicit values, starting the class
        /// list from baseTheme. Each type adds its own responsive visibility class. The parameters
        /// used depend on the type: Button uses controlName, Text uses variableName, and Image uses
        /// controlName, image and alternateText. An unknown type returns null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType,
            string baseTheme, Image image,
            string controlName,
            string variableName,
            string caption,
            string eventName,
            string tooltip,
            string alternateText, 
            bool ShowInExtraSmall,
            bool ShowInSmall,
            bool ShowInMedium,
            bool ShowInLarge)
        {
            CssClasses actionClassList = new CssClasses(baseTheme);
            string image1 = null;
            Dictionary<string, object> options1 = null;
            Dictionary<string, object> options;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        actionClassList.AddClass(WebLayoutHelper.GetResponsiveButtonClass(
                            ShowInExtraSmall,
                            ShowInSmall,
                            ShowInMedium,
                            ShowInLarge
                            ));

                        // The options variable is assigned only in the Button branch.
                        options = new Dictionary<string, object>()
                                { 
                                    {"title", tooltip}
                                };

                        return WebLayoutHelper.Button(
                                      controlName,
                                      actionClassList.GetValueForWebFormProperty(),
                                      caption,
                                      eventName,
                                      options
                                      );
                    }
                case ActionTypeEnum.Text:
                    {
                        actionClassList.AddClass(WebLayoutHelper.GetResponsiveAttributeClass(
                            ShowInExtraSmall,
                            ShowInSmall,
                            ShowInMedium,
                            ShowInLarge
                            ));

                        Dictionary<string, object> options2 = new Dictionary<string, object>()
                        { 
                            { "eventGX", eventName},
                            { "readonly", true},
                            { "title", tooltip},
                            { "labelPosition", "None" }
                        };

                        // The text action is rendered as a read-only variable with its label
                        // hidden, so the value itself works as the clickable link.
                        return WebLayoutHelper.Variable(variableName, actionClassList.GetValueForWebFormProperty(), "",
                            controlInfo: null,
                            options: options2);
                    }
                case ActionTypeEnum.Image:
                    actionClassList.AddClass(WebLayoutHelper.GetResponsiveImageClass(
                            ShowInExtraSmall,
                            ShowInSmall,
                            ShowInMedium,
                            ShowInLarge
                            ));

                    // Image falls through to the shared return after the switch, and gets an empty
                    // key when no image is given.
                    image1 = string.Empty;
                    if (image != null)
                    {
                        image1 = image.Key.ToString();
                    }


                    options1 = new Dictionary<string, object>() 
                                { { "eventGX",  eventName },
                                    { "title",tooltip }
                                };
                    if (alternateText != null)
                    {
                        options1.Add("alt", alternateText);
                    }
                    break;

                default:
                    return null;
            }

            return WebLayoutHelper.Image(controlName,
                                actionClassList.GetValueForWebFormProperty(),
                                image1, 
                                options1);

        }

        /// <summary>
        /// Gathers the values the static overload needs from this node's properties, then delegates
        /// to it. Only the fields relevant to the current Type are filled; the rest stay null.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Image image = null;
            string baseTheme = null;
            string controlName = null;
            string eventName = null;
            string variableName = null;

            switch (this.Type)
            {
                case ActionTypeEnum.Text:
                    if (this.Theme != null)
                    {
                        baseTheme = this.Theme.ToString();
                    }
                    else
                    {
                        baseTheme = string.Empty;
                    }
                    baseTheme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventName = (this.EventType == ActionEventTypeEnum.Client) ? this.GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    // The image reference is resolved to its object in the model. The cast yields
                    // null when the object is not an Image, and the static overload then uses an
                    // empty key.
                    if (Image != null)
                    {
                        image = (Image.GetKBObject(this.FormDesignerPart.Model) as Image);
                    }
                    // For image actions the event name comes from the id, whatever the EventType
                    // is.
                    eventName = this.GetEventNameFromId("Event");
                    baseTheme = this.Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Button:
                    baseTheme = this.Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventName = (this.EventType == ActionEventTypeEnum.Client) ? this.GetEventNameFromId("Event") : "Enter";
                    break;
            }

            return GenerateActionOutsideGrid(this.Type,
                baseTheme,
                image,
                controlName,
                variableName,
                this.Caption, 
                eventName, 
                this.Tooltip, 
                this.AlternateText, 
                this.ShowInExtraSmall, 
                this.ShowInSmall, 
                this.ShowInMedium, 
                this.ShowInLarge);
        }

        /// <summary>
        /// Picks the abstract generator by parent kind. Actions in a group cannot be generated on
        /// their own and throw. Grid-column actions go to GenerateActionInGrid, and everything else
        /// goes to GenerateActionOutsideGrid. The group check must come first, because a group's
        /// children are not grid-column children.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ActionGroupNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }

            if (this.Parent is GridColumnsNode)
            {
                return this.GenerateActionInGrid();
            }

            return this.GenerateActionOutsideGrid();
        }

        /// <summary>
        /// Appends one event-code line that sets the column header class of the action's grid
        /// variable. On non-responsive forms the class list stays empty, so an empty class is
        /// assigned.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string controlNameForAction = "&" + GetVariableNameFromId("Action");
            CssClasses columnClassListForAction = new CssClasses();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                columnClassListForAction = this.GetColumnClassListForAction();
            }
            string columnHeaderClass = columnClassListForAction.GetValueForEventCodeAssignment();

            sb.AppendLine(controlNameForAction + ".ColumnHeaderClass = " + columnHeaderClass);
        }

        /// <summary>
        /// Like AppendColumnHeaderInitialization, but it also appends the row class when one is
        /// given, and assigns the result to the cell's ColumnClass. For example, a row class "Odd"
        /// on a responsive form becomes the action's column classes plus "Odd".
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlNameForAction = "&" + GetVariableNameFromId("Action");
            CssClasses columnClassListForAction = new CssClasses();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                columnClassListForAction = this.GetColumnClassListForAction();
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClassListForAction.AddClass(rowClass);
            }
            string columnClass = columnClassListForAction.GetValueForEventCodeAssignment();

            sb.AppendLine(controlNameForAction + ".ColumnClass = " + columnClass);
        }

        /// <summary>
        /// Returns the event-code condition that marks the action as visible. Buttons and images
        /// are controls. Text actions are variables, referenced with an "&amp;" prefix. This
        /// switches on the stored Type rather than the effective type.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    {
                        return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                    }
                case ActionTypeEnum.Text:
                    {
                        return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                    }
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }

        /// <summary>
        /// The checks run in order: a condition text or security each make visibility conditional
        /// straight away. Otherwise, an action using row selection is conditional only when
        /// ShowActionOnlyIfAvailable is set.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (!(string.IsNullOrEmpty(GetConditionText())))
            {
                return true;
            }

            if (this.Security)
            {
                return true;
            }

            if (this.EffectiveRowSelection() != ActionRowSelectionType_Enum.None)
            {
                return this.ShowActionOnlyIfAvailable;
            }

            return false;
        }

        /// <summary>
        /// Resolves the name that event code uses for this action. Images are grid variables inside
        /// a grid column but controls elsewhere, which matches how GenerateActionInGrid and
        /// GenerateActionOutsideGrid render them.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        return this.GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        return this.GetControlNameFromId("ActionControl");
                }

                // Reached only for an effective type outside the three handled values.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        /// <summary>
        /// The same id string that the generators pass to GetVariableNameFromId, so base-class code
        /// that builds the variable name from it gets the same name.
        /// </summary>
        internal override string VariableInternalId
        {
            get { return "Action"; }
        }

        public override bool IsComboAction
        {
            get { return (this.Parent is ActionGroupNode); }
        }

        /// <summary>
        /// Returns the grid the action belongs to as a row action: the nearest BaseGridNode when
        /// the action is in a grid column, directly or through an action group. Otherwise it
        /// returns the grid above an enclosing free-style section. If neither applies, it returns
        /// null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if ((this.Parent is GridColumnsNode) || ((this.Parent is ActionGroupNode) && (this.Parent.Parent is GridColumnsNode)))
                {
                    return this.GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection == null)
                {
                    return null;
                }

                return freeStyleSection.GetParent<BaseGridNode>();
            }
        }

        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns the fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }

        #endregion

        /// <summary>
        /// Exposes the internal name, the same value IWebFormAction.Id returns.
        /// </summary>
        public string GetName()
        {
            return this.InternalName;
        }
    }
}

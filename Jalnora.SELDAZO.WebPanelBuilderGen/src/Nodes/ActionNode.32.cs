/*
 * Models one action in a web panel form designer and turns it into form markup and event code.
 * Each property is stored in the node's property bag. Defaults, visibility and validity depend on
 * the parent node (grid columns, an actions group, a combo, attributes) and on the action type.
 * GetWebForm builds classic markup through the WebForm helpers. GetAbstractWebForm goes to
 * GenerateActionInGrid or GenerateActionOutsideGrid, which build responsive markup through
 * WebLayoutHelper and add size-based classes taken from the four ShowIn flags. Other members emit
 * code lines for column classes and visibility checks, and resolve the control or variable name
 * that other code refers to.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using System.ComponentModel;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using System.Text.RegularExpressions;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node as "Action", with InternalName as its caption. It also declares a table
    /// control named "ActionContainerTable_{InternalName}", which GetTableContainerControlName
    /// resolves through the "ContainerTable" id.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action",
        typeof(Icons), CaptionProperties = "InternalName",
        InternalNameDescription = "ActionName")]
    [ControlDef("ContainerTable",
        ControlType_Enum.TABLE,
        ControlVisibilityType_Enum.Variable,
        "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction,
        INodeGetValues, IWebFormAction
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Stored under "Type" in the property bag. Its default comes from GetDefaultValue. IsValid
        /// rejects Button when the parent is GridColumnsNode, and IsVisibleProperty hides it inside
        /// a combo.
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
        /// Defaults to true, and IsVisibleProperty shows it only when the parent is an
        /// AttributesNode.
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
        /// Read through GetClassType. When no value is set, GetDefaultValue supplies one from
        /// GetThemeDefaultValue, which depends on Type. IsValid accepts any value.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Its default comes from the designer settings. It is shown only for Image actions placed
        /// directly in grid columns. Both grid generators treat zero as "leave column sizing alone"
        /// and skip ColAutoResize and ColWidth.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver()]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Shown only for an action inside an actions group that is not itself inside a grid, so it
        /// never appears together with Position.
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
        /// Its choices come from GetValues, which lists the action regions of the current layout
        /// object. It is shown only for an actions group whose parent is a grid, the opposite of
        /// Region.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver()]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Hidden inside a combo. The grid generators pass it on as the "ReturnOnClick" column
        /// parameter.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The four responsive flags default in a chain: ExtraSmall follows Small, Small follows
        /// Medium, Medium follows Large, and Large defaults to true. An untouched node therefore
        /// shows at every size. Clearing only ShowInLarge makes the three smaller flags default to
        /// false as well. They are shown only when the form uses the Responsive generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// Its default comes from the designer settings. HasConditionalVisibility falls back to it
        /// when no condition or security applies and row selection is non-zero.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies value lists for selection properties, and only "Position" gets one. Every other
        /// name gives an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                // The layout object depends on the root form's generator: the responsive layout
                // for Responsive, otherwise the classic one. Both are looked up through
                // LayoutObjectCache by entity key and model.
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }
                // Each region string is used both as the stored value and as the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }


        /// <summary>
        /// Returns true when it supplies a default. Theme is the one case here that can return
        /// false, when GetThemeDefaultValue finds no class. Names not handled here go to the base
        /// class.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    value = GetThemeDefaultValue();
                    return value != null;
                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                case "Type":
                    // Actions in grid columns default to Text, because Button is invalid there. An
                    // actions group may supply its own default type. If it gives null, or the
                    // parent is anything else, the default is Button.
                    value = null;
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                    }
                    else if (this.Parent is ActionsNode)
                    {
                        value = (this.Parent as ActionsNode).GetDefaultActionType();
                    }
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                case "ShowInExtraSmall":
                    // These three read from the passed property bag rather than from the node, so
                    // an unsaved change to a larger size flows down to the smaller defaults.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "Tooltip":
                    // Only Image actions get a tooltip by default. It is InternalName with a space
                    // between each lowercase letter and a following uppercase letter, so
                    // "DeleteRecord" becomes "Delete Record". Other types get an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// First asks a parent ActionsNode for the class that the layout defines for the current
        /// type. If there is no such parent, or it returns null, a fixed class name per type is
        /// used: Button depends on whether the generator is Responsive, Text gets an empty class,
        /// and Image gets "Image_Action". Null is returned only when neither step covers the type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object defaultValue = null;

            if (this.Parent is ActionsNode)
            {
                ActionsNode parentActionNode = this.Parent as ActionsNode;
                ActionTypeEnum actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        defaultValue = parentActionNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        defaultValue = parentActionNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        defaultValue = parentActionNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            if (defaultValue == null)
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                            defaultValue = new ClassType(this.Model, "LanviRaButton_MainAction");
                        else
                            defaultValue = new ClassType(this.Model, "Button_Standard");
                        break;
                    case ActionTypeEnum.Text:
                        defaultValue = new ClassType(this.Model, "");
                        break;
                    case ActionTypeEnum.Image:
                        defaultValue = new ClassType(this.Model, "Image_Action");
                        break;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Visibility depends on the parent chain. Anything not listed falls through to the base
        /// class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Theme":
                    return !(this.Parent is ComboNode);
                case "Region":
                    // Region applies to actions groups outside grids and Position to actions
                    // groups inside them, so at most one of the two is ever shown.
                    return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ImageColumnWidth":
                    ActionTypeEnum actionType = propertyBag.GetPropertyValue<ActionTypeEnum>("Type"); // Get type from property bag to show changes before model update
                    return ((actionType == ActionTypeEnum.Image) && (this.Parent is GridColumnsNode));
                case "Type":
                    return !(this.Parent is ComboNode);
                case "ReturnOnClick":
                    return !(this.Parent is ComboNode);
                case "Position":
                    return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "ShowActionOnlyIfAvailable":
                    // An example: an action in a combo, whose parent is an actions group, whose
                    // parent is a grid, shows the flag. The same combo under an actions group
                    // outside a grid hides it.
                    if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                    {
                        return true;
                    }
                    if ((this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode))
                    {
                        return this.Parent.Parent.Parent is BaseGridNode;
                    }
                    return false;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Type Button is refused under grid columns, which matches the exception both grid
        /// generators throw for buttons. Theme accepts anything.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    return true;
                case "Type":
                    if (((ActionTypeEnum)value) == ActionTypeEnum.Button)
                    {
                        if (this.Parent is GridColumnsNode)
                        {
                            return false;
                        }
                    }
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty.
                return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        /// <summary>
        /// Builds classic form markup. Actions inside a combo produce an empty string here, while
        /// GetAbstractWebForm throws for them.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            var staticControls = new StringBuilder();
            if (this.Parent is ComboNode)
            {
                return staticControls.ToString();
            }

            // When no event type is set, the action is bound to the "Enter" event.
            string eventName = (this.EventType != EventsType_Enum.None) ? this.GetEventNameFromId("Event") : "Enter";
            string controlClassName;

            // Inside grid columns, Text and Image actions become read-only grid variable columns
            // that carry the event and ReturnOnClick. A Button stops generation with an exception.
            if (this.Parent is GridColumnsNode)
            {
                var gridParm = new Dictionary<string, object>();
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        gridParm["eventGX"] = eventName;
                        gridParm["ColReadOnly"] = true;
                        gridParm["ReturnOnClick"] = this.ReturnOnClick;
                        staticControls.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridParm));
                        break;
                    case ActionTypeEnum.Image:
                        // A width of zero keeps the column's automatic sizing.
                        if (this.ImageColumnWidth > 0)
                        {
                            gridParm["ColAutoResize"] = false;
                            gridParm["ColWidth"] = this.ImageColumnWidth;
                        }
                        gridParm["eventGX"] = eventName;
                        gridParm["ReturnOnClick"] = this.ReturnOnClick;
                        if (this.AlternateText != null)
                        {
                            gridParm.Add("alt", this.AlternateText);
                        }
                        staticControls.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridParm));
                        break;
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                return staticControls.ToString();
            }

            // Outside a grid, Button and Image render as named controls and Text as a read-only
            // variable. Each carries the tooltip as a title.
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    controlClassName = this.Theme.ToString();
                    var buttonParm = new Dictionary<string, object>();
                    buttonParm.Add("title", this.Tooltip);
                    staticControls.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), controlClassName, this.Caption, eventName, buttonParm));
                    break;
                case ActionTypeEnum.Image:
                    controlClassName = this.Theme.ToString();
                    Jalnora.Genexus.Common.Objects.Image image = null;
                    string imageFilePath = string.Empty;
                    // The image path is the image object's key as text. It stays empty when no
                    // image is set or the reference does not resolve to an Image.
                    if (this.Image != null)
                    {
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                        if (image != null)
                        {
                            imageFilePath = image.Key.ToString();
                        }
                    }
                    var imageParm = new Dictionary<string, object>();
                    if (this.AlternateText != null)
                    {
                        imageParm.Add("alt", this.AlternateText);
                    }
                    staticControls.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), controlClassName, imageFilePath, eventName, this.Tooltip, imageParm));
                    break;
                case ActionTypeEnum.Text:
                    controlClassName = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
                    var variableParm = new Dictionary<string, object>();
                    variableParm.Add("eventGX", eventName);
                    variableParm.Add("ReadOnly", true);
                    variableParm.Add("title", this.Tooltip);
                    staticControls.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), controlClassName, null, variableParm));
                    break;
            }
            return staticControls.ToString();
        }

        /// <summary>
        /// Responsive version of the grid path. Besides the event and ReturnOnClick it sets
        /// ColVisible and a ColumnClass built from the four ShowIn flags, joined with spaces.
        /// </summary>
        private string GenerateActionInGrid()
        {
            var staticControls = new StringBuilder();
            var controlParm = new Dictionary<string, object>();
            string eventName = (this.EventType != EventsType_Enum.None) ? this.GetEventNameFromId("Event") : "Enter";
            switch (this.Type)
            {
                case ActionTypeEnum.Text:
                    controlParm["eventGX"] = eventName;
                    controlParm["ColReadOnly"] = true;
                    controlParm["ReturnOnClick"] = this.ReturnOnClick;
                    controlParm["ColVisible"] = this.Visible;
                    var controlClassList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                    var columnClass = string.Join(" ", controlClassList.ToArray());
                    controlParm["ColumnClass"] = columnClass;
                    // The Text theme is merged with "K2BT_TextAction" through
                    // UniqueWordList.AddUniqueWord. When there is no theme, the base string is
                    // empty.
                    string textClass = UniqueWordList.AddUniqueWord((this.Theme != null) ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
                    staticControls.Append(
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(
                        this.GetVariableNameFromId("Action"),
                        textClass, "",
                        null,
                        controlParm
                    ));
                    break;
                case ActionTypeEnum.Image:
                    if (this.ImageColumnWidth > 0)
                    {
                        controlParm["ColAutoResize"] = false;
                        controlParm["ColWidth"] = this.ImageColumnWidth;
                    }
                    controlParm["eventGX"] = eventName;
                    controlParm["ReturnOnClick"] = this.ReturnOnClick;
                    controlParm["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
                    if (this.AlternateText != null)
                    {
                        controlParm.Add("alt", this.AlternateText);
                    }
                    staticControls.Append(
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(
                        this.GetVariableNameFromId("Action"),
                        this.Theme.ToString(), "",
                        null,
                        controlParm
                    ));
                    break;
                // Buttons cannot be grid cells, which is consistent with IsValid rejecting this
                // type under GridColumnsNode.
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            return staticControls.ToString();
        }


        /// <summary>
        /// Responsive generation entry point: combos are refused, grid columns go to
        /// GenerateActionInGrid, and everything else goes to GenerateActionOutsideGrid.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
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
        /// Emits one assignment to the action variable's ColumnHeaderClass. Each responsive class
        /// becomes "ThemeClass:x" and the classes are joined with + !" " + so the generated code
        /// adds spaces between them. For example, classes a and b give &amp;V.ColumnHeaderClass =
        /// ThemeClass:a + !" " + ThemeClass:b. Without the Responsive generator the list stays
        /// empty and nothing follows the equals sign.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string controlVariableName = "&" + this.GetVariableNameFromId("Action");
            List<string> themeClassList = new List<string>();
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                themeClassList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            string columnClass = String.Join(" + !\" \" + ", themeClassList.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(controlVariableName + ".ColumnHeaderClass = " + columnClass);
        }

        /// <summary>
        /// Same construction as AppendColumnHeaderInitialization, but it targets ColumnClass and
        /// appends rowClass last when it is non-empty. For example, responsive class a and row
        /// class r give ThemeClass:a + !" " + ThemeClass:r.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string controlVariableName = "&" + this.GetVariableNameFromId("Action");
            List<string> themeClassList = new List<string>();
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                themeClassList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            if (!String.IsNullOrEmpty(rowClass))
            {
                themeClassList.Add(rowClass);
            }
            string columnClass = String.Join(" + !\" \" + ", themeClassList.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(controlVariableName + ".ColumnClass = " + columnClass);
        }

        /// <summary>
        /// Returns a code condition that tests whether the action is shown. Buttons and images are
        /// checked through their control name, and text actions through their "&amp;"-prefixed
        /// variable. Any other type throws.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
            }
            // Shouldn't get there
            throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// Reports whether generated code must decide the action's visibility at run time. A
        /// non-empty condition text or enabled security always requires it. Otherwise an effective
        /// row selection of zero rules it out, and any other value defers to
        /// ShowActionOnlyIfAvailable.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            string condition = null;
            if (this.Condition != null)
            {
                condition = (string)this.Condition.Data;
            }
            if (!String.IsNullOrEmpty(condition) || this.HasSecurityEnabled)
            {
                return true;
            }
            if (this.EffectiveRowSelection() == 0)
            {
                return false;
            }
            return ShowActionOnlyIfAvailable;
        }

        /// <summary>
        /// Name that generated code uses to refer to the action. Buttons use the control name and
        /// text actions use the "&amp;"-prefixed variable. Images use the variable inside grid
        /// columns, where they are rendered as grid variables, and the control name elsewhere. An
        /// unknown type throws.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                if (this.Type == ActionTypeEnum.Button)
                {
                    return this.GetControlNameFromId("ActionControl");
                }
                else if (this.Type == ActionTypeEnum.Text)
                {
                    return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                else if (this.Type == ActionTypeEnum.Image)
                {
                    if (this.Parent is GridColumnsNode)
                    {
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    }
                    return this.GetControlNameFromId("ActionControl");
                }
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        internal override string VariableInternalId
        {
            get { return "Action"; }
        }

        public override bool IsComboAction
        {
            get { return this.Parent is ComboNode; }
        }

        /// <summary>
        /// Finds the grid whose rows hold this action: directly in grid columns, or in a combo
        /// placed in grid columns. Otherwise it looks for a free-style section ancestor and returns
        /// that section's grid. It returns null when neither applies.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if ((this.Parent is GridColumnsNode) || ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode)))
                {
                    return this.GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode freeStyleSectionParent = SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode; // In case of grids are children of free style sections
                if (freeStyleSectionParent != null)
                {
                    return freeStyleSectionParent.GetParent<BaseGridNode>();
                }
                return null;
            }
        }


        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }

        /// <summary>
        /// Collects the per-type inputs and passes them to the static overload. Text uses a
        /// variable name and Button and Image use a control name. The Image event name always comes
        /// from the "Event" id, with no "Enter" fallback.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Jalnora.Genexus.Common.Objects.Image image = null;
            string controlClassName = null;
            string variableName = null;
            string controlName = null;
            string eventName = null;

            switch (this.Type)
            {
                case ActionTypeEnum.Image:
                    if (this.Image != null)
                    {
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    }
                    eventName = GetEventNameFromId("Event");
                    controlClassName = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    controlClassName = UniqueWordList.AddUniqueWord((this.Theme != null) ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    eventName = (this.EventType != EventsType_Enum.None) ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Button:
                    controlClassName = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    eventName = (this.EventType != EventsType_Enum.None) ? GetEventNameFromId("Event") : "Enter";
                    break;
            }
            return GenerateActionOutsideGrid(this.Type, controlClassName, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Builds responsive markup outside grids. The given theme is followed by a space and a
        /// size class chosen by type from the four ShowIn flags. Text is a read-only variable with
        /// no label. An Image without an image object gets an empty path. Types not listed return
        /// null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string controlClassName;
            string imageFilePath;
            Dictionary<string, object> controlParm;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    controlClassName = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    controlParm = new Dictionary<string, object>();
                    controlParm.Add("title", tooltip);
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, controlClassName, caption, eventName, controlParm);
                case ActionTypeEnum.Text:
                    controlClassName = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    var variableParm = new Dictionary<string, object>();
                    variableParm.Add("eventGX", eventName);
                    variableParm.Add("ReadOnly", true);
                    variableParm.Add("title", tooltip);
                    variableParm["labelPosition"] = "None";
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, controlClassName, "", null, variableParm);
                case ActionTypeEnum.Image:
                    controlClassName = baseTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    imageFilePath = string.Empty;
                    if (image != null)
                    {
                        imageFilePath = image.Key.ToString();
                    }
                    controlParm = new Dictionary<string, object>();
                    controlParm.Add("eventGX", eventName);
                    controlParm.Add("title", tooltip);
                    if (alternateText != null)
                    {
                        controlParm.Add("alt", alternateText);
                    }
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, controlClassName, imageFilePath, controlParm);
            }
            return null;
        }
    }
}

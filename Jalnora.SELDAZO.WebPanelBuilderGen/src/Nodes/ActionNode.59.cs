/*
 * Turns one action of a web panel design tree (a button, an image or a read-only text variable)
 * into web form markup and into lines of event code, and supplies its property defaults,
 * visibility and validation to the designer. The parent node decides the output. Under a ComboNode
 * the action renders nothing. Under GridColumnsNode it renders as a grid column variable. Anywhere
 * else it is a standalone control. Property values live in the base node's property bag through
 * GetPropertyValue/SetPropertyValue, and GetDefaultValue, GetValues, IsVisibleProperty and IsValid
 * answer for them by property name. The responsive ShowIn* flags take their defaults in a chain
 * from Large down to ExtraSmall.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Properties.DefaultValueGetters;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Artech.Genexus.Common.Helpers;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Definitions.Prompts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   /// <summary>
   /// The ControlDef attribute declares a container table control whose name is built from
   /// InternalName; GetTableContainerControlName resolves it through the "ContainerTable" id.
   /// </summary>
   [NodeDefinition("Action", true,
    imageResourceName: @"LanviRa.Resources.Icons, Action", imageResourceType: typeof(Icons),
       InternalNameDescription = "ActionName",
       CaptionProperties = "InternalName")]

   [ControlDef("ContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Visible, @"ActionContainerTable_{InternalName}", true)]
   public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
    {
       public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
           : base(parent, formDesignerPart)
       {
       }

       /// <summary>
       /// Gives the name that generated event code uses for this action. Buttons are named
       /// controls, text actions are '&amp;' variables, and images are '&amp;' variables only
       /// inside grid columns. Any other Type throws.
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
                    return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                else if (this.Type == ActionTypeEnum.Image)
                {
                    // Inside grid columns GetWebForm renders an image action as a grid variable,
                    // so code must address it as a variable there; elsewhere it is an image
                    // control.
                    if (this.Parent is GridColumnsNode)
                        return String.Format("&{0}", this.GetVariableNameFromId("Action"));
                    else
                        return this.GetControlNameFromId("ActionControl");
                }

                throw new Exception.WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }
       /// <summary>
       /// "Action" is the same id that every GetVariableNameFromId call in this class passes, so
       /// the variable name and this internal id stay in step.
       /// </summary>
       internal override string VariableInternalId
       {
           get
           {
               return "Action";
           }
       }

       /// <summary>
       /// Combo actions render no markup in GetWebForm and make GetAbstractWebForm throw.
       /// </summary>
       public override bool IsComboAction
       {
           get
           {
               return this.Parent is ComboNode;
           }
       }

       /// <summary>
       /// Finds the grid that owns an action repeated per row: an action directly in grid columns,
       /// one inside a combo in grid columns, or one anywhere under a FreeStyleSection. Returns
       /// null for actions outside any of these.
       /// </summary>
       public BaseDesignerNode GetGridIfIsInRowGridAction
       {
           get
           {
               if (this.Parent is GridColumnsNode)
                   return this.GetParent<BaseGridNode>();
               if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                   return this.GetParent<BaseGridNode>();

               // The "ancestor::" query matches an enclosing FreeStyleSection at any depth, not
               // only the direct parent, and the cast expects that element to be a
               // FreeStyleSectionNode.
               FreeStyleSectionNode section = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
               if (section != null)
                   return section.GetParent<BaseGridNode>();

               return null;
           }
       }

       /// <summary>
       /// Uses InternalName when it is non-empty; a null or empty name falls back to the base
       /// caption.
       /// </summary>
       public override string InternalCaption
       {
           get
           {
               if (!string.IsNullOrEmpty(this.InternalName))
                   return this.InternalName;
               return base.InternalCaption;
           }
       }

       #region Generation

        /// <summary>
        /// Builds classic (non-abstract) markup. A combo parent yields an empty string. In grid
        /// columns, text and image actions become grid variables. Outside a grid, each of the three
        /// types becomes its own control. A Type outside the switch cases leaves the builder empty.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is ComboNode)
                return sb.ToString();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridProperties = new Dictionary<string, object>();
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        // A Custom event type uses the event named from the "Event" id; every
                        // other EventType wires the action to "Enter".
                        gridProperties["eventGX"] = this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter";
                        gridProperties["ColReadOnly"] = true;
                        gridProperties["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridProperties));
                        break;
                    case ActionTypeEnum.Image:
                        // A width of 0 leaves the column auto-resizing; a width of, say, 40 turns
                        // ColAutoResize off and fixes ColWidth at 40.
                        if (this.ImageColumnWidth > 0)
                        {
                            gridProperties["ColAutoResize"] = false;
                            gridProperties["ColWidth"] = this.ImageColumnWidth;
                        }
                        gridProperties["eventGX"] = this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter";
                        gridProperties["ReturnOnClick"] = this.ReturnOnClick;
                        // alt is added only for a non-null AlternateText; an empty string is still
                        // added.
                        if (this.AlternateText != null)
                            gridProperties.Add("alt", this.AlternateText);
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridProperties));
                        break;
                    // IsValid rejects Button for actions under GridColumnsNode, and the Type
                    // default there is Text, so this throw is reached only by a value set around
                    // those checks.
                    case ActionTypeEnum.Button:
                        throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
            else
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        string buttonClass = this.Theme.ToString();
                        Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
                        buttonProperties.Add("title", this.Tooltip);
                        sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), buttonClass, this.Caption, this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter", buttonProperties));
                        break;
                    case ActionTypeEnum.Image:
                        string imageClass = this.Theme.ToString();
                        // The image key stays empty when no image is referenced or when the
                        // reference does not resolve to an Image object in the model.
                        KBObjectReference imageReference = this.Image;
                        Jalnora.Genexus.Common.Objects.Image image = null;
                        string imageKey = string.Empty;
                        if (imageReference != null)
                        {
                            image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                            if (image != null)
                                imageKey = image.Key.ToString();
                        }
                        Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                        if (this.AlternateText != null)
                            imageProperties.Add("alt", this.AlternateText);
                        sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), imageClass, imageKey, this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, imageProperties));
                        break;
                    case ActionTypeEnum.Text:
                        // A null Theme gives an empty class here, while the other branches call
                        // ToString on Theme directly.
                        string textClass = this.Theme != null ? this.Theme.ToString() : string.Empty;
                        Dictionary<string, object> textProperties = new Dictionary<string, object>();
                        textProperties.Add("eventGX", this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter");
                        textProperties.Add("ReadOnly", true);
                        textProperties.Add("title", this.Tooltip);
                        sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), textClass, null, textProperties));
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Responsive counterpart of the grid branch of GetWebForm. It adds a ColumnClass built
        /// from the responsive visibility flags, and for text actions it also sets ColVisible from
        /// Visible.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties = new Dictionary<string, object>();
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                case ActionTypeEnum.Image:
                    if (this.ImageColumnWidth > 0)
                    {
                        properties["ColAutoResize"] = false;
                        properties["ColWidth"] = this.ImageColumnWidth;
                    }
                    properties["eventGX"] = this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter";
                    properties["ReturnOnClick"] = this.ReturnOnClick;
                    // The class list is joined with single spaces, so two classes "a" and "b"
                    // become "a b"; an empty list gives an empty ColumnClass.
                    properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
                    if (this.AlternateText != null)
                        properties.Add("alt", this.AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, properties));
                    break;
                case ActionTypeEnum.Text:
                    properties["eventGX"] = this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter";
                    properties["ColReadOnly"] = true;
                    properties["ReturnOnClick"] = this.ReturnOnClick;
                    properties["ColVisible"] = this.Visible;
                    properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, properties));
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Responsive markup for actions outside a grid. Each type joins its theme class and a
        /// responsive class for its own kind with one space, e.g. theme "T" and responsive class
        /// "R" give "T R". Returns null when Type matches none of the three cases.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            string themeClass;
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    themeClass = this.Theme.ToString();
                    themeClass = themeClass + " " + WebLayoutHelper.GetResponsiveButtonClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                    Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
                    buttonProperties.Add("title", this.Tooltip);
                    // The button's event is passed as an argument here, whereas image and text
                    // actions carry it as an "eventGX" property.
                    return WebLayoutHelper.Button(this.GetControlNameFromId("ActionControl"), themeClass, this.Caption, this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter", buttonProperties);
                case ActionTypeEnum.Image:
                    themeClass = this.Theme.ToString();
                    themeClass = themeClass + " " + WebLayoutHelper.GetResponsiveImageClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                    KBObjectReference imageReference = this.Image;
                    Jalnora.Genexus.Common.Objects.Image image = null;
                    string imageKey = string.Empty;
                    if (imageReference != null)
                    {
                        image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                        if (image != null)
                            imageKey = image.Key.ToString();
                    }
                    Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                    imageProperties.Add("eventGX", this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter");
                    imageProperties.Add("title", this.Tooltip);
                    if (this.AlternateText != null)
                        imageProperties.Add("alt", this.AlternateText);
                    return WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), themeClass, imageKey, imageProperties);
                case ActionTypeEnum.Text:
                    themeClass = this.Theme != null ? this.Theme.ToString() : string.Empty;
                    themeClass = themeClass + " " + WebLayoutHelper.GetResponsiveAttributeClass(this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
                    Dictionary<string, object> textProperties = new Dictionary<string, object>();
                    textProperties.Add("eventGX", this.EventType == EventTypeEnum.Custom ? this.GetEventNameFromId("Event") : "Enter");
                    textProperties.Add("ReadOnly", true);
                    textProperties.Add("title", this.Tooltip);
                    // labelPosition "None" makes the action's variable render with no label.
                    textProperties["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(this.GetVariableNameFromId("Action"), themeClass, "", null, textProperties);
            }

            return null;
        }

        /// <summary>
        /// Chooses the responsive generator by parent: a combo parent throws, while GetWebForm
        /// returns an empty string in that case. Grid columns use the grid form, and anything else
        /// uses the standalone form.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
                throw new Exception.WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            if (this.Parent is GridColumnsNode)
                return this.GenerateActionInGrid();
            return this.GenerateActionOutsideGrid();
        }

        /// <summary>
        /// Writes one line of event code that sets the column header class of the action's grid
        /// variable. Responsive classes are added only under the AdaptiveResponsive generator, so
        /// with any other generator the line ends in an empty expression after "=".
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string variableName = "&" + this.GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AdaptiveResponsive)
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            // Each class is prefixed "ThemeClass:" and the pieces are joined by `+ !" " +`, so
            // classes X and Y yield `ThemeClass:X + !" " + ThemeClass:Y`, a generated expression
            // that concatenates them with a space.
            string classExpression = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(variableName + ".ColumnHeaderClass = " + classExpression);
        }

        /// <summary>
        /// Same pattern as AppendColumnHeaderInitialization, but it targets ColumnClass and appends
        /// rowClass last when it is non-empty. With no responsive classes and rowClass "R", the
        /// line is `&amp;&lt;var&gt;.ColumnClass = ThemeClass:R`.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variableName = "&" + this.GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AdaptiveResponsive)
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            if (!string.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);
            string classExpression = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(variableName + ".ColumnClass = " + classExpression);
        }

        /// <summary>
        /// Returns a condition on the Visible property. Button and image actions test their control
        /// name, text actions test their '&amp;' variable, and any other Type throws with the
        /// InternalName in the message.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = this.Type;
            if (actionType == ActionTypeEnum.Button || actionType == ActionTypeEnum.Image)
                return this.GetControlNameFromId("ActionControl") + ".Visible = True";
            if (actionType == ActionTypeEnum.Text)
                return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";

            throw new Exception.WebPanelDesignerException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// Checks in order: a non-empty condition makes visibility conditional, and so does enabled
        /// security. Then no row selection makes it unconditional. Only when rows are selectable
        /// does ShowActionOnlyIfAvailable decide.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            ConditionType condition = this.Condition;
            string conditionData = condition != null ? condition.Data : null;
            if (!string.IsNullOrEmpty(conditionData))
                return true;
            if (this.HasSecurityEnabled)
                return true;
            if (this.EffectiveRowSelection() == RowSelection_Enum.None)
                return false;
            return this.ShowActionOnlyIfAvailable;
        }

        /// <summary>
        /// Resolves the control declared by the class-level ControlDef for "ContainerTable".
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns a fixed help page id, the same for every action node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }
       #endregion

       #region Properties

        /// <summary>
        /// Stored in the property bag under "Type". GetDefaultValue picks the default from the
        /// parent, IsValid refuses Button under grid columns, and ControlName and the generators
        /// branch on this value.
        /// </summary>
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public override ActionTypeEnum Type
        {
            get
            {
                return base.GetPropertyValue<ActionTypeEnum>("Type");
            }
            set
            {
                base.SetPropertyValue("Type", value);
            }
        }

        /// <summary>
        /// Defaults to true and is shown only when the parent is an AttributesNode (see
        /// IsVisibleProperty).
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public override bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                base.SetPropertyValue("NoSkip", value);
            }
        }

        /// <summary>
        /// Its choices come from GetValues, which lists the action regions of the current layout
        /// object. It is shown only for actions in an ActionsNode that belongs to a grid.
        /// </summary>
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get
            {
                return base.GetPropertyValue<string>("Position");
            }
            set
            {
                base.SetPropertyValue("Position", value);
            }
        }

        /// <summary>
        /// Returns true when a default is supplied. Theme is the one case here that can return
        /// false, when no class is found. The responsive flags chain: ExtraSmall defaults to Small,
        /// Small to Medium, and Medium to Large, which defaults to true. So if only ShowInLarge is
        /// set to false, all four read false.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    value = this.GetThemeDefaultValue();
                    return value != null;
                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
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
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // Inserts a space (not a minus sign) between a lowercase letter and the
                        // uppercase letter after it. "DeleteRow" becomes "Delete Row", and
                        // "getURLPath" becomes "get URLPath", because capitals in a row are not
                        // split.
                        string nameWithMinusSigns = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        value = nameWithMinusSigns;
                    }
                    else
                        value = string.Empty;
                    return true;
                // Grid columns default to Text, which agrees with IsValid refusing Button there.
                // An ActionsNode parent may supply its own default type. Otherwise the type is
                // Button, which also covers an ActionsNode that returns null.
                case "Type":
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    if (this.Parent is ActionsNode)
                    {
                        ActionTypeEnum? defaultActionType = (this.Parent as ActionsNode).GetDefaultActionType();
                        if (defaultActionType != null)
                        {
                            value = defaultActionType;
                            return true;
                        }
                    }
                    value = ActionTypeEnum.Button;
                    return true;
                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        /// <summary>
        /// Asks a parent ActionsNode for the class that its layout defines for this action's type.
        /// When there is none, or the parent is not an ActionsNode, it falls back to a fixed class
        /// per type. The result is null only when Type matches none of the three cases.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object defaultValue = null;
            ActionsNode parentActions = this.Parent as ActionsNode;
            if (parentActions != null)
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        defaultValue = parentActions.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        defaultValue = parentActions.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        defaultValue = parentActions.GetLayoutDefinedImageClassValue();
                        break;
                    default:
                        break;
                }
            }

            if (defaultValue == null)
            {
                ActionTypeEnum actionType = this.Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        defaultValue = new ClassType(this.FormDesignerPart.Model, "Attribute");
                        break;
                    case ActionTypeEnum.Button:
                        // Non-responsive generators get the standard button class; the
                        // AdaptiveResponsive generator gets a main-action button class instead.
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AdaptiveResponsive)
                            defaultValue = new ClassType(this.FormDesignerPart.Model, "Button_Standard");
                        else
                            defaultValue = new ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
                        break;
                    case ActionTypeEnum.Image:
                        defaultValue = new ClassType(this.FormDesignerPart.Model, "Image_Action");
                        break;
                    default:
                        break;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Read through the GetClassType helper rather than the property bag getter. The default
        /// comes from GetThemeDefaultValue, so it changes with Type and parent, and IsValid accepts
        /// any value.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Category("Appearance")]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get
            {
                return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                base.SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Unsigned, so never negative. Its default comes from the designer settings, and 0 keeps
        /// the grid column auto-resizing. It is shown only for image actions in grid columns.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public uint ImageColumnWidth
        {
            get
            {
                return base.GetPropertyValue<uint>("ImageColumnWidth");
            }
            set
            {
                base.SetPropertyValue("ImageColumnWidth", value);
            }
        }

        /// <summary>
        /// Shown only for actions in an ActionsNode that is not under a grid, the exact opposite of
        /// the condition for Position.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public Region_Enum Region
        {
            get
            {
                return base.GetPropertyValue<Region_Enum>("Region");
            }
            set
            {
                base.SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// Answers only "Position", with one item per region that the layout object offers, using
        /// the region as both value and text. The responsive layout object is used under
        /// AdaptiveResponsive and the standard one otherwise, both loaded through LayoutObjectCache
        /// by entity key. Any other property gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObjectToUse = null;
                WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
                if (webForm.WebFormGenerator == WebFormGenerators_Enum.AdaptiveResponsive)
                {
                    layoutObjectToUse = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObjectToUse = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }

                return layoutObjectToUse.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }
       #endregion

       #region Visibility
        /// <summary>
        /// Defaults to the designer settings value and feeds HasConditionalVisibility. It is shown
        /// only for grid-level actions, whether they sit directly in the grid's ActionsNode or in a
        /// combo inside it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public bool ShowActionOnlyIfAvailable
        {
            get
            {
                return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
            }
            set
            {
                base.SetPropertyValue("ShowActionOnlyIfAvailable", value);
            }
        }

        /// <summary>
        /// Each ShowIn* flag's default resolver names the next larger size, matching the chain in
        /// GetDefaultValue, so a change to a larger size carries down to smaller sizes left unset.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get
            {
                return base.GetPropertyValue<bool>("ShowInExtraSmall");
            }
            set
            {
                base.SetPropertyValue("ShowInExtraSmall", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get
            {
                return base.GetPropertyValue<bool>("ShowInSmall");
            }
            set
            {
                base.SetPropertyValue("ShowInSmall", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get
            {
                return base.GetPropertyValue<bool>("ShowInMedium");
            }
            set
            {
                base.SetPropertyValue("ShowInMedium", value);
            }
        }

        /// <summary>
        /// The root of the responsive chain: its fixed default of true is what the smaller sizes
        /// inherit when left unset.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get
            {
                return base.GetPropertyValue<bool>("ShowInLarge");
            }
            set
            {
                base.SetPropertyValue("ShowInLarge", value);
            }
        }

        /// <summary>
        /// Copied into the grid column properties as ReturnOnClick by both grid generators. It is
        /// hidden for combo actions.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get
            {
                return base.GetPropertyValue<bool>("ReturnOnClick");
            }
            set
            {
                base.SetPropertyValue("ReturnOnClick", value);
            }
        }

        /// <summary>
        /// Visibility depends mainly on the parent chain. For an action in an ActionsNode under a
        /// BaseGridNode, Position and ShowActionOnlyIfAvailable show and Region hides. Without a
        /// grid above the ActionsNode, it is the other way round.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    return !(this.Parent is ComboNode);
                case "ImageColumnWidth":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ShowActionOnlyIfAvailable":
                    // The second branch covers a combo that groups actions inside a grid's
                    // ActionsNode, so its members get the same option as actions placed directly
                    // there.
                    return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                        || (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // This is the same generator check that gates the responsive class lists in
                    // AppendColumnHeaderInitialization and AppendConditionalCellClassCode.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AdaptiveResponsive;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        /// <summary>
        /// Theme accepts any value. For Type, only Button can fail, and only under GridColumnsNode,
        /// which keeps the grid generators away from their Button throws. Every other property goes
        /// to the base validation.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    return true;
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                    {
                        if (!(this.Parent is GridColumnsNode))
                            return true;
                        else
                           return false;
                    }
                    else
                        return true;
                default:
                    return base.IsValid(propertyName, propertyBag, value);
            }
        }
       #endregion
    }
}

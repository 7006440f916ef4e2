/*
 * Defines a web panel designer action: its properties, the design-time web form markup and
 * abstract layout markup it renders, and the GeneXus setup lines for its grid column classes.
 * Every renderer makes the same checks in the same order. It first tests whether the parent is a
 * combo, which produces no markup of its own. It then tests whether the parent is a grid columns
 * node, and finally branches on Type (Button, Text or Image). A Button inside a grid column
 * throws. Names come from GetControlNameFromId("ActionControl") and
 * GetVariableNameFromId("Action"), so ControlName, the visibility condition and the class code all
 * refer to the controls the markup creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parsers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons),
        InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues
    {
        /// <summary>
        /// All property state is read and written by name through GetPropertyValue and
        /// SetPropertyValue. The string keys below must therefore match the names handled in
        /// GetDefaultValue, IsValid and IsVisibleProperty.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        { }
        /// <summary>
        /// Type selects the rendering path. Its default is Text under a grid columns node,
        /// otherwise the parent actions node's default, and Button when neither gives one. IsValid
        /// refuses Button under a grid columns node.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]

        public override ActionTypeEnum Type { get { return GetPropertyValue<ActionTypeEnum>("Type"); } set { SetPropertyValue("Type", value); } }
        #region IInitialize Members

        /// <summary>
        /// Shown only when the parent is an attributes node, per IsVisibleProperty, with a declared
        /// default of true.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [global::System.ComponentModel.DefaultValue(true)]
        public override bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }
        #endregion
        #region Layout properties

        /// <summary>
        /// Theme is read through GetClassType, not a plain property read. Its default depends on
        /// Type through GetThemeDefaultValue, so changing Type can change the default class. Only
        /// the Text branches below test it for null before calling ToString.
        /// </summary>
        [global::System.ComponentModel.Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [global::System.ComponentModel.Category("Appearance")]
        public ClassType Theme { get { return (ClassType)GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

        /// <summary>
        /// Visible only for Image actions in a grid column. When it is greater than zero, the grid
        /// variable gets ColAutoResize false and ColWidth set to this value. Zero adds neither
        /// parameter. Its default is the designer setting ImageActionColumnWidth.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("Type")]

        public uint ImageColumnWidth { get { return GetPropertyValue<uint>("ImageColumnWidth"); } set { SetPropertyValue("ImageColumnWidth", value); } }

        /// <summary>
        /// Region is visible only for actions in an actions node whose parent is not a grid.
        /// Position covers the grid case, so at most one of the two is shown.
        /// </summary>
        [global::System.ComponentModel.Description("Position")]
        [global::System.ComponentModel.DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [global::System.ComponentModel.Category("Layout")]
        public Region_Enum Region { get { return GetPropertyValue<Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

        /// <summary>
        /// The allowed values are listed by GetValues from the current layout object's
        /// AvailableActionsRegions.
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Layout")]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [global::System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
        public string Position { get { return GetPropertyValue<string>("Position"); } set { SetPropertyValue("Position", value); } }

        /// <summary>
        /// Passed as ReturnOnClick on grid variables. Hidden when the parent is a combo.
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        public bool ReturnOnClick { get { return GetPropertyValue<bool>("ReturnOnClick"); } set { SetPropertyValue("ReturnOnClick", value); } }
        #endregion
        #region Responsive properties

        /// <summary>
        /// Indicates if the action is shown in an Extra small device
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall { get { return GetPropertyValue<bool>("ShowInExtraSmall"); } set { SetPropertyValue("ShowInExtraSmall", value); } }

        /// <summary>
        /// Indicates if the action is shown in a Small device
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall { get { return GetPropertyValue<bool>("ShowInSmall"); } set { SetPropertyValue("ShowInSmall", value); } }

        /// <summary>
        /// Indicates if the action is shown in a Medium device
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium { get { return GetPropertyValue<bool>("ShowInMedium"); } set { SetPropertyValue("ShowInMedium", value); } }

        /// <summary>
        /// Indicates if the action is shown in a Large device
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool ShowInLarge { get { return GetPropertyValue<bool>("ShowInLarge"); } set { SetPropertyValue("ShowInLarge", value); } }
        #endregion
        #region Grid properties

        /// <summary>
        /// Shows this action only if it is available
        /// </summary>
        [NodePropertyDefinition]
        [global::System.ComponentModel.Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable { get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); } set { SetPropertyValue("ShowActionOnlyIfAvailable", value); } }
        #endregion
        #region IBaseDesignerNode Overrides
        //Overrides IBaseDesignerNode
        public override string InternalCaption { get { return String.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName; } }
        #endregion
        #region IBaseWebFormNode members
        /// <summary>
        /// Gets the webform for this action in the edit mode for a design time web form.
        /// </summary>
        /// <param name="webFormPart">The web form part</param>
        /// <returns>The web form for this action</returns>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            // A combo member returns an empty string here, while GetAbstractWebForm throws for the
            // same case.
            StringBuilder sb = new StringBuilder();
            if (IsComboAction)
            {
                return sb.ToString();
            }
            ActionTypeEnum actionType;

            // Inside a grid column the action renders as a grid variable. Outside a grid it
            // renders as a standalone image, button or read-only variable.
            if (Parent is GridColumnsNode) //Variable for action in Grid
            {
                Dictionary<string, object> additionalGridVariableParams = new Dictionary<string, object>();
                actionType = Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Image:
                        // ColAutoResize and ColWidth are added only for a positive width, so a
                        // width of 0 leaves both out.
                        if (ImageColumnWidth > 0)
                        {
                            additionalGridVariableParams["ColAutoResize"] = false;
                            additionalGridVariableParams["ColWidth"] = ImageColumnWidth;
                        }
                        // eventGX gets the generated event name only when EventType is OnClick.
                        // Every other event type binds to "Enter". Each branch below repeats this
                        // rule.
                        additionalGridVariableParams["eventGX"] = (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter";
                        additionalGridVariableParams["ReturnOnClick"] = ReturnOnClick;
                        // alt is added only for non-null AlternateText, so an empty string still
                        // produces an alt entry.
                        if (AlternateText != null)
                            additionalGridVariableParams.Add("alt", AlternateText);
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, additionalGridVariableParams));
                        break;
                    case ActionTypeEnum.Text:
                        additionalGridVariableParams["eventGX"] = (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter";
                        additionalGridVariableParams["ColReadOnly"] = true;
                        additionalGridVariableParams["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, additionalGridVariableParams));
                        break;
                    case ActionTypeEnum.Button:
                        // Buttons are not accepted in a grid column, the same case IsValid rejects
                        // for Type.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
            else //Variable for action outside Grid
            {
                string theme;
                actionType = Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Image:
                        theme = Theme.ToString();
                        KBObjectReference imageReference = Image;
                        // A null reference, or one that does not resolve to an Image object,
                        // yields an empty image name instead of an exception.
                        Genexus.Common.Objects.Image imageObject = (imageReference != null) ? imageReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Image : null;
                        string imageName = (imageObject != null) ? imageObject.Key.ToString() : string.Empty;
                        Dictionary<string, object> additionalImageParameters = new Dictionary<string, object>();
                        if (AlternateText != null)
                            additionalImageParameters.Add("alt", AlternateText);
                        sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), theme, imageName, (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter", Tooltip, additionalImageParameters));
                        break;
                    case ActionTypeEnum.Button:
                        theme = Theme.ToString();
                        Dictionary<string, object> additionalButtonParameters = new Dictionary<string, object>();
                        // For buttons the tooltip is sent as the title parameter. For images,
                        // Tooltip is a separate argument to WebForm.Image.
                        additionalButtonParameters.Add("title", Tooltip);
                        sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption, (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter", additionalButtonParameters));
                        break;
                    case ActionTypeEnum.Text:
                        // A null Theme falls back to an empty class name.
                        theme = (Theme == null) ? string.Empty : Theme.ToString();
                        Dictionary<string, object> parametersForVariable = new Dictionary<string, object>();
                        parametersForVariable.Add("eventGX", (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter");
                        parametersForVariable.Add("ReadOnly", true);
                        parametersForVariable.Add("title", Tooltip);
                        sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), theme, null, parametersForVariable));
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the abstract markup for an action in a grid column. Compared with GetWebForm, it
        /// also sets ColVisible from Visible and a ColumnClass built from the four ShowIn flags.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> parametersForVariable = new Dictionary<string, object>();

            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    parametersForVariable["eventGX"] = (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter";
                    parametersForVariable["ColReadOnly"] = true;
                    parametersForVariable["ReturnOnClick"] = ReturnOnClick;
                    parametersForVariable["ColVisible"] = Visible;
                    // The responsive column classes are joined with single spaces. For example,
                    // classes a and b give "a b".
                    parametersForVariable["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, parametersForVariable));
                    break;
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)//Variable for an action in a Grid with image columnn
                    {
                        parametersForVariable["ColAutoResize"] = false;
                        parametersForVariable["ColWidth"] = ImageColumnWidth;
                    }
                    parametersForVariable["eventGX"] = (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter";
                    parametersForVariable["ReturnOnClick"] = ReturnOnClick;
                    parametersForVariable["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                        parametersForVariable.Add("alt", AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, parametersForVariable));
                    break;
                case ActionTypeEnum.Button:
                    // Same Button rejection as in GetWebForm.
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            // Any Type outside the switch leaves the builder empty and returns an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Builds the abstract markup for an action outside a grid. The class string is the theme
        /// followed by one responsive class chosen from the ShowIn flags. The helper that picks
        /// that class differs per Type: button, attribute or image.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            string theme;

            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    // The theme name and the responsive button class are joined by a single space
                    // into one class string.
                    theme = Theme.ToString() + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> additionalButtonParameters = new Dictionary<string, object>();
                    additionalButtonParameters.Add("title", Tooltip);
                    return WebLayoutHelper.Button(GetControlNameFromId("ActionControl"), theme, Caption, (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter", additionalButtonParameters);
                case ActionTypeEnum.Text:
                    theme = (Theme == null) ? string.Empty : Theme.ToString();
                    // The Text path applies the null-Theme fallback before appending the
                    // responsive attribute class.
                    theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    Dictionary<string, object> parametersForVariable = new Dictionary<string, object>();
                    parametersForVariable.Add("eventGX", (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter");
                    parametersForVariable.Add("ReadOnly", true);
                    parametersForVariable.Add("title", Tooltip);
                    // Sets labelPosition to None for the read-only variable. The Text branch of
                    // GetWebForm does not set this.
                    parametersForVariable["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(GetVariableNameFromId("Action"), theme, "", null, parametersForVariable);
                case ActionTypeEnum.Image:
                    theme = Theme.ToString() + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    KBObjectReference imageReference = Image;
                    Genexus.Common.Objects.Image imageObject = (imageReference != null) ? imageReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Image : null;
                    string imageName = (imageObject != null) ? imageObject.Key.ToString() : string.Empty;
                    Dictionary<string, object> additionalnameImageParameters = new Dictionary<string, object>() { };
                    // As in the other branches, the image binds the generated event name only for
                    // an OnClick event type and falls back to "Enter" otherwise.
                    additionalnameImageParameters.Add("eventGX", (EventType == EventType_Enum.OnClick) ? GetEventNameFromId("Event") : "Enter");
                    additionalnameImageParameters.Add("title", Tooltip);
                    if (AlternateText != null)
                        additionalnameImageParameters.Add("alt", AlternateText);
                    // Unlike WebForm.Image in GetWebForm, the event here is carried inside the
                    // parameters as eventGX.
                    return WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), theme, imageName, additionalnameImageParameters);
            }
            // Reached only for a Type none of the cases handle, and then the caller gets null
            // rather than an empty string.
            return null;
        }
        /// <summary>
        /// Get the web design-time web form abstracted from the model
        /// </summary>
        /// <param name="webFormPart">The web form part</param>
        /// <returns>The string containing the abstract web form</returns>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Uses the same dispatch as GetWebForm: a grid columns parent takes the in-grid path,
            // and any other non-combo parent takes the outside path.
            if (!IsComboAction)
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
                // A combo member has no abstract form of its own, so this case throws.
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
        }
        #endregion
        #region

        /// <summary>
        /// Appends the code that initializes the column header class for grids
        /// with responsive behavior
        /// </summary>
        /// <param name="sb">The parent's GetVuDesignTimeSetup code</param>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string variableControlName;
            List<string> responsiveColumnClasses;
            string classes;

            // The leading & makes this a GeneXus variable reference. It matches what ControlName
            // returns for Text actions and for Image actions in a grid.
            variableControlName = "&" + GetVariableNameFromId("Action");
            responsiveColumnClasses = new List<string>();

            // Responsive classes are collected only for the responsive generator. Otherwise the
            // list stays empty. The cast assumes the root element is a WebFormNode.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                responsiveColumnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model,
                ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class becomes a ThemeClass:name term, and the terms are joined with a quoted
            // space between them. For example, classes a and b give ThemeClass:a + !" " +
            // ThemeClass:b. An empty list leaves the right-hand side empty.
            classes = String.Join(" + !\" \" + ", responsiveColumnClasses.Select(c => "ThemeClass:" + c).ToArray());

            sb.AppendLine($"{variableControlName}.ColumnHeaderClass = {classes}");
        }
        /// <summary>
        /// Appends the code that initializes the class (visibility-related) for grids
        /// with responsive behavior
        /// </summary>
        /// <param name="sb">The parent's GetVuDesignTimeSetup code</param>
        /// <param name="rowClass"> The current class of the row</param>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variableControlName;
            List<string> columnClasses;
            string classes;

            // Built the same way as AppendColumnHeaderInitialization, but it assigns ColumnClass
            // and adds the row class after the responsive classes.
            variableControlName = "&" + GetVariableNameFromId("Action");
            columnClasses = new List<string>();
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // A null or empty rowClass is skipped. A non-responsive form with no row class
            // therefore produces an empty class expression.
            if (!String.IsNullOrEmpty(rowClass))
            {
                columnClasses.Add(rowClass);
            }
            classes = String.Join(" + !\" \" + ", columnClasses.Select(c => "ThemeClass:" + c).ToArray());
            sb.AppendLine($"{variableControlName}.ColumnClass = {classes}");

        }

        /// <summary>
        /// Returns unconditional GeneXus code to verify if the action is visible or not
        /// </summary>
        /// <returns>GeneXus code to verify if an action is visible or not</returns>
        public string GetVisibilityCheckCondition()
        {
            // Button and Image use the control's Visible, and Text uses the & variable's Visible.
            // This holds for Image even in a grid, where ControlName returns the variable instead.
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image: return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text: return "&" + GetVariableNameFromId("Action") + ".Visible = True";


            }
            // Any other Type throws, with the internal name inserted into the message.
            throw new System.NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
        }

        /// <summary>
        /// Check if the action has conditional Visibility
        /// </summary>
        /// <returns>True: Conditional Visibility, False: Not</returns>
        public bool HasConditionalVisibility()
        {
            // The first matching check decides. A non-empty Condition or enabled security makes
            // visibility conditional. Next, NoLink row selection makes it unconditional. Otherwise
            // ShowActionOnlyIfAvailable decides. For example, NoLink with
            // ShowActionOnlyIfAvailable true returns false, but a set Condition returns true
            // regardless of NoLink.
            object condition = Condition != null ? Condition.Data : null;
            if (!string.IsNullOrEmpty((string)condition))
                return true;
            if (HasSecurityEnabled)
                return true;
            if (EffectiveRowSelection() == EffectiveRowSelectionType.NoLink)
                return false;
            return ShowActionOnlyIfAvailable;
        }

        internal override string ControlName
        {
            get
            {
                // These choices follow GetWebForm: Button is always a control and Text is always a
                // variable. Image is a variable only in a grid column and a control elsewhere.
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        return GetControlNameFromId("ActionControl");
                }
                // Any other Type throws with the type in the message.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
            }
        }

        internal override string VariableInternalId { get { return "Action"; } }

        /// <summary>
        /// This flag drives the early exits in GetWebForm and GetAbstractWebForm.
        /// </summary>
        public override bool IsComboAction { get { return Parent is ComboNode; } }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // An action in a grid column, directly or through a combo in that column, belongs
                // to the nearest BaseGridNode ancestor.
                if (Parent is GridColumnsNode || (Parent is ComboNode && Parent.Parent is GridColumnsNode))
                    return GetParent<BaseGridNode>();
                // Failing that, an ancestor FreeStyleSection ties the action to that section's
                // grid. If there is neither, the action is not part of a grid row and null is
                // returned.
                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection != null)
                    return freeStyleSection.GetParent<BaseGridNode>();
                return null;
            }
        }

        public override string GetTableContainerControlName()
        {
            // Returns the name of the ContainerTable control declared by the ControlDef attribute
            // on the class.
            return GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }
        #endregion
    }
}

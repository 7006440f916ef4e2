/*
 * Defines a designer node that renders a drop-down of actions, with each child action becoming one
 * item, and produces everything needed to generate it. GetVariables declares the combo and, inside
 * grid columns, an image variable. GetWebForm and GetAbstractWebForm render the combo and an
 * optional trigger image. GetMethod emits a Do Case that dispatches on the selected item.
 * Initialize fills the combo at Load or Refresh, loads and checks permissions for secured actions,
 * and removes items whose conditions fail. Where the node sits (grid column, ActionsNode,
 * free-style section) and the ExecuteComboActionOnClick setting decide nearly every branch.
 * Settings come from WebPanelDesignerSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Decorators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LevelNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LevelNodes.ActionNodes.GridActions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Helpers.Controls;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.WebSpecificNodes.GridActions;
using Jalnora.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes declare the ids ("ActionControl", "Combo", "Action", "Event", "ClickEvent",
    /// the two container tables) that GetControlNameFromId, GetVariableNameFromId and
    /// GetEventNameFromId resolve below, so renaming an id here must be matched in every lookup.
    /// </summary>
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTime, "{InternalName}", AutogenerateInternalId = true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTime, "Table_ComboActionsContainer_{InternalName}", AutogenerateInternalId = true)]
    [VariableDef("Action", VariableVisibilityType_Enum.DesignTime, "{InternalName}_Action", AutogenerateInternalId = true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.DesignTime, "{InternalName}_Combo", AutogenerateInternalId = false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignTime, "&{InternalName}_Combo.Click", AutogenerateInternalId = true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.DesignTime, "'E_{InternalName}'", AutogenerateInternalId = true)]
    [ControlDefAttribute("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.DesignTime, "Table_ComboActionsNoSkipContainer_{InternalName}", AutogenerateInternalId = true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        /// <summary>
        /// Only forwards to NoSkipAction; the class declares no fields, and its properties are read
        /// and written through the inherited property bag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The default comes from the ComboSelectorCaption setting via GetDefaultValue. When
        /// non-empty, it becomes an empty-keyed first item in the combo and enables the "please
        /// select" case in GetMethod.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [NodePropertyDefinition]
        public string Caption
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// The default comes from the PleaseSelectItemMessage setting. It is only emitted by
        /// GetMethod when Caption is non-empty, because only then can the empty key be selected.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        // Layout Properties
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(true)]
        [NodePropertyDefinition]
        public override bool NoSkip
        {
            // Defaults to true. IsVisibleProperty shows it only when the parent is neither an
            // ActionsNode nor a GridColumnsNode.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Shown only for a combo under an ActionsNode whose own parent is not a grid; Position
        /// takes over in the grid case.
        /// </summary>
        [System.ComponentModel.DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Layout")]
        [System.ComponentModel.Description("Position")]
        public Region_Enum Region
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Its choices come from GetValues, which returns the action regions of the form's layout
        /// object. It is shown only for an ActionsNode that sits under a BaseGridNode.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Only "Position" has a value list; any other property name yields an empty sequence
        /// rather than an error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    {
                        LayoutObject layoutObject = null;
                        // Requires the designer's root to be a WebFormNode, since its generator
                        // type and layout objects are read directly.
                        WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
                        // Dynamic-layout forms take regions from the responsive layout object and
                        // others from the classic one; both are fetched through LayoutObjectCache
                        // by entity key and model.
                        if (root.WebFormGenerator == WebFormGenerators_Enum.DynamicLayout)
                            layoutObject = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                        else
                            layoutObject = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, FormDesignerPart.Model);

                        // Each region name serves as both the value and the display text. The LINQ
                        // query is deferred, so it is evaluated when the caller enumerates it.
                        return from s in layoutObject.AvailableActionsRegions
                               select new ValuesItem(s, s);
                    }
                default:
                    return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// Resolves defaults only for Caption and PleaseSelectItemMessage, both from the designer
        /// settings, and returns true for them. Any other name throws WebPanelDesignerException
        /// with the property and the node path, so a new property using a default resolver needs a
        /// case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
                    return true;
            }
            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// An iterator, so variables are produced as they are enumerated. The combo is a VARCHAR
        /// because its item keys are action internal names, compared as strings in GetMethod.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable comboVariable = new Variable(variablesPart) { Type = eDBType.VARCHAR };
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");

            // Action image variable, only needed when the combo is placed in a grid column.
            if (Parent is GridColumnsNode)
                yield return new FormVariable(new Variable(variablesPart) { Type = eDBType.BITMAP }, "Action");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            // HTMLAttributes is only assigned and used in the outside-grid branch.
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> HTMLAttributes;
            // In a grid column, the combo and its trigger image each become separate grid columns;
            // outside a grid, they are a plain variable followed by an image control.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                // The combo column has a fixed width from ComboSelectorWidth with auto-resize off,
                // so a setting of 120 gives a 120-wide column regardless of content.
                properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, properties));

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // When ExecuteComboActionOnClick is on, the combo's own Click event runs the
                // action (see GetMethod), so no trigger image or its column is emitted.
                if (!settings.ExecuteComboActionOnClick)
                {
                    properties = new Dictionary<string, object>();
                    properties["ColTitleExpression"] = string.Empty;
                    properties["ColAutoResize"] = false;
                    // eventGX binds the image column to the 'E_{InternalName}' user event, whose
                    // body GetMethod produces for the "Event" id.
                    properties["eventGX"] = GetEventNameFromId("Event");
                    properties["ColWidth"] = settings.ComboSelectorImageWidth;
                    properties["title"] = settings.ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, properties));
                }
            }
            else
            {
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null));

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                if (!settings.ExecuteComboActionOnClick)
                {
                    HTMLAttributes = new Dictionary<string, object>();
                    // alt is set only for a non-empty tooltip; the tooltip is still passed
                    // separately as the image title argument.
                    if (!string.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
                        HTMLAttributes.Add("alt", settings.ComboSelectorImageTooltip);

                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), GetEventNameFromId("Event"), settings.ComboSelectorImageTooltip, HTMLAttributes));
                }
            }
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Produces the layout-helper variant of the same markup, split by the same grid-column
            // test used in GetWebForm.
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
            else
                return GetAbstractWebFormOutsideGrid();
        }
        /// <summary>
        /// Wraps the combo and the optional image in a one-row table named from
        /// Table_ComboActionContainer so that they sit side by side. labelPosition None suppresses
        /// the combo's label, and the combo uses the LanviRaEnhancedCombo class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties["labelPosition"] = "None";

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", properties: properties));
            sb.Append(WebLayoutHelper.EndTableCell());

            // Same rule as in GetWebForm: the image cell exists only when the action is triggered
            // by the image rather than by clicking the combo.
            if (!settings.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> HTMLAttributes = new Dictionary<string, object>();
                HTMLAttributes["eventGX"] = GetEventNameFromId("Event");
                HTMLAttributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), HTMLAttributes));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// No wrapping table is used, because each control is its own grid column. Unlike the
        /// classic GetWebForm, the combo column here sets no ColTitleExpression.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties = new Dictionary<string, object>();
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            properties["ColAutoResize"] = false;
            properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
            sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", properties: properties));

            if (!settings.ExecuteComboActionOnClick)
            {
                properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["eventGX"] = GetEventNameFromId("Event");
                properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, properties: properties));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the body of either ClickEvent or Event. Any other method id falls through to the
        /// throw at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetMethod(MethodDefAttribute method)
        {

            switch ((string)method.InternalId)
            {
                case "ClickEvent":
                case "Event":
                    WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
                    // An ActionsNode parent that handles invocation itself gets no event code from
                    // the combo.
                    if (this.Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                        return null;

                    // The combo click runs the action when ExecuteComboActionOnClick is set, otherwise the image event does
                    bool isClickEvent = (string)method.InternalId == "ClickEvent";
                    // Exactly one of the two events gets code. With the setting on, ClickEvent
                    // passes (true equals true) and Event returns null (false differs from true).
                    // With the setting off, the reverse happens.
                    if (isClickEvent != settings.ExecuteComboActionOnClick)
                        return null;

                    StringBuilder sb = new StringBuilder();
                    // With no child actions, the result is an empty string rather than null.
                    if (GetChildrenByType<ActionNode>().Count() > 0)
                    {
                        sb.Append("Do Case");
                        // A non-empty Caption means the empty-key placeholder item exists (see
                        // AppendClearComboContentsCode). Choosing it shows PleaseSelectItemMessage
                        // instead of running an action.
                        if (!string.IsNullOrEmpty(this.Caption))
                        {
                            sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
                            sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
                        }
                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine();
                            // Each case matches the key that Initialize gave that action's item,
                            // its InternalName. For example, a child named Export yields a Case
                            // comparing the combo to !'Export', followed by that action's main
                            // method content.
                            sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName);
                            sb.AppendLine();
                            sb.Append(action.GenerateMainMethodContentForAction());
                        }
                        sb.Append("\r\nEndCase");
                    }
                    return sb.ToString();
            }

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
        }

        /// <summary>
        /// Generated combo events take no parameters, and KeepUserParameters below returns false
        /// for every method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Points the NoSkip container at the Table_ComboActionNoSkipContainer control declared on
        /// the class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the grid that owns this combo when it acts per row. That is the case when the
        /// parent is a grid column, when the parent is a combo inside a grid column, or when there
        /// is any FreeStyleSection ancestor, whose grid is then returned. Otherwise it returns
        /// null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (Parent is GridColumnsNode || (Parent is ComboNode && Parent.Parent is GridColumnsNode))
                    return GetParent<BaseGridNode>();

                var parent = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

                if (parent == null) return null;
                return parent.GetParent<BaseGridNode>();
            }
        }

        /// <summary>
        /// For each child action that yields SDT load code, appends that code plus a check that
        /// removes the action's item from the combo when it is not authorized. afterIndex is the
        /// ActivityList position checked. For example, with beforeIndex 3 and two secured children,
        /// Item(3) and Item(4) are checked, afterIndex ends at 5, and the method returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder checkPermissionBuilder = new StringBuilder();

            afterIndex = beforeIndex;

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string partialLoadSDT;

                partialLoadSDT = action.GenerateSecuritySDTLoadCode(tabs);
                if (partialLoadSDT != null)
                {
                    sb.Append(partialLoadSDT);

                    checkPermissionBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized",
FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    checkPermissionBuilder.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
                    checkPermissionBuilder.AppendFormat("\r\n{0}EndIf", tabs);

                    afterIndex = afterIndex + 1;
                }
            }

            loadSDT = sb.ToString();
            checkPermission = checkPermissionBuilder.ToString();

            // Returns true only if at least one child contributed security code; children
            // returning null are skipped and do not use an index.
            return afterIndex != beforeIndex ? true : false;
        }

        /// <summary>
        /// Only Load and Refresh generate code, Create returns an empty string, and any other event
        /// type throws. The event must fit the placement: a combo with a grid-column or
        /// free-style-section ancestor must initialize in Load, and any other combo in Refresh. A
        /// mismatch throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, this.Caption));

                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

                // This handles action initialization, for example in google maps action. Don't generate initialization code
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                    return string.Empty;

                // Comboactions inside grids are initialized when grid is refreshed. Don't generate initialization code
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    return string.Empty;

                StringBuilder sb = new StringBuilder();

                // Si hay un combo dentro de un grid, el valor de la action tiene que estar inicializado en load porque en el refresh el grid no estaría visible, y cargarlo el load no es que sea asi como de rendimiento,
                // pero es mucho mas impactante cargarlo en el load de los comboactions que muestra el grid
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"),
                        FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);

                // The combo is cleared and refilled on each run, so repeated Refresh events do not
                // duplicate items. Items are added in child order, after the optional caption
                // placeholder.
                AppendClearComboContentsCode(tabs, sb);
                // Every child is treated as an ActionNode. Keys are internal names matching
                // GetMethod and GetSecurityCode, and the text is the action's Caption.
                foreach (ActionNode action in Children)
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);

                // firstTime makes sure the ActivityList is created only once, and only if some
                // child emits security initialization.
                bool firstTime = true;
                int actionIndex = 1; // The index in the GeneratorLoadSDT param
                StringBuilder CheckSecuritySB = new StringBuilder();
                foreach (IInitialize action in Children)
                {
                    // Each secured child is called twice with the same index: first with partId
                    // "LoadSDT" to add its entry, then with "CheckSecurity" to test it. The index
                    // advances only after the second call. For example, with children A (secured),
                    // B (none) and C (secured), A uses 1 and C uses 2.
                    string initializeAction = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);
                    if (!string.IsNullOrEmpty(initializeAction))
                    {
                        if (firstTime)
                        {
                            firstTime = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(initializeAction);
                        CheckSecuritySB.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
                    }
                }

                // The authorization call is placed after every entry is loaded and before the
                // checks that read its results.
                if (!firstTime)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(CheckSecuritySB);
                }

                // Conditional visibility is applied last, after the security removals. Actions
                // without condition data keep their item.
                foreach (ActionNode action in Children) // Conditional visibility
                {
                    if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.Create)
                return string.Empty;

            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, this.Description));
        }

        /// <summary>
        /// Emits the code that clears the combo and, when Caption is non-empty, adds a placeholder
        /// with the empty key. Initialize depends on this placeholder for the "please select" case
        /// in GetMethod.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (!string.IsNullOrEmpty(Caption))
            {
                // With AddStartEndCaptionInComboActions, the caption text is wrapped between the
                // SELDAZOSymbols start and end caption symbols; otherwise it is added as is.
                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                else
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
            }
        }

        /// <summary>
        /// Emits a ColumnClass assignment for the combo. A null or empty rowClass still produces an
        /// assignment, to an empty class, so the line is always generated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            else
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
        }

        // Visibility
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Under an ActionsNode, Region and Position are mutually exclusive: Region appears
            // outside a grid and Position inside one, and neither appears for other parents.
            // NoSkip appears only outside ActionsNode and grid columns, and every other property
            // is always visible.
            switch (propertyName)
            {
                case "Region":
                    if (Parent is ActionsNode)
                        return !(Parent.Parent is BaseGridNode);
                    else
                        return false;
                case "Position":
                    if (Parent is ActionsNode)
                        return Parent.Parent is BaseGridNode;
                    else
                        return false;
                case "NoSkip":
                    if (Parent is ActionsNode)
                        return false;
                    else
                        return !(Parent is GridColumnsNode);
            }
            return true;
        }

        /// <summary>
        /// Checks any ancestor, not only the direct parent. Initialize uses it to decide whether
        /// Load or Refresh is the valid event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent() { return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // The generated condition is true when the combo holds at least one item after
            // initialization.
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // True when any child action reports conditional visibility; false when there are no
            // child actions.
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19954;
        }
    }
}

/*
 * Generates everything for a group of actions shown as one control: variables, classic and
 * responsive (abstract) layout markup, event bodies, visibility and security code, and per-event
 * initialization. Almost every method branches on the root WebFormNode's generator. In the GX
 * generator the group is a combo variable listing the child actions, plus an optional image that
 * runs the selected one. In the Responsive generator it is a user control with one button per
 * child, or, inside grid columns, whatever each child emits for itself. The child ActionNode
 * instances supply captions, event bodies, security loading and hiding, and this node wraps their
 * fragments in combo, grid or container code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Controls;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UIParts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DesignerComponents;
using Artech.LanviRa.Utils;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each template replaces {InternalName}, so a node named X gets the variables X_Combo and
    /// X_Action and the event 'E_X'. The Get...NameFromId calls below resolve these ids;
    /// "ClickEvent" binds the combo's own Click.
    /// </summary>
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false),
        VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true),
        VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false),
        ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true),
        ControlDef("ActionGroupContents", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true),
        ControlDef("ActionGroupUC", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true),
        MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'"),
        MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'"),
        MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click")]
    public class ActionGroupNode : NoSkipAction, IWebFormAction, IVariablesGenerator, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The real default comes from GetDefaultValue (ComboSelectorCaption). A non-empty caption
        /// adds a blank-valued first combo item and a please-select branch in the generated event.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Emitted through msg() only when Caption is non-empty and the combo still holds its blank
        /// value when the event runs.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this when the parent is an ActionsNode or a GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Shown only when the parent is an ActionsNode whose own parent is not a grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout"), DefaultValue(Region_Enum.Left), Description("Position")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only for an ActionsNode inside a grid; the allowed strings come from GetValues.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// For "Position", the choices are the AvailableActionsRegions of the layout object tied to
        /// the root form. The responsive layout is used when the generator is Responsive and the
        /// classic one otherwise, and each region string is both value and display text. Any other
        /// property gets an empty list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                Common.LayoutObject model = null;

                // The root element is cast directly, so the root must be a WebFormNode here.
                WebFormNode webFormNode = (WebFormNode)FormDesignerPart.RootElement;
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    model = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    model = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                return model.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Both supported defaults are read from the current WebPanelDesignerSettings, and the
        /// method returns true for them. Any other property name throws a WebPanelDesignerException
        /// instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        #region IWebFormAction Members
        /// <summary>
        /// The action id is the node's Name, and the group is always reported as something to
        /// generate.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }
        #endregion

        #region IVariablesGenerator Members
        /// <summary>
        /// The Combo variable (VARCHAR, ControlType 0) is always produced. The BITMAP Action
        /// variable exists only when the group sits directly in grid columns, which matches
        /// GetWebForm: only the grid branch binds that variable, while outside a grid an image
        /// control is used instead.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable variable = new Variable(variablesPart);
            variable.Type = eDBType.VARCHAR;
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            if (this.Parent is GridColumnsNode)
            {
                variable = new Variable(variablesPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
        }
        #endregion

        /// <summary>
        /// Classic markup. In a grid it emits a combo column of ComboSelectorWidth and, unless
        /// ExecuteComboActionOnClick is set, a second image column bound to Action that raises
        /// 'E_{InternalName}'. Outside a grid it emits the combo variable and, under the same
        /// setting, an image control raising that event.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            Dictionary<string, object> parms;
            Dictionary<string, object> actionParms;

            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                parms = new Dictionary<string, object>();
                parms["ColTitleExpression"] = string.Empty;
                parms["ColAutoResize"] = false;
                parms["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, parms));

                // When ExecuteComboActionOnClick is true, no trigger column is emitted, because
                // GetMethod then generates the combo's Click event instead of the image event.
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    parms = new Dictionary<string, object>();
                    parms["ColTitleExpression"] = string.Empty;
                    parms["ColAutoResize"] = false;
                    parms["eventGX"] = GetEventNameFromId("Event");
                    parms["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    parms["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, String.Empty, true, null, parms));
                }
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    actionParms = new Dictionary<string, object>();
                    // The tooltip is added as alt only when non-empty, although it is always
                    // passed as the image's tooltip argument.
                    if (!String.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        actionParms.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, actionParms));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Responsive markup: inside grid columns each child renders itself, and elsewhere the
        /// group builds its own user-control container.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
            else
                return GetAbstractWebFormOutsideGrid();
        }


        /// <summary>
        /// Opens a K2BT_ActionGroup user control whose HeaderCaption is the group Caption, with a
        /// responsive table in its "Contents" slot. Each ActionNode child then gets its own row and
        /// cell holding a button that raises that child's event. Children of other types are
        /// skipped.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb;
            Dictionary<string, object> parms;

            sb = new StringBuilder();
            parms = new Dictionary<string, object>();
            parms.Add("HeaderCaption", Caption);
            sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", parms));
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

            foreach (ActionNode child in GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayout.BeginTableRow());
                sb.Append(WebLayout.BeginTableCell());
                sb.Append(WebLayout.Button(child.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", (string)child.Caption, child.GetEventNameFromId("Event")));
                sb.Append(WebLayout.EndTableCell());
                sb.Append(WebLayout.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
            return sb.ToString();
        }

        /// <summary>
        /// Concatenates each ActionNode child's GenerateActionInGrid output; the group adds no
        /// wrapper of its own in a grid.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb;

            sb = new StringBuilder();

            foreach (ActionNode child in GetChildrenByType<ActionNode>())
            {
                sb.Append(child.GenerateActionInGrid());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the Responsive generator delegates column header setup to the children; for GX
        /// nothing is appended.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                foreach (ActionNode node in GetChildrenByType<ActionNode>())
                {
                    node.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        /// <summary>
        /// GX styles the single combo column. For example, a rowClass of "Odd" yields
        /// &amp;X_Combo.ColumnClass = "Odd", and an empty rowClass yields "". Responsive has one
        /// column per action, so each child receives the class.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX)
            {
                if (String.IsNullOrEmpty(rowClass))
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                else
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
            else
            {
                foreach (ActionNode childAction in this.GetChildrenByType<ActionNode>())
                {
                    childAction.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
        }

        /// <summary>
        /// Generated only for Responsive outside grid columns; otherwise null is returned. The
        /// container is shown when any child control is visible. With children A and B the first
        /// line is "If A_ctrl.Visible = True or B_ctrl.Visible = True", followed by the
        /// ActionGroupUC Visible True/False branches.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("If " + String.Join(" or ", this.GetChildrenByType<ActionNode>().Select(i => i.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// "Event" (image) and "ClickEvent" (combo click) share one body: a Do Case on the combo
        /// value that runs the matching child's main method content. Responsive forms get null,
        /// because they use per-action buttons. A group with no ActionNode children yields an empty
        /// string.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            switch (method.InternalId)
            {
                case "Event":
                case "ClickEvent":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                        return null;

                    settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

                    // Null when the parent ActionsNode handles invocation itself. Otherwise
                    // exactly one event is kept: ClickEvent when ExecuteComboActionOnClick is
                    // true, Event when it is false.
                    if ((this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation) ||
                        (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick) ||
                        (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick))
                        return null;

                    sb = new StringBuilder();
                    if (this.GetChildrenByType<ActionNode>().Any())
                    {
                        sb.AppendLine("Do Case");
                        // The blank-value case exists only with a caption, matching
                        // AppendClearComboContentsCode, which adds the blank item only then.
                        if (!string.IsNullOrEmpty(Caption))
                        {
                            sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                            sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                        }
                        foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
                        {
                            // Each child's InternalName is the combo value added during
                            // initialization, so it selects that child's code here.
                            sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + child.InternalName + "'");
                            sb.AppendLine(child.GenerateMainMethodContentForAction());
                        }
                        sb.AppendLine("EndCase");

                        // Resets the combo value after whichever branch ran, so the same action
                        // can be chosen again.
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
                    }
                    return sb.ToString();

                default:
                    // Only the two declared event ids are supported; any other method id throws.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
            }
        }

        /// <summary>
        /// No parameters are generated, and user-edited parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// The container name comes from the Table_ComboActionNoSkipContainer control declared on
        /// the class.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid a row action belongs to in three cases: directly under grid columns,
        /// nested in an ActionGroupNode under grid columns, or anywhere below a FreeStyleSection
        /// ancestor. In the last case it is that section's grid. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode) return this.GetParent<BaseGridNode>();

                if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();

                var normalActionFreeSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (normalActionFreeSection != null)
                    return normalActionFreeSection.GetParent<BaseGridNode>();

                return null;
            }
        }

        /// <summary>
        /// beforeIndex is the next ActivityList position. Each child that yields SDT load code gets
        /// an authorization check at the current index, wrapping that child's hide code, and the
        /// index then advances. Children returning null use no index. Example: beforeIndex 3 with
        /// children yielding code, null and code checks items 3 and 4, sets afterIndex to 5 and
        /// returns true. With no code the outputs are empty and the method returns false.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            var sbLoadSDT = new StringBuilder();
            var sbCheckPermission = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode actionNode in GetChildrenByType<ActionNode>())
            {
                var modifiedCode = actionNode.GenerateSecuritySDTLoadCode();
                if (modifiedCode == null)
                    continue;
                sbLoadSDT.Append(modifiedCode);
                sbCheckPermission.AppendLine(
                    $"If not &{FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Item({afterIndex}).IsAuthorized");
                actionNode.HideAction(sbCheckPermission);
                sbCheckPermission.AppendLine($"EndIf");
                afterIndex += 1;
            }

            loadSDT = sbLoadSDT.ToString();
            checkPermission = sbCheckPermission.ToString();

            return afterIndex != beforeIndex;
        }

        /// <summary>
        /// Load and Refresh build the GX combo setup, Form builds Responsive setup, and Transaction
        /// and any other event type throw.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb;
            switch (event_type)
            {
                case Event_Type.Refresh:
                case Event_Type.Load:
                    // The event has to match where the group lives: inside grid columns or a
                    // free-style section it must be Load, elsewhere Refresh. The mismatched call
                    // throws.
                    if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                    if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                    // Nothing is emitted when the parent ActionsNode initializes its actions
                    // itself, or when that ActionsNode belongs to a grid.
                    if ((this.Parent is ActionsNode) && (((ActionsNode)this.Parent).HandlesActionInitialization))
                        return string.Empty;
                    if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                        return string.Empty;

                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX)
                    {
                        sb = new StringBuilder();
                        // Only in grid columns on Load, the per-row Action bitmap is set from the
                        // ComboSelectorImage setting.
                        if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                            sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");

                        // Clearing first keeps repeated runs from duplicating items and puts the
                        // caption item ahead of the action items.
                        AppendClearComboContentsCode(tabs, sb);

                        // Each child is cast to ActionNode and added with its InternalName as
                        // value and its Caption as text.
                        foreach (ActionNode child in this.Children)
                        {
                            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + child.InternalName + "', !'" + child.Caption + "')");
                        }
                        // Each child is asked for "LoadSDT" code with index i. The first non-empty
                        // answer creates the ActivityList, and the same child is then asked for
                        // "CheckSecurity" with that index before i advances. Example: A (code), B
                        // (none), C (code) puts A at 1 and C at 2; B is queried with 2 but uses no
                        // slot.
                        bool firstRefresh = true;
                        int i = 1;
                        StringBuilder securityCheckInitialization = new StringBuilder();
                        foreach (IInitialize child in this.Children)
                        {
                            var newPartId = "LoadSDT";
                            string refreshInitialization = child.Initialize(tabs, Event_Type.Refresh, newPartId, i);
                            if (!string.IsNullOrEmpty(refreshInitialization))
                            {
                                if (firstRefresh)
                                {
                                    firstRefresh = false;
                                    sb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
                                }
                                sb.AppendLine(refreshInitialization);
                                securityCheckInitialization.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
                            }
                        }
                        // The authorization call runs once, after every item is loaded and before
                        // any check, so the checks read authorized results.
                        if (!firstRefresh)
                        {
                            sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                            sb.Append(securityCheckInitialization);
                        }
                        // Runs after the security checks. Any child whose non-empty Condition text
                        // is false gets its item removed, and the condition text is inserted
                        // verbatim inside "If not (...)".
                        foreach (ActionNode child in this.Children)
                        {
                            if (child.Condition != null && !string.IsNullOrEmpty(child.Condition.Data))
                            {
                                sb.AppendLine("If not (" + child.Condition.Data + ")");
                                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + child.InternalName + "')");
                                sb.AppendLine("EndIf");
                            }
                        }
                        return sb.ToString();

                    }


                    else
                        return string.Empty;

                case Event_Type.Transaction: //not applicable
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));

                // Form initialization is Responsive only. In grid columns this group adds one
                // item, with its Caption and position-based class, to the grid's
                // InGridActionGroups collection. Elsewhere it sets the container's HeaderCaption
                // and marks every child control visible.
                case Event_Type.Form:
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    {
                        sb = new StringBuilder();

                        if (base.IsInsideParentType<GridColumnsNode>())
                        {
                            var gridColumnsNode = base.GetParent<GridColumnsNode>();
                            // Only the first group among its siblings creates the collection;
                            // later groups (positions 2, 3, …) append to it, so the groups run in
                            // sibling order.
                            if (GetActionGroupPositionInGrid() == 1)
                            {
                                sb.AppendLine("&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroups") + " = new()");
                            }

                            sb.AppendLine("&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroupsItem") + " = new()");
                            sb.AppendLine("&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroupsItem") + ".Caption = \"" + this.Caption + "\"");
                            sb.AppendLine("&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroupsItem") + ".Class = \"" + this.GetGridActionColumnClass() + "\"");
                            sb.AppendLine("&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroups") + ".Add(&" + gridColumnsNode.GetVariableNameFromId("InGridActionGroupsItem") + ")");
                        }
                        else
                        {
                            sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
                            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                            {
                                sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                            }
                        }
                        return sb.ToString();
                    }
                    else
                        return string.Empty;

            }
        }

        /// <summary>
        /// The column class depends on this group's 1-based position among sibling groups.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        /// <summary>
        /// 1-based index among the parent's ActionGroupNode children only. With three sibling
        /// groups, the second returns 2. The parent is cast to BaseDesignerNode.
        /// </summary>
        private int GetActionGroupPositionInGrid()
        {
            return ((BaseDesignerNode)Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        /// <summary>
        /// GX only. This clears the combo and, when Caption is non-empty, adds a blank-valued
        /// caption item. When AddStartEndCaptionInComboActions is set, that caption is wrapped in
        /// the start/end symbols.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
                if (Caption.IsNotNullnorEmpty())
                {
                    if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
                    else
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
                }
            }
        }

        /// <summary>
        /// Position and Region appear only under an ActionsNode, Position when that node is in a
        /// grid and Region when it is not. NoSkip appears only outside ActionsNode and grid
        /// columns. Every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    if (!(this.Parent is ActionsNode)) return false;
                    return this.Parent.Parent is BaseGridNode;
                case "NoSkip":
                    if (this.Parent is ActionsNode) return false;
                    return !(this.Parent is GridColumnsNode);
                case "Region":
                    if (!(this.Parent is ActionsNode)) return false;
                    return !(this.Parent.Parent is BaseGridNode);
                default:
                    return true;
            }
        }

        /// <summary>
        /// True means initialization belongs in Load (grid columns or a free-style section); false
        /// means Refresh.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Responsive tests whether the container is visible, while GX tests whether the combo
        /// holds any items.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            else
                return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// True when at least one ActionNode child reports conditional visibility.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

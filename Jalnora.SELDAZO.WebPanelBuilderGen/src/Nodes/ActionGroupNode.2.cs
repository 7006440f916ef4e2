/*
 * Turns a node's child action nodes into one action group and produces the generated code for it,
 * either as a combo selector or, for the V2Backward web form generator, as a user-control panel of
 * buttons. Which output is produced depends on the root web form's generator and on whether the
 * node sits directly or indirectly under a GridColumnsNode. GetVariables declares the Combo
 * variable, plus an Action bitmap inside grid columns. GetWebForm and GetAbstractWebForm lay out
 * the controls, Initialize fills the combo and runs authorization checks, and GetMethod emits a Do
 * Case that dispatches on the selected combo value. Designer settings such as
 * ExecuteComboActionOnClick decide which pieces appear, so several methods must agree on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Diagnostics;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes declare the controls, variables and methods this node owns, each named by a
    /// pattern with an {InternalName} placeholder. Methods below look them up by their ids
    /// ("Combo", "Action", "Event", "ActionGroupUC"…) through GetControlNameFromId,
    /// GetVariableNameFromId and GetEventNameFromId. "ClickEvent" is bound to the Combo variable's
    /// Click, and "Event" is a user event.
    /// </summary>
    [ControlDefAttribute("Table_ComboActionNoSkipContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.UseParentControlVisibility, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [ControlDefAttribute("ActionGroupUC", ControlType_Enum.Default, ControlVisibilityType_Enum.UseParentControlVisibility, "ActionGroupUC_{InternalName}", true)]
    [ControlDefAttribute("ActionGroupContents", ControlType_Enum.Default, ControlVisibilityType_Enum.UseParentControlVisibility, "ActionGroupContents_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.UseParentControlVisibility, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.UseParentControlVisibility, "{InternalName}_Action", true)]
    [NodeDefinition("ActionGroup", false, "ControlInfo", Description = "Action group", InternalNameVisible = false)]
    [MethodDefAttribute("Event", MethodType_Enum.None, MethodVisibilityType_Enum.UseParentMethodVisibility, "'E_{InternalName}'", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Private, MethodVisibilityType_Enum.UseParentMethodVisibility, "'UpdateVisibility_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.None, MethodVisibilityType_Enum.UseParentMethodVisibility, "&{InternalName}_Combo.Click", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        // When unset, the default comes from GetDefaultValue (ComboSelectorCaption setting). A
        // non-empty caption adds an empty-valued first combo item and enables the "please select"
        // branch in GetMethod.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DefaultValueResolver")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        // The default comes from the PleaseSelectItemMessage setting. It is shown only when
        // Caption is non-empty and the empty item is selected.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("DefaultValueResolver")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        // Stored through ElementRelativePositionProperty on the node's Attributes rather than the
        // generic property bag.
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        // Visible only when the parent is an ActionsNode that is not under a BaseGridNode (see
        // IsVisibleProperty).
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Description("Position")]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        // The allowed values come from GetValues. The property is visible only when the parent is
        // an ActionsNode under a BaseGridNode, so it is the counterpart of Region.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        // Supplies choices only for "Position": every region name listed by the layout object
        // becomes a ValuesItem whose value and text are the same string. Any other property name
        // yields an empty sequence.
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode wformNode = FormDesignerPart.RootElement as WebFormNode;
                // With the V2Backward generator the regions are read from the responsive layout
                // object, and otherwise from the standard layout object.
                if (wformNode.WebFormGenerator == WebFormGenerators_Enum.V2Backward)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(wformNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(wformNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        // Resolves defaults for the properties marked with DefaultValueResolver, reading both
        // values from the designer's WebPanelDesignerSettings. Returning true signals that a value
        // was supplied. A property name without a case throws, so a new property using this
        // resolver needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
                    break;

                case "PleaseSelectItemMessage":
                    value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
                    break;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

        // The action is identified by the node's internal name.
        string IWebFormAction.Id
        {
            get { return InternalName; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        // An iterator, so the variables are created only as the caller enumerates. Combo is a
        // VARCHAR with ControlType 0 and is always yielded. Action, a bitmap, is yielded only when
        // the direct parent is a GridColumnsNode.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable combo = new Variable(varPart);
            combo.Type = eDBType.VARCHAR;
            combo.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(combo, "Combo");

            if (Parent is GridColumnsNode)
            {
                Variable v = new Variable(varPart);
                v.Type = eDBType.BITMAP;
                yield return new FormVariable(v, "Action");
            }
        }

        // Builds the classic web form markup for the combo. Inside grid columns it becomes grid
        // variable columns, and elsewhere a plain variable followed by an optional image button.
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                // The combo column has a blank title, a fixed width from ComboSelectorWidth and no
                // auto-resize.
                Dictionary<string, object> varProps = new Dictionary<string, object>()
                {
                    { "ColTitleExpression", string.Empty },
                    { "ColAutoResize", false },
                    { "ColWidth", (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth }
                };

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((this.GetVariableNameFromId("Combo")), "", "", true, null, varProps));

                // When the combo does not run its action on click, a second column shows the
                // Action image, which fires the 'E_{InternalName}' event, with its own width and
                // tooltip.
                if (!(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick))
                {
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>()
                    {
                        { "ColTitleExpression", string.Empty },
                        { "ColAutoResize", false },
                        { "eventGX", this.GetEventNameFromId("Event") },
                        { "ColWidth", (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth },
                        { "title", (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip }
                    };

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((this.GetVariableNameFromId("Action")), null, string.Empty, true, null, variableProperties));
                }
            }
            else
            {
                // Outside a grid the combo is a plain variable. When ExecuteComboActionOnClick is
                // off, an image control wired to the same event triggers the chosen action.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

                if (!(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick))
                {
                    Dictionary<string, object> variableProperties = new Dictionary<string, object>();

                    // The alt attribute is added only for a non-empty tooltip, so an empty setting
                    // emits no attribute.
                    if (!string.IsNullOrEmpty((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip))
                    {
                        variableProperties.Add("alt", (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip);
                    }

                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip, variableProperties));
                }
            }

            return sb.ToString();
        }

        // The abstract (layout-based) form is chosen by the direct parent alone: inside grid
        // columns each action renders itself, and elsewhere a user-control panel is built.
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            return GetAbstractWebFormOutsideGrid();
        }

        // Wraps the children in a user control whose HeaderCaption is this Caption, with a
        // responsive table in its "Contents" slot. Each ActionNode child gets one row and cell
        // holding a button wired to that child's event. Children of other types are skipped.
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> ucProperties = new Dictionary<string, object>() { { "HeaderCaption", this.Caption } };

            sb.Append(WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"),
                                                       "K2BT_ActionGroup", ucProperties));

            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            // The table is closed before the user control so that the nesting opened at the top is
            // closed in reverse order.
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());

            return sb.ToString();
        }

        // Inside a grid there is no wrapper, only each child ActionNode's own grid markup
        // concatenated in child order.
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ActionNode item in GetChildrenByType<ActionNode>())
            {
                sb.Append(item.GenerateActionInGrid());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends the initialization of the header row for comboactions
        /// </summary>
        /// <param name="sb">Code will be appended here</param>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Header initialization applies only to the V2Backward generator. For other generators
            // nothing is appended.
            if (((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.V2Backward)
            {
                return;
            }

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                action.AppendColumnHeaderInitialization(sb);
            }
        }

        /// <summary>
        /// Appends the code that handles the cell class of each possible column.
        /// </summary>
        /// <param name="sb">Code will be appended here</param>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // With BootstrapResponsive the combo is a single column, so its ColumnClass is set
            // directly and the children are not visited. For example, rowClass "Odd" emits
            // `.ColumnClass = "Odd"`, and a null or empty rowClass emits an empty string literal.
            if (((this.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
            {
                if (string.IsNullOrEmpty(rowClass))
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                else
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                return;
            }

            // For other generators each child action sets its own cell class.
            foreach (ActionNode node in GetChildrenByType<ActionNode>())
            {
                node.AppendConditionalCellClassCode(sb, rowClass);
            }
        }

        // Builds the body of the 'UpdateVisibility_{InternalName}' subroutine. A body is produced
        // only for V2Backward when no ancestor is a GridColumnsNode, and null is returned
        // otherwise.
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2Backward) && (!IsInsideParentType<GridColumnsNode>()))
            {
                StringBuilder sb = new StringBuilder();
                // A group without ActionNode children is always hidden.
                if (!GetChildrenByType<ActionNode>().Any())
                {
                    sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                    return sb.ToString();
                }
                // The group stays visible when any child control is visible. With children whose
                // controls are A and B this emits "If A.Visible = True or B.Visible = True", then
                // visible/hidden branches and EndIf.
                string expression = "If " + string.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True"));
                sb.AppendLine(expression);
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        // Produces the body of either the "Event" or the "ClickEvent" method. Any other method id
        // throws. Null means no body is generated.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.InternalId != "Event" && method.InternalId != "ClickEvent")
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.InternalName, this.Path));
            }

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2Backward)
            {
                return null;
            }

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

            ActionsNode actionsNode = Parent as ActionsNode;
            // An ActionsNode parent that handles action invocation generates the dispatch itself,
            // so this node contributes nothing.
            if ((actionsNode != null) && (actionsNode.HandlesActionInvocation))
            {
                return null;
            }

            // These two checks let exactly one method carry the dispatch. With
            // ExecuteComboActionOnClick on, only the combo's Click gets it, and with it off, only
            // the user event raised by the image does.
            if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            // With no ActionNode children the result is an empty string rather than null.
            if (GetChildrenByType<ActionNode>().Any())
            {
                sb.AppendLine("Do Case");

                // The empty value matches the caption item that AppendClearComboContentsCode adds
                // when Caption is set, so choosing it shows the please-select message.
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                    sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                }

                // Each child is matched by its internal name, which Initialize also uses as the
                // item value. Renaming one side without the other breaks dispatch.
                foreach (ActionNode child in GetChildrenByType<ActionNode>())
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + child.InternalName + "'");
                    sb.AppendLine(child.GenerateMainMethodContentForAction());
                }

                sb.AppendLine("EndCase");
                // The combo is reset after any branch runs.
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
            }

            return sb.ToString();
        }

        // The generated methods take no parameters, and user-entered parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // The container table control name comes from the "Table_ComboActionNoSkipContainer"
        // control definition.
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Looks up if there is a grid in this action parents
        /// </summary>
        /// <returns>
        /// The grid node if found, null otherwise.
        /// </returns>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Finds the grid a row action belongs to. This happens when the parent is a
            // GridColumnsNode or a nested ActionGroupNode inside one, or else through an enclosing
            // FreeStyleSection's grid. Otherwise the result is null.
            get
            {
                if (Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }

                if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }

                // The query walks the ancestor axis for an element named FreeStyleSection.
                FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)(this.SelectSingleElement("ancestor" + "::" + "FreeStyleSection"));
                if (freeStyleSectionNode != null)
                {
                    return freeStyleSectionNode.GetParent<BaseGridNode>();
                }
                else
                {
                    return null;
                }

            }
        }

        // Collects the security code of the child actions, numbering the activity list items from
        // beforeIndex. For example, with beforeIndex 3 and two children producing load code, items
        // 3 and 4 are checked, afterIndex becomes 5 and the result is true. The result is false
        // when no child contributed.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sbSDT = new StringBuilder();
            StringBuilder sbIf = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string code = action.GenerateSecuritySDTLoadCode();

                // Children that return null load code are skipped and do not take an index.
                if (code != null)
                {
                    sbSDT.Append(code);

                    sbIf.AppendLine("If not &" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ".Item(" + afterIndex + ").IsAuthorized");

                    action.HideAction(sbIf);

                    sbIf.AppendLine("EndIf");
                    afterIndex++;
                }
            }

            loadSDT = sbSDT.ToString();
            checkPermission = sbIf.ToString();
            return afterIndex != beforeIndex;
        }

        /// <summary>
        /// Initializes the action
        /// </summary>
        /// <param name="tabs">Indent of the output.</param>
        /// <param name="event_type">Type of event on which the method is called.</param>        
        /// <returns>The code of the initializations</returns>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // Placement decides the event: under grid columns or a free-style section the
                // combo must be filled in Load, and elsewhere in Refresh. A mismatch in either
                // direction throws.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                }

                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                }

                // The same node is skipped when an ActionsNode parent handles initialization
                // itself, or when an ActionsNode parent belongs to a grid.
                ActionsNode actionNode = Parent as ActionsNode;
                if ((actionNode != null) && (actionNode.HandlesActionInitialization))
                {
                    return string.Empty;
                }
                if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
                {
                    return string.Empty;
                }
                // Only the BootstrapResponsive generator fills the combo here. Other generators
                // get an empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
                {
                    StringBuilder sb = new StringBuilder();

                    // Inside grid columns the Action bitmap is loaded from the configured selector
                    // image once, in Load.
                    if ((event_type == Event_Type.Load) && (this.Parent is GridColumnsNode))
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
                    }

                    AppendClearComboContentsCode(sb);

                    // One item per child action: the value is the internal name and the text is
                    // the caption, added after the cleared combo's optional caption item.
                    foreach (ActionNode item in Children.OfType<ActionNode>())
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + item.InternalName + "', !'" + item.Caption + "')");
                    }

                    // Each child IInitialize is first asked for "LoadSDT" code with index i,
                    // always as a Refresh. The first non-empty result creates the activity list. i
                    // advances only after a child's "CheckSecurity" code is taken. For example,
                    // children A (code), B (none) and C (code) use indexes 1, 2 and 2, so C gets
                    // item 2.
                    bool first = true;
                    int i = 1;

                    StringBuilder activitiesCheckSecurity = new StringBuilder();
                    foreach (IInitialize initialize in Children.OfType<IInitialize>())
                    {
                        string init = initialize.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
                        if (!string.IsNullOrEmpty(init))
                        {
                            if (first)
                            {
                                first = false;
                                sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
                            }
                            sb.AppendLine(init);
                            activitiesCheckSecurity.AppendLine(initialize.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
                        }
                    }

                    // The authorization call runs once, after every item is loaded and before the
                    // per-item checks that read its results.
                    if (!first)
                    {
                        sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                        sb.Append(activitiesCheckSecurity);
                    }

                    // A child whose condition text is non-empty has its item removed whenever the
                    // condition is false.
                    foreach (ActionNode child in Children.OfType<ActionNode>())
                    {
                        if (!string.IsNullOrEmpty(child.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + child.GetConditionText() + ")");
                            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + child.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }
                    return sb.ToString();
                }

                return string.Empty;
            }

            else if (event_type == Event_Type.Update)
            {
                // On Update only V2Backward emits code. Outside grids it sets the panel header and
                // marks every child control visible, and inside grids it returns an empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2Backward)
                {
                    StringBuilder sb = new StringBuilder();

                    if (!this.IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
                        foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }

                    return sb.ToString();
                }

                return string.Empty;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        // The column class depends on this group's 1-based position among its sibling action
        // groups.
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        /// <summary>
        /// Gets the action position as an action within the grid, taking into account
        /// only the action groups defined inside a grid. 
        /// </summary>
        /// <returns>The action group position in the grid</returns>
        private int GetActionGroupPositionInGrid()
        {
            // Only ActionGroupNode siblings are counted. For example, the third action group under
            // the parent returns 3 whatever other nodes lie between.
            return ((Parent).GetChildrenByType<ActionGroupNode>()).ToList().IndexOf(this) + 1;
        }

        /// <summary>
        /// Appends the code that clears a combo with all its items: adds an empty item and a start and end caption to separate action sections.
        /// </summary>
        /// <param name="sb">Code will be appended here</param> 
        public void AppendClearComboContentsCode(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', " +
                                                                    "K2BSymbols.ComboActionStartCaption + '" +
                                                                      this.Caption + "' + " +
                                                                      "K2BSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                    }
                }
            }
        }

        // Region and Position are never both visible: Region applies to an ActionsNode parent
        // outside a grid and Position to one inside a grid. Every other property is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);

                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
            }

            return true;
        }

        // Emits a possible warning about the element relative position and always returns true, so
        // it never fails validation.
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        internal bool IsInitializedInLoadEvent()
        {
            // True when any ancestor, not only the direct parent, is grid columns or a free-style
            // section. This decides the Load-or-Refresh rule in Initialize.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        // With V2Backward the check is the user control's visibility, and otherwise whether the
        // combo holds any item.
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.V2Backward)
            {
                return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            else
            {
                return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
            }
        }

        // True if any child action has conditional visibility.
        public bool HasConditionalVisibility()
        {
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

        public string GetCaption()
        {
            return this.Caption;
        }

        // Cast is lazy: a child not implementing IStandardGridActionGroupMember throws
        // InvalidCastException only when enumeration reaches it.
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }
    }
}

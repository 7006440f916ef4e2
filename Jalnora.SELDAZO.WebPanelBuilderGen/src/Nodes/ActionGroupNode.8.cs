/*
 * Generates the designer node for a group of actions shown as one selector, producing the form
 * markup, the generated event code, the initialization code and the security checks for that
 * group. Most output depends on two facts read again and again: whether the root form uses the
 * Responsive or Transactional generator, and whether the group sits directly under a grid's
 * columns. In the Transactional path, the group is a combo variable: Initialize fills it with one
 * item per child action, keyed by InternalName, and the Event or ClickEvent method dispatches on
 * that same key. In the Responsive path, the group is a user control with one button per child
 * action, and visibility subroutines toggle it. Per-action work (grid cells, security loading,
 * hiding, column headers) is delegated to the child ActionNode instances in child order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UIFramework.PropertiesTypeEditors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources.Properties;
using Artech.Common.Helpers.UI;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attributes declare the variables, controls and methods this node owns by id, with name
    /// templates containing {InternalName}; the code below reaches them through
    /// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId using these same ids, so
    /// renaming an id here must be matched there.
    /// </summary>
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
    [ControlDef("ActionGroupUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hide, "ActionGroupUC_{InternalName}", true)]
    [ControlDef("ActionGroupContents", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hide, "ActionGroupContents_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hide, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        #region Constructors

        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion Constructors

        #region Properties

        #region General

        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string Caption
        {
            // Caption doubles as the text of the empty-key first combo item and as the user
            // control header; when it is empty, no placeholder item and no "please select" branch
            // are generated.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            // The message is only emitted inside the generated dispatch, for the case where the
            // combo still holds the empty placeholder key.
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Used to set the ElementRelativePosition property (as a extension)
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ElementRelativePositionProperty))]
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
        {
            // Stored through the shared property definition on Attributes rather than through
            // GetPropertyValue, so reads and writes go through the same definition that the
            // validation warning in InternalValidateData uses.
            get { return PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        #endregion General

        #region Layout

        [Description("Position")]
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Shown only when the group is in an ActionsNode that is not under a grid (see
            // IsVisibleProperty); it is the counterpart of Position.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        [Category("Layout")]
        [DefaultValue(@"Grid-Associated (Left)")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            // Shown only for an ActionsNode under a grid; its allowed values come from GetValues.
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        #endregion

        #endregion Properties

        #region Methods

        #region IWebFormGenerator members and helpers

        // Supplies the choices for Position from the layout object in use, so the list matches
        // whichever layout the form generator renders with.
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject regions = null;
                WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
                // Responsive forms keep a separate layout object, so the layout object is picked
                // by generator before looking up its regions.
                if (rootNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    regions = Common.LayoutObjectCache.GetLayoutObject(rootNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    regions = Common.LayoutObjectCache.GetLayoutObject(rootNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region name is used as both the stored value and the displayed text.
                return regions.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            // Properties other than Position have no value list.
            return Enumerable.Empty<ValuesItem>();
        }

        // Default values come from the model's designer settings, so changing the settings changes
        // the default of every group that has not set its own value.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                return true;
            }

            if (propertyName == "PleaseSelectItemMessage")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                return true;
            }

            // Only Caption and PleaseSelectItemMessage have defaults here; any other property
            // routed to this resolver is reported as a designer error that names the property and
            // the node path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion IWebFormGenerator members and helpers

        #region IWebFormAction members and helpers

        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        #endregion IWebFormAction members and helpers

        #region IVariablesGenerator members and helpers

        // Declares the variables that GetWebForm and the generated code refer to by id; the Combo
        // variable is always produced, while Action exists only in grid columns.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            ActionGroupNode thisActionGroup = this;
            //Combo variable
            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
            variable.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
            // ControlType is set to 0 on the character variable so it can carry the item list that
            // the generated code fills with AddItem.
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            // Only in a grid column does the group need a per-row image variable; outside grids
            // the action trigger is an image control instead of a variable.
            if (thisActionGroup.Parent is GridColumnsNode)
            {
                //Activation variable
                Jalnora.Genexus.Common.Variable activationvariable = new Jalnora.Genexus.Common.Variable(varPart);
                activationvariable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
                yield return new FormVariable(activationvariable, "Action");
            }
        }

        #endregion IVariablesGenerator members and helpers

        #region IWebFormGenerator members and helpers

        // Builds the classic (non-abstract) web form. In a grid, it adds a combo column and
        // optionally an image column; outside a grid, it adds the combo variable and optionally an
        // image control.
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder webFormSB = new StringBuilder();

            Dictionary<string, object> parameters;
            if (Parent is GridColumnsNode)
            {
                parameters = new Dictionary<string, object>();
                parameters["ColTitleExpression"] = string.Empty;
                parameters["ColAutoResize"] = false;
                // The column title is left empty and auto-resize is off, so the column keeps the
                // configured selector width.
                parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                webFormSB.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, parameters));

                // When ExecuteComboActionOnClick is set, picking an item already fires the action
                // through the combo's click event, so no separate trigger image is emitted;
                // otherwise the image raises the group's Event method.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    parameters = new Dictionary<string, object>();
                    parameters["ColTitleExpression"] = string.Empty;
                    parameters["ColAutoResize"] = false;
                    parameters["eventGX"] = GetEventNameFromId("Event");
                    parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    parameters["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    webFormSB.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, String.Empty, true, null, parameters));
                }
            }
            else
            {
                webFormSB.Append(WebForm.Variable(GetVariableNameFromId("Combo"), String.Empty, null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    parameters = new Dictionary<string, object>();
                    // The alt text is added only when a tooltip is configured, so an empty tooltip
                    // does not produce an empty alt attribute.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        parameters.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    webFormSB.Append(WebForm.Image(GetControlNameFromId("ActionControl"),
                                                          "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
                                                          GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, parameters));
                }
            }

            return webFormSB.ToString();
        }

        #endregion IWebFormGenerator members and helpers

        #region IAbstractWebFormGenerator Members

        // Builds the layout used by the abstract (Responsive) form; grid-column groups render each
        // action inline in the row, while other groups are wrapped in a user control.
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }
        }

        // Emits the action-group user control with its header caption and a Contents slot holding
        // a table with one row and one cell per child action button; each button raises that
        // action's own Event, so no combo dispatch is involved.
        private string GetAbstractWebFormOutsideGrid()
        {
            Dictionary<string, object> parameters;
            StringBuilder webFormSB = new StringBuilder();

            parameters = new Dictionary<string, object>();
            parameters.Add("HeaderCaption", this.Caption);
            webFormSB.Append(WebLayoutHelper.BeginUserControl(this.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", parameters));
            webFormSB.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                webFormSB.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
                webFormSB.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());
                webFormSB.Append(Jalnora.Genexus.Common.Helpers.WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                webFormSB.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableCell());
                webFormSB.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndTableRow());
            }
            // The table end and user control end close the two Begin calls above in reverse order;
            // dropping either leaves the markup unbalanced.
            webFormSB.Append(WebLayoutHelper.EndTable());
            webFormSB.Append(WebLayoutHelper.EndUserControl());
            return webFormSB.ToString();
        }

        // Each child renders its own in-row markup, concatenated in child order; the group itself
        // adds no wrapper.
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder webFormSB = new StringBuilder();

            foreach (ActionNode a in GetChildrenByType<ActionNode>())
            {
                webFormSB.Append(a.GenerateActionInGrid());
            }

            return webFormSB.ToString();
        }

        #endregion IAbstractWebFormGenerator Members

        #region Column Header Initialization helpers

        // Column headers are initialized only for Responsive forms, and only by the child actions;
        // the group has no header of its own.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
            {
                return;
            }
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                action.AppendColumnHeaderInitialization(sb);
            }
        }

        #endregion Column Header Initialization helpers

        #region Grid Conditional Cell Helpers

        // In Transactional forms, the whole group is a single combo column, so the row class is
        // applied to that column; otherwise each action has its own cell and receives the class
        // itself.
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactional)
            {
                // An empty rowClass still emits an assignment, which clears any class set on an
                // earlier row.
                if (String.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                }
                return;
            }
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                action.AppendConditionalCellClassCode(sb, rowClass);
            }
        }

        #endregion Grid Conditional Cell Helpers

        #region IMethodsGenerator members and helpers

        // Produces the body of the UpdateVisibility subroutine: for a Responsive group outside a
        // grid, the user control is shown when at least one child action control is visible. For
        // example, with actions A and B, it emits "If A.Visible = True or B.Visible = True", then
        // shows the control, else hides it. Other cases return null.
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + String.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }


        // Generates the Transactional dispatch code for the combo; exactly one of Event and
        // ClickEvent gets a body, chosen by ExecuteComboActionOnClick, and any other method id is
        // a designer error.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Event":
                case "ClickEvent":
                    // Responsive groups use one button per action with its own event, so no combo
                    // dispatch is generated.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    {
                        return null;
                    }

                    WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
                    // A parent ActionsNode that handles action invocation generates the dispatch
                    // itself, so the group emits nothing to avoid a second handler.
                    if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                    {
                        return null;
                    }
                    // With ExecuteComboActionOnClick on, only the combo's click event dispatches;
                    // with it off, only the image-triggered Event does. These two checks make the
                    // pair mutually exclusive.
                    if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                    {
                        return null;
                    }
                    if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
                    {
                        return null;
                    }

                    StringBuilder sb = new StringBuilder();
                    // A group with no child actions returns an empty string rather than null, so
                    // the method is still emitted with no body.
                    if (GetChildrenByType<ActionNode>().Any())
                    {
                        sb.AppendLine("Do Case");
                        // The empty-key case matches the placeholder item added by
                        // AppendClearComboContentsCode, which exists only when Caption is
                        // non-empty. For example, with Caption "Options" and children A and B, the
                        // cases are !'', !'A' and !'B' in that order.
                        if (!string.IsNullOrEmpty(Caption))
                        {
                            sb.AppendLine("Case " + "&" + GetVariableNameFromId("Combo") + " = !''");
                            sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
                        }
                        foreach (var action in GetChildrenByType<ActionNode>())
                        {
                            // Each case key is the action's InternalName, the same key Initialize
                            // passes to AddItem, so the two must stay in step.
                            sb.AppendLine("Case " + "&" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                            sb.AppendLine(action.GenerateMainMethodContentForAction());
                        }
                        sb.AppendLine("EndCase");
                        // Clearing the selection after dispatch makes the next pick fire again
                        // even if the user chooses the same item.
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
                    }

                    return sb.ToString();
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }
        }

        // No parameters are generated and user-written parameters are not kept for these methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion IMethodsGenerator members and helpers

        #region GetTableContainerControlName helper

        // The container control used by the base class is the Table_ComboActionNoSkipContainer
        // control declared on the class.
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        #endregion GetTableContainerControlName helper

        #region GetGridIfIsInRowGridAction helper

        ///<summary>
        ///Returns the parent grid node when the group is placed in a grid row
        ///</summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Returns the grid when the group is a grid column, or is a nested group inside a grid
            // column; otherwise, the grid that owns an enclosing free-style section; otherwise
            // null.
            get
            {
                FreeStyleSectionNode sectionNode;

                if (Parent is GridColumnsNode || (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }
                else
                {
                    // The ancestor query matches free-style sections at any depth, so a group
                    // nested deeper inside a section still resolves to that section's grid.
                    sectionNode = this.SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode;
                    if (sectionNode != null)
                    {
                        return sectionNode.GetParent<BaseGridNode>();
                    }
                }

                return null;
            }
        }

        #endregion GetGridIfIsInRowGridAction helper

        #region Security Code
        // Collects security code for child actions. Each action that yields load code gets a
        // permission check on the activity list item at the running index, which starts at
        // beforeIndex and advances by one per contributing action. For example, beforeIndex 3 with
        // two contributing actions checks items 3 and 4, sets afterIndex to 5 and returns true.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadStringBuilder = new StringBuilder();
            StringBuilder checkPermissionStringBuilder = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode actionNode in GetChildrenByType<ActionNode>())
            {
                string actionSDTLoad = actionNode.GenerateSecuritySDTLoadCode();
                if (actionSDTLoad != null)
                {
                    loadStringBuilder.Append(actionSDTLoad);
                    checkPermissionStringBuilder.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
                    // The child appends its own hide statements between the If and EndIf, so an
                    // unauthorized action is hidden only when its check fails.
                    actionNode.HideAction(checkPermissionStringBuilder);
                    checkPermissionStringBuilder.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = loadStringBuilder.ToString();
            checkPermission = checkPermissionStringBuilder.ToString();
            return afterIndex != beforeIndex;
        }
        #endregion Security Code

        #region Initialize helpers

        // Produces initialization code for the given event. Refresh and Load fill the
        // Transactional combo, Event sets up the Responsive control, and any other event type is a
        // designer error.
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // Groups inside grid columns or free-style sections are per-row and must be set up
                // in Load; all others belong in Refresh. Calling with the wrong event is reported
                // rather than silently generating code in the wrong place.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }
                // When the parent ActionsNode handles initialization, or is itself under a grid,
                // the parent emits the setup, so the group returns nothing.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactional)
                {
                    StringBuilder sb = new StringBuilder();

                    // In a grid column, the per-row Action image variable is loaded from the
                    // configured selector image in Load, the event in which grid-column groups are
                    // initialized.
                    if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                    }

                    // The combo is cleared first (and given its placeholder item) so that repeated
                    // Refresh runs do not accumulate duplicate items.
                    AppendClearComboContentsCode(tabs, sb);

                    // ACTIONS
                    foreach (var actionNode in Children.OfType<ActionNode>())
                    {
                        // One item per child action, keyed by InternalName and shown with its
                        // Caption; GetMethod dispatches on these keys.
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + actionNode.InternalName + "', !'" + actionNode.Caption + "')");
                    }

                    // keyActivityListNeeded makes the activity list be created at most once, and
                    // only before the first child that produces security load code; count numbers
                    // contributing children from 1 and advances only for those children.
                    bool keyActivityListNeeded = true;
                    int count = 1;
                    StringBuilder checkSecuritySDT = new StringBuilder();

                    // INITIALIZE
                    foreach (var actionNode in Children.OfType<IInitialize>())
                    {
                        // Every child implementing IInitialize is asked for its "LoadSDT" snippet
                        // as a Refresh; the same count is then used for its "CheckSecurity"
                        // snippet, so load and check refer to the same list position.
                        string refreshInitialize = actionNode.Initialize(tabs, Event_Type.Refresh, "LoadSDT", count);
                        if (!string.IsNullOrEmpty(refreshInitialize))
                        {
                            if (keyActivityListNeeded)
                            {
                                keyActivityListNeeded = false;
                                sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
                            }
                            sb.AppendLine(refreshInitialize);
                            checkSecuritySDT.AppendLine(actionNode.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", count++));
                        }
                    }

                    // The authorization call runs only if some child loaded an item, and the
                    // collected checks are appended after it, because they read the authorization
                    // results the call produces.
                    if (!keyActivityListNeeded)
                    {
                        sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                        sb.Append(checkSecuritySDT);
                    }

                    // VISIBILITY - FOR CONDITIONAL VISIBILITY
                    foreach (var actionNode in Children.OfType<ActionNode>())
                    {
                        // Items whose visibility condition is false are removed after all items
                        // were added, so the final combo holds only the actions allowed for the
                        // current state.
                        if (!String.IsNullOrEmpty(actionNode.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + actionNode.GetConditionText() + ")");
                            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + actionNode.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }

                    return sb.ToString();
                }

                return string.Empty;
            }
            if (event_type == Event_Type.Event)
            {
                // For Responsive groups outside a grid, the header caption is set and every child
                // action control is made visible as a starting state; UpdateVisibility later hides
                // the whole control if no action remains visible.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    StringBuilder sb = new StringBuilder();
                    if (!IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");
                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }
                    return sb.ToString();
                }
                return string.Empty;
            }

            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        #endregion Initialize helpers

        #region Grid Column Configuration - Class and column header

        // The column class depends on this group's 1-based position among its sibling groups, so
        // the second group in a grid gets the class for position 2.
        internal string GetGridActionColumnClass()
        {
            return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        private int GetActionGroupPositionInGrid()
        {
            // IndexOf is zero-based, hence the +1; only ActionGroupNode siblings are counted, so
            // other child types in between do not shift the number.
            return Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        #endregion Grid Column Configuration - Class and column header

        #region AppendClearComboContentsCode
        // Emitted only for Transactional forms; it clears the combo and, when Caption is set, adds
        // the placeholder item with an empty key that GetMethod treats as "nothing selected".
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Transactional)
            {
                return;
            }

            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (string.IsNullOrEmpty(Caption))
            {
                return;
            }

            // The setting decides whether the caption item is wrapped in the start and end caption
            // symbols, so it reads as a header rather than as an action.
            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
            }
        }
        #endregion Clear Combo Contents

        #region INodeIsVisibleProperty members and helpers

        // Position and Region are shown only for groups inside an ActionsNode, and exactly one of
        // them is shown: Position when that ActionsNode is under a grid, Region otherwise. All
        // other properties are always visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    {
                        if (!(this.Parent is ActionsNode))
                            return false;
                        return (this.Parent.Parent is BaseGridNode);
                    }
                case "Region":
                    {
                        if (!(this.Parent is ActionsNode))
                            return false;
                        return !(this.Parent.Parent is BaseGridNode);
                    }
                default:
                    return true;
            }
        }

        #endregion INodeIsVisibleProperty members and helpers

        #region OutputMessages helpers

        // Validation only adds the relative-position warning to the output and never fails the
        // node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Check ActionGroup position
            Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

            return true;
        }

        #endregion OutputMessages helpers

        #region Utility

        // True for groups inside a grid column or a free-style section at any depth; Initialize
        // uses it to require Load rather than Refresh.
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        // Gives the condition that callers use to ask whether the group is currently shown: the
        // user control's visibility in Responsive forms, and a non-empty combo otherwise.
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// Indicates if some action will be conditionally visible.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            // True when any child action has its own visibility condition; the group itself has
            // none.
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }
        #endregion Utility

        #region IHelpNodeGetHelpPageId members and helpers

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19954;
        }

        #endregion IHelpNodeGetHelpPageId members and helpers

        #region IStandardGridColumn

        // The grid column caption is the group Caption.
        public string GetCaption()
        {
            return this.Caption;
        }

        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            // Every child is cast to IStandardGridActionGroupMember when the sequence is
            // enumerated, so a child type that does not implement it throws at that point rather
            // than here.
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }

        #endregion

        #endregion Methods
    }
}

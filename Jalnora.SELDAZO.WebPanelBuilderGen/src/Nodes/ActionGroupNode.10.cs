/*
 * Generates everything an action group contributes to a web panel: a combo box whose items run
 * child actions, or, under the HTML layout generator, a titled container of buttons. Which form is
 * produced depends on the root WebFormNode's generator and on whether the group sits in grid
 * columns, an actions node or a free-style section. Designer settings fetched from
 * FormDesignerPart decide widths, captions, images, and whether picking a combo item runs the
 * action at once or waits for an image click. The layout from GetWebForm or GetAbstractWebForm,
 * the startup code from Initialize, and the event code from GetMethod must agree on the variable,
 * control and event ids declared on the class.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Rnm;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// The Def attributes declare by internal id the variables (Combo, Action), controls and
    /// methods (Event, ClickEvent, UpdateVisibility) this node adds, with name patterns built from
    /// its internal name; the code below refers to them only by those ids.
    /// </summary>
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Always, "{InternalName}_Combo")]
    [VariableDef("Action", VariableVisibilityType_Enum.Always, "{InternalName}_Action", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.NoSkipAction, ControlVisibilityType_Enum.Always, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.NoSkipAction, ControlVisibilityType_Enum.Always, "ActionGroupUC_{InternalName}", true)]
    [ControlDef("ActionGroupContents", ControlType_Enum.NoSkipAction, ControlVisibilityType_Enum.Always, "ActionGroupContents_{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.Always, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.Always, "&{InternalName}_Combo.Click", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'UpdateVisibility_{InternalName}'", true)]
    public class ActionGroupNode: NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        #region Properties

        /// <summary>
        /// The defaults for this and PleaseSelectItemMessage are supplied by GetDefaultValue below
        /// from the designer settings, not by the empty string in the attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Stored through the shared property-definition instance in Attributes rather than through
        /// GetPropertyValue, so its value and its validation warning follow that definition.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Shown only when IsVisibleProperty allows it, that is when the parent is an ActionsNode
        /// that is not inside a grid; Position covers the grid case.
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
        /// The allowed values come from GetValues, which lists the action regions of the current
        /// layout object.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }
        #endregion

        #region Position
        /// <summary>
        /// Only Position has a value list; every other property name gets an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName== "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                // The HTML layout generator uses the responsive layout object and any other
                // generator uses the classic one, so the regions offered match the layout that
                // will actually be generated.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region name serves as both the stored value and the displayed text.
                return from s in layoutObject.AvailableActionsRegions
                       select new ValuesItem(s, s);
            }
            return Enumerable.Empty<ValuesItem>();
        }
        #endregion

        /// <summary>
        /// Supplies settings-based defaults for exactly two properties; any other name is treated
        /// as a missing resolver and raises a designer exception that names the property and the
        /// node path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if ("Caption" == propertyName) { value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption; return true; }
            if ("PleaseSelectItemMessage" == propertyName) { value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage; return true; }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #region IWebFormAction Members

        /// <summary>
        /// The action id seen by the form is the node name, and the group is always generated.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// The combo variable is always produced; the bitmap Action variable is produced only when
        /// the group sits directly in grid columns, where GetWebForm needs it for the image column.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {

            Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
            var.Type = eDBType.VARCHAR;
            var.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(var, "Combo");

            if (Parent is GridColumnsNode)
            {
                var = new Jalnora.Genexus.Common.Variable(varPart);
                var.Type = eDBType.BITMAP;

                yield return new FormVariable(var, "Action");

            }
        }


        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Builds the classic web form markup; the abstract (HTML layout) markup is built by
        /// GetAbstractWebForm.
        /// </summary>
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> parameters;

            // Outside a grid the combo is a plain form variable, optionally followed by a
            // clickable image that raises the Event method.
            if (!(Parent is GridColumnsNode))
            {
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                // When picking an item runs the action at once, no image is emitted, and GetMethod
                // produces ClickEvent code instead of Event code.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    parameters = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip, so no empty alt is
                    // written.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        parameters.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }

                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, parameters));
                }
            }
            else
            {
                // the combo column
                parameters = new Dictionary<string, object>();
                // In a grid the combo becomes its own column with no title, fixed width from the
                // settings and auto-resize off.
                parameters["ColTitleExpression"] = string.Empty;
                parameters["ColAutoResize"] = false;
                parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, parameters));

                // Matching the outside-grid case, the image column exists only when the action
                // waits for an image click; it is bound to the Action variable and fires the Event
                // method.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    // the image column
                    parameters = new Dictionary<string, object>();
                    parameters["ColTitleExpression"] = string.Empty;
                    parameters["ColAutoResize"] = false;
                    parameters["eventGX"] = GetEventNameFromId("Event");
                    parameters["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    parameters["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, parameters));
                }
            }

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        /// <summary>
        /// Under the HTML layout generator the group renders as buttons: inline grid cells when its
        /// parent is grid columns, otherwise a titled container.
        /// </summary>
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (GetParent() is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }

            return GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Opens a user control whose header shows Caption, puts a responsive table in its Contents
        /// slot, and gives each child ActionNode its own row and cell holding a button that fires
        /// that action's event.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("HeaderCaption", this.Caption);

            sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", parameters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    sb.Append(WebLayout.BeginTableRow());
                    sb.Append(WebLayout.BeginTableCell());
                    sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                    sb.Append(WebLayout.EndTableCell());
                    sb.Append(WebLayout.EndTableRow());
                }
            }

            // The table is closed before the user control because it was opened inside the
            // control's slot.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());

            return sb.ToString();
        }

        /// <summary>
        /// Each child action renders its own grid markup; the group only concatenates them in child
        /// order.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                sb.Append(action.GenerateActionInGrid());
            }

            return sb.ToString();
        }
        #endregion

        #region IMethodsGenerator Members

        #region Main Methods

        /// <summary>
        /// Header initialization is delegated to the child actions only under the HTML layout
        /// generator; with the classic generator nothing is appended.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        /// <summary>
        /// Under HTML layout each child action sets its own cell class; otherwise the whole combo
        /// column gets rowClass, or an empty class when rowClass is null or empty.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
            else if (string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }
        #endregion

        #region 'UpdateVisibility_{InternalName}' Method
        /// <summary>
        /// Registered through the attribute as the body of the UpdateVisibility subroutine; it
        /// returns null (no code) for the classic generator and for groups inside grid columns.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            // Emits "If a.Visible = True or b.Visible = True …" so the group is shown only while
            // at least one child is visible. With no child actions the group is simply hidden.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                // This check is needed because joining an empty list would emit an If with no
                // condition.
                if (!GetChildrenByType<ActionNode>().Any())
                {
                    sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                    return sb.ToString();
                }
                sb.AppendLine("If " + string.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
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
        #endregion

        #region 'E_{InternalName}' Method

        /// <summary>
        /// Obtains the content of the specified method for the Node that is executed.
        /// </summary>
        /// <param name="method">Method definition.</param>
        /// <returns>The content of the method, or null if the Node does not handle it.</returns>
        public override string GetMethod(MethodDefAttribute method)
        {

            StringBuilder sb;
            // Only Event and ClickEvent are declared for this node, so any other id means a method
            // this node cannot generate and raises a designer exception.
            string methodId = method.InternalId;

            if (methodId != "Event" && methodId != "ClickEvent")
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }

            // Under the HTML layout generator each action is a button with its own event, so the
            // combo dispatch below is not produced.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
            {
                return null;
            }

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

            // An ActionsNode parent that handles invocation itself takes over dispatch for the
            // group.
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
            {
                return null;
            }

            // Exactly one of the two methods gets a body: ClickEvent when the action runs on
            // selection, Event (the image click) otherwise; the other returns null.
            if (method.InternalId == "ClickEvent")
            {
                if (!settings.ExecuteComboActionOnClick)
                {
                    return null;
                }
            }
            else if (settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            sb = new StringBuilder();

            // With no child actions, an empty body is returned rather than a Do Case with no
            // cases.
            if (!this.GetChildrenByType<ActionNode>().Any())
            {
                return sb.ToString();
            }

            // Dispatches on the combo value; for example with a caption and actions A and B it
            // emits a case for the empty value showing the please-select message, then cases for
            // !'A' and !'B' running each action's main code, then EndCase.
            sb.AppendLine("Do Case");
            // The empty-value case exists only with a caption, because only then does
            // AppendClearComboContentsCode add the empty-keyed caption item that the user can
            // submit.
            if (!string.IsNullOrEmpty(Caption))
            {
                sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
            }
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                sb.AppendLine(action.GenerateMainMethodContentForAction());
            }
            sb.AppendLine("EndCase");
            // Resetting the combo afterwards returns it to its empty value, so the next event sees
            // no stale selection.
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");

            return sb.ToString();
        }
        #endregion

        #region Control and variables custom code

        /// <summary>
        /// Gets the method parameters definition.
        /// </summary>
        /// <returns>The method parameters definition.</returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Should the Node generate its own method parameters, or should it keep the parameters defined by the user? Returns true if it should keep the parameters defined by the user, or false if it should generate its own.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Supplies the name of the container control declared on the class, for base-class code
        /// that needs it.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid this group acts on per row: through the nearest BaseGridNode when the
        /// group, or its parent group, sits in grid columns, else through an ancestor free-style
        /// section; null when neither applies.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode || (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }

                // The ancestor query returns null when no free-style section encloses the node,
                // which leads to the final null.
                FreeStyleSectionNode section = (FreeStyleSectionNode) SelectSingleElement("ancestor::FreeStyleSection");
                if (section != null)
                {
                    return section.GetParent<BaseGridNode>();
                }
                return null;

            }
        }

        #endregion

        #endregion

        #region IInitialize Members

        /// <summary>
        /// Collects security code for child actions: loadSDT gets each action's activity-list load
        /// code, and checkPermission gets an If block per action that hides it when its list item
        /// is not authorized.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb,sbCheckPerm;
            sb = new StringBuilder();
            sbCheckPerm = new StringBuilder();
            // afterIndex continues the caller's item numbering; for example beforeIndex 3 with two
            // secured actions checks items 3 and 4 and returns afterIndex 5.
            afterIndex = beforeIndex;
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string actionLoadSDT = action.GenerateSecuritySDTLoadCode();
                if (actionLoadSDT != null)
                {
                    sb.Append(actionLoadSDT);
                    // The index must advance only for actions that actually added load code, so
                    // the Item number stays aligned with the entries loaded so far.
                    sbCheckPerm.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
                    action.HideAction(sbCheckPerm);
                    sbCheckPerm.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = sb.ToString();
            
            checkPermission = sbCheckPerm.ToString();
            
            // True when at least one action contributed security code.
            return (afterIndex != beforeIndex);
        }

        #region Initialization Code
        /// <summary>
        /// Produces event code by event type: Load and Refresh fill the classic combo, Start sets
        /// up the HTML-layout container, and any other event is rejected with an exception; the
        /// index argument is not read.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // Groups inside grid columns or free-style sections must be filled in Load and all
                // others in Refresh; being asked in the wrong event raises an exception naming the
                // caption.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }
                // An ActionsNode parent that initializes actions itself, or an ActionsNode
                // attached to a grid, produces the group's code elsewhere, so nothing is emitted
                // here.
                if (this.Parent is ActionsNode && ((ActionsNode) this.Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                
                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                // Only the classic generator fills a combo; under HTML layout, Load and Refresh
                // return an empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HTMLLayout)
                {
                    StringBuilder sb = new StringBuilder();

                    // The per-row image for the grid image column is loaded from the settings
                    // image in Load only.
                    if (event_type == Event_Type.Load && (this.Parent is GridColumnsNode))
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
                    }

                    // The clear must come first so repeated Refresh events rebuild the item list
                    // instead of appending duplicates.
                    AppendClearComboContentsCode(tabs, sb);

                    // Each child action becomes an item keyed by its internal name, which is the
                    // key GetMethod's Case lines compare against.
                    foreach (ActionNode action in from a in Children.OfType<ActionNode>() select a)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }

                    // index2 numbers the activity-list entries from 1; the load and check calls
                    // for one child share a number, and it advances only after a child actually
                    // emitted code, so with children X, Y (no code), Z, X gets 1 and Z gets 2.
                    bool first = true;
                    int index2 = 1;
                    StringBuilder sb_security = new StringBuilder();
                    foreach (IInitialize initializableChild in from i in Children.OfType<IInitialize>() select i)
                    {
                        string conditionCode = initializableChild.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index2);
                        if (!string.IsNullOrEmpty(conditionCode))
                        {
                            if (first)
                            {
                                first = false;
                                // The activity list is created once, just before the first child's
                                // load code, and only if some child needs security.
                                sb.AppendLine("&"+ FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") +" = new SELDAZOActivityList()");
                            }
                            sb.AppendLine(conditionCode);
                            sb_security.AppendLine(initializableChild.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index2++));
                        }
                    }
                    // Authorization runs once after every entry is loaded and before the checks
                    // that read IsAuthorized are appended.
                    if (!first) sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                    sb.Append(sb_security);

                    // Conditioned actions are removed last, after security checks, so an item
                    // stays only when it is authorized and its condition holds.
                    foreach (ActionNode action in from a in Children.OfType<ActionNode>() select a)
                    {
                        if (!string.IsNullOrEmpty(action.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + action.GetConditionText() + ")");
                            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }

                    return sb.ToString();
                }

                return string.Empty;
            }
            else if (event_type == Event_Type.Start)
            {
                // At Start under HTML layout, a group outside grid columns gets its header caption
                // and every child button is made visible; a group inside grid columns produces an
                // empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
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
            else
            {
                // Events other than Load, Refresh and Start are not supported for this node.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
            }
        }

        #region Actions In Grids
        /// <summary>
        /// The column class depends on the group's position among its sibling groups.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(
                GetActionGroupPositionInGrid());
        }

        /// <summary>
        /// Returns the group's 1-based position among its parent's ActionGroupNode children; the
        /// second group gives 2, and a group missing from the list gives 0 because IndexOf returns
        /// -1.
        /// </summary>
        private int GetActionGroupPositionInGrid()
        {
            BaseDesignerNode grids = (BaseDesignerNode) Parent;

            IEnumerable<ActionGroupNode> actiongroups = grids.GetChildrenByType<ActionGroupNode>();
            int index = actiongroups.ToList().IndexOf(this);
            return index + 1;
        }
        #endregion


        /// <summary>
        /// Writes the code that empties the combo and, when Caption is set, re-adds it as the first
        /// item with an empty key; under HTML layout nothing is written.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
            {
                return;
            }

            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (!string.IsNullOrEmpty(this.Caption))
            {
                if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    // With the start and end caption setting on, the caption is wrapped in the
                    // configured start and end symbols; the key stays empty in both forms.
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                }
            }

        }
        #endregion
        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Position is shown only for a group under an ActionsNode attached to a grid, and Region
        /// only for a group under an ActionsNode not attached to a grid; the two are never visible
        /// together, and other properties are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if ("Position" == propertyName)
            {
                return GetParent() is ActionsNode && GetParent().GetParent() is BaseGridNode;
            }
            else if ("Region" == propertyName)
            {
                return (GetParent() is ActionsNode && !(GetParent().GetParent() is BaseGridNode));            }

            return true;
        }

        #endregion

        #region Validations
        /// <summary>
        /// Adds the relative-position warning to the output when it applies but never fails
        /// validation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        #endregion

        /// <summary>
        /// Drives the Load versus Refresh rule in Initialize: true for groups inside grid columns
        /// or free-style sections.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Condition text for checking whether the group is showing: the container's visibility
        /// under HTML layout, otherwise a non-empty combo.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTMLLayout)
            {
                return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        #region Presence of conditioned actions
        /// <summary>
        /// True when any child action has conditional visibility.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        #endregion
        #region Help
        public override int GetHelpPageId()
        {
            return 19954;
        }

        #endregion

        #region IStandardGridActionGroupCollumn Members

        public string GetCaption()
        {
            return this.Caption;
        }

        /// <summary>
        /// Every child is cast to the member interface; a child that does not implement it makes
        /// the enumeration throw InvalidCastException.
        /// </summary>
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }
        #endregion
    }
}

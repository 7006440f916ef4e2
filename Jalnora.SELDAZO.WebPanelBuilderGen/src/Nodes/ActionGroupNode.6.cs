/*
 * Turns an action-group node of a web panel designer into generated artifacts: variables, web form
 * markup, event and subroutine code, and initialization and security code. Two things pick the
 * output path: whether the parent is a GridColumnsNode (group inside a grid row) or not, and
 * whether the root WebFormNode uses the HTML or the Responsive generator. In the Responsive flow
 * the group is a combo whose items are the child ActionNodes, and a click event runs a Do Case
 * over the selected value. In the HTML flow it is a user control holding one button per child.
 * Most per-action work is delegated to each child ActionNode, and option values come from
 * WebPanelDesignerSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes declare the ids that the code below resolves through GetVariableNameFromId,
    /// GetControlNameFromId and GetEventNameFromId ("Combo", "Action", "Event", "ClickEvent",
    /// "ActionGroupUC", "ActionGroupContents", "UpdateVisibility"), each with a name template built
    /// on {InternalName}.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.StdHtml, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof (Icons), InternalNameVisible = false)]
    [ControlDef("ActionGroupContents", ControlType_Enum.StdHtml, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.StdHtml, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {

        #region Constructors

        /// <summary>
        /// Holds no state of its own: every property below is read from and written to the property
        /// storage that the base node manages.
        /// </summary>
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart) { }
        
        #endregion

        #region Properties

        /// <summary>
        /// When Caption is non-empty, the combo gets a blank-valued first item
        /// (AppendClearComboContentsCode) and the event code gets a matching "please select" case.
        /// GetDefaultValue supplies its default from the settings.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Only used inside the generated event code, as the msg() text shown when the blank
        /// caption item is still selected, so it has no effect while Caption is empty.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Stored through the shared ElementRelativePositionProperty helper on Attributes instead
        /// of the named property bag used by the other properties.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }


        /// <summary>
        /// Shown in the property grid only when the parent is an ActionsNode that is not under a
        /// grid; see IsVisibleProperty.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The counterpart of Region: shown only when the parent ActionsNode sits under a grid, and
        /// its allowed values come from GetValues.
        /// </summary>
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { this.SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Builds the allowed values for Position from the action regions of the layout object in
        /// use. The HTML generator reads the form's ResponsiveLayoutObject, and any other generator
        /// reads LayoutObject. Each region string is used as both value and display text. Any other
        /// property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;

                WebFormNode wf = this.FormDesignerPart.RootElement as WebFormNode;
                if (wf.WebFormGenerator == WebFormGenerators_Enum.HTML)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(wf.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(wf.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s) );
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Reads the current designer settings on each call, so the defaults follow the settings in
        /// effect at that moment. Any property name other than the two handled here throws, and the
        /// message includes the node path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region IWebFormAction

        /// <summary>
        /// Actions of this kind are identified by the node Name.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        /// <summary>
        /// The group is always reported as generated; whether an event body is produced is decided
        /// separately in GetMethod.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        #endregion
        #region IVariablesGenerator


        /// <summary>
        /// A lazy iterator: the VARCHAR combo variable (ControlType 0) is always yielded, while the
        /// BITMAP "Action" variable is yielded only inside a grid column, where it serves as the
        /// clickable image beside the combo.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable comboVariable = new Variable(varPart);
            comboVariable.Type = eDBType.VARCHAR;
            comboVariable.SetPropertyValue("ControlType", 0);

            yield return new FormVariable(comboVariable, "Combo");

            if (this.Parent is GridColumnsNode)
            {
                Variable actionVariable = new Variable(varPart);
                actionVariable.Type = eDBType.BITMAP;

                yield return new FormVariable(actionVariable, "Action");
            }
        }

        #endregion

        #region IWebFormGenerator (Members of WebFormWidgetEntry)

        /// <summary>
        /// Inside a grid this emits grid columns: a title-less, fixed-width combo column and, when
        /// ExecuteComboActionOnClick is off, an image column wired to the "Event" event. Outside a
        /// grid it emits a plain combo variable and, under the same setting, an image control. This
        /// image and its event are what GetMethod fills with the Do Case body when the combo click
        /// is not the trigger.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> comboVarProperties = new Dictionary<string, object>();
                comboVarProperties["ColTitleExpression"] = string.Empty;
                comboVarProperties["ColAutoResize"] = false;
                comboVarProperties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

                sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, comboVarProperties));

                //If user wants an image associated to the combo as a button, add it here
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> actionVarProperties = new Dictionary<string, object>();
                    actionVarProperties["ColTitleExpression"] = string.Empty;
                    actionVarProperties["ColAutoResize"] = false;
                    actionVarProperties["eventGX"] = this.GetEventNameFromId("Event");
                    actionVarProperties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    actionVarProperties["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                    sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, actionVarProperties));
                }
            }
            else
            {
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

                //If user wants an image associated to the combo as a button, add it here
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {

                    Dictionary<string, object> imageProperties = new Dictionary<string, object>();

                    // The alt attribute is added only for a non-empty tooltip, while the tooltip
                    // itself is still passed as the image title argument.
                    if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                        imageProperties.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip );

                    sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProperties));
                }
            }

            return sb.ToString();
        }

        #endregion

        #region IAbstractWebFormGenerator

        /// <summary>
        /// The layout is chosen only by the direct parent type, not by any deeper ancestor.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }

        }


        /// <summary>
        /// Nesting order matters: the table is opened inside the user control's "Contents" slot and
        /// must be closed before the user control. Each child ActionNode, in child order, gets its
        /// own row and cell holding one button, bound to that child's own event.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> ucProperties = new Dictionary<string, object>();
            ucProperties.Add("HeaderCaption", this.Caption);

            /* <ActionGroupUC> */
            sb.Append(WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", ucProperties));

            /* <Table_ActionGrp> */
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));

            /* <action :ActionControl> */
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayout.BeginTableRow());
                sb.Append(WebLayout.BeginTableCell());
                sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                sb.Append(WebLayout.EndTableCell());
                sb.Append(WebLayout.EndTableRow());
            }

            /* </Table_ActionGrp> */
            sb.Append(WebLayoutHelper.EndTable());
            /* </ActionGroupUC> */
            sb.Append(WebLayoutHelper.EndUserControl());

            return sb.ToString();
        }

        /// <summary>
        /// Each child ActionNode renders itself for the grid row. With no children the result is an
        /// empty string.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb;

            /* <abstract_webform> */
            {
                sb = new StringBuilder();
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                    sb.Append(action.GenerateActionInGrid());
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Column header initialization exists only for the HTML generator; for other generators
        /// nothing is appended.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                    action.AppendColumnHeaderInitialization(sb);
        }

        /// <summary>
        /// Under the Responsive generator a single line styles the combo column and returns without
        /// visiting children. For example, rowClass "Odd" yields &amp;&lt;combo&gt;.ColumnClass =
        /// "Odd", and a null or empty rowClass yields an empty class. Any other generator delegates
        /// to each child action instead.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive && string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                return;
            }
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                return;
            }
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                action.AppendConditionalCellClassCode(sb, rowClass);
        }

        /// <summary>
        /// Implements the "UpdateVisibility" subroutine declared on the class, but only under HTML
        /// and outside any grid column; otherwise it returns null. The group's user control is
        /// shown when at least one child control is visible. For example, children A and B give If
        /// A.Visible = True or B.Visible = True.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML && !this.IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True"))); 
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// "Event" and "ClickEvent" share one body. Null is returned under HTML, or when a parent
        /// ActionsNode handles invocation itself. ExecuteComboActionOnClick picks exactly one
        /// carrier: true puts the body in ClickEvent, false in Event. Any other id throws.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Event":
                case "ClickEvent":
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
                            return null;

                        WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

                        if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                            return null;

                        //The combo click executes the action only when it is configured to do so, otherwise the image event does
                        if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                            return null;
                        if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
                            return null;

                        // With no child actions an empty string is returned. Otherwise a Do Case
                        // maps each child InternalName to that child's action code. The
                        // blank-value case exists only when Caption is non-empty, matching the
                        // blank item added in AppendClearComboContentsCode. The closing SetEmpty
                        // resets the combo after the selected action runs.
                        StringBuilder sb = new StringBuilder();
                        if (this.GetChildrenByType<ActionNode>().Any())
                        {
                            sb.AppendLine("Do Case");
                            if (!string.IsNullOrEmpty(this.Caption))
                            {
                                sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
                                sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                            }
                            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                            {
                                sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                                sb.AppendLine(action.GenerateMainMethodContentForAction());
                            }
                            sb.AppendLine("EndCase");
                            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
                        }
                        return sb.ToString();
                    }
                default:
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }
        }

        /// <summary>
        /// No parameters are generated for any method of this node.
        /// </summary>
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Existing user parameters are never kept for this node's methods.
        /// </summary>
        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        #region IAction implementation

        /// <summary>
        /// Resolves the container name through the control id, so the resulting name follows the
        /// template declared on the class.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Checked in order: a direct grid column parent, then a group nested in another group that
        /// sits in a grid column, then any FreeStyleSection ancestor found by the XPath-style
        /// query, whose enclosing grid is returned. Null means the group is not in a grid row.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                //A simple action group inside column
                if (this.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }

                //If we are in a action group inside grid (action group)
                if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }

                //If we are in a free style grid
                FreeStyleSectionNode fsgrid =(FreeStyleSectionNode) SelectSingleElement("ancestor::FreeStyleSection");

                if (fsgrid != null)
                {
                    return fsgrid.GetParent<BaseGridNode>();
                }
                return null;
            }
        }

        /// <summary>
        /// Security items are numbered from beforeIndex. Each child that returns load code gets a
        /// check block on ActivityList.Item(n) that wraps the child's hide code, and the index
        /// moves on. For example, beforeIndex 3 with two secured children checks items 3 and 4,
        /// sets afterIndex to 5 and returns true. Both out strings are always assigned, and they
        /// are empty when false is returned.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder accumulatedInitialization = new StringBuilder();
            StringBuilder addToSecurityCheckSDT = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                string initializationCode = action.GenerateSecuritySDTLoadCode();
                if (initializationCode != null)
                {
                    accumulatedInitialization.Append(initializationCode);
                    addToSecurityCheckSDT.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
                    action.HideAction(addToSecurityCheckSDT);
                    addToSecurityCheckSDT.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = accumulatedInitialization.ToString();
            checkPermission = addToSecurityCheckSDT.ToString();
            return beforeIndex != afterIndex;
        }

        /// <summary>
        /// For Refresh and Load the event must match IsInitializedInLoadEvent: groups inside a grid
        /// column or free-style section must use Load, all others Refresh, and a mismatch throws.
        /// Start produces code only under HTML. Any other event type falls through to the final
        /// throw.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }

                //Delegate initialization to ActionsNode:
                
                //         1.Initialization of actions in grids is done in LoadComplete event 
                //           or FreeStyleSectionGrids:
                //         2.Actions outside grid are initialized in refresh event

                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                    return string.Empty;
                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) //free style section multiple times rendered grid
                    return string.Empty;



                // Order of the generated Responsive code: the grid image (Load only), clearing and
                // the caption item, one AddItem per child, the security load and checks, then
                // conditional RemoveItem calls. Items must be added before they can be removed.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    StringBuilder sb = new StringBuilder();
                    if (event_type == Event_Type.Load)
                    {
                        //If we have a GridAction we should initialize image variable
                        if (this.Parent is GridColumnsNode)
                        {
                            sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
                        }
                    }
                    AppendClearComboContentsCode(tabs, sb);
                    

                    foreach (ActionNode action in this.Children.OfType<ActionNode>())
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }

                    // Stays true until the first child returns security load code. The
                    // ActivityList is then created once, before any child's load code.
                    bool securityLoaded = true;


                    // Starts at 1 and advances only after a child produced code, so secured
                    // children get consecutive indexes. The post-increment passes the same index
                    // to a child's LoadSDT and CheckSecurity calls; for example, the first secured
                    // child gets 1 for both and the second gets 2.
                    int securityIndex = 1;

                    StringBuilder checkSecuritySDTInitializationCode = new StringBuilder();
                    foreach (IInitialize initializable in Children.OfType<IInitialize>())
                    {
                        string code = initializable.Initialize(tabs, Event_Type.Refresh, "LoadSDT", securityIndex);
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (securityLoaded)
                            {
                                securityLoaded = false;
                                sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
                            }
                            sb.AppendLine(code);
                            checkSecuritySDTInitializationCode.AppendLine(initializable.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", securityIndex++));
                        }
                    }
                    // The authorization procedure is called once, after every load and before any
                    // CheckSecurity code, so each check reads already-authorized items.
                    if (!securityLoaded)
                    {
                        sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                        sb.Append(checkSecuritySDTInitializationCode);

                    }

                    // Each child with a non-empty condition adds a guard that removes its combo
                    // item when the condition is false at run time. Children without a condition
                    // keep their item.
                    foreach (var action in Children.OfType<ActionNode>())
                    {
                        if (!string.IsNullOrEmpty(action.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + action.GetConditionText() + ")");
                            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }

                    return sb.ToString();
                    
                }
                else
                {
                    return string.Empty;
                }

            }
            else if (event_type == Event_Type.Start)
            {


                // Under HTML and outside grid columns, Start sets the user control header to
                // Caption and makes every child control visible. Inside a grid column the result
                // is an empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
                {
                    StringBuilder sb = new StringBuilder();
                    if (!this.IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");

                        foreach (var action in this.GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }
                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }

            }
            // Reached only for event types other than Refresh, Load and Start.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
        }



        /// <summary>
        /// The column class depends on this group's 1-based position among its sibling action
        /// groups.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
        }





        /// <summary>
        /// Counts only sibling ActionGroupNode children of the same parent, ignoring other node
        /// types. For example, the second action group under a grid-columns node gets 2.
        /// </summary>
        private int GetActionGroupPositionInGrid()
        {
            return ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        /// <summary>
        /// Used in initialize event in every ActionGroup (when grids are not used)
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {

            // Only the Responsive generator emits anything. The combo is cleared, then a Caption
            // item with an empty value is added, wrapped in the start and end caption symbols when
            // that setting is on. For example, Caption "Actions" without the setting gives
            // AddItem(!'', 'Actions').
            if (( this.FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

                if (!string.IsNullOrEmpty(Caption))
                {
                    if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                    }
                }
            }
        }

        /// <summary>
        /// Property names other than Region and Position are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
                case "Position":
                    return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);

            }
            return true;
        }

        /// <summary>
        /// Only emits a possible warning through the relative-position helper; it always returns
        /// true, so validation never fails because of this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

            return true;
        }

        /// <summary>
        /// The action group is initialized in the subrutine or the load event.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            // True when any ancestor is a grid-columns node or a free-style section, not just the
            // direct parent. Initialize relies on this to choose between Load and Refresh.
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Under HTML the condition tests the user control's visibility. Otherwise it tests whether
        /// the combo has any items.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
            {
                return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            else
            {
                return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
            }
        }

        /// <summary>
        /// True if at least one child action has conditional visibility; false when there are no
        /// child actions.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

        #endregion

        #region IStandardGridActionGroupColumn Members

        /// <summary>
        /// Returns Caption as stored, with no default resolution of its own.
        /// </summary>
        public string GetCaption()
        {
            return this.Caption;
        }

        /// <summary>
        /// Casts every child lazily, so a child that does not implement
        /// IStandardGridActionGroupMember throws an InvalidCastException when the sequence reaches
        /// it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.Common.IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<Jalnora.SELDAZO.Common.IStandardGridActionGroupMember>();
        }

        #endregion
    }
}

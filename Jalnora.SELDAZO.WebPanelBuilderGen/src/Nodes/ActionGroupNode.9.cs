/*
 * Generates the markup, variables, event code and initialization code for a group of actions that
 * is shown either as a combo-box selector or as a container of buttons. The work depends on the
 * root form's generator and on where the node sits. In the Desktop generator, the combo is filled
 * with one item per child ActionNode, and a click or image event dispatches on the selected item.
 * In the Transactions generator, a user control holds a button per action, and its visibility
 * follows the visibility of those buttons. Inside grid columns, most output is delegated to each
 * child ActionNode. Security code collects activity-list checks from the children, numbering them
 * with a running index that callers pass in and receive back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The controls, variables and methods declared here are named from the node's InternalName, so
    /// two groups on one form get distinct names. Both "Event" and "ClickEvent" are declared, and
    /// GetMethod chooses which of them gets a body from the ExecuteComboActionOnClick setting.
    /// </summary>
    [ControlDef("Table_ComboActionNoSkipContainer", ControlVisibility = ControlVisibilityType_Enum.Always, Name = "Table_ComboActionsNoSkipContainer_{InternalName}")]
    [VariableDef("Combo", Visibility = VariableVisibilityType_Enum.Always, Name = "{InternalName}_Combo", RegionVariable = false)]
    [ControlDef("ActionGroupUC", ControlVisibility = ControlVisibilityType_Enum.Always, Name = "ActionGroupUC_{InternalName}")]
    [ControlDef("ActionGroupContents", ControlVisibility = ControlVisibilityType_Enum.Always, Name = "ActionGroupContents_{InternalName}")]
    [MethodDef("UpdateVisibility", Type = MethodType_Enum.Implement, Visibility = MethodVisibilityType_Enum.Always, Name = "'UpdateVisibility_{InternalName}'", RegionMethod = true)]
    [VariableDef("Action", Visibility = VariableVisibilityType_Enum.Always, Name = "{InternalName}_Action")]
    [MethodDef("Event", Type = MethodType_Enum.Regular, Visibility = MethodVisibilityType_Enum.Always, Name = "'E_{InternalName}'", RegionMethod = true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo",
		typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ClickEvent", Type = MethodType_Enum.Regular, Visibility = MethodVisibilityType_Enum.Always, Name = "&{InternalName}_Combo.Click", RegionMethod = true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues,
		IStandardGridActionGroupColumn, IStandardGridColumn
    {
        /// <summary>
        /// Construction only passes the parent node and designer part to the base class; all state
        /// lives in the base attribute and property bags.
        /// </summary>
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        #region NodeDefinition
        /// <summary>
        /// Caption doubles as the combo's empty first item. It is also the user control's header
        /// caption. When Caption is empty, no empty item is added and no "please select" case is
        /// generated.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return base.GetPropertyValue<string>("Caption"); }
            set { this.SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// The message shown when the event fires while the combo is still on its empty Caption
        /// item.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return base.GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Stored through the shared property definition instance rather than the generic property
        /// bag, so reads and writes go through that definition's own handling of the attribute set.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        #region Layout
        /// <summary>
        /// Region is shown in the designer only for groups placed in an ActionsNode that is not
        /// under a grid (see IsVisibleProperty).
        /// </summary>
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Region_Enum Region
        {
            get { return base.GetPropertyValue<Region_Enum>("Region"); }
            set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Position is shown only for groups in an ActionsNode under a grid. Its choices come from
        /// GetValues, which reads the regions of the form's layout object.
        /// </summary>
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            get { return base.GetPropertyValue<string>("Position"); }
            set { this.SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Supplies the selectable values for Position: each region name from the layout object
        /// becomes both the value and the display text. Any other property name yields an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				// Transactions forms take their regions from the responsive layout object, and
				// every other generator uses the regular layout object. Both are resolved through
				// the layout cache for the current model.
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Transactions)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Default values come from the designer settings, so a new group picks up the caption and
        /// message configured for the whole model. Any property name other than the two handled
        /// here throws, naming the property and this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			if (propertyName == "Caption")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			if (propertyName == "PleaseSelectItemMessage")
			{
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                return true;
            }
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion
        #endregion

        /// <summary>
        /// The action id exposed to form-action consumers is the node's Name.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        #region VariableDefinition

        /// <summary>
        /// Yields the form variables the node needs. Combo is always created, while Action is only
        /// added when the group sits directly in GridColumnsNode. GetWebForm and Initialize rely on
        /// Action existing only in that case.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            { //Combo
                Variable var = new Variable(varPart);
                // The control type is set to 0 on the combo variable; the type codes are cast from
                // their raw numeric values.
                var.Type = (eDBType)5;
                var.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(var, "Combo");
            }

            if (this.Parent is GridColumnsNode)
            {
                Variable var = new Variable(varPart);
                var.Type = (eDBType)7;
                yield return new FormVariable(var, "Action");
            }
        }
        #endregion

        #region Web Form
        /// <summary>
        /// Emits the web form markup, and the layout depends on whether the parent is
        /// GridColumnsNode. Outside a grid, it emits the combo variable, plus a clickable image
        /// bound to the Event method when ExecuteComboActionOnClick is off. Inside a grid, it emits
        /// the combo as a fixed-width grid column, and when that setting is off, adds a second
        /// column for the Action variable.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (!(this.Parent is GridColumnsNode))
            {
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
                // When the action runs on the combo's own click, the separate trigger image is not
                // needed, so only the variable is emitted.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> controlProperties = new Dictionary<string, object>();
                    // The alt property is added only for a non-empty tooltip; an empty tooltip
                    // leaves the image without an alt entry.
                    if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        controlProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                        FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
                        GetEventNameFromId("Event"),
                        FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
                        controlProperties));
                }
                return sb.ToString();
            }

            // Grid columns are given an empty title and a fixed width from the settings, with
            // auto-resize turned off.
            Dictionary<string, object> variableProperties = new Dictionary<string, object>();
            variableProperties["ColTitleExpression"] = String.Empty;
            variableProperties["ColAutoResize"] = false;
            variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

            sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, variableProperties));

            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                // A fresh dictionary is needed because the Action column carries an event binding,
                // a title and its own width, unlike the combo column.
                variableProperties = new Dictionary<string, object>();
                variableProperties["ColTitleExpression"] = String.Empty;
                variableProperties["ColAutoResize"] = false;
                variableProperties["eventGX"] = GetEventNameFromId("Event");
                variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                variableProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, variableProperties));
            }

            return sb.ToString();
        }

        #endregion

        #region Abstract Web Form
        /// <summary>
        /// The abstract (responsive) form also branches on a direct GridColumnsNode parent. Outside
        /// a grid, the group becomes a user control with a button per action. Inside a grid, each
        /// child action renders itself.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
			if (!(this.Parent is GridColumnsNode))
				return GetAbstractWebFormOutsideGrid();
			else
				return GetAbstractWebFormInGrid();
        }

        /// <summary>
        /// Builds a user control whose HeaderCaption is the group Caption. Its "Contents" slot
        /// holds a responsive table with one row and cell per child ActionNode, and each button
        /// raises that action's own Event method. With no child actions, the control and table are
        /// emitted empty.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> eventProperties = new Dictionary<string, object>();
			eventProperties.Add("HeaderCaption", Caption);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginUserControl(this.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", eventProperties));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
			foreach (ActionNode action in base.GetChildrenByType<ActionNode>())
			{
				sb.Append(WebLayout.BeginTableRow());
				sb.Append(WebLayout.BeginTableCell());
				sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup",
					action.Caption, action.GetEventNameFromId("Event")));
				sb.Append(WebLayout.EndTableCell());
				sb.Append(WebLayout.EndTableRow());
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());
			return sb.ToString();
        }

        /// <summary>
        /// Concatenates each child action's in-grid markup in child order; with no actions, the
        /// result is an empty string.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                sb.Append(action.GenerateActionInGrid());
            }
            return sb.ToString();
        }


        /// <summary>
        /// Column headers are initialized per child action only in Transactions forms; for other
        /// generators nothing is appended.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if (((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactions))
            {
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        /// <summary>
        /// Desktop forms style the single combo column, assigning rowClass or an empty string when
        /// rowClass is null or empty. Other generators give each child action its own cell class
        /// instead, because there each action is its own column.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Desktop)
            {
                if (!String.IsNullOrEmpty(rowClass))
                    sb.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".ColumnClass = \"", rowClass, "\""));
                else
                    sb.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".ColumnClass = \"\""));
                return;
            }
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                action.AppendConditionalCellClassCode(sb, rowClass);
            }
        }
        #endregion

        #region UpdateVisibility
        /// <summary>
        /// Produces the body of this group's UpdateVisibility method for Transactions forms outside
        /// grid columns. The user control is shown when any child button is visible and hidden
        /// otherwise. For example, actions A and B yield "If A.Visible = True or B.Visible = True".
        /// Null is returned for every other case.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactions && !this.IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sbUpdateVisibilityCode = new StringBuilder();
                sbUpdateVisibilityCode.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => (string)a.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sbUpdateVisibilityCode.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sbUpdateVisibilityCode.AppendLine("Else");
                sbUpdateVisibilityCode.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sbUpdateVisibilityCode.AppendLine("EndIf");
                return sbUpdateVisibilityCode.ToString();
            }
            return null;
        }
        #endregion

        #region Code
        /// <summary>
        /// Returns the code of the methods implemented by this node
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            // Only the Event and ClickEvent definitions are handled here; any other method id
            // throws with this node's name and path.
            if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
            {
                // Transactions forms get no dispatch code because each button there raises its own
                // action event.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactions)
                {
                    return null;
                }

                WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

                // An ActionsNode parent that handles action invocation generates the dispatch
                // itself, so this node returns nothing.
                if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInvocation)
                {
                    return null;
                }
                // Exactly one of the two methods gets a body. With ExecuteComboActionOnClick on,
                // the combo's Click event dispatches; with it off, the image's Event method does.
                // The other method returns null.
                if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                {
                    return null;
                }
                if (method.InternalId == "Event" && settings.ExecuteComboActionOnClick)
                {
                    return null;
                }

                // When there are no child actions, an empty string is returned rather than null.
                StringBuilder sbMethodCode = new StringBuilder();
                if (this.GetChildrenByType<ActionNode>().Any())
                {
                    sbMethodCode.AppendLine("Do Case");

                    // The empty-selection case exists only when Caption is non-empty, because
                    // AppendClearComboContentsCode adds the empty item only in that case.
                    if (!String.IsNullOrEmpty(Caption))
                    {
                        sbMethodCode.AppendLine(String.Concat("Case &", GetVariableNameFromId("Combo"), " = !''"));
                        sbMethodCode.AppendLine(String.Concat("msg(!'", PleaseSelectItemMessage, "')"));
                    }

                    foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                    {
                        // Each case matches the combo value against the action's InternalName,
                        // which is the item value added in Initialize, and then inlines that
                        // action's main method content.
                        sbMethodCode.AppendLine(String.Concat("Case &", GetVariableNameFromId("Combo"), " = !'", action.InternalName, "'"));
                        sbMethodCode.AppendLine(action.GenerateMainMethodContentForAction());
                    }
                    sbMethodCode.AppendLine("EndCase");

                    // The combo is reset after dispatch, so the next selection fires again even if
                    // the same item is chosen.
                    sbMethodCode.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".SetEmpty()"));
                }

                return sbMethodCode.ToString();
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// The container control name comes from the declared Table_ComboActionNoSkipContainer
        /// control.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

		/// <summary>
		/// Finds the grid this group acts on, if any. A group directly in grid columns, or nested
		/// in another ActionGroupNode inside grid columns, returns its BaseGridNode ancestor.
		/// Otherwise, the nearest FreeStyleSection ancestor's grid is returned, or null when there
		/// is no such section.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else if (this.Parent is ActionGroupNode &&
					this.Parent.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else
				{
					FreeStyleSectionNode FreestyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
					if (FreestyleSection != null)
						return FreestyleSection.GetParent<BaseGridNode>();

					return null;
				}
			}
		}

        /// <summary>
        /// Appends one permission check per child action that returns load code, indexed from
        /// beforeIndex. For example, with beforeIndex 3 and two such actions, checks use Item(3)
        /// and Item(4), afterIndex becomes 5, and true is returned. Actions that return null get no
        /// check and consume no index.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            afterIndex = beforeIndex;

            StringBuilder sLoadSDT = new StringBuilder();
            StringBuilder sCheckPermission = new StringBuilder();

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                String tLoadSDT = action.GenerateSecuritySDTLoadCode();
                if (tLoadSDT != null)
                {
                    sLoadSDT.Append(tLoadSDT);
                    sCheckPermission.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
                    // Each action writes its own hide code inside the If block, so an unauthorized
                    // item is hidden when its activity-list entry fails.
                    action.HideAction(sCheckPermission);
                    sCheckPermission.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = sLoadSDT.ToString();
            checkPermission = sCheckPermission.ToString();

            return afterIndex != beforeIndex;
        }

        #region IInitialize Members
        /// <summary>
        /// Produces initialization code for the given event. Load and Refresh both check that the
        /// event matches where the group must be initialized. Groups inside grid columns or a
        /// free-style section must use Load; all others must use Refresh. A mismatch throws.
        /// Arrange produces Transactions-only setup, and any other event type throws.
        /// </summary>
        public String Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                else if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }

                // Parents that own initialization, or actions placed under a grid, produce their
                // own code, so this node returns an empty string for them.
                if (Parent is ActionsNode && (Parent as ActionsNode).HandlesActionInitialization) //the actions refresh should be done by the ActionsNode
                {
                    return string.Empty;
                }
                else if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return String.Empty;
                }
                else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Desktop)
                {
                    StringBuilder sInitialize = new StringBuilder();

                    // The Action image is loaded only on Load and only for a direct grid-column
                    // parent, because that is the only case where the Action variable exists.
                    if ((event_type == Event_Type.Load) &&
                        (Parent is GridColumnsNode))
                    {
                        sInitialize.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" +
                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
                    }
                    // The combo is cleared and the optional empty caption item added before the
                    // actions, so the empty item is always first.
                    AppendClearComboContentsCode(tabs, sInitialize);
                    foreach (ActionNode actionNode in this.Children.OfType<ActionNode>())
                    {
                        sInitialize.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".AddItem(!'", actionNode.InternalName, "', !'", actionNode.Caption, "')"));
                    }
                    bool bFirstActivityList = true;
                    int counter = 1;
                    StringBuilder initializeSecurityCode = new StringBuilder();
                    // Each IInitialize child is asked twice: first with "LoadSDT" to get load
                    // code, then with "CheckSecurity" for the matching check. The counter advances
                    // only after a non-empty load result. For example, if the first child returns
                    // nothing and the next two return code, they get indexes 1 and 2.
                    foreach (IInitialize child in this.Children.OfType<IInitialize>())
                    {
                        string initializeCode = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", counter);
                        if (!string.IsNullOrEmpty(initializeCode))
                        {
                            // The activity list is created once, just before the first child that
                            // contributes load code. If no child contributes, the list is never
                            // created and the authorization call is skipped.
                            if (bFirstActivityList)
                            {
                                bFirstActivityList = false;
                                sInitialize.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
                            }
                            sInitialize.AppendLine(initializeCode);
                            initializeSecurityCode.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", counter++));
                        }
                    }
                    // The authorization call must run after all load code and before the checks,
                    // because the checks read IsAuthorized on the filled list.
                    if (!bFirstActivityList) //at least one action.
                    {
                        sInitialize.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                        sInitialize.Append(initializeSecurityCode);
                    }
                    // Actions whose condition text is non-empty are removed from the combo when
                    // the condition is false; actions without conditions always stay.
                    foreach (ActionNode action in this.Children.OfType<ActionNode>())
                    {
                        if (!String.IsNullOrEmpty(action.GetConditionText()))
                        {
                            sInitialize.AppendLine(String.Concat("If not (", action.GetConditionText(), ")"));
                            sInitialize.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".RemoveItem(!'", action.InternalName, "')"));
                            sInitialize.AppendLine("EndIf");
                        }
                    }

                    return sInitialize.ToString();
                }
                // Non-Desktop generators need no Load or Refresh initialization from this node.
                return String.Empty;
            }
            else if (event_type == Event_Type.Arrange)
            {
                // Arrange sets the user control header and makes every child button visible, so
                // UpdateVisibility can later hide the control based on those flags. Inside grid
                // columns, the result is an empty string.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactions)
                {
                    StringBuilder sInitialize = new StringBuilder();

                    if (!this.IsInsideParentType<GridColumnsNode>())
                    {
                        sInitialize.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");
                        foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                        {
                            sInitialize.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }
                    return sInitialize.ToString();
                }
                return String.Empty;
            }
            throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, Description));
        }
        #endregion

        #region Grid Action Column
        /// <summary>
        /// The column class depends on this group's 1-based position among ActionGroupNode
        /// siblings; for example, the second group gets position 2.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
        }

        private int GetActionGroupPositionInGrid()
        {
            return this.Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }
        #endregion



        /// <summary>
        /// For Desktop forms only, this appends code that clears the combo and then, when Caption
        /// is set, adds an empty-valued first item. That item's text is the caption, optionally
        /// wrapped in the start and end caption symbols when AddStartEndCaptionInComboActions is
        /// on.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Desktop)
                return;

            sb.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".Clear()"));

            if (String.IsNullOrEmpty(this.Caption))
                return; //we don't want to add empty items to the Select

            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                sb.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '", this.Caption,"' + SELDAZOSymbols.ComboActionEndCaption)"));
            else
                sb.AppendLine(String.Concat("&", GetVariableNameFromId("Combo"), ".AddItem(!'', '", this.Caption,"')"));
        }

        /// <summary>
        /// Position and Region are mutually exclusive: both require an ActionsNode parent, and the
        /// grandparent being a BaseGridNode or not selects which one is shown. Every other property
        /// is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
            }

            return true;
        }

        /// <summary>
        /// Validation never fails here; it only adds whatever warning the relative-position
        /// property reports to the output.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        /// <summary>
        /// Groups anywhere inside grid columns or a free-style section are initialized in Load.
        /// Initialize uses this to reject a call for the wrong event.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        #region NoSkipAction


        /// <summary>
        /// Transactions forms test the user control's visibility, and other generators test that
        /// the combo has at least one item.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transactions)
                return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// The group is conditionally visible when at least one child action is; it is false when
        /// there are no actions.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19954;
        }

        #region IStandardGridActionGroupColumn members
        public string GetCaption()
        {
            return this.Caption;
        }
        /// <summary>
        /// Casts every child to the member interface, so each child must implement
        /// IStandardGridActionGroupMember or the enumeration throws InvalidCastException.
        /// </summary>
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }
        #endregion
    }
}

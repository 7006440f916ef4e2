/*
 * Models a group of child actions on a generated web panel and emits each artifact the group
 * needs: variables, form markup, event code, initialization code, security checks and a visibility
 * subroutine. Two things choose every output path. One is the generator type of the root
 * WebFormNode: Classic renders the group as a combo plus an optional trigger image, while AIR
 * renders a header user control holding one button per child. The other is whether the parent is a
 * GridColumnsNode, which switches between grid-column and standalone output. Child ActionNode
 * instances supply the internal names, captions, event bodies and security code that the group
 * stitches together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.BaseEvents;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control, method and variable templates below expand {InternalName}, and the
    /// Get*NameFromId calls resolve against their ids; for example, "Combo" becomes
    /// "{InternalName}_Combo".
    /// </summary>
    [NodeDefinition("ActionGroup", false, "ControlInfo", InternalNameVisible = false, Description = "Action group")]
    [ControlDef("ActionGroupContents", ControlType_Enum.Row, ControlVisibilityType_Enum.Required, "ActionGroupContents_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Row, ControlVisibilityType_Enum.Required, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Required, "'UpdateVisibility_{InternalName}'", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Required, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Required, "{InternalName}_Action", true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Row, ControlVisibilityType_Enum.Required, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "&{InternalName}_Combo.Click", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// In Classic output, a non-empty Caption becomes the first, empty-valued combo entry and
		/// enables the please-select case in the event; in AIR it is the user control's header.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Only emitted when Caption is non-empty, as the message shown when the event fires with
		/// the combo still on its empty entry.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}
    
		/// <summary>
		/// Stored through the shared property definition against the Attributes bag rather than by
		/// name, so its default and conversion come from ElementRelativePositionProperty.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ((LanviRa.Utils.Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum>)ElementRelativePositionProperty.Instance).GetValue((IPropertyBag)this.Attributes); }
			set { ((LanviRa.Utils.Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum>)ElementRelativePositionProperty.Instance).SetValue((IPropertyBag)this.Attributes, value); }
		}

		/// <summary>
		/// Shown only when the parent is an ActionsNode that is not inside a grid, as decided in
		/// IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its choices come from GetValues, and it is shown only for an ActionsNode parent that
		/// sits in a grid, so it never appears together with Region.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// For "Position", the layout object is looked up in the cache: AIR uses the responsive
		/// layout object and every other generator uses the regular one. Its
		/// AvailableActionsRegions become value/text pairs with the same string for both. Any other
		/// property yields an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject lo = null; 
				WebFormNode wf = this.FormDesignerPart.RootElement as WebFormNode;
				if (wf.WebFormGenerator == WebFormGenerators_Enum.AIR)
				{
					lo = LayoutObjectCache.GetLayoutObject(wf.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					lo = LayoutObjectCache.GetLayoutObject(wf.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				return lo.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			else			
				return Enumerable.Empty<ValuesItem>();
		}
		
		/// <summary>
		/// Both defaults come from the designer settings. Any other property name throws rather
		/// than returning false, so only Caption and PleaseSelectItemMessage may rely on this
		/// resolver.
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
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

        /// <summary>
        /// The action is identified by its internal name, the same value the combo uses as each
        /// item key.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.InternalName; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }
        
        /// <summary>
        /// The combo variable is always produced, as VARCHAR with ControlType 0. The BITMAP
        /// "Action" variable exists only in grid columns, where Initialize loads the selector image
        /// into it for the clickable column.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable comboVariable = new Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.VARCHAR };
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");
            if (this.Parent is GridColumnsNode)
                yield return new FormVariable(new Variable(varPart) { Type = Jalnora.Genexus.Common.eDBType.BITMAP }, "Action");
        }

        /// <summary>
        /// Builds Classic markup. In a grid, the output is a combo column and optionally an image
        /// column. Outside a grid, it is a combo variable and optionally an image control. Either
        /// way the image fires the group's "Event".
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder outputText = new StringBuilder();
            Dictionary<string, Object> properties;
            
            if (this.Parent is GridColumnsNode)
			{
				// An empty title expression and no auto-resize keep the combo column at the
				// configured ComboSelectorWidth.
				properties = new Dictionary<string, Object> { { "ColTitleExpression", "" }, { "ColAutoResize", false }, { "ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth } };
				outputText.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, properties: properties));
                // When ExecuteComboActionOnClick is set, choosing an item runs ClickEvent
                // directly, so the separate trigger image is left out.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    properties = new Dictionary<string, Object> { { "ColTitleExpression", "" }, { "ColAutoResize", false }, { "eventGX", GetEventNameFromId("Event") }, { "ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth }, { "title", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip } }; 
                    outputText.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, properties: properties));
                }
			}
            else
            {
				outputText.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    properties = new Dictionary<string, Object>();
                    // The alt attribute is added only when a tooltip is configured, so an empty
                    // tooltip produces no empty alt.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                        properties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    outputText.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, properties));
                }
            }

            return outputText.ToString();
        }

        /// <summary>
        /// Grid columns get only the children's in-grid markup; elsewhere the group is wrapped in
        /// its own user control.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
            return GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Opens the group user control with Caption as HeaderCaption and a "Contents" slot table.
        /// Each child ActionNode gets its own row and cell holding a button that raises that
        /// child's Event. The UpdateVisibility subroutine later hides the whole control when no
        /// button is visible.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginUserControl(this.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", new Dictionary<string, object> { { "HeaderCaption", this.Caption } }));
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
                
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
            
            return sb.ToString();
        }

        /// <summary>
        /// Inside a grid there is no wrapper; the result is each child's GenerateActionInGrid
        /// output in child order, or an empty string with no children.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
                    sb.Append(action.GenerateActionInGrid());

            return sb.ToString();
        }

		/// <summary>
		/// Appends nothing for Classic. Under AIR, each child adds its own column header setup
		/// because every child has its own grid column.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AIR)						
				    action.AppendColumnHeaderInitialization(sb);
		}

		/// <summary>
		/// In Classic the group is a single combo column, so the row class is applied to the combo,
		/// and an empty rowClass resets it to "". Under AIR, each child sets its own column's
		/// class.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
                if (!string.IsNullOrEmpty(rowClass))
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");				
			    else			
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
            else
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())				
					action.AppendConditionalCellClassCode(sb, rowClass);
            }
		}

        /// <summary>
        /// Emitted only for AIR outside grids, otherwise null. The group control is visible exactly
        /// when at least one child control is visible. With children A and B, the condition reads
        /// "If A.Visible = True or B.Visible = True".
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AIR && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + String.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));

                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                
                return sb.ToString();
            }
            return null;
        }
    
        /// <summary>
        /// Only "Event" and "ClickEvent" are accepted; any other method id throws. The result is
        /// null under AIR, when a parent ActionsNode dispatches invocations itself, or when the
        /// method is not the one selected by ExecuteComboActionOnClick.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;
            if (methodId != "Event" && methodId != "ClickEvent")
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.InternalName, Path));

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AIR)
                return null;

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

            ActionsNode actionsNode = this.Parent as ActionsNode;
            if (actionsNode != null && actionsNode.HandlesActionInvocation)
                return null;

            // Exactly one of the two events gets a body. With ExecuteComboActionOnClick true,
            // ClickEvent is built and Event returns null; with it false, the reverse happens.
            if (method.InternalId == "ClickEvent")
            {
                if (!settings.ExecuteComboActionOnClick)
                    return null;
            }
            else if (settings.ExecuteComboActionOnClick)
                return null;

            StringBuilder content = new StringBuilder();
            // With no child actions, the method returns an empty string rather than null, so an
            // empty event is still generated.
            if (GetChildrenByType<ActionNode>().Any())
            {
                content.AppendLine("Do Case");

                // This case matches the empty-valued caption entry added by
                // AppendClearComboContentsCode and shows the please-select message instead of
                // running any action.
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    content.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                    content.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                }

                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    // Each case compares the combo value with the child's InternalName, which is
                    // the key used when the item was added in Initialize.
                    content.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                    content.AppendLine(action.GenerateMainMethodContentForAction());
                }
                content.AppendLine("EndCase");
                // After dispatch, the combo value is emptied, so it returns to the empty entry.
                content.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
            }

            return content.ToString();
        }

        /// <summary>
        /// The generated events take no parameters, and any parameters the user added are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the enclosing grid when the group is a grid column, or when it sits inside an
        /// action group that is a grid column. Otherwise it returns the grid owning the nearest
        /// FreeStyleSection ancestor, or null when there is none.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode fs = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (fs != null)
                    return fs.GetParent<BaseGridNode>();
                return null;
            }
        }

        /// <summary>
        /// Each child that returns security load code adds that code plus a check on the activity
        /// list item at the current index, which hides the child if unauthorized. Children
        /// returning null are skipped without using an index. For example, beforeIndex 3 with two
        /// secured children checks items 3 and 4, sets afterIndex to 5 for the next node, and
        /// returns true.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTCallCode = new StringBuilder();
            StringBuilder checkPermissionCode = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string sdtCode = action.GenerateSecuritySDTLoadCode();
                if (sdtCode != null)
                {
                    loadSDTCallCode.Append(sdtCode);
                    checkPermissionCode.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
                    action.HideAction(checkPermissionCode);
                    checkPermissionCode.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = loadSDTCallCode.ToString();
            checkPermission = checkPermissionCode.ToString();
            return afterIndex != beforeIndex;
        }

		/// <summary>
		/// For Load and Refresh, the event must match IsInitializedInLoadEvent. Groups inside grid
		/// columns or free-style sections must be initialized in Load; all others must be
		/// initialized in Refresh. A mismatch throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

                // The group emits nothing when the parent ActionsNode initializes its actions
                // itself, or when the parent ActionsNode belongs to a grid.
                ActionsNode parentActions = this.Parent as ActionsNode;
                if (parentActions != null && parentActions.HandlesActionInitialization)
                    return string.Empty;

                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                {
                    StringBuilder sbCode = new StringBuilder();

					// The selector image is loaded into the Action bitmap only once, in Load, and
					// only for the grid column form.
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{						
						sbCode.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");					
					}
					
                    // The combo is cleared and refilled on every run, with the optional caption
                    // entry first and then one item per child, keyed by InternalName and showing
                    // Caption.
                    AppendClearComboContentsCode(sbCode);

                    foreach (ActionNode action in Children.OfType<ActionNode>())
                    {
                        sbCode.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }
                    
                    // Children are asked for "LoadSDT" code under successive indexes. The activity
                    // list is created just before the first non-empty result, and the matching
                    // "CheckSecurity" code is collected separately under the same index. The index
                    // advances only for secured children, so for children A (secured), B (none)
                    // and C (secured), A uses 1 and C uses 2.
                    bool populatedDefaultActivityList = true;
                    int i = 1;
                    StringBuilder checkSecurityCode = new StringBuilder();
                    foreach (IInitialize action in Children.OfType<IInitialize>())
                    {
                        string code = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (populatedDefaultActivityList)
                            {
                                populatedDefaultActivityList = false;
                                sbCode.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");								
                            }
                            sbCode.AppendLine(code);
                            checkSecurityCode.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
                        }
                    }
                    // The authorization call runs once after every activity is loaded, and only
                    // then are the per-action checks appended. If no child was secured, none of
                    // this is emitted.
                    if (!populatedDefaultActivityList)
                    {
                        sbCode.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                        sbCode.Append(checkSecurityCode);
                    }

                    //add condition texts
                    foreach (ActionNode action in Children.OfType<ActionNode>())
                    {
                        // An item whose condition is false at runtime is removed from the combo
                        // after it was added. These removals run after the security checks.
                        if (!string.IsNullOrEmpty(action.GetConditionText()))
                        {
                            sbCode.AppendLine("If not (" + action.GetConditionText() + ")");
                            sbCode.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                            sbCode.AppendLine("EndIf");
                        }
                    }

                    return sbCode.ToString();
                }

                return string.Empty;
            }
            // Under AIR outside a grid, this sets the header caption and marks every child control
            // visible; grid-contained AIR groups get an empty string. Classic also returns an
            // empty string for this event. Any event type other than Load, Refresh and
            // Refresh_WorkWith throws.
            if (event_type == Event_Type.Refresh_WorkWith)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AIR )
                {
                    StringBuilder sbCode = new StringBuilder();

                    if (!IsInsideParentType<GridColumnsNode>())
                    {
                        sbCode.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");

                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            sbCode.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }
                    return sbCode.ToString();
                }
                return string.Empty;
            }
            else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}
		
        /// <summary>
        /// The column class depends on the group's 1-based position among sibling action groups.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

		/// <summary>
		/// This counts only ActionGroupNode siblings, so in a parent holding groups G1 and G2 with
		/// other nodes between them, G2 yields 2.
		/// </summary>
		private int GetActionGroupPositionInGrid()
		{
			return ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}
        
        /// <summary>
        /// Applies only to Classic. When Caption is set, the first item has an empty value and
        /// shows the caption, optionally wrapped in the start and end symbols. That empty value is
        /// what the please-select case in GetMethod matches.
        /// </summary>
        public void AppendClearComboContentsCode(StringBuilder sb)
        {
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

				if (!string.IsNullOrEmpty(this.Caption))
				{
					if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
					else
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
				}
            }
        }

		/// <summary>
		/// Region and Position are never visible together, and both are hidden unless the parent is
		/// an ActionsNode. Every other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					if (this.Parent is ActionsNode)
 						return !(this.Parent.Parent is BaseGridNode);
					else 
						return false;
				case "Position":
					if (this.Parent is ActionsNode)					
						return this.Parent.Parent is BaseGridNode;					
					else								
						return false;
			}
			return true;
		}
		
        /// <summary>
        /// Validation only adds a possible warning about the relative position default, and it
        /// always returns true, so it never blocks generation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

		/// <summary>
		/// The check looks at ancestors of any depth, not only the direct parent.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>() ;
		}
		
		/// <summary>
		/// Under AIR, visibility is the group control's Visible flag; under Classic, it is whether
		/// the combo holds any items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AIR)
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			else
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}
		
        /// <summary>
        /// The group counts as conditionally visible if any child action does.
        /// </summary>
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
        
        /// <summary>
        /// Every child must implement IStandardGridActionGroupMember; Cast is evaluated lazily and
        /// throws InvalidCastException when enumeration reaches a child that does not.
        /// </summary>
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return Children.Cast<IStandardGridActionGroupMember>();
        }		
    }
}

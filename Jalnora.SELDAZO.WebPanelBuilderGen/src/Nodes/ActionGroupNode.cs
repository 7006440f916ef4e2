/*
 * Generates the web-panel pieces for a group of actions shown as one selector: form markup,
 * variables, event code, initialization code and security code. Most methods branch on two things:
 * whether the root web form uses the NativeResponsive or the LiterallyTranslated generator, and
 * whether the group sits under grid columns. In literal mode the actions become items of a combo
 * variable, and a Do Case event dispatches on the selected item. In responsive mode the actions
 * become buttons inside a user control, and the control's visibility follows the visibility of its
 * children. Much of the output is delegated to the child ActionNode instances, which are visited
 * in child order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;

using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using ElementRelativePositionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty;
using Messages = LanviRa.Resources.Messages;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using CommonGenerationHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attributes below declare ActionNode as the allowed child type, plus the methods,
    /// controls and variables this node owns. Their name templates expand {InternalName}, so each
    /// group gets its own names. The ids come from the nested id classes at the end of the type,
    /// and GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId look names up by
    /// those ids.
    /// </summary>
    [ChildDefinition(typeof(ActionNode), true, false)]
	[NodeDefinition("ActionGroup", false, "ControlInfo", InternalNameVisible = false, Description = "Action group")]
	
	[MethodDef(EventsInternalId.UpdateVisibility, MethodType_Enum.DefaultsArePrefixesWithInternalName, MethodVisibilityType_Enum.ReadOnly, "'UpdateVisibility_{InternalName}'", true)]
	[MethodDef(EventsInternalId.Event, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "'E_{InternalName}'", true)]
	[MethodDef(EventsInternalId.ClickEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.ReadOnly, "&{InternalName}_Combo.Click", true)]
	
	[ControlDef(ControlsInternalId.ActionGroupUC, ControlType_Enum.Custom, ControlVisibilityType_Enum.ReadOnly, "ActionGroupUC_{InternalName}", true)] 
	[ControlDef(ControlsInternalId.ActionGroupContents, ControlType_Enum.Custom, ControlVisibilityType_Enum.ReadOnly, "ActionGroupContents_{InternalName}", true)] 
	[ControlDef(ControlsInternalId.Table_ComboActionNoSkipContainer, ControlType_Enum.Custom, ControlVisibilityType_Enum.ReadOnly, "Table_ComboActionsNoSkipContainer_{InternalName}", true)] 
	
	[VariableDef(VariablesInternalId.Combo, VariableVisibilityType_Enum.ReadOnlyWebOnly, "{InternalName}_Combo", false)]
	[VariableDef(VariablesInternalId.Action, VariableVisibilityType_Enum.ReadOnlyWebOnly, "{InternalName}_Action", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
	{
        // Only forwards to the base node; this node keeps no state of its own beyond its stored
        // properties.
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        // Text of the placeholder item and of the user control header. When it is empty, no
        // placeholder item is added and no "please select" case is generated. GetDefaultValue
        // handles this property name by reading the designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		// Message emitted by the generated event when the combo still holds the empty placeholder
		// key. It is escaped with EscapeQuotes before it goes into the generated code.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}

		// Shown only when the parent is an ActionsNode that is not under a grid; IsVisibleProperty
		// decides this.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left), Category("Layout"), Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Shown only when the parent is an ActionsNode under a grid. Its allowed values come from
		// GetValues, so only regions offered by the current layout object can be chosen.
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout"), DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		#region INodeGetValues Members

		// Supplies choices only for "Position"; any other property name gets an empty sequence.
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					var webFormNode = FormDesignerPart.RootElement as WebFormNode;

					// The responsive generator keeps its own layout object, so the regions must be
					// read from the layout object that matches the active generator.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive)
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

		#endregion

		#region INodeGetDefaultValue Members

		// Resolves defaults only for Caption and PleaseSelectItemMessage, both read from the
		// model's designer settings. Any other name is treated as a configuration error and
		// throws, rather than returning false.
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
		#endregion

		#region IWebFormAction Members

		string IWebFormAction.Id
		{
			// The action id used by the web form is the node's InternalName, so it matches the
			// {InternalName} used in the generated names.
			get { return InternalName; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

		#region IVariablesGenerator Members

		// Lazy iterator, so nothing is created until the caller enumerates it. The VARCHAR combo
		// variable is always produced. The BITMAP action variable is produced only inside grid
		// columns, because outside a grid the action trigger is an image control instead of a
		// variable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;

			var = new Variable(varPart) { Type = eDBType.VARCHAR };
			var["ControlType"] = 0;
			yield return new FormVariable(var, VariablesInternalId.Combo);

			if (Parent is GridColumnsNode)
			{
				var = new Variable(varPart) { Type = eDBType.BITMAP };
				yield return new FormVariable(var, VariablesInternalId.Action);
			}
		}
		#endregion

		#region IWebFormGenerator Members

		// Emits the classic web form markup. Inside grid columns it emits a combo column and,
		// optionally, a clickable image column. Outside a grid it emits the combo variable and,
		// optionally, an image control. The image is needed only when ExecuteComboActionOnClick is
		// off, because then the user picks an item and clicks the image to run it.
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stb = new StringBuilder();
			if (Parent is GridColumnsNode)
			{
				var tmpProps = new Dictionary<string, object>()
				{
					{ "ColTitleExpression", string.Empty },
					{ "ColAutoResize", false },
					{ "ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth },
				};
				stb.Append(WebForm.GridVariable(GetVariableNameFromId(VariablesInternalId.Combo), string.Empty, string.Empty, true, null, tmpProps));

				// The image column is bound to the Event method. GetMethod produces code for that
				// method only in this same setting, so the column and the event appear or
				// disappear together.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					tmpProps = new Dictionary<string, object>()
					{
						{ "ColTitleExpression", string.Empty },
						{ "ColAutoResize", false },
						{ "eventGX", GetEventNameFromId(EventsInternalId.Event) },
						{ "ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth },
						{ "title", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip }
					};
					stb.Append(WebForm.GridVariable(GetVariableNameFromId(VariablesInternalId.Action), null, string.Empty, true, null, tmpProps));
				}
			}
			else
			{
				stb.Append(WebForm.Variable(GetVariableNameFromId(VariablesInternalId.Combo), string.Empty, null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> imgProps = new Dictionary<string, object>();
					// An alt attribute is added only for a non-empty tooltip, so no empty alt is
					// written.
					if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						imgProps.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);

					stb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId(EventsInternalId.Event), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imgProps));
				}
			}

			return stb.ToString();
		}

        #endregion

        #region AbstractWebForm
        // Picks the responsive layout variant. In a grid, each child renders itself as a grid
        // action. Outside a grid, all children are wrapped in one user control.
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

        // Builds a user control with a HeaderCaption parameter and a "Contents" slot table. Each
        // child action gets its own row and cell holding a button bound to that child's Event
        // method. With no children the table is empty but still emitted.
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder stb = new StringBuilder();

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "HeaderCaption", Caption }
            };
            stb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId(ControlsInternalId.ActionGroupUC), "K2BT_ActionGroup", parameters));
            stb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId(ControlsInternalId.ActionGroupContents), "Contents"));
            foreach (var action in GetChildrenByType<ActionNode>())
            {
                stb.Append(WebLayoutHelper.BeginTableRow());
                stb.Append(WebLayoutHelper.BeginTableCell());
                stb.Append(WebLayoutHelper.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId(EventsInternalId.Event)));
                stb.Append(WebLayoutHelper.EndTableCell());
                stb.Append(WebLayoutHelper.EndTableRow());
            }
            stb.Append(WebLayoutHelper.EndTable());
            stb.Append(WebLayoutHelper.EndUserControl());

            return stb.ToString();
        }

        // Concatenates each child's in-grid markup in child order; no group wrapper is emitted
        // inside a grid.
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder stb = new StringBuilder();

            foreach (var action in GetChildrenByType<ActionNode>())
            {
                stb.Append(action.GenerateActionInGrid());
            }

            return stb.ToString();
        }


        // Writes code only for the responsive generator, and there each child writes its own
        // header setup; other generators get nothing appended.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            var webFormNode = FormDesignerPart.RootElement as WebFormNode;

            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive)
            {
                foreach (var action in GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        // In literal mode the whole group is a single combo column, so the row class goes on the
        // combo variable, or is reset to an empty string when rowClass is empty. In other modes
        // each child action has its own cell and sets its own class.
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            var webFormNode = FormDesignerPart.RootElement as WebFormNode;

            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.LiterallyTranslated)
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                }
            }
            else
            {
                foreach (var action in GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
        }

        // Returns null, meaning no subroutine body, unless the generator is responsive and the
        // group is not inside grid columns. For two children A and B the condition reads "If <A
        // control>.Visible = True or <B control>.Visible = True".
        [BaseDesignerNodeMethodImplementer(EventsInternalId.UpdateVisibility)]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            var webFormNode = FormDesignerPart.RootElement as WebFormNode;

            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder stb = new StringBuilder();

                // This is a disjunction over the children's visibility. The group container is
                // shown if any contained action is visible and hidden when all are hidden. With no
                // child actions the condition is False, so the group is hidden.
                stb.AppendLine("If " + string.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True").DefaultIfEmpty("False")));
                stb.AppendLine(GetControlNameFromId(ControlsInternalId.ActionGroupUC) + ".Visible = True");
                stb.AppendLine("Else");
                stb.AppendLine(GetControlNameFromId(ControlsInternalId.ActionGroupUC) + ".Visible = False");
                stb.AppendLine("EndIf");

                return stb.ToString();
            }
            return null;
        }

        #endregion

        #region IMethodsGenerator Members

        // Both combo events share one body. Exactly one of them is generated, depending on
        // ExecuteComboActionOnClick: ClickEvent when the setting is on, because selecting an item
        // runs it; Event when it is off, because the image click runs it. Null is returned when
        // the generator is responsive or when a parent ActionsNode handles action invocation
        // itself. Any other method id throws.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
			{
				case EventsInternalId.Event:						
				case EventsInternalId.ClickEvent:						
					var webFormNode = FormDesignerPart.RootElement as WebFormNode;

					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive)
					{
						return null;
					}

					var formSettings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

					ActionsNode actionsNode = Parent as ActionsNode;

					if (actionsNode != null && actionsNode.HandlesActionInvocation ||
						method.InternalId == EventsInternalId.ClickEvent && !formSettings.ExecuteComboActionOnClick ||
						method.InternalId != EventsInternalId.ClickEvent && formSettings.ExecuteComboActionOnClick)
						return null;

					StringBuilder stb = new StringBuilder();

                    // With no child actions an empty string is returned instead of an empty Do
                    // Case.
                    if(GetChildrenByType<ActionNode>().Any())
                    {
                        stb.AppendLine("Do Case");

                        // When a caption exists the combo's first item has the empty key, so an
                        // empty selection shows the message instead of running an action.
                        if (!String.IsNullOrEmpty(Caption))
                        {
                            stb.AppendLine("Case &" + GetVariableNameFromId(VariablesInternalId.Combo) + " = !''");
                            stb.AppendLine("msg(!" + "'" + EscapeQuotes(PleaseSelectItemMessage) + "')");
                        }

                        foreach (var action in GetChildrenByType<ActionNode>())
                        {
                            // Each case compares the combo value with the child's InternalName,
                            // which is the same key Initialize uses in AddItem. The combo is
                            // emptied afterwards so that the same action can be picked again.
                            stb.AppendLine("Case &" + GetVariableNameFromId(VariablesInternalId.Combo) + " = !'" + action.InternalName + "'");
                            stb.AppendLine(action.GenerateMainMethodContentForAction());
                        }

                        stb.AppendLine("EndCase");
                        stb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".SetEmpty()");
                    }

                    return stb.ToString();
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, InternalName, Path));
		}

		// No parameters are declared for the generated methods, and user-entered parameters are
		// not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId(ControlsInternalId.Table_ComboActionNoSkipContainer);
		}

		// Finds the grid this group belongs to. If the group sits directly in grid columns, or
		// inside another action group in grid columns, the nearest BaseGridNode ancestor is used.
		// Otherwise it uses the grid that owns the enclosing FreeStyleSection, and returns null
		// when there is no such section.
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode ||
                     (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)) //If is defined inside a action group
						return GetParent<BaseGridNode>();

                FreeStyleSectionNode section = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (section == null)
                    return null;

                return section.GetParent<BaseGridNode>();
			}
		}

		#region Security
		// Appends security code for each child that returns SDT load code, and numbers the
		// ActivityList items upward from beforeIndex. Example: beforeIndex 3 and two secured
		// children give checks on Item(3) and Item(4), afterIndex 5, and a return value of true.
		// When no child contributes, afterIndex equals beforeIndex and the method returns false.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder stbLoadSDT = new StringBuilder();
			StringBuilder stb = new StringBuilder();

			afterIndex = beforeIndex;
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string actionSDTLoadCode = action.GenerateSecuritySDTLoadCode();
				if (actionSDTLoadCode != null)
				{
					stbLoadSDT.Append(actionSDTLoadCode);

					stb.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
					action.HideAction(stb);
					stb.AppendLine("EndIf");

					afterIndex++;
				}
			}

			loadSDT = stbLoadSDT.ToString();
			checkPermission = stb.ToString();

			return afterIndex != beforeIndex;
		}
        #endregion

        #region Initialize

        // The group must be initialized in exactly one event. Load applies when it sits in grid
        // columns or a FreeStyleSection, and Refresh applies otherwise; a call for the wrong event
        // throws. Nothing is emitted when a parent ActionsNode initializes actions itself, when
        // the parent is an ActionsNode under a grid, or when the generator is not
        // LiterallyTranslated.
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            switch (event_type)
            {
                case Event_Type.Refresh:
                case Event_Type.Load:

                    if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                    }
                    else if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                    {
                        throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                    }

                    ActionsNode actionsNode = Parent as ActionsNode;
                    if (actionsNode != null && actionsNode.HandlesActionInitialization) //Event is called in LoadSDT (by UpdateActionForms)
                    {
                        return string.Empty;
                    }

                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode) //Handled in normal grid
                    {
                        return string.Empty;
                    }

                    var webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.LiterallyTranslated)
                    {
                        StringBuilder stb = new StringBuilder();
                        // The action image needs to be loaded only once per row, so it is set in
                        // Load and only for the grid-column variant.
                        if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                        {
                            stb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.Action) + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                        }

                        // The combo is cleared and refilled on every call. The optional caption
                        // placeholder is added first, so the action items follow it.
                        AppendClearComboContentsCode(stb);

                        foreach (var action in Children.OfType<ActionNode>())
                        {
                            stb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".AddItem(!'" + action.InternalName + "', !'" + EscapeQuotes(action.Caption) + "')");
                        }

                        // The ActivityList is created lazily, before the first child with
                        // non-empty init code. Both calls for one child receive the same
                        // gridNumber, and the number then advances. For example, two secured
                        // children use indexes 1 and 2, in both the LoadSDT part and the
                        // CheckSecurity part.
                        bool isFirstAction = true;
                        int gridNumber = 1;
                        StringBuilder stbCheckSecurity = new StringBuilder();

                        // Visits every child that implements IInitialize, not only ActionNode
                        // children.
                        foreach (var action in Children.OfType<IInitialize>())
                        {

                            var initialize = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", gridNumber);

                            if (!string.IsNullOrEmpty(initialize))
                            {
                                if (isFirstAction)
                                {
                                    stb.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
                                    isFirstAction = false;
                                }

                                stb.AppendLine(initialize);

                                stbCheckSecurity.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", gridNumber++));
                            }
                        }

                        // Authorization is called only after all items were loaded, and the
                        // per-item checks must follow it; both are skipped when no child added
                        // anything.
                        if (!isFirstAction)
                        {
                            stb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
                            stb.Append(stbCheckSecurity);
                        }

                        //Conditional visibility actions
                        foreach (var action in Children.OfType<ActionNode>())
                        {
                            // The item stays in the combo only while the action's condition holds;
                            // otherwise it is removed after the security checks have run.
                            if (!string.IsNullOrEmpty(action.GetConditionText()))
                            {
                                stb.AppendLine("If not (" + action.GetConditionText() + ")");
                                stb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".RemoveItem(!'" + action.InternalName + "')");
                                stb.AppendLine("EndIf");
                            }
                        }

                        return stb.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                // Responsive mode only, and only outside grid columns: it sets the header caption
                // and starts with every child button visible. UpdateVisibility can then hide the
                // group based on those children.
                case Event_Type.Start:
                    webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive)
                    {
                        StringBuilder stb = new StringBuilder();

                        if (!IsInsideParentType<GridColumnsNode>())
                        {
                            stb.AppendLine(GetControlNameFromId(ControlsInternalId.ActionGroupUC) + ".HeaderCaption = \"" + Caption + "\"");

                            foreach (var action in GetChildrenByType<ActionNode>())
                            {
                                stb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                            }
                        }

                        return stb.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
            }
            // Event types other than Refresh, Load and Start are not supported for this node.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }
        #endregion

        #region Layout Generation Helper Methods

        // Maps the group's 1-based position among its sibling action groups to a column class; for
        // example, the second group passes 2.
        internal string GetGridActionColumnClass()
        {
            return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        private int GetActionGroupPositionInGrid()
        {
            return this.Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        #endregion

        #region Layout Generation

        // Literal mode only. The caption placeholder uses the empty key !'', which GetMethod
        // treats as "nothing selected" and GetVisibilityCheckCondition does not count. The start
        // and end caption symbols wrap it only when the settings ask for it.
        public void AppendClearComboContentsCode(StringBuilder sb)
        {
            var webFormNode = FormDesignerPart.RootElement as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.LiterallyTranslated)
            {
                sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".Clear()");

                if (!string.IsNullOrEmpty(Caption))
                {
                    if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + EscapeQuotes(Caption) + "' + SELDAZOSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".AddItem(!'', '" + EscapeQuotes(Caption) + "')");
                    }
                }
            }
        }

        // Doubles single quotes so the text can sit inside a single-quoted literal; for example,
        // It's becomes It''s. Null stays null.
        private static string EscapeQuotes(string value)
        {
            return value?.Replace("'", "''");
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // Region and Position are mutually exclusive: under an ActionsNode, Region is shown
        // outside a grid and Position is shown inside one. All other properties are always
        // visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);

                case "Position":
                    return Parent is ActionsNode && (Parent.Parent is BaseGridNode);

                default:
                    return true;
            }
        }
        #endregion

        #region Validations

        // Only adds warnings to the output, and never fails validation.
        protected override bool InternalValidateData(OutputMessages output)
        {
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        #endregion

        // Decides which event Initialize accepts: Load inside grid columns or a FreeStyleSection,
        // and Refresh everywhere else.
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        public string GetVisibilityCheckCondition()
        {
            var webFormNode = FormDesignerPart.RootElement as WebFormNode;
            if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NativeResponsive)
            {
                return GetControlNameFromId(ControlsInternalId.ActionGroupUC) + ".Visible = True";
            }
            else
            {
                // In the literal generator the group counts as visible while its combo still holds
                // at least one action item. If a caption is set, its placeholder item is not counted.
                return "&" + GetVariableNameFromId(VariablesInternalId.Combo) + ".Count > " + (String.IsNullOrEmpty(Caption) ? "0" : "1");
            }
        }

        // True when at least one child action has its own visibility condition; false when there
        // are no children.
        public bool HasConditionalVisibility()
        {
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
		{
			return 19954;
		}

		#region IStandardGridActionGroup

		public string GetCaption()
		{
			return Caption;
		}

		public bool IsVisible => Visible;

		// Every child is cast to the member interface. A child that does not implement it throws
		// when the sequence is enumerated.
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return Children.Cast<IStandardGridActionGroupMember>();
		}
		#endregion
		// Id keys used in the ControlDef attributes and passed to GetControlNameFromId; each value
		// must match the id used in its attribute.
		internal static class ControlsInternalId
        {
            public const string ActionGroupUC = "ActionGroupUC";
            public const string ActionGroupContents = "ActionGroupContents";
            public const string Table_ComboActionNoSkipContainer = "Table_ComboActionNoSkipContainer";
        }

        // Public because these ids are used as MethodDef keys and are matched by GetMethod and the
        // method implementer attribute.
        public static class EventsInternalId
        {
            public const string Event = "Event";
            public const string ClickEvent = "ClickEvent";
            public const string UpdateVisibility = "UpdateVisibility";
        }

        // Combo exists in every placement; Action is created only by GetVariables inside grid
        // columns.
        internal static class VariablesInternalId
        {
            public const string Combo = "Combo";
            public const string Action = "Action";
        }
    }
}

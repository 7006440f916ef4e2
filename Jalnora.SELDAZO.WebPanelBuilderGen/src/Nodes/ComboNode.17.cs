/*
 * Turns a group of child actions into a combo selector in the generated web panel. The node
 * declares the combo variable, plus a bitmap variable when it sits in grid columns. It emits web
 * form and abstract layout markup, either as grid columns or as a one-row table holding the combo
 * and an optional action image. It builds event code as a Do Case over the child actions' internal
 * names, and Refresh or Load code that fills the combo, runs security checks and removes items
 * whose condition fails. The ExecuteComboActionOnClick setting decides whether the action runs
 * from the combo's click event or from the image's event, and whether the image is rendered.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Action that displays the ActionControlImage and a combo with all the subworkpanel actions for this action.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Combo.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Public, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_ComboActionContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Table_ComboActionsContainer_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	public class ComboNode: NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
        #region Node Property definitions

        
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
            // GetDefaultValue returns ComboSelectorCaption from the web panel settings when this
            // property has no value; a non-empty caption also adds an empty-valued placeholder
            // item to the combo.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			// Shown by the generated event code when the user triggers the action with the
			// placeholder item still selected; it is only used when Caption is non-empty.
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is neither an ActionsNode nor a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }
        
		/// <summary>
		/// IsVisibleProperty shows this only when the parent is an ActionsNode that is not under a
		/// grid.
		/// </summary>
		[Description("Position")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for an ActionsNode under a grid, and its choices come
		/// from GetValues.
		/// </summary>
		[NodePropertyDefinition]
        [DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver()]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Offers each available actions region of the form's layout object as both value and
        /// display text for Position, and no choices for any other property.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                // The root element must be a WebFormNode, because its generator kind is read
                // directly on the next line.
                WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
                // Responsive forms take the responsive layout object and other forms take the
                // plain one, so the offered regions match the layout actually used.
                if (root.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, FormDesignerPart.Model);
                }
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true with the value from the settings for the two captions it knows; any other
        /// property name throws instead of returning false.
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
		#endregion

		#region Constructor
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Ids passed to FormVariable match the VariableDef attributes, so for InternalName Ops
		/// they become Ops_Combo and Ops_Action.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable;

            variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            // The bitmap variable is only needed in a grid, where the action image is a per-row
            // column rather than a plain image control.
            if (Parent is GridColumnsNode)
            {
                variable = new Variable(variablesPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
        }

		#endregion

		#region	IWebFormAction

		/// <summary>
		/// Inside grid columns both controls become grid columns with empty titles and widths from
		/// the settings. Elsewhere the combo is a plain variable followed by an image control. In
		/// both cases the image is omitted when the combo's own click runs the action.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if(Parent is GridColumnsNode)
			{
				Dictionary<string, object> param = new Dictionary<string, object>();
                param["ColTitleExpression"] = string.Empty;
                param["ColAutoResize"] = false;
                param["ColWidth"] = settings.ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, param));

				if(!settings.ExecuteComboActionOnClick)
				{
					Dictionary<string, object> picParam = new Dictionary<string, object>();
                    picParam["ColTitleExpression"] = string.Empty;
                    picParam["ColAutoResize"] = false;
                    // Binding the image column to the Event method means that clicking the image
                    // runs the Do Case built in GetMethod.
                    picParam["eventGX"] = GetEventNameFromId("Event");
                    picParam["ColWidth"] = settings.ComboSelectorImageWidth;
                    picParam["title"] = settings.ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, picParam));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if(!settings.ExecuteComboActionOnClick)
				{
					Dictionary<string, object> picParam = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip, although the
					// tooltip is still passed separately to the image helper.
					if(!String.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
						picParam.Add("alt", settings.ComboSelectorImageTooltip);
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), GetEventNameFromId("Event"), settings.ComboSelectorImageTooltip, picParam));
				}
			}

			return sb.ToString();
		}

		#region IAbstractAction Members

        /// <summary>
        /// Returns the abstract webform of this action.
        /// It is used for the layout creation and update.
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Chooses between layout markup for grid columns and markup for the standalone table,
            // in the same way GetWebForm chooses.
            if (Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();

            return GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Builds a one-row table named from Table_ComboActionContainer, with the combo in the
        /// first cell, its label hidden through labelPosition None, and the action image in a
        /// second cell only when clicking the combo does not run the action.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            Dictionary<string, object> picParam = new Dictionary<string, object>();
            picParam["labelPosition"] = "None";
			StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, picParam));
            sb.Append(WebLayoutHelper.EndTableCell());
            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> picParam2 = new Dictionary<string, object>();
                picParam2["eventGX"] = GetEventNameFromId("Event");
                picParam2["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), picParam2));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Emits the combo as a grid variable, then the Action bitmap column bound to the Event
        /// method unless the combo's click runs the action.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            var sb = new StringBuilder();
            sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, string.Empty, null, null));
            if (!settings.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> picParam = new Dictionary<string, object>();
                picParam["ColTitleExpression"] = string.Empty;
                picParam["ColAutoResize"] = false;
                picParam["eventGX"] = GetEventNameFromId("Event");
                picParam["ColWidth"] = settings.ComboSelectorImageWidth;
                picParam["title"] = settings.ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, picParam));
            }
            return sb.ToString();
        }
        #endregion


        #endregion
        #region IMethodsGenerator Members

		/// <summary>
		/// Only Event and ClickEvent are accepted, and at most one of them gets a body. When
		/// ExecuteComboActionOnClick is set, ClickEvent (bound to the combo's Click) gets it; when
		/// it is not set, Event (bound to the image) gets it. Null means no body, and an empty
		/// string is returned when there are no child actions.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
            if (method.InternalId != "Event" && method.InternalId != "ClickEvent")
            {
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
			}

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

            // An ActionsNode parent that handles action invocation generates the dispatching
            // itself, so this node contributes nothing.
            if (this.Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                return null;

            bool isClickEvent = method.InternalId == "ClickEvent";
            if (isClickEvent && !settings.ExecuteComboActionOnClick)
                return null;
            if (!isClickEvent && settings.ExecuteComboActionOnClick)
                return null;

			StringBuilder sb = new StringBuilder();

			if (GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");

				// The first case catches the empty-valued placeholder added by
				// AppendClearComboContentsCode and shows the please-select message. With a Caption
				// of Select and children Edit and Delete on combo Ops_Combo, the result is Do
				// Case, Case &Ops_Combo = !'' with the msg, then Case &Ops_Combo = !'Edit' and
				// !'Delete' each followed by that action's body, then EndCase.
				if (!String.IsNullOrEmpty(this.Caption))
				{
					sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
				}

				foreach (ActionNode actionNode in GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					// Each case compares the combo value to the child's internal name, which is
					// the value Initialize stores for that item.
					sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), actionNode.InternalName);
					sb.AppendLine();
					sb.Append(actionNode.GenerateMainMethodContentForAction());
				}

				sb.Append("\r\nEndCase");
			}

			return sb.ToString();
		}


		/// <summary>
		/// The generated event method takes no parameters, and user-edited parameters are not
		/// preserved.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region BaseStandaloneAction Members

        /// <seealso cref="BaseStandaloneAction.GetTableContainerControlName"/>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }
        
		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				// A combo placed directly in grid columns, or nested in a ComboNode that is there,
				// belongs to the enclosing grid. Otherwise the grid that holds the nearest
				// FreeStyleSection ancestor is used, and null is returned when there is none.
				if ((Parent is GridColumnsNode) || ((Parent is ComboNode) && (Parent.Parent is GridColumnsNode)))
				{
					return this.GetParent<BaseGridNode>();
				}

				var freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSection == null)
					return null;
				return freeStyleSection.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// For each child action that produces security load code, the method appends that code and
		/// a check that removes the item from the combo when the ActivityList entry at the running
		/// index is not authorized. For example, beforeIndex 3 with two secured children yields
		/// checks on Item(3) and Item(4), afterIndex 5, and true. With no secured children it
		/// returns false and the index is unchanged.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder loadSecurityCodeStringBuilder = new StringBuilder();
			StringBuilder checkSecurityStringBuilder = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (var actionNode in this.GetChildrenByType<ActionNode>())
			{
				string actionLoadSecuritySDT = actionNode.GenerateSecuritySDTLoadCode(tabs);
				if (actionLoadSecuritySDT != null)
				{
					loadSecurityCodeStringBuilder.Append(actionLoadSecuritySDT);
					checkSecurityStringBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					checkSecurityStringBuilder.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
					checkSecurityStringBuilder.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = loadSecurityCodeStringBuilder.ToString();
			checkPermission = checkSecurityStringBuilder.ToString();
			return afterIndex != beforeIndex;
		}

		/// <summary>
		/// Only Refresh and Load produce code. The default event type yields an empty string and
		/// any other event type throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if(event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				// The event must match placement. Combos in grid columns or free style sections
				// are filled per row in Load, and others are filled in Refresh. A mismatch throws.
				if(event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				else if(event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// An ActionsNode that handles initialization, or one under a grid, fills the combo
				// itself, so nothing is generated here.
				if(this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				else if(this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();

				// In a grid column the Action bitmap is loaded from the configured selector image
				// on each row's Load.
				if(event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
				}

				// The combo is cleared before items are added, so that repeated Refresh or Load
				// runs do not duplicate entries.
				AppendClearComboContentsCode(tabs, sb);

				// Every child must be an ActionNode. Each item stores the internal name as its
				// value, matched by GetMethod, and the caption as its text.
				foreach(ActionNode actionNode in this.Children)
				{
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), actionNode.InternalName, actionNode.Caption, tabs);
				}

				var buildSecurityStringBuilder = new StringBuilder();
				bool isFirstInitialize = true;

				// The index starts at 1 and advances only for children that produce load code, so
				// each child's LoadSDT and CheckSecurity calls share one ActivityList position.
				// With children A (no security), B and C, B gets 1 and C gets 2.
				int i = 1;
				foreach(IInitialize actionInit in Children)
				{
					string initialize = actionInit.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
					if(!string.IsNullOrEmpty(initialize))
					{
						if(isFirstInitialize)
						{
							// The ActivityList is created once, just before the first child's load
							// code, and only if some child needs security.
							sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
							isFirstInitialize = false;
						}

						sb.Append(initialize);
						buildSecurityStringBuilder.Append(actionInit.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
					}
				}

				// Authorization runs once after all items are loaded into the list, and then every
				// per-item check is appended.
				if(!isFirstInitialize)
				{
					sb.AppendFormat("\r\n{1}K2BIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(buildSecurityStringBuilder);
				}

				// Items whose condition is not met are removed after the security checks, using
				// the same internal-name values.
				foreach(ActionNode actionNode in this.Children)
				{
					if(actionNode.Condition != null && !String.IsNullOrEmpty(actionNode.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}
			else if(event_type == default(Event_Type))
			{
				return string.Empty;
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}

		/// <summary>
		/// Clears the combo and, when Caption is non-empty, adds a placeholder whose empty value is
		/// what GetMethod's first case tests. With AddStartEndCaptionInComboActions set, the
		/// caption text is wrapped in the K2BSymbols start and end captions.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
		    if (String.IsNullOrEmpty(this.Caption))
				return;

		    if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
				return;
			}

            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + this.Caption + "' + K2BSymbols.ComboActionEndCaption)");
		}

		/// <summary>
		/// An empty or null rowClass resets the combo column class to an empty string rather than
		/// leaving the previous value.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if(String.IsNullOrEmpty(rowClass))
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			else
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
		}
		#endregion

		#region IWebPanelDesignerNodeHandler Members

		/// <summary>
		/// Region applies only to an ActionsNode outside a grid, Position only to an ActionsNode
		/// under a grid, and NoSkip only outside both ActionsNode and GridColumnsNode parents.
		/// Every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "Region")
				return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
			if(propertyName == "Position")
				return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
			if(propertyName == "NoSkip")
				return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
			return true;
		}

		#endregion

		/// <summary>
		/// Any GridColumnsNode or FreeStyleSectionNode ancestor means the combo is filled per row
		/// in Load rather than in Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// The generated condition tests whether the combo still has items after security and
		/// condition removals.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child action has conditional visibility, since its removal changes the
		/// combo's item count.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

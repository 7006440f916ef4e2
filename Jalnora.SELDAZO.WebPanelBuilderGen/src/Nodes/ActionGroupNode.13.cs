/*
 * Builds the designer node for a group of actions and produces everything it emits: form
 * variables, grid or free-form markup, layout user-control markup, event code, visibility code and
 * initialization code. Output depends on two things. One is whether the node sits directly under
 * grid columns, inside a grid or free-style section, or elsewhere. The other is whether the root
 * web form uses the Native or Responsive generator. Most generators work through the child
 * ActionNode list and designer settings read from FormDesignerPart. Initialization and security
 * code must match the Load or Refresh event and keep activity-list indexes in step with the order
 * in which they are loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Resolvers;
using Jalnora.SELDAZO.Common.Logger;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.DesignPatterns.UDM;
using Jalnora.SELDAZO.DesignPatterns.UDM.Model;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Definition.Attributes.Hierarchy;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.ValidationHelpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these attributes ("Combo", "Action", "ActionGroupUC", "ActionGroupContents",
	/// "Event", "ClickEvent", "UpdateVisibility") are the ones looked up below through
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId.
	/// </summary>
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.None, "{InternalName}_Combo", false)]
	[ControlDef("ActionGroupUC", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "ActionGroupContents_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UpdateVisibility", MethodType_Enum.User, MethodVisibilityType_Enum.None, "'UpdateVisibility_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.None, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'E_{InternalName}'", true)]
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "&{InternalName}_Combo.Click", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
	{
		#region Properties

		/// <summary>
		/// In Native forms a non-empty caption becomes the combo's first, empty-valued item and
		/// adds a "please select" branch to the event code. When it is empty, neither is generated.
		/// GetDefaultValue supplies the settings' ComboSelectorCaption.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get
			{
				return GetPropertyValue<string>("Caption");
			}
			set
			{
				SetPropertyValue("Caption", value);
			}
		}
		/// <summary>
		/// Used only in the event code, inside the msg call that runs when the combo is still on
		/// the empty caption item. GetDefaultValue supplies the settings value.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get
			{
				return GetPropertyValue<string>("PleaseSelectItemMessage");
			}
			set
			{
				SetPropertyValue("PleaseSelectItemMessage", value);
			}
		}
		/// <summary>
		/// Stored through the shared ElementRelativePositionProperty helper on Attributes, not
		/// through GetPropertyValue like the other properties.
		/// </summary>
		[NodePropertyDefinition(Definition=typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				return ElementRelativePositionProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ElementRelativePositionProperty.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// Shown in the designer only when the parent is an ActionsNode that is not under a grid;
		/// see IsVisibleProperty.
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[DescriptionAttribute("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[CategoryAttribute("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Shown only for an ActionsNode under a grid. The allowed strings come from GetValues, so
		/// they follow the form's layout object.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[CategoryAttribute("Layout")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}
		#endregion

		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// For "Position", picks the responsive layout object when the form uses the Responsive
		/// generator and the classic layout object otherwise. It returns each available actions
		/// region as both value and display text. Every other property has no value list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode formNode = this.FormDesignerPart.RootElement as WebFormNode;

				if (formNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(formNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(formNode.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}

				return from s in layoutObject.AvailableActionsRegions
					   select new ValuesItem(s, s);

			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Only these two properties have settings-based defaults. Any other name throws instead of
		/// returning false, so callers must route only these names here.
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
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#region IWebFormAction Members
		/// <summary>
		/// The action id is the node's Name, and the group is always marked for generation.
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
		/// Yields lazily. The VARCHAR "Combo" variable is always produced. The IMAGE "Action"
		/// variable is added only when the immediate parent is GridColumnsNode, where it serves as
		/// the clickable image column.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable outputVar = null;

			outputVar = new Variable(varPart);

			outputVar.Type = eDBType.VARCHAR;
			outputVar.SetPropertyValue("ControlType", 0);

			yield return new FormVariable(outputVar, "Combo");

			if (Parent is GridColumnsNode)
			{
				outputVar = new Variable(varPart);

				outputVar.Type = eDBType.IMAGE;
				yield return new FormVariable(outputVar, "Action");
			}
		}
		#endregion

		#region IWebFormGenerator Members
		/// <summary>
		/// Inside grid columns it adds a combo column and, optionally, an image column. Elsewhere
		/// it adds the combo variable and, optionally, an image control. The optional trigger is
		/// left out when ExecuteComboActionOnClick is set.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props["ColTitleExpression"] = string.Empty;
				props["ColAutoResize"] = false;
				props["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, props));

				// When the combo executes on click, the ClickEvent handler runs the action, so no
				// separate image trigger is needed. GetMethod makes the same choice between Event
				// and ClickEvent.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					props = new Dictionary<string, object>();
					props["ColTitleExpression"] = string.Empty;
					props["ColAutoResize"] = false;
					props["eventGX"] = GetEventNameFromId("Event");
					props["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					props["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, props));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> prop = new Dictionary<string, object>();

					// The alt attribute is added only when a tooltip is configured, so an empty
					// tooltip produces no attribute.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						prop.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);

					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, prop));
				}
			}
			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Only the immediate parent decides the branch. A group nested deeper inside a grid still
		/// gets the user-control layout.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the child actions in a K2BT_ActionGroup user control whose header is the caption.
		/// Each ActionNode gets its own row and cell holding a button bound to that action's event.
		/// Begin and End calls must stay paired in this order, or the layout markup nests wrongly.
		/// Children that are not ActionNode are skipped.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb;
			Dictionary<string, object> props;

			sb = new StringBuilder();
			props = new Dictionary<string, object>();

			props.Add("HeaderCaption", this.Caption);

			sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", props));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
			
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				sb.Append(WebLayout.BeginTableRow());
				sb.Append(WebLayout.BeginTableCell());
				sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event"))); 
				sb.Append(WebLayout.EndTableCell());
				sb.Append(WebLayout.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}


		/// <summary>
		/// In a grid the group adds no container. Each child action emits its own grid markup, one
		/// after another.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}
			return sb.ToString();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Responsive forms only. Each child action appends its own header initialization, so the
		/// group adds nothing of its own.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				return;
			}

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				action.AppendColumnHeaderInitialization(sb);
			}
		}

		/// <summary>
		/// Native forms have a single combo column, so the class is set on it directly; an empty
		/// rowClass writes an empty string and clears it. For example, rowClass "Odd" gives
		/// &amp;&lt;combo&gt;.ColumnClass = "Odd". Other generators delegate to each child action's
		/// cells.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				if (string.IsNullOrEmpty(rowClass))
				{
					sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """"");
				}
				else
				{
					sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """ + rowClass + @"""");
				}

				return;
			}

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				action.AppendConditionalCellClassCode(sb, rowClass);
			}
		}

		#endregion

		#region IMethodsGenerator Members
		/// <summary>
		/// Responsive forms outside grid columns only. The user control is shown when any child
		/// action is visible and hidden otherwise. For example, actions A and B give "If A.Visible
		/// = True or B.Visible = True", show the control, "Else", hide it, "EndIf".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				return null;
			}
			if (!base.IsInsideParentType<GridColumnsNode>())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(@"If " + String.Join(" or ", GetChildrenByType<ActionNode>().Select(a => @"" + a.GetControlNameFromId("ActionControl") + ".Visible = True" + "")));
				sb.AppendLine(@"" + GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(@"" + GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Event and ClickEvent share one body, and at most one of them is produced: ClickEvent
		/// when ExecuteComboActionOnClick is set, Event otherwise. Neither is produced for
		/// Responsive forms or when a parent ActionsNode handles invocation. Any other method id
		/// throws.
		/// </summary>
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			string methodInternalId = method.InternalId as string;

			if (methodInternalId == "Event" || methodInternalId == "ClickEvent")
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					return null;
				}
				// Settings are read here from the model with WebPanelDesignerSettings.Get, unlike
				// the GetSettingsProperties calls used elsewhere in the node.
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(((KBObjectPart)FormDesignerPart).Model);

				if (Parent is ActionsNode)
				{
					if ((this.Parent as ActionsNode).HandlesActionInvocation)
					{
						return null;
					}
				}

				if (methodInternalId == "ClickEvent")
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

				StringBuilder sb = new StringBuilder();

				// With no child actions the result is an empty string, not null. Otherwise a Do
				// Case dispatches on the combo value: the empty caption item shows the message,
				// and each action matches its InternalName. The combo is then emptied after the
				// case block.
				if (this.GetChildrenByType<ActionNode>().Any())
				{
					sb.AppendLine("Do Case");

					if (!String.IsNullOrEmpty(this.Caption))
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
						sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
					}

					foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
					{
						sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
						sb.AppendLine(action.GenerateMainMethodContentForAction());
					}

					sb.AppendLine("EndCase");

					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
				}

				return sb.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, Path));
		}

		/// <summary>
		/// The generated methods take no parameters, and any parameters the user wrote are not
		/// kept.
		/// </summary>
		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IStandardGridViewTableContainer Members

		/// <summary>
		/// The container control is the one declared with id "Table_ComboActionNoSkipContainer".
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#endregion

		/// <summary>
		/// Finds the owning grid in three cases: directly in grid columns, in a group that is
		/// itself in grid columns, or anywhere under a FreeStyleSection, whose grid parent is used.
		/// Outside all three it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				FreeStyleSectionNode section = (FreeStyleSectionNode)SelectSingleElement(@"ancestor::FreeStyleSection");

				if (section == null)
					return null;

				return section.GetParent<BaseGridNode>();
			}
		}

		#region IStandaloneAction Members

		/// <summary>
		/// Only child actions that return security load code take an index. For example,
		/// beforeIndex 3 with two such actions emits checks on Item(3) and Item(4), sets afterIndex
		/// to 5 and returns true. The caller must pass the next free position in the activity list,
		/// since each check reads the item at that position.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sb_checker = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string actionSDT = action.GenerateSecuritySDTLoadCode();

				if (actionSDT != null)
				{
					sb.Append(actionSDT);

					sb_checker.AppendLine(
						string.Format("If not &{0}.Item({1}).IsAuthorized",
									  ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"),
									  afterIndex)
						);

					// Each action writes its own hide code inside the If, so unauthorized actions
					// are hidden one by one.
					action.HideAction(sb_checker);

					sb_checker.AppendLine("EndIf");

					afterIndex++;
				}
			}

			loadSDT = sb.ToString();
			checkPermission = sb_checker.ToString();

			return afterIndex != beforeIndex;
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// Grid and free-style combos must be initialized in Load; all others must be initialized
		/// in Refresh. A call for the wrong event throws, which forces callers to use the event
		/// IsInitializedInLoadEvent expects.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}

				// A parent ActionsNode that handles initialization, or one that sits under a grid,
				// takes over this code, so nothing is emitted here.
				if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}

				if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
				{
					return string.Empty;
				}

				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
				{
					StringBuilder sb = new StringBuilder();

					// The image for the grid "Action" variable is set only in Load, the event grid
					// combos are initialized in.
					if (event_type == Event_Type.Load && Parent is GridColumnsNode)
					{
						sb.AppendLine(@"&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
					}

					// Clearing and re-adding the placeholder comes before the action items, so the
					// caption item is always first.
					AppendClearComboContentsCode(tabs, sb);

					foreach (ActionNode action in Children.OfType<ActionNode>())
					{
						sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
					}

					bool isFirst = true;
					int i = 1;
					StringBuilder checkSecurity = new StringBuilder();

					// Each initializable child is called twice with the same index: once for load
					// code and once for its check. The index i advances only after a non-empty
					// result, so contributing children get 1, 2, 3 and so on without gaps. The
					// activity list is created just before the first load code.
					foreach (IInitialize initializeAction in Children.OfType<IInitialize>())
					{
						string str = initializeAction.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);

						if (!String.IsNullOrEmpty(str))
						{
							if (isFirst)
							{
								isFirst = false;
								sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
							}
							sb.AppendLine(str);
							checkSecurity.AppendLine(initializeAction.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
						}
					}

					// The authorization call runs only when at least one child added load code,
					// and the checks follow it so they read its results.
					if (!isFirst)
					{
						sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(checkSecurity);
					}

					// Items whose condition is false are removed after the security checks, from
					// the same combo contents.
					foreach (ActionNode action in Children.OfType<ActionNode>())
					{
						if (!String.IsNullOrEmpty(action.GetConditionText()))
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
			else if (event_type == Event_Type.Init)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					StringBuilder sb = new StringBuilder();

					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(@"" + GetControlNameFromId("ActionGroupUC") + @".HeaderCaption = """ + Caption + @"""");

						foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(@"" + action.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}

					return sb.ToString();
				}

				return string.Empty;
			}

			// Only Load, Refresh and Init are supported; any other event type throws.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		#endregion

		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}

		/// <summary>
		/// One-based position among sibling action groups. For example, the second ActionGroupNode
		/// under the same parent gives 2, which selects that group's column class.
		/// </summary>
		int GetActionGroupPositionInGrid()
		{
			return ((BaseDesignerNode)Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		/// <summary>
		/// Native forms only. The combo is cleared and, when a caption exists, an item with an
		/// empty value and the caption is added. The caption is wrapped in the start and end
		/// symbols when AddStartEndCaptionInComboActions is set.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".Clear()");

				if (!String.IsNullOrEmpty(Caption))
				{
					if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					{
						sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption +
									  @"' + K2BSymbols.ComboActionEndCaption)");
					}
					else
					{
						sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', '" + Caption +
									  @"')");
					}
				}
			}
		}

		#region IWebFormElementWithVisibility Members

		/// <summary>
		/// Position and Region are mutually exclusive: Position applies to an ActionsNode under a
		/// grid and Region to any other ActionsNode. Both are hidden in every other parent. All
		/// other properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					if (Parent is ActionsNode)
					{
						return Parent.Parent is BaseGridNode;
					}
					return false;
				case "Region":
					if (Parent is ActionsNode)
						return !(Parent.Parent is BaseGridNode);
					return false;
			}

			return true;
		}

		#endregion

		#region Internal Validations

		/// <summary>
		/// Only reports a possible warning about relative position and never fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output) 
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// True when the node is anywhere under grid columns or a free-style section. Initialize
		/// relies on this to require Load instead of Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Responsive forms test the user control's visibility; Native forms test whether the combo
		/// has any items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			return @"&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when at least one child action has conditional visibility; false when there are no
		/// children.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		#endregion

		#region IHandleHelpPage Members

		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion

		public string GetCaption()
		{
			return this.Caption;
		}

		/// <summary>
		/// Casts every child, so each child must implement IStandardGridActionGroupMember.
		/// </summary>
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}
	}
}

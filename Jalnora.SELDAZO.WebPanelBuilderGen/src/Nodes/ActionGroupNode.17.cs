/*
 * Defines a designer node that groups child ActionNode entries into one control and generates
 * every code fragment for that group. The group takes one of two shapes. Under the v1 form
 * generator it is a VARCHAR combo whose items are the child actions, with an optional image or
 * bitmap column that fires the group event. Under v4 it is a user control that holds one button
 * per child. Each generator method checks whether the parent is a GridColumnsNode or an
 * ActionsNode, then builds its output from fragments that the child ActionNode objects return.
 * WebPanelDesignerSettings, read from FormDesignerPart, supplies captions, widths, the image, the
 * tooltip, and whether the combo acts on click or through a separate image event.
 */
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Common.Properties;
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
using LanviRa.Resources.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using WebLayout = Jalnora.Genexus.Common.Helpers.WebLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes declare the internal ids, such as Combo, Action, Event, ClickEvent and
	/// ActionGroupUC, that the GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId
	/// calls below resolve, with {InternalName} in each name pattern.
	/// </summary>
	[ControlDef("ActionGroupContents", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysNeeded, "ActionGroupContents_{InternalName}", true)]
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysNeeded, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.AlwaysNeeded, "{InternalName}_Action", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysNeeded, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.AlwaysNeeded, "{InternalName}_Combo", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysNeeded, "'E_{InternalName}'", true)]
	[ControlDef("ActionGroupUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysNeeded, "ActionGroupUC_{InternalName}", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Method, MethodVisibilityType_Enum.AlwaysNeeded, "'UpdateVisibility_{InternalName}'", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
	{
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// GetDefaultValue resolves the default from ComboSelectorCaption. A non-empty caption
		/// changes generation: v1 combos get a placeholder item with an empty key, and the event
		/// code warns when that placeholder is selected.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// This text is emitted only when Caption is non-empty, inside a msg(!'...') line of the
		/// Event or ClickEvent body.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// The value is stored in Attributes through the shared ElementRelativePositionProperty
		/// instance rather than through GetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// IsVisibleProperty shows Region only for a group inside an ActionsNode that is not under
		/// a grid.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Position is the grid-side counterpart of Region. Its allowed values come from GetValues,
		/// and it is visible only in an ActionsNode under a BaseGridNode.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Builds the choices for Position from the layout object that matches the root form's
		/// generator. A v4 form uses its responsive layout object and any other form uses its
		/// classic one. Each region string becomes both the value and the display text. Every other
		/// property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				var layoutObject = ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v4 ?
						LayoutObjectCache.GetLayoutObject(((WebFormNode)FormDesignerPart.RootElement).ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model) :
						LayoutObjectCache.GetLayoutObject(((WebFormNode)FormDesignerPart.RootElement).LayoutObject.EntityKey, FormDesignerPart.Model);

				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Both resolvable properties read their defaults from the model's
		/// WebPanelDesignerSettings. Any other name throws, so a new property with a default
		/// resolver attribute needs a case here. Returning true signals that a value was supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					break;
				case "PleaseSelectItemMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return true;
		}

		#region Variables, code and methods

		string IWebFormAction.Id { get { return Name; } }

		bool IWebFormAction.ShouldBeGenerated { get { return true; } }

		/// <summary>
		/// Always yields the combo variable. The bitmap Action variable exists only when the group
		/// sits directly in grid columns, where v1 initialization loads the selector image into it.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			{
				Variable v = new Variable(variablesPart);
				v.Type = eDBType.VARCHAR;
				v.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(v, "Combo");
			}

			if (this.Parent is GridColumnsNode)
			{
				Variable v = new Variable(variablesPart);
				v.Type = eDBType.BITMAP;
				yield return new FormVariable(v, "Action");
			}
		}

		/// <summary>
		/// Emits the v1 markup. The combo is always present. A second trigger, bound to the Event
		/// event, is added only when ExecuteComboActionOnClick is false. When that setting is true,
		/// the combo itself fires ClickEvent, as chosen in GetMethod.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> gridVariableProperties = null;
			Dictionary<string, object> actionVariableProperties = null;

			StringBuilder sb = new StringBuilder();

			// Inside a grid the combo becomes a column with an empty title, no auto-resize and the
			// configured selector width.
			if (Parent is GridColumnsNode)
			{
				gridVariableProperties = new Dictionary<string, object>();
				gridVariableProperties["ColTitleExpression"] = string.Empty;
				gridVariableProperties["ColAutoResize"] = false;
				gridVariableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, gridVariableProperties));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					actionVariableProperties = new Dictionary<string, object>();
					actionVariableProperties["ColTitleExpression"] = string.Empty;
					actionVariableProperties["ColAutoResize"] = false;
					actionVariableProperties["eventGX"] = GetEventNameFromId("Event");
					actionVariableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					actionVariableProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					// The trigger in a grid is the bitmap Action column, which carries the event
					// name, width and title tooltip in its properties.
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, actionVariableProperties));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var imageProperties = new Dictionary<string, object>();

					// An alt attribute is added only for a non-empty tooltip, so an empty setting
					// produces no empty alt.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Inside a grid, each action renders itself. Elsewhere, the actions are wrapped in the
		/// group user control.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Opens the user control with HeaderCaption set to Caption, fills its Contents slot with a
		/// responsive table, and closes both. The Begin and End calls must stay paired and in this
		/// order. Each child ActionNode becomes one row with one cell that holds a button bound to
		/// that action's event.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> @params = new Dictionary<string, object>();
			@params.Add("HeaderCaption", Caption);

			sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", @params));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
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
		/// No wrapper is emitted here, so the grid layout receives each child action's in-grid
		/// markup concatenated in child order.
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

		/// <summary>
		/// Only v4 forms get column header initialization, and each child action writes its own.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.v4)
			{
				return;
			}

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				action.AppendColumnHeaderInitialization(sb);
			}
		}

		/// <summary>
		/// Under v1 the whole group is one combo column, so the class goes on the combo variable
		/// and an empty rowClass resets it to "". For example, rowClass Odd on a combo named
		/// Grp_Combo gives &amp;Grp_Combo.ColumnClass = "Odd". Other generators set the class on
		/// each child action.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v1)
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
				}

				return;
			}

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				action.AppendConditionalCellClassCode(sb, rowClass);
			}
		}

		/// <summary>
		/// Returns null, so no subroutine is built, for non-v4 forms and for groups anywhere inside
		/// grid columns. Otherwise the user control is shown only while a child button is visible.
		/// For actions A and B the test line reads If A.Visible = True or B.Visible = True.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.v4 || IsInsideParentType<GridColumnsNode>())
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine("If " + string.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));

			sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
			sb.AppendLine("Else");
			sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		/// <summary>
		/// Event and ClickEvent share one body builder, and at most one of them gets a body. Both
		/// return null under v4 or when the parent ActionsNode handles invocation. The body
		/// switches on the combo value against each child's InternalName, then clears the combo
		/// with SetEmpty. A group without child actions yields an empty string, not null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v4)
					{
						return null;
					}

					WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

					if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
					{
						return null;
					}

					bool isClickEvent = method.InternalId == "ClickEvent";

					// Example: with ExecuteComboActionOnClick true, Event returns null here and
					// ClickEvent builds the body. With it false, the reverse happens.
					if (isClickEvent != settings.ExecuteComboActionOnClick)
					{
						return null;
					}

					StringBuilder body = new StringBuilder();

					if (GetChildrenByType<ActionNode>().Any())
					{
						body.AppendLine("Do Case");

						// The placeholder case matches the empty-key item that
						// AppendClearComboContentsCode adds whenever Caption is non-empty.
						if (!string.IsNullOrEmpty(Caption))
						{
							body.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
							body.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
						}

						foreach (ActionNode action in GetChildrenByType<ActionNode>())
						{
							// These keys must match the AddItem keys written in Initialize, which
							// also use action.InternalName.
							body.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
							body.AppendLine(action.GenerateMainMethodContentForAction());
						}

						body.AppendLine("EndCase");
						body.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
					}

					return body.ToString();

				// Any method id without a case throws, so each new MethodDef needs a branch here.
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, this.Path));
			}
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

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the owning grid in three cases: the group is directly in grid columns, it is
		/// nested in another group that is, or it has a FreeStyleSection ancestor. Otherwise it
		/// returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode) return GetParent<BaseGridNode>();
				if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode) return GetParent<BaseGridNode>();
				FreeStyleSectionNode fsNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

				return fsNode == null ? null : fsNode.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// For each child that produces security load code, appends that code plus an ActivityList
		/// item check at the running index that hides the action when unauthorized. Example:
		/// beforeIndex 3 with two secured actions checks items 3 and 4, sets afterIndex to 5 and
		/// returns true. The caller should continue numbering from afterIndex.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder result = new StringBuilder();
			StringBuilder permissionFlagResult = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string securityConditionCode = action.GenerateSecuritySDTLoadCode();

				if (securityConditionCode == null)
				{
					continue;
				}

				result.Append(securityConditionCode);

				permissionFlagResult.AppendLine("If not " + string.Format("&{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
				action.HideAction(permissionFlagResult);

				permissionFlagResult.AppendLine("EndIf");

				afterIndex++;
			}

			loadSDT = result.ToString();
			checkPermission = permissionFlagResult.ToString();

			return afterIndex != beforeIndex;
		}

		/// <summary>
		/// Load or Refresh must match IsInitializedInLoadEvent. Groups in grid columns or
		/// free-style sections must use Load, and all others must use Refresh. A mismatch throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			switch (event_type)
			{
				case Event_Type.Refresh:
				case Event_Type.Load:
					if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					{
						throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
					}

					if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					{
						throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
					}

					// Initialization is skipped when the parent ActionsNode takes it over, or when
					// the ActionsNode belongs to a grid.
					if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization) return String.Empty;
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode) return String.Empty;

					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v1)
					{
						StringBuilder result = new StringBuilder();

						// Only the Load pass in grid columns loads the selector image into the
						// bitmap Action variable.
						if (event_type == Event_Type.Load && Parent is GridColumnsNode)
						{
							result.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
						}

						AppendClearComboContentsCode(tabs, result);

						// Adds one combo item per child, with InternalName as the key and Caption
						// as the text, after the clear and placeholder code.
						foreach (ActionNode action in Children)
						{
							result.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
						}

						// Each child is asked for LoadSDT code at the current position.
						// ActivityList is created once, before the first child that returns code.
						// The CheckSecurity code for that same position is kept aside, and
						// position advances only for children that returned code. Example:
						// children A (secured), B and C (secured) use positions 1 and 2.
						bool firstActionVisible = true;
						int position = 1;
						StringBuilder securityCode = new StringBuilder();

						foreach (IInitialize initializeElement in Children)
						{
							string visibilityInitVariables = initializeElement.Initialize(tabs, Event_Type.Refresh, "LoadSDT", position);

							if (!string.IsNullOrEmpty(visibilityInitVariables))
							{
								if (firstActionVisible)
								{
									firstActionVisible = false;
									result.AppendLine("&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
								}

								result.AppendLine(visibilityInitVariables);
								securityCode.AppendLine(initializeElement.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", position++));
							}
						}

						// The authorization call runs once, after all load code and before any
						// per-action check.
						if (!firstActionVisible)
						{
							result.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
							result.Append(securityCode);
						}

						foreach (ActionNode action in Children)
						{
							// If the subaction has a visibility condition, then remove the 
							// combo element in case the user can perform the action derived from the visibility condition.
							if (!String.IsNullOrEmpty(action.GetConditionText()))
							{
								result.AppendLine("If not (" + action.GetConditionText() + ")");
								result.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");

								result.AppendLine("EndIf");
							}
						}

						return result.ToString();
					}

					return string.Empty;

				// Under v4, outside grid columns, the Save pass sets the header caption and starts
				// every child action button as visible. UpdateVisibility later derives the group's
				// visibility from those buttons.
				case Event_Type.Save:
					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v4)
					{
						StringBuilder sb = new StringBuilder();

						if (!IsInsideParentType<GridColumnsNode>())
						{
							sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");

							foreach (ActionNode oActionNode in GetChildrenByType<ActionNode>())
							{
								sb.AppendLine(oActionNode.GetControlNameFromId("ActionControl") + ".Visible = True");
							}
						}

						return sb.ToString();
					}
					return string.Empty;

				// Any other event type throws.
				default:
					{
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
					}
			}
		}

		/// <summary>
		/// The column class depends on this group's 1-based position among its sibling
		/// ActionGroupNodes. The second group under a parent passes 2.
		/// </summary>
		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}

		private int GetActionGroupPositionInGrid()
		{
			return ((BaseDesignerNode)Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		/// <summary>
		/// Applies only under v1. The combo is cleared first, so repeated initialization does not
		/// duplicate items. A non-empty Caption then adds an empty-key placeholder, optionally
		/// wrapped in the start and end caption symbols.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v1))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

				if (!string.IsNullOrEmpty(Caption))
				{
					if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
					}
					else
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
					}
				}
			}
		}

		/// <summary>
		/// Region and Position are never both visible. Region applies to ActionsNode parents
		/// outside grids, Position to those inside grids, and neither applies elsewhere. All other
		/// properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);

				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
			}

			return true;
		}

		/// <summary>
		/// This only adds a possible warning about the element relative position and never fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		/// <summary>
		/// Initialize relies on this rule to reject Load or Refresh calls that come from the wrong
		/// event.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			// Checks if the actions group is initialized in the load event..
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// v4 relies on the user control visibility maintained by UpdateVisibility. v1 tests that
		/// the combo holds at least one item.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.v4)
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";

			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True as soon as any child action has conditional visibility.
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
			return Caption;
		}

		/// <summary>
		/// Exposes every child as a group member. The cast is applied lazily, as the sequence is
		/// enumerated.
		/// </summary>
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return Children.Cast<IStandardGridActionGroupMember>();
		}
	}
}

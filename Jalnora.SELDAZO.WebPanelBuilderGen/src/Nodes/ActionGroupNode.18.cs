/*
 * Turns a group of child actions into generated form markup, variables and event code. The output
 * depends on whether the root form uses the Standard or the Keyless generator, and on whether the
 * node sits under a grid columns node. In Standard mode the group is a combo variable that lists
 * the child actions; unless the combo runs the action on click, a separate image triggers the
 * selected item. In Keyless mode the group is a user control that holds one button per child.
 * Initialize fills the combo in Load or Refresh, GetMethod dispatches the chosen item through a Do
 * Case, and much security, visibility and grid code is delegated to each ActionNode child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Nodes.Sections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes declare the ids used below ("Action", "Combo", "Event", "ClickEvent",
	/// "ActionGroupUC" and others), each templated on the node's internal name; for example, an
	/// internal name Grp gives the variable Grp_Combo and the event 'E_Grp'.
	/// </summary>
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("Action", VariableVisibilityType_Enum.VisibleAndReadOnly, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.VisibleAndReadOnly, "{InternalName}_Combo", false)]
	[MethodDef("Event", MethodType_Enum.Protected, MethodVisibilityType_Enum.VisibleAndReadOnly, "'E_{InternalName}'", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.VisibleAndReadOnly, "'UpdateVisibility_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Protected, MethodVisibilityType_Enum.VisibleAndReadOnly, "&{InternalName}_Combo.Click", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.TableCell, ControlVisibilityType_Enum.VisibleAndReadOnly, "ActionGroupContents_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.TableCell, ControlVisibilityType_Enum.VisibleAndReadOnly, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[ControlDef("ActionGroupUC", ControlType_Enum.TableCell, ControlVisibilityType_Enum.VisibleAndReadOnly, "ActionGroupUC_{InternalName}", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
	{
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// In Standard mode a non-empty Caption also becomes the empty-valued first combo entry;
		/// when Caption is empty, no placeholder item is added and GetMethod emits no please-select
		/// case.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PleaseSelectItemMessage
		{
			get { return base.GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
		}

		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return base.GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Only "Position" offers a value list, taken from the regions of the form's layout object;
		/// every other property gets an empty sequence.
		/// </summary>
		public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(String propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject lo = null;

				var rootElement = this.FormDesignerPart.RootElement as WebFormNode;

				// Keyless forms read their regions from the responsive layout object, and other
				// generators use the classic layout object.
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.Keyless)
				{
					lo = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					lo = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}

				// Each region string serves as both the stored value and the displayed text.
				return lo.AvailableActionsRegions.Select(
					s => new Jalnora.Common.Properties.ValuesItem(s, s));
			}
			return Enumerable.Empty<Jalnora.Common.Properties.ValuesItem>();
		}

		/// <summary>
		/// Supplies defaults from the designer settings for the two resolver-backed properties. Any
		/// other name throws instead of returning false, so a new property that gets a
		/// default-value resolver needs its own branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
			else if (propertyName == "PleaseSelectItemMessage")
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			return true;
		}

		bool IWebFormAction.ShouldBeGenerated { get { return true; } }
		string IWebFormAction.Id { get { return this.Name; } }

		/// <summary>
		/// The inner braces give each variable its own scope, so both blocks can use the name
		/// "variable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			{
				var variable = new Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;
				variable.SetPropertyValue("ControlType", (int)ControlInfo.ControlType.Combo);
				// The Combo variable is yielded for every placement; its control type makes it
				// render as a combo box.
				yield return new FormVariable(variable, "Combo");
			}

			// Only inside grid columns is the trigger an image column bound to a bitmap variable;
			// outside grids WebForm.Image is used instead, so no Action variable is needed there.
			if (this.Parent is GridColumnsNode)
			{
				var variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}
		
		/// <summary>
		/// Standard markup: a combo plus an optional trigger image, laid out as grid column
		/// variables inside a grid and as plain controls elsewhere.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode) {
				Dictionary<string, object> additionalParms = new Dictionary<string,object>();
				additionalParms["ColTitleExpression"] = String.Empty;
				additionalParms["ColAutoResize"] = false;
				additionalParms["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, additionalParms));

				// When the combo executes its action on click, the Click event dispatches
				// directly, so no image column is emitted.
				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> actionParms = new Dictionary<string, object>();
					actionParms["ColTitleExpression"] = String.Empty;
					actionParms["ColAutoResize"] = false;
					actionParms["eventGX"] = this.GetEventNameFromId("Event");
					actionParms["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					actionParms["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, String.Empty, true, null, actionParms));
				}
			} else {
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> additionalAttribs = new Dictionary<string,object>();
					// The alt attribute is added only for a non-empty tooltip.
					if (!String.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						additionalAttribs.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);

					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action",
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"),
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, additionalAttribs));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Keyless markup; inside grid columns each child renders itself, and elsewhere the
		/// children are wrapped in a user control.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return this.GetAbstractWebFormInGrid();
			}

			return this.GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Builds the user control with a "Contents" slot that holds a one-column table with one
		/// button row per child ActionNode, in child order.
		/// </summary>
		private String GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> additionalParameters = new Dictionary<string, object>();
			additionalParameters.Add("HeaderCaption", this.Caption);
			sb.Append(WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", additionalParameters));

			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (var action in this.GetChildrenByType<ActionNode>())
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
		/// Concatenates each child's own in-grid markup in child order, with no container around
		/// it.
		/// </summary>
		private String GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only Keyless forms need per-action header initialization; in Standard mode nothing is
		/// appended.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Keyless)
				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					action.AppendColumnHeaderInitialization(sb);
				}
		}

		/// <summary>
		/// In Standard mode the combo column itself receives the row class, and a null or empty
		/// rowClass is written as "". In Keyless mode each child action sets its own class.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
			{
				if (string.IsNullOrEmpty(rowClass))
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
				}
				else
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
				}
			}
			else
			{
				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					action.AppendConditionalCellClassCode(sb, rowClass);
				}
			}
		}
		
		/// <summary>
		/// Emitted only for Keyless forms outside grid columns. The user control is shown when any
		/// child button is visible; with children A and B the condition reads "If A.Visible = True
		/// or B.Visible = True". In all other cases it returns null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Keyless && (!this.IsInsideParentType<GridColumnsNode>()))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Both "Event" and "ClickEvent" are served here, and at most one of them yields code. With
		/// ExecuteComboActionOnClick set, only ClickEvent does; otherwise only the image's Event
		/// does. Keyless forms, and a parent ActionsNode that handles invocation, produce null for
		/// both. Any other method id throws.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodName = (string)method.InternalId;

			if (methodName != "Event" && methodName != "ClickEvent")
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Keyless)
			{
				return null;
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).HandlesActionInvocation)
			{
				return null;
			}

			if (methodName == "ClickEvent" && !settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			if (methodName != "ClickEvent" && settings.ExecuteComboActionOnClick)
			{
				return null;
			}
			
			StringBuilder sb = new StringBuilder();

			// With no child actions the result is an empty string, not null.
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				sb.AppendLine("Do Case");

				// The empty-value case exists only when Caption is non-empty, because only then
				// does AppendClearComboContentsCode add the empty-valued item.
				if (!String.IsNullOrEmpty(this.Caption))
				{
					sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
					sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
				}

				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					// Item values are the children's internal names, matching the AddItem calls in
					// Initialize.
					sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
					sb.AppendLine(action.GenerateMainMethodContentForAction());
				}

				sb.AppendLine("EndCase");
				// Resetting the combo after each dispatch returns it to the empty value.
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
			}

			return sb.ToString();
		}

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
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the grid for row-level actions: a direct grid column parent, an enclosing action
		/// group that sits in a grid column, or the grid above a free style section ancestor.
		/// Otherwise the result is null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}

				if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

				if (freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		/// <summary>
		/// Each child that yields SDT load code takes the next activity-list slot, starting at
		/// beforeIndex. For example, with beforeIndex 3 and two such children, Item(3) and Item(4)
		/// are checked, afterIndex becomes 5, and the result is true. Children that return null
		/// take no slot.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder loadSDTBuilder = new StringBuilder();
			StringBuilder checkPermissionBuilder = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode child in GetChildrenByType<ActionNode>())
			{
				string loadCode = child.GenerateSecuritySDTLoadCode();
				if (loadCode != null)
				{
					loadSDTBuilder.Append(loadCode);
					checkPermissionBuilder.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
					child.HideAction(checkPermissionBuilder);
					checkPermissionBuilder.AppendLine("EndIf");
					afterIndex = afterIndex + 1;
				}
			}

			loadSDT = loadSDTBuilder.ToString();
			checkPermission = checkPermissionBuilder.ToString();

			return afterIndex != beforeIndex;
		}


		#region [IInitializable implementation]

		/// <summary>
		/// Load and Refresh both validate placement first: groups inside grid columns or a free
		/// style section must be initialized in Load, and all others in Refresh. A mismatch throws.
		/// Start only matters for Keyless forms, and any other event type throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if ((event_type == Event_Type.Refresh) || (event_type == Event_Type.Load))
			{
				if ((event_type == Event_Type.Refresh) && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}

				if ((event_type == Event_Type.Load) && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				// A parent ActionsNode that handles initialization, or one owned by a grid, takes
				// over this code, so nothing is emitted here.
				if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return String.Empty;
				}

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return String.Empty;
				}

				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
				{
					StringBuilder sb = new StringBuilder();

					WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

					// The Action bitmap exists only under grid columns, so its image is assigned
					// only in the Load case.
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + settings.ComboSelectorImage.GetName(this.Model) + ")");
					}

					this.AppendClearComboContentsCode(tabs, sb);
					// Children are cast directly, so every child must be an ActionNode here and an
					// IInitialize below; any other child type raises InvalidCastException.
					foreach (ActionNode action in this.Children)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
					}

					// The activities flag stays true until the first child returns load code, so
					// the ActivityList is created at most once. index_action starts at 1 and
					// advances only after a child's CheckSecurity call. For children A (secured),
					// B (not secured) and C (secured), A uses index 1 and C uses index 2.
					bool activities = true;
					int index_action = 1;
					StringBuilder securitySDTLoadCheck = new StringBuilder();

					foreach (IInitialize action in this.Children)
					{
						string s = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index_action);
						if (!string.IsNullOrEmpty(s))
						{
							if (activities)
							{
								activities = false;
								sb.AppendLine("&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
							}
							sb.AppendLine(s);
							securitySDTLoadCheck.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index_action++));
						}
					}

					// The authorization call and the per-item checks are emitted only when at
					// least one child added an activity, and the checks must follow the call.
					if (!activities)
					{
						sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(securitySDTLoadCheck);
					}

					// Conditional removal runs after the security code: each child whose condition
					// is false is removed from the combo by its internal name.
					foreach (ActionNode action in this.Children)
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

				return String.Empty;
			}

			if (event_type == Event_Type.Start)
			{
				// The Keyless Start code sets the header caption and makes every child button
				// visible, but only outside grid columns; inside them it returns an empty string.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Keyless)
				{
					StringBuilder sb = new StringBuilder();
					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
						foreach (ActionNode action in GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");

						}
					}
					return sb.ToString();
				}

				return String.Empty;
			}

			throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		/// <summary>
		/// The column class depends on this group's 1-based position among the sibling action
		/// groups of its parent.
		/// </summary>
		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
		}

		private int GetActionGroupPositionInGrid()
		{
			// Only ActionGroupNode siblings are counted, so the first group is 1; if this node is
			// not found, IndexOf gives -1 and the result is 0.
			return ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		/// <summary>
		/// Clears the combo and, when Caption is non-empty, adds the empty-valued placeholder item.
		/// With Caption "Select" and the start/end setting off, the added line is AddItem(!'',
		/// 'Select'). Keyless forms get nothing.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			bool includeDescriptionInCaption = settings.AddStartEndCaptionInComboActions;
			
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Standard)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

				if (!String.IsNullOrEmpty(this.Caption))
				{
					if (includeDescriptionInCaption)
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
		/// Position is shown only for a group in an ActionsNode owned by a grid, and Region only
		/// for one in an ActionsNode not owned by a grid. Both are hidden elsewhere, and all other
		/// properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Position")
			{
				if (this.Parent is ActionsNode)
				{
					return this.Parent.Parent is BaseGridNode;
				}
				return false;
			}
			else if (propertyName == "Region")
			{
				if (this.Parent is ActionsNode)
				{
					return !(this.Parent.Parent is BaseGridNode);
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only emits a possible warning about element position defaults, and never fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}
		#endregion

		#region [Methods]

		/// <summary>
		/// Any ancestor, not just the direct parent, of either type selects Load-time
		/// initialization.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || (this.IsInsideParentType<FreeStyleSectionNode>()));
		}

		/// <summary>
		/// Keyless forms test the user control's visibility, and Standard forms test whether the
		/// combo holds any items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Keyless)
			{
				return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}

			return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when at least one child ActionNode reports conditional visibility.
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

		public string GetCaption()
		{
			return this.Caption;
		}
		
		/// <summary>
		/// Cast is lazy, so a child that does not implement IStandardGridActionGroupMember fails
		/// only when the sequence is enumerated.
		/// </summary>
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}

		#endregion
	}
}

/*
 * Generates the designer output for a group of child actions: web form markup, variables, event
 * code, security checks and initialization code. The output depends on two things: whether the
 * root WebFormNode uses the WebForm or WebPanel generator, and whether the group sits under grid
 * columns. Under WebPanel the group is a combo variable. Load or Refresh code fills it with one
 * item per child action, and a Do Case event dispatches on the selected item. Under WebForm the
 * group is a user control with one button per child, and an UpdateVisibility subroutine shows or
 * hides it. Most steps loop over the children as ActionNode and delegate to each child's own
 * generators.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each attribute template builds a name from the node's InternalName. For example,
	/// InternalName X yields the variable X_Combo and the event &amp;X_Combo.Click. The ids
	/// "Combo", "Action", "Event" and the others passed to GetVariableNameFromId,
	/// GetControlNameFromId and GetEventNameFromId below refer to these entries.
	/// </summary>
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionGroupUC", 0, ControlVisibilityType_Enum.CodeBehind, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", 0, ControlVisibilityType_Enum.CodeBehind, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[ControlDef("ActionGroupContents", 0, ControlVisibilityType_Enum.CodeBehind, "ActionGroupContents_{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.CodeBehind, "{InternalName}_Combo")]
	[VariableDef("Action", VariableVisibilityType_Enum.CodeBehind, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeBehind, "&{InternalName}_Combo.Click", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.CodeBehind, "'UpdateVisibility_{InternalName}'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeBehind, "'E_{InternalName}'", true)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// The default comes from GetDefaultValue (ComboSelectorCaption setting). An empty Caption
		/// means no placeholder combo item and no "please select" case in the dispatch code.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(DefaultValueResolver = "")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Text emitted through msg() when the dispatch event runs with the combo at its empty
		/// placeholder value. Its default comes from the designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(DefaultValueResolver = "")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Shown in the property grid only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(VisibleResolver = "OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		/// <summary>
		/// Place of the grid in which the actions are located (left, center or right)
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(VisibleResolver = "OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region
		{
			// Shown only when the parent is an ActionsNode whose own parent is not a grid, the
			// opposite case from Position.
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its choices come from GetValues. It is shown only for a group under an ActionsNode that
		/// belongs to a grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(VisibleResolver = "OnParentChange")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver()]
		[Category("Layout")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// For "Position", the layout object is fetched through LayoutObjectCache. The WebForm
		/// generator uses the responsive layout object; every other generator uses the classic one.
		/// Each available action region string becomes a ValuesItem whose value and text are the
		/// same. Any other property name yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;

				WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;

				if (webform.WebFormGenerator == WebFormGenerators_Enum.WebForm)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webform.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webform.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Only Caption and PleaseSelectItemMessage have defaults, both read from
		/// WebPanelDesignerSettings. Any other property name throws a WebPanelDesignerException
		/// naming the property and node path instead of returning false.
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
			throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		string IWebFormAction.Id
		{
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Yields items lazily. The VARCHAR combo (ControlType 0) is always declared. The BITMAP
		/// "Action" variable exists only inside grid columns, where it holds the clickable image
		/// column that Initialize fills at Load.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable varCombo = new Variable(variablesPart);
			varCombo.Type = eDBType.VARCHAR;
			varCombo.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(varCombo, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				Variable varAction = new Variable(variablesPart);
				varAction.Type = eDBType.BITMAP;
				yield return new FormVariable(varAction, "Action");
			}
		}

		/// <summary>
		/// Inside grid columns the combo becomes a fixed-width grid column. Outside a grid it
		/// becomes a plain variable. When ExecuteComboActionOnClick is off, an image column or
		/// image control bound to the "Event" event is added, so the user picks an item and then
		/// clicks the image. When it is on, only the combo is emitted and its Click event does the
		/// dispatch (see GetMethod).
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				// An empty title expression and disabled auto-resize keep the column at the width
				// taken from the settings.
				dict["ColTitleExpression"] = string.Empty;
				dict["ColAutoResize"] = false;
				dict["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, dict));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					dict = new Dictionary<string, object>();
					dict["ColTitleExpression"] = string.Empty;
					dict["ColAutoResize"] = false;
					dict["eventGX"] = GetEventNameFromId("Event");
					dict["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					dict["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, dict));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> dict2 = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip, so an empty setting
					// produces no empty alt entry.
					if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						dict2.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					sb.Append(WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
						this.GetEventNameFromId("Event"),
						this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						dict2));
				}
			}

			return sb.ToString();

		}

		/// <summary>
		/// Returns the AbstractWebForm of the ActionGroup, depending on whether it is inside a Grid or not.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Return the AbstractWebForm when the ActionGroup is out of Grid.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			// Wraps the children in a K2BT_ActionGroup user control whose header shows Caption.
			// Each child action gets its own row and cell holding a button bound to that child's
			// event.
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("HeaderCaption", Caption);
			sb.Append(WebLayoutHelper.BeginUserControl(base.Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", dict));
			// The Begin calls must stay paired with the End calls below: this table is closed by
			// EndTable and the user control by EndUserControl.
			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(WebLayout.BeginTableRow());
				sb.Append(WebLayout.BeginTableCell());
				sb.Append(
					WebLayout.Button(
						action.GetControlNameFromId("ActionControl"),
						"LanviRaButton_ActionInGroup",
						action.Caption,
						action.GetEventNameFromId("Event")));
				sb.Append(WebLayout.EndTableCell());
				sb.Append(WebLayout.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndUserControl());
			return sb.ToString();
		}

		/// <summary>
		/// Return the AbstractWebForm when the ActionGroup is inside Grid.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			// Concatenates each child's in-grid markup with no wrapper. The grouping is done at
			// run time through the collection built in Initialize.
			StringBuilder sb = new StringBuilder();

			foreach (var action in GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Emits code only under the WebForm generator, delegating to each child action. Under
		/// WebPanel nothing is appended.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm)
			{
				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					action.AppendColumnHeaderInitialization(sb);
				}
			}
		}

		/// <summary>
		/// Under WebPanel, the group is a single combo column, so the row class is set on the
		/// combo. When rowClass is empty an explicit empty string is assigned rather than leaving
		/// the previous value. Other generators delegate per child action.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			switch ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator)
			{
				case WebFormGenerators_Enum.WebPanel:
					if (!string.IsNullOrEmpty(rowClass))
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
					}
					else
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
					}
					break;

				default:
					foreach (ActionNode action in GetChildrenByType<ActionNode>())
					{
						action.AppendConditionalCellClassCode(sb, rowClass);
					}
					break;
			}
		}

		/// <summary>
		/// Only for the WebForm generator outside grid columns; otherwise it returns null. The user
		/// control is shown when any child button is visible. For children A and B, the first line
		/// reads "If &lt;A control&gt;.Visible = True or &lt;B control&gt;.Visible = True".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm
				&& !this.IsInsideParentType<GridColumnsNode>())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// "Event" and "ClickEvent" share one body, and at most one of them produces code.
		/// ClickEvent is generated when ExecuteComboActionOnClick is on; Event (the image click) is
		/// generated when it is off. Null is returned under the WebForm generator or when a parent
		/// ActionsNode handles invocation. Any other method id throws.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					{
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm)
						{
							return null;
						}

						WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

						if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInvocation)
						{
							return null;
						}
						if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
						{
							return null;
						}
						if (method.InternalId == "Event" && settings.ExecuteComboActionOnClick)
						{
							return null;
						}

						StringBuilder sb1 = new StringBuilder();

						// With no child actions the result is an empty string, not null.
						if (GetChildrenByType<ActionNode>().Any() == false)
						{
							return sb1.ToString();
						}

						var iter = this.GetChildrenByType<ActionNode>();

						sb1.AppendLine("Do Case");

						// The empty-value case comes first, so choosing the placeholder item added
						// by AppendClearComboContentsCode shows the message instead of running an
						// action. It is emitted under the same non-empty-Caption condition as that
						// placeholder.
						if (!string.IsNullOrEmpty(this.Caption))
						{
							sb1.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
							sb1.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
						}

						foreach (ActionNode child in iter)
						{
							// Each case matches the child's InternalName, the same key used by
							// AddItem in Initialize. A child named Delete gives "Case &X_Combo =
							// !'Delete'".
							sb1.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + child.InternalName + "'");
							sb1.AppendLine(child.GenerateMainMethodContentForAction());
						}

						sb1.AppendLine("EndCase");
						// Resets the combo to its empty value after dispatch.
						sb1.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");

						return sb1.ToString();
					}
			}
			throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
		}

		/// <summary>
		/// No parameters are generated for any method of this node, and user-added parameters are
		/// not kept.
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
		/// If the ActionGroup is in a Grid, get the Grid that contains the ActionGroup
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			// Three cases lead to a grid: a direct child of grid columns, or a group nested in
			// another group inside grid columns, both resolved through GetParent. The third is any
			// FreeStyleSection ancestor, found by the "ancestor::" selection, whose own grid
			// parent is returned. Otherwise the result is null.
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

				FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

				if (freeStyleSection != null)
				{
					return freeStyleSection.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		/// <summary>
		/// Only children that return SDT load code take an activity-list slot. For each one, an "If
		/// not &amp;ActivityList.Item(n).IsAuthorized" block is written in which the child hides
		/// itself. Example: beforeIndex 3 with two such children checks items 3 and 4, sets
		/// afterIndex to 5 and returns true. If no child contributes, both outputs are empty and
		/// false is returned.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder permitions = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string code = action.GenerateSecuritySDTLoadCode();
				if (code != null)
				{
					sb.Append(code);
					permitions.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList"), afterIndex));
					action.HideAction(permitions);
					permitions.AppendLine("EndIf");
					afterIndex++;
				}
			}
			loadSDT = sb.ToString();
			checkPermission = permitions.ToString();
			return (afterIndex != beforeIndex);
		}

		/// <summary>
		/// Load and Refresh produce WebPanel combo code, Initialize produces WebForm code, and any
		/// other event type throws. A group inside grid columns or a FreeStyleSection must be
		/// initialized in Load; any other group must be initialized in Refresh. Calling it with the
		/// wrong event throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}
				else if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				// No code is produced when a parent ActionsNode handles initialization, or when an
				// ActionsNode parent belongs to a grid.
				if (this.Parent is ActionsNode
					&& ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}

				if (this.Parent is ActionsNode
					&& this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel)
				{
					StringBuilder sb = new StringBuilder();

					//InsertGridColumnActionImage
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
					}

					AppendClearComboContentsCode(tabs, sb);

					// The foreach casts every child to ActionNode. Items are added unconditionally
					// here and pruned by condition further down.
					foreach (ActionNode child in this.Children)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + child.InternalName + "', !'" + child.Caption + "')");
					}

					// flag makes the activity list be created only once, before the first child
					// that returns security code. cell advances only for such children, and the
					// LoadSDT and CheckSecurity calls share the same index. Example: three
					// children where only the first and third return code get cells 1 and 2.
					bool flag = true;
					int cell = 1;
					StringBuilder activityList = new StringBuilder();
					foreach (IInitialize child in this.Children)
					{
						string init = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", cell);
						if (string.IsNullOrEmpty(init) == false)
						{
							if (flag)
							{
								flag = false;
								sb.AppendLine("&" + (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
							}
							sb.AppendLine(init);
							activityList.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", cell++));
						}
					}
					// The authorization call runs once, after all items are loaded and before the
					// per-item checks gathered in activityList.
					if (flag == false)
					{
						sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(activityList.ToString());
					}

					foreach (ActionNode child in this.Children)
					{
						// A child whose condition evaluates false at run time has its item removed
						// from the combo.
						if (child.Condition != null && !string.IsNullOrEmpty(child.Condition.Data))
						{
							sb.AppendLine("If not (" + child.Condition.Data + ")");
							sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + child.InternalName + "')");
							sb.AppendLine("EndIf");
						}
					}

					return sb.ToString();
				}
				return string.Empty;
			}
			else if (event_type == Event_Type.Initialize)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm)
				{
					StringBuilder sb = new StringBuilder();

					// In a grid, the first action group (position 1) creates the shared group
					// collection. Every group then adds an item carrying its caption and the
					// position-based column class.
					if (this.IsInsideParentType<GridColumnsNode>())
					{
						GridColumnsNode gridColumn = this.GetParent<GridColumnsNode>();
						//The first action group included in the grid, create the T_ActionGroups.
						if (GetActionGroupPositionInGrid() == 1)
						{
							sb.AppendLine("&" + gridColumn.GetVariableNameFromId("InGridActionGroups") + " = new()");
						}
						sb.AppendLine("&" + gridColumn.GetVariableNameFromId("InGridActionGroupsItem") + " = new()");
						sb.AppendLine("&" + gridColumn.GetVariableNameFromId("InGridActionGroupsItem") + ".Caption = \"" + Caption + "\"");
						sb.AppendLine("&" + gridColumn.GetVariableNameFromId("InGridActionGroupsItem") + ".Class = \"" + GetGridActionColumnClass() + "\"");

						sb.AppendLine("&" + gridColumn.GetVariableNameFromId("InGridActionGroups") + ".Add(&" + gridColumn.GetVariableNameFromId("InGridActionGroupsItem") + ")");

					}
					else
					{
						// Outside a grid, every child button starts visible. The UpdateVisibility
						// subroutine then hides the whole control when none stays visible.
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
			throw new Exception.WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}

		/// <summary>
		/// If the Action is in a Grid, retun the Position of the Action in the Grid. That is used to get the Class of the Action in the Grid.
		/// Since all Actions of the Grid are in T_ActionGRoup, only the first Action can be defined with the class "ActionsGroups" (left ActionGroup) or,"ActionsGroups ActionsGroups_RightGroup" (right ActionGroup)
		/// The rest of Actions are left as is.
		/// </summary>
		/// <returns>1 if it's the first Action in the Grid, else any other number</returns>
		private int GetActionGroupPositionInGrid()
		{
			// The 1-based position among the parent's ActionGroupNode children, so the first group
			// yields 1. It feeds both the column class and the collection creation in Initialize.
			return ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		/// <summary>
		/// Does nothing outside the WebPanel generator. The placeholder item uses the empty key
		/// that the dispatch case tests. With Caption "Actions" and start/end captions enabled, it
		/// emits AddItem(!'', K2BSymbols.ComboActionStartCaption + 'Actions' +
		/// K2BSymbols.ComboActionEndCaption).
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return;
			}
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (!string.IsNullOrEmpty(Caption))
			{
				if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				}
			}
		}

		/// <summary>
		/// Region and Position split groups under an ActionsNode by whether that ActionsNode
		/// belongs to a grid. NoSkip applies only outside ActionsNode and grid columns. Every other
		/// property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
				return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
			else if (propertyName == "Position")
				return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
			else if (propertyName == "NoSkip")
				return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
			return true;
		}

		/// <summary>
		/// Both checks look at ancestors at any depth, not only the direct parent. The result
		/// decides whether Initialize accepts Load or Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Under WebForm the test is the user control's visibility; under other generators it is
		/// whether the combo holds any item.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebForm)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}

		/// <summary>
		/// Returns false when the group has no child actions.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}


		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

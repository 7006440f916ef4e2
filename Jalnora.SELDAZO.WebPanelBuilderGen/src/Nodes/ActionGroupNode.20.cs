/*
 * Generates the code for a designer node that groups child action nodes into one selector. It
 * declares a text combo variable, plus a bitmap variable when the node sits in grid columns. The
 * classic generator gets combo or grid-column markup, while the responsive generator gets a user
 * control with one button per child. Most members branch on the root WebFormNode's generator
 * (ClassicWebFormTemplate or ResponsiveTemplate) and on whether the parent is a GridColumnsNode or
 * an ActionsNode. The ExecuteComboActionOnClick setting decides whether the combo's Click event or
 * a separate image's event runs the chosen action. In classic mode, Initialize fills the combo
 * with the children's items, AppendClearComboContentsCode adds an empty-valued placeholder, and
 * GetMethod dispatches on the selected value, including the empty placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Colors;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Names of the declared methods, controls and variables are templates expanded with the node's
	/// InternalName; "ClickEvent" and "Event" are produced by GetMethod, and "UpdateVisibility" by
	/// GenerateUpdateVisibilitySubroutineCode.
	/// </summary>
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.Exclusive, "ActionGroupContents_{InternalName}", true)]
	[ControlDef("ActionGroupUC", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.Exclusive, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.Exclusive, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	public class ActionGroupNode : NoSkipAction,
											IVariablesGenerator,
											IWebFormAction,
											IWebFormGenerator,
											IAbstractWebFormGenerator,
											IMethodsGenerator,
											IInitialize,
											IBaseDesignerNode,
											INodeGetDefaultValue,
											INodeIsVisibleProperty,
											INodeGetValues,
											IStandardGridActionGroupColumn,
											IStandardGridColumn
	{
		#region constructors
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) { }
		#endregion

		#region INodePropertiesContainer

		// The default comes from GetDefaultValue (ComboSelectorCaption setting). An empty caption
		// means no placeholder item is added to the combo and no "please select" case is generated
		// in GetMethod.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			set { SetPropertyValue("Caption", value); }
			get { return GetPropertyValue<string>("Caption"); }
		}

		// Shown by the generated event code when the empty-valued placeholder item is selected;
		// only used when Caption is non-empty.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}

		// IsVisibleProperty shows this only when the parent is an ActionsNode that is not directly
		// under a grid.
		[NodePropertyDefinition]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// Allowed values come from GetValues, and IsVisibleProperty shows this only when the
		// parent is an ActionsNode under a BaseGridNode.
		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		// For "Position", returns the action regions of the layout object that matches the root's
		// generator, using each region name as both value and display text; any other property
		// yields an empty sequence.
		public IEnumerable<ValuesItem> GetValues(String propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode root = base.FormDesignerPart.RootElement as WebFormNode;
				if (root.WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
					layout = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, base.FormDesignerPart.Model);
				else
					layout = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, base.FormDesignerPart.Model);
				return from s in layout.AvailableActionsRegions
					   select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		// Resolves defaults only for Caption and PleaseSelectItemMessage, both from the designer
		// settings; any other property name throws rather than returning false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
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
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

	#endregion

		#region IWebFormAction Members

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

		// The combo variable is always produced; the bitmap "Action" variable only exists when the
		// node is placed in grid columns, where it shows the selector image per row.
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");
			if (this.Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		#endregion

		#region IWebFormGenerator Members

		// Classic markup. Inside a grid, the combo becomes a column sized by ComboSelectorWidth.
		// When ExecuteComboActionOnClick is off, a second image column bound to the "Event" method
		// is added. Outside a grid, the combo is emitted as a plain variable, followed by an image
		// control wired to "Event" when that setting is off.
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> characteristics;
			if (this.Parent is GridColumnsNode)
			{
				characteristics = new Dictionary<string, object>();
				characteristics["ColTitleExpression"] = string.Empty;
				characteristics["ColAutoResize"] = false;
				characteristics["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, characteristics));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					characteristics = new Dictionary<string, object>();
					characteristics["ColTitleExpression"] = string.Empty;
					characteristics["ColAutoResize"] = false;
					characteristics["eventGX"] = GetEventNameFromId("Event");
					characteristics["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					characteristics["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, characteristics));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					characteristics = new Dictionary<string, object>();
					// The alt characteristic is added only for a non-empty tooltip, so an empty
					// setting leaves it out entirely.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						characteristics.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, characteristics));
				}
			}
			return sb.ToString();
		}

		// Responsive markup: in grid columns each child renders itself, otherwise the children are
		// wrapped in an action group user control.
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

		// Builds the K2BT_ActionGroup user control with HeaderCaption taken from Caption, and a
		// Contents slot holding one table row per child ActionNode. Each row has a button that
		// fires that child's own event.
		private String GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<String, Object> characteristics = new Dictionary<string, object>();
			characteristics.Add("HeaderCaption", Caption);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", characteristics));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
			{
				sb.Append(WebLayout.BeginTableRow());
				sb.Append(WebLayout.BeginTableCell());
				sb.Append(WebLayout.Button(actionNode.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", actionNode.Caption, actionNode.GetEventNameFromId("Event")));
				sb.Append(WebLayout.EndTableCell());
				sb.Append(WebLayout.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndUserControl());
			return sb.ToString();
		}

		// Concatenates each child's grid markup in child order; no wrapper control is emitted in
		// grids.
		private String GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
			{
				sb.Append(actionNode.GenerateActionInGrid());
			}
			return sb.ToString();
		}

		// Only the responsive generator delegates header initialization to the children; the
		// classic generator adds nothing here.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
			{
				foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
				{
					actionNode.AppendColumnHeaderInitialization(sb);
				}
			}
		}

		// Classic mode sets the class on the single combo column, so rowClass "Odd" yields
		// &<combo>.ColumnClass = "Odd", and a null or empty rowClass yields an empty class string.
		// Responsive mode has no combo column, so each child styles its own cell.
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ClassicWebFormTemplate)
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
				foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
				{
					actionNode.AppendConditionalCellClassCode(sb, rowClass);
				}
			}
		}

		// Only in responsive mode outside grid columns: the group's user control is shown if any
		// child's action control is visible, and hidden otherwise. For children A and B the test
		// reads "If A.Visible = True or B.Visible = True". Returns null in every other case.
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			bool isResponsive = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate;

			if (isResponsive && !IsInsideParentType<GridColumnsNode>())
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("If " + string.Join(" or ", base.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		#endregion

		#region IMethodsGenerator Members

		// Throws for any method id other than "Event" or "ClickEvent". Returns null in responsive
		// mode and when a parent ActionsNode handles invocation. Otherwise the
		// ExecuteComboActionOnClick setting picks exactly one of the two: ClickEvent when it is
		// on, Event when it is off.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId != "Event" && methodId != "ClickEvent")
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
			{
				return null;
			}

			WebPanelDesignerSettings wpSettings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
			{
				return null;
			}

			if (method.InternalId == "ClickEvent" && !wpSettings.ExecuteComboActionOnClick)
			{
				return null;
			}

			if (method.InternalId != "ClickEvent" && wpSettings.ExecuteComboActionOnClick)
			{
				return null;
			}

			// The body is a Do Case on the combo's value. The empty value matches the placeholder
			// added by AppendClearComboContentsCode and shows PleaseSelectItemMessage. Each
			// child's InternalName runs that child's main content, and the combo is emptied after
			// dispatch. With no ActionNode children the result is an empty string rather than
			// null.
			StringBuilder sb = new StringBuilder();
			if (GetChildrenByType<ActionNode>().Any())
			{
				sb.AppendLine("Do Case");
				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
					sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
				}
				foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
				{
					sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + actionNode.InternalName + "'");
					sb.AppendLine(actionNode.GenerateMainMethodContentForAction());
				}
				sb.AppendLine("EndCase");
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
			}

			return sb.ToString();
		}

		// The generated events take no parameters, and user-edited parameters are not preserved.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IWebPanelNodeWithTableContainer Members
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		// Finds the grid this group acts on per row. This is either the enclosing grid when the
		// group is in grid columns or nested in another group there, or the grid owning an
		// ancestor FreeStyleSection. Otherwise it is null.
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
				FreeStyleSectionNode parent = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (parent != null)
				{
					return parent.GetParent<BaseGridNode>();
				}
				else
				{
					return null;
				}
			}
		}
		#endregion

		#region IActionInWebForm Members

		// Appends each secured child's SDT load code. For each one it also adds a check on the
		// activity list item at the running index, which hides that child when it is not
		// authorized. With beforeIndex 3 and two secured children, the checks use items 3 and 4,
		// afterIndex becomes 5, and the result is true. Children without load code are skipped and
		// consume no index.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder checkPermissionSB = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
			{
				string action = actionNode.GenerateSecuritySDTLoadCode();
				if (action != null)
				{
					sb.Append(action);
					checkPermissionSB.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
					actionNode.HideAction(checkPermissionSB);
					checkPermissionSB.AppendLine("EndIf");

					afterIndex++;
				}
			}

			loadSDT = sb.ToString();
			checkPermission = checkPermissionSB.ToString();

			return afterIndex != beforeIndex;
		}

		#endregion

		#region IInitializer members

		// Load or Refresh must match IsInitializedInLoadEvent, and a mismatch throws. Nothing is
		// generated when a parent ActionsNode handles initialization or sits under a grid, or when
		// the generator is not classic. The Component event only generates code in responsive
		// mode. Any other event type throws.
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return String.Empty;
				}

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				var rootElement = ((WebFormNode)this.FormDesignerPart.RootElement);
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.ClassicWebFormTemplate)
				{
					StringBuilder sb = new StringBuilder();

					// The per-row selector image is assigned to the bitmap variable once, in Load,
					// and only for the grid case where that variable exists.
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
					}

					// Clearing first means re-running this code rebuilds the list instead of
					// appending to it, and it re-adds the placeholder when Caption is set.
					this.AppendClearComboContentsCode(tabs, sb);

					// Every child is cast to ActionNode here, so a child of another type would
					// throw InvalidCastException.
					foreach (ActionNode actionNode in base.Children)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + actionNode.InternalName + "', !'" + actionNode.Caption + "')");
					}

					// The activity list is created only before the first child that returns load
					// code. The index starts at 1 and advances only after such a child, so its
					// load code and its check share one index. With children A (secured), B (not),
					// C (secured), A uses 1 and C uses 2.
					bool first = true;
					int countUsingActivityList = 1;

					StringBuilder sbCheckSecurity = new StringBuilder();
					foreach (IInitialize childInit in base.Children)
					{
						string childCode = childInit.Initialize(tabs, Event_Type.Refresh, "LoadSDT", countUsingActivityList);
						if (!String.IsNullOrEmpty(childCode))
						{
							if (first)
							{
								first = false;
								sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
							}
							sb.AppendLine(childCode);
							sbCheckSecurity.AppendLine(childInit.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", countUsingActivityList++));
						}
					}

					// The authorization call runs once, after all items are loaded, and the
					// per-child checks follow it because they read IsAuthorized.
					if (!first)
					{
						sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
						sb.Append(sbCheckSecurity);
					}
					
					// Removal by condition happens after the security checks, so an item is
					// removed whenever its child's condition is false, whatever the authorization
					// result.
					foreach (ActionNode actionNode in base.Children)
					{
						if (!string.IsNullOrEmpty(actionNode.GetConditionText()))
						{
							sb.AppendLine("If not (" + actionNode.GetConditionText() + ")");
							sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + actionNode.InternalName + "')");
							sb.AppendLine("EndIf");
						}
					}
					return sb.ToString();
				}
				else
				{
					return String.Empty;
				}

			}
			else if (event_type == Event_Type.Component)
			{
				// In responsive mode outside grid columns, sets the group header and makes every
				// child action visible; UpdateVisibility can later hide the group.
				var rootElement = ((WebFormNode)this.FormDesignerPart.RootElement);

				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
				{
					StringBuilder sb = new StringBuilder();
					if (!this.IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");
						foreach (ActionNode actionNode in base.GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(actionNode.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}
					return sb.ToString();
				}
				else
				{
					return string.Empty;
				}
			}
			else
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
		}

		// The class depends on the 1-based position of this group among its ActionGroupNode
		// siblings, so the second group in the columns gets position 2.
		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}

		private int GetActionGroupPositionInGrid()
		{
			BaseDesignerNode columns = this.Parent;
			return columns.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
		}

		// Classic only. After Clear, a non-empty Caption becomes an item with an empty value,
		// optionally wrapped in the start and end caption symbols. That empty value is what
		// GetMethod's "please select" case matches.
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ClassicWebFormTemplate)
			{
				return;
			}

			sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
			if (string.IsNullOrEmpty(Caption))
			{
				return;
			}

			if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
			}
			else
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
			}
		}
		#endregion

		#region INodeIsVisibleProperty Members

		// Position and Region are mutually exclusive: Position applies inside a grid's
		// ActionsNode, and Region applies to an ActionsNode elsewhere. Every other property is
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
				case "Region":
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				default:
					return true;
			}
		}

		#endregion

		#region Specialized validations

		// Only adds a possible ElementRelativePosition warning to the output; validation itself
		// always succeeds.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		// Groups in grid columns or free-style sections must be filled in Load; all others are
		// filled in Refresh, as enforced by Initialize.
		internal bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		// In classic mode the test is whether the combo has items; when Caption is non-empty, the
		// placeholder counts as an item too.
		public string GetVisibilityCheckCondition()
		{
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveTemplate)
			{
				return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}

		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}

		public String GetCaption()
		{
			return this.Caption;
		}

		// Each child is cast to IStandardGridActionGroupMember, so enumeration throws on a child
		// that does not implement it.
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}


		#endregion
	}
}

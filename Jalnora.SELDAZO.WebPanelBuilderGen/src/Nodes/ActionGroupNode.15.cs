/*
 * Builds the markup and procedural code for a node that groups child action nodes. Outside a grid
 * it is a user control with one button per child action; in a grid it is a combo variable,
 * optionally with an image that triggers the chosen action. Nearly every method branches on two
 * things. One is the web form generator set on the root WebFormNode (GeneXus14 or
 * MultipleDataView); the other is whether the node sits directly under a GridColumnsNode, which
 * switches output to grid columns and per-row code. Each child ActionNode supplies its own control
 * names, captions, event bodies and security code, which this node joins into Do Case blocks,
 * combo item lists and visibility checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The string ids declared here (Action, Combo, Event, UpdateVisibility, ClickEvent,
	/// ActionGroupUC and others) are the keys later passed to GetVariableNameFromId,
	/// GetEventNameFromId and GetControlNameFromId. Each name template embeds {InternalName}, so
	/// two groups in one form get distinct variables, events and controls.
	/// </summary>
	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action")]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'")]
	[MethodDef("UpdateVisibility", MethodType_Enum.UpdateVisibility, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click")]
	[ControlDef("ActionGroupUC", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}")]
	[ControlDef("ActionGroupContents", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}")]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}")]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
	{
		#region Constructor
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
		#endregion
		#region Properties
		/// <summary>
		/// An empty caption changes the generated code: the combo gets no empty-key placeholder
		/// item, and the event code gets no case for an unselected combo.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{

			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		/// <summary>
		/// Written inside a msg call when the combo still holds the empty key. It is used only when
		/// Caption is non-empty, and its text is inserted as is between the quotes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}
		/// <summary>
		/// Stored and read through the shared property definition instance rather than through
		/// GetPropertyValue like the other properties.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}
		#endregion
		#region Properties from web form
		/// <summary>
		/// IsVisibleProperty shows this only when the parent is an ActionsNode that is not inside a
		/// grid.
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
		/// Its choices come from GetValues. IsVisibleProperty shows it only when the parent is an
		/// ActionsNode whose own parent is a grid, the opposite case from Region.
		/// </summary>
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Only Position has a value list; any other property name yields an empty sequence. The
		/// regions are read from the cached layout object of the root form, taken from the
		/// responsive layout under GeneXus14 and from the classic layout otherwise. Each region
		/// string serves as both the value and the display text.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject availableActionsRegions = null;
				WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.GeneXus14)
				{
					availableActionsRegions = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					availableActionsRegions = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				return availableActionsRegions.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return new ValuesItem[] { };
		}
		#endregion
		#region Default values
		/// <summary>
		/// Both defaults come from the WebPanelDesignerSettings of the designer part. Any other
		/// property name throws instead of returning false, so a new property with a default
		/// resolver must be added here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
				return true;
			}
			else if (propertyName == "PleaseSelectItemMessage")
			{
				value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IWebFormAction
		/// <summary>
		/// The node's Name serves as the action id.
		/// </summary>
		string IWebFormAction.Id
		{
			get { return Name; }
		}
		bool IWebFormAction.ShouldBeGenerated { get { return true; } }
		#endregion
		#region Variables
		/// <summary>
		/// The Combo character variable is yielded for every placement. The Action variable of type
		/// GX_EFILE is added only under a GridColumnsNode, where it backs the per-row image column
		/// that GetWebForm emits and Initialize fills on Load.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			{
				var variable = new Genexus.Common.Variable(variablesPart);
				variable.Type = Genexus.Common.eDBType.CHARACTER;
				variable.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(variable, "Combo");
			}
			// Ends the iterator, so outside a grid the caller receives only the combo variable.
			if (!(Parent is GridColumnsNode))
				yield break;
			{
				var variable = new Genexus.Common.Variable(variablesPart);
				variable.Type = Genexus.Common.eDBType.GX_EFILE;
				yield return new FormVariable(variable, "Action");
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// In a grid this emits a combo column and, unless actions run on click, an image column.
		/// Outside a grid it emits the combo variable and, unless actions run on click, an image
		/// bound to the Event method.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				var attributes = new Dictionary<string, object>();
				attributes["ColTitleExpression"] = string.Empty;
				attributes["ColAutoResize"] = false;
				attributes["ColWidth"] = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;
				sb.Append(Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, attributes));

				// When selecting an item in the combo runs the action, no trigger column is
				// needed, so only the combo column is returned.
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
					return sb.ToString();

				attributes = new Dictionary<string, object>();
				attributes["ColTitleExpression"] = string.Empty;
				attributes["ColAutoResize"] = false;
				// Binds a click on the image column to the Event method, which GetMethod fills
				// when ExecuteComboActionOnClick is false.
				attributes["eventGX"] = GetEventNameFromId("Event");
				attributes["ColWidth"] = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
				attributes["title"] = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
				sb.Append(Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, attributes));
			}
			else
			{
				sb.Append(Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var image_attributes = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured. The tooltip
					// itself is still passed as the image title even when it is empty.
					if (!string.IsNullOrEmpty((FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip))
						image_attributes.Add("alt", (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip);
					sb.Append(Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.ToString(), (string)GetEventNameFromId("Event"), (string)(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip, image_attributes));
				}
			}

			return sb.ToString();
		}
		/// <summary>
		/// Chooses the abstract layout by placement: one set of per-row actions from the children
		/// inside a grid, or a user control with buttons elsewhere.
		/// </summary>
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

		/// <summary>
		/// Opens the action-group user control with Caption as its header, then a table in its
		/// Contents slot with one row per child ActionNode. Each button uses the child's control
		/// name, caption and event. The table and the control are closed in reverse order of
		/// opening.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			var attributesList = new Dictionary<string, object>();
			attributesList.Add("HeaderCaption", Caption);
			sb.Append(Common.Helpers.WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", attributesList));

			sb.Append(Common.Helpers.WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (var action in GetChildrenByType<ActionNode>())
			{
				sb.Append(Genexus.Common.Helpers.WebLayout.BeginTableRow());
				sb.Append(Genexus.Common.Helpers.WebLayout.BeginTableCell());
				sb.Append(Genexus.Common.Helpers.WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
				sb.Append(Genexus.Common.Helpers.WebLayout.EndTableCell());
				sb.Append(Genexus.Common.Helpers.WebLayout.EndTableRow());
			}

			sb.Append(Common.Helpers.WebLayoutHelper.EndTable());

			sb.Append(Common.Helpers.WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}
		/// <summary>
		/// Concatenates each child's in-grid output in child order and adds nothing of its own.
		/// </summary>
		string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ActionNode child in GetChildrenByType<ActionNode>())
			{
				sb.Append(child.GenerateActionInGrid());

			}

			return sb.ToString();
		}

		/// <summary>
		/// Only the GeneXus14 generator forwards header setup to the children; other generators
		/// emit nothing here.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus14)
				foreach (ActionNode child in GetChildrenByType<ActionNode>())
					child.AppendColumnHeaderInitialization(sb);
		}

		/// <summary>
		/// Except under MultipleDataView, each child writes its own cell class code. Under
		/// MultipleDataView only the combo column gets the class. For example, rowClass "Odd"
		/// produces `&amp;&lt;combo&gt;.ColumnClass = "Odd"`, and a null or empty rowClass produces
		/// an empty string literal.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MultipleDataView)
			{
				foreach (ActionNode child in GetChildrenByType<ActionNode>())
				{
					child.AppendConditionalCellClassCode(sb, rowClass);
				}
			}
			else if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
		}
		/// <summary>
		/// Returns null unless the generator is GeneXus14 and the node is outside any grid column.
		/// Otherwise the user control is shown when any child control is visible. For example,
		/// children A and B give "If A.Visible = True or B.Visible = True", with the control names
		/// joined by " or ".
		/// </summary>
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus14) || IsInsideParentType<GridColumnsNode>())
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("If " + string.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
			{
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");

				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
			}
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		/// <summary>
		/// Event and ClickEvent share one body, and at most one of them gets code. Both return null
		/// under GeneXus14 and when the parent ActionsNode handles invocation itself.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					{
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus14)
							return null;
						WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
						if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
							return null;
						bool isClickEvent = method.InternalId == "ClickEvent";
						// This keeps exactly one trigger. With ExecuteComboActionOnClick true,
						// ClickEvent passes and Event returns null; with it false, the reverse.
						if (settings.ExecuteComboActionOnClick != isClickEvent)
							return null;
						StringBuilder sb = new StringBuilder();

						// With no child actions the method returns an empty string rather than
						// null.
						if (GetChildrenByType<ActionNode>().Any())
						{
							sb.AppendLine("Do Case");
							// This matches the empty-key placeholder that
							// AppendClearComboContentsCode adds only when Caption is non-empty.
							// Choosing the placeholder shows PleaseSelectItemMessage instead of
							// running an action.
							if (!string.IsNullOrEmpty(Caption))
							{
								sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
								sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
							}
							foreach (ActionNode child in GetChildrenByType<ActionNode>())
							{
								// Each case is keyed by the child's InternalName, the same key
								// used with AddItem and RemoveItem in Initialize.
								sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + child.InternalName + "'");

								sb.AppendLine(child.GenerateMainMethodContentForAction());
							}
							sb.AppendLine("EndCase");
							// Resets the combo to its empty key after the selected action's code
							// runs.
							sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
						}

						return sb.ToString();
					}
				// Any other method id declared on the class has no implementation here and throws.
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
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
		#region other methods
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}
		/// <summary>
		/// A node directly in grid columns, or under a group that is in grid columns, belongs to
		/// the nearest BaseGridNode. Otherwise the grid is found through an enclosing free-style
		/// section, and null is returned when there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				FreeStyleSectionNode freeStyleSection;
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();
				if ((Parent is ActionGroupNode) && (Parent.Parent is GridColumnsNode))
					return GetParent<BaseGridNode>();
				freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSection == null)
					return null;
				return freeStyleSection.GetParent<BaseGridNode>();
			}
		}
		/// <summary>
		/// afterIndex starts at beforeIndex and advances once for each child that yields SDT load
		/// code. Each such child gets an "If not ...Item(n).IsAuthorized" block wrapping its hide
		/// code. For example, beforeIndex 3 with two secured children checks items 3 and 4, sets
		/// afterIndex to 5 and returns true.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder loadSDTSb = new StringBuilder();
			StringBuilder checkPermissionSb = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string sdtName = action.GenerateSecuritySDTLoadCode();
				if (sdtName != null)
				{
					loadSDTSb.Append(sdtName);

					checkPermissionSb.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));

					action.HideAction(checkPermissionSb);

					checkPermissionSb.AppendLine("EndIf");
					afterIndex++;
				}
			}
			loadSDT = loadSDTSb.ToString();
			checkPermission = checkPermissionSb.ToString();
			return afterIndex != beforeIndex;
		}
		/// <summary>
		/// Generates the code to initialize the action group (combo items and security checks)
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// For Refresh and Load, the event must match the placement: nodes inside grid columns
			// or free-style sections must be initialized in Load, all others in Refresh, and a
			// mismatch throws. Code is produced only under MultipleDataView and only when no
			// enclosing ActionsNode handles initialization and the node is not in a grid's
			// ActionsNode.
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MultipleDataView)
				{
					StringBuilder sb = new StringBuilder();
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						// On Load in a grid row, the per-row Action image is loaded from the
						// configured selector image.
						sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.GetName(this.Model) + ")");
					}
					// Rebuilds the combo from scratch: cleared, the optional placeholder added,
					// then one item per child.
					AppendClearComboContentsCode(tabs, sb);
					foreach (ActionNode child in this.Children)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + child.InternalName + "', !'" + child.Caption + "')");
					}
					// The activity list is created only once, just before the first child that
					// returns load code. The index i starts at 1 and advances only for such
					// children, so each check targets its own entry. For example, with children A
					// (no code), B and C, B uses 1 and C uses 2.
					bool authorization = true;
					int i = 1;
					StringBuilder checkcode = new StringBuilder();
					foreach (IInitialize child in this.Children)
					{
						string code = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
						if (!string.IsNullOrEmpty(code))
						{
							if (authorization)
							{
								authorization = false;
								sb.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + " = new SELDAZOActivityList()");
							}
							sb.AppendLine(code);
							checkcode.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
						}
					}
					// The authorization call runs after all load code and before the per-child
					// checks, which read its results.
					if (!authorization)
					{
						sb.AppendLine(string.Format("SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")));
						sb.Append(checkcode);
					}
					// Items whose child has a condition are removed when the condition is false,
					// after the security checks have run.
					foreach (ActionNode child in this.Children)
					{
						if (!string.IsNullOrEmpty(child.GetConditionText()))
						{
							sb.AppendLine("If not (" + child.GetConditionText() + ")");
							sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + child.InternalName + "')");
							sb.AppendLine("EndIf");
						}

					}
					return sb.ToString();
				}
				else
					return string.Empty;
			}
			else if (event_type == Event_Type.Execute)
			{
				// On Execute, only GeneXus14 outside grid columns emits code. It sets the control
				// header to Caption, inserted as is, and marks each child control visible; the
				// UpdateVisibility subroutine then derives the group's own visibility from them.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus14)
				{
					StringBuilder sb = new StringBuilder();
					if (!IsInsideParentType<GridColumnsNode>())
					{
						// Button caption update
						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");

						// Button visibility update
						foreach (ActionNode node in GetChildrenByType<ActionNode>())
							sb.AppendLine(node.GetControlNameFromId("ActionControl") + ".Visible = True");
					}
					return sb.ToString();
				}
				else
					return string.Empty;
			}
			// Reached for any event type other than Refresh, Load or Execute.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}
		internal string GetGridActionColumnClass()
		{
			return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
		}
		/// <summary>
		/// Gives a 1-based position among the ActionGroupNode siblings under the same parent. For
		/// example, the second group in a grid yields 2, which selects its column class.
		/// </summary>
		private int GetActionGroupPositionInGrid()
		{
			List<ActionGroupNode> actionGroupsInGrid = ((BaseDesignerNode)Parent).GetChildrenByType<ActionGroupNode>().ToList<ActionGroupNode>();
			int positionInGrid = actionGroupsInGrid.IndexOf(this);
			return 1 + positionInGrid;
		}
		/// <summary>
		/// Emits nothing except under MultipleDataView. The placeholder item has the empty key that
		/// GetMethod tests for, and its caption is optionally wrapped in the start and end symbols
		/// from the settings.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MultipleDataView)
				return;

			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

			if (string.IsNullOrEmpty(Caption))
				return;

			if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
			else
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
		}
		/// <summary>
		/// Region and Position are never visible together; both are hidden unless the parent is an
		/// ActionsNode. All other properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (!(Parent is ActionsNode)) return false;
				return !(Parent.Parent is BaseGridNode);
			}
			if (propertyName == "Position")
			{
				if (!(Parent is ActionsNode)) return false;
				return Parent.Parent is BaseGridNode;
			}
			return true;

		}
		/// <summary>
		/// Only adds a possible warning about the relative position property and never fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}
		/// <summary>
		/// This decides whether Initialize accepts Load or Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}
		/// <summary>
		/// Under GeneXus14 the group counts as visible when its user control is visible; otherwise
		/// it counts as visible when the combo holds at least one item.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus14)
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			else
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}
		/// <summary>
		/// True if any child action has conditional visibility.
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
		/// Every child is exposed as a group member, in child order.
		/// </summary>
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			return Children.Cast<IStandardGridActionGroupMember>();
		}
		#endregion
	}
}

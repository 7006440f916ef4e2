/*
 * Holds a set of action children and turns them into generated form markup and event code, in a
 * mode picked by the Render property. In Default mode the actions are laid out in left and right
 * table cells, both for the abstract web form and for the HTML form. In gxui mode the node
 * declares three toolbar variables and emits one toolbar control bound to the ToolbarOptions
 * variable. It also emits LoadOptions code that fills that variable, with optional per-action
 * security checks, and ExecuteAction code that dispatches on the pressed button id. When the node
 * sits in a layout slot, the ApplyTransformation methods replace the slot's content and rename its
 * container, and for grid-owned nodes the parent grid's enabled export generators join the action
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using System.Linq;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Readonly, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Readonly, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Readonly, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Readonly, "{InternalName}_Toolbar", false)]
	[MethodDef("ExecuteAction", MethodType_Enum.OnRefresh, MethodVisibilityType_Enum.Public, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_LoadOptions({InternalName})'", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode {
		// Cached parent grid; it stays null until ParentGridNode is first read while Parent is a
		// GridNode.
		private GridNode _parentGridNode;

		// The getter fills the cache from Parent on demand, so assigning null through the setter
		// only makes the next read derive it again. When Parent is not a GridNode and nothing was
		// assigned, the result is null, which GetEnabledStandardActions treats as having no
		// standard actions.
		internal GridNode ParentGridNode {
			get {
				if (_parentGridNode == null && Parent is GridNode) {
					_parentGridNode = (GridNode)Parent;
				}

				return _parentGridNode;
			}
			set {
				_parentGridNode = value;
			}
		}
		// Re-queried on each read and never null, so the null check in HasActionWithPosition never
		// takes its else branch.
		public IEnumerable<ActionNode> Actions {
			get {
				return GetChildrenByType<ActionNode>();
			}
		}

		// Chooses between the table-based output and the gxui toolbar output in GetWebForm,
		// GetVariables, Initialize and the two method generators. IsVisibleProperty decides
		// whether it appears in the designer.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("")]
		public RenderEnum Render {
			get {
				return GetPropertyValue<RenderEnum>("Render");
			}
			set {
				SetPropertyValue("Render", value);
			}
		}
		// Must equal the InternalName of a LayoutDefinitionActionsNode in the layout definition;
		// the transformation and class lookup methods find their slot by this string.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public String LayoutSlotName {
			get {
				return GetPropertyValue<String>("LayoutSlotName");
			}
			set {
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		// Render is shown only when the root element's web form generator is not CrossPlatform_v1.
		// Any other property name throws, so every property routed to this resolver must get its
		// own branch here.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			if (propertyName == nameof(Render)) {
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.CrossPlatform_v1);
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		// Only a Create event in gxui mode produces code, a single Do of the LoadOptions event, so
		// the toolbar SDT is filled when the form starts. Every other event and mode returns an
		// empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index) {
			StringBuilder sb = new StringBuilder();

			switch (event_type) {
				case Event_Type.Create:
					if (Render == RenderEnum.gxui) {
						sb.AppendLine("Do " + base.GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.Delete:
				case Event_Type.Duplicate:
				default:
					break;
			}

			return sb.ToString();
		}

		// Lazy iterator that yields nothing unless Render is gxui. Its three names match the
		// VariableDef attributes on the class: ToolbarOptions is typed gxuiToolbar, while
		// ToolbarOption and MenuOption are both typed gxuiToolbarItem. The code in
		// addActionToLoadEvent and GenerateLoadOptionsCode writes to these variables.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart) {
			WebPanel webPanel = varPart.KBObject as WebPanel;
			if (Render == RenderEnum.gxui) {
				Jalnora.Genexus.Common.Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}

		// Returns an empty string when the node has no children. Otherwise it returns one
		// responsive table with a single row, whose left-region cell is written before its
		// right-region cell.
		public string GetAbstractWebForm(WebFormPart webFormPart) {
			StringBuilder sbTable = new StringBuilder();

			if (this.Children.Any()) {
				sbTable.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sbTable.Append(WebLayoutHelper.BeginTableRow());
				this.AddActionsByRegion("ActionsContainerTableLeft", ref sbTable, webFormPart, Region_Enum.Left);
				this.AddActionsByRegion("ActionsContainerTableRight", ref sbTable, webFormPart, Region_Enum.Right);
				sbTable.Append(WebLayoutHelper.EndTableRow());
				sbTable.Append(WebLayoutHelper.EndTable());
			}
			return sbTable.ToString();
		}

		// Writes one outer cell holding a flex table with one inner cell per action in the given
		// region, or writes nothing when the region is empty. Right-region actions get the right
		// container style; every other region value gets the left one.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region) {
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(action => (action as IWebFormAction).Region == region);
			string style = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
			if (actions.Count() > 0) {
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId(tableConstant), style, FlexClassThemeStyle.AlignItems_Enum.Middle));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions.OfType<IWebFormAction>()) {
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// Checks if there is an action with the specified position attribute
		/// </summary>
		/// <param name="region"></param>
		/// <returns></returns>
		public bool HasActionWithPosition(string region) {
			// Matches Position by exact string comparison and is true as soon as one direct
			// ActionNode matches.
			if (this.Actions != null) {
				return this.Actions.FirstOrDefault(action => action.Position == region) != null;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns all the editor's actions (both, those configured in the designer and the ones created implicity by GxGrid)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions() {
			// Merges designer-configured actions with the grid's enabled export actions; Union
			// also drops entries that compare equal.
			IEnumerable<IWebFormAction> allActions = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

			// Add implicitly created actions (grid export)
			if (this.GetEnabledStandardActions() != null) {
				allActions = allActions.Union(this.GetEnabledStandardActions());
			}

			return allActions;
		}

		/// <summary>
		/// Retrieves all the actions whose Position attribute matches the one specified in the parameter
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position) {
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <summary>
		/// Retrieves the implicitly created actions for the grid (export buttons)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetEnabledStandardActions() {
			// Null, not an empty sequence, signals "no grid", and callers must check for it.
			GridNode parentGridNode = this.ParentGridNode;
			if (parentGridNode == null)
				return null;

			// Only export generators whose ShouldBeGenerated is true count as actions.
			return parentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		/// <summary>
		/// Retrieves the actions with invalid Position attributes
		/// </summary>
		/// <param name="layoutObject"></param>
		/// <returns></returns>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject) {
			// An action is an orphan when its Position is missing from the layout's
			// AvailableActionsRegions, for example a Position of "Top" in a layout offering only
			// the two grid-associated regions.
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		/// <summary>
		/// Abstract web form for grid associateds actions
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <param name="position"></param>
		/// <param name="controlName"></param>
		/// <param name="actionTableClass"></param>
		/// <param name="cellClass"></param>
		/// <param name="layoutObject"></param>
		/// <returns></returns>
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject) {
			StringBuilder sb;
			// Only actions marked ShouldBeGenerated are taken from the matching position.
			IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
			// The left grid-associated slot also collects orphan actions, so an action with an
			// unknown Position still appears on the form instead of being lost.
			if (position == "Grid-Associated (Left)") {
				actions = actions.Concat(GetOrphanActions(layoutObject));
			}

			if (actions.Any()) {
				sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Middle));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions) {
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Adds the actions to form as HTML code
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
			StringBuilder result = new StringBuilder();
			RenderEnum _render = this.Render;

			if (_render == RenderEnum.Default) {
				result.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				result.Append("<TR>");
				result.Append("<TD>");

				// Each child is cast to IWebFormAction, so every child of this node must implement
				// it.
				foreach (IWebFormAction action in this.Children) {
					if (action.Region == Region_Enum.Left)
						result.Append(action.GetWebForm(webFormPart));
				}

				result.Append("</TD>");

				// Align buttons to the right
				result.Append("<TD align=\"right\">");

				foreach (IWebFormAction action in this.Children) {
					if (action.Region != Region_Enum.Right)
						continue; // skip as it is already rendered

					result.Append(action.GetWebForm(webFormPart));
				}

				result.Append("</TD>");
				result.Append("</TR>");
				result.Append(WebForm.EndTable());
			} else if (_render == RenderEnum.gxui) {
				result.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return result.ToString();
		}

		/// <summary>
		/// Gets a string of gxUI toolbar properties
		/// </summary>
		/// <returns></returns>
		private string getGxUIToolbarPropertiesString() {
			StringBuilder result = new StringBuilder();

			result.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			// The ampersand is escaped as &amp; because this string is parsed as XML later. The
			// value is a variable reference, written as &Name in the generated source.
			result.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			result.Append("Width=\"100%\" ");

			return result.ToString();
		}

		// Runs only when there is at least one ActionNode child. The abstract form is parsed as
		// XML and only the inner XML of its root element is kept, so the markup from
		// GetAbstractWebForm must be well-formed. Each layout node matched by the slot's XPath
		// gets its id renamed to this node's responsive table and its content replaced by that
		// markup.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode) {
			if (this.GetChildrenByType<ActionNode>().Any()) {
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				string html = doc.DocumentElement.InnerXml;

				// A LayoutDefinitionActionsNode named LayoutSlotName must exist, since its XPath
				// expression is read right after the lookup.
				LayoutDefinitionActionsNode layoutActionNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

				foreach (XmlNode formNode in xml.SelectNodes(layoutActionNode.AttributesTableXpathSearchExpression)) {
					WebLayoutHelper.SetProperty(formNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					formNode.InnerXml = html;
				}
			}
		}

		// HTML-form counterpart of ApplyTransformation. It parses GetWebForm's output, sets
		// controlName instead of id, and uses the slot's HTML XPath expression. The same slot-name
		// precondition applies.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode) {
			if (this.GetChildrenByType<ActionNode>().Any()) {
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				string html = doc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutActionsName = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in htmlForm.SelectNodes(layoutActionsName.AttributesTableHTMLXpathSearchExpression)) {
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = html;
				}
			}
		}

		// Registers a rename in controlNameMap from the layout slot's AttributesTable control to
		// this node's responsive table, matching the id written in ApplyTransformation. The
		// matching slot must exist.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap) {
			LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
			controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Appends the gxui statements for one action to sbLoadUserControlSDT, and any security
		// loading code to securityChecksb. A secured action is wrapped in an If on the
		// ActivityList item at nextSecurityActivityIndexBefore and advances the index by one; an
		// unsecured action returns the index unchanged. For example, actions A (secured), B
		// (unsecured) and C (secured), starting at 1, check items 1 and 3 is wrong: A checks item
		// 1, C checks item 2, and the final index is 3.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter) {
			string securityCheck = ac.GenerateSecuritySDTLoadCode();
			bool hasSecurityCheck = securityCheck != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasSecurityCheck) {
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securityCheck);
				// ActivityList belongs to the root element, so all action nodes on the form share
				// one list and must agree on index order.
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter++;
			}

			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
			// The Id is the action's InternalName, which GenerateExecuteActionCode compares with
			// ButtonPressedId, so the two must stay in step.
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
			// Only image-type actions get an icon, resolved to the image's link through the form's
			// model.
			if (ac.Type == ActionTypeEnum.Image) {
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
			}

			// True adds the item straight to the toolbar's Buttons. False adds it to the current
			// MenuOption, which the caller must have created first.
			if (addToMainMenu) {
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			} else {
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}

			if (hasSecurityCheck) {
				sbLoadUserControlSDT.AppendLine("EndIf");
			}
		}

		// Only gxui mode produces code, which is a Do Case with one Case per Action element found
		// by the .//Action search. The case test compares the toolbar's ButtonPressedId with the
		// action's InternalName, and the body is that action's main method content. Any other mode
		// returns null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode() {
			StringBuilder buttonsPressedCaseLogic;
			// generate onclick_code (only for gxui)
			if (this.Render == ActionsNode.RenderEnum.gxui) {
				buttonsPressedCaseLogic = new StringBuilder();
				buttonsPressedCaseLogic.AppendLine("Do Case");

				foreach (ActionNode action in this.SelectElements<ActionNode>(".//Action")) {
					buttonsPressedCaseLogic.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + action.InternalName + "\"");
					buttonsPressedCaseLogic.Append(action.GenerateMainMethodContentForAction());
					buttonsPressedCaseLogic.AppendLine();
				}

				buttonsPressedCaseLogic.AppendLine("Endcase");

				return buttonsPressedCaseLogic.ToString();
			}

			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode() {
			StringBuilder result, toolbarOptionStatements;
			// The security index starts at 1, the first ActivityList item, and is threaded through
			// both loops so top-level and grouped actions share one sequence.
			int securityIndexBefore = 1, securityIndexAfter;

			if (this.Render != RenderEnum.Default) {
				result = new StringBuilder();

				toolbarOptionStatements = new StringBuilder();
				toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>()) {
					addActionToLoadEvent(ac, result, toolbarOptionStatements, "", securityIndexBefore, true, out securityIndexAfter);
					securityIndexBefore = securityIndexAfter;
				}

				// Each group reuses the MenuOption variable: it is rebuilt, filled with the
				// group's actions, and added to the toolbar only if it ended up with at least one
				// item. A group whose actions are all unauthorized therefore does not appear.
				foreach (ActionGroupNode actionGroup in this.GetChildrenByType<ActionGroupNode>()) {
					toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");

					toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
					toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
					toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

					foreach (ActionNode ac in actionGroup.GetChildrenByType<ActionNode>()) {
						addActionToLoadEvent(ac, result, toolbarOptionStatements, "", securityIndexBefore, false, out securityIndexAfter);
						securityIndexBefore = securityIndexAfter;
					}
					toolbarOptionStatements.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					toolbarOptionStatements.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
					toolbarOptionStatements.AppendLine("EndIf\n");
				}

				// An index above 1 means at least one action contributed a security check, so the
				// activity list must be authorized before the checks run.
				if (securityIndexBefore > 1) {
					result.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
				}
				result.AppendLine(toolbarOptionStatements.ToString());
				return result.ToString();
			}

			return null;
		}

		// The generated methods take no parameters, and KeepUserParameters returning false keeps
		// any user-edited parameters from being preserved.
		public string GetMethodParameters(MethodDefAttribute method) {
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method) {
			return false;
		}

		// Initialization is taken over in any non-Default mode, and also when the node belongs to
		// a grid.
		public bool HandlesActionInitialization {
			get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
		}

		public bool HandlesActionInvocation {
			get { return this.Render != RenderEnum.Default; }
		}

		// In gxui mode no node-level security code is produced, since LoadOptions already checks
		// each toolbar item. It returns false with empty strings and the index unchanged, so the
		// next node continues from the same ActivityList position. Other modes defer to the base
		// class.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex) {
			if (this.Render == RenderEnum.gxui) {
				loadSDT = string.Empty;

				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			} else {
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		// Toolbar items in gxui mode are rendered with images and tooltips regardless of each
		// action's own settings.
		public bool AlwaysRendersImages {
			get { return (this.Render == RenderEnum.gxui); }
		}
		public bool AlwaysRendersTooltips {
			get { return (this.Render == RenderEnum.gxui); }
		}

		#region IDynamicLayoutContentNode Members

		// Returns the DefaultButtonClass of the layout actions slot named LayoutSlotName. Null is
		// returned when the slot name is empty, the parent is not a LayoutContentNode, or no slot
		// matches.
		internal ClassType GetLayoutDefinedButtonClassValue() {
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return null;

			if (!(this.Parent is LayoutContentNode))
				return null;

			return ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode)?.DefaultButtonClass;
		}

		// Same lookup as the button class, returning the slot's DefaultImageClass.
		internal ClassType GetLayoutDefinedImageClassValue() {
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return null;

			if (!(this.Parent is LayoutContentNode))
				return null;
			return ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode)?.DefaultImageClass;
		}

		// Same lookup as the button class, returning the slot's DefaultTextClass.
		internal ClassType GetLayoutDefinedTextClassValue() {
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return null;

			if (!(this.Parent is LayoutContentNode))
				return null;

			return ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode)?.DefaultTextClass;
		}

		// Same slot lookup, returning the slot's DefaultType boxed as a nullable ActionTypeEnum,
		// or null when any lookup step fails.
		internal object GetDefaultActionType() {
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return null;

			if (!(this.Parent is LayoutContentNode))
				return null;

			LayoutDefinitionActionsNode defActionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
			return defActionNode == null ? (ActionTypeEnum?)null : defActionNode.DefaultType;
		}
		#endregion
		public override int GetHelpPageId() {
			return 19921;
		}
	}
}

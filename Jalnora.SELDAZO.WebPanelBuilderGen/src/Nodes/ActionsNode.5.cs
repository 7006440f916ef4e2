/*
 * Turns a designer node's action children into generated web panel content in one of two render
 * modes. In Default mode the actions become an HTML table, with left-region actions in one cell
 * and right-region actions in a right-aligned cell. In gxui mode the node adds a toolbar user
 * control and three SDT variables, and generates two pieces of code. The first is a LoadOptions
 * subroutine, called on Start, that fills the toolbar data, including security checks. The second
 * is a ButtonPressed event that dispatches on the pressed item's id. A separate abstract/layout
 * path builds a responsive table, injects its contents into the layout slot named by
 * LayoutSlotName and, under a grid, merges in the grid's enabled standard actions, grouping them
 * by position.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here (MenuOption, ToolbarOption, ToolbarOptions, ActionsToolbar, the
	/// container tables, ExecuteAction, LoadOptions) are the keys the GetVariableNameFromId,
	/// GetControlNameFromId and GetEventNameFromId calls below look up, so renaming one here means
	/// renaming every lookup.
	/// </summary>
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu")]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption")]
	[ControlDef("ActionsToolbar", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions")]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionsContainerTableLeft_{InternalName}")]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionsContainerTableRight_{InternalName}")]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ResponsiveTable_ContainerNode_{InternalName}")]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed")]
	[MethodDef("LoadOptions", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'")]
	public class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Cached parent grid; it can be assigned through the setter, or it is filled lazily from
		/// Parent the first time the getter runs.
		/// </summary>
		private GridNode _parentGridNode;

		/// <summary>
		/// Returns this action's parent grid node.
		/// </summary>
		internal GridNode ParentGridNode
		{
			get
			{
				// The cache is filled only when Parent is a GridNode; otherwise the getter keeps
				// returning null, and GetEnabledStandardActions then returns null.
				if (_parentGridNode == null && Parent is GridNode)
				{
					_parentGridNode = (GridNode)Parent;
				}
				return _parentGridNode;
			}
			set
			{
				_parentGridNode = value;
			}
		}

		/// <summary>
		/// Default produces the table-based HTML in GetWebForm; gxui switches on the toolbar
		/// control, its variables, the Start call and both generated methods.
		/// </summary>
		public enum RenderEnum
		{
			Default,
			gxui
		}

		/// <summary>
		/// Gets the action nodes defined by the user.
		/// </summary>
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}


		[NodePropertyDefinitionAttribute()]
		[DefaultValue("Default"), Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("")]
		public RenderEnum Render
		{
			get
			{
				return GetPropertyValue<RenderEnum>("Render");
			}
			set
			{
				this.SetPropertyValue("Render", value);
			}
		}

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The Render property is shown only when the root web form's generator is not Palette.
			if (propertyName == "Render")
			{
				return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Palette);
			}
			// Any other property name routed to this resolver throws, so each property given a
			// BaseDesignerNodeVisibleResolver on this class needs its own branch above.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Gets or sets the layout slot name assign to the node.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[DefaultValue(""), ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				// An empty slot name means the node is not bound to a layout slot, and the
				// selection-support lookups below then return null.
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		#region IInitialize Members

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();

			switch (event_type)
			{
				case Event_Type.Start:
					// Only gxui mode needs its toolbar SDT filled at Start, so the call to the
					// LoadOptions subroutine is emitted only then; every other event type yields
					// an empty string.
					if (Render == RenderEnum.gxui)
					{
						sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					}
					break;
			}

			return sb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// As an iterator this body runs only when the result is enumerated, and it yields
			// nothing in Default mode; in gxui mode it yields three variables, one toolbar and two
			// toolbar items, matching the ids declared on the class.
			if (Render == RenderEnum.gxui)
			{
				Jalnora.Genexus.Common.Variable variable;
				Jalnora.Genexus.Common.Objects.WebPanel wp = varPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
				variable = new Jalnora.Genexus.Common.Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");
				variable = new Jalnora.Genexus.Common.Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");
				variable = new Jalnora.Genexus.Common.Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}

		#endregion

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// With no children the result is an empty string rather than an empty table.
			if (Children.Any())
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Left is appended before Right, so the left-region cell always precedes the
				// right-region cell in the single row.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, Region_Enum region)
		{
			// Filters children by region, for example children with regions Left, Right, Left
			// yield two actions for Left and one for Right.
			IEnumerable<BaseDesignerNode> children = Children.Where(action => ((action as IWebFormAction).Region == region));
			string containerTableClass = string.Empty;
			switch (region)
			{
				case Region_Enum.Left:
					containerTableClass = "LanviRaTableActionsLeftContainer";
					break;
				// Every region other than Left, not only Right, gets the right-container class.
				default:
					containerTableClass = "SELDAZOTableActionsRightContainer";
					break;
			}

			// A region with no actions contributes no cell at all, so a node with only left
			// actions produces a one-cell row.
			if (children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginFlexTable(GetControlNameFromId(tableConstant), containerTableClass, Jalnora.Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum.Stretch));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Each action is wrapped in its own cell with the action-container class, in child
				// order.
				using (IEnumerator<IWebFormAction> it = children.OfType<IWebFormAction>().GetEnumerator())
				{
					while (it.MoveNext())
					{
						IWebFormAction action = it.Current;
						sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
						sb.Append(action.GetAbstractWebForm(webFormPart));
						sb.Append(WebLayoutHelper.EndTableCell());
					}
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// Used to determine if an action with a specific position exists.
		/// </summary>
		/// <param name="region">The name of the action position.</param>
		/// <returns>True if an action with the specified position exists, otherwise false.</returns>
		public bool HasActionWithPosition(string region)
		{
			// Matches only user-defined ActionNode children by exact Position string, not the
			// grid's standard actions; with no match the result is false.
			if (Actions != null)
			{
				var action = Actions.FirstOrDefault(x => x.Position == region);
				return (action != null);
			}
			return false;
		} 

		/// <summary>
		/// Used by WPBs to get this node's children. 
		/// Ensures that the ActionsNode included only the actions that should be shown.
		/// </summary>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Starts from the children that implement IWebFormAction and, under a grid, adds its
			// enabled standard actions; Union drops items that compare equal, so an action present
			// in both sets appears once.
			IEnumerable<IWebFormAction> actions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

			if (GetEnabledStandardActions() != null)
			{
				actions = actions.Union(GetEnabledStandardActions());
			}
			return actions;
		}

		/// <summary>
		/// Used to get actions in a certain action container.
		/// </summary>
		/// <param name="position">The desired position.</param>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			// Exact, case-sensitive string comparison on Position, applied to the merged set from
			// GetAllIWebFormActions.
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <summary>
		/// Returns the standard actions that should be generated.
		/// </summary>
		/// <returns>The enabled ImportExportGenerator instances of the parent grid, or null if there is no parent grid.</returns>
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			// Returns null rather than an empty sequence when there is no grid parent, which is
			// why callers test for null before using the result.
			if (ParentGridNode == null)
				return null;

			return ParentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		/// <summary>
		/// Returns a set of IWebFormActions with a position that is associated with a Grid, 
		/// but arent part of the Layout associated with the Grid. This can ocurr if the user 
		/// changed the layout associated with the Grid, so the data for the grid actions 
		/// contains some regions that dont exist in the Layout.
		/// </summary>
		/// <param name="layoutObject">The layoutObject that contains data about the layout.</param>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An action is orphaned when its Position is absent from the layout's available
			// regions, for example a Position of "Top" against a layout offering only the two
			// grid-associated regions.
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		/// <summary>
		/// Generates the abstract WebForm to render the actions associated with a Grid. 
		/// </summary>
		/// <param name="webFormPart">The WebFormPart.</param>
		/// <param name="position">The position name to generate.</param>
		/// <param name="controlName">The control name that we need to add to the table.</param>
		/// <param name="actionTableClass">The actionTableClass.</param>
		/// <param name="cellClass">The css class to add to the cell.</param>
		/// <param name="layoutObject">The layoutObject that contains information about the layout associated with the Grid.</param>
		public string GenerateAbstractWebFormForGridAssociatedActions(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			// Only actions at the requested position that report ShouldBeGenerated are kept.
			IEnumerable<IWebFormAction> actionsToRender = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

			//If the position is "Grid-Associated (Left)" we need to add those actions that have an orphan position.
			if (position == "Grid-Associated (Left)")
				actionsToRender = actionsToRender.Concat(GetOrphanActions(layoutObject));

			// The query is deferred, so Any and the foreach below each re-evaluate it against the
			// current children; when nothing matches, null is returned so the caller can omit the
			// container entirely.
			if (actionsToRender.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Stretch));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Each action gets its own cell with the caller-supplied cell class, inside a flex
				// table named by controlName.
				foreach (IWebFormAction action in actionsToRender)
				{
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

		#region IWebFormGenerator Members

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = Render;
			// The render mode is read once, so both branches see the same value.
			switch (render)
			{
				case RenderEnum.Default:
					sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
					sb.Append("<TR>");
					sb.Append("<TD>");
					// foreach casts every child to IWebFormAction, so all children are expected to
					// implement it; children in regions other than Left or Right are not written
					// in this mode.
					foreach (IWebFormAction chl in Children)
					{
						if (chl.Region == Region_Enum.Left)
							sb.Append(chl.GetWebForm(webFormPart));
					}
					sb.Append("</TD>");
					sb.Append("<TD align=\"right\">");
					foreach (IWebFormAction chl in Children)
					{
						if (chl.Region == Region_Enum.Right)
							sb.Append(chl.GetWebForm(webFormPart));
					}
					sb.Append("</TD>");
					sb.Append("</TR>");
					sb.Append(WebForm.EndTable());
					break;
				case RenderEnum.gxui:
					// gxui mode replaces the whole table with one self-closing toolbar tag whose
					// attributes come from getGxUIToolbarPropertiesString.
					sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds the toolbar tag's attributes, each followed by a space; the &amp; that marks the
		/// ToolbarOptions variable reference is written as &amp;amp; so the tag remains well-formed
		/// markup.
		/// </summary>
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Runs only when the node has ActionNode children; otherwise the layout XML is left
			// untouched.
			if (GetChildrenByType<ActionNode>().Any())
			{
				string webForm = this.GetAbstractWebForm(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>());
				XmlDocument wf = new XmlDocument();
				// The generated abstract form must be a single well-formed XML element, because
				// LoadXml throws on anything else; only the inner XML of the outer responsive
				// table is kept.
				wf.LoadXml(webForm);
				string webFormInnerString = wf.DocumentElement.InnerXml;

				// The layout slot is the UI element whose InternalName equals this node's
				// LayoutSlotName.
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				XmlNodeList attributesTableNode = xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);
				// Every node matched by the slot's attributes-table XPath gets the responsive
				// table's control name as its id, and its content is replaced by the generated
				// rows.
				foreach(XmlNode n in attributesTableNode)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					n.InnerXml = webFormInnerString;
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				// Unlike ApplyTransformation this uses GetWebForm, so the injected content follows
				// the Render mode; it is matched with the slot's HTML XPath and renamed through
				// the controlName attribute instead of id.
				string webForm = this.GetWebForm(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>());
				XmlDocument wf = new XmlDocument();
				wf.LoadXml(webForm);
				string webFormInnerString = wf.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				XmlNodeList attributesTableNode = htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);
				foreach(XmlNode attr in attributesTableNode)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(attr, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					attr.InnerXml = webFormInnerString;
				}
			}
		}		
		#endregion

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap) 
		{
			// Maps the slot's AttributesTable control name to this node's responsive table name,
			// overwriting any earlier entry for that key; the variable maps are left unchanged.
			LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		#region IMethodsGenerator Members
		
		/// <summary>
		/// Writes one toolbar item into sbLoadUserControlSDT and, when the action has security
		/// code, writes that code into securityChecksb. A secured item is wrapped in an If on the
		/// ActivityList entry at the current index, and the index then advances. For example, with
		/// indexes starting at 1, two secured actions check Item(1) and Item(2). Unsecured actions
		/// consume no index. The item is added to the top-level Buttons, or to the current
		/// MenuOption's Items, so a menu must be created before grouped actions are added.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string standaloneInitCode_Begin = ac.GenerateSecuritySDTLoadCode();
			bool hasSecCustomCode = (standaloneInitCode_Begin != null);
			// Defaulting the out value to the input keeps the counter unchanged for actions
			// without security code.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecCustomCode)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(standaloneInitCode_Begin);
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter++;
			}
			sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
			// The Id written here is the action's InternalName, which GenerateExecuteActionCode
			// compares against ButtonPressedId to route the click.
			sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
			// Only image-type actions get an Icon, taken from the link of the action's image.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)FormDesignerPart).Model) + ".Link()");
			}
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
			}
			else
			{
				sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
			}
			if (hasSecCustomCode)
			{
				sbLoadUserControlSDT.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// Generates ExecuteAction (event {InternalName}_Toolbar.ButtonPressed) code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			// Outside gxui mode no event body is produced, so null is returned.
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				// The ".//Action" path selects Action elements below this node, so actions inside
				// groups get a Case branch as well as top-level ones.
				foreach (ActionNode ac in this.SelectElements<ActionNode>(".//Action"))
				{
					sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendLine("Endcase");
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Generates LoadOptions (event E_LoadOptions({node.Name})) code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Output order matters: the security load code collected in sb comes first, then the
			// authorization call, then the toolbar building. This order fills ActivityList and
			// authorizes it before the If checks in the toolbar code read its items.
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();
				sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");
				// The counter starts at 1 to match the Item(n) indexes checked in
				// addActionToLoadEvent. For example, a secured top-level action A, then a group
				// holding unsecured B and secured C, gives A Item(1) and C Item(2), and the
				// counter ends at 3.
				int nextSecurityActivityIndex = 1;

				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					string tabs = "";
					addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, tabs, nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}

				// Each group becomes a Menu item whose child actions go into its Items, and it is
				// added to Buttons only when it holds at least one item at runtime. A group whose
				// actions are all unauthorized therefore does not appear as an empty menu.
				foreach (ActionGroupNode ag in this.GetChildrenByType<ActionGroupNode>())
				{
					sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
					sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + ag.InternalName + "\"");
					sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + ag.Caption + "\"");
					sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");
					foreach (ActionNode ac in ag.GetChildrenByType<ActionNode>())
					{
						string tabs = "";
						addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, tabs, nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}
					sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
					sbLoadUserControlSDT.AppendLine("EndIf\n");
				}
				// A counter above 1 means at least one secured action was written, so the
				// authorization call is emitted only then.
				if (nextSecurityActivityIndex > 1)
				{
					sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
				}
				sb.AppendLine(sbLoadUserControlSDT.ToString());
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// The generated methods take no parameters, and any parameters the user added are not
		/// kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public bool HandlesActionInitialization
		{
			// Action initialization is handled here in gxui mode or whenever the parent is any
			// BaseGridNode.
			get { return(Render == RenderEnum.gxui || (Parent is BaseGridNode)); }
		}

		public bool HandlesActionInvocation
		{
			// With only two render modes, this is true exactly in gxui mode.
			get { return (Render != RenderEnum.Default); }
		}

		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// In gxui mode security is generated inside LoadOptions, so the base mechanism is
			// bypassed: empty code, false, and the index passed through unchanged.
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			else
			{
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// The gxui toolbar always shows images and tooltips, whatever each action's own settings.
		/// </summary>
		public bool AlwaysRendersImages { get { return this.Render == RenderEnum.gxui; } }

		public bool AlwaysRendersTooltips { get { return this.Render == RenderEnum.gxui; } }

		#endregion // Metodos IMethodsGenerator Miembros

		#region Selection Support

		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			// Resolves the layout slot among the parent LayoutContentNode's UI elements by
			// matching InternalName to LayoutSlotName. Null is returned when there is no slot
			// name, when the parent is not a LayoutContentNode, or when no slot matches.
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				// Get the best defined class that would fit the selected node. (Can be null if the only class is "None")
				LayoutDefinitionActionsNode actionNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				
				if (actionNode != null)
				{
					return actionNode.DefaultButtonClass;
				}
			}
			return null;
		}

		/// <summary>
		/// Same slot lookup as GetLayoutDefinedButtonClassValue, returning the slot's default image
		/// class.
		/// </summary>
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionNode = Parent is LayoutContentNode ?
					(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode :
					null;

				if (actionNode != null)
				{
					return actionNode.DefaultImageClass;
				}
			}

			return null;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's default text class.
		/// </summary>
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				// Get the best defined class that would fit the selected node. (Can be null if the only class is "None")
				LayoutDefinitionActionsNode actionNode = Parent is LayoutContentNode ?
					(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode :
					null;

				if (actionNode != null)
				{
					return actionNode.DefaultTextClass;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the slot's DefaultType as an object; with no matching slot the null nullable
		/// value comes back as a null reference, the same as when the guard fails.
		/// </summary>
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				// Get the best defined class that would fit the selected node. (Can be null if the only class is "None")
				LayoutDefinitionActionsNode actionNode = Parent is LayoutContentNode ?
					(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode :
					null;

				ActionTypeEnum? defaultActionType = null;

				if (actionNode != null)
				{
					return actionNode.DefaultType;
				}
				else
				{
					return defaultActionType;
				}
			}


			return null; ;
		}

		#endregion

		#region Objetor Properties

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId() { return 19921; }
		#endregion
	}
}

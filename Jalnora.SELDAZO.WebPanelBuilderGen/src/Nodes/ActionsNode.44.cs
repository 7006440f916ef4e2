/*
 * Builds a container of actions for a designed web panel and emits its markup, its variables and
 * its event code. The Render property selects between two forms. With Default, an HTML table puts
 * Left-region actions in one cell and Right-region actions in a right-aligned cell. With gxui, a
 * toolbar control is bound to a generated data variable that the LoadOptions event fills, and the
 * ExecuteAction event dispatches on the pressed button's id. Layout transformations replace a
 * named layout placeholder, found through LayoutSlotName, with this node's generated markup. A
 * grid's export action, when the grid asks for one, is cached and joined to the regular actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.EventProviders;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Core.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuilderStyles;
using Jalnora.SELDAZO.WebPanelBuilderGen.Code;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Friend, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Friend, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Friend, "{InternalName}_ToolbarOptions", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Event_GeneralCallback, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		internal GridNode DummyActionsGridNode
		{
			// Set-only; when present it takes precedence over the parent grid in ExportAction.
			set { _dummyActionsGridNode = value; }
		}

		public IEnumerable<ActionNode> Actions
		{
			// Yields this node's ActionNode children; HasActionWithPosition and the transformation
			// methods rely on it.
			get { return GetChildrenByType<ActionNode>(); }
		}

		#region Node Properties
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("Default")] 
		public RenderEnum Render
		{
			// Backed by the property bag under the key "Render"; an unset value falls back to the
			// declared default, Default.
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public String LayoutSlotName
		{
			// Names the layout placeholder this node fills; every layout lookup below matches it
			// against a child's InternalName.
			get { return GetPropertyValue<String>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					// Render is hidden when the root web form uses the GAMOne generator.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GAMOne;
				default:
					// Any property other than Render has no resolver here, so asking about it is
					// an error rather than a silent default.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}
		#endregion

		#region IInitialize Members
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.AfterInitialization:
					// Only the gxui toolbar needs its data loaded at startup, so the LoadOptions
					// event is called after initialization; the leading line break keeps the Do on
					// its own line after prior code.
					if (Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", base.GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.BeforeInitialization:
				case Event_Type.BeforeDataInitialization:
				default:
					break;
			}
			return sb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Produces no variables for the Default render. The three ids match the VariableDef
			// attributes on the class, so GetVariableNameFromId resolves them to real variables.
			if (Render == RenderEnum.gxui)
			{
				Jalnora.Genexus.Common.Objects.WebPanel webPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
				Variable variable = new Variable(webPanel.Variables);
				// One toolbar collection holds every top-level entry, while two separate item
				// variables are used so that building a menu item does not overwrite the menu
				// being filled.
				DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;

			sb = new StringBuilder();
			// An empty container produces an empty string instead of an empty table.
			if (Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Left is emitted before Right, so left-region actions come first in the row.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Each child is read through IWebFormAction to get its Region; only children in the
			// requested region are kept.
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(delegate(BaseDesignerNode action) { return (action as IWebFormAction).Region == region; });

			string cssClass;
			// Only Right gets the SELDAZO class; every other region, including Left, uses the
			// LanviRa class.
			if (region == Region_Enum.Right)
				cssClass = "SELDAZOTableActionsRightContainer";
			else
				cssClass = "LanviRaTableActionsLeftContainer";

			// A region with no actions adds no cell at all, so the row may end up with one cell or
			// none.
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), cssClass)); //To populate with commands
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		#endregion

		public IWebFormAction ExportAction()
		{
			GridNode grid = null;
			// The dummy grid wins over the parent; the parent is used only when it is a GridNode.
			if (_dummyActionsGridNode != null)
				grid = _dummyActionsGridNode;
			else if (this.Parent != null && this.Parent is GridNode)
				grid = this.Parent as GridNode;

			if (grid != null && grid.ShouldGenerateExport())
			{
				// Created once and cached, so later calls return the same instance as long as some
				// grid still wants an export.
				if (_exportAction == null)
					_exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);
				return _exportAction;
			}

			return null;
		}
		#region IWebFormGenerator Members
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null)
			{
				//Return true if there are gui actions in that position
				if (Actions.Where(delegate(ActionNode action) { return action.Position == region; }).Count() > 0)
					return true;

				//Return true if  the the action container has the export action in that position
				if (ExportAction() != null && ExportAction().Position == region)
				{
					return true;
				}
			}

			else
			{
				//Return true if the table has the export action in that position
				if (ExportAction() != null && ExportAction().Position == region)
					return true;
			}
			return false;
		}

		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
			{
				IEnumerable<IWebFormAction> standardActions = GetStandardActions().Cast<IWebFormAction>();
				// Union drops duplicates, so an export action that is also a child is listed once.
				return (from c in Children
						where (c is IWebFormAction)
						select c).Cast<IWebFormAction>().Union(standardActions);
			}
			else
				return (from c in Children
						where (c is IWebFormAction)
						select c).Cast<IWebFormAction>();
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(delegate(IWebFormAction c) { return c.Position == position; });
		}

		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			// Yields the export action alone, or nothing when there is no grid or it does not
			// export.
			IWebFormAction exportAction = ExportAction();
			if (exportAction != null)
			{
				yield return exportAction;
			}
		}


		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An action is orphaned when its Position is not among the regions the layout offers;
			// these would otherwise never be rendered.
			return GetAllIWebFormActions().Where(delegate(IWebFormAction c) { return !layoutObject.AvailableActionsRegions.Contains(c.Position); });
		}

		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			StringBuilder sb = null;
			IEnumerable<IWebFormAction> actionsPosition = GetActionsWithPosition(position);
			// Orphans are gathered only into the "Grid-Associated (Left)" table, so they show up
			// in exactly one place.
			if (position == "Grid-Associated (Left)")
			{
				//Add orphan actions, actions that its position is not in the lay-out implementation
				actionsPosition = actionsPosition.Concat(GetOrphanActions(layoutObject));
			}
			// Returns null, not an empty string, when nothing lands in this position, so callers
			// can tell that no table is needed.
			if (actionsPosition.Any())
			{
				sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass)); //To populate with commands
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actionsPosition)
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
		#endregion

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = null;

			sb = new StringBuilder();
			RenderEnum render = Render;
			// Each loop walks every child and keeps one region, so Left actions go in the first
			// cell and Right actions in the right-aligned second cell; actions in any other region
			// are omitted here.
			if (render == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");

				//Left actions
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");

				//Right actions
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
			{
				// The toolbar is one self-closing tag whose content comes from the data variable
				// at runtime, not from per-action markup.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			// A Render value other than Default or gxui yields an empty string.
			return sb.ToString();
		}

		#region GetWebForm aux methods
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar"));
			// The & is written as &amp; because the attribute lands inside markup; at runtime it
			// reads as a variable reference to the toolbar collection.
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			// The trailing space on each attribute lets the pieces be joined straight into the
			// tag.
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}
		#endregion

		#region IWebFormTransformable Members

		public  void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument document = new XmlDocument();
				// LoadXml needs a single root element, which GetAbstractWebForm supplies as the
				// outer responsive table whenever children exist.
				document.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				// Only the root's inner content is kept; the placeholder node itself then plays
				// the role of the outer table and receives its id.
				string innerXml = document.DocumentElement.InnerXml;
				// Expects a placeholder whose InternalName equals LayoutSlotName; the XPath of
				// that placeholder chooses which nodes in the layout get replaced.
				LayoutDefinitionActionsNode actionsPlaceholder = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in xml.SelectNodes(actionsPlaceholder.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument document = new XmlDocument();
				// Same steps as ApplyTransformation but for the HTML form, using GetWebForm
				// output, the HTML XPath and the controlName attribute in place of id.
				document.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = document.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionsPlaceholder = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in htmlForm.SelectNodes(actionsPlaceholder.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionsPlaceholder = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			// Renames the placeholder's AttributesTable control to this node's responsive table,
			// so code that refers to the layout control name reaches the generated table.
			controlNameMap[actionsPlaceholder.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		#endregion

		#region Code generation

		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// A null result means the action has no security check.
			string securityCaptionVariableCheck = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurityCheck = securityCaptionVariableCheck != null;
			
			// The activity index only advances for secured actions. For example, before = 3 with a
			// check emits If &ActivityList.Item(3).IsAuthorized and returns after = 4; with no
			// check it returns 3.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurityCheck)
			{
				//add all the security code including the if
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCaptionVariableCheck);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				// Indents the item lines one level inside the If block; tabs is a local copy, so
				// the caller's indentation stays unchanged.
				tabs = tabs + "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which GenerateExecuteActionCode later compares
			// with ButtonPressedId to dispatch.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			
			if (ac.Type == ActionTypeEnum.Image)
			{
				// Only image-type actions get an icon, taken from the link to their image.
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}
			// Top-level actions go into the toolbar's Buttons; menu actions go into the current
			// menu's Items.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}
			if (hasSecurityCheck)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb = null;

			if (Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				sb.AppendFormat("Do Case\n");
				// The .//Action path, in XPath notation, matches actions at any depth, so actions
				// inside menus get a Case as well as top-level ones.
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					// Each Case compares the pressed id with the action's InternalName, the same
					// value loaded as the item Id.
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Any non-Default render, gxui included, gets load code; Default returns null.
			if (Render != RenderEnum.Default)
			{
				StringBuilder securityChecksb = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();
				// Activity list positions start at 1 and are shared across top-level and menu
				// actions, so each secured action gets its own slot in load order.
				int nextSecurityActivityIndex = 1;
				int nextSecurityActivityIndexOut;

				// The collection is recreated on each run, so entries from an earlier load are
				// dropped.
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexOut);
					nextSecurityActivityIndex = nextSecurityActivityIndexOut;
				}

				foreach (ComboNode menu in GetChildrenByType<ComboNode>())
				{
					// The menu variable is recreated per menu, so items from the previous menu do
					// not carry over.
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), menu.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), menu.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
					foreach (ActionNode ac in menu.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexOut);
						nextSecurityActivityIndex = nextSecurityActivityIndexOut;
					}
					//If there are items in the menu, add it
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.AppendFormat("EndIf\n");
				}

				// The index minus one counts the secured actions. For example, two actions with
				// one secured end at 2, and 2 - 1 = 1 > 0 emits the authorization call; with none
				// secured it ends at 1 and no call is made.
				if (nextSecurityActivityIndex - 1 > 0)
				{
					// This call comes after the per-action check lines and before the load code,
					// so the IsAuthorized flags are set before they are tested.
					securityChecksb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				// Final order: per-action checks, the authorization call, then the toolbar
				// building code.
				securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());
				return securityChecksb.ToString();
			}

			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Neither generated event takes parameters.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public bool HandlesActionInitialization
		{
			// A grid parent takes over action initialization even with the Default render.
			get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
		}
		public bool HandlesActionInvocation
		{
			// Invocation is handled here only when the toolbar's ExecuteAction dispatch exists.
			get { return this.Render != RenderEnum.Default; }
		}

		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			//This object does not handle security
			if (Render == RenderEnum.gxui)
			{
				// Leaves the caller's activity index unchanged; the gxui toolbar numbers its own
				// checks from 1 inside LoadOptions.
				afterIndex = beforeIndex;
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion

		#region Load and transform actions
		public bool AlwaysRendersImages
		{
			// The toolbar shows an image for every item that has one, whatever the action's own
			// setting.
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			// Each of the four lookups below needs a layout content parent and a non-empty slot
			// name. They return null when either is missing or when no actions definition has that
			// InternalName.
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actions = (Parent as LayoutContentNode)
									.GetLayoutDefinitionUIElements()
									.Children
									.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actions != null)
				{
					// Gives the layout's default button class for actions placed in this slot.
					return actions.DefaultButtonClass;
				}
			}
			return null;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actions = (Parent as LayoutContentNode)
									.GetLayoutDefinitionUIElements()
									.Children
									.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actions != null)
				{
					// Gives the layout's default image class for actions placed in this slot.
					return actions.DefaultImageClass;
				}
			}
			return null;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actions = (Parent as LayoutContentNode)
									.GetLayoutDefinitionUIElements()
									.Children
									.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actions != null)
				{
					// Gives the layout's default text class for actions placed in this slot.
					return actions.DefaultTextClass;
				}
			}
			return null;
		}

		internal object GetDefaultActionType()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actions = (Parent as LayoutContentNode)
									.GetLayoutDefinitionUIElements()
									.Children
									.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actions != null)
				{
					// Returned as object so that null can stand for no default type from the
					// layout.
					return actions.DefaultType;
				}
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19921;
		}
		#endregion
	}
}

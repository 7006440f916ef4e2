/*
 * Generates the designer output for a container of action buttons on a web panel. The Render
 * property picks between two forms: a plain HTML table that splits child actions into left and
 * right cells, or a gxui toolbar user control. In gxui mode several parts work together.
 * Initialize calls the LoadOptions subroutine at form load, and GetVariables declares the toolbar
 * variables. GenerateLoadOptionsCode fills the toolbar with buttons and menus, each wrapped in a
 * security check where one applies, and GenerateExecuteActionCode dispatches on the pressed button
 * id. Layout transformations put the rendered markup into the matching layout slot, and an export
 * action is derived from the owning grid and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using System.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ExecuteAction", MethodType_Enum.NEW, MethodVisibilityType_Enum.GENERATED, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.GENERATED, "'E_LoadOptions({InternalName})'", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.GENERATED, ControlVisibilityType_Enum.GENERATED, "ActionsContainerTableLeft_{InternalName}", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.NEW, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.NEW, "{InternalName}_ToolbarMenu", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.GENERATED, ControlVisibilityType_Enum.GENERATED, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.GENERATED, ControlVisibilityType_Enum.GENERATED, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.GENERATED, ControlVisibilityType_Enum.GENERATED, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.NEW, "{InternalName}_ToolbarOptions", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Setter only. Once it is set, ExportAction uses this grid in preference to the parent
		// when deciding whether an export action exists; this is how standard actions attach to a
		// layout.
		internal GridNode DummyActionsGridNode
		{
			set { _dummyActionsGridNode = value; }
		}


		// Only direct ActionNode children. Actions nested inside ComboNode menus are not included.
		public IEnumerable<ActionNode> Actions
		{
			get { return this.GetChildrenByType<ActionNode>(); }
		}

		// Selects the output style. Default produces a plain HTML table. gxui produces a toolbar
		// control and turns on variable, load and dispatch code generation. Visibility is resolved
		// by IsVisibleProperty.
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		// Read-only. It is matched against the InternalName of layout definition children in the
		// transformations and in the class lookups below.
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
		public String LayoutSlotName
		{
			get { return GetPropertyValue<String>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Only "Render" has a rule: it is hidden unless the root WebFormNode uses the Gridless
		// generator. Any other property name throws, so a new property using the visible resolver
		// needs its own branch here.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Gridless) { return false; }
			}
			else //Invalid case
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
			return true;
		}

		// Only Form_Load produces code, and only in gxui mode. It emits a Do of the generated
		// LoadOptions subroutine so the toolbar is filled when the form loads. Every other case
		// returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Form_Load:
					if (Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.SDT_Modified:
					break;
				case Event_Type.BusinessComponent_Rules_Defined:
					break;
			}
			return sb.ToString();
		}

		// Lazily yields three variables in gxui mode and none otherwise. The ids passed to
		// FormVariable match the VariableDef attributes on the class: the list SDT
		// "ToolbarOptions", and two item SDTs, "ToolbarOption" and "MenuOption".
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if(Render==RenderEnum.gxui)
			{
				WebPanel wp = varParts.KBObject as WebPanel;
				// A fresh Variable bound to the web panel's variable collection is created for
				// each yielded entry.
				Variable varAux = new Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbar", varAux);
				yield return new FormVariable(varAux, "ToolbarOptions");
				varAux = new Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", varAux);
				yield return new FormVariable(varAux, "ToolbarOption");
				varAux = new Variable(wp.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", varAux);
				yield return new FormVariable(varAux, "MenuOption");
			}
		}

		// Returns an empty string when there are no children. Otherwise it returns one responsive
		// table holding a single row, with the left-region cell first and the right-region cell
		// second.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb=new StringBuilder();

			if (Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		// Appends nothing when the region has no actions, so the row may hold only one cell. For
		// example, two Left actions and no Right ones give one cell containing a left container
		// table with two action cells.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Deferred query. It is enumerated twice, once by Count and once by foreach, so the
			// filter runs each time.
			var actions = this.Children.Where(action => (action as IWebFormAction).Region == region);
			string containerClass;
			//Right or left container class
			if (region == Region_Enum.Right)
				containerClass = "K2BTableActionsRightContainer";
			else
				containerClass = "LanviRaTableActionsLeftContainer";
			//Action Table
			if (actions.Count() > 0)
			{
				// Markup nests as outer cell, container table, one row, and then one cell per
				// action. Each Begin call is matched by an End call below.
				sb.Append(WebLayoutHelper.BeginTableCell());
				//Container for left or right actions
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), containerClass));
				//Start Row
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					//Cell for an action
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					//Add action
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				//End Row
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		public IWebFormAction ExportAction()
		{
			GridNode parentGrid = null;
			// A dummy grid takes precedence over a GridNode parent. If neither is present, no
			// export action is returned.
			if (_dummyActionsGridNode != null)
			{
				//If the standard actions are for a layout we use the grid object
				parentGrid = _dummyActionsGridNode;
			}
			else if (this.Parent != null && this.Parent is GridNode)
			{
				parentGrid = this.Parent as GridNode;
			}
			if(parentGrid!=null && parentGrid.ShouldGenerateExport())
			{
				// The action is created once and cached, so repeated calls return the same
				// instance. This matters because GetAllIWebFormActions and HasActionWithPosition
				// each call this method more than once.
				if (_exportAction==null)
				{
					_exportAction = new ExportAction(((ExportGenerator)parentGrid.ExportGenerator).ExportSpreadSheet, parentGrid);
				}
				return _exportAction;
			}
			return null;
		}

		// True if any direct ActionNode child, or the export action, has exactly this position
		// string. Actions inside menus are not checked.
		public bool HasActionWithPosition(String region)
		{
			if(this.Actions!=null && this.Actions.Where(action => action.Position == region).Count() > 0)
			{
				return true;
			}
			if(this.ExportAction()!=null && this.ExportAction().Position==region)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets a collection of <see cref="IWebFormAction"/> from the Children collection.
		/// </summary>
		/// <returns>
		/// The collection of <see cref="IWebFormAction"/>
		/// </returns>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Combines every child that implements IWebFormAction with the standard actions (at
			// most the export action). Union drops repeats using default equality.
			if (this.GetStandardActions() != null)
			{
				return Children.Where(c => (c as IWebFormAction != null)).Cast<IWebFormAction>().Union(this.GetStandardActions());
			}
			else
			{
				return Children.Where(c => (c as IWebFormAction != null)).Cast<IWebFormAction>();
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="IWebFormAction"/> from the Children collection.
		/// based <paramref name="position"/>.
		/// </summary>
		/// <returns>
		/// The collection of <see cref="IWebFormAction"/>
		/// </returns>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(String position)
		{
			// Exact, case-sensitive string match on Position.
			return GetAllIWebFormActions().Where(c => (c as IWebFormAction).Position == position);
		}

		// Yields zero or one element: the cached export action when the grid calls for export.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
			{
				yield return this.ExportAction();
			}
		}

		// Returns actions whose Position is not among the layout's available regions, meaning they
		// have no slot of their own.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position));
		}

		// Renders one table for the actions at the given position. Returns null when there are
		// none, even though the empty table markup has already been built.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, String position, String controlName, String actionTableClass, String cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actionsInAbstractForm = GetActionsWithPosition(position);
			// Orphans are appended only to the left grid-associated group, so actions with unknown
			// positions are still rendered. For example, with regions {"Top"} an action at
			// "Bottom" lands here.
			if (position == "Grid-Associated (Left)")
			{
				actionsInAbstractForm = actionsInAbstractForm.Concat(GetOrphanActions(layoutObject));
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (IWebFormAction action in actionsInAbstractForm)
			{
				sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
				sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			// Re-enumerates the combined query. Any() stops at the first element.
			if (actionsInAbstractForm.Any())
			{
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}


		// Every child must implement IWebFormAction and IWebFormGenerator, because the foreach
		// loops cast each one. A Render value other than Default or gxui yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum renderType = Render;
			if (renderType == RenderEnum.Default)
			{
				// Default layout: a full-width one-row table. The first cell collects Left-region
				// actions and the second, right-aligned cell collects Right-region actions, each
				// group in child order.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (renderType == RenderEnum.gxui)
			{
				// gxui layout: a single self-closing toolbar tag. All of its configuration comes
				// from the attribute string.
				sb.Append(String.Format("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString()));
			}
			return sb.ToString();
		}

		// Builds the toolbar attributes: the control name, Data bound to the ToolbarOptions
		// variable, and a 100% width. The ampersand is written as &amp; so the markup still parses
		// when it is loaded with XmlDocument.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder toolbarSB = new StringBuilder();
			//Control Name
			toolbarSB.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			//Data
			toolbarSB.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			//width
			toolbarSB.Append("Width=\"100%\" ");
			return toolbarSB.ToString();
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Containers with no ActionNode children, including those holding only menus, leave
			// the layout XML untouched.
			if (!this.GetChildrenByType<ActionNode>().Any())
			{
				return;
			}
			String newContent = GetAbstractWebForm(((KBObject)this.FormDesignerPart.KBObject).Parts.Get<WebFormPart>());
			XmlDocument content = new XmlDocument();
			content.LoadXml(newContent);
			// InnerXml of the root element drops the outer responsive table. Only the row content
			// is moved into the slot, and the slot node itself takes the table's id below.
			String contentHTML = content.DocumentElement.InnerXml;

			// A slot whose InternalName equals LayoutSlotName must exist among the layout
			// children. The XPath expression is read from it.
			LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

			foreach (XmlNode node in xml.SelectNodes(actionNode.AttributesTableXpathSearchExpression))
			{
				// Every node the XPath matches gets this control's id and has its contents
				// replaced. A match count of zero changes nothing.
				WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
				node.InnerXml = contentHTML;
			}
		}
		
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!this.GetChildrenByType<ActionNode>().Any())
			{
				return;
			}
			// Mirrors ApplyTransformation for the HTML form. It uses GetWebForm instead of the
			// abstract form, a different XPath from the slot, and sets the "controlName" attribute
			// instead of "id".
			String newContent = GetWebForm(((KBObject)this.FormDesignerPart.KBObject).Parts.Get<WebFormPart>());
			XmlDocument content = new XmlDocument();
			// LoadXml needs exactly one root element. Both render modes produce a single outer
			// element.
			content.LoadXml(newContent);
			String contentHTML = content.DocumentElement.InnerXml;

			LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

			foreach (XmlNode node in htmlForm.SelectNodes(actionNode.AttributesTableHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
				node.InnerXml = contentHTML;
			}
		}

		// Maps the slot's AttributesTable control name to this node's responsive table name, so
		// later renaming sends references to the slot table to this node's table. Like the
		// transformations, it needs a slot matching LayoutSlotName.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

			controlNameMap[actionNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Appends any security code to securityChecksb and the toolbar item code to
		// sbLoadUserControlSDT. It hands back the next ActivityList index through the out
		// parameter. For example, with before=1, an action that has a security check uses Item(1)
		// and sets after=2; an action without one leaves after=1.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, String tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			String securityCheck = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurityCheck = (securityCheck != null);
			// Defaults to no change, so the counter advances only when a check was emitted.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurityCheck)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCheck);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter += 1;
				// The extra tab indents only the lines inside the If. The closing EndIf stays at
				// the caller's level.
				tabs += "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which is the same value
			// GenerateExecuteActionCode compares against ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image-type actions get an Icon, set from the image's Link().
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}
			// Top-level actions go straight into the toolbar's Buttons. Menu actions go into the
			// Items of the MenuOption currently being built.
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
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		// gxui only; returns null otherwise. It emits a Do Case with one Case per action selected
		// by ".//Action", comparing the toolbar's ButtonPressedId with the action's InternalName
		// and inlining that action's main method content.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb;
			if (Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				sb.Append("Do Case\n");
				foreach (ActionNode action in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), action.InternalName);
					sb.Append(action.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.Append("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		// Runs for any Render other than Default, not only gxui. The output order is: every
		// security check, then the authorization call if any check was emitted, then the toolbar
		// build. One counter starting at 1 is shared across top-level actions and menu actions, so
		// each check gets a distinct ActivityList index.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public String GenerateLoadOptionsCode()
		{
			StringBuilder securityChecksb = new StringBuilder();
			StringBuilder sb;
			int nextSecurityActivityIndexBefore = 1;
			int nextSecurityActivityIndexAfter;
			if (Render != RenderEnum.Default)
			{
				sb = new StringBuilder();

				//Build main menu
				StringBuilder sbLoadUserControlMainMenu = new StringBuilder();
				sbLoadUserControlMainMenu.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				// Top-level ActionNode children come first and are added as toolbar buttons.
				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlMainMenu, "", nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
					nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
				}
				//Build menus
				foreach(ComboNode menu in this.GetChildrenByType<ComboNode>())
				{
					// MenuOption is reset for each menu. Its nested actions are added to its Items
					// and continue the same security index sequence.
					sbLoadUserControlMainMenu.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlMainMenu.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), menu.InternalName);
					sbLoadUserControlMainMenu.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), menu.Caption);
					sbLoadUserControlMainMenu.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
					foreach(ActionNode ac in menu.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlMainMenu, "", nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexAfter);
						nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
					}
					// A menu is added to the toolbar only if at least one item survived its
					// security checks, so empty menus are never shown.
					sbLoadUserControlMainMenu.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlMainMenu.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlMainMenu.Append("EndIf\n");
				}
				//Add security checks before load
				sb.Append(securityChecksb.ToString());
				// A counter still at 1 means no action produced a check. For example, two checked
				// actions leave it at 3, which emits the call that evaluates the whole
				// ActivityList once.
				if (nextSecurityActivityIndexBefore > 1)
				{
					//Set options for database check
					sb.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				//Add main menu
				sb.AppendLine(sbLoadUserControlMainMenu.ToString());
				return sb.ToString();
			}
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Determines whether the user parameters are kept or replaced
		/// with the parameters provided by the node.
		/// </summary>
		/// <param name="method">The method definition.</param>
		/// <returns>
		///   <c>true</c> to keep the user parameters; otherwise <c>false</c>.
		/// </returns>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Action initialization is handled here whenever Render is not Default, or when the parent
		// is a grid node.
		public bool HandlesActionInitialization
		{
			get
			{
				return Render != RenderEnum.Default || Parent is BaseGridNode;
			}
		}

		// Invocation is taken over only by non-Default renders, which dispatch through the
		// ExecuteAction method.
		public bool HandlesActionInvocation
		{
			get
			{
				return Render != RenderEnum.Default;
			}
		}

		// The gxui toolbar always shows images and tooltips. The Default table defers to each
		// action.
		public bool AlwaysRendersImages
		{
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		// In gxui mode security is handled inside LoadOptions through the per-action If blocks.
		// This override therefore returns empty code, leaves the index unchanged and reports
		// false. Other renders use the base implementation.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (Render != RenderEnum.gxui)
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			loadSDT = "";
			checkPermission = "";
			afterIndex = beforeIndex;
			return false;
		}

		#region Attributes Extensibility Properties

		// This and the next three lookups follow the same pattern. Each needs a non-empty
		// LayoutSlotName, a LayoutContentNode parent, and a LayoutDefinitionActionsNode child with
		// a matching InternalName; if any of these is missing, the result is null.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			if (this.LayoutSlotName != null && this.LayoutSlotName != String.Empty)
			{
				if (this.Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode layoutAttrs = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (layoutAttrs != null)
					{
						return layoutAttrs.DefaultButtonClass;
					}
				}
			}
			return null;
		}

		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			if (this.LayoutSlotName != null && this.LayoutSlotName != String.Empty)
			{
				if (this.Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode layoutAttrs = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (layoutAttrs != null)
					{
						return layoutAttrs.DefaultImageClass;
					}
				}
			}
			return null;
		}

		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			if (this.LayoutSlotName != null && this.LayoutSlotName != String.Empty)
			{
				if (this.Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode layoutAttrs = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (layoutAttrs != null)
					{
						return layoutAttrs.DefaultTextClass;
					}
				}
			}
			return null;

		}

		// Returns the slot's default type boxed as a nullable ActionTypeEnum, or null when no
		// matching slot is found.
		internal object GetDefaultActionType()
		{
			if (this.LayoutSlotName != null && this.LayoutSlotName != String.Empty)
			{
				if (this.Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode layoutAttrs = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (layoutAttrs != null)
					{
						return (ActionTypeEnum?)layoutAttrs.DefaultType;
					}
				}
			}
			return null;

		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

/*
 * Turns this node's child actions into form markup and generated event code, in one of two modes
 * chosen by Render. In Default mode it writes a two-cell HTML table, with left-region actions in
 * the first cell and right-region actions in a right-aligned second cell. In gxui mode it writes a
 * single toolbar tag bound to a toolbar-options variable and declares the variables that feed it.
 * It also adds a Do of the LoadOptions event at Start and generates the LoadOptions and
 * ExecuteAction code. Abstract layout markup groups the children by region into nested tables. The
 * transformation methods parse that markup as XML and place it into the layout slot whose name
 * matches LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomTypes;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Nodes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ActionsContainerTableRight_{InternalName}", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.ServiceCallback, MethodVisibilityType_Enum.Public, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.UserControlCall, MethodVisibilityType_Enum.Public, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Render chooses between plain table output (Default) and the gxui toolbar. Most generator
		// methods below branch on it, so adding a value means checking every switch and
		// comparison.
		[NodePropertyDefinition,
		DefaultValue("Default"),
		BaseDesignerNodeVisibleResolver(""),
		Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		// Matched against the InternalName of the layout definition's children to find the slot
		// this node fills. When it is empty, the layout-defined class and type lookups at the end
		// return null.
		[NodePropertyDefinition, DefaultValue(""), ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		// Only Render has a visibility rule, and any other property name throws. A new property
		// marked with BaseDesignerNodeVisibleResolver therefore needs its own case here. Render is
		// shown only when the root web form's generator is set to something other than its default
		// value.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return webFormNode.WebFormGenerator != default(WebFormGenerators_Enum);
			}

			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Only the Start event in gxui mode emits anything: a Do of the LoadOptions event, so the
		// toolbar data is filled when the form starts. All other cases return an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Start:
					if (this.Render == RenderEnum.gxui)
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					break;
				default:
					break;
			}
			return sb.ToString();
		}

		// This is an iterator, and it yields nothing unless Render is gxui. It expects the
		// variables part to belong to a web panel. The yielded ids must match the VariableDef
		// attributes on the class. ToolbarOptions holds the whole toolbar, while ToolbarOption and
		// MenuOption are refilled for each button and each menu.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render == Nodes.ActionsNode.RenderEnum.gxui)
			{
				Jalnora.Genexus.Common.Objects.WebPanel webPanel = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

				Variable variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);   // DontTranslate
				yield return new FormVariable(variable, "ToolbarOptions");   // DontTranslate

				// Each yielded FormVariable gets its own Variable instance, so the three
				// definitions stay separate.
				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);   // DontTranslate
				yield return new FormVariable(variable, "ToolbarOption");   // DontTranslate

				//MenuActionsOption variable
				variable = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);   // DontTranslate
				yield return new FormVariable(variable, "MenuOption");
			}
		}

		// Returns an empty string when the node has no children. Otherwise it builds a full-width
		// responsive table with one row, adding the left-region cell first and the right-region
		// cell second. A region with no actions adds no cell, so the row may hold only one cell.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Every child is cast to IWebFormAction, so each child must implement it. Left gets the
		// left container class, and any other region gets the right one. The tableConstant id
		// gives the inner table its control name, and each action is wrapped in its own cell
		// within a single row.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actionNodes = (from BaseDesignerNode action in this.Children where ((IWebFormAction)action).Region == region select action);

			string tableClassName = (region == Region_Enum.Left) ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";   // DontTranslate

			if (actionNodes.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableClassName));

				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actionNodes)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer")); // DontTranslate
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}

		}

		// Collects the children whose Position equals the given position. For "Grid-Associated
		// (Left)" it also appends children whose Position is not among the layout's
		// AvailableActionsRegions, so actions with an unknown position end up in the left group.
		// Returns null, not an empty string, when nothing matches.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)   // DontTranslate
		{
			IEnumerable<BaseDesignerNode> actionNodes = (from BaseDesignerNode c in this.Children where ((IWebFormAction)c).Position == position select c);

			if (position == "Grid-Associated (Left)")
			{
				actionNodes = actionNodes.Concat(from BaseDesignerNode c in this.Children where !layoutObject.AvailableActionsRegions.Contains(((IWebFormAction)c).Position) select c);
			}

			if (actionNodes.Any())
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actionNodes)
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


		// In Default mode, children whose Region is neither Left nor Right are skipped. In gxui
		// mode the output is one self-closing toolbar tag. Any other Render value yields an empty
		// string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			switch (this.Render)
			{
				case RenderEnum.Default:
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
					sb.Append("<TR>");
					sb.Append("<TD>");

					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region == Region_Enum.Left)
							sb.Append(action.GetWebForm(webFormPart));
					}

					sb.Append("</TD>");
					sb.Append("<TD align=\"right\">");	// DontTranslate

					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region == Region_Enum.Right)
							sb.Append(action.GetWebForm(webFormPart));
					}

					sb.Append("</TD>");

					sb.Append("</TR>");
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

					break;

				case RenderEnum.gxui:
					sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());   // DontTranslate
					break;
			}

			return sb.ToString();
		}

		// Example: with InternalName "Actions1", the ControlDef and VariableDef templates give
		// ControlName="Actions1_Toolbar" and Data="&amp;Actions1_ToolbarOptions". The &amp; keeps
		// the variable's & valid inside the XML attribute.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));   // DontTranslate
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));   // DontTranslate
			sb.Append("Width=\"100%\" ");   // DontTranslate

			return sb.ToString();
		}


		// Runs only when there is at least one direct ActionNode child, which also guarantees that
		// GetAbstractWebForm returns non-empty markup for LoadXml. Only the inner XML of the root
		// is kept, so the outer responsive table element is dropped. Its contents replace the
		// contents of each node matched by the slot's XPath, and that node takes the responsive
		// table's name as its id.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.GetChildrenByType<ActionNode>().Any())
			{
                XmlDocument actionBarDocument = new XmlDocument();
                actionBarDocument.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string transformXml = actionBarDocument.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionNodes = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                XmlNodeList nl = xml.SelectNodes(actionNodes.AttributesTableXpathSearchExpression);
				foreach (XmlNode node in nl)
				{
					WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = transformXml;
                }
            }
		}

		// Follows the same steps as ApplyTransformation, but uses GetWebForm output, the slot's
		// HTML XPath and the controlName attribute. The root element's inner XML is what gets
		// inserted, so the result depends on what Render produced as children of that root.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.GetChildrenByType<ActionNode>().Any())
			{
                XmlDocument actionBarDocument = new XmlDocument();
                actionBarDocument.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string transformXml = actionBarDocument.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionNodes = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                XmlNodeList nl = htmlForm.SelectNodes(actionNodes.AttributesTableHTMLXpathSearchExpression);
				foreach (XmlNode node in nl)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = transformXml;
                }
			}
		}



		// Maps the layout slot's AttributesTable control name to this node's responsive table
		// name, so references to the layout placeholder are renamed. An existing entry for the
		// same key is overwritten.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionNodes = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[actionNodes.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		/// <summary>
		/// Add the action to the Toolbar data (for main or option menu).
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// A null result means the action has no security. Otherwise the check code goes to the
			// service buffer, and the item lines are wrapped in an If on the matching activity
			// list entry.
			string securityCheck = ac.GenerateSecuritySDTLoadCode("");
			bool userControlHaveSecurity = securityCheck != null;

			// The index moves forward only when a check is emitted, so secured actions take
			// consecutive 1-based slots. Example: the first secured action reads Item(1) and
			// returns 2, and an unsecured action after it returns 2 unchanged.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (userControlHaveSecurity)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCheck);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// The extra tab indents the item lines inside the If. The If and EndIf lines
				// themselves are written without the tabs prefix.
				tabs = tabs + "\t";
			}

			// The shared ToolbarOption variable is re-created with new() for each action before
			// its fields are set.
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);

			// The Id is the action's InternalName, the same string that GenerateExecuteActionCode
			// compares with ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);

			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);

			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);

			// Only image-type actions get an Icon, taken from the image's Link().
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}

			// When addToMainMenu is true, the item goes into the top-level Buttons of
			// ToolbarOptions. When it is false, it goes into the Items of the menu currently being
			// built.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);
			}

			if (userControlHaveSecurity)
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
		}

		// Returns null unless Render is gxui. ".//Action" selects every descendant action,
		// including those nested in combo nodes, so menu items also get a Case branch. Each branch
		// body comes from the action's GenerateMainMethodContentForAction.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendFormat("Do Case\n");
				foreach (ActionNode subActionNode in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), subActionNode.InternalName);
					sb.Append(subActionNode.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");

				return sb.ToString();

			}
			return null;

		}

		// Fills two buffers: sb_service receives the security-check loading code, and sb_ui
		// receives the toolbar data assembly. The output is the service code, then the
		// authorization call if any action was secured, then the UI code. The IsAuthorized tests
		// in the UI code therefore run after the activity list is checked. The index starts at 1
		// to match Item(1).
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder sb_service = new StringBuilder();
				StringBuilder sb_ui = new StringBuilder(); // Aqui se mete el codigo del usercontrol

				sb_ui.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));

				int nextSecurityActivityIndex = 1;

				// Direct ActionNode children become top-level buttons first. Each ComboNode then
				// becomes a menu, so every plain button comes before any menu.
				foreach (ActionNode subActionNode in this.GetChildrenByType<ActionNode>())
				{
					//add Toolbar option
					addActionToLoadEvent(subActionNode, sb_service, sb_ui, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}

				// Actions inside combos continue the same running security index, so every secured
				// action across buttons and menus gets its own slot.
				foreach (ComboNode subComboNode in this.GetChildrenByType<ComboNode>())
				{
					sb_ui.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
					sb_ui.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), subComboNode.InternalName);
					sb_ui.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), subComboNode.Caption);
					sb_ui.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

					// Add the actions to the Options data
					foreach (ActionNode ac in subComboNode.GetChildrenByType<ActionNode>())
					{
						//add Menu option
						addActionToLoadEvent(ac, sb_service, sb_ui , "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}

					// The menu is added only if it ended up with at least one item. A combo with
					// no actions, or with every action unauthorized, is therefore left out of the
					// toolbar.
					sb_ui.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
					sb_ui.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
					sb_ui.AppendFormat("EndIf\n");
				}

				// An index still at 1 means no action had security, so no authorization call is
				// emitted.
				if (nextSecurityActivityIndex > 1)
				{
					sb_service.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"));
				}
				sb_service.AppendLine(sb_ui.ToString());

				return sb_service.ToString();
			}
			return null;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// The node takes over action initialization in gxui mode or when its parent is a grid
		// node. It handles invocation only in gxui mode, through ExecuteAction.
		public bool HandlesActionInitialization
		{
			get { return this.Render == RenderEnum.gxui || this.Parent is BaseGridNode; }
		}

		public bool HandlesActionInvocation
		{
			get { return this.Render == RenderEnum.gxui; }
		}

		//check if the action is a gxui toolbar, and return false if it is because it will be responsible for checking the permissions
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Empty outputs and an unchanged index leave the caller's security numbering as if
			// this node were absent. The gxui checks are built instead in GenerateLoadOptionsCode.
			if(this.Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		// Both rendering flags follow Render and are true only in gxui mode.
		public bool AlwaysRendersImages
		{
			get { return this.Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return this.Render == RenderEnum.gxui; }
		}

		// Finds the layout definition slot whose InternalName equals LayoutSlotName among the
		// parent LayoutContentNode's layout elements. Returns null when the parent is not a layout
		// content node, when the slot name is empty, or when no slot matches. The three methods
		// below repeat this lookup and differ only in which default they read.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			if (this.Parent is LayoutContentNode && !String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).
					  GetLayoutDefinitionUIElements().Children.
					  FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (actionNode != null)
					return actionNode.DefaultButtonClass;
			}

			return null;
		}

		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			if (this.Parent is LayoutContentNode && !String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).
					 GetLayoutDefinitionUIElements().Children.
					 FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (actionNode != null)
					return actionNode.DefaultImageClass;
			}

			return null;
		}

		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			if (this.Parent is LayoutContentNode && !String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).
					 GetLayoutDefinitionUIElements().Children.
					 FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (actionNode != null)
					return actionNode.DefaultTextClass;
			}

			return null;
		}

		// Returns object, so callers get either null or the slot's DefaultType and must cast the
		// result themselves.
		internal object GetDefaultActionType()
		{
			if (this.Parent is LayoutContentNode && !String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionNode = (this.Parent as LayoutContentNode).
					 GetLayoutDefinitionUIElements().Children.
					 FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (actionNode != null)
					return actionNode.DefaultType;
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

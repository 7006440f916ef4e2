/*
 * Generates the markup, variables and event code for a group of action buttons on a web panel, in
 * one of two renderings chosen by the Render property. In Design mode the actions become table
 * cells split into left and right regions, both for the abstract layout form and for the HTML
 * form. In gxui mode they become a single toolbar control whose items come from a collection
 * variable. For gxui, Initialize emits a call to the LoadOptions event, GenerateLoadOptionsCode
 * fills the toolbar collection with per-action authorization checks, and GenerateExecuteActionCode
 * dispatches presses by action internal name, so the Id written at load time must match the name
 * tested at press time. The layout methods find this node's slot in the layout definition through
 * LayoutSlotName and inject the generated markup or control-name mapping there.
 */
using System;
using System.Xml;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each first argument here (ToolbarOption, ActionsToolbar, LoadOptions and so on) is the id
	/// later passed to GetVariableNameFromId, GetControlNameFromId or GetEventNameFromId, and every
	/// name template includes the node's internal name.
	/// </summary>
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarOptions", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Public, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_Toolbar", false)]
	public class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Design produces plain table markup built from each action's own output; gxui produces
		// one toolbar control filled at runtime from the ToolbarOptions variable.
		public enum RenderEnum
		{
			Design,
			gxui
		}
		#region Properties

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[BaseDesignerNodeVisibleResolver("")]
		public WebPanelBuilderGen.Nodes.ActionsNode.RenderEnum Render
		{
			get { return GetPropertyValue<WebPanelBuilderGen.Nodes.ActionsNode.RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		// Internal name of the actions slot in the parent layout definition. The layout
		// transformation methods and the GetLayoutDefined lookups match it against InternalName,
		// and an empty value makes those lookups return null.
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion

		#region IDesignerNode Members

		// Hides Render when the root web form uses the gxuiWAF generator and shows it otherwise.
		// Any other property name throws; Render is the only property of this class marked with
		// the visibility resolver attribute.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.gxuiWAF)
					return false;
				else
					return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region IInitialize Members

		// Only edit-time initialization in gxui mode produces code: a Do call to the LoadOptions
		// event, so the toolbar collection is filled when the panel initializes for edit. Every
		// other event, and Design mode, yields an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sbExpresion = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.OnInicializeForEdit:
					if (Render == RenderEnum.gxui)
						sbExpresion.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					break;
				case Event_Type.OnUserEvent:
				case Event_Type.OnServerSubmit:
					break;
				default:
					break;
			}
			return sbExpresion.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

		// Declares variables only in gxui mode: an item variable reused for each button, the
		// toolbar collection bound to the control's Data attribute, and an item used as the
		// current drop-down menu. As an iterator, nothing runs until the caller enumerates, and
		// Design mode yields an empty sequence. varParts.KBObject is expected to be a WebPanel,
		// since the cast result is dereferenced.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			FormVariable variable;
			Variable var;
			if (Render == RenderEnum.gxui)
			{
				var webPanel = varParts.KBObject as WebPanel;

				var = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", var);
				variable = new FormVariable(var, "ToolbarOption");
				yield return variable;

				var = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbar", var);
				variable = new FormVariable(var, "ToolbarOptions");
				yield return variable;

				var = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", var);
				variable = new FormVariable(var, "MenuOption");
				yield return variable;
			}
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		// Builds one responsive table row with at most two cells: left-region actions, then
		// right-region actions. A region with no actions contributes no cell, and a node without
		// children returns an empty string rather than an empty table.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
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

		// Every child must implement IWebFormAction, because the filter dereferences the cast
		// result. Left uses the left container class; any other region value, not only Right, gets
		// the right container class. Example: children A(Left), B(Right), C(Left) give one cell
		// holding a table with cells A and C, in child order.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> children = Children.Where(action => (action as IWebFormAction).Region == region);
			string className = (region == Region_Enum.Left) ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";
			if (children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), className));
				sb.Append(WebLayoutHelper.BeginTableRow());
				using (IEnumerator<BaseDesignerNode> enumerator = children.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IWebFormAction action = enumerator.Current as IWebFormAction;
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

		// Collects the actions whose Position equals the given position. For the left grid
		// position it also appends every action whose Position is not among the layout's available
		// regions, so such actions are rendered at the left of the grid. Returns null, not an
		// empty string, when nothing matches.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<BaseDesignerNode> children = Children.Where(c => (c as IWebFormAction).Position == position);
			if (position == "Grid-Associated (Left)")
			{
				children = children.Concat(Children.Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position)));
			}
			if (children.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				using (IEnumerator<BaseDesignerNode> enumerator = children.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IWebFormAction action = enumerator.Current as IWebFormAction;
						sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
						sb.Append(action.GetAbstractWebForm(webFormPart));
						sb.Append(WebLayoutHelper.EndTableCell());
					}
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region IWebFormGenerator Members

		// Design mode writes a two-cell full-width table. The first cell holds Left-region
		// actions; the second, right-aligned, holds every action in any other region, each in
		// child order. gxui mode writes only the toolbar tag, whose items are filled at runtime by
		// the LoadOptions code.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = Render;
			if (render == RenderEnum.Design)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region != Region_Enum.Left)
						continue;
					sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region != Region_Enum.Left)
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
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		// Every attribute ends with a space, so the result can be placed directly between the tag
		// name and the closing slash.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			// The &amp; becomes & once parsed as XML, so the Data attribute names the variable.
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");

			return sb.ToString();
		}

		#endregion

		#region IDynamicLayoutContentNode Members

		// Runs only when there is at least one direct ActionNode child, which also keeps
		// GetAbstractWebForm from returning the empty string that LoadXml would reject. Only the
		// root element's inner XML is kept, so the matched nodes keep their own tag and take the
		// responsive table's id and class. LayoutSlotName must name an actions slot of the layout,
		// since the lookup result is dereferenced without a check.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string abstractCode;

			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				abstractCode = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				XmlNodeList nodes = xml.SelectNodes(actions.AttributesTableXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					WebLayoutHelper.SetProperty(node, "class", "Table_Basic_Widht100Percent");
					node.InnerXml = abstractCode;
				}
			}
		}

		// Same injection for the HTML form, using GetWebForm output and the slot's HTML XPath, and
		// setting controlName instead of id and class.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string webFormCode;

			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				webFormCode = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				XmlNodeList nodes = htmlForm.SelectNodes(actions.AttributesTableHTMLXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = webFormCode;
				}
			}
		}

		// Maps the layout slot's AttributesTable control name to this node's responsive table
		// name. An existing entry for that key is overwritten, and LayoutSlotName must match a
		// slot, as in ApplyTransformation.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[actions.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		#region IMethodsGenerator Members

		// Appends the runtime code for one toolbar item. When the action yields security load
		// code, that code goes to securityChecksb and the item code is wrapped in an If on the
		// activity list entry at nextSecurityActivityIndexBefore, and the reported index advances
		// by one. Example: two secured actions starting at 1 test Item(1) and Item(2) and report
		// 3. Unsecured actions keep the index and emit no If.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCheck = ac.GenerateSecuritySDTLoadCode("");
			bool needSecurityCheck = securityCheck != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (needSecurityCheck)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCheck);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Indents the item lines one level inside the If. tabs is a local copy, so the
				// caller's value is unchanged.
				tabs += "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's internal name, which GenerateExecuteActionCode compares
			// against ButtonPressedId; changing either side breaks dispatch.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image actions get an icon, written as a Link() expression on the image's name
			// from the model.
			if (ac.Type == ActionTypeEnum.Image)
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);

			// addToMainMenu chooses between a top-level toolbar button and an entry in the menu
			// currently being built in MenuOption.
			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);

			if (needSecurityCheck)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		// Returns null in Design mode. Otherwise it builds the LoadOptions body: top-level actions
		// are added as buttons first, then each combo becomes a menu holding its own actions,
		// regardless of their order among the children. The security index starts at 1 and passes
		// through every addActionToLoadEvent call, so each secured action gets its own activity
		// list slot.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render != RenderEnum.Design)
			{
				StringBuilder sb = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				int nextSecurityActivityIndex = 1;
				int nextSecurityActivityIndexAfter = 0;

				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexAfter);
					nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
				}

				// Each combo re-creates the menu variable and fills its Items. The menu is
				// attached to the toolbar only when at least one item passed the authorization
				// checks at runtime, so a menu whose actions are all unauthorized is not added.
				foreach (ComboNode combo in GetChildrenByType<ComboNode>())
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

					foreach (ActionNode childAction in combo.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(childAction, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfter);
						nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
					}

					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.AppendFormat("EndIf\n");
				}
				// Add the checks for the security SDT invocation
				if (nextSecurityActivityIndex > 1)
				{
					sb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				sb.AppendLine(sbLoadUserControlSDT.ToString());
				return sb.ToString(); ;
			}
			return null;
		}

		// Returns null outside gxui. Dispatches on every Action element under this node, including
		// those nested in combos, by comparing the toolbar's ButtonPressedId with the internal
		// name used as the item Id in LoadOptions; each case body comes from the action itself.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb = new StringBuilder();
			if (this.Render == ActionsNode.RenderEnum.gxui)
			{
				sb.AppendFormat("Do Case\n");
				foreach (ActionNode ac in ((IEnumerable<BaseDesignerNode>)this.SelectElements(".//Action")))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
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

		// True in gxui mode, where LoadOptions builds the items, or when this node sits directly
		// in a grid node, whatever the rendering.
		public bool HandlesActionInitialization
		{
			get
			{
				return (Render != RenderEnum.Design || Parent is BaseGridNode);
			}
		}

		// Only the gxui rendering dispatches presses itself, through the ExecuteAction event.
		public bool HandlesActionInvocation
		{
			get
			{
				return Render != RenderEnum.Design;
			}
		}

		// In gxui mode no security code is produced here and the index passes through unchanged,
		// because addActionToLoadEvent already emits each action's checks inside LoadOptions.
		// Design mode defers to the base implementation.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			checkPermission = string.Empty;
			afterIndex = beforeIndex;
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		// Both flags are true only for the gxui toolbar; Design mode reports false.
		public bool AlwaysRendersImages
		{
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		// Looks up, among the parent layout's UI elements, the actions definition whose
		// InternalName equals LayoutSlotName and returns its default button class. Returns null
		// when the slot name is empty, the parent is not a LayoutContentNode, or no definition
		// matches.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsLayoutDefNode = (Parent as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (actionsLayoutDefNode != null)
						return actionsLayoutDefNode.DefaultButtonClass;
				}
			}
			return null;
		}

		// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's default image
		// class, or null under the same conditions.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsLayoutDefNode = (Parent as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (actionsLayoutDefNode != null)
						return actionsLayoutDefNode.DefaultImageClass;
				}
			}
			return null;
		}

		// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's default text
		// class, or null under the same conditions.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsLayoutDefNode = (Parent as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (actionsLayoutDefNode != null)
						return actionsLayoutDefNode.DefaultTextClass;
				}
			}
			return null;
		}


		// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's default action
		// type boxed as object, or null under the same conditions.
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsLayoutDefNode = (Parent as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
					if (actionsLayoutDefNode != null)
						return actionsLayoutDefNode.DefaultType;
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

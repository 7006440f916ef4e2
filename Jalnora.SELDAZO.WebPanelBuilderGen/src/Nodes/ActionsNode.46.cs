/*
 * Groups action children under a single designer node and generates their output in one of several
 * forms, chosen mostly by the Render property. The abstract form is a responsive table with a
 * left-region cell and a right-region cell. The classic form is an HTML table. The gxui form is a
 * single toolbar tag plus generated code: a LoadOptions subroutine that fills the toolbar data and
 * an ExecuteAction event that dispatches on the pressed button. The layout transformation methods
 * find this node's slot by matching LayoutSlotName against the InternalName of layout definition
 * children. For grids, an export action is built lazily from the grid and cached in _exportAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Nodes;
using Artech.Core.Helpers;
using Artech.Core.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.GUI.PropertiesExt;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ControlDefAttribute Definitions
	// The ids in the first argument of each ControlDef, VariableDef and MethodDef are the ones
	// this class passes to GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId.
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Div, ControlVisibilityType_Enum.Invisible,
	   "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Div, ControlVisibilityType_Enum.Invisible,
		"ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Div, ControlVisibilityType_Enum.Invisible,
		"{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Div, ControlVisibilityType_Enum.Invisible,
		"ResponsiveTable_ContainerNode_{InternalName}", true)]
	#endregion

	#region VariableDefAttribute Definitions
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Visible, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Visible, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Visible, "{InternalName}_ToolbarMenu", true)]
	#endregion

	#region MethodDefAttribute Definitions
	[MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_LoadOptions({InternalName})'", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}_Toolbar.ButtonPressed", true)]
	#endregion

	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible=false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Write-only hook: once set, ExportAction takes its grid from here instead of from a
		/// GridNode parent.
		/// </summary>
		internal GridNode DummyActionsGridNode
		{
			set
			{
				_dummyActionsGridNode = value;
			}
		}

		/// <summary>
		/// Used by HasActionWithPosition to test positions of ActionNode children only, without the
		/// export action.
		/// </summary>
		public IEnumerable<ActionNode> Actions => GetChildrenByType<ActionNode>();

		#region DesignTime Properties

		/// <summary>
		/// Selects the generation path: Default gives the classic HTML table, and gxui gives the
		/// toolbar tag plus LoadOptions/ExecuteAction code. GenerateLoadOptionsCode and
		/// HandlesActionInvocation test for not Default, while most other members test for equality
		/// with gxui.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		public ActionsNode.RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}


		/// <summary>
		/// Matched against the InternalName of layout definition children to find this node's
		/// layout slot; read-only in the property grid.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion

		#region Overriden Methods
		/// <summary>
		/// Only "Render" has a resolver; it is shown only when the root web form uses the Generic
		/// generator, and any other property name throws.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				var webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Generic);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// On the Open event with gxui render, emits a Do of the LoadOptions subroutine so the
		/// toolbar data is built when the panel opens; other events or renders yield an empty
		/// string.
		/// </summary>
		string IInitialize.Initialize(string tabs, BaseDesignerNode.Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Open:
					if (this.Render == RenderEnum.gxui) {
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					} 
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Iterator, so the types are parsed only as the caller enumerates; for gxui it yields the
		/// toolbar variable and two item variables bound to the VariableDef ids, and for other
		/// renders it yields nothing.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Genexus.Common.Parts.VariablesPart varParts)
		{
			if (this.Render == RenderEnum.gxui) {
				var webPanel = varParts.KBObject as Genexus.Common.Objects.WebPanel;
				var gxuiToolbar = new Genexus.Common.Variable(webPanel.Variables);
				Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", gxuiToolbar);
				yield return new FormVariable(gxuiToolbar, "ToolbarOptions");
				var gxuiToolbarItem = new Genexus.Common.Variable(webPanel.Variables);
				Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", gxuiToolbarItem);
				yield return new FormVariable(gxuiToolbarItem, "ToolbarOption");
				var gxuiMenuItem = new Genexus.Common.Variable(webPanel.Variables);
				Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", gxuiMenuItem);
				yield return new FormVariable(gxuiMenuItem, "MenuOption");
			}
		}

		/// <summary>
		/// With no children this returns an empty string; otherwise it emits one full-width row,
		/// the left cell before the right cell, and a region with no actions adds no cell at all.
		/// </summary>
		public string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			if(Children.Count() > 0) {
				sb.Append(WebLayoutHelper.BeginResponsiveTable(Genexus.Common.CustomTypes.ResponsiveSizes.Full, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each matching action gets its own cell inside a nested single-row table named from
		/// tableConstant, and the table class depends on the region.
		/// </summary>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, Genexus.Common.Parts.WebFormPart webFormPart, Region_Enum region)
		{
			var actions = from action in Children where ((action as IWebFormAction).Region == region) select action;
			if (actions.Count() > 0)
			{
				var tableClass = region == Region_Enum.Left ? "LanviRaTableActionsLeftContainer" : "K2BTableActionsRightContainer";
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		/// <summary>
		/// The injected dummy grid wins over a GridNode parent; with no grid, or when the grid does
		/// not generate export, this returns null. The first ExportAction created is cached and
		/// returned on later calls.
		/// </summary>
		public IWebFormAction ExportAction()
		{ 
			GridNode grid = null;
			if (_dummyActionsGridNode != null)
				grid = _dummyActionsGridNode;
			else if (this.Parent != null && this.Parent is GridNode)
				grid = this.Parent as GridNode;

			if (grid != null && grid.ShouldGenerateExport())
			{
				if (_exportAction == null)
				{
					_exportAction = new ExportAction((ExportSpreadSheet)grid.ExportGenerator.ExportSpreadSheet, grid);
				}

				return _exportAction;
			}
			return null;
		}

		/// <summary>
		/// Compares the string Position, not the Region enum; the export action counts as well as
		/// ActionNode children.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (this.ExportAction() != null)
			{
				if (this.ExportAction().Position == region)
				{
					return true;
				}
			}

			if (Actions != null && Actions.Where(action => action.Position == region).Count() > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Children come first and the export action follows; Union drops duplicates by default
		/// equality, so one instance appears once.
		/// </summary>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null) {
				return (from c in Children where c is IWebFormAction select c as IWebFormAction).Union(GetStandardActions());
			} else {
				return from c in Children where c is IWebFormAction select c as IWebFormAction;
			}
		}

		/// <summary>
		/// Exact, case-sensitive string match on Position over children plus the export action.
		/// </summary>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return from c in GetAllIWebFormActions() where (c.Position == position) select c;
		}

		/// <summary>
		/// Yields at most one action, the export action, when ExportAction returns one.
		/// </summary>
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
				yield return this.ExportAction();
		}

		/// <summary>
		/// Actions whose Position is not among the layout's available regions, so no layout region
		/// would otherwise place them.
		/// </summary>
		public IEnumerable<IWebFormAction> GetOrphanActions(K2B.Common.LayoutObject layoutObject)
		{
			return from c in GetAllIWebFormActions() where !layoutObject.AvailableActionsRegions.Contains(c.Position) select c;
		}

		/// <summary>
		/// Orphan actions are appended only for the "Grid-Associated (Left)" position. For example,
		/// action A at that position and action B at "Top", with "Top" missing from the layout,
		/// give cells A then B. With no actions the result is null, not an empty string.
		/// </summary>
		public string GenerateAbstractWebFormForGridAssociatedActions(Genexus.Common.Parts.WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, K2B.Common.LayoutObject layoutObject)
		{
			var sb = new StringBuilder();
			IEnumerable<IWebFormAction> Actions = GetActionsWithPosition(position);

			if (position == "Grid-Associated (Left)")
				Actions = Actions.Concat(GetOrphanActions(layoutObject));

			if (Actions.Any())
			{
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction Action in Actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append((Action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Default render puts left-region children in the first cell and right-region children in
		/// the right-aligned second cell, each rendered by its own IWebFormGenerator. Gxui emits a
		/// single self-closing toolbar tag, and any other value gives an empty string.
		/// </summary>
		public string GetWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			RenderEnum render = this.Render;

			if (render == RenderEnum.Default)
			{
				sb.Append(Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in this.Children)
				{ 
					if(action.Region == Region_Enum.Left)
					{
						sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");

				sb.Append(Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());

			return sb.ToString();
		}

		/// <summary>
		/// The control name comes from the ActionsToolbar id, the same name the ExecuteAction event
		/// and the ButtonPressedId checks in GenerateExecuteActionCode use.
		/// </summary>
		private string getGxUIToolbarPropertiesString()
		{
			var sb = new StringBuilder();

			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			// The toolbar's Data is bound to the ToolbarOptions variable that LoadOptions fills.
			// "&amp;" is the escaped form of the & variable prefix inside the attribute.
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");

			return sb.ToString();
		}

		/// <summary>
		/// Parses the abstract form as XML and keeps only the inner XML of its root element. It
		/// then puts that markup into every node the slot's XPath matches and sets each node's id
		/// to the container name, so the slot node takes the place of the dropped outer responsive
		/// table.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			string resultMarkup = null;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode LayoutNode = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<Genexus.Common.Parts.WebFormPart>()));
				resultMarkup = (string)xmlDoc.DocumentElement.InnerXml;

				foreach (XmlNode containerNode in xml.SelectNodes(LayoutNode.AttributesTableXpathSearchExpression))
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(containerNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					containerNode.InnerXml = resultMarkup;
				}
			}
		}

		/// <summary>
		/// Same steps as ApplyTransformation, but for the HTML form: it uses GetWebForm output and
		/// the slot's HTML XPath, and sets controlName instead of id.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			string resultMarkup = null;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Genexus.Common.Parts.WebFormPart>()));
				resultMarkup = (string)xmlDoc.DocumentElement.InnerXml;
				Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode LayoutNode = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				foreach (XmlNode containerNode in htmlForm.SelectNodes(LayoutNode.AttributesTableHTMLXpathSearchExpression))
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(containerNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					containerNode.InnerXml = resultMarkup;
				}
			}
		}

		/// <summary>
		/// Maps the slot's AttributesTable control name to this node's container name, so
		/// references to the layout control resolve to this node's table.
		/// </summary>
		public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode LayoutNode = (Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[LayoutNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");		
		}

		/// <summary>
		/// Appends the item code for one action. When the action returns security load code
		/// (non-null), that code goes to securityChecksb and the item code is wrapped in an If on
		/// the activity list entry at nextSecurityActivityIndexBefore, with the index moved on by
		/// one. For example, before=1 with a secured action writes Item(1) and gives after=2, while
		/// an unsecured action leaves after=1. The extra tab only indents lines inside that If.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter) {			
			string securitySDTLoadCode = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecuritySDT = securitySDTLoadCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecuritySDT) {
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securitySDTLoadCode);
				// The activity list variable is named from the root form node, not this node.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				tabs += "\t";
			}						
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"),ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image-type actions get an Icon line.
			if (ac.Type == ActionTypeEnum.Image) {
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.KBObject.Model), tabs);
			}
			// Top-level actions become toolbar buttons; actions inside a combo become items of the
			// current menu variable.
			if (addToMainMenu){
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			} else {
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}
			if (hasSecuritySDT) {
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		/// <summary>
		/// SelectElements(".//Action") reaches descendants, so actions inside combos also get a
		/// Case. Each Case compares ButtonPressedId with the action's InternalName, the same value
		/// LoadOptions writes into each item's Id. Renders other than gxui return null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				var sb = new StringBuilder();
				sb.Append("Do Case\n");
				foreach (ActionNode actionNode in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), actionNode.InternalName);
					sb.Append(actionNode.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.Append("Endcase\n");
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Output order is the security load lines, then the authorization call, then the toolbar
		/// build, so the If checks follow all security code. Direct actions become buttons first,
		/// then each combo becomes a Menu item holding its actions.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Starts at 1 and is threaded through every action and combo, so each secured action
			// gets its own activity list position in the order its load code was appended.
			int nextSecurityActivityIndex = 1;
			if (this.Render != RenderEnum.Default)
			{
				StringBuilder securitySB = new StringBuilder();
				StringBuilder sbOuter = new StringBuilder();
				sbOuter.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
				{
					string tabs = "";
					int oldNextSecurityActivityIndex = nextSecurityActivityIndex;					
					addActionToLoadEvent(actionNode, securitySB, sbOuter, tabs, oldNextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}

				foreach (ComboNode comboNode in this.GetChildrenByType<ComboNode>()) {
					sbOuter.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbOuter.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), comboNode.InternalName);
					sbOuter.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), comboNode.Caption);
					sbOuter.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
					foreach (ActionNode actionNode in comboNode.GetChildrenByType<ActionNode>()) {
						string tabs = "";
						int oldNextSecurityActivityIndex = nextSecurityActivityIndex;
						addActionToLoadEvent(actionNode, securitySB, sbOuter, tabs, oldNextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}
					// This is a check in the generated code, so a combo whose items were all
					// skipped by authorization adds no empty menu.
					sbOuter.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbOuter.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbOuter.Append("EndIf\n");
				}
				
				// For example, two secured actions leave the index at 3 and the authorization call
				// is emitted; with none the index stays 1 and no call is written.
				if (nextSecurityActivityIndex > 1) {
					securitySB.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"));
				}

				securitySB.AppendLine(sbOuter.ToString());
				return securitySB.ToString();
			}
			return null;
		}

		/// <summary>
		/// The generated methods take no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-entered parameters are not kept for these methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// True for any render other than Default, and whenever the parent is a grid node, whatever
		/// Render is.
		/// </summary>
		public bool HandlesActionInitialization
		{ 
			get  
			{
				return (Render != RenderEnum.Default) || this.Parent is BaseGridNode; // GX WEb Legacy Mode ignores Render property if in a grid.             
			}
		}
		/// <summary>
		/// True only when Render is not Default.
		/// </summary>
		public bool HandlesActionInvocation
		{
			get
			{
				return (Render != RenderEnum.Default);
			}
		}
		/// <summary>
		/// Under gxui this returns no security code, leaves the index unchanged and returns false,
		/// since LoadOptions wraps each action in its own authorization If; other renders defer to
		/// the base.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex) {
			if(this.Render == RenderEnum.gxui){
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			} else {
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		/// <summary>
		/// True only for gxui render.
		/// </summary>
		public bool AlwaysRendersImages
		{
			get
			{
				return (Render == RenderEnum.gxui);
			}
		}

		/// <summary>
		/// True only for gxui render.
		/// </summary>
		public bool AlwaysRendersTooltips
		{
			get
			{
				return (Render == RenderEnum.gxui);
			}
		}
		#endregion

		/// <summary>
		/// Finds the layout definition actions node whose InternalName equals LayoutSlotName under
		/// the parent's layout UI elements. It returns null when the parent is not layout content,
		/// the slot name is empty or no node matches; the three methods below follow the same
		/// lookup and return other defaults.
		/// </summary>
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var actionsNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultButtonClass;
			}
			return null;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var actionsNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultImageClass;
			}
			return null;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var actionsNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultTextClass;
			}
			return null;
		}

		/// <summary>
		/// Returns the slot's DefaultType as an untyped object, or null in the same cases as the
		/// lookups above.
		/// </summary>
		internal object GetDefaultActionType()
		{
			if (this.Parent is LayoutContentNode && !string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var actionsNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultType;
			}
			return null;
		}
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

/*
 * Designer node that groups action children into one container of a generated web panel and
 * produces that container's form markup, variables and event code. The Render property picks the
 * output. Default gives an HTML table with a left cell and a right-aligned cell. gxui gives a
 * toolbar user control whose item SDT is filled by a generated LoadOptions subroutine, run on
 * Enter, while a generated ExecuteAction event dispatches button presses. A separate abstract
 * responsive layout splits children by Region and is spliced into layout-defined XML slots located
 * through LayoutSlotName. An export action is built lazily from the owning grid and joins the
 * position-based action listings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common.ToolboxHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.TableStyles;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible=false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalAndScope, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalAndScope, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalAndScope, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalAndScope, "{InternalName}_Toolbar", false)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.InternalScope, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.InternalScope, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.InternalScope, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.SingleUse, MethodVisibilityType_Enum.InternalAndScope, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.UniqueSingleUse, MethodVisibilityType_Enum.InternalAndScope, "'E_LoadOptions({InternalName})'", true)]
    public partial class ActionsNode :   BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
		// Setter only; a grid assigned here takes precedence over Parent when ExportAction
		// resolves which grid to export.
		internal GridNode DummyActionsGridNode {set {_dummyActionsGridNode = value; }}
		// Cached export action: created on the first ExportAction call that finds an exportable
		// grid, then returned unchanged by later calls while export stays enabled.
		private ExportAction _exportAction;
		[NodePropertyDefinition]
		[Category ("Appearance")]
		[DefaultValue ("Default")]
		[BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render {get { return GetPropertyValue<RenderEnum>("Render"); } set { SetPropertyValue("Render", value); }}
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue ("")]
		public string LayoutSlotName {get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); }}

        // Only ActionNode children are returned; combo children and their nested actions are
        // excluded.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        #region INodeIsVisibleProperty Members

        // Render is shown only when the root WebFormNode uses a generator other than the enum's
        // default value. Any other property name has no resolver and throws.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                var wfGenProp = FormDesignerPart.RootElement as WebFormNode;
                return wfGenProp.WebFormGenerator != default(WebFormGenerators_Enum);
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path)); 
        }
        #endregion

		#region IInitialize Members
		// Only on the Enter event, and only for gxui, emits a Do of the LoadOptions subroutine so
		// the toolbar SDT is filled before display. Every other case returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Enter)
			{
				if (Render == RenderEnum.gxui)
					sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
			}
			return sb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members
		// Iterator, so nothing runs until enumerated. For gxui it declares three variables whose
		// IDs match the VariableDef attributes: one toolbar collection and two toolbar items.
		// Default yields nothing.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (Render == RenderEnum.gxui)
			{
				var objWebPanel = varParts.KBObject as WebPanel;
				Variable v = new Variable(objWebPanel.Variables);
				DataType.ParseInto(objWebPanel.Model, "gxuiToolbar", v);
				yield return new FormVariable(v, "ToolbarOptions");
				// A fresh Variable is created for each FormVariable so the item variables do not
				// share the instance already yielded.
				v = new Variable(objWebPanel.Variables);
				DataType.ParseInto(objWebPanel.Model, "gxuiToolbarItem", v);
				yield return new FormVariable(v, "ToolbarOption");
				v = new Variable(objWebPanel.Variables);
				DataType.ParseInto(objWebPanel.Model, "gxuiToolbarItem", v);
				yield return new FormVariable(v, "MenuOption");
			}
		}
		#endregion
		#region IAbstractWebFormGenerator Members
		// Abstract layout: one responsive full-width table with a single row, holding a
		// left-region cell then a right-region cell, each emitted only when that region has
		// actions. With no children the result is empty. Example: two Left actions and no Right
		// gives one outer cell containing an inner table with two action cells.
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

        // Every child is cast to IWebFormAction to read its Region, so all children must implement
        // that interface. Nothing is appended when the region has no actions.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actions = Children.Where(action => (((IWebFormAction)action).Region == region));
            // Any region other than Right gets the left container class.
            string tableClass = region == Region_Enum.Right ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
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

		#region IWebFormActionsContainer Members

		// Resolves the grid in this order: the assigned dummy grid, then Parent if it is a
		// GridNode, otherwise none. Returns null unless that grid reports ShouldGenerateExport.
		public IWebFormAction ExportAction()
		{
			GridNode exportableGridNode;
			if (_dummyActionsGridNode != null)
				exportableGridNode = _dummyActionsGridNode;
			else
			{
				if (this.Parent is GridNode)
					exportableGridNode = this.Parent as GridNode;
				else
					exportableGridNode = null;
			}

			if (exportableGridNode != null && exportableGridNode.ShouldGenerateExport())
			{
				if (_exportAction == null)
					_exportAction = new ExportAction(exportableGridNode.ExportGenerator.ExportSpreadSheet, exportableGridNode);
				return _exportAction;
			}
			else
				return null;
		}

		// True when any direct ActionNode child, or the export action, has exactly this Position
		// string. Actions nested inside combos are not examined.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null && (Actions.Where(action => action.Position == region).Count() > 0))
				return true;
			if (ExportAction() != null && ExportAction().Position == region)
				return true;
			return false;
		}

		// Child IWebFormAction nodes plus standard actions. Union drops duplicates by default
		// equality, so the export action appears only once.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{ 
			if (GetStandardActions() != null)
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		// Exact, case-sensitive string match on Position across children and the export action.
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{ 
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Yields the export action at most once, and nothing when no exportable grid exists.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (ExportAction() != null)
				yield return ExportAction();
		}

		// Position is tested against the layout's AvailableActionsRegions list.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{ 
			// Returns actions whose regions are not available to the layout.
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Builds a one-row table with one cell per action at the given position. Returns null
		// rather than an empty table when there is nothing to show, so callers can omit it.
		// Example: no action at "Grid-Associated (Right)" returns null.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions = this.GetActionsWithPosition(position);
			if (position == "Grid-Associated (Left)") // Add orphan actions to left region to avoid messing with the UI.
				actions = actions.Concat(GetOrphanActions(layoutObject));
			if (actions.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			else
				return null;
		}
		#endregion
		#endregion

		#region IWebFormGenerator Members

		// Default: a table with one row whose first cell holds Left-region children and whose
		// second, right-aligned cell holds Right-region children. gxui: a single self-closing
		// toolbar tag. Any other Render value yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			RenderEnum renderOption = Render;

			sb = new StringBuilder();

			if (renderOption == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				// Children are iterated as IWebFormAction, so each child must implement it.
				foreach (IWebFormAction action in Children)
				{
					if (((IWebFormAction)action).Region == Region_Enum.Left)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in Children)
				{
					if (((IWebFormAction)action).Region == Region_Enum.Right)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			else if (renderOption == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			return sb.ToString();
		}

		// Data is written with &amp; so the attribute stays valid XML and reads back as an
		// ampersand-prefixed variable reference. Width is fixed at 100%.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		#endregion
		#region IWebFormTransformation Members
		// Runs only when ActionNode children exist. The abstract form parses with a single root
		// (the responsive table), and only its inner markup is kept. Each container matched by the
		// slot's XPath then receives this node's table id and that content, so the container
		// itself becomes the responsive table.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{ 
			string htmlActionsToolbar;
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument d = new XmlDocument();
				// LoadXml requires exactly one root element, which the outer responsive table
				// provides.
				d.LoadXml(GetAbstractWebForm((FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				htmlActionsToolbar = d.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
				// Replace action controls with the action toolbar
				foreach (XmlNode actionsContainer in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(actionsContainer, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					actionsContainer.InnerXml = htmlActionsToolbar;
				}
			}
		}

		// Same splice for the HTML form, matched by the slot's HTML XPath and renamed through
		// controlName instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlActionsToolbar;
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument d = new XmlDocument();
				d.LoadXml(GetWebForm((FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				// For gxui the toolbar tag is the root and has no content, so its outer XML is
				// kept. For Default only the table's inner rows are kept.
				htmlActionsToolbar = Render == RenderEnum.gxui ? d.DocumentElement.OuterXml : d.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
				// Replace action controls with the action toolbar
				foreach (XmlNode actionsContainer in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(actionsContainer, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					actionsContainer.InnerXml = htmlActionsToolbar;
				}
			}
		}

		// Maps the layout slot's AttributesTable control name to this node's responsive table
		// name, overwriting any earlier entry. The variable maps are left untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
			// Responsive:
			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		#endregion

		#region IMethodsGenerator Members

		// Emits load code for one action. If the action produces security load code, it goes to
		// securityChecksb and the item code is wrapped in an If on the activity list entry at the
		// current index. Example: before=3 with security gives Item(3) and after=4; without
		// security after stays 3. addToMainMenu chooses the toolbar's Buttons over the menu's
		// Items.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string loadSecurity = (string)ac.GenerateSecuritySDTLoadCode("");
			bool thereIsSecurityCheck = loadSecurity != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (thereIsSecurityCheck)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", loadSecurity);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Indents the wrapped lines; strings pass by value, so the caller's tabs are
				// unchanged.
				tabs += "\t";
			}
			// The Id written here is the InternalName that GenerateExecuteActionCode compares with
			// ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), (ac.Image as KBObjectReference).GetName(FormDesignerPart.Model), tabs);
			}

			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);

			if (thereIsSecurityCheck)
			{
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		// For gxui builds a Do Case with one Case per Action descendant, comparing the toolbar's
		// ButtonPressedId with the action's InternalName, followed by that action's main method
		// content. Default returns null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sbExecuteAction;
			if (Render == RenderEnum.gxui)
			{
				sbExecuteAction = new StringBuilder();
				sbExecuteAction.Append("Do Case\n");

				// The descendant search also reaches actions nested in combos, unlike
				// GetChildrenByType, so menu items dispatch as well.
				var actions = this.SelectElements(".//Action");
				foreach (ActionNode action in actions)
				{
					sbExecuteAction.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), action.InternalName);
					sbExecuteAction.Append(action.GenerateMainMethodContentForAction());
					sbExecuteAction.AppendLine();
				}
				sbExecuteAction.Append("Endcase\n");
				return sbExecuteAction.ToString(); ;
			}
			return null;
		}

		// Returns null for Default. mainContent gathers security load code, and
		// sbLoadUserControlSDT builds the toolbar: direct actions become buttons, then each combo
		// becomes a menu of its actions. Example: three secured actions use indices 1, 2 and 3,
		// leaving 4, so one authorization call is emitted before the toolbar code.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render == RenderEnum.Default)
				return null;

			// Empty indentation; only secured items gain a tab inside addActionToLoadEvent.
			const string TabString = "";
			int nextSecurityActivityIndex;

			StringBuilder mainContent;
			
			mainContent = new StringBuilder();

			StringBuilder sbLoadUserControlSDT = new StringBuilder();
			// Re-creates the toolbar collection so repeated runs do not append duplicate buttons.
			sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));
			nextSecurityActivityIndex = 1;

			foreach (ActionNode ac in base.GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(ac, mainContent, sbLoadUserControlSDT, TabString, nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
			}
			foreach (ComboNode combo in base.GetChildrenByType<ComboNode>())
			{
				// The single menu variable is reused for each combo; new() clears items left by
				// the previous combo.
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.InternalName);
				sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.Caption);
				sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

				foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, mainContent, sbLoadUserControlSDT, TabString, nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
				}
				// Runtime check: a combo whose items were all skipped, for example as
				// unauthorized, adds no empty menu.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
				sbLoadUserControlSDT.Append("EndIf\n");
			}
			// Above 1 means at least one action added a security check, so the activity list must
			// be authorized once before the IsAuthorized tests run.
			if (nextSecurityActivityIndex > 1)
			{
				mainContent.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}
			// Toolbar code goes last so it follows the security loads and the authorization call.
			mainContent.AppendLine(sbLoadUserControlSDT.ToString());

			return mainContent.ToString();
		}

		// The generated methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion


		// True when Render is not Default, or when the parent is any BaseGridNode.
		public bool HandlesActionInitialization
		{
			get
			{
				return ((this.Render != RenderEnum.Default) || (Parent is BaseGridNode));
			}
		}

		// Depends on Render alone; a grid parent does not count here.
		public bool HandlesActionInvocation
		{
			get
			{
                return ((this.Render != RenderEnum.Default));
			}
		}

		// For gxui no base security code is produced and the index is returned unchanged, because
		// security checks are emitted inside LoadOptions instead. Other renders defer to the base
		// logic.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			else
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

        // True only for the gxui toolbar.
        public bool AlwaysRendersImages 
        {
            get
            {
                return (Render == RenderEnum.gxui) ;
            }
        }

        // True only for the gxui toolbar.
        public bool AlwaysRendersTooltips
        {
            get
            {
                return (Render == RenderEnum.gxui) ;
            }
        }

        // Looks up the LayoutDefinitionActionsNode named by LayoutSlotName in the parent layout's
        // definition and returns its default button class. Returns null when the parent is not a
        // LayoutContentNode, the slot name is empty, or no match exists.
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
				if (actionsNode != null)
					return actionsNode.DefaultButtonClass;
            }
            return null;
        }

        // Same slot lookup as the button class, returning the default image class.
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
        {
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
				if (actionsNode != null)
					return actionsNode.DefaultImageClass;
			}
            return null;
        }

        // Same slot lookup, returning the default text class.
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
        {
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
				if (actionsNode != null)
					return actionsNode.DefaultTextClass;

			}
			return null;
        }

        // Same slot lookup, returning the slot's default action type as an untyped object, or
        // null.
        internal object GetDefaultActionType()
        {
            if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
            {
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName));
				if (actionsNode != null)
					return actionsNode.DefaultType;
			}
            return null;
        }

		#region IHelpableNode Members
		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 19921;
		}
		#endregion
	}
}

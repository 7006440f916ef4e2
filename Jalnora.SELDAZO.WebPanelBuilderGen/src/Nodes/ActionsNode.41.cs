/*
 * Designer node that groups a web panel's action buttons and combos and generates both their
 * markup and their GeneXus event code. Render picks the mode. Default emits an HTML table with
 * children split by Region into a left cell and a right-aligned cell. gxui emits one toolbar
 * control bound to ToolbarOptions: GetVariables declares the toolbar variables,
 * GenerateLoadOptionsCode fills them with per-action authorization checks,
 * GenerateExecuteActionCode dispatches the pressed button, and Initialize calls the load routine
 * when the node is dropped. The layout methods copy the region tables into the slot named by
 * LayoutSlotName, and grids can contribute an export action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Delegating;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	// ============================================================================
	//  ActionsNode - Main Actions
	// ============================================================================
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Member, "{InternalName}_Toolbar.ButtonPressed")]
	[MethodDef("LoadOptions", MethodType_Enum.Once, MethodVisibilityType_Enum.Member, "'E_LoadOptions({InternalName})'")]

	[ControlDef( "ActionsContainerTableLeft", ControlType_Enum.Once, ControlVisibilityType_Enum.Member, "ActionsContainerTableLeft_{InternalName}")]
	[VariableDef( "ToolbarOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOption")]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarMenu")]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Once, ControlVisibilityType_Enum.Member, "ActionsContainerTableRight_{InternalName}")]
	[ControlDef("ActionsToolbar", ControlType_Enum.Once, ControlVisibilityType_Enum.Member, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Once, ControlVisibilityType_Enum.Member, "ResponsiveTable_ContainerNode_{InternalName}")]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOptions")]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Write-only; when set, ExportAction uses this grid in preference to the parent grid.
		/// </summary>
		internal GridNode DummyActionsGridNode
		{
			set { _dummyActionsGridNode = value; }
		}

		public IEnumerable<ActionNode> Actions
		{
			get { return GetChildrenByType<ActionNode>(); }
		}

		/// <summary>
		/// Chooses between the HTML table output (Default) and the gxui toolbar; most generators
		/// below return null or nothing unless the mode matches.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		public RenderEnum Render
		{
			get { return GetPropertyValue<ActionsNode.RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Names the LayoutDefinitionActionsNode slot whose XPath expressions, control names and
		/// default classes this node uses; the transformation methods expect a slot with this name
		/// to exist.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only Render has a rule: it is shown when the root WebFormNode's generator differs from
		/// the enum default. Any other property name reaches the throw.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));			
		}

		/// <summary>
		/// Only a drag-drop in gxui mode produces text, a Do of the LoadOptions subroutine so the
		/// dropped toolbar gets filled; deletes, copies and all other events return an empty
		/// string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.DragDrop:
					if (Render == RenderEnum.gxui)
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					break;
				case Event_Type.Delete:
					break;
				case Event_Type.Copy:
					break;
			}			

			return sb.ToString();
		}

		/// <summary>
		/// Lazy iterator that declares nothing in Default mode. The KBObject is taken as a WebPanel
		/// so its variable collection and model can type the new variables.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render != ActionsNode.RenderEnum.gxui)
				yield break;

			WebPanel wp = varParts.KBObject as WebPanel;
			Variable tempVar;

			// ToolbarOptions holds the whole toolbar and is what the control's Data attribute
			// binds to; ToolbarOption and MenuOption are item-typed variables that the load
			// routine reuses for each button and each menu.
			tempVar = new Variable(wp.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbar", tempVar);
			yield return new FormVariable(tempVar, "ToolbarOptions");

			tempVar = new Variable(wp.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", tempVar);
			yield return new FormVariable(tempVar, "ToolbarOption");

			tempVar = new Variable(wp.Variables);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(wp.Model, "gxuiToolbarItem", tempVar);
			yield return new FormVariable(tempVar, "MenuOption");
		}
		
		/// <summary>
		/// Builds a full-width responsive table with one row whose cells are the left and right
		/// region tables. With no children the result is an empty string.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Enumerable.Count(Children) > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				// Left is appended before Right, so the left cell comes first; a region with no
				// actions adds no cell.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Appends one cell holding a nested one-row table with a cell per action of the given
		/// region, in child order. The right region gets the right-container class; any other
		/// region gets the left-container class.
		/// </summary>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> nodes = Children.Where(action => ((action as IWebFormAction).Region == region));
			string tableClass = (region == Region_Enum.Right) ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
			if (Enumerable.Count(nodes) > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
			
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction child in nodes)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(child.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		
		/// <summary>
		/// Picks the grid: the dummy grid if set, otherwise the parent when it is a GridNode.
		/// Returns null when there is no grid or the grid does not generate export.
		/// </summary>
		public IWebFormAction ExportAction()
		{
			GridNode gridNode = null;

			if (this._dummyActionsGridNode != null)
				gridNode = this._dummyActionsGridNode;
			else if (this.Parent != null && this.Parent is GridNode)
				gridNode = this.Parent as GridNode;

			if (gridNode == null)
				return null; //there is no parent grid, so we cannot generate DDO for exporting		

			if (!gridNode.ShouldGenerateExport())
				return null;

			// Created once and cached; later calls return this same instance even if the dummy
			// grid changes, as long as a grid is still found and export is still enabled.
			if (this._exportAction == null)
				this._exportAction = new ExportAction(gridNode.ExportGenerator.ExportSpreadSheet, gridNode);

			return this._exportAction;
		}

		/// <summary>
		/// True when a direct ActionNode or the export action has the given Position; the caching
		/// in ExportAction makes both of its calls here return the same object.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (this.Actions != null && Enumerable.Count(this.Actions.Where(action => action.Position == region)) > 0)
				return true;

			if (this.ExportAction() != null && this.ExportAction().Position == region)
				return true;

			return false;
		}

		/// <summary>
		/// Children implementing IWebFormAction followed by the standard actions; Union drops
		/// duplicates, so an instance present in both is listed once.
		/// </summary>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (this.GetStandardActions() != null)
				return Enumerable.Union<IWebFormAction>(
								 Enumerable.Cast<IWebFormAction>(Children.Where(c => c is IWebFormAction))
								,GetStandardActions());
			else 
				return Enumerable.Cast<IWebFormAction>(Children.Where(c => c is IWebFormAction));
		}
	
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);				
		}

		/// <summary>
		/// Yields the export action when ExportAction resolves one, otherwise nothing; each
		/// enumeration evaluates ExportAction again.
		/// </summary>
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
				yield return this.ExportAction();
		}
		
		/// <summary>
		/// Actions whose Position is not among the layout's available regions; the left
		/// grid-associated slot collects them.
		/// </summary>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => layoutObject.AvailableActionsRegions.Contains(c.Position) == false);
		}

		/// <summary>
		/// Builds a one-row table of the actions at one position, each in a cell with cellClass.
		/// Returns null rather than an empty table when no action qualifies.
		/// </summary>
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);

			// Orphan actions are appended after the actions that chose this position, so an action
			// whose position the layout does not offer still gets rendered.
			if(position == "Grid-Associated (Left)")
				actions = actions.Concat(GetOrphanActions(layoutObject));
			

			if (!actions.Any())
				return null;

			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (IWebFormAction child in actions)
			{
				sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
				sb.Append(child.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Default lays the children out in a full-width table, left-region actions in the first
		/// cell and right-region actions in a right-aligned second cell. gxui emits only the
		/// toolbar control, whose buttons come from the load routine, not from child markup.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = Render;

			if (render == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");

				//LEFT
				sb.Append("<TD>");
				foreach (IWebFormAction child in Children)
				{
					if (child.Region == Region_Enum.Left)
					{
						sb.Append(child.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");

				//RIGHT
				foreach (IWebFormAction child in Children)
				{
					if (child.Region == Region_Enum.Right)
					{
						sb.Append(child.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
			{
				// The toolbar control binds to the ToolbarOptions variable, which LoadOptions
				// fills at run time; "&amp;" is the XML-escaped "&" variable prefix.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Each attribute is followed by a space so the string can be placed straight inside the
		/// element tag.
		/// </summary>
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"" + "100%" + "\" ");

			return sb.ToString();
		}
		
		/// <summary>
		/// Parses the generated markup and copies only the root element's inner content into every
		/// node matched by the slot's XPath, giving each the responsive table's control name as its
		/// id.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (Enumerable.Any(this.GetChildrenByType<ActionNode>()))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				String innerXml = doc.DocumentElement.InnerXml;
				// The slot is looked up by LayoutSlotName among the layout node's direct children
				// and must be an actions slot for the XPath lookup below.
				LayoutDefinitionActionsNode actionNode = Enumerable.FirstOrDefault(layoutNode.Children, n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (System.Xml.XmlNode node in xml.SelectNodes(actionNode.AttributesTableXpathSearchExpression)) //Responsive
				{
					WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
			}
		}

		/// <summary>
		/// Same as ApplyTransformation, but it uses GetWebForm output and the slot's HTML XPath,
		/// and sets controlName instead of id.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (Enumerable.Any(this.GetChildrenByType<ActionNode>()))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				String innerXml = doc.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionNode = Enumerable.FirstOrDefault(layoutNode.Children, n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (System.Xml.XmlNode node in htmlForm.SelectNodes(actionNode.AttributesTableHTMLXpathSearchExpression)) //Responsive
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
			}
		}

		/// <summary>
		/// Maps the slot's AttributesTable control name to this node's responsive table name,
		/// overwriting any earlier entry for that key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode layoutActionsNode = Enumerable.FirstOrDefault(layoutNode.Children, n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
			controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");		
		}

		/// <summary>
		/// When the action has security code, that code goes to the security builder and the item
		/// is wrapped in an If on the activity-list entry at the given index, indented one more
		/// tab; only then does the index advance. Example: before = 2 and a secured action gives
		/// Item(2) and after = 3; an unsecured action leaves after = 2.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, String tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			String securityCheck = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurityActivityId = securityCheck != null;

			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurityActivityId)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCheck);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				tabs = tabs + "\t";
			}

			// A fresh item per action lets the variable be reused without sharing state with items
			// already added.
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which GenerateExecuteActionCode compares with
			// ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image-type actions get an icon, resolved from the image's name in the model.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
			}

			// Top-level actions become toolbar buttons; combo actions go into the current menu's
			// Items, which the caller adds to the toolbar later.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);

			if (hasSecurityActivityId)
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
		}

		/// <summary>
		/// In gxui mode builds a Do Case with one Case per element selected by .//Action, comparing
		/// the toolbar's ButtonPressedId with the action's InternalName and inlining that action's
		/// main code. Returns null otherwise.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Do Case\n");
				foreach (ActionNode child in this.SelectElements(".//Action"))
				{					
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), child.InternalName);
					sb.Append(child.GenerateMainMethodContentForAction());

					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns null in Default mode. The output puts the security checks first, then the
		/// authorization call if any action is secured, then the code that rebuilds ToolbarOptions.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render == ActionsNode.RenderEnum.Default)
				return null;

			StringBuilder sbAuthorizationText = new StringBuilder();
			StringBuilder sb = new StringBuilder();
			int nextSecurityActivityIndex;
			int nextSecurityActivityIndexAfter;

			sb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
			// Indices start at 1 and are shared by direct and combo actions, so each secured
			// action gets its own entry. Example: three actions with the first and third secured
			// use entries 1 and 2, ending at 3.
			nextSecurityActivityIndex = 1;
			// All direct actions are emitted before any combo, so buttons precede menus in the
			// toolbar whatever the designer order.
			foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(child, sbAuthorizationText, sb, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexAfter);
				nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
			}
			
			foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
			{
				sb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
				sb.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
				sb.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
				sb.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

				foreach (ActionNode child in combo.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(child, sbAuthorizationText, sb, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexAfter);
					nextSecurityActivityIndex = nextSecurityActivityIndexAfter;
				}

				// The menu is added only when it holds at least one item, so a combo with no
				// actions, or with none authorized, adds no empty menu.
				sb.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
				sb.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
				sb.AppendFormat("EndIf\n");
			}
			
			// An index above 1 means some action added security code; the call is placed after
			// those lines and before the toolbar code that tests IsAuthorized.
			if (nextSecurityActivityIndex > 1)
				sbAuthorizationText.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", (this.FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList"));

			sbAuthorizationText.AppendLine(sb.ToString());
			return sbAuthorizationText.ToString();
		}
		
		/// <summary>
		/// Generated methods of this node take no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		/// <summary>
		/// Parameters the user typed on these methods are not kept.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// True in gxui mode, or in Default mode when the parent is a BaseGridNode.
		/// </summary>
		public bool HandlesActionInitialization
		{
			get { return (this.Render != RenderEnum.Default || this.Parent is BaseGridNode); }
		}

		public bool HandlesActionInvocation
		{
			get { return (this.Render != RenderEnum.Default); }
		}
		
		/// <summary>
		/// In gxui mode reports no security code and passes the index through, since
		/// GenerateLoadOptionsCode emits the checks for the toolbar items itself.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{			
			if (Render == RenderEnum.gxui)
			{
				loadSDT = String.Empty;
				checkPermission = String.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			else
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);			
		}

		/// <summary>
		/// True only for the gxui toolbar, as is AlwaysRendersTooltips.
		/// </summary>
		public bool AlwaysRendersImages
		{
			get { return this.Render == ActionsNode.RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return this.Render == ActionsNode.RenderEnum.gxui; }
		}

		/// <summary>
		/// Finds this node's slot among the parent layout content's UI element definitions and
		/// returns its default button class; null when the parent is not layout content,
		/// LayoutSlotName is empty, or no actions slot has that name.
		/// </summary>
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = Enumerable.FirstOrDefault((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
					return layoutDefinitionNode.DefaultButtonClass;
			}
			return null;
		}

		/// <summary>
		/// Same slot lookup, returning the default image class.
		/// </summary>
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = Enumerable.FirstOrDefault((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
					return layoutDefinitionNode.DefaultImageClass;
			}
			return null;
		}

		/// <summary>
		/// Same slot lookup, returning the default text class.
		/// </summary>
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = Enumerable.FirstOrDefault((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
					return layoutDefinitionNode.DefaultTextClass;
			}
			return null;
		}
		
		/// <summary>
		/// Same slot lookup; the nullable result is boxed, so a missing default type becomes a
		/// plain null reference.
		/// </summary>
		internal object GetDefaultActionType()
		{
			ActionTypeEnum? result = null;
			if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionActionsNode layoutDefinitionNode = Enumerable.FirstOrDefault((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionNode != null)
					result = layoutDefinitionNode.DefaultType;
			}
			return result;
		}
		
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}

}

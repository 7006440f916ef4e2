/*
 * Designer node that groups action children and turns them into web form markup, variables and
 * event code. The Render property picks the output: gxui emits a toolbar control bound to SDT
 * variables, filled by the generated LoadOptions code and dispatched by the ExecuteAction code;
 * Default emits a plain table that splits children into left and right cells by Region. The
 * abstract form path builds a responsive table with one nested table per region. The layout
 * transformations reuse that output by parsing it as XML and injecting its inner XML into the
 * layout slot named by LayoutSlotName. An export action is built from a grid node, cached in
 * _exportAction, and merged with the children whenever actions are queried by Position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Auxiliary;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutPersonalization;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsToolbar", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.COMPLEX, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.COMPLEX, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.COMPLEX, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only; when set, this grid takes precedence over a GridNode parent as the source of
		// the export action in ExportAction.
		internal GridNode DummyActionsGridNode
		{
			set
			{
				_dummyActionsGridNode = value;
			}
		}

		// Unlike GetAllIWebFormActions, this yields only ActionNode children and never the export
		// action.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}

		// Selects gxui toolbar output or Default table output. Most generators in this class check
		// it first, and its grid visibility is decided by IsVisibleProperty.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			get
			{
				return GetPropertyValue<RenderEnum>("Render");
			}
			set
			{
				SetPropertyValue("Render", value);
			}
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		// "Render" is the only property with a rule here: it is shown when the root WebFormNode's
		// WebFormGenerator differs from the enum's default value. Any other name throws, so
		// another property given a visibility resolver needs its own branch here.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum));
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Only BeforeLoad in gxui mode produces code: a Do call of the LoadOptions event, which
		// fills the toolbar data before the form loads. Every other event and mode returns an
		// empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder code = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.BeforeLoad:
					if (Render == RenderEnum.gxui)
					{
						code.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.AfterLoad:
					break;
				case Event_Type.AfterShow:
					break;
				default:
					break;
			}

			return code.ToString();
		}

        // Iterator that runs only when enumerated. In gxui mode it yields three variables bound to
        // the ids ToolbarOptions (gxuiToolbar), ToolbarOption and MenuOption (both
        // gxuiToolbarItem), which GenerateLoadOptionsCode fills. In Default mode it yields
        // nothing.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
			WebPanel wp = null;
			Variable wpVariable = null;

			if (Render == RenderEnum.gxui)
			{
				wp = varParts.KBObject as WebPanel;
				wpVariable = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbar", wpVariable);
				yield return new FormVariable(wpVariable, "ToolbarOptions");

				wpVariable = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", wpVariable);
				yield return new FormVariable(wpVariable, "ToolbarOption");

				wpVariable = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", wpVariable);
				yield return new FormVariable(wpVariable, "MenuOption");
			}
        }

		// Returns an empty string when there are no children. Otherwise it builds one responsive
		// table row holding the left region cell and then the right region cell. Because only
		// Children are read, the export action is not rendered here.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder abstractForm = new StringBuilder();
			if (this.Children.Count() > 0)
			{
				abstractForm.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				abstractForm.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref abstractForm, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref abstractForm, webFormPart, Region_Enum.Right);
                abstractForm.Append(WebLayoutHelper.EndTableRow());
                abstractForm.Append(WebLayoutHelper.EndTable());
			}

			return abstractForm.ToString();
		}

		// Every child is treated as an IWebFormAction. If any child has the given region, one cell
		// is appended holding a nested table with one row and one cell per action, in child order.
		// Example: children A(Left), B(Right), C(Left) give a left table with cells A, C and a
		// right table with B. A region with no children adds no cell at all.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
			IEnumerable<BaseDesignerNode> actionsWithRegion = this.Children.Where(action => (action as IWebFormAction).Region == region);
            string defaultClassAttr;
			// Left gets the left container class; any other region value gets the right container
			// class.
			if (region == Region_Enum.Left)
			{
				defaultClassAttr = "LanviRaTableActionsLeftContainer";
			}
			else
			{
                defaultClassAttr = "SELDAZOTableActionsRightContainer";
            }
			if (actionsWithRegion.Count() > 0)
			{
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), defaultClassAttr));
                sb.Append(WebLayoutHelper.BeginTableRow());
				foreach(IWebFormAction action in actionsWithRegion)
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

		// The grid comes from _dummyActionsGridNode first, otherwise from the parent when the
		// parent is a GridNode. The result is null when there is no grid or its
		// ShouldGenerateExport is false.
		public IWebFormAction ExportAction()
		{
			GridNode dummyGridNodeWithExportAction = null;
			if (_dummyActionsGridNode != null)
			{
				dummyGridNodeWithExportAction = _dummyActionsGridNode;
			}
			else if (this.Parent is GridNode)
			{
				dummyGridNodeWithExportAction = this.Parent as GridNode;
			}

			if (dummyGridNodeWithExportAction != null && dummyGridNodeWithExportAction.ShouldGenerateExport())
			{
				// The instance is created once and cached. Later calls return that same object
				// while export generation stays enabled, even if the grid source has changed
				// since.
				if (_exportAction == null)
				{
					_exportAction = new ExportAction(dummyGridNodeWithExportAction.ExportGenerator.ExportSpreadSheet, dummyGridNodeWithExportAction);
				}
				return _exportAction;
			}

			return null;
		}

		// Checks ActionNode children first, then the export action. The repeated ExportAction call
		// returns the cached instance.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null && Actions.Where(action => action.Position == region).Count() > 0)
			{
				return true;
			}
			else if (ExportAction() != null && ExportAction().Position == region)
			{
				return true;
			}
			return false;
		}

		// Children that implement IWebFormAction, combined with the standard actions. Union drops
		// duplicates by default equality, so the export action appears once.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
			{
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
			}
			return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}


		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Deferred iterator: ExportAction is evaluated only when the result is enumerated, and
		// yields zero or one item.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
			{
				yield return this.ExportAction();
			}
		}

		// Orphans are actions whose Position is not among the layout's AvailableActionsRegions, so
		// no layout slot would render them.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// The left grid-associated position also takes the orphan actions, so those still appear
		// somewhere. When nothing is left to render, the result is null rather than an empty
		// table, so callers can skip the container.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actionsToRender = this.GetActionsWithPosition(position);

			if (position == "Grid-Associated (Left)")
			{
				actionsToRender = actionsToRender.Concat(this.GetOrphanActions(layoutObject));
			}

			if (!actionsToRender.Any())
			{
				return null;
			}

			StringBuilder abstractForm = new StringBuilder();
			abstractForm.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
			abstractForm.Append(WebLayoutHelper.BeginTableRow());
			foreach (IWebFormAction action in actionsToRender)
			{
				abstractForm.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
				abstractForm.Append(action.GetAbstractWebForm(webFormPart));
				abstractForm.Append(WebLayoutHelper.EndTableCell());
			}
			abstractForm.Append(WebLayoutHelper.EndTableRow());
			abstractForm.Append(WebLayoutHelper.EndTable());

			return abstractForm.ToString();
		}


		// gxui yields one self-closing toolbar tag. Default yields a single-row table: the first
		// cell holds Left-region children and the right-aligned cell holds Right-region children.
		// Children in other regions are skipped, and any other Render value returns an empty
		// string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder form = null;
			RenderEnum render = this.Render;

			form = new StringBuilder();
			if(render == RenderEnum.gxui)
			{
				form.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			else if (render == RenderEnum.Default)
			{
				form.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				form.Append("<TR>");
				form.Append("<TD>");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region != Region_Enum.Left)
					{
						continue;
					}
					form.Append(action.GetWebForm(webFormPart));
				}
				form.Append("</TD>");

				form.Append("<TD align=\"right\">");
				foreach(IWebFormAction action in this.Children)
				{
					if(action.Region != Region_Enum.Right)
					{
						continue; 
					}
				form.Append(action.GetWebForm(webFormPart));
				}
				form.Append("</TD>");
				form.Append("</TR>");
				form.Append(WebForm.EndTable());
			}
			return form.ToString();
		}

		// Builds the toolbar attribute list, each attribute followed by a space, for the gxui tag
		// in GetWebForm.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar"));
			// The Data attribute references the ToolbarOptions variable; "&amp;" is the
			// XML-escaped "&" that marks a variable.
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		// Does nothing unless there is an ActionNode child. The abstract form is parsed so that
		// only the content inside its outer responsive table element is kept. That content
		// replaces the inner XML of every node matched by the slot's XPath, and each matched
		// node's id becomes this node's responsive table name. The slot is the layout child whose
		// InternalName equals LayoutSlotName.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlActions = null;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument actionsDocument = new XmlDocument();
				actionsDocument.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())); //Hago esto, asi utilizo toda la logica de GetAbstractWebForm
				htmlActions = actionsDocument.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutNodeAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode innerNode in xml.SelectNodes(layoutNodeAction.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(innerNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					innerNode.InnerXml = htmlActions;
				}
			}
		}

		// Same as ApplyTransformation but works on the rendered HTML form. It uses GetWebForm
		// output and the slot's HTML XPath, and sets the controlName attribute instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlActions = null;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument actionsDocument = new XmlDocument();
				actionsDocument.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				htmlActions = actionsDocument.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode layoutNodeAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode innerNode in htmlForm.SelectNodes(layoutNodeAction.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(innerNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					innerNode.InnerXml = htmlActions;
				}
			}
		}

		// Maps the slot's AttributesTable control name to this node's responsive table name, so
		// references to the layout table resolve to the table this node generates.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode layoutNodeAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			controlNameMap[layoutNodeAction.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Appends the code that builds one toolbar item. If the action produces security code,
		// that code goes to securityChecksb and the item code is wrapped in an If on ActivityList
		// at the given index, and the out index advances by one. Otherwise the index is returned
		// unchanged. Example: index 1 with a secured action emits "If
		// &ActivityList.Item(1).IsAuthorized" … "EndIf" and returns 2.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securitySDT = ac.GenerateSecuritySDTLoadCode("");
			bool actionSecurityAdded = securitySDT != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (actionSecurityAdded)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securitySDT);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Indents the item lines that fall inside the If.
				tabs += "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which the Case branches in
			// GenerateExecuteActionCode compare against ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);

			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
			}

			// Top-level actions become toolbar buttons; actions inside a combo become items of the
			// current MenuOption.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);
			}

			if (actionSecurityAdded)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		// gxui only: emits a Do Case over the toolbar's ButtonPressedId, with one Case per element
		// matched by ".//Action". Each Case runs that action's main method content, and its string
		// matches the Id set during LoadOptions. Default mode returns null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Do Case\n");
				foreach (ActionNode action in this.SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), action.InternalName);
					sb.Append(action.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendFormat("Endcase\n");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Runs for any Render other than Default. Direct ActionNode children become buttons first.
		// Then each ComboNode becomes a Menu item whose nested actions fill its Items. A single
		// activity index runs across both loops, so secured actions are numbered 1, 2, … in
		// emission order.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render != RenderEnum.Default)
			{
				StringBuilder sbSecuritySDT = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();

				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));

				int nextActionActivityIndex = 1;

				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					// A copy of the current index is passed in; the out argument writes back the
					// next free index.
					int tempActionIndex = nextActionActivityIndex;
					addActionToLoadEvent(ac, sbSecuritySDT, sbLoadUserControlSDT, "", tempActionIndex, true, out nextActionActivityIndex);
				}

				foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						int tempActionIndex = nextActionActivityIndex;
						addActionToLoadEvent(ac, sbSecuritySDT, sbLoadUserControlSDT, "", tempActionIndex, false, out nextActionActivityIndex);
					}

					// The menu is added only when at runtime it ended up with items, for example
					// not when every nested action failed authorization.
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.AppendFormat("EndIf\n");
				}

				// Only when at least one action was secured. Example: two secured actions leave
				// the index at 3, so the authorization call is emitted.
				if (nextActionActivityIndex > 1)
				{
					sbSecuritySDT.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}

				// Security code is placed before the load code so the authorization results exist
				// before the IsAuthorized checks run.
				sbSecuritySDT.AppendLine(sbLoadUserControlSDT.ToString());
				return sbSecuritySDT.ToString();
			}
			else
			{
				return null;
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
		// True when the toolbar renders actions itself (any non-Default Render) or when the parent
		// is a BaseGridNode.
		public bool HandlesActionInitialization
		{
			get
			{
				return this.Render != RenderEnum.Default || this.Parent is BaseGridNode;
			}
		}

		public bool HandlesActionInvocation
		{
			get
			{
				return this.Render != RenderEnum.Default;
			}
		}

		// In gxui mode it reports no security code and leaves the index unchanged, because
		// per-action checks are emitted inside the LoadOptions code by addActionToLoadEvent. Other
		// modes defer to the base node.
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
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}
		// The gxui toolbar shows images and tooltips for every action; Default leaves that to each
		// action.
		public bool AlwaysRendersImages
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}

		// Needs a non-empty LayoutSlotName and a LayoutContentNode parent. It looks up that
		// parent's layout actions definition whose InternalName equals the slot and returns its
		// DefaultButtonClass, or null when any step fails. The three methods below use the same
		// lookup.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && (this.Parent is LayoutContentNode))
			{
				LayoutDefinitionActionsNode layoutContentNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
					.Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if (layoutContentNode != null)
				{
					return layoutContentNode.DefaultButtonClass; 
				}
				return null;
			}
			return null;
		}

		// Same slot lookup; returns the slot's DefaultImageClass or null.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && (this.Parent is LayoutContentNode))
			{
				LayoutDefinitionActionsNode layoutContentNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
					.Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutContentNode != null)
				{
					return layoutContentNode.DefaultImageClass;
				}
				return null;
			}
			return null;
		}

		// Same slot lookup; returns the slot's DefaultTextClass or null.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && (this.Parent is LayoutContentNode))
			{
				LayoutDefinitionActionsNode layoutContentNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
					.Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutContentNode != null)
				{
					return layoutContentNode.DefaultTextClass;
				}
				return null;
			}
			return null;
		}

		// Same slot lookup; returns the slot's DefaultType as an object, or null when the slot
		// cannot be resolved.
		internal object GetDefaultActionType()
        {
			if (!string.IsNullOrEmpty(LayoutSlotName) && (this.Parent is LayoutContentNode))
            {
				LayoutDefinitionActionsNode layoutContentNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
					.Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				if (layoutContentNode != null)
				{
					return layoutContentNode.DefaultType as object;
				}
				return null;
			}
			return null;
        }

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

/*
 * Designer node for a group of actions in a web panel. It renders those actions into form markup
 * and, in gxui mode, generates the toolbar code. The Render property picks the output. Default
 * emits a table with left and right cells of actions. gxui emits a single toolbar control, plus
 * three variables, a LoadOptions event that fills the toolbar items, and an ExecuteAction handler
 * that dispatches on the pressed button id. The transformation methods copy the rendered markup
 * into the layout-definition slot whose InternalName equals LayoutSlotName. The GetLayoutDefined*
 * helpers read that slot's default classes and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Collections.Generic;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.Editors;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Buttons;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UITypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Associations;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Columns;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Columns.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Columns.Templates;

using Jalnora.SELDAZO.WebPanelBuilderGen.UpgradeRules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Menus.Transformations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("ExecuteAction", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_LoadOptions({InternalName})'", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Protected, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu", true)]
	public partial class ActionsNode : BaseDesignerNode,
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		IVariablesGenerator,
		IMethodsGenerator,
		IInitialize,
		IBaseDesignerNode,
		INodeIsVisibleProperty,
		IDynamicLayoutContentNode
	{
		#region Properties

		// Resolved lazily: the first get caches Parent in _parentGridNode when Parent is a
		// GridNode. If Parent is not a GridNode the field stays null and is rechecked on every
		// get. The setter overrides the cached value. GetEnabledStandardActions depends on this to
		// find the grid's export actions.
		internal GridNode ParentGridNode
		{
			get
			{
				if (_parentGridNode == null)
				{
					if (Parent is GridNode)
						_parentGridNode = Parent as GridNode;
				}
				return _parentGridNode;
			}
            set
            {
                _parentGridNode = value;
            }
		}

		// Actions come from GetChildrenByType<ActionNode>. GenerateLoadOptionsCode walks
		// ActionGroupNode children separately to reach the actions inside groups.
		public IEnumerable<ActionNode> Actions
		{
			get { return GetChildrenByType<ActionNode>(); }
		}
		
		// Stored in the property bag under "Render" and defaults to Default. Its visibility in the
		// property grid is decided by IsVisibleProperty. Almost every generation branch in this
		// class switches on it.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("Default")]
		public ActionsNode.RenderEnum Render
		{
			get{ return GetPropertyValue<ActionsNode.RenderEnum>("Render"); }
			set{ SetPropertyValue("Render", value); }
		}

        // Read-only in the property grid. It names the LayoutDefinitionActionsNode slot, matched
        // by InternalName, used by the transformation methods and the GetLayoutDefined* helpers.
        // An empty value makes those helpers return null.
        [NodePropertyDefinition()]
        [DefaultValue("")]
		[ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

		#endregion

		#region Extensibility Methods

		// Render is visible only when the root WebFormNode's WebFormGenerator differs from the
		// enum's default value. Any other property name reaching this resolver throws
		// WebPanelDesignerException, so a new resolver-bound property needs its own branch here.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName=="Render")
			{ 
                return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum));
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented,propertyName,this.Path));
		}

		// Output is produced only for BeforeEvents with gxui rendering. That output is a Do call
		// to the LoadOptions event, which fills the toolbar items before other events run. Every
		// other event type and render mode returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.AfterEvents:
				case Event_Type.BeforeMethods:
					break;
				case Event_Type.BeforeEvents:
					if (this.Render == ActionsNode.RenderEnum.gxui)
					{
						sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					}
					break;
			}

			return sb.ToString();
		}

		// An iterator, so nothing runs until it is enumerated. The three variables are yielded
		// only for gxui, and their ids match the VariableDef attributes on the class. For any
		// other Render value the sequence is empty.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render == ActionsNode.RenderEnum.gxui)
			{
				WebPanel wp = varParts.KBObject as WebPanel;
				Variable v = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbar", v);
				yield return new FormVariable(v, "ToolbarOptions");

				// MenuOption reuses the toolbar item type because a menu is itself an item, typed
				// Menu, that GenerateLoadOptionsCode adds to ToolbarOptions.Buttons.
				v = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", v);
				yield return new FormVariable(v, "ToolbarOption");

				v = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", v);
				yield return new FormVariable(v, "MenuOption");
			}
		}

		#endregion

		#region Design Time Methods
		// Builds one responsive table holding a single row. The left-region cell comes first, then
		// the right-region cell. With no children it returns an empty string. ApplyTransformation
		// parses this result as XML, so it must stay one well-formed element.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				// The call order fixes the cell order: left actions always precede right actions
				// in the row.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Each child is treated as an IWebFormAction and filtered by Region. A region with no
		// actions adds no cell at all. Otherwise it adds one cell holding a nested table, named
		// from tableConstant and given a CSS class by region, with one cell per action.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// The query is deferred, so Count() and the foreach each re-run the filter over
			// Children.
			IEnumerable<BaseDesignerNode> nodes = this.Children.Where(action => ((action as IWebFormAction).Region == region));
            string tableCssClass = (region == Region_Enum.Right) ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

			if (nodes.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableCssClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (BaseDesignerNode node in nodes)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					
                    IWebFormAction action = node as IWebFormAction;
					sb.Append(action.GetAbstractWebForm(webFormPart));

					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		// Only ActionNode children are checked, by string equality of Position. The grid's
		// standard export actions are ignored here, unlike in GetActionsWithPosition.
		public bool HasActionWithPosition(string region)
		{
			if (this.Actions != null)
			{
				ActionNode actionWithPosition = this.Actions.FirstOrDefault(action => action.Position == region);
				return actionWithPosition != null;
			}
			else
				return false;
		}

		// Merges the IWebFormAction children with the parent grid's enabled export actions. Union
		// drops duplicates by default equality. When there is no parent grid, only the children
		// are returned.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			var toReturn = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			if (this.GetEnabledStandardActions() != null)
				toReturn = toReturn.Union(this.GetEnabledStandardActions());
			return toReturn;
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Returns null rather than an empty sequence when there is no parent grid, so callers must
		// test for null as GetAllIWebFormActions does.
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			var gridNode = this.ParentGridNode;
			if (gridNode == null) return null;
			return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		// An orphan is an action whose Position is not among layoutObject.AvailableActionsRegions.
		// Such an action would not be placed in any region on its own.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Returns null when no action qualifies. Otherwise it returns one table with a cell per
		// action, using the given control name and CSS classes. Positioned actions must have
		// ShouldBeGenerated set. Orphans are appended only for the "Grid-Associated (Left)"
		// position and are not filtered by ShouldBeGenerated. For example, if the layout offers
		// only "Top" and "Grid-Associated (Left)", an action positioned "Bottom" lands in the left
		// table.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject )
		{
            IEnumerable<IWebFormAction> associatedActions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated == true);

			if(position == "Grid-Associated (Left)")
				associatedActions = associatedActions.Concat(GetOrphanActions(layoutObject));

			if (associatedActions.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach(IWebFormAction action in associatedActions)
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
		// Default produces a one-row table: left-region actions go in the first cell and
		// right-region actions in a right-aligned second cell. gxui produces a single self-closing
		// toolbar element. Any other Render value yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			switch (this.Render)
			{
				case ActionsNode.RenderEnum.Default:
					sb = new StringBuilder();
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
					sb.Append("<TR>");
					sb.Append("<TD>");
					// The foreach casts each child, so every child must implement IWebFormAction
					// or the cast throws.
					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region != Region_Enum.Left)
							continue;
						sb.Append(action.GetWebForm(webFormPart));
					}
					sb.Append("</TD>");

					sb.Append("<TD align=\"right\">");
					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region != Region_Enum.Right)
							continue;
						sb.Append(action.GetWebForm(webFormPart));
					}
					sb.Append("</TD>");
					sb.Append("</TR>");
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
					break;
				case ActionsNode.RenderEnum.gxui:
					sb = new StringBuilder();
					sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
					break;
				default:
					sb = new StringBuilder();
					break;
			}
			return sb.ToString();
		}

		// Each attribute is followed by a space. With the naming patterns declared on the class,
		// an InternalName of Actions1 gives ControlName="Actions1_Toolbar" and
		// Data="&amp;Actions1_ToolbarOptions", so the control is bound to the variable that
		// LoadOptions fills.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			// "&amp;" is the XML-escaped "&" that marks a variable reference in the Data
			// attribute.
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");

			return sb.ToString();
		}

		// Runs only when at least one ActionNode child exists. It renders the abstract form and
		// keeps only the inner XML of its root, which drops the outer responsive table element.
		// Then, for each node matched by the slot's XPath, it sets the node's id to this node's
		// responsive table name and replaces its content. LayoutSlotName must match a child of
		// layoutNode.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument d = new XmlDocument();
			    // LoadXml needs a single root element, which GetAbstractWebForm supplies whenever
			    // there are children.
			    d.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = d.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                foreach (XmlNode node in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
                    WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
			}
		}

		// Mirrors ApplyTransformation for the HTML form. It uses GetWebForm output, the slot's
		// HTML XPath, and the controlName attribute instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument d = new XmlDocument();
				d.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string innerXml = d.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
                    WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = innerXml;
				}
            }
		}

		// Maps the slot's AttributesTable control name to this node's responsive table name. This
		// matches the id that ApplyTransformation writes, so references to the layout's table
		// resolve to this node's table. An existing entry for the same key is overwritten.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

        // Appends code that creates one toolbar item for ac. If ac returns security load code,
        // that code goes to securityChecksb and the item block is wrapped in an If on
        // ActivityList.Item(n).IsAuthorized, and the returned index advances by one. For example,
        // the first secured action checks Item(1) and the next checks Item(2). Unsecured actions
        // leave the index unchanged. addToMainMenu decides whether the item joins
        // ToolbarOptions.Buttons or the current MenuOption.Items.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, 
            bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string activityAccessCode = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurityCheck = activityAccessCode != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasSecurityCheck)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(activityAccessCode);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button"); 
            
            // Only image-type actions get an Icon, taken from the Link() of the image's name.
            if (ac.Type == ActionTypeEnum.Image)
            {
                string imgName = ac.Image.GetName(this.FormDesignerPart.Model);
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + imgName + ".Link()");
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }

            if (hasSecurityCheck)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

		#endregion

		#region Implementation of IMethodsGenerator interface
		// Bound to the ExecuteAction method, declared on the toolbar's ButtonPressed. For gxui it
		// emits a Do Case with one Case per action, comparing ButtonPressedId to the action's
		// InternalName, which is the Id that addActionToLoadEvent assigns. The descendant path
		// .//Action also gives a case to actions inside groups. Other render modes return null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == ActionsNode.RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");

				foreach (ActionNode ac in this.SelectElements(".//Action"))
				{
					sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}

				sb.AppendLine("Endcase");
				return sb.ToString();
			}
			else
				return null;
		}

		// Returns null only for Default, so every other render mode gets code. Item code and
		// security code are built in separate buffers. The security buffer comes first in the
		// result, so the authorization results exist before the If checks read them. The activity
		// index starts at 1 and is threaded through every call, top-level actions first and then
		// each group's actions.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (this.Render == ActionsNode.RenderEnum.Default)
				return null;

			StringBuilder securitysb = new StringBuilder();
            StringBuilder sbLoadUserControlSDT = new StringBuilder();
            string tabs = string.Empty;
            int nextSecurityActivityIndex = 1;
            int securityToAdd;

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, securitysb, sbLoadUserControlSDT, tabs, nextSecurityActivityIndex, true, out securityToAdd);
                nextSecurityActivityIndex = securityToAdd;
            }

            foreach (ActionGroupNode actionGroup in this.GetChildrenByType<ActionGroupNode>())
            {
                // Each group resets MenuOption to a new item of type Menu with the group's id and
                // caption, then fills it with the group's actions.
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");
                foreach (ActionNode ac in actionGroup.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, securitysb, sbLoadUserControlSDT, tabs, nextSecurityActivityIndex, false, out securityToAdd);
                    nextSecurityActivityIndex = securityToAdd;
                }
                // The menu is added only when it has items, so a group whose actions all fail
                // authorization does not appear as an empty menu.
                sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                sbLoadUserControlSDT.AppendLine("EndIf\n");
            }

            // An index above 1 means at least one action was secured. For example, two secured
            // actions leave it at 3, and the authorization procedure is called once on the whole
            // activity list.
            if (nextSecurityActivityIndex > 1)
                securitysb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");

            securitysb.AppendLine(sbLoadUserControlSDT.ToString());
			return securitysb.ToString();
		}

		// No parameters are supplied for the generated methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
            return null;
		}

		// User-edited parameters of the generated methods are not preserved.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		#region Implementation of IToolbarButtonSelection
		// True when the render mode is not Default, or when the parent is a BaseGridNode even in
		// Default mode.
		public bool HandlesActionInitialization 
		{ 
			get 
			{
                return this.Render != ActionsNode.RenderEnum.Default || this.Parent as BaseGridNode != null; 
			} 
		}

		// True only outside Default, where the toolbar dispatches presses through
		// GenerateExecuteActionCode.
		public bool HandlesActionInvocation
		{
			get
			{
                return this.Render != ActionsNode.RenderEnum.Default; 
			}
		}
		#endregion

		#region Implementation of IActionWithSecurity
		// In gxui mode security is generated inside LoadOptions, so this returns false with empty
		// code and leaves the index at beforeIndex. Other modes defer to the base implementation.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			afterIndex = beforeIndex;
			if (this.Render == ActionsNode.RenderEnum.gxui)
			{
				loadSDT = String.Empty;
				checkPermission = String.Empty;
				return false;
			}
			else
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion
		// True only in gxui mode.
		public bool AlwaysRendersImages
		{
			get
			{
				return this.Render == ActionsNode.RenderEnum.gxui;
			}
		}
		// True only in gxui mode.
		public bool AlwaysRendersTooltips
		{
			get
			{
				return this.Render == ActionsNode.RenderEnum.gxui;
			}
		}

        // Returns null when LayoutSlotName is empty, when the parent is not a LayoutContentNode,
        // or when no layout-definition actions slot has that InternalName. Otherwise it returns
        // the slot's DefaultButtonClass.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode parentActionsNode =
                (from c in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                where c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName
                select c as LayoutDefinitionActionsNode).FirstOrDefault();

            if (parentActionsNode != null)
                return parentActionsNode.DefaultButtonClass;
            else
                return null;
        }

        // Uses the same slot lookup and null cases as GetLayoutDefinedButtonClassValue, returning
        // the slot's DefaultImageClass.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode parentActionsNode =
                (from c in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                 where c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName
                 select c as LayoutDefinitionActionsNode).FirstOrDefault();

            if (parentActionsNode != null)
                return parentActionsNode.DefaultImageClass;
            else
                return null;
        }

        // Uses the same slot lookup and null cases, returning the slot's DefaultTextClass.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode parentActionsNode =
                (from c in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                 where c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName
                 select c as LayoutDefinitionActionsNode).FirstOrDefault();

            if (parentActionsNode != null)
                return parentActionsNode.DefaultTextClass;
            else
                return null;
        }

        // Uses the same slot lookup and null cases, returning the slot's DefaultType as an object.
        internal object GetDefaultActionType()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode parentActionsNode =
                (from c in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
                 where c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName
                 select c as LayoutDefinitionActionsNode).FirstOrDefault();

            if (parentActionsNode != null)
                return parentActionsNode.DefaultType;
            else
                return null;
        }

		// Returns a constant help page identifier for this node type.
		public override int GetHelpPageId()
		{
			return 19921;
		}
    }
}

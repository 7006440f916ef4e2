/*
 * Builds the generated output of a designer node that holds actions and combos, in several forms:
 * abstract responsive layout markup, HTML form markup, event code and form variables. Render picks
 * the path. Default lays the actions out in tables split by region. gxui emits one toolbar control
 * bound to a toolbar-options variable, which GenerateLoadOptionsCode fills and
 * GenerateExecuteActionCode dispatches on. The layout methods find the layout definition child
 * whose internal name equals LayoutSlotName, and either inject this node's markup into matching
 * XML nodes or read default classes and a default type from it. ExportAction creates one export
 * action the first time it is needed and reuses it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Definitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Group, ControlVisibilityType_Enum.Generate, "ActionsContainerTableLeft_{InternalName}")]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Group, ControlVisibilityType_Enum.Generate, "ActionsContainerTableRight_{InternalName}")]
    [ControlDef("ActionsToolbar", ControlType_Enum.Group, ControlVisibilityType_Enum.Generate, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Generate, "ResponsiveTable_ContainerNode_{InternalName}")]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Generate, "{InternalName}_ToolbarOptions")]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Generate, "{InternalName}_ToolbarOption")]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Generate, "{InternalName}_ToolbarMenu")]
	[MethodDefAttribute("ExecuteAction", MethodType_Enum.UDPCode, MethodVisibilityType_Enum.Generate, "{InternalName}_Toolbar.ButtonPressed")]
    [MethodDefAttribute("LoadOptions", MethodType_Enum.UserControlEvent, MethodVisibilityType_Enum.Generate, "'E_LoadOptions({InternalName})'")]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only link to a grid. When it is set, ExportAction uses this grid ahead of the
		// parent grid to decide whether an export action exists.
		internal GridNode DummyActionsGridNode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
set
			{
				_dummyActionsGridNode = value;
			}
		}

		#region Properties
		// Used by HasActionWithPosition to check positions. The sequence is rebuilt from
		// GetChildrenByType each time it is read.
		public IEnumerable<ActionNode> Actions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get
			{
				return GetChildrenByType<ActionNode>();
			}
		}

		// Default selects the region-split table output and gxui selects the toolbar control.
		// Variables, load code, execute code, security handling and the rendering flags below all
		// branch on this value.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[Category("Appearance")]
		public ActionsNode.RenderEnum Render
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get
			{
				return GetPropertyValue<RenderEnum>("Render");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
set
			{
				SetPropertyValue("Render", value);
			}
		}

		// Marked read-only for the designer. It names the layout definition slot that the
		// transformation and class-lookup methods match against the InternalName of layout
		// children.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get
			{
				return GetPropertyValue<String>("LayoutSlotName");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}
		#endregion
		#region IWebFormGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Render is shown only when the root web form's generator differs from the enum
			// default. Any other property name throws, because Render is the only property this
			// resolver handles.
			if (propertyName == "Render")
			{
				return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder codeToInitialize = new StringBuilder();
			// Only LoadCode contributes code. Variables, WorkVariables and every other event
			// return an empty string.
			switch (event_type)
			{
				case Event_Type.LoadCode:
					if (Render == RenderEnum.gxui)
					{
						// Makes the load code run the LoadOptions event, so the toolbar variables
						// are filled before the toolbar control reads them.
						codeToInitialize.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.Variables:
				case Event_Type.WorkVariables:
					break;
				default:
					break;
			}
			return codeToInitialize.ToString();
		}
		#region IVariablesGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// The three variables exist only under gxui. Each FormVariable pairs a new variable
			// with the id that its VariableDef attribute resolves to a concrete name.
			if (Render == RenderEnum.gxui)
			{
				WebPanel webPanel = varParts.KBObject as WebPanel;

				Variable varToolbarOptions = new Variable(webPanel.Variables);
				// ParseInto gives the new variable the data type named by the string, resolved
				// against the web panel's model.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", varToolbarOptions);
				yield return new FormVariable(varToolbarOptions, "ToolbarOptions");
				
				Variable varToolbarOption = new Variable(webPanel.Variables);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", varToolbarOption);
				yield return new FormVariable(varToolbarOption, "ToolbarOption");
				
				Variable varToolbarMenu = new Variable(webPanel.Variables);
				// MenuOption uses the same item type as ToolbarOption because a menu is itself a
				// toolbar item, typed as Menu and holding child items.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", varToolbarMenu);
				yield return new FormVariable(varToolbarMenu, "MenuOption");
			}
			yield break;
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the result is an empty string, not an empty table.
			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));

				sb.Append(WebLayoutHelper.BeginTableRow());

				// The left call runs before the right call, so the left region's cell always
				// precedes the right region's cell in the row.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Where keeps the children's order, so actions appear in the same order as in the node
			// tree. The region also picks the container's CSS class.
			IEnumerable<BaseDesignerNode> childrenForPosition = this.Children.Where(action => ((action as IWebFormAction).Region == region));			
			string tdClass = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

			// A region with no actions emits no cell, so the row holds zero, one or two cells.
			if (childrenForPosition.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tdClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in childrenForPosition)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					// Each action produces its own markup, wrapped here in a cell of its own.
					sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}	
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
public IWebFormAction ExportAction()
		{
			// A grid set through DummyActionsGridNode wins over a parent grid. The result is null
			// when there is no grid or the grid declines export. The first instance is cached and
			// returned on later calls, so HasActionWithPosition and GetStandardActions, which call
			// this twice, get the same object.
			GridNode grid = null;
			if (this._dummyActionsGridNode != null)
			{
				grid = this._dummyActionsGridNode;
			}
			else if (this.Parent is GridNode)
			{
				grid = this.Parent as GridNode;
			}
			if (grid == null || !grid.ShouldGenerateExport())
			{
				return null;
			}
			if (_exportAction == null)
			{
				_exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);
			}
			return _exportAction;
		}

		// Returns true when any direct action, or the export action, has a Position string exactly
		// equal to region.
		[MethodImpl(MethodImplOptions.NoInlining)]
public bool HasActionWithPosition(string region)
		{
			if (this.Actions != null)
			{
				if (this.Actions.Where(action => action.Position == region).Count() > 0)
				{
					return true;
				}
			}
			if (this.ExportAction() != null && this.ExportAction().Position == region)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Non-action children are filtered out. Union drops duplicates by default equality, so
			// an action that is both a child and a standard action appears once.
			if (this.GetStandardActions() != null)
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
			else
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			// Positions are compared as plain string equality, so a name with different spelling
			// or case does not match.
			return GetAllIWebFormActions().Where(c => ((c as IWebFormAction).Position == position));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public IEnumerable<IWebFormAction> GetStandardActions()
		{
			// This is an iterator, so ExportAction is evaluated when the sequence is enumerated,
			// not when this method is called.
			if (this.ExportAction() != null)
			{
				yield return this.ExportAction();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An orphan is an action whose Position is not among the regions the layout object
			// offers. For example, if the layout offers only "Grid-Associated (Left)", an action
			// positioned "Top" is an orphan.
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{			
			IEnumerable<IWebFormAction> iwebformActions;
			iwebformActions = GetActionsWithPosition(position);
			// Orphans are appended to the left grid-associated table so they still get rendered
			// somewhere.
			if (position == "Grid-Associated (Left)")
			{
				iwebformActions = iwebformActions.Concat(GetOrphanActions(layoutObject));
			}
			// With no actions the method returns null instead of an empty table, so callers can
			// tell that no table was produced.
			if (iwebformActions.Any())
			{
				StringBuilder sb;

				sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in iwebformActions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			else
				return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum renderValue;

			renderValue = Render;
			// Builds a one-row, two-cell table. The first cell holds left-region actions and the
			// right-aligned second cell holds right-region actions, each in child order.
			if (renderValue == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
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
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (renderValue == RenderEnum.gxui)
			{
				// Emits a single self-closing toolbar tag. Its items come at runtime from the
				// ToolbarOptions variable that the LoadOptions code fills.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
			}

			// A render value other than Default or gxui yields an empty string.
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
private string getGxUIToolbarPropertiesString()
		{
			StringBuilder returnString = new StringBuilder();
			returnString.Append(String.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			// The escaped ampersand becomes a plain & once the markup is parsed as XML, so Data
			// refers to the ToolbarOptions variable by name.
			returnString.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			returnString.Append("Width=\"100%\" ");
			return returnString.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlFormContent;

			// Only ActionNode children trigger the injection. The root element of the abstract
			// markup is dropped, and its inner XML replaces the content of every node matched by
			// the slot's XPath, which also gets the responsive table's control name as its id.
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlDocument = new XmlDocument();
				// LoadXml needs one root element. Any ActionNode child makes Children non-empty,
				// so GetAbstractWebForm returns a single responsive table.
				xmlDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				htmlFormContent = xmlDocument.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionsNodeLayoutDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in xml.SelectNodes(actionsNodeLayoutDefinition.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = htmlFormContent;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string htmlFormContent;

			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlDocument = new XmlDocument();
				// Under Default the root is the wrapping table. Under gxui the root is the
				// self-closing toolbar tag, so the inner XML copied into the matched nodes is
				// empty.
				xmlDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				htmlFormContent = xmlDocument.DocumentElement.InnerXml;
				LayoutDefinitionActionsNode actionsNodeLayoutDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in htmlForm.SelectNodes(actionsNodeLayoutDefinition.AttributesTableHTMLXpathSearchExpression))
				{
					// For the HTML form the control name goes into a controlName attribute, not
					// id.
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = htmlFormContent;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{			
			LayoutDefinitionActionsNode actionsNodeLayoutDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
			// Maps the layout definition's attributes-table control name to this node's responsive
			// table name, so references to the layout's control are renamed to this node's
			// control.
			controlNameMap[actionsNodeLayoutDefinition.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion
		#region IMethodsGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// An action with a security check writes that check into securityChecksb and has its
			// item code wrapped in an IsAuthorized test on the current activity index. Only that
			// case advances the index. For example, with indices starting at 1, three actions
			// where only the first and third have checks use indices 1 and 2, and the method
			// returns 3.
			string authCheckId = ac.GenerateSecuritySDTLoadCode("");
			bool addSecurityCode = authCheckId != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (addSecurityCode)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", authCheckId);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Indents the item lines inside the If block. tabs is a local copy, so the
				// caller's indentation is unchanged.
				tabs = tabs + "\t";
			}
			// Each call reuses the single ToolbarOption variable, re-creating it before filling
			// and adding it.
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
			}
			// Top-level actions become toolbar buttons. Actions inside a combo become items of the
			// current MenuOption.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);
			}
			if (authCheckId != null)
			{
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
public string GenerateExecuteActionCode()
		{
			StringBuilder sb = null;
			if (Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				// Emits one Case per Action element found. Each Case compares the toolbar's
				// pressed id with the action's internal name, which addActionToLoadEvent used as
				// the item Id, so a pressed item runs its own action body. Under any other render
				// the method returns null.
				sb.Append("Do Case\n");
				foreach (ActionNode toolbarActionNode in SelectElements(".//Action"))
				{
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), toolbarActionNode.InternalName);
					sb.Append(toolbarActionNode.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}

				sb.Append("Endcase\n");
			}
			return sb != null ? sb.ToString() : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sbLoadUserControlSecurity, sbLoadUserControlSDT;
			
			int securityActivityId = 1, nextActivityIndexAfter;
			// One counter, starting at 1, is shared by top-level actions and all combo actions, so
			// every checked action gets a distinct ActivityList index.
			if (this.Render != RenderEnum.Default)
			{
				sbLoadUserControlSecurity = new StringBuilder();
				sbLoadUserControlSDT = new StringBuilder();

				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));

				securityActivityId = 1;
				foreach (ActionNode child in GetChildrenByType<ActionNode>())
				{
					this.addActionToLoadEvent(child, sbLoadUserControlSecurity, sbLoadUserControlSDT, "", securityActivityId, true, out nextActivityIndexAfter);
					securityActivityId = nextActivityIndexAfter;
				}
	
				foreach (ComboNode comboNode in GetChildrenByType<ComboNode>())
				{
					// Each combo re-creates MenuOption before its child actions are added to its
					// Items.
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), comboNode.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), comboNode.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

					foreach (ActionNode child in comboNode.GetChildrenByType<ActionNode>())
					{
						this.addActionToLoadEvent(child, sbLoadUserControlSecurity, sbLoadUserControlSDT, "", securityActivityId, false, out nextActivityIndexAfter);
						securityActivityId = nextActivityIndexAfter;
					}
					// A menu is added to the toolbar only if at least one of its items passed the
					// checks, so no empty menu is shown.
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.Append("EndIf\n");
				}
				
				// The counter is above 1 only when at least one action added a check. For example,
				// two checked actions leave it at 3, so the list call is emitted.
				if (securityActivityId > 1)
				{
					sbLoadUserControlSecurity.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				// The security lines, including the list call, precede the item-building code, so
				// ActivityList is filled before the IsAuthorized tests read it.
				sbLoadUserControlSecurity.AppendLine(sbLoadUserControlSDT.ToString());
				return sbLoadUserControlSecurity.ToString();
			}

			return null;
						
		}

		// This node declares no parameters for its generated methods.
		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
		#region Security
		// This node initializes actions itself when it renders as a toolbar or sits under a grid.
		// It handles invocation only when not Default.
		public bool HandlesActionInitialization { [MethodImpl(MethodImplOptions.NoInlining)]
get { return (Render != RenderEnum.Default) || (Parent is BaseGridNode); } }
		public bool HandlesActionInvocation { [MethodImpl(MethodImplOptions.NoInlining)]
get { return Render != RenderEnum.Default; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Under gxui, security code is already emitted inside the LoadOptions code. The base
			// output is suppressed and the index is passed through unchanged.
			if (this.Render == RenderEnum.gxui)
			{
				checkPermission = string.Empty;
				loadSDT = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion
		#region Rendering
				// Under gxui, images and tooltips are always rendered. Default leaves this
				// decision to other code.
				public bool AlwaysRendersImages
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get
			{
				return Render == RenderEnum.gxui;
			}
		}
		public bool AlwaysRendersTooltips
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
get
			{
				return Render == RenderEnum.gxui;
			}
		}
		#endregion

		#region Layout
		// Returns null when LayoutSlotName is empty, the parent is not a LayoutContentNode, or no
		// layout actions definition matches the slot name. The next two methods follow the same
		// lookup.
		[MethodImpl(MethodImplOptions.NoInlining)]
internal ClassType GetLayoutDefinedButtonClassValue()
		{
			BaseDesignerNode parentNode;

			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				parentNode = this.Parent;
				if (parentNode is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsNodeLayoutDefinition = 
						((parentNode as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => 
						(c is LayoutDefinitionActionsNode) && 
						((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName))) as LayoutDefinitionActionsNode;
					if (actionsNodeLayoutDefinition != null)
					{
						return actionsNodeLayoutDefinition.DefaultButtonClass;
					}
				}
			}
			return null;
		}
		// Same slot lookup as above, returning the definition's default image class.
		[MethodImpl(MethodImplOptions.NoInlining)]
internal ClassType GetLayoutDefinedImageClassValue()
		{
			BaseDesignerNode parentNode;

			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				parentNode = this.Parent;
				if (parentNode is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsNodeLayoutDefinition =
						((parentNode as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
						(c is LayoutDefinitionActionsNode) &&
						((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName))) as LayoutDefinitionActionsNode;
					if (actionsNodeLayoutDefinition != null)
					{
						return actionsNodeLayoutDefinition.DefaultImageClass;
					}
				}
			}
			return null;
		}

		// Same slot lookup again, returning the definition's default text class.
		[MethodImpl(MethodImplOptions.NoInlining)]
internal ClassType GetLayoutDefinedTextClassValue()
		{
			BaseDesignerNode parentNode;

			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				parentNode = this.Parent;
				if (parentNode is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsNodeLayoutDefinition =
						((parentNode as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c =>
						(c is LayoutDefinitionActionsNode) &&
						((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName))) as LayoutDefinitionActionsNode;
					if (actionsNodeLayoutDefinition != null)
					{
						return actionsNodeLayoutDefinition.DefaultTextClass;
					}
				}
			}
			return null;
		}

		// Returns object, so a definition value comes back boxed as an ActionTypeEnum. A null
		// nullable value boxes to a plain null.
		[MethodImpl(MethodImplOptions.NoInlining)]
internal object GetDefaultActionType()
		{
			BaseDesignerNode parentNode;
			ActionTypeEnum? value;

			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				parentNode = this.Parent;
				if (parentNode is LayoutContentNode)
				{
					LayoutDefinitionActionsNode actionsNodeLayoutDefinition =
						((parentNode as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => 
						(c is LayoutDefinitionActionsNode) && 
						((c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName))) as LayoutDefinitionActionsNode;
					if (actionsNodeLayoutDefinition != null)
					{
						value = actionsNodeLayoutDefinition.DefaultType;
					}
					else
					{
						value = null;
					}
					return value;
				}
			}
			return null;
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

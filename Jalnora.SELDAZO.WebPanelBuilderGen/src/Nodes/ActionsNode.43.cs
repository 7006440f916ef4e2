/*
 * Turns a designer node's action children into generated form markup and event code. The Render
 * setting picks the output. With gxui it declares toolbar variables, produces a LoadOptions
 * routine that fills the toolbar data with buttons and combo menus, and produces a ButtonPressed
 * handler that dispatches on the pressed item's id. With Default it produces a table that splits
 * actions into left and right regions. For layout-based forms, the transformation methods render
 * that markup and put it inside XML nodes that the matching layout slot's XPath expressions
 * select. When a grid should export, an export action built from that grid is cached in
 * _exportAction and joins the action lists.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}_Toolbar.ButtonPressed")]
	[MethodDef("LoadOptions", MethodType_Enum.Protected, MethodVisibilityType_Enum.Internal, "'E_LoadOptions({InternalName})'")]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ActionsContainerTableLeft_{InternalName}")]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOption")]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarMenu")]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons),
	   InternalNameVisible = false)]
	 [ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ActionsContainerTableRight_{InternalName}")]
	 [ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "{InternalName}_Toolbar", false)]
	 [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "ResponsiveTable_ContainerNode_{InternalName}")]
	 [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Local, "{InternalName}_ToolbarOptions")]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		#region Constants
		/// <summary>
		/// Write-only hook: once set, ExportAction takes its grid from this node rather than from
		/// the parent, even when the parent is itself a GridNode.
		/// </summary>
		internal GridNode DummyActionsGridNode
		{
			set { _dummyActionsGridNode = value; }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Only holds what GetChildrenByType&lt;ActionNode&gt; yields for this node. Actions under
		/// ComboNode children are gathered separately in GenerateLoadOptionsCode.
		/// </summary>
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return base.GetChildrenByType<ActionNode>();
			}
		}

		/// <summary>
		/// Chooses between the gxui toolbar output and the plain Default table output. Variables,
		/// LoadOptions, ExecuteAction and the security hooks below all branch on it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Matched against the InternalName of layout definition children to find this node's
		/// LayoutDefinitionActionsNode slot. The transformation methods and class lookups depend on
		/// it.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		#region IIsVisibleProperty Members

		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Only "Render" has a resolver, compared case-sensitively. It is shown unless the root
			// form generator is StandAlone. Any other property given a visibility resolver reaches
			// the throw, so such a property needs its own branch here.
			if (String.Equals(propertyName, "Render"))
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.StandAlone;
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IInitialize Members
		/// <summary>
		/// On load, a gxui node emits a Do call of its LoadOptions subroutine, whose name comes
		/// from the LoadOptions method definition, so the toolbar data is filled. Every other
		/// event, and Default render, returns an empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.OnLoad:
					if (Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.OnInsert:
					break;
				case Event_Type.OnSave:
					break;
				default:
					break;
			}

			return sb.ToString();
		}
		#endregion

		#region Generator Members

		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so nothing is parsed until it is enumerated. Only gxui declares anything:
		/// ToolbarOptions as gxuiToolbar, plus two gxuiToolbarItem variables, ToolbarOption for
		/// buttons and MenuOption for menus. The ids match the VariableDef attributes above.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			//Toolbar Variables
			if (this.Render == RenderEnum.gxui)
			{
				Jalnora.Genexus.Common.Objects.WebPanel wp = varParts.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
				Variable defvar = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbar", defvar);
				yield return new FormVariable(defvar, "ToolbarOptions");
				defvar = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", defvar);
				yield return new FormVariable(defvar, "ToolbarOption");
				defvar = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", defvar);
				yield return new FormVariable(defvar, "MenuOption");
			}
		}

		#endregion IVariablesGenerator Members

		#region IWebFormGenerator Members

		/// <summary>
		/// One full-width responsive table with a single row. The left-region cell is added before
		/// the right-region cell, and each cell appears only if its region has actions.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			this.AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
			this.AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Every child is read as an IWebFormAction to test its Region. Any region other than Right
		/// gets the left container class. Each action sits in its own cell of a nested single-row
		/// table.
		/// </summary>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actions = Children.Where(action => (action as IWebFormAction).Region == region);
			string tableClass = region == Region_Enum.Right ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), tableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction align in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(align.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}
		#endregion

		/// <summary>
		/// A grid set through DummyActionsGridNode wins over a GridNode parent. The ExportAction is
		/// built once and reused on later calls while the grid still generates export. Null means
		/// no grid, or a grid that does not export.
		/// </summary>
		public IWebFormAction ExportAction()
		{
			GridNode gridNode = null;

			if (this._dummyActionsGridNode != null)
				gridNode = _dummyActionsGridNode;
			else if (this.Parent is GridNode)
				gridNode = this.Parent as GridNode;

			if (gridNode != null && gridNode.ShouldGenerateExport())
			{
				if (_exportAction == null)
				{
					_exportAction = new ExportAction(gridNode.ExportGenerator.ExportSpreadSheet, gridNode);
				}
				return _exportAction;
			}

			return null;
		}

		/// <summary>
		/// Determines if the ActionsNode has any action set to the specified "position".
		/// </summary>
		/// <param name="region"></param>
		/// <returns></returns>
		public bool HasActionWithPosition(string region)
		{
			// Direct ActionNode children are checked first, then the export action. The second
			// ExportAction call returns the cached instance.
			if (this.Actions != null && this.Actions.Where(action => action.Position == region).Count() > 0)
				return true;
			else if (this.ExportAction() != null && this.ExportAction().Position == region)
				return true;
			else
				return false;
		}

		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// GetStandardActions is an iterator and yields at most the export action. Union
			// removes duplicate references, so an action listed by both sources appears once,
			// after the children.
			if (GetStandardActions() != null)
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			// Positions are compared by exact string equality.
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (ExportAction() != null)
			{
				yield return ExportAction();
			}
		}

		/// <summary>
		/// An action is orphaned when its Position is not among the layout's available action
		/// regions.
		/// </summary>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		/// <summary>
		/// Builds a single-row table with one cell per action at the given position. The result is
		/// null when there is nothing to render, so callers can leave the slot out.
		/// </summary>
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			StringBuilder sb;
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);

			// The left grid-associated slot also takes orphans. For example, with layout regions
			// {"Top", "Grid-Associated (Left)"}, an action positioned "Bottom" is rendered here
			// rather than lost.
			if (position == "Grid-Associated (Left)")
				actions = actions.Concat(GetOrphanActions(layoutObject));

			if (!actions.Any())
				return null;

			sb = new StringBuilder();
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

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A RenderEnum value with no case below gives an empty string.
			RenderEnum renderSetting = Render;
			switch (renderSetting)
			{
				case RenderEnum.gxui:
					// The whole gxui toolbar is one self-closing user-control tag. Its items come
					// at runtime from the ToolbarOptions data filled by LoadOptions.
					sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
					break;
				case RenderEnum.Default:
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
					sb.Append("<TR>");
					sb.Append("<TD>");
					// Both passes walk all children in order, so actions keep their child order
					// within each region. Left actions go in the first cell and right actions in
					// the right-aligned cell.
					foreach (IWebFormAction action in base.Children)
					{
						if (action.Region == Region_Enum.Left)
						{
							sb.Append(action.GetWebForm(webFormPart));
						}
					}
					sb.Append("</TD>");
					sb.Append("<TD align=\"right\">");
					foreach (IWebFormAction action in base.Children)
					{
						if (action.Region == Region_Enum.Right)
						{
							sb.Append(action.GetWebForm(webFormPart));
						}
					}
					sb.Append("</TD>");
					sb.Append("</TR>");
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
					break;
			}
			
			return sb.ToString();
		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			// Each attribute ends with a space so the fragments can be joined straight into the
			// tag.
			sb.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			// "&amp;" is the escaped form of "&" inside the attribute, so the toolbar is bound to
			// the ToolbarOptions variable.
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		#endregion IWebFormGenerator Members

		#region ILayoutContentGenerator

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Does nothing unless at least one ActionNode child exists. LayoutSlotName must name a
			// LayoutDefinitionActionsNode among layoutNode's children, or the XPath lookup has no
			// slot to read.
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				string html = null;

				LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				IEnumerator enumerator = xml.SelectNodes(layoutActionsNode.AttributesTableXpathSearchExpression).GetEnumerator();
				XmlDocument htmlForm = new XmlDocument();
				// The abstract form is parsed as XML, so it must be well-formed with one root.
				// InnerXml drops that outer responsive table, and each matched node takes its
				// place as the container with the same id.
				htmlForm.LoadXml(this.GetAbstractWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				html = htmlForm.DocumentElement.InnerXml;
				while (enumerator.MoveNext())
				{
					XmlNode currentControl = (XmlNode)enumerator.Current;
					WebLayoutHelper.SetProperty(currentControl, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					// Replacing InnerXml discards whatever the layout placeholder held before.
					currentControl.InnerXml = html;
				}
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Same flow as ApplyTransformation, but for the HTML form: it uses GetWebForm and sets
			// controlName instead of id.
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				string html = null;

				LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				IEnumerator enumerator = htmlForm.SelectNodes(layoutActionsNode.AttributesTableHTMLXpathSearchExpression).GetEnumerator();
				XmlDocument webform = new XmlDocument();
				webform.LoadXml(this.GetWebForm((this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
				// With gxui render the parsed root is the empty toolbar tag, so its InnerXml is
				// empty. The matched nodes are then left with no content.
				html = webform.DocumentElement.InnerXml;
				while (enumerator.MoveNext())
				{
					XmlNode currentControl = (XmlNode)enumerator.Current;
					WebLayoutHelper.SetProperty(currentControl, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					currentControl.InnerXml = html;
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode layoutActionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			// Renames the slot's AttributesTable control to this node's responsive table,
			// replacing any earlier mapping for that key. The variable maps are not touched.
			controlNameMap[layoutActionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		#region Methods Members

		/// <summary>
		/// Appends an action's security snippet to securityChecksb and its toolbar item code to
		/// sbLoadUserControlSDT. A secured item is wrapped in an If on ActivityList.Item(index) and
		/// the index advances by one. For example, with index 1, a secured action tests Item(1) and
		/// returns 2, while an unsecured one returns 1.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string actCheckSecurity = ac.GenerateSecuritySDTLoadCode("");
			bool isThereSecurity = actCheckSecurity != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (isThereSecurity)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", actCheckSecurity);

				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// Adds a tab to indent the item code inside the If. This only affects the lines
				// written by this call.
				tabs += "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs); //START
			// The Id is the action's InternalName, which is the value GenerateExecuteActionCode
			// compares with ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);  //ACTION ID	
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);  //ACTION CAPTION		
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only Image actions get an icon, taken from the image's link.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);  //ACTION IMAGE		
			}

			// Top-level actions become toolbar buttons. Actions inside a combo are added to the
			// current MenuOption's items instead.
			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);

			if (isThereSecurity)
				sbLoadUserControlSDT.Append("EndIf\n");
		}

		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder First_sb = null;
			// Non-gxui render returns null, so no ButtonPressed event body is generated.
			if (this.Render == RenderEnum.gxui)
			{
				First_sb = new StringBuilder();
				First_sb.Append("Do Case\n");
				// ".//Action" searches descendants, so actions inside combo menus also get a Case.
				// This matches the ids that LoadOptions gives them.
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					First_sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					First_sb.Append(ac.GenerateMainMethodContentForAction());
					First_sb.AppendLine();
				}
				First_sb.Append("Endcase\n");
				return First_sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Security snippets and toolbar code go to separate builders. Each security check must
			// run before the code that reads its IsAuthorized flag, so the security code is output
			// first.
			StringBuilder First_securitysb, First_sb;

			// This runs for every render except Default, while Initialize calls it only for gxui.
			if (this.Render != RenderEnum.Default)
			{
				First_securitysb = new StringBuilder();
				First_sb = new StringBuilder();
				First_sb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				// The ActivityList index is 1-based and shared by top-level buttons and menu
				// items, so numbering continues across both loops.
				int nextSecurityActivityIndex = 1;
				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					// The value before the call is passed in. The out parameter writes the
					// advanced index back into the shared counter.
					int localnextSecurityActivityIndex = nextSecurityActivityIndex;
					addActionToLoadEvent(ac, First_securitysb, First_sb, "", localnextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}
				//generate toolbar menus
				foreach (ComboNode combo in GetChildrenByType<ComboNode>())
				{
					First_sb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					First_sb.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					First_sb.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					First_sb.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));
					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						int localnextSecurityActivityIndex = nextSecurityActivityIndex;
						addActionToLoadEvent(ac, First_securitysb, First_sb, "", localnextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}
					// A menu is added only if it got items at runtime. Items whose authorization
					// check fails are never added, so a menu can end up empty.
					First_sb.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					First_sb.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					First_sb.Append("EndIf\n");
				}
				// The index passes 1 only if some action had a security snippet. For example, two
				// secured actions leave it at 3, and the authorization call is emitted once, after
				// all checks are collected.
				if (nextSecurityActivityIndex > 1)
				{
					First_securitysb.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}
				First_securitysb.AppendLine(First_sb.ToString());
				return First_securitysb.ToString();
			}
			return null;
		}


		#endregion


		public string GetMethodParameters(MethodDefAttribute method) { return null; }
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public bool HandlesActionInitialization
		{
			// Also true for any node whose parent is a BaseGridNode, whatever the Render value.
			get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
		}
		public bool HandlesActionInvocation
		{
			get { return (this.Render != RenderEnum.Default); }
		}
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// gxui returns no snippets, leaves the index unchanged and returns false. Its security
			// checks are generated inside the LoadOptions code instead.
			if (Render == RenderEnum.gxui)
			{
				checkPermission = string.Empty;
				loadSDT = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#region IStandardActionVisibility Members
		/// <summary>
		/// Both flags follow the gxui render alone.
		/// </summary>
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

		/// <summary>
		/// Needs a non-empty LayoutSlotName and a LayoutContentNode parent. It takes the first
		/// LayoutDefinitionActionsNode whose InternalName matches, and returns null if any step
		/// fails.
		/// </summary>
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if ((this.LayoutSlotName != null && this.LayoutSlotName != "") && this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
														as LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultButtonClass;
			}
			return null;
		}

		/// <summary>
		/// Same slot lookup as the button class, returning the slot's default image class.
		/// </summary>
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if ((this.LayoutSlotName != null && this.LayoutSlotName != "") && this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
														as LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultImageClass;
			}
			return null;
		}

		/// <summary>
		/// Same slot lookup, returning the slot's default text class.
		/// </summary>
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if ((this.LayoutSlotName != null && this.LayoutSlotName != "") && this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
														as LayoutDefinitionActionsNode;
				if (actionsNode == null)
					return null;
				return actionsNode.DefaultTextClass;
			}
			return null;
		}

		/// <summary>
		/// Returns an object, so a null ActionTypeEnum? boxes to a null reference. Callers get
		/// either null or a boxed ActionTypeEnum.
		/// </summary>
		internal object GetDefaultActionType()
		{
			ActionTypeEnum? ret;
			if ((this.LayoutSlotName != null && this.LayoutSlotName != "") && this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName)
														as LayoutDefinitionActionsNode;
				if (actionsNode == null)
					ret = null;
				else
					ret = actionsNode.DefaultType;
				return ret;
			}
			ret = null;
			return ret;
		}
		#endregion
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

/*
 * Builds the designer node that groups a web panel's action buttons and emits its share of
 * generated form markup and code. How the actions are emitted depends on Render. With gxui they
 * become a toolbar user control, plus three toolbar variables, a LoadOptions routine that fills
 * them and a ButtonPressed dispatcher. With Default they become a plain two-cell table holding the
 * left-region and then the right-region actions. Initialize is what emits the call to LoadOptions
 * on the pre-create load event. The load routine threads a security activity index through every
 * secured action so that each item tests its own entry of the root's ActivityList. For
 * layout-based forms, LayoutSlotName selects the layout-definition slot whose XML this node's
 * rendered markup replaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Load, MethodVisibilityType_Enum.Internal, "'E_LoadOptions({InternalName})'", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}_Toolbar.ButtonPressed", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Static, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Static, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Static, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Static, "{InternalName}_Toolbar", false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		#region Node properties

		// Chooses the output mode. gxui yields the toolbar control and its generated code, Default
		// yields a table of child actions, and any other value makes GetWebForm return an empty
		// string.
		[DefaultValue("Default")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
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

		// Yields the children typed as ActionNode. GenerateLoadOptionsCode reaches the actions
		// inside ComboNode children through a separate loop.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}
		#endregion

		#region Node implementation

		#region IDynamicLayoutContentNode implementation

		// Holds the InternalName of the layout-definition child that this node fills.
		// ApplyTransformation, the transformation map and the GetLayoutDefined helpers all look
		// that slot up by matching InternalName.
		[ReadOnly(true)]
		[NodePropertyDefinition]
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

		// Write-only. When it is set, ExportAction takes its grid from here instead of from
		// Parent.
		internal GridNode DummyActionsGridNode
		{
			set
			{
				_dummyActionsGridNode = value;
			}
		}

		// Render is shown only when the root form's generator is not HTML. Asking about any other
		// property name throws.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return webFormNode.WebFormGenerator != WebFormGenerators_Enum.HTML;
			}
			else throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#endregion

		#region Code generation

		// Contributes code only on OnPreCreateLoad and only for gxui, where it emits a Do of the
		// LoadOptions event so the toolbar data is filled at load. Every other case returns an
		// empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, Nullable<int> index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.OnPreCreateLoad:
					if (this.Render == RenderEnum.gxui)
					{
						sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("LoadOptions"));
					}
					break;
				default: break;
			}
			return sb.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		// Declares the toolbar collection and two toolbar item variables for gxui, bound to the
		// VariableDef ids on this class. For any other Render the iterator yields nothing. Because
		// it is an iterator, the panel cast runs only when it is enumerated.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (Render == RenderEnum.gxui)
			{
				WebPanel panel = varParts.KBObject as WebPanel;

				// A fresh Variable is created for each entry, so each FormVariable gets its own
				// instance.
				Variable variable = new Variable((VariablesPart)panel.Variables);
				DataType.ParseInto(panel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable((VariablesPart)panel.Variables);
				DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable((VariablesPart)panel.Variables);
				DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}

		#endregion

		#region IWebFormGenerator

		// Wraps both regions in one responsive table row: a left-region cell first, then a
		// right-region cell. With no children at all it returns an empty string.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion(
					"ActionsContainerTableLeft", 
					ref sb, 
					webFormPart,
					Region_Enum.Left);

				AddActionsByRegion(
					"ActionsContainerTableRight", 
					ref sb, 
					webFormPart,
					Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			
			return sb.ToString();
		}

		// Emits nothing when no child has the given region. Otherwise it emits a cell holding a
		// named table with a single row and one cell per action. The Where query is lazy, so Count
		// and the foreach each enumerate Children.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actionsInTheRegion = this.Children.Where(action => ((IWebFormAction)action).Region == region);
			// Left gets the left container class, and every other region value gets the right
			// container class.
			string regionClass = region == Region_Enum.Left ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";
			if (actionsInTheRegion.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), regionClass));

				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction webFormAction in actionsInTheRegion)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(webFormAction.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		// Takes the grid from the dummy node if one was set, otherwise from Parent. Returns null
		// when there is no grid or the grid should not generate an export. The ExportAction is
		// built on first use and cached, so later calls return the same instance.
		public IWebFormAction ExportAction()
		{
			GridNode gridNode = _dummyActionsGridNode != null ? _dummyActionsGridNode : Parent as GridNode;
			if (gridNode != null && gridNode.ShouldGenerateExport())
			{
				if (_exportAction == null)
					_exportAction = new ExportAction((ExportSpreadSheet)gridNode.ExportGenerator.ExportSpreadSheet, gridNode);
				return _exportAction;
			}
			return null;
		}

		// Checks the ActionNode children first and then the export action. For example, if no
		// ActionNode has position "X" but the export action does, the result is true.
		public bool HasActionWithPosition(String region)
		{
			bool hasOtherActions = Actions != null && Actions.Where(action => action.Position == region).Count() > 0; 

			if (hasOtherActions) return true;

			if (this.ExportAction() != null && this.ExportAction().Position == region)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// Combines the children that implement IWebFormAction with the standard export action.
		// Union drops any duplicates by default equality.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		// Exact string match on Position, taken over the combined list, so the export action is
		// included.
		public IEnumerable<IWebFormAction> GetActionsWithPosition(String position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Yields the export action once when one exists, and yields nothing otherwise.
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
				yield return this.ExportAction();
		}

		// Orphans are the actions whose Position names no region that the layout makes available.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Collects the actions at the given position. For the left grid-associated position it
		// also appends the orphans, so actions without a valid region still render somewhere.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> webFormActions = GetActionsWithPosition(position);
			if (position == "Grid-Associated (Left)")
			{
				webFormActions = webFormActions.Concat(GetOrphanActions(layoutObject));
			}
			// Returning null rather than an empty table lets the caller omit the table entirely.
			if (!webFormActions.Any())
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (IWebFormAction webFormAction in webFormActions)
			{
				sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
				sb.Append(webFormAction.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		// gxui produces a single toolbar control tag. Default produces a one-row table whose first
		// cell holds the left-region actions and whose right-aligned second cell holds the
		// right-region actions.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = this.Render;
			if (render == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			else if (render == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				// First left
				foreach (IWebFormAction iwfa in this.Children)
				{
					if (iwfa.Region != Region_Enum.Left) continue;
					sb.Append(iwfa.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");

				// Then right
				foreach (IWebFormAction iwfa in this.Children)
				{
					if (iwfa.Region != Region_Enum.Right) continue;
					sb.Append(iwfa.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");

				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			return sb.ToString();
		}

		// Every attribute ends in a space so they concatenate cleanly inside the tag. The Data
		// value is written as an escaped ampersand followed by the ToolbarOptions variable name,
		// because the string goes into XML markup.
		private String getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar"));
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}


		// Runs only when there are ActionNode children. It renders the abstract form and parses
		// it, so that markup must have a single root element. Only the root's inner XML is kept,
		// which drops the outer responsive table element. That inner XML replaces the content of
		// every node matched by the slot's XPath, and each matched node's id is set to this node's
		// responsive-table control name.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlWebForm = new XmlDocument();
				xmlWebForm.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string abstractWebForm = xmlWebForm.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode transformationContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				foreach (XmlNode attributesTableNode in xml.SelectNodes(transformationContainerNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(attributesTableNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					attributesTableNode.InnerXml = abstractWebForm;
				}
			}
		}

		// Follows the same steps as ApplyTransformation but for the HTML form. It renders with
		// GetWebForm, matches with the slot's HTML XPath and sets controlName instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument xmlWebForm = new XmlDocument();
				xmlWebForm.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string abstractWebForm = xmlWebForm.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode transformationContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				
				foreach(XmlNode attributesTableNode in htmlForm.SelectNodes(transformationContainerNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(attributesTableNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					attributesTableNode.InnerXml = abstractWebForm;
				}
			}

		}

		#region Transformation maps
	

		// Maps the slot's AttributesTable control name to this node's responsive-table name,
		// matching the id substitution done in ApplyTransformation. The other maps are left
		// untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode transformationContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			controlNameMap[transformationContainerNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		#endregion


		#endregion

		#region IGenericNodes implementation

		// Appends the code that builds one toolbar item. When the action returns non-null security
		// code, that code goes to the security builder, the item is wrapped in an If on
		// ActivityList.Item(index).IsAuthorized, the index goes up by one and the item lines are
		// indented one more tab. For example, a secured action entered with index 1 tests Item(1)
		// and leaves 2; an unsecured one leaves 1. addToMainMenu decides whether the item is added
		// to the toolbar's Buttons or to the current menu option's Items.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			String securityCode = ac.GenerateSecuritySDTLoadCode("");
			bool securityEnabled = securityCode != null;
			// The out parameter must be assigned on every path, and an unsecured action leaves the
			// index unchanged.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (securityEnabled)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				tabs = tabs + "\t";
			}
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
            // Only image-type actions get an Icon, set to the link of the action's image.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);
			}

			if (securityEnabled)
			{
				sbLoadUserControlSDT.Append("EndIf\n");
			}
		}

		// For gxui, builds a Do Case over every Action element found by the descendant search,
		// which includes the actions inside combos. Each case compares ButtonPressedId with the
		// action's InternalName, the same id LoadOptions assigns, and runs that action's main
		// method content. For any other Render it returns null.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb;
            if (this.Render == RenderEnum.gxui)
            {
                sb = new StringBuilder();
                sb.Append("Do Case\n");
                foreach (ActionNode ac in SelectElements(".//Action"))
                {
                    sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), ac.InternalName);
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.Append("Endcase\n");
                return sb.ToString();
            }
			return null;
		}

		// Returns null for Default, and any other Render goes on. The output starts with all the
		// collected security checks, then the authorization call when one is needed, then the
		// item-building code. The items come after the checks because they read the IsAuthorized
		// entries those checks fill.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sb, sbLoadUserControlSDT;
			// Starts at 1 and is threaded through every addActionToLoadEvent call, so secured
			// actions take consecutive ActivityList indexes.
			int securityActivityCode = 1;
			if (this.Render == RenderEnum.Default)
			{
				return null;
			}

			sb = new StringBuilder();  // Security checks
			sbLoadUserControlSDT = new StringBuilder();
			sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(action, sb, sbLoadUserControlSDT, "", securityActivityCode, true, out securityActivityCode);
			}
			// Each combo becomes a menu whose items are its ActionNode children.
			foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
			{
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.InternalName);
				sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.Caption);
				sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

				foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", securityActivityCode, false, out securityActivityCode);
				}
				// The menu is added to the toolbar only when it holds at least one item, for
				// example when at least one of its actions passed authorization.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
				sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
				sbLoadUserControlSDT.Append("EndIf\n");
			}


			// The counter is above 1 only if at least one action was secured. For example, two
			// secured actions use indexes 1 and 2 and leave 3, so the list authorization call is
			// emitted.
			if (securityActivityCode > 1)
			{
				sb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}
			sb.AppendLine(sbLoadUserControlSDT.ToString());
			return sb.ToString();
		}

		#endregion 

		#region IMethodsGenerator members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion
		#region ISecurityCapable implementation

		// True for any non-Default Render, and also for Default when the parent is a grid node.
		public bool HandlesActionInitialization
		{
			get { return Render != RenderEnum.Default || this.Parent is BaseGridNode; }
		}

		public bool HandlesActionInvocation
		{
			get { return this.Render != RenderEnum.Default; }
		}

		// For gxui it returns false with empty outputs and an unchanged index, because
		// GenerateLoadOptionsCode emits the per-action checks itself. Every other Render defers to
		// the base node.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion

		#region BaseActionNode implementation

		// The gxui toolbar rendering always reports images and tooltips.
		public bool AlwaysRendersImages
		{
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}
		// Each GetLayoutDefined helper here applies the same lookup. It needs a non-empty slot
		// name and a LayoutContentNode parent, then finds the LayoutDefinitionActionsNode whose
		// InternalName equals the slot name. It returns null when any step fails. This one returns
		// that slot's default button class.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && LayoutSlotName == ((LayoutDefinitionActionsNode)c).InternalName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultButtonClass;
				}
			}
			return null;
		}
		// Uses the same slot lookup, returning the default image class or null.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && LayoutSlotName == ((LayoutDefinitionActionsNode)c).InternalName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultImageClass;
				}
			}
			return null;
		}
		// Uses the same slot lookup, returning the default text class or null.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && LayoutSlotName == ((LayoutDefinitionActionsNode)c).InternalName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultTextClass;
				}
			}
			return null;
		}
		// Uses the same slot lookup, returning the slot's default action type as an untyped object
		// or null.
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode layoutDefinitionActionsNode = ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && LayoutSlotName == ((LayoutDefinitionActionsNode)c).InternalName) as LayoutDefinitionActionsNode;
				if (layoutDefinitionActionsNode != null)
				{
					return layoutDefinitionActionsNode.DefaultType;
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

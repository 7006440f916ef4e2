/*
 * Generates the form markup and the event code for a container of action buttons in a web panel
 * designer tree. The Render property picks the output. The static form emits a plain table of left
 * and right actions. The toolbar form emits a toolbar user control, filled by a generated
 * LoadOptions subroutine and dispatched by a generated ButtonPressed event that switches on the
 * pressed id. For responsive layouts, GetAbstractWebForm builds one row of left and right flex
 * tables, and the ApplyTransformation methods parse that markup and inject it into the layout slot
 * named by LayoutSlotName. Actions placed next to a parent grid also include the grid's enabled
 * export generators, and actions whose position the layout offers no region for are folded into
 * the left grid-associated group.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ActionsContainerTableRight_{InternalName}", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("LoadOptions", MethodType_Enum.ContentMethod, MethodVisibilityType_Enum.Implicit, "'E_LoadOptions({InternalName})'", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "{InternalName}_Toolbar", false)]
	[MethodDef("ExecuteAction", MethodType_Enum.PageEvent, MethodVisibilityType_Enum.Implicit, "{InternalName}_Toolbar.ButtonPressed", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Cache for the parent grid, filled lazily by ParentGridNode from Parent or set directly
		// through its setter.
		private GridNode _parentGridNode;

		#region Properties

		internal GridNode ParentGridNode
		{
			get
			{
				// The lookup runs only while the cache is null. A non-grid Parent therefore yields
				// null and is checked again on every access, while a found or assigned grid is
				// kept even if Parent later changes.
				if (_parentGridNode == null)
				{
					_parentGridNode = Parent as GridNode;
				}

				return _parentGridNode;
			}

			set
			{
				_parentGridNode = value;
			}
		}

		// Only children typed as ActionNode; other IWebFormAction children and grid export
		// generators are not part of this list.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}

		// Render selects the generation path for most methods: static_ emits plain table markup,
		// and gxui emits the toolbar control with its variables, load subroutine and button event.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("Default")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		// Holds the InternalName of a LayoutDefinitionActionsNode; the transformation, mapping and
		// class lookup methods use it to find this node's slot in the layout definition.
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}


		#endregion

		#region Methods

		// Only Render has a visibility rule: it is hidden when the root web form uses the
		// staticform generator. Any other property name throws, so each new property given this
		// resolver needs its own branch here.
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if(propertyName == "Render") { return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.staticform; }
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Under gxui, the Start event calls the LoadOptions subroutine so the toolbar data exists
		// before the control renders; Refresh and End add nothing, and the result is then an empty
		// string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			switch (event_type)
			{
				case Event_Type.Start:
					if (Render == RenderEnum.gxui)
					{
						sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					}
					break;
				case Event_Type.Refresh:
				case Event_Type.End:
					break;
			}

			return sb.ToString();
		}

		// Declares the toolbar variables only under gxui: one collection for the whole toolbar and
		// two item variables, reused for every button and every drop-down menu in LoadOptions.
		// Each name comes from its VariableDef pattern, so ToolbarOptions becomes
		// {InternalName}_ToolbarOptions.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			if (Render == RenderEnum.gxui)
			{
				WebPanel webPanel = varPart.KBObject as WebPanel;

				{
					var var = new Variable(webPanel.Variables);
					Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbar", var);
					yield return new FormVariable(var, "ToolbarOptions");
				}

				{
					var var = new Variable(webPanel.Variables);
					Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", var);
					yield return new FormVariable(var, "ToolbarOption");
				}

				{
					var var = new Variable(webPanel.Variables);
					Jalnora.Genexus.Common.Types.DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", var);
					yield return new FormVariable(var, "MenuOption");
				}
			}
		}

		// Returns an empty string when there are no children. Otherwise it emits one full-width
		// responsive table with a single row, the left region's cell before the right one; a
		// region without actions adds no cell.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (Children.Any())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		private void AddActionsByRegion(string tableConstant, ref System.Text.StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Each child is read through IWebFormAction to get its Region; the filter is lazy and
			// is evaluated again by Count() and by the loop below.
			var ctrlActions = Children.Where((action) =>
			{
				Region_Enum r = (action as IWebFormAction).Region;
				return r == region;
			});

			string actionTableClass = region == Region_Enum.Left ? "LanviRaTableActionsLeftContainer" : "K2BTableActionsRightContainer";

			// When no child sits in this region, nothing is written, not even an empty cell.
			if (ctrlActions.Count() > 0)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(GetControlNameFromId(tableConstant), actionTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

				// Each action gets its own cell, with its markup produced by the action's own
				// abstract web form generator.
				foreach (var action in ctrlActions.OfType<IWebFormAction>())
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}
		}

		// Compares the string Position of direct ActionNode children only, so grid export actions
		// never make this true.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null)
			{
				return Actions.FirstOrDefault((action) => action.Position == region) != null;
			}
			return false;
		}

		// Merges child actions with the parent grid's enabled export generators; Union drops
		// repeats by default equality, so an object present in both lists appears once. Without a
		// parent grid only the children are returned.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			var iWebFormActions = Children.Where((c) => c is IWebFormAction).Cast<IWebFormAction>();
			if (GetEnabledStandardActions() != null)
			{
				iWebFormActions = iWebFormActions.Union(GetEnabledStandardActions());
			}

			return iWebFormActions;
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where((c) => c.Position == position);
		}

		// Returns null rather than an empty sequence when there is no parent grid;
		// GetAllIWebFormActions checks for that before merging.
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			if (ParentGridNode != null)
			{
				return ParentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
			}

			return null;
		}

		// An action is orphan when its Position is not among the layout's AvailableActionsRegions:
		// with regions A and B, an action positioned at C is orphan.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Keeps actions at the given position that should be generated. For the left
		// grid-associated position it also appends every orphan action, which does not pass
		// through the ShouldBeGenerated filter. Returns null, not an empty string, when the
		// resulting list is empty.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> _actions;

			_actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

			if (position == "Grid-Associated (Left)")
			{
				_actions = _actions.Concat(GetOrphanActions(layoutObject));
			}

			var sb = new System.Text.StringBuilder();
			if (_actions.Any())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(controlName, actionTableClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in _actions)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Static render builds an outer table with one row of two cells: Left children go in the
		// first cell, Right children in the right-aligned second cell, and other regions are
		// skipped. Every child is cast straight to IWebFormAction. Gxui render emits a single
		// self-closing toolbar element; any other render returns an empty string.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			RenderEnum render = this.Render;
			if (render == RenderEnum.static_)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));//tabla externa de generacion
				sb.Append("<TR>"); // row externa de generacion.
				sb.Append("<TD>");

				IWebFormAction _action;

				foreach (var node in base.Children)
				{
					_action = (IWebFormAction)node;

					if (_action.Region != Region_Enum.Left)
					{
						continue;
					}

					sb.Append(((IWebFormGenerator)_action).GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");

				foreach (var node in base.Children)
				{
					_action = (IWebFormAction)node;

					if (_action.Region != Region_Enum.Right)
					{
						continue;
					}

					sb.Append(((IWebFormGenerator)_action).GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());// cierro la tabla externa.
			}
			else if (render == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		// The Data attribute is written as &amp; so the parsed XML holds the & prefix that marks a
		// variable, binding the toolbar to the ToolbarOptions collection filled by LoadOptions.
		private string getGxUIToolbarPropertiesString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		// Runs only when ActionNode children exist. It renders the abstract form, keeps the inner
		// XML of its root so the responsive table element itself is dropped, and then pours that
		// content into each node matched by the slot's XPath, renaming the node to this
		// container's table id.
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string webFormAsText;
			LayoutDefinitionActionsNode slot = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			if (GetChildrenByType<ActionNode>().Any())
			{
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				// LoadXml needs a single well-formed root element, which GetAbstractWebForm yields
				// as one responsive table whenever children exist.
				document.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				webFormAsText = document.DocumentElement.InnerXml;

				var xNodes = xml.SelectNodes(slot.AttributesTableXpathSearchExpression);
				foreach (System.Xml.XmlNode xNode in xNodes)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(xNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					xNode.InnerXml = webFormAsText;
				}
			}
		}

		// Same flow as ApplyTransformation, but it uses the HTML form produced by GetWebForm, the
		// slot's HTML XPath, and sets controlName instead of id.
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string webFormAsText;
			LayoutDefinitionActionsNode slot = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			if (GetChildrenByType<ActionNode>().Any())
			{
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				document.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				webFormAsText = document.DocumentElement.InnerXml;

				var xNodes = htmlForm.SelectNodes(slot.AttributesTableHTMLXpathSearchExpression);
				foreach (System.Xml.XmlNode xNode in xNodes)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(xNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					xNode.InnerXml = webFormAsText;
				}
			}

		}

		// Maps the slot's placeholder AttributesTable control name to this node's responsive table
		// name, so references to the placeholder resolve to the generated container.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode slot = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

			// Mapping Attribut Table Control
			controlNameMap[slot.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Appends one toolbar item to sbLoadUserControlSDT. When the action returns security load
		// code, that code goes to securityChecksb and the item is wrapped in an If on
		// ActivityList.Item(index).IsAuthorized, and the index moves forward by one. For example,
		// the first secured action reads Item(1) and the second reads Item(2), while unsecured
		// actions use no index.
		private void addActionToLoadEvent(ActionNode ac, System.Text.StringBuilder securityChecksb, System.Text.StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string sdt = ac.GenerateSecuritySDTLoadCode();
			bool hasSdt = (sdt != null);

			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasSdt)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(sdt);

				sbLoadUserControlSDT.AppendLine($"If &{this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Item({nextSecurityActivityIndexBefore}).IsAuthorized");

				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}

			// The same ToolbarOption variable is reset with new() for each action, so every Add
			// receives a fresh item instead of the previous one.
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
			}

			// True adds the item as a top-level toolbar button; false adds it to the current
			// MenuOption, which the caller must have reset for the group beforehand.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}
			else
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}

			if (hasSdt)
			{
				sbLoadUserControlSDT.AppendLine("EndIf");
			}
		}

		// Builds the ButtonPressed event body under gxui: one Case per Action found under this
		// node by the .//Action path, comparing the toolbar's pressed id with the InternalName
		// that LoadOptions stored as the item Id.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.AppendLine("Do Case");
				var actions = base.SelectElements<ActionNode>(".//Action");
				foreach (var action in actions)
				{
					sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + action.InternalName + "\"");
					sb.Append(action.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}

				sb.AppendLine("Endcase");

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Builds the LoadOptions subroutine for any render except static_. counter starts at 1 and
		// passes through each addActionToLoadEvent call as an out value, top-level actions first
		// and then each group's actions, so activity indexes follow that order.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (this.Render != RenderEnum.static_)
			{
				System.Text.StringBuilder sbThis = new System.Text.StringBuilder();
				System.Text.StringBuilder sbLoadUserControlSDT = new System.Text.StringBuilder();

				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

				int counter = 1;

				foreach (ActionNode ac in base.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sbThis, sbLoadUserControlSDT, "", counter, true, out counter);
				}

				foreach (ActionGroupNode group in base.GetChildrenByType<ActionGroupNode>())
				{
					// Each group becomes a menu item, added to the toolbar only if at least one of
					// its actions was added, so a group whose actions all fail authorization does
					// not appear.
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()"); //variable para cada menu
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + group.InternalName + "\"");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + group.Caption + "\"");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");
					
					foreach (ActionNode ac in group.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, sbThis, sbLoadUserControlSDT, "", counter, false, out counter);
					}

					sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
					sbLoadUserControlSDT.AppendLine("EndIf" + "\n");
				}

				// counter above 1 means at least one action emitted security code. The activity
				// list must then be authorized in one call before the If checks read its items,
				// which is why this call precedes the toolbar code.
				if (counter > 1)
				{
					sbThis.AppendLine("K2BIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
				}

				// Security loads and the authorization call come first, then the toolbar-building
				// code, so ActivityList is filled before it is read.
				sbThis.AppendLine(sbLoadUserControlSDT.ToString());

				return sbThis.ToString();
			}
			else
			{
				return null;
			}
		}

		// Neither generated method takes parameters, and user-edited parameters are never kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Initialization is handled for non-static renders or when the node sits in a grid;
		// invocation only for non-static renders, where the ButtonPressed event dispatches
		// actions.
		public bool HandlesActionInitialization
		{
			get
			{
				return Render != RenderEnum.static_ || this.Parent is BaseGridNode;
			}
		}

		public bool HandlesActionInvocation
		{
			get
			{
				return Render != RenderEnum.static_;
			}
		}

		// Under gxui, per-action security checks are already emitted inside LoadOptions. This
		// method adds none, returns false, and leaves the index unchanged; other renders defer to
		// the base node.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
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
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		// The toolbar item carries an icon for image actions and a caption for every action, so
		// gxui reports images and tooltips as always rendered.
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

		// Looks up this node's slot among the parent layout content's UI elements and returns its
		// DefaultButtonClass. It returns null when the parent is not layout content,
		// LayoutSlotName is empty, or no slot matches.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if(Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				var slot = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if(slot == null)
				{
					return null;
				}

				return slot.DefaultButtonClass;
			}
			return null;
		}

		// Same slot lookup as the button class, returning the slot's DefaultImageClass or null.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if(Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				var slot = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if(slot == null)
				{
					return null;
				}

				return slot.DefaultImageClass;
			}
			return null;
		}

		// Same slot lookup, returning the slot's DefaultTextClass or null.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if(Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				var slot = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if(slot == null)
				{
					return null;
				}

				return slot.DefaultTextClass;
			}
			return null;
		}

		// Same slot lookup, returning DefaultType boxed as object; every case without a slot
		// yields null.
		internal object GetDefaultActionType()
		{
			if(Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
			{
				var slot = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				if(slot == null)
				{
					return null;
				}

				return slot.DefaultType;
			}
			return default(ActionTypeEnum?);
		}
		#endregion


		// Returns a fixed help page id, the same regardless of Render or children.
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

/*
 * Holds a set of action nodes and turns them into form markup and generated event code, in one of
 * two render modes chosen by the Render property. In Default mode it emits a plain table with
 * left-region actions in one cell and right-region actions in another. In gxui mode it emits a
 * single toolbar control: a generated LoadOptions routine fills the toolbar's data variable, and a
 * generated ExecuteAction routine dispatches button presses by action name. Separately, an
 * abstract responsive-table layout is built and copied into layout slots, which are matched by
 * LayoutSlotName. Per-action security checks are collected into one block placed ahead of the code
 * that adds toolbar items.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared in these attributes, such as ToolbarOptions, MenuOption, LoadOptions and
	// ActionsToolbar, are the keys that GetVariableNameFromId, GetEventNameFromId and
	// GetControlNameFromId look up throughout this class.
	[NodeDefinitionAttribute("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDefAttribute("MenuOption", VariableVisibilityType_Enum.MethodScope, "{InternalName}_ToolbarMenu", true)]
	[MethodDefAttribute("LoadOptions", MethodType_Enum.RefreshData, MethodVisibilityType_Enum.ProtectedMethod, "'E_LoadOptions({InternalName})'", true)]
	[MethodDefAttribute("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedMethod, "{InternalName}_Toolbar.ButtonPressed", true)]
	[VariableDefAttribute("ToolbarOptions", VariableVisibilityType_Enum.MethodScope, "{InternalName}_ToolbarOptions", true)]
	[VariableDefAttribute("ToolbarOption", VariableVisibilityType_Enum.MethodScope, "{InternalName}_ToolbarOption", true)]

	[ControlDef("ActionsToolbar", ControlType_Enum.ControlAsProperty, ControlVisibilityType_Enum.RenderingMethod, "{InternalName}_Toolbar", false)]

	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.ControlAsProperty, ControlVisibilityType_Enum.RenderingMethod, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.ControlAsProperty, ControlVisibilityType_Enum.RenderingMethod, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.ControlAsProperty, ControlVisibilityType_Enum.RenderingMethod, "ActionsContainerTableRight_{InternalName}", true)]
	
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
		// Lazily caches the parent when it is a GridNode. An explicitly set value takes
		// precedence. While the cache is null, every read checks Parent again, so a node with no
		// grid parent keeps returning null.
		internal GridNode ParentGridNode
		{
			get
			{
				if (_parentGridNode == null && Parent is GridNode)
					_parentGridNode = (GridNode)Parent;
				return _parentGridNode;
			}
			set { _parentGridNode = value; }
		}

		// Yields the ActionNode children found by GetChildrenByType. The layout transformations
		// check whether this is empty to decide whether to produce any output at all.
		public IEnumerable<ActionNode> Actions
		{
			get { return GetChildrenByType<ActionNode>(); }
		}

		// Selects which markup and code path the node uses. Whether the property is shown is
		// decided by IsVisibleProperty through the resolver attribute.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver(""), Category("Appearance"), DefaultValue("Default")]
		public ActionsNode.RenderEnum Render
		{
			get { return GetPropertyValue<ActionsNode.RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		[ReadOnly(true), NodePropertyDefinition, DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		// Only Render has a visibility rule: it is shown when the root WebFormNode's generator
		// differs from the enum's default value. Any other property name throws, so a property
		// that is wired to this resolver but has no rule here fails loudly.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Adds a call to the LoadOptions routine to the Start event, and only in gxui mode, so the
		// toolbar data exists before the toolbar is displayed. Other events, and Default mode,
		// contribute an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder eventBlock = new StringBuilder();

			switch (event_type)
			{
				case Event_Type.Start:
					if (this.Render == RenderEnum.gxui)
						eventBlock.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
					break;
				default:
					break;
			}
			return eventBlock.ToString();
			
		}

		#region Variables
		// An iterator, so nothing runs until the result is enumerated. In gxui mode it yields
		// three variables typed by parsing type names into the web panel's model: a toolbar
		// collection for ToolbarOptions, and toolbar items for ToolbarOption and MenuOption. In
		// Default mode it yields nothing.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			if (this.Render == RenderEnum.gxui)
			{
				var part = varPart.KBObject as WebPanel;

				// A fresh Variable is created for each declaration, so the three variables never
				// share one definition object.
				Variable variable = new Variable(part.Variables);
				DataType.ParseInto(part.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable(part.Variables);
				DataType.ParseInto(part.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable(part.Variables);
				DataType.ParseInto(part.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
		}
		#endregion

		#region Abstract web form
		// Wraps the left and right region tables in one full-width responsive table with a single
		// row; the left cell comes before the right. With no children it returns an empty string
		// rather than an empty table.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Any())
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		// Keeps the children whose Region equals the requested one. If there are any, it emits a
		// cell holding a named table with one row and one cell per action, in child order. A
		// region with no actions adds nothing, so the outer row can end up with two cells, one or
		// none.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actions = Children.Where((BaseDesignerNode action) => (action as IWebFormAction).Region == region);

            string cssClass;
			// Only Right gets the right-hand container class; Left and every other region value
			// get the left-hand class.
			switch (region)
            {
                case Region_Enum.Right:
                    cssClass = "K2BTableActionsRightContainer";
					break;
                default:
                    cssClass = "LanviRaTableActionsLeftContainer";
					break;
            }
			if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), cssClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
            }

        }

		// Compares each direct ActionNode's Position string with the argument. Unlike
		// GetActionsWithPosition, it ignores the standard actions supplied by a parent grid.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null)
				return Actions.FirstOrDefault(action => action.Position == region) != null;
			return false;
		}

		// Combines the children that implement IWebFormAction with the parent grid's enabled
		// standard actions. Union drops duplicates by default equality. With no grid parent, only
		// the children are returned.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			IEnumerable<IWebFormAction> actions;
			actions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			if (this.GetEnabledStandardActions() != null)
				actions = actions.Union(this.GetEnabledStandardActions());
			return actions;
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}



		// Returns null, not an empty sequence, when there is no parent grid, so callers must check
		// for null. Otherwise it returns the grid's export generators whose ShouldBeGenerated is
		// true, evaluated lazily.
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			if (ParentGridNode == null)
				return null;
			return ParentGridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		// An action is an orphan when its Position is not among the layout's available regions.
		// For example, if the layout offers only regions A and B, an action positioned at C is
		// returned here.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return this.GetAllIWebFormActions()
				.Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Takes the generatable actions at the given position. The "Grid-Associated (Left)"
		// position also collects the orphan actions, so actions whose position the layout lacks
		// still get rendered somewhere. The output is one table with one row and one cell per
		// action. Returns null, not an empty string, when there is nothing to render.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions
				= this.GetActionsWithPosition(position)
				.Where(x => x.ShouldBeGenerated);
			if (position == "Grid-Associated (Left)")
				actions = actions.Concat(this.GetOrphanActions(layoutObject));

			if (actions.Any())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}
			return null;
		}

		#endregion
		#region WebForm
		// In Default mode it walks the children twice: first for Left-region actions in the plain
		// cell, then for Right-region actions in the right-aligned cell. Actions in any other
		// region are not rendered. In gxui mode it emits one toolbar tag. Any other Render value
		// yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			RenderEnum render = this.Render;

			if (render == RenderEnum.Default)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		// Binds the toolbar to the ToolbarOptions variable. The ampersand of the variable
		// reference is written as &amp; so the attribute stays well-formed, because
		// ApplyTransformationToHtmlForm parses this output with LoadXml.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		#endregion

		#region LayoutUpdate Stuff

		// Renders the abstract form, parses it, and keeps only the inner XML of its root, dropping
		// the outer responsive table element. It then finds the layout slot whose InternalName
		// equals LayoutSlotName. Each element matched by the slot's XPath takes that content and
		// receives the container's id, so the layout's own element stands in for the responsive
		// table. This relies on such a slot existing in layoutNode.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string actionsHTML = null;

			if (this.Actions.Any()) //If no action exists the container generated by the layout is not needed.
			{
				XmlDocument tableDoc = new XmlDocument();
				// Actions.Any() guarantees that Children is non-empty, so GetAbstractWebForm
				// returns a single-rooted table here rather than the empty string that LoadXml
				// would reject.
				tableDoc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				actionsHTML = tableDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode slotNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				XmlNodeList tableElementsList = xml.SelectNodes(slotNode.AttributesTableXpathSearchExpression);
				foreach (XmlNode tableElement in tableElementsList)
				{
					WebLayoutHelper.SetProperty(tableElement, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					tableElement.InnerXml = actionsHTML;
				}
			}

		}

		// Does the same as ApplyTransformation for the HTML form. It uses GetWebForm output and
		// the slot's HTML XPath, and stamps the controlName attribute instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string actionsHTML = null;

			if (this.Actions.Any()) //If no action exists the container generated by the layout is not needed.
			{
				XmlDocument ctrlAsPropDoc = new XmlDocument();
				ctrlAsPropDoc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				actionsHTML = ctrlAsPropDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode slotNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				XmlNodeList tableElementsList = htmlForm.SelectNodes(slotNode.AttributesTableHTMLXpathSearchExpression);
				foreach (XmlNode tableElement in tableElementsList)
				{
					WebLayoutHelper.SetProperty(tableElement, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					tableElement.InnerXml = actionsHTML;
				}
			}
		}

		// Maps the slot's AttributesTable control name to this node's container control name, so
		// references to the layout's table resolve to the responsive table. Assigning by index
		// overwrites any earlier entry for that key. The variable maps are left untouched.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode slotNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);

			controlNameMap[slotNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		#region Actions that depend on context

		// Emits the code that builds one toolbar item. If the action yields security code, that
		// code goes into the security buffer and the item code is wrapped in an If on the activity
		// list entry at the current index, which is then advanced. For example, index 3 in gives a
		// check on Item(3) and 4 out. Actions without security code are added unconditionally and
		// leave the index unchanged. addToMainMenu chooses between the toolbar's top-level Buttons
		// and the current MenuOption's Items.
		private void addActionToLoadEvent(ActionNode ac, System.Text.StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCode = (ac as BaseStandaloneAction).GenerateSecuritySDTLoadCode();
			bool hasSecurityCode = securityCode != null;

			// Starts from the incoming index so that an action without security code passes the
			// index through unchanged.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurityCode)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securityCode);
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
			}

			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
			// The Id is the action's InternalName, which is the same value
			// GenerateExecuteActionCode compares with ButtonPressedId.
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
			// Only image-type actions get an Icon, taken from the link of the action's image.
			if (ac.Type == ActionTypeEnum.Image)
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");

			if (addToMainMenu)
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			else
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");

			if (hasSecurityCode)
				sbLoadUserControlSDT.AppendLine("EndIf");
		}

		// Produces the ExecuteAction handler in gxui mode only; otherwise it returns null. It
		// emits a Do Case with one Case per Action element selected by the path .//Action, which
		// in XPath terms matches at any depth. That covers actions inside groups, which
		// LoadOptions adds as menu items.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				foreach (ActionNode action in base.SelectElements<ActionNode>(".//Action"))
				{
					sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + action.InternalName + "\"");
					sb.Append(action.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendLine("Endcase");
				return sb.ToString();
			}
			return null;
		}

		// Runs for any non-Default render. It fills two buffers: security checks and
		// toolbar-loading code. The result is the checks, then an optional authorization call,
		// then the loading code. The index starts at 1 and advances first over direct actions,
		// then over each group's actions. For example, two secured direct actions and one secured
		// grouped action use indices 1, 2 and 3, and finish at 4.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render != RenderEnum.Default)
			{
				StringBuilder securityChecksb = new StringBuilder();

				StringBuilder sbLoadUserControlSDT = new StringBuilder();

				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");

				int nextSecurityActivityIndex = 1;

				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					this.addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}

				foreach (ActionGroupNode group in GetChildrenByType<ActionGroupNode>())
				{
					// MenuOption is reused for every group: it is reset with new(), filled with
					// the group's actions, and added to the toolbar only if it received at least
					// one item at runtime. A group whose actions are all unauthorized therefore
					// does not appear.
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + group.InternalName + "\"");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + group.Caption + "\"");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

					foreach (ActionNode ac in group.GetChildrenByType<ActionNode>())
					{
						this.addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}

					sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
					sbLoadUserControlSDT.AppendLine("EndIf\n");
				}

				// The authorization call is emitted only when at least one security check was
				// generated. It sits after the checks that fill the activity list and before the
				// If tests that read IsAuthorized.
				if (nextSecurityActivityIndex > 1)
					securityChecksb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");

				securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());

				return securityChecksb.ToString();
			}
			return null;
		}


		#endregion

		#region ToolbarContainer
		// This node declares no method parameters and does not keep user-written ones.
		public string GetMethodParameters(MethodDefAttribute method) { return null; }
		public bool KeepUserParameters(MethodDefAttribute method) { return false; }
		// Any non-Default render takes over action initialization; so does a node under a
		// BaseGridNode, even in Default mode. Invocation is taken over only for non-Default
		// render.
		public bool HandlesActionInitialization { get { return Render != RenderEnum.Default || this.Parent is BaseGridNode; } }
		public bool HandlesActionInvocation { get { return Render != RenderEnum.Default; } }

		// In gxui mode, GenerateLoadOptionsCode already emits the per-action checks, so the base
		// security code is suppressed here. It returns empty strings, false, and the index
		// unchanged, so the caller's numbering continues correctly.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (Render != RenderEnum.gxui)
				return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			loadSDT = string.Empty;
			checkPermission = string.Empty;
			afterIndex = beforeIndex;
			return false;
		}

		// True only in gxui mode; AlwaysRendersTooltips below follows the same rule.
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

		// The three class lookups and GetDefaultActionType share one pattern. They apply only when
		// LayoutSlotName is set and the parent is a LayoutContentNode. They search that layout's
		// UI element definitions for the actions slot with the same InternalName. They return null
		// when there is no slot name, no such parent, or no match.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode) //we are in LayoutContentNode so we only can have one definition given the LayoutSlotName Property
			{
				LayoutDefinitionActionsNode ldActions = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				return (ldActions == null ? null : ldActions.DefaultButtonClass);
			}

			return null;
		}

		// Same slot lookup as the button class, returning the slot's default image class.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode) //we are in LayoutContentNode so we only can have one definition given the LayoutSlotName Property
			{
				LayoutDefinitionActionsNode ldActions = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				return (ldActions == null ? null : ldActions.DefaultImageClass);
			}

			return null;
		}

		// Same slot lookup, returning the slot's default text class.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode) //we are in LayoutContentNode so we only can have one definition given the LayoutSlotName Property
			{
				LayoutDefinitionActionsNode ldActions = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				return (ldActions == null ? null : ldActions.DefaultTextClass);
			}

			return null;
		}

		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode) //we are in LayoutContentNode so we only can have one definition given the LayoutSlotName Property
			{
				LayoutDefinitionActionsNode ldActions = ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				// The cast to a nullable type gives both branches of the conditional one type.
				// Callers receive either null or a boxed ActionTypeEnum as object.
				return ldActions == null ? null : (ActionTypeEnum?)ldActions.DefaultType;
			}

			return null;
		}
		#endregion

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}


}

/*
 * Turns the action children of a designer node into generated web form markup and event code along
 * one of two rendering paths chosen by Render. The Default path builds table markup with left and
 * right regions: plain HTML in GetWebForm, or an abstract responsive table in GetAbstractWebForm.
 * The gxui path emits a single toolbar control instead, and also generates its data code, with
 * LoadOptions filling the toolbar variable and ExecuteAction dispatching button presses by the Ids
 * that LoadOptions assigned. Layout members find the LayoutDefinitionActionsNode whose
 * InternalName equals LayoutSlotName, then inject the generated content into the layout XML or
 * read default classes and types from it. When the node sits under a GridNode, the grid's enabled
 * export actions are merged with the child actions.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using LanviRa.Resources;

using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Error;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Global, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Global, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Global, "{InternalName}_ToolbarOptions", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Global, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Container, ControlVisibilityType_Enum.Global, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Container, ControlVisibilityType_Enum.Global, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Container, ControlVisibilityType_Enum.Global, "{InternalName}_Toolbar")]
	[MethodDef("ExecuteAction", MethodType_Enum.Handler, MethodVisibilityType_Enum.Global, "{InternalName}_Toolbar.ButtonPressed")]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("LoadOptions", MethodType_Enum.Generated, MethodVisibilityType_Enum.Global, "'E_LoadOptions({InternalName})'")]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Backing field for ParentGridNode; it may be set explicitly or filled lazily from Parent
		// on first read.
		private GridNode _parentGridNode;
		internal GridNode ParentGridNode
		{
			get
			{
				// Parent is only consulted while the field is still null, so an explicitly
				// assigned grid wins over Parent. If Parent is not a GridNode and nothing was
				// assigned, the getter returns null, and GetEnabledStandardActions then yields no
				// standard actions.
				if (Parent is GridNode && _parentGridNode == null)
					_parentGridNode = (GridNode)Parent;
				return _parentGridNode;
			}
			set {_parentGridNode=value; }
		}

		// Only ActionNode children are returned; other IWebFormAction children such as groups are
		// not included.
		public IEnumerable<ActionNode> Actions
		{
			get { return GetChildrenByType<ActionNode>(); }
		}

		// Selects the rendering path for markup, variables, refresh code, event code and security;
		// IsVisibleProperty hides it for Phoenix forms.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		// Key used by every layout lookup below, matched against the InternalName of the layout
		// definition's children; an empty value makes the class and type getters return null.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

// Only "Render" has a case, and it is shown unless the root web form uses the Phoenix generator.
// Any other property name throws, so a new property given a visible resolver needs its own case
// here.
public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Phoenix);
				default: throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		// Contributes code only to the Refresh event and only for gxui rendering, so the toolbar
		// data is rebuilt on each refresh; every other case returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Refresh:
					if (this.Render == RenderEnum.gxui)
						sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					break;
			}

			return sb.ToString();
		}

		// Yields three variables for gxui rendering and none otherwise; the ids passed to
		// FormVariable match the VariableDef attributes on the class, which give their generated
		// names.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			if (this.Render == RenderEnum.gxui)
			{
				WebPanel webPanel = varPart.KBObject as WebPanel;
				//Toolbar
				Variable variable = new Variable(webPanel.Variables);
				// ToolbarOptions holds the whole toolbar, and the GenerateLoadOptionsCode output
				// adds buttons and menus to it.
				DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				//ToolbarItem
				variable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				// ToolbarOption and MenuOption share the item type: one is reused for each button,
				// the other for each menu group.
				yield return new FormVariable(variable, "ToolbarOption");

				//ToolbarMenuItem
				variable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}
			yield break;
		}

		// Returns an empty string when the node has no children. Otherwise it builds one
		// full-width responsive table with a single row, the left-region cell followed by the
		// right-region cell. For example, two Left actions and no Right actions produce a row
		// holding only the left cell.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			sb = new StringBuilder();
			if (this.Children.Any())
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

		// Appends one cell holding a centered flex table for the children whose Region matches; if
		// no child matches, nothing is appended, so an empty side leaves no cell behind.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(action => { return (action as IWebFormAction).Region == region; });
			// The container CSS class depends only on the region, so the left and right sides can
			// be styled separately.
			string cssClass = (region == Region_Enum.Left) ? "LanviRaTableActionsLeftContainer" : "K2BTableActionsRightContainer";
			bool hasActions = actions.Count() > 0;
			if (hasActions)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginFlexTable(GetControlNameFromId(tableConstant), cssClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
				sb.Append(WebLayoutHelper.BeginTableRow());

				// Each action is wrapped in its own cell, so actions sit side by side in the
				// single flex row.
				foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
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

		// Looks only at ActionNode children, unlike GetActionsWithPosition, which also counts the
		// grid's standard actions.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null && Actions.FirstOrDefault(action => action.Position == region) != null)
				return true;


			return false;
		}

		// Combines child IWebFormAction nodes with the parent grid's enabled export actions; Union
		// also drops duplicates under default equality.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			IEnumerable<IWebFormAction> actionsToGenerate = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			if (GetEnabledStandardActions() != null)
				actionsToGenerate = actionsToGenerate.Union(GetEnabledStandardActions());
			return actionsToGenerate;
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position);
		}

		// Null rather than empty when there is no parent grid, which GetAllIWebFormActions checks
		// before merging. The Where is lazy, so ShouldBeGenerated is read when the result is
		// enumerated.
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			GridNode grid = this.ParentGridNode;
			if (grid == null)
				return null;
			return grid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

		// An action counts as an orphan when its Position is not one of the regions the layout
		// offers.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Returns null rather than an empty string when nothing is rendered, so callers must test
		// for null. For the "Grid-Associated (Left)" position, orphan actions are appended after
		// the matching ones, so actions whose position the layout lacks still appear there.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
			if (position == "Grid-Associated (Left)")
				actions = actions.Concat(GetOrphanActions(layoutObject));
			if (actions.Any())
			{
				StringBuilder sb = new StringBuilder(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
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
			return null;
		}

		// Default rendering gives a full-width one-row table: left-region actions in the first
		// cell, then right-region actions in a right-aligned cell, each in child order. gxui gives
		// only the toolbar control tag. Any other Render value yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			RenderEnum render = this.Render;
			sb = new StringBuilder();
			if (render == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append(action.GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			else if (render == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		// Binds the toolbar control to the ToolbarOptions variable. The ampersand is written as
		// &amp; because the result is embedded in form markup.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		// Runs only when at least one child is an ActionNode. It parses the abstract form and
		// keeps only the inner XML of its root, dropping the outer responsive table. That content
		// then replaces the content of each layout node matched by the slot's XPath, whose id is
		// renamed to this node's container name.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.Children.Any(a => (a is ActionNode)))
			{
				XmlDocument xmlDoc = new XmlDocument();
				// LoadXml needs a single well-formed root, which GetAbstractWebForm supplies as
				// the responsive table whenever children exist.
				xmlDoc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string NodeXml = xmlDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = NodeXml;
				}
			}
		}

		// HTML counterpart of ApplyTransformation: it uses GetWebForm output and the HTML XPath,
		// and renames through the controlName attribute instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.Children.Any(a => (a is ActionNode)))
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
				string NodeXml = xmlDoc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = NodeXml;
				}
			}
		}

		// Maps the layout slot's AttributesTable control name to this node's responsive table
		// name, overwriting any earlier entry. This keeps references consistent with the id that
		// ApplyTransformation assigns.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

			controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Produces the toolbar ButtonPressed handler for gxui only and returns null otherwise. The
		// ".//Action" selection also reaches actions inside groups, so menu items get a Case too.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb;
			sb = new StringBuilder();
			if (this.Render == RenderEnum.gxui)
			{
				sb.AppendLine("Do Case");
				foreach (ActionNode menuChild in base.SelectElements<ActionNode>(".//Action"))
				{
					// Compares ButtonPressedId with the action's InternalName, the same value that
					// addActionToLoadEvent writes into the item's Id.
					sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + menuChild.InternalName + "\"");
					sb.Append(menuChild.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.AppendLine("Endcase");
				return sb.ToString();
			}
			return null;
		}

		// Writes one toolbar item for an action into sbLoadUserControlSDT. When the action returns
		// security code, that code goes to securityChecksb and the item is wrapped in an
		// IsAuthorized test on the ActivityList entry at the incoming index. The index advances by
		// one only for secured actions: starting at 1, a secured action tests Item(1) and returns
		// 2, while an unsecured one returns 1.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string actionSecurityCode = ac.GenerateSecuritySDTLoadCode();
			bool isSecurityEnabled = actionSecurityCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (isSecurityEnabled)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(actionSecurityCode);
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}

			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");
			// Only image-type actions get an icon; the image name is resolved against the
			// designer's model and emitted as a link.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
			}

			// Top-level actions go straight onto the toolbar's buttons. Grouped actions go into
			// the items of the MenuOption currently being built, so the caller must create
			// MenuOption first.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}
			else
			{
				sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
			}

			if (isSecurityEnabled)
			{
				sbLoadUserControlSDT.AppendLine("EndIf");
			}
		}

		// Runs for any non-Default render and returns null for Default. Top-level ActionNodes are
		// added first, then each group in turn as a menu of its own actions. One security index is
		// threaded through every call, so secured actions get consecutive ActivityList slots. For
		// example, secured A, then a group holding secured B and unsecured C: A tests Item(1), B
		// tests Item(2), and the index ends at 3.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sbLoadEvent = new StringBuilder();
			if (this.Render != RenderEnum.Default)
			{
				StringBuilder sbLoadOptions = new StringBuilder();
				sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
				int nextSecurityActivityIndexBefore = 1, nextSecurityActivityIndexAfter;

				foreach (ActionNode menuChild in GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(menuChild, sbLoadEvent, sbLoadOptions, string.Empty, nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
					nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
				}

				foreach (ActionGroupNode menuGroup in GetChildrenByType<ActionGroupNode>())
				{
					sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
					sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + menuGroup.InternalName + "\"");
					sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + menuGroup.Caption + "\"");
					sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

					foreach (ActionNode menuChild in menuGroup.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(menuChild, sbLoadEvent, sbLoadOptions, string.Empty, nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexAfter);
						nextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
					}

					// A group is added to the toolbar only if at least one item was added, so a
					// menu whose actions all fail authorization disappears.
					sbLoadOptions.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
					sbLoadOptions.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
					sbLoadOptions.AppendLine("EndIf\n");
				}
				// The index starts at 1 and grows only for secured actions, so a value above 1
				// means at least one check was emitted and the activity list must be authorized.
				if (nextSecurityActivityIndexBefore > 1)
				{
					//We need to initialize the security resources and variables
					sbLoadEvent.AppendLine("K2BIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
				}
				// Options code comes after the security checks and the authorization call, so
				// IsAuthorized values are filled before the item conditions test them.
				sbLoadEvent.AppendLine(sbLoadOptions.ToString());

				return sbLoadEvent.ToString();
			}
			return null;
		}

		#region Method parsing related stuff

		// Generated methods of this node take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-supplied parameters are never preserved for this node's methods.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		// The node takes over action initialization for non-Default rendering, or when its parent
		// is a grid node.
		public bool HandlesActionInitialization
		{
			get { return Render != RenderEnum.Default || Parent is BaseGridNode; }
		}

		// Invocation is handled here only when not rendering Default, matching the gxui
		// ButtonPressed handler.
		public bool HandlesActionInvocation
		{
			get {return (Render != RenderEnum.Default); }
		}

		#region ISecurity Members

		/// <summary>
		/// Generates the security code for a node.
		/// </summary>
		/// <param name="beforeIndex">The index before adding the code of this node.</param>
		/// <param name="loadSDT">The code to be injected for loading security.</param>
		/// <param name="checkPermission">The code to be injected for checking security.</param>
		/// <param name="afterIndex">The index after adding the code of this node.</param>
		/// <returns>True if security is enabled, false if not.</returns>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			//loadSDT handled by actions generation
			if (Render == RenderEnum.gxui)
			{
				// For gxui no code is returned and the index is passed through unchanged, since
				// addActionToLoadEvent numbers action security inside LoadOptions; returning false
				// reports that no security code was added.
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;

				return false;
			}

			// Other renders use the base node's security generation.
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion

		// True only for gxui, whose toolbar shows action images regardless of action settings.
		public bool AlwaysRendersImages
		{
			get
			{
				if (Render == RenderEnum.gxui)
					return true;
				else
					return false;
			}
		}

		// Like AlwaysRendersImages, true only for gxui.
		public bool AlwaysRendersTooltips
		{
			get
			{
				if (Render == RenderEnum.gxui)
					return true;
				else
					return false;
			}
		}

		// Returns the slot's DefaultButtonClass, or null when LayoutSlotName is empty, the parent
		// is not a LayoutContentNode, or no actions node in the layout definition has that
		// InternalName.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
					return null;
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actionsNode != null)
					return actionsNode.DefaultButtonClass;
			}

			return null;
		}

		// Same lookup as GetLayoutDefinedButtonClassValue, returning the slot's DefaultImageClass.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
					return null;
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actionsNode != null)
					return actionsNode.DefaultImageClass;
			}

			return null;
		}

		// Same lookup again, returning the slot's DefaultTextClass.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
					return null;
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				if (actionsNode != null)
					return actionsNode.DefaultTextClass;
			}

			return null;
		}

		// Same slot lookup, returning DefaultType as an object, or null when no matching slot is
		// found.
		internal object GetDefaultActionType()
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return null;
			if (this.Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
				return actionsNode?.DefaultType;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

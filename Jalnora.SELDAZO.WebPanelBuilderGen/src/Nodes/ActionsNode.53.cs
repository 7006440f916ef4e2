/*
 * Groups action child nodes under one designer node and turns them into web form markup and
 * generated event code in one of two modes chosen by Render. In the default mode actions are laid
 * out in left and right table cells; in gxui mode a single toolbar control is bound to a
 * collection variable. That collection is declared by GetVariables, filled by the LoadOptions
 * routine that Initialize calls, and handled by the ExecuteAction event, which dispatches on the
 * pressed button's id. For layouts, the abstract form is a responsive table with left and right
 * region tables. The transformation methods parse that markup or the rendered form and place it
 * into the layout slot whose InternalName equals LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Drawing.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using Artech.Genexus.Common.CustomTypes;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, @"LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Block, ControlVisibilityType_Enum.Code, "{InternalName}_Toolbar", false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Block, ControlVisibilityType_Enum.Code, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Block, ControlVisibilityType_Enum.Code, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.Code, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarMenu", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Code, "{InternalName}_Toolbar.ButtonPressed", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Code, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Selects the rendering mode. Initialization, variables, web form, security and event
		/// generation all branch on this value, so changing it changes which generated members are
		/// produced.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Key used to find the layout definition actions node whose InternalName matches. When it
		/// is empty, the layout-defined classes and default type are all null.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Only "Render" is resolved: it is shown only when the root web form uses the abstract
		/// variable generator. Any other property name throws.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

				return webFormNode.WebFormGenerator == WebFormGenerators_Enum.AbstractVariableMode;
			}
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Only Web events in gxui mode emit anything: a "Do" of the LoadOptions event, so the
		/// toolbar collection is filled before it is displayed. Every other combination returns an
		/// empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			// Initialization method for dynamic actions
			switch (event_type)
			{
				case Event_Type.Web:
					if (Render == RenderEnum.gxui)
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					break;
				case Event_Type.GXUI:
				case Event_Type.WinForm:
					break;

			}

			return sb.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Iterator, so nothing runs until it is enumerated. In gxui mode it yields three variables
		/// whose ids match the VariableDef ids: the toolbar collection, one item used as the
		/// current button and one item used as the current combo menu. Other modes yield nothing.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (Render == RenderEnum.gxui)
			{
				WebPanel wp = varParts.KBObject as WebPanel;

				Variable vToolbar = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbar", vToolbar);
				yield return new FormVariable(vToolbar, "ToolbarOptions");

				Variable vToolbarItem = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", vToolbarItem);
				yield return new FormVariable(vToolbarItem, "ToolbarOption");

				Variable vMenu = new Variable(wp.Variables);
				DataType.ParseInto(wp.Model, "gxuiToolbarItem", vMenu);
				yield return new FormVariable(vMenu, "MenuOption");
			}
		}

		#endregion

		#region CodeGeneration Members

		/// <summary>
		/// With no children the result is an empty string. Otherwise it is one responsive table
		/// with a single row: the left-region cell comes first, then the right-region cell.
		/// ApplyTransformation parses this output as XML, so it must stay well-formed with a single
		/// root element.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Only generates a code if it has actions children.
			if (this.Children.Count() > 0)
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

		/// <summary>
		/// Emits nothing when no child has the given region. Otherwise it adds one outer cell
		/// holding a named nested table, and each action gets its own cell. The left and right
		/// regions differ only in the table name and the CSS class. The builder is only appended
		/// to, so passing it by ref does not replace it.
		/// </summary>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(action => (action as IWebFormAction).Region == region );
			if (actions.Count() > 0)
			{
				string css;
				if (region == Region_Enum.Left)
				{
					css = "LanviRaTableActionsLeftContainer";
				}
				else
				{
					css = "K2BTableActionsRightContainer";
				}
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), css));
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

		/// <summary>
		/// Picks the children whose Position equals the requested position. For the left
		/// grid-associated position, it also appends children whose position is not among the
		/// layout's available regions, so those actions still render. For example, in a layout
		/// offering only left positions, an action set to a right position appears in the left
		/// call. Returns null when no action matches, so callers can skip the container.
		/// </summary>
		public string GenerateAbstractWebFormForGridAssociatedActions(
			WebFormPart webFormPart,
			string position,
			string controlName,
			string actionTableClass,
			string cellClass,
			LayoutObject layoutObject
		)
		{
			IEnumerable<BaseDesignerNode> actions = this.Children.Where(
					c => (c as IWebFormAction).Position == position
				);

			// Actions whose position is not available in the layout go to the left grid-associated region.
			if (position == "Grid-Associated (Left)")
				actions = actions.Concat(
						this.Children.Where(
							c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position)
						)
					);

			StringBuilder sb;

			if (actions.Any())
			{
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
			else
				return null;

		}

		/// <summary>
		/// Default mode makes a full-width table with two cells. Both loops walk all children and
		/// keep only Left, then only Right actions, so order within each side follows child order.
		/// gxui mode emits one toolbar element. Any other Render value gives an empty string.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			RenderEnum render_type = this.Render;

			if (render_type == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				sb.Append("<TR>");
				sb.Append("<TD>");
				// Add left actions
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Left)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");
				// Add right actions
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
						sb.Append(action.GetWebForm(webFormPart));
				}
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
			}
			else if (render_type == RenderEnum.gxui)
			{
				// A single self-closing element, so ApplyTransformationToHtmlForm can keep its
				// OuterXml as one node.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Binds the toolbar control name to its Data variable. The ampersand is written as
		/// &amp;amp; so the generated form still parses as XML when it is loaded by
		/// ApplyTransformationToHtmlForm.
		/// </summary>
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();

		}

		/// <summary>
		/// Runs only when there is at least one ActionNode child. The abstract form's root table is
		/// dropped and its inner markup goes into every node matched by the slot's xpath. Each
		/// matched node gets the responsive table's name as its id, so the slot element takes the
		/// place of the dropped root. A slot with InternalName equal to LayoutSlotName is required.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				string webForm;
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(GetAbstractWebForm((FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
					webForm = doc.DocumentElement.InnerXml;
				}
				LayoutDefinitionActionsNode actions_container = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(delegate(BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; }) as LayoutDefinitionActionsNode;
				// Every matched node receives the same markup and the same id.
				foreach (XmlNode node in xml.SelectNodes(actions_container.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = webForm;
				}
			}
		}


		/// <summary>
		/// Same slot lookup and replacement as ApplyTransformation, but it uses the rendered web
		/// form and the HTML xpath, and sets controlName instead of id.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				String webForm;
				{
					XmlDocument doc = new XmlDocument();
					// This parses the rendered form, which depends on Render. For the default render
					// its root element is dropped and only the content is placed in the slot; the
					// gxui toolbar is a single element and is placed whole.
					doc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
					webForm = Render == RenderEnum.gxui ? doc.DocumentElement.OuterXml : doc.DocumentElement.InnerXml;
				}

				LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

				foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					node.InnerXml = webForm;
				}
			}
		}

		#endregion

		/// <summary>
		/// Maps the slot's AttributesTable control name to this node's responsive table name.
		/// Control references taken from the layout then point at the table that actually replaces
		/// the slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionsNode actions_container = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(
				n => n.InternalName == this.LayoutSlotName
			) as LayoutDefinitionActionsNode;
			controlNameMap[actions_container.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable"); // Remap control name for Transform
		}

		#region Code Generation

		/// <summary>
		/// Writes one action's security check into the first builder and its toolbar item code into
		/// the second. When the action is secured, the item code is wrapped in an If on
		/// ActivityList.Item(index) and the index advances. The caller feeds the out index into the
		/// next call, so, for example, the first secured action tests item 1, the next tests item
		/// 2, and unsecured actions leave the index alone. addToMainMenu chooses between the
		/// toolbar's Buttons and the current menu's Items.
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// Add code to load the Options collection
			string securityCode = ac.GenerateSecuritySDTLoadCode("");
			// A null security code means the action has no check, so the item is added
			// unconditionally.
			bool secure = (securityCode != null);
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			// Check security for the action to load
			if (secure)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// The extra tab only indents lines inside the If block; the caller's indentation
				// is unaffected.
				tabs = tabs + "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which ExecuteAction later compares with
			// ButtonPressedId to pick the action.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), (ac as IBaseDesignerNode).InternalName , tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), (ac as BaseStandaloneAction).Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);

			// Only image actions get an Icon, taken as a link to the named image.
			if ((ac as BaseStandaloneAction).Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n",
					this.GetVariableNameFromId("ToolbarOption"),
					(ac as BaseStandaloneAction).Image.GetName(FormDesignerPart.Model),
					tabs
				);
			}

			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);

			if (secure)
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
		}

		/// <summary>
		/// gxui only: emits a Do Case with one branch per Action element found by ".//Action". That
		/// selection includes descendants such as actions inside combos, matching the ids given to
		/// both buttons and menu items. Each branch inlines the action's main method content.
		/// Returns null in other modes.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb;
			if (Render == RenderEnum.gxui)
			{
				//Switch the appropriate action, we add the id property to the action and it is easy to identify
				sb = new StringBuilder();
				sb.Append("Do Case\n");
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					sb.Append("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"\n");
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.Append("Endcase\n");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// The default mode has no toolbar to load. Every other mode generates the loading
			// routine.
			if (Render == RenderEnum.Default)
				return null;

			int nextSecurityActivityIndex;
			StringBuilder sbSecurity = new StringBuilder();
			StringBuilder sbLoadOptions = new StringBuilder();
			sbLoadOptions.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));
			// Activity list numbering starts at 1 and is shared by buttons and menu items in the
			// order they are visited.
			nextSecurityActivityIndex = 1;

			//We generate the code to add the buttons in the main menu
			foreach (ActionNode ac in GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(ac, sbSecurity, sbLoadOptions, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
			}

			// Each ComboNode becomes a Menu-type item. Its ActionNode children go into that menu's
			// Items, and the menu is added to the toolbar only if it ended up with items at run
			// time, for example when security hid all of them.
			foreach (ComboNode cb in GetChildrenByType<ComboNode>())
			{
				sbLoadOptions.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
				sbLoadOptions.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), cb.InternalName);
				sbLoadOptions.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), cb.Caption);
				sbLoadOptions.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));

				foreach (ActionNode ac in cb.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, sbSecurity, sbLoadOptions, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
				}

				sbLoadOptions.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));

				sbLoadOptions.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
				sbLoadOptions.Append("EndIf\n");
			}

			//If any action is secured, the activity list is authorized before loading the options
			if (nextSecurityActivityIndex > 1)
			{
				sbSecurity.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}
			// Security code comes first, so permissions are resolved before any If that tests them
			// in the load code.
			sbSecurity.AppendLine(sbLoadOptions.ToString());
			return sbSecurity.ToString();
		}

		/// <summary>
		/// No extra parameters for the generated methods.
		/// </summary>
		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Parameters typed by the user are not kept.
		/// </summary>
		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region IActionsHolderNode Members

		public bool HandlesActionInitialization
		{
			get
			{
				// True outside the default mode, or when the node sits inside a grid even in the
				// default mode.
				return ((Render != RenderEnum.Default || this.Parent is BaseGridNode));
			}
		}

		public bool HandlesActionInvocation
		{
			get
			{
				// True only outside the default mode.
				return Render != RenderEnum.Default;
			}
		}

		#endregion

		/// <summary>
		/// In gxui mode nothing is loaded or checked here and the index is returned unchanged,
		/// because each toolbar item's security is generated inside LoadOptions. Other modes use
		/// the base behaviour.
		/// </summary>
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

		public bool AlwaysRendersImages
		{
			// In gxui mode the toolbar items always carry images.
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			// In gxui mode the toolbar items always carry tooltips.
			get { return Render == RenderEnum.gxui; }
		}

		/// <summary>
		/// Returns the slot's default button class. The result is null when LayoutSlotName is
		/// empty, when the parent is not a layout content node, or when no actions slot has that
		/// name. The two getters that follow use the same lookup.
		/// </summary>
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			// If we are on a layout content node, with a valid slot name, we will return the default button class coming from the layout definition (if set)

			if (string.IsNullOrEmpty(LayoutSlotName))
				return null;

			if (this.Parent is LayoutContentNode)
			{
				var action = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							c => c is LayoutDefinitionActionsNode &&
							(c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName
						) as LayoutDefinitionActionsNode;
				if (action != null)
					return action.DefaultButtonClass;
			}
			return null;// Image flavor not supported if the actions are not on a layout (or layout was not set)
		}

		/// <summary>
		/// Same slot lookup as the button class, returning the slot's default image class.
		/// </summary>
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			// If we are on a layout content node, with a valid slot name, we will return the default image class coming from the layout definition (if set)

			if (string.IsNullOrEmpty(LayoutSlotName))
				return null;

			if (this.Parent is LayoutContentNode)
			{
				var action = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							c => c is LayoutDefinitionActionsNode &&
							(c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName
						) as LayoutDefinitionActionsNode;
				if (action != null)
					return action.DefaultImageClass;
			}
			return null;// Image flavor not supported if the actions are not on a layout (or layout was not set)
		}

		/// <summary>
		/// Same slot lookup as the button class, returning the slot's default text class.
		/// </summary>
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			// If we are on a layout content node, with a valid slot name, we will return the default text class coming from the layout definition (if set)

			if (string.IsNullOrEmpty(LayoutSlotName))
				return null;

			if (this.Parent is LayoutContentNode)
			{
				var action = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							c => c is LayoutDefinitionActionsNode &&
							(c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName
						) as LayoutDefinitionActionsNode;
				if (action != null)
					return action.DefaultTextClass;
			}
			return null;// Image flavor not supported if the actions are not on a layout (or layout was not set)
		}

		/// <summary>
		/// Returns the slot's default type as a nullable ActionTypeEnum boxed into object. The
		/// result is null under the same conditions as the class getters above.
		/// </summary>
		internal object GetDefaultActionType()
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return null;

			if (this.Parent is LayoutContentNode)
			{
				var action = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							c => c is LayoutDefinitionActionsNode &&
							(c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName
						) as LayoutDefinitionActionsNode;
				if (action != null)
				{
					return (ActionTypeEnum?)action.DefaultType;
				}
				return null;// If there is no slot node we are not able to get the default value, so we return null
			}
			return null;// If we don't have a layout this wont be used.
		}


		#region IDesignerNode Members

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19921;
		}

		#endregion
	}

}

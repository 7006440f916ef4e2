/*
 * Generates the form markup and event code for a designer node that holds action buttons and
 * action groups. The Render property picks the output: a two-cell table for Default, or a gxui
 * Toolbar user control tag. For gxui the node also declares three toolbar variables, a LoadOptions
 * event that fills the toolbar data, a call to that event at DataAreaViewInit, and an
 * ExecuteAction case dispatch on the pressed button id. The abstract web form is built from
 * responsive tables split into left and right regions, and the template methods parse that markup
 * as XML and inject it into the layout slot named by LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Layout;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExportGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.UI.Framework.DocumentManager;
using Artech.Common.UI;
using Artech.Common.UI.Framework.Descriptors;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.ResolversModifiers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties.TypeConverters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "ActionsContainerTableLeft_{InternalName}", true)]
	[MethodDef("LoadOptions", MethodType_Enum.EVENT, MethodVisibilityType_Enum.ALWAYS, "'E_LoadOptions({InternalName})'", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_ToolbarOption", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.ALWAYS, "{InternalName}_ToolbarOptions", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.TABLE, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_Toolbar", false)]
	[MethodDef("ExecuteAction", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.ALWAYS, "{InternalName}_Toolbar.ButtonPressed", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Lazily resolves the parent grid. If nothing was assigned and the direct parent is a
		// GridNode, that parent is cached. A value set through the setter takes precedence over
		// the parent lookup.
		internal GridNode ParentGridNode
		{
			get
			{
				if (_parentGridNode == null && Parent is GridNode)
					_parentGridNode = (GridNode)Parent;
				return _parentGridNode;
			}
			set
			{
				_parentGridNode = value;
			}
		}

		// Only children of type ActionNode, obtained through GetChildrenByType. ActionGroupNode
		// children are walked separately in GenerateLoadOptionsCode.
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return this.GetChildrenByType<ActionNode>();
			}
		}

        // Chooses between plain table output (Default) and the gxui toolbar control, and most
        // generator methods below branch on it. Whether it appears in the property grid is decided
        // by IsVisibleProperty.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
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
				this.SetPropertyValue("Render", value);
			}
		}

        // Read-only in the property grid. It names the LayoutDefinitionActionsNode, matched by
        // InternalName, that the template and class-lookup methods search for. When it is empty,
        // the class lookups return null.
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
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Render is shown only when the root form's generator is not KBNative. Any other
            // property reaching this resolver throws, so a new property given the resolver
            // attribute needs its own branch here.
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.KBNative;

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

		#region IInitialize Members

		// Contributes only to DataAreaViewInit and only for gxui, emitting a Do of the LoadOptions
		// event so the toolbar data is filled when the view initializes. Other events and renders
		// yield an empty string, and tabs, partId and index are not used.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder dataLoadInitSb = new StringBuilder();

			switch (event_type)
			{               
				case Event_Type.DataAreaViewInit :
                    if (this.Render == RenderEnum.gxui)
					    dataLoadInitSb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
					break;
			}
			return dataLoadInitSb.ToString();
		}
		#endregion

		#region IVariablesGenerator Members

        // Yields variables only for gxui: ToolbarOptions typed gxuiToolbar, and ToolbarOption and
        // MenuOption both typed gxuiToolbarItem. A new Variable is created before each ParseInto,
        // so each FormVariable gets its own instance. Default render yields nothing.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel wp = varParts.KBObject as WebPanel;
                Variable gxuiVariable = new Variable(wp.Variables);

                DataType.ParseInto(wp.Model, "gxuiToolbar", gxuiVariable);
                yield return new FormVariable(gxuiVariable, "ToolbarOptions");

                gxuiVariable = new Variable(wp.Variables);

                DataType.ParseInto(wp.Model, "gxuiToolbarItem", gxuiVariable);
                yield return new FormVariable(gxuiVariable, "ToolbarOption");

                gxuiVariable = new Variable(wp.Variables);

                DataType.ParseInto(wp.Model, "gxuiToolbarItem", gxuiVariable);
                yield return new FormVariable(gxuiVariable, "MenuOption");
            }
        }

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();

			// A node with no children at all produces an empty string rather than an empty table.
			int count = Children.Count();
			if (count > 0)
			{
				// One full-width responsive table with a single row. The left region is appended
				// before the right, so that order in the markup holds whatever the order of the
				// children.
				sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, (string)GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			return sb.ToString();
		}

		// Appends one outer cell for the given region, holding an inner one-row table with one
		// cell per action in child order. Nothing is appended when the region has no actions, so a
		// node with only right actions yields a single cell. Every child is cast to
		// IWebFormAction, so a child that does not implement it throws.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
            IEnumerable<BaseDesignerNode> actions = Children.Where(
                action => ((IWebFormAction)action).Region == region);

            // The right region gets its own container class, and every other region gets the left
            // container class.
            string tableClass = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable((string)GetControlNameFromId(tableConstant), tableClass));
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

        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
            {
                // Compares Position to the given string exactly and stops at the first match.
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            }
            return false;
        }

        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            // Combines children that implement IWebFormAction with the export-generator actions
            // enabled on the parent grid. Union drops items that compare equal. Without a parent
            // grid only the children are returned.
            IEnumerable<IWebFormAction> allIWebFormActions = Children.Where(
                    (c) => c is IWebFormAction)
                    .Cast<IWebFormAction>();

            if (GetEnabledStandardActions() != null)
            {
                allIWebFormActions = allIWebFormActions.Union(GetEnabledStandardActions());
            }
            return allIWebFormActions;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            // Exact string match on Position over the combined set, for example "Grid-Associated
            // (Left)".
            return GetAllIWebFormActions().Where(
                        (c) => c.Position == position);
        }

        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            // Returns null rather than an empty sequence when the node is not under a grid, so
            // callers must check. Only export generators with ShouldBeGenerated set are included.
            if (ParentGridNode == null)
                return null;
            return ParentGridNode.ExportGenerators.List.Where(
                            x => x.ShouldBeGenerated);
        }

        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // Actions whose Position is not among the regions the layout object offers.
            return GetAllIWebFormActions().Where(
                        (c) => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			// Builds one single-row table for the actions at this position that have
			// ShouldBeGenerated set, with one cell per action using the given classes. Returns
			// null, not an empty string, when no action remains.
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(
                x => x.ShouldBeGenerated);

            //Add orphan actions on the left side
            if (position == "Grid-Associated (Left)")
            {
                // Orphans are added only for the left position, so each one is rendered in one
                // place. They are appended after the positioned actions and are not passed through
                // the ShouldBeGenerated filter above.
                actions = actions.Concat(GetOrphanActions(layoutObject));
            }

			StringBuilder sb;

			if (actions.Any())
			{
				sb = new StringBuilder(WebLayoutHelper.BeginTable(controlName, actionTableClass));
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
		#endregion

		#region Profile Form Creation

        // Default wraps left-region actions in a first cell and right-region actions in a
        // right-aligned second cell, each action rendering itself through GetWebForm. gxui emits
        // one self-closing toolbar tag. Any other Render value gives an empty string.
        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			switch (Render)
			{
				case RenderEnum.Default :
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                    sb.Append(@"<TR>");
					sb.Append(@"<TD>");
					// The foreach casts every child to IWebFormAction, so a child that does not
					// implement it throws InvalidCastException.
					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region == Region_Enum.Left)
							sb.Append(action.GetWebForm(webFormPart));
					}
					sb.Append(@"</TD>");

					sb.Append(@"<TD align=""right"">");
					foreach (IWebFormAction action in this.Children)
					{
						if (action.Region == Region_Enum.Right)
							sb.Append(action.GetWebForm(webFormPart));
					}
					sb.Append(@"</TD>");

                    sb.Append(@"</TR>");
	                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
					break;
				case RenderEnum.gxui :

					sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
					break;
			}
			return sb.ToString();
		}

		private string getGxUIToolbarPropertiesString()
		{
            StringBuilder gxuiToolbarSb = new StringBuilder();
            // Uses the control name from the ActionsToolbar definition. That is the same name
            // GenerateExecuteActionCode reads ButtonPressedId from.
            gxuiToolbarSb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            // The leading & is escaped as &amp; because the tag is later loaded as XML, and it
            // names the ToolbarOptions variable as the control's data source.
            gxuiToolbarSb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            gxuiToolbarSb.Append("Width=\"100%\" ");              
           
			return gxuiToolbarSb.ToString();
		}
		#endregion

		#region Templates

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Returns without changes when there are no ActionNode children.
            if (!GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument abstractWebForm = new XmlDocument();
            // The generated markup is parsed as XML, so it must be well formed with one root
            // element. Only the root's inner XML is kept, and the target table takes the root's
            // place by getting its id.
            abstractWebForm.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string innerHtml = abstractWebForm.DocumentElement.InnerXml;

            // If no child carries the slot name, actionsContainerNode is null and the XPath lookup
            // below throws. If the first match is not a LayoutDefinitionActionsNode, the cast
            // throws.
            LayoutDefinitionActionsNode actionsContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            // Every table matched by the slot's XPath gets the same id and the same inner markup,
            // replacing its previous content.
            foreach (XmlNode tableNode in xml.SelectNodes(actionsContainerNode.AttributesTableXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(tableNode, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                tableNode.InnerXml = innerHtml;
            }
        }

        // Mirrors ApplyTransformation for the HTML form. The content comes from GetWebForm, so it
        // follows Render, and the target gets a controlName attribute instead of an id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument webForm = new XmlDocument();
            webForm.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string innerHtml = webForm.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode tableNode in htmlForm.SelectNodes(actionsContainerNode.AttributesTableHTMLXpathSearchExpression))
            {
                WebLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                tableNode.InnerXml = innerHtml;
            }
        }

        // Maps the slot's AttributesTable control name to this node's responsive table name. An
        // existing entry under that key is overwritten, and the variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsContainerNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            controlNameMap[actionsContainerNode.GetControlNameFromId("AttributesTable")] =
                        this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

		#endregion

		#region Expert Generation Code from menu settings

        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder loadUserControlSDTsb, string tabs, int securityActivityIndex, bool addToMainMenu, out int nextSecurityActivityIndex)
		{
			// A null result from the action means it needs no security check. Any text returned is
			// the code that loads its activity entry.
			string generatedLoadSDT = ac.GenerateSecuritySDTLoadCode();
			bool needToCheckActionSecurity = generatedLoadSDT != null;

            // Passes the index through unchanged unless this action is checked.
            nextSecurityActivityIndex = securityActivityIndex;

			if (needToCheckActionSecurity)
			{
				securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(generatedLoadSDT);
				// The item block is wrapped in an If on the activity list entry at the current
				// index. For example, a checked action called with index 3 emits
				// Item(3).IsAuthorized and sets the out index to 4.
				loadUserControlSDTsb.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized",
					this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), securityActivityIndex));
				nextSecurityActivityIndex++;
				tabs = tabs + "\t";
			}

			// The same ToolbarOption variable is reset with new() and reused for every item.
			loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
			loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
			loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

			if (ac.Type == ActionTypeEnum.Image)
			{
				// Image-type actions also get an Icon set from the image's Link().
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
			}

			//Add to main menu, if is specified
			if (addToMainMenu)
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
			else
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");

			if (needToCheckActionSecurity)
				loadUserControlSDTsb.AppendLine("EndIf");
		}

		// Bound to the ExecuteAction method definition. For gxui it emits one Case per selected
		// Action element, comparing the toolbar's ButtonPressedId to the action's InternalName.
		// That is the Id LoadOptions assigns, so the two must stay in step. Returns null for
		// Default.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (this.Render == RenderEnum.gxui)
			{
				StringBuilder execSb = new StringBuilder();
                execSb.AppendLine("Do Case");
                foreach (ActionNode ac in this.SelectElements(".//Action"))
                {
                    execSb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                    execSb.Append(ac.GenerateMainMethodContentForAction());
                    execSb.AppendLine();

                }
                execSb.AppendLine("Endcase");
				return execSb.ToString();
			}
            return null;
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Default render needs no load event.
			if (this.Render == RenderEnum.Default)
				return null;

			// Security load code and toolbar-building code go into separate buffers. The result
			// places all security loads first, then the single authorization call if it is needed,
			// then the item code.
			StringBuilder loadOptionsCode = new StringBuilder();
			StringBuilder loadUserControlSDTsb = new StringBuilder();

			// The toolbar collection is recreated each time the event runs, so repeated runs do
			// not accumulate items.
			loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");

			// Shared running index across top-level and grouped actions. For example, two checked
			// top-level actions and one checked grouped action use indices 1, 2 and 3, and the
			// index ends at 4.
			int securityActivityIndex = 1;

			// Top-level actions are added before any group, so the toolbar shows direct buttons
			// first and then one menu per group.
			foreach (ActionNode ac in GetChildrenByType<ActionNode>())
			{
				addActionToLoadEvent(ac, loadOptionsCode, loadUserControlSDTsb, "", securityActivityIndex, true, out securityActivityIndex);
			}
			foreach (ActionGroupNode actionGroup in GetChildrenByType<ActionGroupNode>())
			{
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");					
				foreach (ActionNode ac in actionGroup.GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, loadOptionsCode, loadUserControlSDTsb, "", securityActivityIndex, false, out securityActivityIndex);
				}
				// A group menu is added only if at least one of its items survived the security
				// checks, so an empty or fully unauthorized group is left out.
				loadUserControlSDTsb.AppendLine(@"If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
				loadUserControlSDTsb.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
				loadUserControlSDTsb.AppendLine("EndIf\n");
			}
			// The index starts at 1 and advances only for checked actions, so a value above 1
			// means at least one check needs the authorization call.
			if (securityActivityIndex > 1)
			{
				loadOptionsCode.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
			}
			loadOptionsCode.AppendLine(loadUserControlSDTsb.ToString());
			return loadOptionsCode.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

		// True for gxui, or whenever the parent is any BaseGridNode, even with Default render.
		public bool HandlesActionInitialization
		{
			get
			{
				return this.Render != RenderEnum.Default || Parent is BaseGridNode;
			}
		}

		// Only gxui handles invocation, through the ExecuteAction dispatch.
		public bool HandlesActionInvocation
		{
            get
            {
                return Render != RenderEnum.Default;
            }
		}

		// This flag and AlwaysRendersTooltips are true only for gxui rendering.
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

		// For gxui this returns false with empty strings and the index unchanged, because
		// LoadOptions already emits the per-action checks. Other renders defer to the base
		// implementation.
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.Render == RenderEnum.gxui)
			{
				loadSDT = String.Empty;
				checkPermission = String.Empty;
				afterIndex = beforeIndex;
				return false;
			}			
			return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion

        // Finds the LayoutDefinitionActionsNode in the parent layout content whose InternalName
        // equals the slot name, and returns its default image class. Returns null when the slot is
        // empty, the parent is not a LayoutContentNode, or nothing matches.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinitionActions =
                    (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                        .Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName);
                
                if (layoutDefinitionActions != null)
                    return layoutDefinitionActions.DefaultImageClass;
            }

            return null;
        }

        // Same lookup as the image class, returning the slot's default button class.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinitionActions =
                    (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                        .Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName);
                
                if (layoutDefinitionActions != null)
                    return layoutDefinitionActions.DefaultButtonClass;
            }

            return null;
        }
        
        // Same lookup, returning the slot's default text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinitionActions =
                    (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                        .Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName);
                
                if (layoutDefinitionActions != null)
                    return layoutDefinitionActions.DefaultTextClass;
            }

            return null;
        }

        // Same lookup, returning the slot's default type cast to a nullable ActionTypeEnum and
        // boxed as object, or null when the slot cannot be resolved.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinitionActions =
                    (LayoutDefinitionActionsNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                        .Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName);

                if (layoutDefinitionActions != null)
                    return (ActionTypeEnum?)layoutDefinitionActions.DefaultType;
            }

            return null;
        }

        public override int GetHelpPageId()
        {
            return 19921;
        }
	}
}

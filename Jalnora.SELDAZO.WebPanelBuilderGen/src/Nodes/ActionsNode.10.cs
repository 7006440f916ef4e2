using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.HelperNodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.UIControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIControls.TransformationControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Represents the element added to web panels web forms to
    /// display external and inner used (method) actions.
    /// </summary>
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ActionsToolbar", ControlType_Enum.gxuiHTMLTable, ControlVisibilityType_Enum.Automatic, "{InternalName}_Toolbar")]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.gxuiHTMLTable, ControlVisibilityType_Enum.Automatic, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.gxuiHTMLTable, ControlVisibilityType_Enum.Automatic, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.gxuiHTMLTable, ControlVisibilityType_Enum.Automatic, "ActionsContainerTableLeft_{InternalName}", true)]
	[VariableDefAttribute("MenuOption", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarMenu")]
	[VariableDefAttribute("ToolbarOptions", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarOptions")]
	[VariableDefAttribute("ToolbarOption", VariableVisibilityType_Enum.Code, "{InternalName}_ToolbarOption")]
    [MethodDef("ExecuteAction", MethodType_Enum.EventUniqueWithLinkedControl, MethodVisibilityType_Enum.code, "{InternalName}_Toolbar.ButtonPressed")]
	[MethodDef("LoadOptions", MethodType_Enum.EventUnique, MethodVisibilityType_Enum.code, "'E_LoadOptions({InternalName})'")]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {

		internal GridNode ParentGridNode
		{
			get
			{
				// The parent grid is cached the first time it is found. When the parent is not a
				// GridNode, null is returned and not cached, so a later lookup checks again.
				if (this._parentGridNode != null)
				{
					return _parentGridNode;
				}

				if (!(this.Parent is GridNode))
				{
					return this._parentGridNode;
				}

				this._parentGridNode = (GridNode)this.Parent;
				return this._parentGridNode;
			}
			set
			{
				this._parentGridNode = value;
			}
		}

        // Actions from this node: the ones inserted by the user in design-time
		public IEnumerable<ActionNode> Actions
		{
			get
			{
				return GetChildrenByType<ActionNode>();
			}
		}

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("")]
		[System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("Default")]
		public RenderEnum Render
		{
			get { return this.GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition()]
        [System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Render":
                    // Render is shown only when the root web form has a non-default generator.
                    return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum));
				default:
					// Every other property name throws, so adding a visibility-resolved property
					// requires a matching case here.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder setTooltipsDefault = new StringBuilder();

			switch (event_type)
			{
				case Event_Type.Load:
					// LoadOptions is called from Load only when the toolbar control is used,
					// because only then do its variables exist (see GetVariables).
					if (Render == RenderEnum.gxui)
					{
						setTooltipsDefault.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
					}

					break;
			}

			return setTooltipsDefault.ToString();
		}

        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
		{
			// The toolbar variables are declared only for the gxui render, so the generated code
			// that uses them must also be limited to gxui.
			if (this.Render != RenderEnum.gxui)
			{
				yield break;
			}

			WebPanel p = varPart.KBObject as WebPanel;

			Variable tot = new Variable(p.Variables);
			DataType.ParseInto(p.Model, "gxuiToolbar", tot);
			yield return new FormVariable(tot, "ToolbarOptions");

			Variable to = new Variable(p.Variables);
			DataType.ParseInto(p.Model, "gxuiToolbarItem", to);
			yield return new FormVariable(to, "ToolbarOption");

			Variable mt = new Variable(p.Variables);
			DataType.ParseInto(p.Model, "gxuiToolbarItem", mt);
			yield return new FormVariable(mt, "MenuOption");
		}

		/// <summary>
        /// This method generates the KBWeb abstract web form for the content of this element
        /// and takes improvements from the basic action node into consideration.
        /// </summary>
        /// <param name="webFormPart">Web form part under generation</param>
        /// <returns>The generated string</returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the result is an empty string. ApplyTransformation checks
			// Actions.Any() before parsing it as XML, because an empty string would fail to load.
			if (this.Children.Any())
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

        /// <summary>
        /// Adds the actions of the webformpart on the given region to the StringBuilder received by reference.
        /// </summary>
        /// <param name="sb">The StringBuilder to be sent to GetAbstractWebForm method. </param>
        /// <param name="webFormPart">The webFormPart we are generating. </param>
        /// <param name="region">The action element region. </param>
        /// <param name="tableConstant">The control name constant.</param>
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            string tableClass;

            switch (region)
            {
                case Region_Enum.Right:
                    tableClass = "SELDAZOTableActionsRightContainer";
                    break;
                default:
                    tableClass = "LanviRaTableActionsLeftContainer";
                    break;
            }

            // The "as" cast yields null for a child that is not an IWebFormAction, and reading
            // Region on it would throw. Every child is therefore expected to implement
            // IWebFormAction.
            var actions = this.Children.Where(action => (action as IWebFormAction).Region == region);

            // An empty region emits no cell at all, so with only right-aligned actions the row
            // holds a single cell.
            if (actions.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            }
        }

        /// <summary>
        /// Returns a boolean value that indicates whether the action node has an action with the specified position <paramref name="region"/>.
        /// </summary>
        /// <param name="region">The position to look for.</param>
        /// <returns>A <see cref="bool"/> value that indicates if some action has the specified position <paramref name="region"/>.</returns>
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            return false;
        }

		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{			
			var customAction = (from c in this.Children where c is IWebFormAction select (IWebFormAction)c);

            // get StandardActions - the ones generated by the Export Generators
            IEnumerable<IWebFormAction> standardActions = GetEnabledStandardActions();
            if (standardActions != null)
            {
               // Union removes duplicates, so a standard action that is also a child appears only
               // once.
               customAction = customAction.Union(standardActions);
            }

			return customAction;
		}

		/// <summary>
		/// Gets actions of an abstract web form part with the stated position
		/// </summary>
		/// <param name="position">The action element's position to gather</param>
		/// <returns></returns>
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			var customAction = GetAllIWebFormActions().Where(c => c.Position == position);
			return customAction;
		}

        /// <summary>
        /// Gets the standard actions associated to the parent Web Grid and checks if these actions are marked to be generated.
        /// </summary>
        /// <returns>An <see cref="IEnumerable"/> of the standard actions that have to be generated.</returns>
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode gridNode = ParentGridNode;

            // Returns null when there is no parent grid. Callers must check for it, as
            // GetAllIWebFormActions does.
            if (gridNode == null) return null;

            return from x in gridNode.ExportGenerators.List where x.ShouldBeGenerated == true select x as IWebFormAction;
        }

        /// <summary>
        /// Gets the user defined actions that will not be assigned to any layout element
        /// </summary>
        /// <param name="layoutObject"></param>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // Actions whose Position matches none of the layout's regions are orphans, and they
            // are later shown with the left grid-associated actions.
            var customActions = GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));

            return customActions;
        }

        /// <summary>
        /// This method generates the KBWeb abstract web form for gridm actions and associated with this element
        /// and takes improvements from the basic action node incorporated into consideration.
        /// </summary>
        /// <param name="webFormPart">Web form part under generation</param>
        /// <param name="position">The position of the actions which should be considered as associated with the grid</param>
        /// <param name="controlName">The caption of action wrapping table</param>
        /// <param name="actionTableClass">The class of action wrapping table</param>
        /// <param name="cellClass">The class of action table cells</param>
        /// <param name="layoutObject">The layout used when generating the left grid-associated actions: 
        /// actions having position values not corresponding to any of its regions are also considered as associated.</param>
        /// <returns>The generated string or null if no table should be generated.</returns>
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, 
            string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            StringBuilder sb = new StringBuilder();

            var actions = GetActionsWithPosition(position).Where(x => ((IWebFormAction)x).ShouldBeGenerated == true);

            // This exact position string picks the one call that also takes in the orphans, so
            // orphan actions are rendered only once.
            if (position == "Grid-Associated (Left)")
                actions = actions.Concat(this.GetOrphanActions(layoutObject));

            if (actions.Any())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction a in actions)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(a.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                return sb.ToString();
            }

            // Null, not an empty string, tells the caller to leave out the wrapping table.
            return null;
        }

        /// <summary>
        /// This method generates the web form for the content of this element.
        /// </summary>
        /// <param name="webFormPart">Web form part under generation</param>
        /// <returns>The generated string</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            var useGxUIToolbar = this.Render;

            // Any Render value other than Default or gxui produces an empty string.
            if (useGxUIToolbar == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

				// Opens container table tag
                sb.Append("<TR>");
                // Opens td for left button
                sb.Append("<TD>");

                // Writes buttons at the left of the container
                foreach (IWebFormAction action in this.Children)
                {
                    if (action.Region == Region_Enum.Left)
                        sb.Append(action.GetWebForm(webFormPart));
                }

				// Closes the td
				sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");

				// Writes buttons at the right of the container
				foreach (IWebFormAction action in this.Children)
				{
					if (action.Region == Region_Enum.Right)
						sb.Append(action.GetWebForm(webFormPart));
				}

                // Closes the cell, the row and the table
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (useGxUIToolbar == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));

            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

		/// <summary>
		/// Applies the transformation arising from a web form's layout element to the abstract web form
		/// </summary>
		/// <param name="xml">The xml of the abstract web form which will receive the transformations</param>
		/// <param name="layoutNode">The layout element which will operate the transformations</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string attributeBody = null;

            if (this.Actions.Any())
            {
                XmlDocument doc = new XmlDocument();
                // The generated form is parsed as XML, so it must be well-formed and have a single
                // root. Only the root's inner content is copied into each matching layout node.
                doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

                attributeBody = doc.DocumentElement.InnerXml;

                // The slot is looked up by LayoutSlotName and cast directly. A missing slot gives
                // null and the next line throws.
                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                XmlNodeList nodeList = xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression);

                foreach (XmlNode relevantXmlNode in nodeList)
                {
                    // Renaming the id keeps the layout cell bound to this node's responsive table
                    // name, matching the entry added in AddControlsToTransformationMap.
                    WebLayoutHelper.SetProperty(relevantXmlNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    relevantXmlNode.InnerXml = attributeBody;
                }
            }
        }

		/// <summary>
		/// Applies the transformation arising from a web form's layout element to the web form xml
		/// </summary>
		/// <param name="htmlForm">The xml of the web form which will receive the transformations</param>
		/// <param name="layoutNode">The layout element which will operate the transformations</param>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            string attributeBody = null;

            if (this.Actions.Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

                attributeBody = doc.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

                XmlNodeList nodeList = htmlForm.SelectNodes(actionsLayoutNode.AttributesTableHTMLXpathSearchExpression);

                foreach (XmlNode relevantXmlNode in nodeList)
                {
                    WebLayoutHelper.SetProperty(relevantXmlNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    relevantXmlNode.InnerXml = attributeBody;
                }
            }
		}

		/// <summary>
		/// Used to add additional information to the transformation map 
		/// which will be used at the transformation phase of the web form to the layout element.
		/// </summary>
		/// <param name="controlNameMap">The transformation map of control names to add controls to</param>
		/// <param name="variableNameMap">The transformation map of variable names to add variables to</param>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap,  System.Collections.Generic.Dictionary<string, string> variableNameMap, System.Collections.Generic.Dictionary<string, string> varAsControlNameMap)
		{
            LayoutDefinitionActionsNode actionsLayoutNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            // The layout's AttributesTable control name is mapped to this node's responsive table,
            // so references to the layout slot point at the generated container.
            controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		/// <summary>
		/// Adds a standard action to the LoadUserControl event
		/// </summary>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT,
			string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string securityCode = ac.GenerateSecuritySDTLoadCode();
			bool hasSecurityCode = (securityCode != null);

			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasSecurityCode)
			{
                securityChecksb.AppendLine("//Check action security before loading");
				securityChecksb.Append(securityCode);
				// The guard reads the activity list slot this action's security code loaded. It
				// depends on that code adding exactly one item per action, in the same order as
				// the index counter.
				sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
				// The index advances only when security code exists. Actions without security take
				// no slot, so the numbering matches the items actually loaded.
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				tabs = tabs + "\t";
			}

			// The same ToolbarOption variable is reused for every action, so it must be reset with
			// new() each time. Otherwise every added entry would refer to the last-filled item.
			sbLoadUserControlSDT.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("ToolbarOption")));
            sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Id = !\"{1}\"", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName));
            sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Text = \"{1}\"", this.GetVariableNameFromId("ToolbarOption"), ac.Caption));
			sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Type = gxuiToolbarItemTypes.Button", this.GetVariableNameFromId("ToolbarOption")));

			// Image actions also get an icon
			if ((ac.Type == ActionTypeEnum.Image))
			{
				sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Icon = {1}.Link()", this.GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model)));
			}

			if (addToMainMenu)
			{
				// Ungrouped actions go straight onto the toolbar, while grouped actions are added
				// to the current MenuOption. That menu must already have been created with new()
				// by the caller.
				sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Buttons.Add(&{1})", this.GetVariableNameFromId("ToolbarOptions"), this.GetVariableNameFromId("ToolbarOption")));
			}
			else
			{
				sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Items.Add(&{1})", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOption")));
			}

            if (hasSecurityCode)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
		}

		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb = new StringBuilder();

			var useGxUIToolbar = this.Render;

			// Pressed buttons are dispatched through the toolbar event only for the gxui render.
			// In Default render each button handles its own event.
			if (useGxUIToolbar != RenderEnum.gxui)
				return null;

            sb.AppendLine("Do Case");

            // ".//Action" selects actions at any depth, including those inside groups, so each
            // toolbar button or menu item gets a case. Its ButtonPressedId is matched against the
            // action's InternalName, the same value written as the item's Id when the toolbar was
            // loaded.
            foreach (ActionNode ac in this.SelectElements<ActionNode>(".//Action"))
            {
                sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");

                sb.Append(ac.GenerateMainMethodContentForAction());

                sb.AppendLine();
            }

            sb.AppendLine("Endcase");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sbLoadUserControlSDT;

			var useGxUIToolbar = this.Render;

			// This method returns null only for Default render, unlike GenerateExecuteActionCode,
			// which returns null for anything other than gxui.
			if (useGxUIToolbar == RenderEnum.Default)
				return null;

			sbLoadUserControlSDT = new StringBuilder();

            sbLoadUserControlSDT.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("ToolbarOptions")));

			// Activity indices start at 1, matching the 1-based Item(n) access in the generated
			// code. Each action that yields security code takes the next index, so with three
			// secured actions they use items 1, 2 and 3 and the counter ends at 4.
			int nextSecurityActivityIndex = 1;

            // First are added the actions outside groups
            foreach (var a in GetChildrenByType<ActionNode>())
            {
                // The index is threaded through every call via out, so indices stay unique and in
                // order across ungrouped and grouped actions alike. Resetting it per loop would
                // make two actions test the same activity item.
                addActionToLoadEvent(a, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
            }

            // Then the actions within groups, each group as a menu
            foreach (var ag in GetChildrenByType<ActionGroupNode>())
            {

                sbLoadUserControlSDT.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("MenuOption")));
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Id = !\"{1}\"", this.GetVariableNameFromId("MenuOption"), ag.InternalName));
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Text = \"{1}\"", this.GetVariableNameFromId("MenuOption"), ag.Caption));
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Type = gxuiToolbarItemTypes.Menu", this.GetVariableNameFromId("MenuOption")));

                foreach (var ac in ag.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
                }

                // A group whose actions were all filtered out by authorization, or that has no
                // actions, leaves an empty menu. Such a menu is not added to the toolbar.
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Items.Count>0", this.GetVariableNameFromId("MenuOption")));
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Buttons.Add(&{1})", this.GetVariableNameFromId("ToolbarOptions"), this.GetVariableNameFromId("MenuOption")));
                // The "\n" separates each group's generated block from the next one.
                sbLoadUserControlSDT.AppendLine("EndIf" + "\n");
            }

            // if some action needs security, the authorization of the activity list is checked
            if (nextSecurityActivityIndex > 1)
            {
                sb.AppendLine(string.Format("SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList")));
            }

            sb.AppendLine(sbLoadUserControlSDT.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// This node does not have to contribute with specific code to methods.
		/// </summary>
		/// <param name="method">Method under generation.</param>
		/// <returns>Returns null string.</returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
            return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

        /// <summary>
        /// This node respons towards its owns the initialization of standard actions.
        /// </summary>
        public bool HandlesActionInitialization
        {
            get
            {
                // Standard actions are initialized here when the parent is a grid or when the
                // toolbar render is used.
                var parentIsGrid = this.Parent is BaseGridNode;
                var gridActions = this.Render != RenderEnum.Default;

                return gridActions || parentIsGrid;
            }
        }

		public bool HandlesActionInvocation
		{
			get
			{
				return (this.Render != RenderEnum.Default);
			}
		}

        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			switch (this.Render)
			{
				// For gxui, security is produced by GenerateLoadOptionsCode, so nothing is emitted
				// here and the activity index is left unchanged.
				case RenderEnum.gxui:
					checkPermission = string.Empty;
					loadSDT = string.Empty;
					afterIndex = beforeIndex;
					break;
				default:
					return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
			
			return false;
		}

		public bool AlwaysRendersImages
		{
			get
			{
				return (this.Render == RenderEnum.gxui);
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
                return (this.Render == RenderEnum.gxui);
			}
		}

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!String.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                // Takes the first layout actions element whose InternalName matches the slot. When
                // none matches, null is returned, meaning no layout-defined class.
                LayoutDefinitionActionsNode gam = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);

                return ((gam != null) ? gam.DefaultButtonClass : null);
            }

            return null;
        }


        /// <summary>
        /// Gets the value of the <see cref="LayoutDefinitionActionsNode.DefaultImageClass">DefaultImageClass</see> Property which corresponds
        /// with the same property in the <see cref="LayoutDefinitionActionsNode"/> node of the corresponding layout definition.
        /// </summary>
        /// <returns>
        /// The  <see cref="LayoutDefinitionActionsNode.DefaultImageClass">LayoutDefinitionActionsNode/DefaultImageClass</see> property value
        /// or null if this is not correspondent to any parent <see cref="LayoutDefinitionActionsNode"/> node.
        /// </returns>
        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
        { 
            
            if (!String.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode gam = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);

                return ((gam != null) ? gam.DefaultImageClass : null);
            }

            return null;
        }

        internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
        {
            if (!String.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode gam = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);

                return ((gam != null) ? gam.DefaultTextClass : null);
            }
                
            return null;
        }

        internal object GetDefaultActionType()
        {
            if (!String.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode gam = ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);

                // The null fallback is typed as ActionTypeEnum? so both branches of the
                // conditional share a type before being boxed to object.
                return ((gam != null) ? gam.DefaultType : null as ActionTypeEnum?);
            }

            return null;
        }

		public override int GetHelpPageId()
		{
				return 19921;
		}

        
    }
}

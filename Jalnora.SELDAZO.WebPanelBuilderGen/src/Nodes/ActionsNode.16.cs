using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Editor.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.StandaloneActioNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Friend, "{InternalName}_Toolbar.ButtonPressed")]
	[MethodDef("LoadOptions", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Friend, "'E_LoadOptions({InternalName})'")]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Standard, "{InternalName}_ToolbarOptions")]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Standard, "{InternalName}_ToolbarOption")]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Standard, "{InternalName}_ToolbarMenu")]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Friend, "ResponsiveTable_ContainerNode_{InternalName}")]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Friend, "ActionsContainerTableLeft_{InternalName}")]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Friend, "ActionsContainerTableRight_{InternalName}")]
    [ControlDef("ActionsToolbar", ControlType_Enum.Canvas, ControlVisibilityType_Enum.Friend, "{InternalName}_Toolbar", false)]
    /// <summary>   Class that represents the node that contains the actions. </summary>
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		internal GridNode ParentGridNode
		{
			get
			{
				// The parent is cached only when it is a GridNode. For any other parent this stays
				// null unless the setter assigned a value, and an assigned value takes precedence
				// over the parent.
				if (this._parentGridNode == null && this.Parent is GridNode)
				{
					this._parentGridNode = (GridNode)this.Parent;
				}
				return this._parentGridNode;
			}
			set
			{
				this._parentGridNode = value;
			}
		}

		#region Properties

		/// <summary>   Gets the actions. </summary>
		/// <value> The actions. </value>
		public IEnumerable<ActionNode> Actions
		{
			get { return this.GetChildrenByType<ActionNode>(); }
		}

		/// <summary>   Gets or sets how the actions are rendered. </summary>
		/// <value> One of the RenderEnum values. </value>
        [NodePropertyDefinition]
        [DefaultValue("Default"), Category("Appearance")]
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

        /// <summary>
        /// Gets or sets the name of the layout slot in which this node should be rendered.
        /// </summary>
        /// <value>
        /// The name of the layout slot.
        /// </value>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Render is the only property this resolver decides. It is hidden when the root form
            // uses the GxUI generator.
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GxUI;

            // Any other property routed here is a configuration error, and it is reported rather
            // than defaulted.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

		/// <summary>   Generates methods. </summary>
		/// <param name="tabs">         Tab string to insert before any code. </param>
		/// <param name="event_type">   Type of the event. </param>
		/// <param name="partId">       Part of a multipart code if several nodes target the same part. </param>
		/// <param name="index">        Index of the method in the sort order in the main file. </param>
		/// <returns>   A string. </returns>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder initializationSB = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.OnMainSub:
				case Event_Type.OnHandle:
					break;
				case Event_Type.OnStart:
					// Only the gxui toolbar has to be filled at start-up. The call invokes the
					// LoadOptions subroutine, which GenerateLoadOptionsCode produces.
					if (this.Render == RenderEnum.gxui)
					{
						initializationSB.AppendLine("Do " + this.GetEventNameFromId("LoadOptions"));
					}
					break;
				default:
					break;
			}
			return initializationSB.ToString();
		}

		#region IVariablesGenerator Members

		/// <summary>   Gets the variables. </summary>
		/// <param name="varParts"> The parts of variables belonging to the WebPanel. One UserControl, one WebForm. </param>
		/// <returns>   An enumerator that allows foreach to be used to process the variables in this collection. </returns>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
		{
			// This is an iterator, so nothing runs until it is enumerated. The variables exist
			// only for gxui; for other renders the sequence is empty.
			if (this.Render == RenderEnum.gxui)
			{
				var webPanel = varParts.KBObject as WebPanel;

				Variable optionsVariable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbar", optionsVariable);
				// The second argument is the VariableDef id, and it must match the ids that
				// GetVariableNameFromId uses in the generated code.
				yield return new FormVariable(optionsVariable, "ToolbarOptions");

				Variable toolbarOptionVariable = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", toolbarOptionVariable);
				yield return new FormVariable(toolbarOptionVariable, "ToolbarOption");

				Variable menuOptionVariable = new Variable(webPanel.Variables);
				// MenuOption uses the same item type as ToolbarOption because a group is itself a
				// toolbar item with Type Menu.
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", menuOptionVariable);
				yield return new FormVariable(menuOptionVariable, "MenuOption");
			}
			yield break;
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>   Gets the abstract web form that defines the layout for this partial. </summary>
		/// <param name="webFormPart">  The web form part. </param>
		/// <returns>   The abstract web form. </returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Its disposed by the clients")]
        public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder asb = new StringBuilder();

			// With no children, the result is an empty string and no container table is written.
			if (this.Children.Count() > 0)
			{
				asb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				asb.Append(WebLayoutHelper.BeginTableRow());

				// The left cell is written before the right cell, which fixes their order in the
				// row.
				this.AddActionsByRegion("ActionsContainerTableLeft", ref asb, webFormPart, Region_Enum.Left);
				this.AddActionsByRegion("ActionsContainerTableRight", ref asb, webFormPart, Region_Enum.Right);

				asb.Append(WebLayoutHelper.EndTableRow());
				asb.Append(WebLayoutHelper.EndTable());
			}
			return asb.ToString();
		}

		/// <summary>   Add Action Table and cells, to be rendered according to the region. </summary>
		/// <param name="tableConstant">    Name of the constant to be replaced by the control name of the table. </param>
		/// <param name="sb">               [in,out] The StringBuilder with the webform currently being generated. </param>
		/// <param name="webFormPart">      The web form part. </param>
		/// <param name="region">           The region to be or not to be rendered. </param>
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Every child is read as an IWebFormAction in order to filter by region.
			var actions = this.Children.Where( action => (action as IWebFormAction).Region == region);
			
			string actionstableClass = (region == Region_Enum.Left) ?
												"LanviRaTableActionsLeftContainer" :
												"SELDAZOTableActionsRightContainer";

			// A region with no actions adds no cell. With only right-side actions, the row holds a
			// single cell.
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), actionstableClass));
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

		/// <summary>	Checks if the action container has at least one action of selected position region. </summary>
		/// <param name="region">	The region. </param>
		/// <returns>	true if it has action with position, false if not. </returns>
		public bool HasActionWithPosition(string region)
		{
			// Only ActionNode children are checked here. Standalone export actions from the parent
			// grid are not included.
			if (Actions != null)
			{
				if (Actions.FirstOrDefault(action => action.Position == region) != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>	Gets all IWebFormActions, this includes the NodeActions and the Actions that are standalone visual objects. </summary>
		/// <returns>	The all IWebFormActions. </returns>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			var iWebFormActionNodes = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
			// This is null when the container does not sit in a grid. In that case only the child
			// nodes are returned.
			var standaloneIWebFormActions = this.GetEnabledStandardActions();

			if (standaloneIWebFormActions != null)
			{
				// Union removes duplicates by equality, so an action found in both sources appears
				// only once.
				iWebFormActionNodes = iWebFormActionNodes.Union(standaloneIWebFormActions);
			}

			return iWebFormActionNodes;
		}

		/// <summary>	Gets all IWebFormActions with selected position. </summary>
		/// <param name="position">	The position. </param>
		/// <returns>	The selected actions with position region. </returns>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
            return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <summary>	Gets the appearance actions visility enabled on the properties. </summary>
		/// <returns>	The enabled standard actions. </returns>
		public IEnumerable<IWebFormAction> GetEnabledStandardActions()
		{
			GridNode parentGrid = this.ParentGridNode;

			// Standalone actions come only from a parent grid's export generators that are set to
			// be generated.
			if (parentGrid == null)
				return null;

			return parentGrid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
		}

        /// <summary>   Gets orphan actions, those that are Grid-Associated, but GridLayout has no action table on them.</summary>
        /// <param name="layoutObject"> The layout object. </param>
        /// <returns>   The orphan actions. </returns>
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // An action counts as an orphan when its Position is not one of the regions the layout
            // offers, so it has no table of its own.
            return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

		/// <summary>	Generates the abstract web form for grid associated actions. </summary>
		/// <param name="webFormPart">	The web form part. </param>
		/// <param name="position">   	The position. </param>
		/// <param name="controlName">	Name of the control. </param>
		/// <param name="actionTableClass"> Custom CSS class for the action tables. </param>
        /// <param name="cellClass"> Custom CSS class for the cells. </param>
		/// <param name="layoutObject">	The layout object. </param>
		/// <returns>	The abstract web form for main grid associated actions . </returns>
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
            var iWebFormActions = this.GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

			// Orphans are added to the left grid-associated table, so they still render somewhere.
			if (position == "Grid-Associated (Left)")
			{
				iWebFormActions = iWebFormActions.Concat(this.GetOrphanActions(layoutObject));
			}

            if (iWebFormActions.Any())
            {
                var sb = new StringBuilder();

                sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction webAction in iWebFormActions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(webAction.GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                return sb.ToString();
            }

            // When no action applies, null is returned instead of an empty table, so the caller
            // can tell that nothing is there.
            return null;
		}

        /// <summary>   Gets a web form for the node. </summary>
        /// <param name="webFormPart">  The web form part. </param>
        /// <returns>   The web form. </returns>
        public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder asb = new StringBuilder();
			RenderEnum renderType = this.Render;

			// In the Default render, left and right actions share one two-cell row, with the right
			// cell aligned right. Actions are appended in child order within each cell.
			if (renderType == RenderEnum.Default)
			{
				asb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
				asb.Append("<TR>");
				asb.Append("<TD>");

				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Left)
						asb.Append(action.GetWebForm(webFormPart));
				}

				asb.Append("</TD>");
				asb.Append("<TD align=\"right\">");

				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Right)
						asb.Append(action.GetWebForm(webFormPart));
				}

				asb.Append("</TD>");
				asb.Append("</TR>");
				asb.Append(WebForm.EndTable());
			}
			else if (renderType == RenderEnum.gxui)
			{
				// gxui renders a single toolbar control whose items come from LoadOptions at run
				// time. Any other render value produces an empty string.
				asb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
			}
			return asb.ToString();
		}

		#region GxUI Toolbar

		/// <summary> Helper method that renders the gxUI toolbar attributes string.</summary>
		/// <returns>A string that contains the gxUI toolbar attributes as a string.</returns>
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            // The ampersand is escaped because this text sits inside XML. After parsing, the Data
            // attribute reads as the variable reference &name.
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

		#endregion

        #region Layout Transformation

        /// <summary>   Apply transformation to the web form defined in the layout. </summary>
        /// <param name="xml">          The XML. </param>
        /// <param name="layoutNode">   The layout node. </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security.Xml", "CA3053:UseXmlSecureResolver", Justification = "False Positive")]
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string contents = null;

            LayoutDefinitionActionsNode parentNode =
                layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as
                LayoutDefinitionActionsNode;

            // The slot is left unchanged when the container has no ActionNode children.
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument document = new XmlDocument();
                // The generated form has one root element. Only its inner XML is copied, so the
                // root wrapper is dropped.
                document.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                contents = document.DocumentElement.InnerXml;

                // Every node matched by the slot's expression receives the same contents and the
                // container's control name as its id.
                foreach (XmlNode current in xml.SelectNodes(parentNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(current, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    current.InnerXml = contents;
                }
            }
        }

        /// <summary>   Apply transformation to the web screen defined in the layout. </summary>
        /// <param name="htmlForm">     The web screen. </param>
        /// <param name="layoutNode">   The layout node. </param>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string contents = null;

            LayoutDefinitionActionsNode parentNode =
                layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as
                LayoutDefinitionActionsNode;

            // This is the HTML form counterpart of ApplyTransformation. It uses GetWebForm and
            // sets controlName instead of id.
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                contents = this.Render == RenderEnum.gxui ? document.DocumentElement.OuterXml : document.DocumentElement.InnerXml;

                foreach (XmlNode current in htmlForm.SelectNodes(parentNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(current, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    current.InnerXml = contents;
                }
            }
        }

        /// <summary>   Adds controls to transformation map. </summary>
        /// <param name="layoutNode">       The layout node. </param>
        /// <param name="controlNameMap">   The control name map. </param>
        /// <param name="variableNameMap">  The variable name map. </param>
        /// <param name="varAsControlNameMap">  The variable named as control name map. </param>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode parentNode =
               layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            // The layout's AttributesTable name is mapped to this container's table, so references
            // to the slot resolve to this node's control.
            controlNameMap[parentNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");

        }

        #endregion
        #endregion Methods

        #region GeneratedCode

        /// <summary>
        /// Generates the set of code statements to add an additional action that will be loaded into the toolbar within the LoadOptions method for this actions container.
        /// </summary>
        /// <param name="ac">An action for which to generate the code.</param>
        /// <param name="securityChecksb">A string builder containing the code that is to be processed for managing action's security.</param>
        /// <param name="sbLoadUserControlSDT">A string builder that contains the code to be generated for this action.</param>
        /// <param name="tabs">A string representing the number of tabs to indent the code by.</param>
        /// <param name="nextSecurityActivityIndexBefore">An integer containing the index of the next security activity before generating code for this action.</param>
        /// <param name="addToMainMenu">Adds the action directly to the toolbar buttons instead of adding it to the current menu.</param>
        /// <param name="nextSecurityActivityIndexAfter">An integer containing the index of the next security activity after generating code for this action.</param>
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb,
                                          StringBuilder sbLoadUserControlSDT, string tabs,
                                          int nextSecurityActivityIndexBefore, bool addToMainMenu,
                                          out int nextSecurityActivityIndexAfter)
        {
            string securityCode = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurityCode = (securityCode != null);
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            // An action that yields security code uses one slot of the ActivityList, and its
            // toolbar entry is wrapped in an If on that slot's IsAuthorized flag. Secured actions
            // take consecutive slots; an action with no security code leaves the index unchanged.
            if (hasSecurityCode)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCode);

                // The slot index is the value passed in, before it is incremented. With a start of
                // 1, the first secured action checks Item(1) and the next one checks Item(2).
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));//If authorized
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") +
                                             " = new()");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") +
                                             ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") +
                                             ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") +
                                                 ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
            }

            // Direct children of the container become top-level toolbar buttons. Actions inside a
            // group are added to the MenuOption currently being built, so that MenuOption must
            // already be created.
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") +
                                                 ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") +
                                                 ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
            }

            // Closes the If opened above only when that If was written, so the If and EndIf lines
            // always pair up.
            if (hasSecurityCode)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        /// <summary>   Generates the code that is fired when an Action is selected from the toolbar. </summary>
        /// <returns>   The execution code. </returns>
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            // Invocation through the toolbar's ButtonPressed event exists only for the gxui
            // render. For any other render this method returns null.
            if (this.Render != RenderEnum.gxui)
                return null;

            StringBuilder sbInvokeEvent = new StringBuilder();
            sbInvokeEvent.AppendLine("Do Case");

            // The ".//Action" search also reaches actions nested inside groups, so menu items get
            // a Case here too. The compared id is the InternalName that the load code assigns as
            // the item Id.
            foreach (ActionNode current in SelectElements(".//Action"))
            {
                sbInvokeEvent.AppendLine(@"Case " + GetControlNameFromId("ActionsToolbar") +
                                          @".ButtonPressedId = """ + current.InternalName + @"""");
                sbInvokeEvent.Append(current.GenerateMainMethodContentForAction());
                sbInvokeEvent.AppendLine();
            }
            sbInvokeEvent.AppendLine("Endcase");

            return sbInvokeEvent.ToString();
        }

        /// <summary>   Generates the code to load the options into the Toolbar. </summary>
        /// <returns>   The set of code statements to populate the toolbar options. </returns>
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            // Both gxui and any other non-Default render build the options list. Only Default
            // returns null and generates no LoadOptions body.
            if (this.Render == RenderEnum.Default)
                return null;

            StringBuilder securityChecksb = new StringBuilder();
            StringBuilder loadOptionsSB = new StringBuilder();
            int nextSecurityActivityIndexAfter;

            loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
            // Activity slots are 1-based. If the loops finish with the counter still at 1, no
            // action added security code.
            int actionStartIndex = 1;

            // All direct actions are loaded before any group, so top-level buttons come ahead of
            // the group menus in the toolbar.
            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
            {
                addActionToLoadEvent(ac, securityChecksb, loadOptionsSB, String.Empty,
                                     actionStartIndex, true, out nextSecurityActivityIndexAfter);
                // The counter carries across every action, including those in groups. Example:
                // secured, unsecured, then a secured action inside a group gives slots 1 and 2 and
                // ends at 3.
                actionStartIndex = nextSecurityActivityIndexAfter;
            }

            foreach (ActionGroupNode ag in this.GetChildrenByType<ActionGroupNode>())
            {
                loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
                loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + ag.InternalName + "\"");
                loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + ag.Caption + "\"");

                loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                foreach (ActionNode ac in ag.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, securityChecksb, loadOptionsSB, String.Empty,
                                         actionStartIndex, false, out nextSecurityActivityIndexAfter);
                    actionStartIndex = nextSecurityActivityIndexAfter;
                }
                // A group is added to the toolbar only if at least one of its items got through.
                // If every action in a group fails its authorization check, no empty menu appears.
                loadOptionsSB.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                loadOptionsSB.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") +
                                         ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
                loadOptionsSB.AppendLine("EndIf\n");
            }

            // The authorization procedure runs only when at least one slot was used. It fills the
            // IsAuthorized flags that the If lines in the load code test.
            if (actionStartIndex > 1)
            {
                securityChecksb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");
            }
            // The security loading and the authorization call come first and the options code
            // follows. The flags must be set before the If lines read them.
            securityChecksb.AppendLine(loadOptionsSB.ToString());

            return securityChecksb.ToString();
        }
        #endregion GeneratedCode

        #region NotImplemented
        /// <summary>   Gets the method parameters. </summary>
        /// <param name="method">   The method. </param>
        /// <returns>   Always null. </returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>   Keep user parameters. </summary>
        /// <param name="method">   The method. </param>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion NotImplemented

        #region IWebformActionContainer Members

        /// <summary>   Gets a value indicating whether this node handles action initialization. </summary>
        /// <value> true if this object handles action initialization, false if not. </value>
        public bool HandlesActionInitialization
        {
            // Initialization is handled here for toolbar renders, or when the container belongs to
            // a grid, even in Default.
            get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
        }

        /// <summary>   Gets a value indicating whether this node handles action invocation. </summary>
        /// <value> true if this object handles action invocation, false if not. </value>
        public bool HandlesActionInvocation
        {
            get
            {
                // Only non-Default renders handle invocation themselves, through the toolbar's
                // ButtonPressed event.
                if (this.Render != RenderEnum.Default)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region BaseDesignerNode Overrides

        /// <summary>   Gets the security code. </summary>
        /// <param name="beforeIndex">  Zero-based index of the before. </param>
        /// <param name="loadSDT">      [out] The load sdt. </param>
        /// <param name="checkPermission">  [out] The check permission. </param>
        /// <param name="afterIndex">   [out] Zero-based index of the after. </param>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // For gxui, the security of each action is handled inside LoadOptions. This node
            // therefore adds no SDT or check code and returns the index unchanged, so no activity
            // slots are consumed here.
            if (this.Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = string.Empty;
                afterIndex = beforeIndex;
                return false;
            }

            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        #endregion

        /// <summary>   Gets a value indicating whether this ActionsContainer is always renders images and
        ///             never text. </summary>
        /// <value> true if always renders images, false if not. </value>
        public bool AlwaysRendersImages
        {
            // The gxui toolbar shows actions as images, so actions in it always use the image
            // form.
            get { return this.Render == RenderEnum.gxui; }
        }

        /// <summary> Gets a value indicating if the actions container represents a GeneXus toolbar and the actions inside it always render tooltips. </summary>
        /// <value> true if always renders tooltips, false if not. </value>
        public bool AlwaysRendersTooltips
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        /// <summary>   Value of the LayoutDefinedButtonClass CSS class property. </summary>
        /// <returns>   A string. </returns>
        /// <remarks>   The value of the property in the ActionsContainerLayoutDefinitionNode node, if it is defined there. </remarks>
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            // Null is returned when no slot is named, when the parent is not a LayoutContentNode,
            // or when no actions definition has the slot's name. The same rule applies to the
            // three lookups below.
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinedActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && c.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutDefinedActions != null)
                {
                    return layoutDefinedActions.DefaultButtonClass;
                }
            }

            return null;
        }

        /// <summary>   Value of the LayoutDefinedImageClass CSS class property. </summary>
        /// <returns>   A string. </returns>
        /// <remarks>   The value of the property in the ActionsContainerLayoutDefinitionNode node, if it is defined there. </remarks>
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinedActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && c.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutDefinedActions != null)
                {
                    return layoutDefinedActions.DefaultImageClass;
                }
            }

            return null;
        }

        /// <summary>   Value of the LayoutDefinedTextClass CSS class property. </summary>
        /// <returns>   A string. </returns>
        /// <remarks>   The value of the property in the ActionsContainerLayoutDefinitionNode node, if it is defined there. </remarks>
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinedActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && c.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutDefinedActions != null)
                {
                    return layoutDefinedActions.DefaultTextClass;
                }
            }

            return null;
        }

        /// <summary>   Value of the layout defined settings for default action type. </summary>
        /// <returns>   A string. </returns>
        /// <remarks>   The value of the property in the ActionsContainerLayoutDefinitionNode node, if it is defined there. </remarks>
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutDefinedActions = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && c.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutDefinedActions != null)
                {
                    return layoutDefinedActions.DefaultType;
                }
            }

            return null;
        }

		public override int GetHelpPageId()
		{
			return 19921;
		}
    }
}

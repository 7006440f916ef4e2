/*
 * Groups action children and turns them into web form markup, into event code for a toolbar user
 * control, and into layout-slot content. The Render property picks the path: Default builds a
 * plain table with a left cell and a right cell, while gxui emits a single toolbar tag that is
 * filled at runtime. The toolbar path needs three things to line up. The variables from
 * GetVariables must exist, Initialize must emit a Do of the LoadOptions event on Show, and the
 * button ids set in GenerateLoadOptionsCode must match the Case tests in
 * GenerateExecuteActionCode. The export action is built once from a grid and then cached, and
 * every generator that lists actions reuses that instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Options;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.AbstractWebFormActions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Ignored, ControlVisibilityType_Enum.InternalDesignControl, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Ignored, ControlVisibilityType_Enum.InternalDesignControl, "ActionsContainerTableLeft_{InternalName}", true)]
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Ignored, ControlVisibilityType_Enum.InternalDesignControl, "ActionsContainerTableRight_{InternalName}", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.NotVisible, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.NotVisible, "{InternalName}_ToolbarOption", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Initialize, MethodVisibilityType_Enum.InternalDesignMethod, "'E_LoadOptions({InternalName})'", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Ignored, ControlVisibilityType_Enum.InternalDesignControl, "{InternalName}_Toolbar", false)]
	[MethodDef("ExecuteAction", MethodType_Enum.Events, MethodVisibilityType_Enum.InternalDesignMethod, "{InternalName}_Toolbar.ButtonPressed", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.NotVisible, "{InternalName}_ToolbarOptions", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
		/// <summary>
		/// Reference to an invisible grid when the export is activated in LayoutContent layouts.
		/// </summary>
		internal GridNode DummyActionsGridNode
        {
            // Write-only. A grid set here takes precedence over a GridNode parent when
            // ExportAction looks for the grid that supplies the export action.
            set { _dummyActionsGridNode = value; }
        }

        // Evaluated again on every access, so it always reflects the current ActionNode children.
        // Combo nodes are not included, even though they can hold actions of their own.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        // Chooses the generation path. gxui selects toolbar output and toolbar variables, and
        // Default selects the two-cell table. Several generators also treat any value other than
        // Default as toolbar mode.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Read-only in the property grid. Its value is compared with the InternalName of
        // layout-definition children to find the slot this node fills. If no child matches, the
        // transformation methods dereference null.
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty Members

        // Only "Render" has a visibility rule here. Any other property name throws, so every
        // property that carries the visible-resolver attribute must get a case in this switch.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    // Render is shown only when the root web form uses a generator other than the
                    // enum's default value.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region IInitialize Members

        // Returns an empty string for every event except Show. For Show it returns a Do of the
        // LoadOptions event name, and only under gxui, even though the LoadOptions generator
        // itself also runs for other non-Default values.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder initialize = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Show:
                    if (Render == RenderEnum.gxui)
                    {
                        initialize.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("LoadOptions")); //Load toolbars options
                    }
                    break;
                    
                default:
                    break;
            }
            return initialize.ToString();
        }

		#endregion

        #region IVariablesGenerator Members

        // An iterator, so nothing is parsed until a caller enumerates it. Under gxui it yields
        // three variables in order: ToolbarOptions typed gxuiToolbar, then ToolbarOption and
        // MenuOption, both typed gxuiToolbarItem. Their ids must match the VariableDef attributes.
        // The KB object is expected to be a WebPanel; if it is not, the cast gives null and the
        // next line throws.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if(Render == RenderEnum.gxui)
            {
                var webPanel = varParts.KBObject as WebPanel;

                Variable gxuiToolbarVariable = new Variable(webPanel.Variables);
			    DataType.ParseInto(webPanel.Model, "gxuiToolbar", gxuiToolbarVariable);
			    yield return new FormVariable(gxuiToolbarVariable, "ToolbarOptions");

                Variable gxuiToolbarItemVariable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", gxuiToolbarItemVariable);
			    yield return new FormVariable(gxuiToolbarItemVariable, "ToolbarOption");

                Variable gxuiToolbarMenuVariable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", gxuiToolbarMenuVariable);
			    yield return new FormVariable(gxuiToolbarMenuVariable, "MenuOption");
            }
        }

        #endregion

        #region IAbstractWebFormGenerator Members

        // Produces one full-width responsive table with a single row, left-region actions before
        // right-region ones. Returns an empty string when there are no children, which
        // ApplyTransformation relies on not reaching LoadXml.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder actionsAbstract = new StringBuilder();
            if (Children.Count() > 0)
            {
                actionsAbstract.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));       //Generation of the ResponsiveTable Begin.
                actionsAbstract.Append(WebLayoutHelper.BeginTableRow());
                AddActionsByRegion("ActionsContainerTableLeft", ref actionsAbstract, webFormPart, Region_Enum.Left);   //Actions with position Left
                AddActionsByRegion("ActionsContainerTableRight", ref actionsAbstract, webFormPart, Region_Enum.Right);  //Actions with position Right
                actionsAbstract.Append(WebLayoutHelper.EndTableRow());
                actionsAbstract.Append(WebLayoutHelper.EndTable());   //Generation of the ResponsiveTable End.
            }
            return actionsAbstract.ToString();
        }
		

		// Adds one cell per region that has actions, so the row ends up with zero, one or two
		// cells. Right gets the SELDAZO container class and any other region the left class. Each
		// action sits in its own inner cell, and every child is cast to IWebFormAction, so a child
		// of another type throws.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var actionsByRegion = Children.Where(action => ((IWebFormAction)action).Region == region);
            string htmlTagContainer = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            if (actionsByRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), htmlTagContainer)); 
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in actionsByRegion)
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


		// The grid comes from the dummy grid if one was set, otherwise from a GridNode parent. The
		// ExportAction is created on the first call where the grid allows export and is returned
		// unchanged after that. The method returns null when there is no grid or the grid reports
		// no export.
		public IWebFormAction ExportAction()
		{
			GridNode actionsGrid = null;
			if (_dummyActionsGridNode != null)
			{
				actionsGrid = _dummyActionsGridNode;
			}
			else
			{
				if (Parent is GridNode)
					actionsGrid = (GridNode)Parent;
			}

			if(actionsGrid != null && actionsGrid.ShouldGenerateExport())
			{
				if (_exportAction == null)
					_exportAction = new ExportAction(actionsGrid.ExportGenerator.ExportSpreadSheet, actionsGrid);
				return _exportAction;
			}
			else
			{
				return null;
			}
		}
		
		// Compares the region string with each action's Position, checking ActionNode children
		// first and then the export action.
		public bool HasActionWithPosition(string region)
		{
			if (Actions != null && Actions.Where(action => action.Position == region).Count() > 0) return true; //Existen acciones que se ubican en la región
			else if (this.ExportAction() != null && this.ExportAction().Position == region) return true; //Acción de exportación que se ubica en la región
			return false; //No existen acciones en la región
		}

		#endregion

		#region IWebFormGenerator Members

		// Appends standard actions after the IWebFormAction children. Union drops duplicates by
		// equality, so the cached export action appears at most once.
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			if (GetStandardActions() != null)
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}


		// Exact string match on Position, applied to the children plus the export action.
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(action => action.Position == position);
		}


		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (this.ExportAction() != null)
				yield return this.ExportAction();
		}

		// Orphans are actions whose Position is not among the regions the layout object offers.
		// GenerateAbstractWebFormForGridAssociatedActions uses this to give them a place.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Returns null rather than an empty string when no action matches, so callers must check
		// for null. Each action gets its own cell with the given cell class inside a one-row
		// table.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actionsForGrid = this.GetActionsWithPosition(position);
			// The left grid-associated position also collects the orphans, so actions placed in
			// regions the layout lacks are still rendered there.
			if (position == "Grid-Associated (Left)")
			{
				actionsForGrid = actionsForGrid.Concat(this.GetOrphanActions(layoutObject));
			}

			StringBuilder actions = new StringBuilder();
			if (actionsForGrid.Any())
			{
				actions.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				actions.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actionsForGrid)
				{
					actions.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					actions.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					actions.Append(WebLayoutHelper.EndTableCell());
				}

				actions.Append(WebLayoutHelper.EndTableRow());
				actions.Append(WebLayoutHelper.EndTable());
				return actions.ToString();
			}

			return null;
		}

		#endregion

		// Under gxui this emits a single self-closing toolbar tag whose items are filled at
		// runtime by the LoadOptions event. Under Default it emits a one-row table with a left
		// cell and a right-aligned cell. Any other Render value yields an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder actions = new StringBuilder();

			//Si se va a utilizar Toolbar, generamos los scripts. De lo contrarios generamos WebForm habitual
			RenderEnum renderSetting = Render;
			switch (renderSetting)
			{
				case RenderEnum.gxui:
					actions.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
					
					break;

				case RenderEnum.Default:
					actions.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent")); //Generation of the table that will contain the operations, content and images.
					actions.Append("<TR>");
					actions.Append("<TD>");
					foreach (BaseDesignerNode node in Children)
					{
						// Every child must implement IWebFormAction and IWebFormGenerator, or
						// these casts throw.
						IWebFormAction action = (IWebFormAction)node;
						if (action.Region == Region_Enum.Left)
							actions.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
					
					actions.Append("</TD>");

					// Right aligned buttons section
					actions.Append("<TD align=\"right\">");
					foreach (BaseDesignerNode node in Children)
					{
						IWebFormAction action = (IWebFormAction)node;
						if (action.Region == Region_Enum.Right)
							actions.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
					}
					actions.Append("</TD>");
					actions.Append("</TR>");

					actions.Append(WebForm.EndTable());
					break;												  //End of the table that will contain the operations, content and images.
			}			

			return actions.ToString();
		}

		// Names the toolbar control and binds its Data to the ToolbarOptions variable. The
		// ampersand is written as &amp; because the text sits inside an XML attribute that is
		// later parsed by LoadXml.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder toolbarSettings = new StringBuilder();
			toolbarSettings.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar"));
			toolbarSettings.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions")); //The amper sign "&" means that it is variable "output" type. 
			toolbarSettings.Append("Width=\"100%\" ");
			return toolbarSettings.ToString();
		}


		// Works only when at least one ActionNode child exists. That guarantees a non-empty
		// abstract form, because an empty string would make LoadXml throw.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string responsiveTable;
            LayoutDefinitionActionsNode lAction;

			if (!Actions.Any())
			{
				return;
			}

            XmlDocument actionsResponsiveTableDocument = new XmlDocument();
            actionsResponsiveTableDocument.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));      //Generate the transformation XML to ResponsiveTable HTML form.
            // InnerXml drops the outer responsive table element. Every node matched in the layout
            // takes that table's id and its inner content, so the matched node takes the table's
            // place.
            responsiveTable = actionsResponsiveTableDocument.DocumentElement.InnerXml;

            lAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList nl = xml.SelectNodes(lAction.AttributesTableXpathSearchExpression);

			foreach (XmlNode node in nl)
			{
				WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
				node.InnerXml = responsiveTable;
			}
		}

		// Same slot injection as ApplyTransformation, but for the HTML form, built from
		// GetWebForm, with the name written to a controlName attribute instead of id.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string LayoutDefinitionActionsResponsiveTable;
            LayoutDefinitionActionsNode lAction;

			if (!Actions.Any())
			{
				return;
			}

            XmlDocument receptorsDocument = new XmlDocument();
            receptorsDocument.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));      //Generate the transformation XML to ResponsiveTable HTML form.
            // Under gxui the root element is the toolbar tag itself, so OuterXml keeps it. Under
            // Default, InnerXml drops the wrapping table and leaves its row.
            LayoutDefinitionActionsResponsiveTable = (Render == RenderEnum.gxui) ? receptorsDocument.DocumentElement.OuterXml : receptorsDocument.DocumentElement.InnerXml;
            lAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            XmlNodeList nl = htmlForm.SelectNodes(lAction.AttributesTableHTMLXpathSearchExpression);

			foreach (XmlNode node in nl)
			{
				WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
				node.InnerXml = LayoutDefinitionActionsResponsiveTable;
			}
		}

		// Maps the slot's AttributesTable control name to this node's responsive table name, so
		// references to the slot table resolve to the generated one. A missing slot makes lAction
		// null.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
            LayoutDefinitionActionsNode lAction = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[lAction.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		// Appends runtime code that creates one toolbar item and adds it to the toolbar buttons
		// when addToMainMenu is set, or to the current menu's items otherwise. The out index rises
		// only for actions that return security load code. For example, the first secured action
		// tests Item(1) and passes back 2, while an unsecured one passes back its input unchanged.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string loadSDT = ac.GenerateSecuritySDTLoadCode("");
			bool hadSDT = loadSDT != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hadSDT)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", loadSDT);
				// The activity-list index is the value before incrementing, so it points at the
				// entry this action's security code just added.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore); //nextSecurityActivityIndex == index before adding the current item
				nextSecurityActivityIndexAfter++;
				// Indents the item-building lines one level so they sit inside the If block.
				tabs += "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, which is the value GenerateExecuteActionCode
			// compares with ButtonPressedId.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
            // Only image actions get an Icon, set from the image's link.
            if (ac.Type == ActionTypeEnum.Image)
			{
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}
			if (hadSDT)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		// Generates the ButtonPressed handler as a Do Case with one Case per Action element, keyed
		// on InternalName. Each Case body is the action's main method content. Returns null when
		// Render is not gxui.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			if (Render == RenderEnum.gxui)
			{
				//Generate general code for managing events on toolbar options
				StringBuilder selectButtonIdCode = new StringBuilder();
				selectButtonIdCode.AppendFormat("Do Case\n");
				foreach (ActionNode ac in this.SelectElements(".//Action"))
				{	
					selectButtonIdCode.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					selectButtonIdCode.AppendLine(ac.GenerateMainMethodContentForAction());
				}
				selectButtonIdCode.AppendFormat("Endcase\n");
				return selectButtonIdCode.ToString();
			}
			return null;
		}

		// Runs for any non-Default Render. Security load code for secured actions comes first,
		// then one authorization call, then the toolbar build, because the If blocks read the
		// activity list after authorization. For example, a secured action A, an unsecured B and a
		// combo C holding a secured D give A Item(1) and D Item(2) and end at 3, so the call is
		// emitted.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			//Si se van a utilizar toolbars en los HTML Forms, generamos el código
			if (Render != RenderEnum.Default)
			{
				StringBuilder sbLoadCode = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();

				// Recreates the toolbar collection each time the event runs, so options never pile
				// up across loads.
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
				int nextSecurityActivityIndex = 1;
				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					int index;
					addActionToLoadEvent(ac, sbLoadCode, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out index);
					nextSecurityActivityIndex = index;
				}

				// Each combo becomes a menu item whose entries are its ActionNode children.
				foreach (ComboNode combo in GetChildrenByType<ComboNode>()) //Combo options are a toolbar items of type "menu"
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						int index;
						addActionToLoadEvent(ac, sbLoadCode, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out index);
						nextSecurityActivityIndex = index;
					}

					// The menu is added only if at least one entry survived its security check at
					// runtime, so a combo whose actions are all unauthorized does not appear.
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.AppendFormat("EndIf\n");
				}

				// The index starts at 1, so a value above 1 means at least one action added
				// security code and the activity list must be authorized.
				if (nextSecurityActivityIndex > 1)
				{
					sbLoadCode.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"));
				}

				sbLoadCode.AppendLine(sbLoadUserControlSDT.ToString());
				return sbLoadCode.ToString();
			}
			else
			{
				return null;
			}
		}

		// The generated methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters the user may have edited on these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}


		// True for any non-Default render, or when the parent is a grid, even under Default.
		public bool HandlesActionInitialization
		{
			get { return Render != RenderEnum.Default || Parent is BaseGridNode; }
		}

		// Only toolbar modes take over invoking actions, through the ButtonPressed handler.
		public bool HandlesActionInvocation
		{
			get { return Render != RenderEnum.Default; }
		}

		// The out values are set first, so the gxui branch returns false with empty code and an
		// unchanged index. In that mode security is checked inside the LoadOptions code instead.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			loadSDT = string.Empty;
			checkPermission = string.Empty;
			afterIndex = beforeIndex;
			if (Render == RenderEnum.gxui)
			{
				//In this mode, there is no reporting of security violation, so the code is not generated.
				return false;
			}
			else
			{
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
			}
		}

		// Toolbar items always receive an icon and a caption, so gxui reports images and tooltips
		// as always rendered.
		public bool AlwaysRendersImages
		{
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		#region LAYOUT DEFINED ACTION VALUES

		// Each of the four lookups below finds the layout-definition actions node named by
		// LayoutSlotName under a LayoutContentNode parent. Each returns null when the slot name is
		// empty, the parent is another type, or no definition matches, and otherwise returns one
		// of that node's defaults.
		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode lda =
					(LayoutDefinitionActionsNode)(((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						 c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName));
				if (lda == null)
				{
					return null;
				}
				return lda.DefaultButtonClass;
			}
			return null;
		}

		// Same lookup as GetLayoutDefinedButtonClassValue, returning the default image class.
		internal ClassType GetLayoutDefinedImageClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode lda =
					(LayoutDefinitionActionsNode)(((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						 c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName));
				if (lda == null)
				{
					return null;
				}
				return lda.DefaultImageClass;
			}
			return null;
		}

		// Same lookup, returning the default text class.
		internal ClassType GetLayoutDefinedTextClassValue()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode lda =
					(LayoutDefinitionActionsNode)(((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						 c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName));
				if (lda == null)
				{
					return null;
				}
				return lda.DefaultTextClass;
			}
			return null;
		}

		// Same lookup, returning the default action type as an untyped object, or null.
		internal object GetDefaultActionType()
		{
			if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
			{
				LayoutDefinitionActionsNode lda =
					(LayoutDefinitionActionsNode)(((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						 c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == LayoutSlotName));
				if (lda == null)
				{
					return null;
				}
				return lda.DefaultType;
			}
			return null;
		}

		#endregion

		// Returns a fixed identifier that does not depend on any node state.
		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
}

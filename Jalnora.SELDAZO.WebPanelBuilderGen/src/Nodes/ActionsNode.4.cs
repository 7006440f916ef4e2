/*
 * Turns a set of child action nodes into generated form markup and generated event code, in one of
 * two modes chosen by Render. In Default mode the actions are laid out as table cells split into
 * left and right regions. In gxui mode the node emits a single toolbar control bound to three
 * toolbar variables declared by GetVariables. Those variables are filled by the LoadOptions
 * subroutine, which Initialize calls when the node is added to the UI, and button presses are
 * dispatched by the ExecuteAction event. The layout transformation methods find the layout slot
 * whose internal name equals LayoutSlotName and put the generated markup in its place. When the
 * parent is a grid, the grid's enabled standard actions join the node's own actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Any, ControlVisibilityType_Enum.PublicControl, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Any, ControlVisibilityType_Enum.PublicControl, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Any, ControlVisibilityType_Enum.PublicControl, "ActionsContainerTableRight_{InternalName}", true)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.PublicVariable, "{InternalName}_ToolbarMenu", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.PublicVariable, "{InternalName}_ToolbarOption", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.PublicVariable, "{InternalName}_ToolbarOptions", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Any, ControlVisibilityType_Enum.PublicControl, "{InternalName}_Toolbar", false)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicMethod, "'E_LoadOptions({InternalName})'", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Caches the parent lazily when it is a GridNode. A value assigned through the setter
        // wins, because the getter only inspects Parent while the cache is still null. Once the
        // cache is filled it is not refreshed if Parent later changes.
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

        // Re-queried on each access, with no caching, so it always reflects the current children.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        [ Category("Appearance")]
        [ DefaultValue("Default")]
        [ NodePropertyDefinition]
        [ BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            // Stored in the node's property bag under the key "Render". It decides between table
            // markup and the toolbar control in GetWebForm. It also gates variable declaration,
            // the LoadOptions and ExecuteAction code, the security code and the image and tooltip
            // flags.
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }
        
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            // Read-only in the designer. Its value is matched against the internal names of the
            // layout definition's children to find the slot this node fills, both in the
            // transformation methods and in the class lookups below.
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty
        /// <summary>
        /// Implementing the "INodeIsVisibleProperty" interface allows the designer (Rad.dll) to display or hide the
        /// properties, by calling this method.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only "Render" has a visibility rule here. Any other property name falls through to
            // the throw below, so a new property that uses this resolver needs its own case.
            switch (propertyName)
            {
                case "Render":
                    // Render is offered only when the root web form uses a generator other than
                    // Default.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
            }

            // The message names both the unhandled property and this node's Path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        #endregion
        
        #region IInitialize
        // Returns the code lines to inject for a UI event. Only AddingToUI in gxui mode produces
        // anything. The other events, and AddingToUI in other modes, return an empty string.
        string Jalnora.SELDAZO.ObjectDesigner.Interop.IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            switch (event_type)
            {
                case Event_Type.AddingToUI:
                    if (Render == RenderEnum.gxui)
                    {
                        // The subroutine name comes from the LoadOptions MethodDef pattern on the
                        // class. Calling it here fills the toolbar data variable before the
                        // toolbar uses it.
                        sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                    }
                    break;
                case Event_Type.OnVisibility:
                    break;
                case Event_Type.RemovingFromUI:
                    break;
            }
            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator
        // This is an iterator, so nothing runs until the caller enumerates it, and it yields
        // nothing outside gxui mode. In gxui mode it declares three variables whose ids match the
        // VariableDef attributes. ToolbarOptions is a gxuiToolbar that holds all buttons.
        // ToolbarOption and MenuOption are gxuiToolbarItem values that LoadOptions reuses while
        // building each item and menu.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
                if (Render == RenderEnum.gxui)
                {
                    // The variables part's owning object is treated as a web panel. Its Variables
                    // collection and Model are used to create and type each variable.
                    Genexus.Common.Objects.WebPanel wp = ((KBObjectPart)varPart).KBObject as Genexus.Common.Objects.WebPanel;
                    Variable var;
                    // A new Variable is created before each yield, so the three FormVariables
                    // never share one instance.
                    var = new Variable(wp.Variables);
                    DataType.ParseInto(wp.Model, "gxuiToolbar", var);
                    yield return new FormVariable(var, "ToolbarOptions");
                    var = new Variable(wp.Variables);
                    DataType.ParseInto(wp.Model, "gxuiToolbarItem", var);
                    yield return new FormVariable(var, "ToolbarOption");
                    var = new Variable(wp.Variables);
                    DataType.ParseInto(wp.Model, "gxuiToolbarItem", var);
                    yield return new FormVariable(var, "MenuOption");
                }
        }        
        #endregion

        #region IAbstractWebFormGenerator implementation
        // Produces abstract layout markup whatever the Render value. The result is one full-width
        // responsive table with a single row: left-region actions first, then right-region
        // actions. With no children it returns an empty string. ApplyTransformation parses this
        // string as an XML document and keeps its root's inner content, so the output is built as
        // a single root element.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (Children.Any())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                //left actions
                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                //right actions
                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Picks the children in one region and, if there are any, wraps them in a flex table
        // inside one outer cell, with one inner cell per action holding that action's own abstract
        // markup. tableConstant is a ControlDef id, so the left table is named by the
        // "ActionsContainerTableLeft_{InternalName}" pattern. sb is passed by ref but only
        // appended to.
        private void AddActionsByRegion(string tableConstant, ref System.Text.StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // This is a lazy query, so Count() and the foreach below each enumerate Children
            // again.
            IEnumerable<BaseDesignerNode> actions = Children.Where(action => (action as IWebFormAction).Region == region);
            // Any region other than Left gets the right-container class.
            string actionsContainerTableClass = region == Region_Enum.Left ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";

            if (actions.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(GetControlNameFromId(tableConstant), actionsContainerTableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions.OfType<IWebFormAction>())
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
        }
        // True when some direct ActionNode has a Position exactly equal to region. The string
        // comparison is ordinal and case-sensitive.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
            {
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            }
            return false;
        }
        /// <summary>
        /// Returns all IWebFormActions for this node, including standard actions enabled in the grid
        /// </summary>
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            // Union drops duplicates by default equality, so an action that is both a child and an
            // enabled standard action appears only once.
            IEnumerable<IWebFormAction> actions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();

            // GetEnabledStandardActions returns null when there is no parent grid. The Union is
            // then skipped and only the child actions are returned.
            if (GetEnabledStandardActions() != null)
                actions = actions.Union(GetEnabledStandardActions());

            return actions;
        }

        // Filters the combined set of child actions and enabled grid standard actions by exact
        // Position match, e.g. "Grid-Associated (Left)".
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Enabled standard actions are the parent grid's export generators whose ShouldBeGenerated
        // is true. Without a grid parent the result is null, not an empty sequence.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode gridNode = this.ParentGridNode;

            if (gridNode != null)
            {
                return gridNode.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
            }

            return null;
        }

        // An orphan is any action whose Position is not in the layout's AvailableActionsRegions.
        // For example, if the layout offers regions {A, B}, an action positioned at C is an
        // orphan.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }
     
        /// <summary>
        /// Same code than ActionsNode.GetAbstractWebForm but with different container CSS classes and IDs
        /// </summary>
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            // Position matches are kept only when ShouldBeGenerated is true. The orphans
            // concatenated below go through GetOrphanActions instead.
            IEnumerable<IWebFormAction> associatedActions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
            // Orphans are added only for "Grid-Associated (Left)", so that position is where they
            // render. Calls for any other position leave them out.
            if (position == "Grid-Associated (Left)")
            {
	            //Add actions that where assigned to this position, but with the associated layout they are orphans
                associatedActions = associatedActions.Concat(GetOrphanActions(layoutObject));
            }
            // Returns null, not an empty string, when no action qualifies.
            if (associatedActions.Any())
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // controlName, actionTableClass and cellClass come from the caller. The method
                // otherwise repeats the layout of AddActionsByRegion without the outer cell.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginFlexTable(controlName, actionTableClass));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in associatedActions)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(action.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                return sb.ToString();
            }
            return null;
        }        
        #endregion

        #region IWebFormGenerator implementation
        // Builds the concrete form markup. In Default mode it is a basic table with one row:
        // left-region actions in the first cell and right-region actions in a right-aligned cell,
        // each through the action's GetWebForm. In gxui mode it is one toolbar element. Any other
        // Render value gives an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            RenderEnum gxui = this.Render;
            if (gxui == RenderEnum.Default)
            {
                #region Default Render
                sb.Append(Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                
                // Two passes over Children keep source order within each region. Actions whose
                // region is neither Left nor Right are not written.
                foreach (BaseDesignerNode node in this.Children)
                {
                    var action = node as IWebFormAction;
                    if (action.Region == Region_Enum.Left)
                        sb.Append(action.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");

                foreach (BaseDesignerNode node in this.Children)
                {
                    var action = node as IWebFormAction;
                    if (action.Region == Region_Enum.Right)
                        sb.Append(action.GetWebForm(webFormPart));
                }
                sb.Append("</TD>");
                sb.Append("</TR>");

                sb.Append(Genexus.Common.Helpers.WebForm.EndTable());
                #endregion Default Render
            }
            else if (gxui == RenderEnum.gxui)
            {
                #region gxui Render
                // One self-closing element; its attributes come from
                // getGxUIToolbarPropertiesString.
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
                #endregion gxui Render
            }

            return sb.ToString();
        }

        // ControlName follows the ActionsToolbar ControlDef pattern "{InternalName}_Toolbar",
        // which matches the ExecuteAction event name "{InternalName}_Toolbar.ButtonPressed". Data
        // binds the ToolbarOptions variable, with the ampersand written as "&amp;" so the markup
        // stays valid XML. Each attribute ends with a trailing space.
        private string getGxUIToolbarPropertiesString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        #endregion

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Skipped when there are no direct ActionNode children, even though GetAbstractWebForm
            // itself checks every child.
            if (this.Actions.Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetAbstractWebForm(((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
                // Only the root's inner content is kept. The outer table's identity is carried
                // over below by setting the id on each target node.
                string abstractWebFormCode = doc.DocumentElement.InnerXml;

                var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children
                    .FirstOrDefault(n => ((string)n.InternalName) == LayoutSlotName);

                // SelectNodes returns every match, so each matching node in the layout gets the
                // same id and the same content.
                var nodeToReplace = xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression);
                foreach (XmlNode node in nodeToReplace)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebFormCode;
                }
            }
        }

        // Same flow as ApplyTransformation but for the HTML form. It uses GetWebForm, whose output
        // depends on Render, and the HTML XPath expression, and it sets "controlName" rather than
        // "id".
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (this.Actions.Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(this.GetWebForm(((WebFormPart)this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>())));
                string abstractWebFormCode = doc.DocumentElement.InnerXml;

                var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children
                    .FirstOrDefault(n => ((string)n.InternalName) == LayoutSlotName);

                var nodeToReplace = htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression);
                foreach (XmlNode node in nodeToReplace)
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = abstractWebFormCode;
                }
            }
        }

        // Maps the layout slot's "AttributesTable" control name to this node's responsive-table
        // control name, so layout references resolve to the generated container. The variable maps
        // are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string,string> controlNameMap, 
                                                   Dictionary<string,string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children
                .FirstOrDefault(n => ((string)n.InternalName) == LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }
        #region Generator Loops (Load, ExecuteAction)

        // Appends code that builds one toolbar item for ac. If the action yields security loading
        // code, that code goes into securityChecksb, the item block is wrapped in an If on the
        // ActivityList entry at nextSecurityActivityIndexBefore, and the out index is one higher.
        // Otherwise the index passes through unchanged. addToMainMenu chooses between top-level
        // buttons and the current MenuOption's items. The tabs value is not used in the emitted
        // lines.
        private void addActionToLoadEvent(ActionNode ac, System.Text.StringBuilder securityChecksb, System.Text.StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            //Getting security code
            string securitySDThandler = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurity = securitySDThandler != null;

            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            
            //If using SDT for security. add the authorization call
            if (hasSecurity)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securitySDThandler);
                // ActivityList is a variable of the root node. The index passed in gives each
                // secured action its own entry: with LoadOptions starting at 1, the first secured
                // action checks Item(1) and the next checks Item(2).
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter++;
                tabs = tabs + "\t";
            }

            // ToolbarOption is shared by every item, so it is reset with new() first to keep one
            // item's fields from leaking into the next.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            // The Id is the action's InternalName. GenerateExecuteActionCode compares
            // ButtonPressedId with this same value, so the two must stay in step.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only Image actions get an Icon, a link to the image named in the model; other types
            // have none.
            switch (ac.Type)
            {
                case ActionTypeEnum.Image:
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) +  ".Link()" );
                    break;
            }
            
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }
            else
            {
                // The item goes into the menu currently held in MenuOption, which the caller must
                // have reset before adding that group's actions.
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            }
            // Closes the If opened above, so the toggle must match the hasSecurity check at the
            // start.
            if (hasSecurity)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // Emits a Do Case with one Case per action selected by ".//Action". Each Case compares the
        // toolbar's ButtonPressedId with the action's InternalName and then runs that action's
        // main method content. Returns null unless Render is gxui.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {   
            if (this.Render == RenderEnum.gxui)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("Do Case");

                foreach (ActionNode action in this.SelectElements<ActionNode>(".//Action"))
                {
				   sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + action.InternalName + "\"");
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

        // Builds the LoadOptions subroutine for any render other than Default and returns null for
        // Default. Security loading code goes into sb and toolbar-building code into
        // sbLoadOptionsAux, so the authorization call is placed before any item checks its
        // ActivityList entry. Ungrouped actions become top-level buttons first. Each
        // ActionGroupNode then becomes a Menu item holding its actions.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
			if (this.Render != RenderEnum.Default)
			{
	            System.Text.StringBuilder sb = new System.Text.StringBuilder();
	            System.Text.StringBuilder sbLoadOptionsAux = new System.Text.StringBuilder();
	            
	            // The toolbar collection is reset at the start of the subroutine, so running it
	            // again rebuilds the toolbar instead of appending duplicates.
	            sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");

	            int nextSecurityActivityIndex = 1; //1 cause the first action will always ask for security. And then it should check the activity additional to it.

	            //Actions (with first level groups support)

	            //Add actions not contained in a group
	            foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
	            {
	                 // The out parameter carries the running index across every action, grouped or
	                 // not, so secured actions get consecutive ActivityList positions. Example:
	                 // three actions where only the first and third are secured use Item(1) and
	                 // Item(2), and the index ends at 3.
	                 int nextSecurityActivityIndexBefore = nextSecurityActivityIndex;
	                 addActionToLoadEvent(ac, sb, sbLoadOptionsAux, "", nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndex);
	            }
	            //Add menus and their items
	            foreach (ActionGroupNode asn in this.GetChildrenByType<ActionGroupNode>())
	            {
	                // MenuOption is reset for each group. Its child actions are then added with
	                // addToMainMenu false, which puts them in its Items.
	                sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
	                sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + asn.InternalName + "\"");
	                sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + asn.Caption + "\"");
	                sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

					foreach (ActionNode ac in asn.GetChildrenByType<ActionNode>())
	                {
		                int nextSecurityActivityIndexBefore = nextSecurityActivityIndex;
		                addActionToLoadEvent(ac, sb, sbLoadOptionsAux, "", nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndex);
	                }
	                // Emitted as a runtime check, so a group whose actions were all refused by
	                // security, or that has none, adds no empty menu.
	                sbLoadOptionsAux.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
	                sbLoadOptionsAux.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
	                sbLoadOptionsAux.AppendLine("EndIf\n");
	            }
	              //Add previously generated code at the beginning
              if (nextSecurityActivityIndex > 1)
					sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
	            // The authorization call above is added only when at least one action was secured,
	            // which moves the index past 1. The toolbar-building code then follows it.
	            sb.AppendLine(sbLoadOptionsAux.ToString());

            	 return sb.ToString();
			}
			else
				 return null;
           
        }

        #endregion

        #region Unimplemented methods

        // Neither generated method declares parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returning false means parameters edited by the user are not kept for these methods.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region IWebFormActionContainer

        /// <summary>
        /// Indicates that this node manages the action initialization (through GetWebForm, tooltips, icons...) and not the LayoutObject.
        /// LayoutObject should not manage image or tooltip initialization in this case
        /// </summary>
        public bool HandlesActionInitialization => (Render != RenderEnum.Default) || (Parent as BaseGridNode) != null;

        /// <summary>
        /// In case it is true, the LayoutObject will not take this node into account when rendering actions
        /// </summary>
        public bool HandlesActionInvocation => Render != RenderEnum.Default;

        #endregion IWebFormActionContainer

        #region ISecurableNode
        // In gxui mode the node adds no security code of its own: empty strings, the index
        // unchanged and a false result. Its toolbar items get their ActivityList checks inside
        // LoadOptions instead. Other renders use the base implementation.
        public override bool GetSecurityCode(Int32 beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
            {
               loadSDT = string.Empty;
               checkPermission = string.Empty;
               afterIndex = beforeIndex;
               return false;
            }
            else
               return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        #endregion ISecurableNode

        #region IDynamicLayoutContentNode

        // True only in gxui mode, where LoadOptions sets each item's Icon and Text itself.
        public bool AlwaysRendersImages
        {
            get { return this.Render == RenderEnum.gxui; }
        }

        // Follows the same rule as AlwaysRendersImages.
        public bool AlwaysRendersTooltips
        {
            get { return this.Render == RenderEnum.gxui; }
        }


        // Looks up the layout definition's actions node whose internal name equals LayoutSlotName.
        // The lookup is done only when the slot name is non-empty and the parent is a
        // LayoutContentNode. Returns that node's DefaultButtonClass, or null if any step fails.
        // The three methods below repeat the same lookup for other defaults.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                .FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((string)(c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutNode == null)
                {
                    return null;
                }
                return layoutNode.DefaultButtonClass;
            }
            return null;
        }

        // Same slot lookup, returning DefaultImageClass or null.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                .FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((string)(c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutNode == null)
                {
                    return null;
                }
                return layoutNode.DefaultImageClass;
            }
            return null;
        }

        // Same slot lookup, returning DefaultTextClass or null.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                .FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((string)(c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutNode == null)
                {
                    return null;
                }
                return layoutNode.DefaultTextClass;
            }
            return null;
        }

        // Same slot lookup. The result is returned as object, so callers get either null or a
        // boxed ActionTypeEnum to unbox.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                var layoutNode = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children
                .FirstOrDefault(c => (c is LayoutDefinitionActionsNode) && ((string)(c as LayoutDefinitionActionsNode).InternalName) == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (layoutNode == null)
                {
                    return null;
                }
                return (ActionTypeEnum?)layoutNode.DefaultType;
            }
            return null;
        }
    #endregion

        #region IDocumentedNode implementation

        ///<summary>Return the ID of the help page for this node.</summary>
        ///<returns>Returns the ID of the help page fot this node.</returns>
        public override int GetHelpPageId()  { return 19921;  }

        #endregion
    }
}

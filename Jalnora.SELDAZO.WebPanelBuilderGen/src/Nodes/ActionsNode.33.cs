/*
 * Builds the generated output for a container of action nodes on a web panel, choosing between a
 * plain HTML table and a gxui toolbar according to the Render property. In gxui mode the node does
 * four things: it contributes three toolbar variables, adds a LoadOptions routine that fills the
 * toolbar data from child actions and combos with optional security checks, adds an ExecuteAction
 * event that dispatches on the pressed button id, and inserts a Do of LoadOptions at the start of
 * event processing. The abstract web form path lays the children out in left and right region
 * cells of a responsive table. The transformation methods splice that markup into the layout slot
 * whose InternalName equals LayoutSlotName. Grid-associated actions are gathered by Position
 * string. The grid's export action is added as a standard action, and actions whose Position the
 * layout lacks join the left grid-associated group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ExecuteAction", MethodType_Enum.ActionEvent, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Unknown, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarMenu", true)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Internal, "{InternalName}_ToolbarOption", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.Private, "{InternalName}_Toolbar", false)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IInitialize, IMethodsGenerator, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Setter only. When it is set, ExportAction uses this grid in preference to the parent, so
        // an actions node that does not sit under a GridNode can still produce an export action.
        internal GridNode DummyActionsGridNode { set { _dummyActionsGridNode = value; } }

        // GenerateLoadOptionsCode reads combo actions separately through each combo, while
        // GenerateExecuteActionCode uses the .//Action selection instead of this property.
        public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }

        // Selects the output mode. Default produces HTML table markup in GetWebForm, and gxui
        // produces a toolbar control tag and enables the variables and ExecuteAction code. Whether
        // it shows in the property grid is decided by IsVisibleProperty.
        [NodePropertyDefinition]
        [DefaultValue("Default")]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Matched against the InternalName of the layout definition's children to find this node's
        // actions slot. When it is empty, the GetLayoutDefined methods and GetDefaultActionType
        // return null.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
       
        // Only Render has a visibility rule: it is shown when the root WebFormNode's generator is
        // anything other than None. Any other property name throws, so every property on this node
        // marked with the visibility resolver attribute must be handled here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.None;
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }
      
        #region IInitialize Members
        // Returns generated code for each event processing stage. Only BeforeEventProcessing in
        // gxui mode contributes, with a Do of the LoadOptions event so the toolbar data variable
        // is filled at that stage. Every other stage or mode returns an empty string, not null.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.BeforeEventProcessing:
                    if (Render == RenderEnum.gxui)
                        sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
                    break;

                case Event_Type.AfterEventProcessing:
                    break;

                case Event_Type.BeforePostPartProcessing:
                    break;

                case Event_Type.AfterPostPartProcessing:
                    break;

                default:
                    break;
            }

            return sb.ToString();
        }

        #region IVariablesGenerator Members

        // Iterator that yields nothing unless Render is gxui. Each FormVariable pairs a new
        // variable of the web panel with an id from the class's VariableDef attributes.
        // ToolbarOptions holds the whole gxuiToolbar, while ToolbarOption and MenuOption share the
        // gxuiToolbarItem type.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render != RenderEnum.gxui)
                yield break;

            WebPanel webPanel = varParts.KBObject as WebPanel;

            Variable toolbarVar = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbar", toolbarVar);
            yield return new FormVariable(toolbarVar, "ToolbarOptions");

            Variable itemVar = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", itemVar);
            yield return new FormVariable(itemVar, "ToolbarOption");

            Variable menuVar = new Variable(webPanel.Variables);
            DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", menuVar);
            yield return new FormVariable(menuVar, "MenuOption");
        }

        #endregion

        #region IAbstractWebFormGenerator

        // Emits one responsive table holding a single row with up to two cells, left first and
        // then right, each filled by AddActionsByRegion. With no children the result is an empty
        // string.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                // Left is written before right, so when both regions have actions the left cell is
                // always first in the row.
                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        // Appends one cell holding a nested table with a single row and one cell per child whose
        // Region matches. Nothing is appended when no child matches, so a node with only right
        // actions produces just one cell. Every child must implement IWebFormAction and
        // IAbstractWebFormGenerator, because both casts are dereferenced.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // Right uses the SELDAZO class name. Any region other than Right, Left included, falls
            // to the LanviRa left class.
            string tableClass = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";

            Func<BaseDesignerNode, bool> actionsInThisRegion = (action => ((action as IWebFormAction).Region == region));

            // A deferred query: both Count and the foreach re-run the filter over Children.
            IEnumerable<BaseDesignerNode> actions = Children.Where(actionsInThisRegion);

            if (actions.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction eachAction in actions)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append((eachAction as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
        }

        // Picks the grid in this order: the dummy grid if one is set, otherwise the parent when it
        // is a GridNode. Returns null when there is no grid or when the grid says export should
        // not be generated. The action is created on the first successful call and cached, so
        // HasActionWithPosition and GetStandardActions receive that same instance. For example,
        // with no dummy grid and a parent that is not a GridNode, every call returns null.
        public IWebFormAction ExportAction()
        {
            GridNode grid = null;

            if (_dummyActionsGridNode != null)
                grid = _dummyActionsGridNode;
            else if (Parent is GridNode)
                grid = Parent as GridNode;

            if (grid == null || !grid.ShouldGenerateExport())
                return null;

            if (_exportAction == null)
                _exportAction = new ExportAction(grid.ExportGenerator.ExportSpreadSheet, grid);

            return _exportAction;
        }
        

        // True when any ActionNode from Actions, or the export action, has a Position equal to
        // region. The comparison is exact string equality, so case and spacing must match.
        public bool HasActionWithPosition(string region)
        {
            Func<ActionNode, bool> actionsInThisRegion = (action => (action.Position == region));

            if (Actions != null && Actions.Where(actionsInThisRegion).Count() > 0)
            {
                return true;
            }

            if (this.ExportAction() != null && this.ExportAction().Position == region)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get's all the standard actions and custom actions which are IWebFormActions
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            // Union drops duplicates by the items' equality, so an export action that is also a
            // child appears once. Children come first and the standard actions follow.
            if (this.GetStandardActions() != null)
            {
                return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
            }
            else
                return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
        }

        /// <summary>
        /// Returns all the IWebFormActions with the passed position.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            // Filters on the Position string, not on the Region enum. Region drives GetWebForm and
            // AddActionsByRegion, while Position drives the grid-associated layout.
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        /// <summary>
        /// Returns the standard actions as IWebFormActions: the export action, when there is one.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            // Yields at most one item. ExportAction runs twice here, and each call re-checks the
            // grid before returning the cached action.
            if (this.ExportAction() != null)
            {
                yield return this.ExportAction();
            }
        }

        /// <summary>
        /// Returns the actions which don't go in any of the layoutObject regions like top/grid/bottom.
        /// When a exported layout is imported, it might not have all the regions the Transaction has.
        /// </summary>
        /// <param name="layoutObject"></param>
        /// <returns></returns>
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // An action is an orphan when its Position is missing from AvailableActionsRegions.
            // For example, with available regions "A" and "B", an action at "C" is returned.
            return GetAllIWebFormActions().Where(c => layoutObject.AvailableActionsRegions.Contains(c.Position) == false);
        }

        /// <summary>
        /// Creates a table containing all this control IWebFormActions whose position is the one passed.
        /// Returns null when there are no such actions.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {

            // A deferred query: Any and the foreach each evaluate it again, and each evaluation
            // calls ExportAction and GetOrphanActions anew.
            IEnumerable<IWebFormAction> actionsList = this.GetActionsWithPosition(position);
            StringBuilder sb;

            // Orphan actions are appended to the left grid-associated group, so they still appear
            // when the layout lacks their own region.
            if (position.Equals("Grid-Associated (Left)"))
            {
                actionsList = actionsList.Concat(this.GetOrphanActions(layoutObject));
            }

            // Returns null rather than an empty string when nothing matches, letting callers leave
            // the whole table out.
            if (actionsList.Any())
            {
                sb = new StringBuilder();

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction item in actionsList)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(item.GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
            else
                return null;

            return sb.ToString();
        }
        #endregion

        #region IWebFormGenerator Members

        // In Default mode it writes one table row with a left cell and a right-aligned cell,
        // appending each child's own GetWebForm in child order, filtered by Region. In gxui mode
        // it writes only a self-closing toolbar tag bound to ToolbarOptions, which the LoadOptions
        // code fills. Any other Render value yields an empty string. Every child is cast to
        // IWebFormAction and to IWebFormGenerator, so both must hold.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Read once into a local so the property lookup is not repeated for each branch test.
            RenderEnum render = Render;
            if (render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");
                foreach (IWebFormAction a in this.Children)
                {
                    if (a.Region != Region_Enum.Left)
                        continue;

                    sb.Append(((IWebFormGenerator)a).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction a in this.Children)
                {
                    if (a.Region != Region_Enum.Right)
                        continue;

                    sb.Append(((IWebFormGenerator)a).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        // The control name comes from the ActionsToolbar ControlDef. Data is bound to the
        // ToolbarOptions variable with the ampersand written as &amp; so the tag stays well-formed
        // XML. Each attribute ends with a space.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");
            return sb.ToString();
        }

        /// <summary>
        /// ApplyTransformation() will replace the action html inside the actions container table, adding stuff like classes, attributes or whatever
        /// is necessary to customize its layout.
        /// </summary>
        /// <param name="xml"></param>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Parses the abstract form as XML and keeps only the inner XML of its root element,
            // which drops the outer responsive table element and its attributes. That content
            // replaces the content of every node the slot's XPath selects, and each of those nodes
            // gets its id set to the container's control name. The abstract form must be a single
            // well-formed element, or LoadXml throws.
            string newActionsHTML;
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument actionsDocument = new XmlDocument();
                actionsDocument.LoadXml(this.GetAbstractWebForm((this.FormDesignerPart.KBObject.Parts as KBPartCollection<KBObject, KBObjectPart>).Get<WebFormPart>()));
                newActionsHTML = actionsDocument.DocumentElement.InnerXml;
            }
            else
            {
                // There are no actions, so nothing is transformed.
                return;
            }

            // The slot is the first layout child whose InternalName equals LayoutSlotName.
            LayoutDefinitionActionsNode actionsContainerNode = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
            XmlNodeList nodes = xml.SelectNodes(actionsContainerNode.AttributesTableXpathSearchExpression);

            foreach (XmlNode actionContainerNode in nodes)
            {
                // The HTML form variant below sets controlName instead of id, keeping the same
                // control name value.
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(actionContainerNode, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                actionContainerNode.InnerXml = newActionsHTML;
            }
        }

        /// <summary>
        /// ApplyTransformationToHtmlForm() will replace the action html inside the actions container table, adding stuff like classes, attributes or whatever
        /// is necessary to customize its layout.
        /// </summary>
        /// <param name="htmlForm"></param>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Works like ApplyTransformation but takes GetWebForm output and the slot's HTML XPath
            // expression. In Default mode the root element is the outer table, so its row and
            // cells become the new content of each selected node.
            string newActionsHTML;
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument actionsDocument = new XmlDocument();
                actionsDocument.LoadXml(this.GetWebForm((this.FormDesignerPart.KBObject.Parts as KBPartCollection<KBObject, KBObjectPart>).Get<WebFormPart>()));
                newActionsHTML = actionsDocument.DocumentElement.InnerXml;
            }
            else
            {
                // There are no actions, so nothing is transformed.
                return;
            }

            LayoutDefinitionActionsNode actionsContainerNode = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            XmlNodeList nodes = htmlForm.SelectNodes(actionsContainerNode.AttributesTableHTMLXpathSearchExpression);

            foreach (XmlNode actionContainerNode in nodes)
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(actionContainerNode, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                actionContainerNode.InnerXml = newActionsHTML;
            }
        }



        // Maps the slot's AttributesTable control name to this node's responsive table control
        // name. The indexer overwrites any existing entry for that key, and the variable maps are
        // left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string,string> controlNameMap, Dictionary<string,string> variableNameMap, Dictionary<string,string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }



        #endregion

        #region IMethodsGenerator Members
        // Appends the GeneXus lines that build one toolbar item for ac. The item goes into the
        // toolbar's Buttons when addToMainMenu is true, or into the current MenuOption's Items
        // otherwise. When the action has security code, that code goes to securityChecksb, the
        // item lines are wrapped in an If on the ActivityList entry at the given index and
        // indented one tab, and the out index is one higher. Otherwise the out index is unchanged.
        // For example, starting at 1 with actions that are secured, open, secured, the checks use
        // items 1 and 2 and the final index is 3.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            // A null result means the action has no security check. An empty string still counts
            // as present and opens an If.
            string securitySDTCode = ac.GenerateSecuritySDTLoadCode("");
            bool hasSecuritySDTCode = securitySDTCode != null;
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
            if (hasSecuritySDTCode)
            {
                securityChecksb.Append("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", securitySDTCode);
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n",
                                        this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"),
                                        nextSecurityActivityIndexBefore);
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
                tabs = tabs + "\t";
            }

            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            // The Id is the action's InternalName, the same value GenerateExecuteActionCode
            // compares with ButtonPressedId, so the two must stay in step.
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
            // Only image actions get an Icon, which is resolved from the image's name in the
            // model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(this.FormDesignerPart.Model), tabs);
            }
            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            }
            else
            {
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            }
            if (hasSecuritySDTCode)
            {
                sbLoadUserControlSDT.Append("EndIf\n");
            }
        }

        // Body of the ExecuteAction event bound to the toolbar's ButtonPressed, returning null
        // outside gxui. It writes one Case per element found by the .//Action selection, each
        // followed by that action's own main method content.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render != RenderEnum.gxui)
                return null;

            StringBuilder sbExecuteAction = new StringBuilder();
            sbExecuteAction.Append("Do Case\n");
            foreach (ActionNode ac in this.SelectElements(".//Action"))
            {
                sbExecuteAction.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), ac.InternalName);
                sbExecuteAction.AppendLine(ac.GenerateMainMethodContentForAction());
            }
            sbExecuteAction.Append("Endcase\n");
            return sbExecuteAction.ToString();
        }

        // Runs for every Render value other than Default, not only gxui, and returns null for
        // Default. The toolbar variable is reset first, then top-level actions go in as buttons
        // and each combo becomes a menu.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            StringBuilder securityChecksb = null, sbLoadUserControlSDT = null;
            // actionsIndex is the next ActivityList slot. It starts at 1 and advances only for
            // actions with security code. It is shared by top-level and combo actions, so each
            // secured action gets its own slot.
            int actionsIndex = 1, nextActionsIndex;
            if (Render != RenderEnum.Default)
            {
                securityChecksb = new StringBuilder();
                sbLoadUserControlSDT = new StringBuilder();
                sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
                foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", actionsIndex, true, out nextActionsIndex);
                    actionsIndex = nextActionsIndex;
                }

                // Every combo reuses the single MenuOption variable. Its actions go into the
                // menu's Items, and the menu joins the toolbar only when at least one item was
                // added at run time, so a combo whose actions all fail authorization is left out.
                foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
                {
                    sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

                    foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
                    {
                        addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", actionsIndex, false, out nextActionsIndex);
                        actionsIndex = nextActionsIndex;
                    }

                    sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
                    sbLoadUserControlSDT.Append("EndIf\n");
                }

                // A value above 1 means at least one action had security code, so one
                // authorization call follows all the checks. For example, two secured actions
                // leave actionsIndex at 3 and the call is emitted once.
                if (actionsIndex > 1)
                {
                    securityChecksb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
                }

                // The security checks must come before the toolbar load code. The If
                // &ActivityList.Item(n).IsAuthorized lines read results that
                // SELDAZOIsAuthorizedActivityList fills in.
                securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());

                return securityChecksb.ToString();
            }
            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion
        #endregion

        #region IWebFormActionsHolder Members

        // True in any non-Default mode, matching the condition under which GenerateLoadOptionsCode
        // produces code, and also in Default mode when the parent is a BaseGridNode.
        public bool HandlesActionInitialization
        {
            get { return ((Render != RenderEnum.Default)||(this.Parent is BaseGridNode)); }
        }

        // True only outside Default mode, where the toolbar's ExecuteAction event can dispatch the
        // buttons.
        public bool HandlesActionInvocation
        {
            get { return (Render != RenderEnum.Default); }
        }

        #endregion

        #region IWebFormMethodImpl Members

        // In gxui mode the security checks are emitted inside the LoadOptions code, so this
        // returns no load or permission code, passes the index through unchanged and returns
        // false. Other modes defer to the base class.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT,
            out string checkPermission, out int afterIndex)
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

        #endregion

        // Both flags are tied to gxui mode, where each toolbar item carries its caption and, for
        // image actions, an icon.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }

        // Looks up the layout slot among the parent layout content's definition children by
        // InternalName. Returns null when no slot name is set, the parent is not a
        // LayoutContentNode, or no slot matches. The two class getters below and
        // GetDefaultActionType repeat this lookup and differ only in the property they read.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutContentNode layoutNode = this.Parent as LayoutContentNode;
                LayoutDefinitionActionsNode defNode = layoutNode.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                if (defNode != null)
                    return defNode.DefaultButtonClass;
            }
            
            return null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutContentNode layoutNode = this.Parent as LayoutContentNode;
                LayoutDefinitionActionsNode defNode = layoutNode.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                if (defNode != null)
                    return defNode.DefaultImageClass;
            }
            return null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutContentNode layoutNode = this.Parent as LayoutContentNode;
                LayoutDefinitionActionsNode defNode = layoutNode.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                if (defNode != null)
                    return defNode.DefaultTextClass;
            }
            return null;
        }

        // Returns a boxed nullable ActionTypeEnum. A matching slot without a DefaultType and a
        // missing slot both come back as null, so callers cannot tell these cases apart.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName) && this.Parent is LayoutContentNode)
            {
                LayoutContentNode layoutNode = this.Parent as LayoutContentNode;
                LayoutDefinitionActionsNode defNode = layoutNode.GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;
                ActionTypeEnum? actionTypeDefined = null;
                if (defNode != null)
                    actionTypeDefined = defNode.DefaultType;

                return actionTypeDefined;
            }

            return null;
        }

        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

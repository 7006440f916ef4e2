/*
 * Builds the generated output for a block of actions and action groups in a web panel designer
 * tree. It can render them as plain left/right table cells, as a gxui toolbar user control filled
 * by a generated load subroutine, or as region-based flex tables placed into a layout or grid
 * layout document. Layout and grid placement use the Position of each action, including the parent
 * grid's enabled export actions, and report actions whose position the layout lacks. Generated
 * event code keeps three things aligned: the toolbar item ids, the button-pressed Do Case
 * branches, and the security activity indexes. It also emits subroutine calls that keep region
 * containers and action groups visible in step with their actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using OutputError = Artech.Common.Diagnostics.OutputError;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The string ids in these method, variable and control definitions are the same values as the
    /// constants in ControlsId, EventsInternalId and VariablesInternalId at the bottom of the
    /// class, and the code resolves names through those constants. Changing one side without the
    /// other breaks every name lookup. Each name template carries an {InternalName} placeholder.
    /// </summary>
    [NodeDefinition("Actions", false, "Actions", InternalNameVisible = false)]

    [ChildDefinition(typeof(ActionNode), true, true)]
    [ChildDefinition(typeof(ActionGroupNode), true, true)]

    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]

    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu", true)]

    [ControlDef("ActionsToolbar", ControlType_Enum.Misc, ControlVisibilityType_Enum.DefinedByPaint, "{InternalName}_Toolbar", false)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Misc, ControlVisibilityType_Enum.DefinedByPaint, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Misc, ControlVisibilityType_Enum.DefinedByPaint, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Misc, ControlVisibilityType_Enum.DefinedByPaint, "ResponsiveTable_ContainerNode_{InternalName}", true)]    
    public class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {

        #region Constructor

        public ActionsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart):base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Normal Properties

        // Backing field for ParentGridNode; it caches the grid derived from Parent or holds a
        // value assigned through the setter.
        GridNode _parentGridNode = null;
        internal GridNode ParentGridNode
        {
            get
            {
                // Derived lazily: while the field is null and the parent is a GridNode, the parent
                // is cached. Assigning null through the setter makes the next read derive it from
                // Parent again.
                if (_parentGridNode == null && this.Parent is GridNode)
                    _parentGridNode = (GridNode) Parent;
                return _parentGridNode;
            }
            set
            {
                _parentGridNode = value;
            }
        }
            
        
        // Yields only the ActionNode children, so action groups and grid export actions are not
        // included. HasActionWithPosition relies on this narrower set.
        public IEnumerable<ActionNode> Actions
        {
            get { return this.GetChildrenByType<ActionNode>(); }
        }

        // Selects between the plain table rendering and the gxui toolbar. Nearly every generator
        // method branches on it, and IsVisibleProperty decides when it is shown in the property
        // grid.
        [Category("Appearance")]
        [DefaultValue("Default")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public RenderEnum Render
        {
            get { return this.GetPropertyValue<RenderEnum>("Render"); }
            set { this.SetPropertyValue("Render", value); }
        }

        // Name of the slot in the layout definition that this node fills. ApplyTransformation,
        // AddControlsToTransformationMap and the GetLayoutDefined methods find that slot by
        // comparing its InternalName with this value.
        [DefaultValue("")]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        #endregion

        #region IPropertyVisible

        // Render is the only property this resolver handles; any other name throws, so a new
        // property marked with the visibility resolver needs its own case here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Render":
                    // Render is hidden when the root web form uses the ClassesNotUsed generator.
                    return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ClassesNotUsed;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        
        #endregion

        #region IInitialize Members

        // Contributes code to the generated events. Only the Load event with gxui rendering
        // produces output: a call to the LoadOptions subroutine, so the toolbar data is filled
        // before the page shows. Every other case returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.Load:
                    if (Render == RenderEnum.gxui)
                        sb.AppendLine($"Do {GetEventNameFromId(Nodes.ActionsNode.EventsInternalId.LoadOptions)}");
                    break;
                case Event_Type.LocalVariables:
                    break;
                case Event_Type.Configuration:
                    break;
            }

            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator Members

        // With gxui rendering, adds three private variables: the toolbar data (gxuiToolbar) and
        // two gxuiToolbarItem variables, one reused for each button and one for each group menu.
        // With Default rendering it yields nothing. Being an iterator, the body runs only when the
        // result is enumerated.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel webPanel = ((Artech.Architecture.Common.Objects.KBObjectPart)varPart).KBObject as WebPanel;
                Variable variable;

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, Nodes.ActionsNode.VariablesInternalId.ToolbarOptions);

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, Nodes.ActionsNode.VariablesInternalId.ToolbarOption);

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, Nodes.ActionsNode.VariablesInternalId.Menu);
            }
        }

        #endregion

        #region Layout related

        // Parent seen as the layout container that owns the action regions; it is null when the
        // parent does not implement that interface.
        IActionsWithLayoutContainer Container
        {
            get => Parent as IActionsWithLayoutContainer;
        }

        // Fills a grid layout document with the actions for each region the layout offers. Each
        // region's placeholder is replaced by the generated flex table, and the region's container
        // table gets a control name unique to the parent. Regions with no actions have both their
        // container and their placeholder removed, so no empty markup is left behind.
        internal void UpdateActionsAbstractWebForm(WebFormPart webFormPart, XmlNode gridLayoutDoc, LayoutObject layoutObject)
        {
            WebPanelDesignerSettings setting = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // First pass only reports problems. An action whose Position is not among the layout's
            // regions is named in a message together with the Grid-Associated (Left) region, where
            // GenerateAbstractWebFormForGridAssociatedActions appends such orphans. Designer nodes
            // are reported as errors, and any other action, such as a grid export action, as a
            // warning.
            foreach (IWebFormAction action in this.GetAllIWebFormActions().Where(a => !layoutObject.AvailableActionsRegions.Contains(a.Position)))
            {
                if (action is ActionNode)
                {
                    CommonServices.Output.Add(new OutputError(String.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionNode).InternalName, "Grid-Associated (Left)"), MessageLevel.Error));
                }
                else if (action is ActionGroupNode)
                {
                    CommonServices.Output.Add(new OutputError(String.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, (action as ActionGroupNode).InternalName, "Grid-Associated (Left)"), MessageLevel.Error));
                }
                else
                {
                    SELDAZOOutput.Warning(String.Format(Messages.LayoutDoesNotSupportActionPosition, action.Position, action.Id, "Grid-Associated (Left)"));
                }
            }

            foreach (string region in layoutObject.AvailableActionsRegions)
            {
                XPathExpression regionSearchXpath = ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion(region);

                // Control name and table class depend on the region; the cell class comes from the
                // designer settings and is the same for every region.
                string webformData = GenerateAbstractWebFormForGridAssociatedActions(webFormPart, region, Container.GetControlNameForActionRegion(region), GetActionTableClass(region), setting.GridAssociatedActionCellClass, layoutObject);
                if (!string.IsNullOrEmpty(webformData))
                {
                    // The markup is parsed into a separate document, and ImportNode copies it into
                    // the grid layout's owner document, because XmlNode instances cannot be
                    // inserted across documents.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(webformData);
                    XmlNode node = gridLayoutDoc.OwnerDocument.ImportNode(doc.DocumentElement, true);

                    WebFormNode.ReplaceNode(regionSearchXpath, node, gridLayoutDoc);

                    string containerTableXpath = ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression;
                    XmlNode container = gridLayoutDoc.SelectSingleNode(containerTableXpath);
                    if (container != null)
                    {
                        // Prefixes and suffixes the layout's own control name. For a container
                        // named ActionsTableTop under a parent whose InternalName is Grid1, the
                        // result is LayoutDefined_ActionsTableTop_Grid1, which keeps names
                        // distinct when several grids use the same layout.
                        string controlName = $"LayoutDefined_{container.Attributes["controlName"].Value}_{Parent.InternalName}";
                        container.Attributes["controlName"].Value = controlName;
                    }
                }
                else
                {
                    // No action targets this region, so its container table and its placeholder
                    // are both detached from the document.
                    string containerTableXpath = ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression;
                    XmlNode container = gridLayoutDoc.SelectSingleNode(containerTableXpath);
                    if (container != null)
                    {
                        container.ParentNode.RemoveChild(container);
                    }
                    XmlNode nodeWithPlaceHolder = gridLayoutDoc.SelectSingleNode(regionSearchXpath.Expression);
                    if (nodeWithPlaceHolder != null)
                    {
                        nodeWithPlaceHolder.ParentNode.RemoveChild(nodeWithPlaceHolder);
                    }
                }
            }
        }


        // Produces one responsive table row holding a left cell and a right cell, each added only
        // when some child is in that region. The row can therefore have zero, one or two cells.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Generate only associated with grid
            StringBuilder sb = new StringBuilder();
            // With no children this returns an empty string. ApplyTransformation calls it only
            // when children (actions or action groups) exist, since LoadXml would reject empty input.
            if (this.Children.Any())
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsContainerResponsiveTable), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());
                AddActionsByRegion(Nodes.ActionsNode.ControlsId.ActionsContainerTableLeft, ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion(Nodes.ActionsNode.ControlsId.ActionsContainerTableRight, ref sb, webFormPart, Region_Enum.Right);
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }

        // Wraps the children whose Region matches in a table cell holding a flex table. Each
        // action gets its own cell, and the action's own abstract web form fills that cell. When
        // the region has no children nothing is appended.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actionsInRegion = Children.Where(action => (action as IWebFormAction).Region == region);
            // The right region uses the right-aligned container class and any other region uses
            // the left one.
            string actionsContainerStyle = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
            if (actionsInRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId(tableConstant), actionsContainerStyle, FlexClassThemeStyle.AlignItems_Enum.Center, null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (var child in actionsInRegion.OfType<IWebFormAction>())
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
                    sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());

                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        // Checks only the ActionNode children, so an action group or a grid export action with
        // that position does not count here, unlike GetActionsWithPosition.
        public bool HasActionWithPosition(string region)
        {
            return Actions != null && Actions.FirstOrDefault(action => action.Position == region) != null;
        }

        // Combines the children that implement IWebFormAction with the parent grid's enabled
        // export actions. Union also drops duplicate entries. When the node is not under a grid,
        // the result is the children alone.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> webformActions = this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (GetEnabledStandardActions() != null)
            {
                webformActions = webformActions.Union(GetEnabledStandardActions());
            }
            return webformActions;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return this.GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when the node is not under a grid, so every
        // caller must check for null before using the result. Otherwise it returns the grid's
        // export generators whose ShouldBeGenerated is true.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode grid = ParentGridNode;
            if (grid is null)
            {
                return null;
            }
            return grid.ExportGenerators.List.Where((ImportExportGenerator x) => x.ShouldBeGenerated);
        }

        // Actions, including grid export actions, whose Position names a region the layout does
        // not provide.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Returns the flex-table markup for one region, or null when the region has no actions.
        // UpdateActionsAbstractWebForm treats null as a signal to remove the region from the
        // layout. Each action is placed in its own cell using the given cell class.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where((IWebFormAction x) => x.ShouldBeGenerated);
            if (position == "Grid-Associated (Left)")
            {
                // Orphan Actions Should Show In GridAssociated(Left)
                actions = actions.Concat(GetOrphanActions(layoutObject));
            }
            if (actions.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(WebLayoutHelper.BeginFlexTable(controlName, actionTableClass, FlexClassThemeStyle.AlignItems_Enum.Center, null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction child in actions)
                {
                    sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                }
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region IWebFormGenerator Members

        // The Default case builds a full-width table with one row: the left-region children go in
        // the first cell and the right-region children in a right-aligned second cell. The gxui
        // case emits a single toolbar user control whose buttons come from the variable that
        // LoadOptions fills at run time.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            switch (Render)
            {
                case RenderEnum.Default:
                    sb.Append(WebForm.BeginTable(String.Empty, "Table_Basic_Widht100Percent"));
                    sb.Append("<TR>");

                    sb.Append("<TD>");
                    // A foreach with an explicit element type casts each child, so every child
                    // must implement IWebFormAction and IWebFormGenerator.
                    foreach (IWebFormAction child in this.Children)
                    {
                        if (child.Region == Region_Enum.Left)
                        {
                            sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                        }
                    }
                    sb.Append("</TD>");

                    sb.Append("<TD align=\"right\">");
                    foreach (IWebFormAction child in this.Children)
                    {
                        if (child.Region == Region_Enum.Right)
                        {
                            sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                        }
                    }
                    sb.Append("</TD>");

                    sb.Append("</TR>");
                    sb.Append(WebForm.EndTable());
                    break;

                case RenderEnum.gxui:
                    sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
                    break;
            }

            return sb.ToString();
        }
        // Binds the toolbar control to the ToolbarOptions variable. The ampersand that prefixes
        // the variable name is written as &amp; so the attribute stays valid XML.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(String.Format("ControlName=\"{0}\" ", this.GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsToolbar)));
            sb.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOptions));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        // Replaces the content of every cell matched by the slot's XPath with the inner XML of the
        // generated responsive table, and gives each cell the responsive table's control name as
        // its id. The layout must define a child whose InternalName equals LayoutSlotName,
        // otherwise the lookup yields null before the XPath is read.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (Children.Any())
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(this.GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                var actionsAbstractWebFormHTML = d.DocumentElement.InnerXml;

                // The slot is matched by InternalName against LayoutSlotName; the cast assumes
                // that child is a LayoutDefinitionActionsNode.
                var layoutNodeActions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                foreach (XmlNode td in xml.SelectNodes(layoutNodeActions.AttributesTableXpathSearchExpression))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(td, "id", GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsContainerResponsiveTable));
                    td.InnerXml = actionsAbstractWebFormHTML;
                }
            }
        }
        // HTML-form version of ApplyTransformation. It uses the GetWebForm output, sets
        // controlName instead of id, and runs only when there is at least one ActionNode child, so
        // a node holding only action groups leaves the form unchanged.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(this.GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                var actionsAbstractWebFormHTML = d.DocumentElement.InnerXml;

                var layoutNodeActions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                foreach (XmlNode td in htmlForm.SelectNodes(layoutNodeActions.AttributesTableHTMLXpathSearchExpression))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(td, "controlName", GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsContainerResponsiveTable));
                    td.InnerXml = actionsAbstractWebFormHTML;
                }
            }
        }

        // Maps the layout slot's AttributesTable control name to this node's responsive table
        // name, so references to the layout's table are renamed to this node's control. It depends
        // on the same LayoutSlotName lookup as ApplyTransformation.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var layoutNodeActions = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[layoutNodeActions.GetControlNameFromId("AttributesTable")] = GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsContainerResponsiveTable);
        }

        // After action visibility changes, emits a call to the parent's visibility subroutine for
        // each region that has a container. A call is emitted only when at least one action in
        // that region, including the grid's enabled export actions, has conditional visibility.
        // The subroutine names come from GetRegionVisibilityUpdateMethodInternalName, matching the
        // definitions added in AddMethodsFromLayoutSource.
        public void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<IWebFormAction> wfActions)
        {
            LayoutObject layoutObject = Container.GetLayoutObject();
            var enabledStdActions = GetEnabledStandardActions();
            if (enabledStdActions != null)
            {
                wfActions = wfActions.Union(enabledStdActions);
            }
            foreach (string region in layoutObject.LayoutRegionsWithContainer)
            {
                if (wfActions.Any(a => a.Position == region && a.HasConditionalVisibility()))
                {
                    sb.AppendLine("Do " + Parent.GetEventNameFromId(GetRegionVisibilityUpdateMethodInternalName(region)));
                }
            }
        }

        // Group updates are emitted before the region updates. Actions inside a group are replaced
        // by their group for the region check, because the group's Position decides which region
        // holds them.
        public void AppendActionContainerVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
        {
            AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(sb, updatedActions);
            AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, updatedActions.Select(a => (!(a.Parent is ActionGroupNode) ? a : (a.Parent as IWebFormAction))));
        }

        private void AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(StringBuilder sb, IEnumerable<ActionNode> updatedActions)
        {
            // Group visibility subroutines are invoked only when the root web form uses the
            // ClassesNotUsed generator.
            if (((object)this.FormDesignerPart.RootElement as WebFormNode)?.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ClassesNotUsed)
            {
                // Distinct ensures that a group with several updated actions is refreshed once.
                IEnumerable<ActionGroupNode> actionGroupsToUpdate = updatedActions.Where(a => a.Parent is ActionGroupNode).Select(a => a.Parent as ActionGroupNode).Distinct();

                foreach (ActionGroupNode actionGroup in actionGroupsToUpdate)
                {
                    sb.AppendLine("Do " + actionGroup.GetEventNameFromId(Nodes.ActionGroupNode.EventsInternalId.UpdateVisibility));
                }
            }
        }

        // Builds the internal name for a region; for example, Top becomes ActionRegion_Top.
        internal static string GetInternalNameForActionRegion(string region)
        {
            return "ActionRegion_" + region;
        }

        // Internal id of the subroutine that toggles a region's container; for example, Top
        // becomes Top_VisibilityUpdate. The same id is used when registering the method and when
        // emitting calls to it.
        internal static string GetRegionVisibilityUpdateMethodInternalName(string region)
        {
            return region + "_VisibilityUpdate";
        }
        // Builds the body of a region visibility subroutine: the container is shown when any
        // generated action in the region is visible. With two such actions whose conditions are c1
        // and c2, the test is If c1 or c2. It returns null when no action in the region has
        // conditional visibility. The map must contain the region's container table name, or the
        // indexer throws.
        internal string GenerateRegionVisibilityMethod(string region, Dictionary<string, string> controlNameMap)
        {
            var actions = GetActionsWithPosition(region).Where(a => a.HasConditionalVisibility() && a.ShouldBeGenerated);
            if (actions.Any())
            {
                StringBuilder sb = new StringBuilder();
                string condition = string.Join(" or ", actions.Select(a => a.GetVisibilityCheckCondition()));
                sb.AppendLine("If " + condition);
                sb.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(controlNameMap[ActionLayoutHelper.GetContainerTableControlNameForRegion(region)] + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region IMethodsGenerator Members

        // For each layout region that has actions, adds the methods defined in that region's slot
        // of the layout source. Then, for each region with a container that has actions, registers
        // a private subroutine named Update<region>Visibility_{InternalName}, using a
        // control-name-safe form of the region. That subroutine carries the internal id that
        // AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate calls.
        internal void AddMethodsFromLayoutSource(ICollection<MethodDefAttribute> result, string prefix, string source, Dictionary<string, string> controlMap)
        {
            foreach (string region in Container.GetLayoutObject().AvailableActionsRegions)
            {
                if (GetActionsWithPosition(region).Any())
                {
                    var contentFromSlot = LayoutConditionalSlotHelper.GetSlotContent(ActionLayoutHelper.GetSlotNameForRegion(region), source);
                    LayoutObjectEventsHelper.AddMethodsFromLayoutSource(prefix, contentFromSlot, controlMap, result);
                }
            }
            foreach (string region in Container.GetLayoutObject().LayoutRegionsWithContainer)
            {
                if (GetActionsWithPosition(region).Any())
                {
                    result.Add(new MethodDefAttribute(GetRegionVisibilityUpdateMethodInternalName(region), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'Update" + ActionLayoutHelper.GetControlNameSafeString(region) + "Visibility_{InternalName}'", true));
                }
            }
        }

        // Appends the gxui load code for one action. The item is added as a top-level button when
        // addToMainMenu is true and to the current group menu otherwise. When the action yields
        // security code, that code goes to securityChecksb, the item is wrapped in an IsAuthorized
        // test on the next ActivityList slot, and the index advances. For example, the first two
        // secured actions use Item(1) and Item(2).
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string securityCheckCode = ac.GenerateSecuritySDTLoadCode();
            bool checkSecurity = securityCheckCode != null;
            // Unsecured actions leave the index unchanged, so the ActivityList slots stay
            // consecutive across secured actions only.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (checkSecurity)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCheckCode);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter++;
                tabs += "\t";
            }

            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + " = new()");
            // The item Id is the action's InternalName, which is the same value the ExecuteAction
            // Do Case compares ButtonPressedId against.
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ".Type = gxuiToolbarItemTypes.Button");
            if (ac.Type == ActionTypeEnum.Image)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ".Icon = " + ac.Image.GetName(FormDesignerPart.Model) + ".Link()");
            }

            if (addToMainMenu)
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOptions) + ".Buttons.Add(&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ")");
            }
            else
            {
                // Adds the item to the Menu variable, which the caller must already have created
                // for the current group.
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ".Items.Add(&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOption) + ")");
            }

            if (checkSecurity)
            {
                sbLoadUserControlSDT.AppendLine("EndIf");
            }
        }

        // In gxui mode, builds the toolbar's ButtonPressed handler as a Do Case with one branch
        // per Action element found by the descendant query, including actions inside groups. Each
        // branch runs that action's main content. In Default mode it returns null.
        [BaseDesignerNodeMethodImplementer(Nodes.ActionsNode.EventsInternalId.ExecuteAction)]
        public string GenerateExecuteActionCode()
        {
            if (Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                foreach (ActionNode ac in SelectElements<ActionNode>(".//Action"))
                {
                    sb.AppendLine("Case " + this.GetControlNameFromId(Nodes.ActionsNode.ControlsId.ActionsToolbar) + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.AppendLine("Endcase");

                return sb.ToString();
            }

            return null;
        }

        // In Default mode it returns null. Otherwise the generated code lists the security checks
        // first, then the authorization call, then the toolbar build-up: top-level actions become
        // buttons, and each group becomes a menu holding its actions.
        [BaseDesignerNodeMethodImplementer(Nodes.ActionsNode.EventsInternalId.LoadOptions)]
        public string GenerateLoadOptionsCode()
        {
            if (Render == RenderEnum.Default)
            {
                return null;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder sbLoadUserControlSDT = new StringBuilder();
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOptions) + " = new()");

                // Activity indexes start at 1 and are carried across top-level actions and every
                // group, so each secured action has its own slot.
                int nextSecurityActivityIndex = 1;

                foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
                {
                    addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
                }

                foreach (ActionGroupNode acNode in this.GetChildrenByType<ActionGroupNode>())
                {
                    // The single Menu variable is reset with new() for each group before the
                    // group's items are added.
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + " = new()");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ".Id = !\"" + acNode.InternalName + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ".Text = \"" + acNode.Caption + "\"");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ".Type = gxuiToolbarItemTypes.Menu");

                    foreach (ActionNode ac in acNode.GetChildrenByType<ActionNode>())
                    {
                        addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
                    }
                    // A group is added to the toolbar only if it ended up with items, for example
                    // when authorization filtered out all of its actions.
                    sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ".Items.Count>0");
                    sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.ToolbarOptions) + ".Buttons.Add(&" + GetVariableNameFromId(Nodes.ActionsNode.VariablesInternalId.Menu) + ")");
                    sbLoadUserControlSDT.AppendLine("EndIf" + "\n");
                }

                // The index is still 1 when no action produced security code; in that case the
                // authorization call is omitted.
                if (nextSecurityActivityIndex > 1)
                {
                    sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + (((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")"));
                }

                sb.AppendLine(sbLoadUserControlSDT.ToString());
                return sb.ToString();
            }
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Action initialization is handled here for gxui rendering, or whenever the node sits
        // under a BaseGridNode.
        public bool HandlesActionInitialization => Render != RenderEnum.Default || this.Parent is BaseGridNode;

        public bool HandlesActionInvocation => Render != RenderEnum.Default;

        // With gxui rendering, security is already generated inside LoadOptions, so this returns
        // empty code, an unchanged index and false. Default rendering falls back to the base
        // implementation.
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

        // Maps a region name to its theme class from the designer settings. Top (Left) and
        // Grid-Associated (Left) share the left theme; Top (Right), Grid-Associated (Right) and
        // Downloads Section share the right theme. Any unknown region yields null.
        private string GetActionTableClass(string region)
        {
            WebPanelDesignerSettings setting = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            switch (region)
            {
                case "Bottom":
                    return setting.GridAssociatedTableActionsBottomTheme;
                case "Top":
                    return setting.GridAssociatedTableActionsTopTheme;
                case "Top (Left)":
                case "Grid-Associated (Left)":
                    return setting.GridAssociatedLeftActionsContainerTheme;
                case "Top (Right)":
                case "Grid-Associated (Right)":
                case "Downloads Section":
                    return setting.GridAssociatedRightActionsContainerTheme;
                default:
                    return null;
            }
        }

        // The gxui toolbar renders images and tooltips whatever the action settings, so both
        // properties follow Render.
        public bool AlwaysRendersImages { get => Render == RenderEnum.gxui; }

        public bool AlwaysRendersTooltips { get => Render == RenderEnum.gxui; }

        // Returns the default button class of the layout slot named by LayoutSlotName. The result
        // is null when no slot name is set, when the parent is not a LayoutContentNode, or when no
        // matching actions slot exists. The image, text and type methods below repeat this lookup
        // for their own defaults.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
                return layoutActionsNode?.DefaultButtonClass;
            }
            return null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
                return layoutActionsNode?.DefaultImageClass;
            }
            return null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
                return layoutActionsNode?.DefaultTextClass;
            }
            return null;
        }

        // Same slot lookup as above, returning the slot's default action type as an object, or
        // null in the same cases.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
                return layoutActionsNode?.DefaultType;
            }
            return null;
        }
        #endregion

        #region Help

        public override int GetHelpPageId()
        {
            return 19921;
        }

        #endregion

        #region Constants

        // Control ids; each must equal the id of a ControlDef on the class.
        internal static class ControlsId
        {
            public const string ActionsToolbar = "ActionsToolbar";
            public const string ActionsContainerTableRight = "ActionsContainerTableRight";
            public const string ActionsContainerTableLeft = "ActionsContainerTableLeft";
            public const string ActionsContainerResponsiveTable = "ActionsContainerResponsiveTable";
        }

        // Method ids; each must equal the id of a MethodDef on the class and of a
        // BaseDesignerNodeMethodImplementer attribute.
        public static class EventsInternalId
        {
            public const string LoadOptions = "LoadOptions";
            public const string ExecuteAction = "ExecuteAction";
        }

        // The numeric values are explicit, with Default as 0 and gxui as 1.
        public enum RenderEnum
        {
            Default = 0,
            gxui = 1,
        }

        // Variable ids. Menu maps to the MenuOption VariableDef, so the constant name and its
        // value differ on purpose.
        internal static class VariablesInternalId
        {
            public const string ToolbarOptions = "ToolbarOptions";
            public const string ToolbarOption = "ToolbarOption";
            public const string Menu = "MenuOption";
        }

        #endregion

    }
}

/*
 * Groups a web panel's action nodes and turns them into generated form markup and code, in one of
 * two modes chosen by Render. Under gxui, the actions become items of a toolbar control.
 * Initialize calls the LoadOptions subroutine to fill the toolbar's data variable, and the
 * ExecuteAction event dispatches a pressed button back to its action's code. Under Default,
 * GetWebForm lays the actions out in a left cell and a right cell. GetAbstractWebForm builds a
 * responsive table of left and right region containers, and the ApplyTransformation methods splice
 * that markup into the layout slot named by LayoutSlotName. Under a grid, the grid's enabled
 * export generators join the node's own children as actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils.ExtensionMethods;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_LoadOptions({InternalName})'", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}_Toolbar.ButtonPressed", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Internal, "{InternalName}_Toolbar", false)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_ToolbarMenu", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Internal, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Internal, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Pattern, ControlVisibilityType_Enum.Internal, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Returns the explicitly assigned grid if there is one. Otherwise, on the first read, it
        // caches Parent when that is a GridNode. The cached value is kept even if Parent changes
        // later, and the result is null when neither case applies.
        internal GridNode ParentGridNode
        {
            get
            {
                if (_parentGridNode == null && Parent is GridNode)
                    _parentGridNode = Parent as GridNode;

                return _parentGridNode;
            }
            set { _parentGridNode = value; }
        }

        // Runs GetChildrenByType<ActionNode> again on each read, so it reflects the current
        // children. Action groups are queried separately where the code needs them.
        public IEnumerable<ActionNode> Actions
        {
            get { return GetChildrenByType<ActionNode>(); }
        }

        // Chooses between the gxui toolbar and the Default table output. Initialize, GetVariables,
        // GetWebForm, both generated methods, GetSecurityCode and the Handles and AlwaysRenders
        // flags all branch on it. IsVisibleProperty hides it when the form generator is gxua.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Read-only in the designer. It is matched against the InternalName of a
        // LayoutDefinitionActionsNode among the layout definition's children to find the slot this
        // node fills. When it is empty, the class lookups at the end of the class return null.
        [NodePropertyDefinition]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        // Render is the only property with a resolver here. Any other property name throws
        // WebPanelDesignerException, so giving another property a visibility resolver also needs a
        // branch in this method.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.gxua;

            throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }

        // Emits code only for AFTER_WEBPANEL_INSTANCE_CREATED under gxui: a "Do" of the
        // LoadOptions subroutine, so the toolbar variable is filled once the instance exists.
        // Every other event, and the Default render, yield an empty string. The tabs, partId and
        // index arguments are not used.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.AFTER_WEBPANEL_INSTANCE_CREATED:
                    if (Render == RenderEnum.gxui)
                    {
                        sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                    }
                    break;
                case Event_Type.WEBPANEL_INSTANCE_INITIALIZED:
                case Event_Type.AFTER_WEBPANEL_INSTANCE_INITIALIZED:
                default:
                    break;
            }
            return sb.ToString();
        }

        // Iterator that yields nothing under Default. Under gxui it yields three hidden variables,
        // mapped to the VariableDef ids on the class: the gxuiToolbar collection, one
        // gxuiToolbarItem for a single button, and another gxuiToolbarItem reused for each group's
        // menu.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            if (Render == RenderEnum.gxui)
            {
                WebPanel section = varParts.KBObject as WebPanel;

                Variable v = new Variable(section.Variables);
                DataType.ParseInto(section.Model, "gxuiToolbar", v);
                yield return new FormVariable(v, "ToolbarOptions");

                v = new Variable(section.Variables);
                DataType.ParseInto(section.Model, "gxuiToolbarItem", v);
                yield return new FormVariable(v, "ToolbarOption");

                v = new Variable(section.Variables);
                DataType.ParseInto(section.Model, "gxuiToolbarItem", v);
                yield return new FormVariable(v, "MenuOption");
            }
        }

        // Returns an empty string when the node has no children. Otherwise it emits one responsive
        // table row holding the left-region container cell followed by the right-region one. A
        // region with no actions contributes no cell at all.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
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

        // Any region other than Right gets the left container class. Example: children A(Left),
        // B(Right) and C(Left) give a left cell holding A then C, each in its own
        // LanviRaTable_FullWidth-free action cell, and a right cell holding B.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            var actions = Children.Where(action => (action as IWebFormAction).Region == region);
            string containerClass;
            switch (region)
            {
                case Region_Enum.Right:
                    containerClass = "SELDAZOTableActionsRightContainer";
                    break;
                default:
                    containerClass = "LanviRaTableActionsLeftContainer";
                    break;
            }

            // The filtered sequence is re-evaluated here and again by the foreach below, so both
            // see the same children.
            if (actions.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), containerClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions)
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

        // Checks only ActionNode children by their Position string. This differs from
        // GetActionsWithPosition, which also counts other IWebFormAction children and the grid's
        // export generators.
        public bool HasActionWithPosition(string region)
        {
            if (Actions != null)
                return Actions.FirstOrDefault(action => action.Position == region) != null;
            return false;
        }

        // Combines children that implement IWebFormAction with the enabled standard actions of the
        // parent grid, when there is one. Union drops duplicates under default equality, so an
        // object present in both sources appears once.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> actions =
                Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (GetEnabledStandardActions() != null)
                actions = actions.Union(GetEnabledStandardActions());

            return actions;
        }

        // Matches Position by exact, case-sensitive string comparison.
        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when the node has no parent grid, so every
        // caller must test for null before using the result. Only export generators whose
        // ShouldBeGenerated is true are included.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {   
            GridNode grid = ParentGridNode;
            if (grid == null)
                return null;

            return grid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
        }

        // Picks the actions whose Position is not one of the layout's AvailableActionsRegions. It
        // draws on GetAllIWebFormActions, so standard export actions can be orphans as well.
        public IEnumerable<IWebFormAction> GetOrphanActions(Jalnora.SELDAZO.Common.LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Builds one table row with one cell per action for the given position, keeping only
        // actions whose ShouldBeGenerated is true. For "Grid-Associated (Left)" it also appends
        // the orphan actions, so actions with a position the layout cannot place still render
        // there. Returns null, not an empty string, when there is nothing to render.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            StringBuilder abstractCode;
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            if (position == "Grid-Associated (Left)")
                actions = actions.Concat(GetOrphanActions(layoutObject));

            if (actions.Any())
            {
                abstractCode = new StringBuilder();
                abstractCode.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));

                abstractCode.Append(WebLayoutHelper.BeginTableRow());
                foreach (IWebFormAction action in actions)
                {
                    abstractCode.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    abstractCode.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
                    abstractCode.Append(WebLayoutHelper.EndTableCell());
                }

                abstractCode.Append(WebLayoutHelper.EndTableRow());
                abstractCode.Append(WebLayoutHelper.EndTable());
                return abstractCode.ToString();
            }

            return null;
        }

        // Under gxui the result is a single self-closing Toolbar element. Under Default it is a
        // table with a left cell and a right-aligned cell, and an action whose Region is neither
        // Left nor Right appears in neither cell. Any other Render value yields an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            RenderEnum render = Render;

            if (render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
            }
            else if (render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");

                sb.Append("<TD>");
                foreach (IWebFormAction action in Children)
                {
                    if (((IWebFormAction)action).Region != Region_Enum.Left)
                        continue;

                    sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction action in Children)
                {
                    if (((IWebFormAction)action).Region != Region_Enum.Right)
                        continue;

                    sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }

            return sb.ToString();
        }

        // Binds the toolbar's Data to the ToolbarOptions variable. The "&" variable prefix is
        // written as "&amp;" so the markup stays well-formed when ApplyTransformationToHtmlForm
        // loads it with LoadXml.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder properties = new StringBuilder();
            properties.Append(String.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            properties.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            properties.Append("Width=\"100%\" ");

            return properties.ToString();
        }

        // Runs only when at least one ActionNode child exists. It parses the abstract form, whose
        // single root is the responsive table, and takes that root's inner XML. Each node matched
        // by the slot's XPath then receives that content and has its id set to this node's
        // responsive table name, so the slot element itself becomes the container.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string generatedWebForm = doc.DocumentElement.InnerXml;

                foreach (XmlNode node in xml.SelectNodes(layoutActionsNode.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = generatedWebForm;
                }
            }
        }

        // Works like ApplyTransformation, but against the HTML form: it uses the slot's HTML
        // XPath, sets the controlName attribute instead of id, and inserts GetWebForm output
        // instead of the abstract form.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionsNode layoutActionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument doc = new XmlDocument();
                // GetWebForm must return a single well-formed root element for LoadXml; with the
                // gxui render that root is the Toolbar element itself, so it is inserted whole;
                // otherwise only the root's inner XML is inserted.
                doc.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                string generatedWebForm = Render == RenderEnum.gxui ? doc.DocumentElement.OuterXml : doc.DocumentElement.InnerXml;

                // Each matching node has its previous content replaced, not appended to.
                foreach (XmlNode node in htmlForm.SelectNodes(layoutActionsNode.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                    node.InnerXml = generatedWebForm;
                }
            }
        }

        // Renames the layout slot's AttributesTable control to this node's responsive table name,
        // matching the id set by the transformations. The indexer overwrites any existing entry,
        // and the variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Emits code that builds one toolbar item and adds it either to ToolbarOptions.Buttons at
        // the top level or to MenuOption.Items inside a group menu. When the action has security
        // code, that code goes to securityChecksb and the item lines are wrapped in an If on
        // ActivityList.Item(n).IsAuthorized. Example: the first secured action uses Item(1) and
        // the next uses Item(2), while unsecured actions use no index. The tabs argument is not
        // used.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs,
            int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string securityCode = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurityCode = (securityCode != null);

            if (hasSecurityCode)
            {
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(securityCode);
                nextSecurityActivityIndexBefore = nextSecurityActivityIndexBefore + 1;
            }

            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

            // Only Image-type actions get an icon, taken from the link of the image named in the
            // model.
            if (ac.Type == ActionTypeEnum.Image)
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(FormDesignerPart.Model) + ".Link()");

            if (addToMainMenu)
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");
            else
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Items.Add(&" + GetVariableNameFromId("ToolbarOption") + ")");

            if (hasSecurityCode)
                sbLoadUserControlSDT.AppendLine("EndIf");

            // Hands back the index, incremented only if this action was secured, so the caller's
            // next call continues the same sequence.
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
        }

        // Supplies the body of the toolbar's ButtonPressed event under gxui, and null under
        // Default. The ".//Action" search reaches actions inside groups as well as direct
        // children, matching LoadOptions, which adds both. Each Case compares ButtonPressedId with
        // the InternalName that LoadOptions wrote as the item's Id.
        [BaseDesignerNodeMethodImplementerAttribute("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            if (Render != RenderEnum.gxui)
                return null;

            StringBuilder sae = new StringBuilder();

            sae.AppendLine("Do Case");
            foreach (ActionNode ac in SelectElements(@".//Action"))
            {
                sae.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                sae.Append(ac.GenerateMainMethodContentForAction());
                sae.AppendLine();
            }
            sae.AppendLine("Endcase");

            return sae.ToString();
        }

        // Adds the direct actions as top-level buttons first, then builds one menu per action
        // group. Security checks gather in sb, while toolbar building gathers in
        // sbLoadUserControlSDT. The output puts the checks first, then the authorization call,
        // then the toolbar code that reads IsAuthorized per item.
        [BaseDesignerNodeMethodImplementerAttribute("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            if (Render != RenderEnum.gxui)
                return null;

            StringBuilder sb = new StringBuilder();

            StringBuilder sbLoadUserControlSDT = new StringBuilder();

            // Starts at 1 because the generated Item(n) lookups are 1-based. A value still at 1
            // afterwards means no action had security code.
            int nextSecurityActivityIndex = 1;
            
            sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + " = new()");

            foreach (ActionNode ac in GetChildrenByType<ActionNode>())
                addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, string.Empty, nextSecurityActivityIndex, true, out nextSecurityActivityIndex);

            foreach (ActionGroupNode acg in GetChildrenByType<ActionGroupNode>())
            {
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + " = new()");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Id = !\"" + acg.InternalName + "\"");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Text = \"" + acg.Caption + "\"");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

                foreach (ActionNode ac in acg.GetChildrenByType<ActionNode>())
                    addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, string.Empty, nextSecurityActivityIndex, false, out nextSecurityActivityIndex);

                // A menu is added to the toolbar only if at least one of its items was added.
                // Example: a group whose two secured actions are both unauthorized ends with
                // Items.Count of 0, so its menu is left out.
                sbLoadUserControlSDT.AppendLine("If &" + GetVariableNameFromId("MenuOption") + ".Items.Count>0");
                sbLoadUserControlSDT.AppendLine("&" + GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + GetVariableNameFromId("MenuOption") + ")");
                sbLoadUserControlSDT.AppendLine("EndIf\n");
            }

            // The authorization call is emitted only when some action produced security code,
            // meaning the index moved past 1.
            if (nextSecurityActivityIndex > 1)
                sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") + ")");

            sb.AppendLine(sbLoadUserControlSDT.ToString());
            return sb.ToString();
        }

        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return false;
        }

        // True under gxui, where LoadOptions builds every toolbar item, or whenever the parent is
        // a BaseGridNode, regardless of Render.
        public bool HandlesActionInitialization
        {
            get 
            {
                return Render == RenderEnum.gxui || this.Parent is BaseGridNode;
            }
        }

        // Only the gxui render dispatches presses itself, through the ExecuteAction event.
        public bool HandlesActionInvocation
        {
            get { return Render == RenderEnum.gxui; }
        }

        // Under gxui it returns no code and leaves the index unchanged, because LoadOptions emits
        // its own checks numbered from 1. Otherwise it defers to the base implementation.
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
                return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        // True only under gxui, where every toolbar item is built by LoadOptions and an Image
        // action always gets its icon.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }

        // Finds this node's slot among the parent layout's definition elements and returns its
        // default button class. It returns null when LayoutSlotName is empty, when the parent is
        // not a LayoutContentNode, or when no slot matches.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) && 
                Parent is LayoutContentNode) 
            {
                var layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode 
                    && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

                if (layoutActionsNode == null)
                    return null;

                return layoutActionsNode.DefaultButtonClass;
            }
            return null;
        }

        // Uses the same slot lookup as the button class, but reads DefaultImageClass.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                Parent is LayoutContentNode)
            {
                var layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
                    && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

                if (layoutActionsNode == null)
                    return null;

                return layoutActionsNode.DefaultImageClass;
            }
            return null;
        }

        // Uses the same slot lookup, but reads DefaultTextClass.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                Parent is LayoutContentNode)
            {
                var layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
                    && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

                if (layoutActionsNode == null)
                    return null;

                return layoutActionsNode.DefaultTextClass;
            }
            return null;
        }

        // Uses the same slot lookup and returns the slot's DefaultType as an object, or null in
        // the same three cases.
        internal object GetDefaultActionType()
        {
            if (!string.IsNullOrEmpty(LayoutSlotName) &&
                Parent is LayoutContentNode)
            {
                var layoutActionsNode = ((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode
                    && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

                if (layoutActionsNode == null)
                    return null;

                return layoutActionsNode.DefaultType;
            }
            return null;
        }

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19921;
        }
    }
}

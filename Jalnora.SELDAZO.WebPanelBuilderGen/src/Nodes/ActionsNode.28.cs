/*
 * Generates a web panel's actions bar in one of two render modes. In Default mode it emits an HTML
 * table with left and right regions, and each child action renders itself. In gxui mode it emits a
 * toolbar user control whose data variable is filled by the generated LoadOptions subroutine,
 * which AfterInit calls; ExecuteAction dispatches button presses by action InternalName. The
 * abstract web form and the layout transformation methods insert the same markup into the layout
 * slot that LayoutSlotName picks, and a parent or assigned grid's export action is added as a
 * standard action.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Helpers;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Helpers;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.OD;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.Common.VS;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using System.Xml;
    using LanviRa.Resources;

    /// <summary>
    /// A design time node responsible for adding a visual actions bar to a Web Panel.
    /// </summary>
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedInTemplate, "ResponsiveTable_ContainerNode_{InternalName}", true)]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedInTemplate, "ActionsContainerTableLeft_{InternalName}", true)]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedInTemplate, "ActionsContainerTableRight_{InternalName}", true)]
    [ControlDef("ActionsToolbar", ControlType_Enum.WebControl, ControlVisibilityType_Enum.ProtectedInTemplate, "{InternalName}_Toolbar", false)]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.VisibleInTemplate, "{InternalName}_ToolbarOptions", true)]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.VisibleInTemplate, "{InternalName}_ToolbarOption", true)]
    [VariableDef("MenuOption", VariableVisibilityType_Enum.VisibleInTemplate, "{InternalName}_ToolbarMenu", true)]
    [MethodDef("ExecuteAction", MethodType_Enum.ObjectRelated, MethodVisibilityType_Enum.ProtectedInTemplate, "{InternalName}_Toolbar.ButtonPressed", true)]
    [MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedInTemplate, "'E_LoadOptions({InternalName})'", true)]
    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Write-only; a grid set here takes precedence over the parent grid in ExportAction, so an
        // export action can come from a grid this node is not a child of.
        internal GridNode DummyActionsGridNode { set { this._dummyActionsGridNode = value; } }
        
        /// <summary>
        /// Gets an IEnumerable of all the actions contained by this ActionsNode instance.
        /// </summary>
        public IEnumerable<ActionNode> Actions
        {
            // Only children typed as ActionNode; the export action that ExportAction builds is not
            // part of this sequence.
            get { return base.GetChildrenByType<ActionNode>(); }
        }

        /// <summary>
        /// Gets or sets the value of the Render property.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("Default")]
        [Category("Appearance")]
        public RenderEnum Render
        {
            // Most generation members below branch on this value: Default yields table markup,
            // gxui yields the toolbar control plus generated event code.
            get { return base.GetPropertyValue<RenderEnum>("Render"); }
            set 
            {
                SetPropertyValue("Render", value);
            }
        }

        // Matched against the InternalName of the layout definition's children to find the
        // LayoutDefinitionActionsNode slot used by the transformation and class lookup methods.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return base.GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #region INodeIsVisibleProperty Memebers

        /// <summary>
        /// Gets a value indicating whether a given property should currently appear in the Properties
        /// window or not.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property.
        /// </param>
        /// <param name="propertyBag">
        /// The current property bag.
        /// </param>
        /// <returns>
        /// True if the property should appear, false otherwise.
        /// </returns>
        /// <exception cref="Artech.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException">
        /// Is thrown when the designer don't have a visible resolve method for the given propertyName
        /// parameter.
        /// </exception>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Render is hidden when the root web form uses the GeneXus7 generator. Any other
            // property name throws, so every property routed here must get its own branch.
            if (propertyName == "Render")
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus7;

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

        #endregion

        #region IInitialize Implementation
        // Only AfterInit in gxui mode adds code: a Do of the LoadOptions subroutine, so the
        // toolbar data is built when the panel starts. Every other event, and Default render,
        // returns an empty string.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();

            switch (event_type)
            {
                case Event_Type.AfterInit:

                    if (this.Render == RenderEnum.gxui)
                        sb.AppendFormat("\r\nDo {0}", base.GetEventNameFromId("LoadOptions"));

                    break;
                default:
                    break;
            }
            
            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator Implementation

        // Iterator; nothing is declared unless Render is gxui. The three names match the
        // VariableDef attributes, so GetVariableNameFromId resolves the same variables in the
        // generated code.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            Variable variable;
            WebPanel webPanel;

            if (Render == RenderEnum.gxui)
            {
                // New variables belong to the web panel's Variables collection, and ParseInto
                // types each one by the named data type.
                webPanel = varParts.KBObject as WebPanel;

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbar", variable);
                yield return new FormVariable(variable, "ToolbarOptions");

                // Two item variables share a type: ToolbarOption is reused for each button and
                // MenuOption for each combo menu in GenerateLoadOptionsCode.
                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "ToolbarOption");

                variable = new Variable(webPanel.Variables);
                DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", variable);
                yield return new FormVariable(variable, "MenuOption");
            }
        }
        #endregion

        #region IWebFormGenerator Implementation

        // Produces a responsive table with one row holding a left cell, then a right cell. With no
        // children nothing is emitted. ApplyTransformation loads this string as an XML document,
        // so it must keep a single root element.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (this.Children.Count() > 0)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null /*empty is ok too*/, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                // Left is appended before Right, which fixes the visual order of the two
                // containers.
                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
                
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            // Every child is expected to implement IWebFormAction; for any other child the as cast
            // yields null and reading Region fails.
            IEnumerable<BaseDesignerNode> actionsForRegion = this.Children.Where(action => (action as IWebFormAction).Region == region);

            // Any region other than Right gets the left container class.
            string tableClass = region != Region_Enum.Right ? "LanviRaTableActionsLeftContainer" : "SELDAZOTableActionsRightContainer";

            // An empty region emits no cell at all, so a bar with only right actions has a row
            // with one cell.
            if (actionsForRegion.Count() > 0)//If there are actions on this position.
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionsForRegion)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null /*empty is ok too*/, "LanviRaTableCell_ActionContainer"));
                    sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }
                //Closes all the opened tags.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
        }


        // Grid source order: the assigned dummy grid first, then the parent if it is a GridNode.
        // Returns null when there is no grid or the grid says no export is needed. The first
        // ExportAction built is kept in _exportAction, so later calls return that same object.
        public IWebFormAction ExportAction()
        {
            GridNode gridNode = null;

            if (_dummyActionsGridNode != null)
                 gridNode = _dummyActionsGridNode;
            else if (this.Parent != null && this.Parent is GridNode)
                 gridNode = this.Parent as GridNode;

            if (gridNode != null && gridNode.ShouldGenerateExport())
            {
                if (_exportAction == null)
                {
                    ExportSpreadSheet exportGenerator = gridNode.ExportGenerator.ExportSpreadSheet;

                    _exportAction = new ExportAction(exportGenerator, gridNode);
                }

                return _exportAction;
            }
            else
                return null;
        }

        // Compares Position strings, both for ActionNode children and for the export action; the
        // second ExportAction call returns the cached instance.
        public bool HasActionWithPosition(string region)
        {
            if (this.Actions != null && this.Actions.Where(action => action.Position == region).Count() > 0)
                return true;

            if (this.ExportAction() != null && this.ExportAction().Position == region)
                return true;

            return false;
        }

        // Children implementing IWebFormAction followed by the standard actions; Union also
        // removes duplicates under default equality.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            if (this.GetStandardActions() != null)
                return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
            else
                return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            // Exact string match, for example "Grid-Associated (Left)".
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        public IEnumerable<IWebFormAction> GetStandardActions()
        {
            IWebFormAction exportAction = this.ExportAction();

            if (exportAction != null)
                yield return exportAction;
        }

        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            // Actions whose Position is not one of the regions the layout offers, which would
            // otherwise be rendered nowhere.
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Returns null, not an empty string, when the position has no actions. Orphans are
        // appended only to the left grid-associated table. For example, if the layout offers only
        // "Grid-Associated (Left)", an action positioned at "Grid-Associated (Right)" is rendered
        // in the left table after the left actions.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);

            if (position == "Grid-Associated (Left)")
                actions = actions.Concat(GetOrphanActions(layoutObject));

            StringBuilder sb = null;


            // Any() forces evaluation of the deferred query, and the foreach below evaluates it
            // again.
            if (actions.Any())
            {
                sb = new StringBuilder();

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(controlName, actionTableClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actions)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null /*empty is ok too*/, cellClass));
                    sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                }

                //Closes all the opened tags.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }

            // sb is still null only when no actions matched.
            if (sb != null)
                return sb.ToString();

            return null;
        }

        /// <summary>
        /// Gets the string actions row used for all actions.
        /// </summary>
        /// <param name="webFormPart">The webFormPart instance of the web panel.</param>
        /// <returns>A string with the web form representation.</returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Render is read once so both branches test the same value.
            StringBuilder sb = new StringBuilder();
            RenderEnum render = Render;

            // Unlike the abstract form, this table is emitted even with no children. The first
            // cell gets the Left actions and the right-aligned second cell gets the Right actions,
            // each rendered by the action's own GetWebForm.
            if (render == RenderEnum.Default)
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");

                foreach (BaseDesignerNode action in this.Children)
                {
                    if ((action as IWebFormAction).Region == Region_Enum.Left)
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("<TD align=\"right\">");

                foreach (BaseDesignerNode action in this.Children)
                {
                    if ((action as IWebFormAction).Region == Region_Enum.Right)
                        sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD>");
                sb.Append("</TR>");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
            }
            else if (render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
            }
            
            return sb.ToString();
        }

        #endregion

        // The Data attribute binds the control to the ToolbarOptions variable that
        // GenerateLoadOptionsCode fills, and ControlName matches the toolbar name that the
        // ExecuteAction cases test.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
            // &amp; is an escaped &, which is required for the variable reference to stay valid
            // inside the XML attribute.
            sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
            sb.Append("Width=\"100%\" ");

            return sb.ToString();
        }

        // Does nothing without ActionNode children. The abstract form's root is dropped and only
        // its InnerXml is kept, so the layout's own table node becomes the container: each node
        // matched by the slot's XPath gets the responsive table id and the actions as content.
        // LayoutSlotName must name an existing slot, because a null actionsNode cannot be
        // dereferenced.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!base.GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument document = new XmlDocument();
            document.LoadXml(GetAbstractWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string actionsXml = document.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode node in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = actionsXml;
            }
        }

        // Same steps as ApplyTransformation, but on the HTML form: it uses GetWebForm output, the
        // slot's HTML XPath, and the controlName attribute in place of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!base.GetChildrenByType<ActionNode>().Any())
                return;

            XmlDocument document = new XmlDocument();
            document.LoadXml(GetWebForm(FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string actionsXml = document.DocumentElement.InnerXml;

            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            foreach (XmlNode node in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
                node.InnerXml = actionsXml;
            }
        }

        // Renames the slot's AttributesTable control to this node's responsive table, matching the
        // id that ApplyTransformation writes. As there, the slot must exist.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = base.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        /// <summary>
        /// Generates the IWebFormActions Bar Object Code.
        /// </summary>
        /// <remarks>
        /// This method doesn't call the anotated methods on this instance, because it acts as a normal one.
        /// </remarks>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
            // gxui only: one Case per Action element found by the .//Action selection, comparing
            // the toolbar's ButtonPressedId with the action's InternalName. LoadOptions assigns
            // that same InternalName as the item Id, so the two methods must stay in step. Default
            // render returns null, which produces no code.
            if (Render == RenderEnum.gxui)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("Do Case\n");

                foreach (ActionNode action in this.SelectElements(".//Action"))
                {
                    sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), action.InternalName);
                    sb.Append(action.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }

                sb.AppendFormat("Endcase\n");

                return sb.ToString();
            }
            else//No action GX7 object code...
            {
                return null;
            }
        }

        /// <summary>
        /// Generates the IWebFormActions Bar Object Code.
        /// </summary>
        /// <remarks>
        /// This method doesn't call the anotated methods on this instance, because it acts as a normal one.
        /// </remarks>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            // Runs for any render other than Default. Security checks and toolbar building go into
            // separate builders. The output is the security load code, then one authorization call
            // if any action is secured, then the toolbar construction.
            if (Render != RenderEnum.Default)
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder sbLoadUserControlSDT= new StringBuilder();

                sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));

                // 1-based index into the activity list. Each secured action takes the current
                // index and moves it on by one. Example: secured A takes 1, unsecured B takes
                // none, and secured C inside a combo takes 2, leaving counter at 3.
                int counter = 1;
                foreach (ActionNode ac in GetChildrenByType<ActionNode>())
                {
                    int nextSecurityActivityIndex;
                    addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", counter, true, out nextSecurityActivityIndex);
                    counter = nextSecurityActivityIndex;
                }

                // Each combo becomes a menu item, and its actions go into the menu's Items instead
                // of the toolbar's Buttons.
                foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
                {
                    sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
                    sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

                    foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
                    {
                        int nextSecurityActivityIndex;
                        addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", counter, false, out nextSecurityActivityIndex);
                        counter = nextSecurityActivityIndex;
                    }

                    // The menu is added only when at least one item survived, since authorization
                    // checks may skip all of them at runtime.
                    sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
                    sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
                    sbLoadUserControlSDT.AppendFormat("EndIf\n");
                }

                // counter is above 1 only if at least one action produced security code.
                if (counter > 1)
                    sb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"));

                // The authorization call must run before the IsAuthorized checks inside the
                // toolbar code, which is why the security builder is written first.
                sb.AppendLine(sbLoadUserControlSDT.ToString()); 

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // No parameters are supplied for the generated methods.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-supplied parameters are not kept.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public bool HandlesActionInitialization
        {
            get
            {
                // True in gxui mode, where LoadOptions builds the items, and also when the parent
                // is a BaseGridNode in either mode.
                return Render != RenderEnum.Default || this.Parent is BaseGridNode;
            }
        }

        public bool HandlesActionInvocation
        {
            get
            {
                // True only in gxui mode, where ExecuteAction dispatches button presses itself.
                return Render != RenderEnum.Default;
            }
        }

        // In gxui mode security is handled per action inside LoadOptions, so this node adds no
        // code, leaves the activity index unchanged and returns false. Default render defers to
        // the base implementation.
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (Render == RenderEnum.gxui)
            {
                loadSDT = string.Empty;
                checkPermission = String.Empty;
                afterIndex = beforeIndex;

                return false;
            }
            else
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }

        public bool AlwaysRendersImages
        {
            get
            {
                // The gxui toolbar items carry text and icons itself, so images are always
                // rendered in that mode.
                return Render == RenderEnum.gxui;
            }
        }

        public bool AlwaysRendersTooltips
        {
            get
            {
                return Render == RenderEnum.gxui;
            }
        }

        #region Layout Dependent Content Node Methods

        // Returns null when there is no slot name, the parent is not a LayoutContentNode, or no
        // slot matches. Otherwise it returns the slot's default button class. The image and text
        // class lookups below repeat this search.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode)
                .GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            return actionsNode != null ? actionsNode.DefaultButtonClass : null;
        }

        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode)
                .GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            return actionsNode != null ? actionsNode.DefaultImageClass : null;
        }

        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName) || !(this.Parent is LayoutContentNode))
                return null;

            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode)
                .GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

            return actionsNode != null ? actionsNode.DefaultTextClass : null;
        }

        // Returned as object so that null can mean the layout defines no default type. Unlike the
        // class lookups, the parent is tested after the slot name.
        internal object GetDefaultActionType()
        {
            if (string.IsNullOrEmpty(this.LayoutSlotName))
                return null;

            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode actions = (this.Parent as LayoutContentNode)
                    .GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

                return actions != null ? (object)actions.DefaultType : null;
            }

            return null;
        }
        #endregion

        public override int GetHelpPageId()
        {
            return 19921;
        }
        
        #region Internal and Private Methods

        // A null security code means the action has no constraint. When constrained, the check
        // code goes to the security builder, and the item code is wrapped in an If on the activity
        // list entry at the current index, which then moves on by one. The item Id is the action's
        // InternalName, which ExecuteAction's cases compare. Top-level actions are added to the
        // toolbar's Buttons and combo actions to the menu's Items.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int currentSecurityActivityIndex, bool addToMainMenu, out int nextSecurityActivityIndex)
        {
            var securityCode = ac.GenerateSecuritySDTLoadCode("");
            bool securityConstraint = securityCode != null;

            nextSecurityActivityIndex = currentSecurityActivityIndex;

            if (securityConstraint)
            {
                securityChecksb.AppendFormat("//Check action security before loading\n");
                securityChecksb.AppendFormat("{0}\n", securityCode);
                sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), currentSecurityActivityIndex);
                nextSecurityActivityIndex = nextSecurityActivityIndex + 1;
                // The extra tab indents only the item lines inside the If; the closing EndIf is
                // written without it.
                tabs = tabs + "\t";
            }

            // The shared ToolbarOption variable is re-created for each action, so each Add
            // receives a fresh item.
            sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
            sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
            sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);

            // An icon is set only for image-type actions, using the image object's Link().
            if (ac.Type == ActionTypeEnum.Image)
                sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);

            if (addToMainMenu)
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
            else
                sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
            
            if (securityConstraint)
            {
                sbLoadUserControlSDT.AppendFormat("EndIf\n");
            }
        }
        #endregion
    }
}

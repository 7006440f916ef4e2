/*
 * Builds the action area of a web panel designer node in one of two modes, chosen by Render. In
 * Default mode it emits an HTML table with left-region and right-region actions. In gxui mode it
 * emits a toolbar control that is filled at runtime from three SDT variables. The abstract
 * (responsive) form, the grid-associated tables and the layout transformations all draw on the
 * same children: they either wrap child actions in table cells or load the generated markup as XML
 * and insert it into a layout slot found through LayoutSlotName. In gxui mode, the AfterStart
 * initialization calls the LoadOptions subroutine, GenerateLoadOptionsCode builds the toolbar
 * items, and GenerateExecuteActionCode dispatches on the id of the pressed button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Types;  


using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelCodeParseHelper;


using LanviRa.Resources;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("MenuOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarMenu")]
    [VariableDef("ToolbarOption", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOption")]
    [VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Private, "{InternalName}_ToolbarOptions")]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons),
                InternalNameVisible = false)]
    [ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ResponsiveTable_ContainerNode_{InternalName}")]
    [ControlDef("ActionsContainerTableLeft", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ActionsContainerTableLeft_{InternalName}")]
    [ControlDef("ActionsContainerTableRight", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "ActionsContainerTableRight_{InternalName}")]
    [ControlDef("ActionsToolbar", ControlType_Enum.Text, ControlVisibilityType_Enum.Public, "{InternalName}_Toolbar", false)]
    [MethodDef("ExecuteAction", MethodType_Enum.Designer, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed")]
    [MethodDef("LoadOptions", MethodType_Enum.MainProgram, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'")]

    public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
    {
        // Cache for the enclosing grid. ParentGridNode fills it lazily from Parent, and the setter
        // can assign it directly.
        internal GridNode _parentGridNode = null;
        // Returns the cached grid. When nothing is cached and the direct parent is a GridNode, it
        // caches and returns that parent; otherwise it returns null. Grids further up the tree are
        // not searched, and once a value is cached it is kept even if Parent later changes.
        internal GridNode ParentGridNode
        {
            get
            {
                if (null == _parentGridNode && Parent is GridNode)
                {
                    _parentGridNode = Parent as GridNode;
                }
                return _parentGridNode;
            }
            set { _parentGridNode = value; }
        }
        // Only direct children of type ActionNode; action groups and any other IWebFormAction
        // children are not included.
        public IEnumerable<ActionNode> Actions
        {
            get { return GetChildrenByType<ActionNode>(); }
        }

        #region Node properties

        // Default renders an HTML table and gxui renders a toolbar. For any other value GetWebForm
        // emits nothing, but GenerateLoadOptionsCode still produces code because it only tests for
        // Default.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("Default")]
        public RenderEnum Render
        {
            get { return GetPropertyValue<RenderEnum>("Render"); }
            set { SetPropertyValue("Render", value); }
        }

        // Internal name of the layout definition actions slot that this node fills. The
        // transformation methods and the GetLayoutDefined lookups search the layout's children for
        // this name.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        #endregion

        #region INodeIsVisibleProperty implementation
        // Only "Render" has a visibility rule: it is hidden when the root web form uses the TRN
        // generator. Any other property name throws, so every property given a visible resolver
        // must be handled here.
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Render")
            {
                return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.TRN;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
        }
        #endregion

        #region IInitialize implementation
        // Produces code only at AfterStart and only in gxui mode, where it emits a Do of the
        // LoadOptions subroutine so the toolbar SDT is filled before the form shows. Every other
        // event returns an empty string, and tabs, partId and index are not used.
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            StringBuilder sb = new StringBuilder();
            switch (event_type)
            {
                case Event_Type.AfterLoad:
                case Event_Type.BeforeValidate:
                case Event_Type.AfterValidate:
                    {
                        break;
                    }
                case Event_Type.AfterStart:
                if (this.Render == RenderEnum.gxui)
                {
                    sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
                }
                break;

            }
            return sb.ToString();
        }
        #endregion

        #region IVariablesGenerator implementation
        // In gxui mode, yields one toolbar-typed variable and two toolbar-item-typed variables.
        // Each second argument matches a VariableDef id on the class, which is what
        // GetVariableNameFromId later resolves. Nothing is yielded in other modes. Because this is
        // an iterator, the variables are created only when the result is enumerated.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            WebPanel currPanel = varParts.KBObject as WebPanel;
            if (Render == RenderEnum.gxui)
            {
                Variable toolbarOptions = new Variable(currPanel.Variables);
                DataType.ParseInto(currPanel.Model, "gxuiToolbar", toolbarOptions);
                yield return new FormVariable(toolbarOptions, "ToolbarOptions");
                Variable toolbarOption = new Variable(currPanel.Variables);
                DataType.ParseInto(currPanel.Model, "gxuiToolbarItem", toolbarOption);
                yield return new FormVariable(toolbarOption, "ToolbarOption");
                Variable menuOption = new Variable(currPanel.Variables);
                DataType.ParseInto(currPanel.Model, "gxuiToolbarItem", menuOption);
                yield return new FormVariable(menuOption, "MenuOption");
            }
                
        }
        #endregion

        // When the node has any children, wraps them in a full-width responsive table with a
        // single row, holding the left-region sub-table and then the right-region sub-table, each
        // in its own cell. With no children it returns an empty string.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Children.Count() > 0)
            {
                // No responsive sizes are supplied, so the helper is called with null.
                ResponsiveSizes responsiveSizes = null;
                sb.Append(WebLayoutHelper.BeginResponsiveTable(responsiveSizes, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
                sb.Append(WebLayoutHelper.BeginTableRow());

                AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
                AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            return sb.ToString();
        }

        // Appends one cell holding a table for the given region, with each action in its own inner
        // cell. If no child belongs to the region nothing is appended, so a node with only right
        // actions produces a single cell. Every child is expected to implement IWebFormAction.
        private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
        {
            IEnumerable<BaseDesignerNode> actionsByRegion = this.Children.Where(action => (action as IWebFormAction).Region == region);
            // Right uses its own container class; Left and any other region use the left class.
            string tableClass = region == Region_Enum.Right ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
            if (actionsByRegion.Count() > 0)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));
                sb.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction action in actionsByRegion)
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

        // True when any direct ActionNode child has Position equal to the given string. Unlike
        // GetActionsWithPosition, this ignores the grid's standard actions.
        public bool HasActionWithPosition(string region)
        {
            return Actions != null && Actions.FirstOrDefault(action => action.Position == region) != null;
        }

        // Combines the IWebFormAction children with the enabled standard actions of the parent
        // grid. Union drops duplicates by default equality. GetEnabledStandardActions is called
        // twice, and each call filters the export list again.
        public IEnumerable<IWebFormAction> GetAllIWebFormActions()
        {
            IEnumerable<IWebFormAction> result =  Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
            if (GetEnabledStandardActions() != null)
                result = result.Union(GetEnabledStandardActions());
            return result;
        }

        public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
        {
            return GetAllIWebFormActions().Where(c => c.Position == position);
        }

        // Returns null rather than an empty sequence when there is no parent grid, so callers must
        // test the result, as GetAllIWebFormActions does.
        public IEnumerable<IWebFormAction> GetEnabledStandardActions()
        {
            GridNode grid = ParentGridNode;
            if (grid != null)
            {
                return grid.ExportGenerators.List.Where(x => x.ShouldBeGenerated);
            }
            return null;
        }

        // Actions whose Position is not one of the layout's available regions and would otherwise
        // have no place to go.
        public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
        {
            return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
        }

        // Builds a single-row table of the actions at the given position that should be generated,
        // one cell each. For the left grid-associated position, orphan actions are appended; these
        // are not filtered by ShouldBeGenerated. Example: two generated actions at that position
        // plus one action whose Position the layout lacks gives three cells. When there are no
        // actions it returns null, not an empty string.
        public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
        {
            IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);

            if (position == "Grid-Associated (Left)")
                actions = actions.Concat(GetOrphanActions(layoutObject));

            if (actions.Any())
            {
                StringBuilder output = new StringBuilder();

                output.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
                output.Append(WebLayoutHelper.BeginTableRow());

                foreach (IWebFormAction a in actions)
                {
                    output.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
                    output.Append(a.GetAbstractWebForm(webFormPart));
                    output.Append(WebLayoutHelper.EndTableCell());
                }

                output.Append(WebLayoutHelper.EndTableRow());
                output.Append(WebLayoutHelper.EndTable());

                return output.ToString();
            }
            else
                return null;
        }

        // Default mode builds one table with two cells: the left cell holds the Left-region
        // actions and the right-aligned cell holds the Right-region actions. Children in any other
        // region are not emitted. gxui mode emits a single self-closing toolbar tag, and any other
        // mode returns an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            RenderEnum render = Render;

            if (render == RenderEnum.Default)
            {
                sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
                sb.Append("<TR>");
                sb.Append("<TD>");

                // The foreach casts each child to IWebFormAction, so a child of any other type
                // throws InvalidCastException here.
                foreach (IWebFormAction a in this.Children)
                {
                    if (a.Region == Region_Enum.Left)
                        sb.Append(a.GetWebForm(webFormPart));
                }

                sb.Append("</TD>");

                sb.Append("<TD align=\"right\">");
                foreach (IWebFormAction a in this.Children)
                {
                    if (a.Region == Region_Enum.Right)
                        sb.Append(a.GetWebForm(webFormPart));
                }
                sb.Append("</TD>");

                sb.Append("</TR>");

                sb.Append(WebForm.EndTable());
            }
            else if (render == RenderEnum.gxui)
            {
                sb.AppendFormat("<gxgxui.Toolbar {0} />", this.getGxUIToolbarPropertiesString());
            }

            return sb.ToString();
        }

        // Binds the toolbar control name, and binds Data to the ToolbarOptions variable that
        // LoadOptions fills. The ampersand is written as an entity so the markup stays valid XML
        // when it is loaded later.
        private string getGxUIToolbarPropertiesString()
        {
            StringBuilder propertiesText = new StringBuilder();
            propertiesText.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
            propertiesText.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
            propertiesText.Append("Width=\"100%\" ");

            return propertiesText.ToString();
        }

        // Runs only when there are ActionNode children. It parses the abstract form as XML and
        // takes the inner XML of its root, which is the table content without the wrapper. It then
        // finds the slot named by LayoutSlotName and, for every node the slot's XPath matches,
        // sets the id to this node's container name and replaces its content. The generated markup
        // must be well-formed with a single root, and the named slot is expected to exist.
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            string webForm = string.Empty;

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument xmlObjectPurposed = new XmlDocument();
                xmlObjectPurposed.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                webForm = xmlObjectPurposed.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode layoutNodeToApply = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                foreach (XmlNode wanted in xml.SelectNodes(layoutNodeToApply.AttributesTableXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(wanted, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    wanted.InnerXml = webForm;
                }
            }
        }

        // Same steps as ApplyTransformation, but for the HTML form: it uses GetWebForm and the
        // slot's HTML XPath, and sets controlName instead of id.
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            string webForm = string.Empty;

            if (this.GetChildrenByType<ActionNode>().Any())
            {
                XmlDocument xmlObjectPurposed = new XmlDocument();
                xmlObjectPurposed.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
                webForm = xmlObjectPurposed.DocumentElement.InnerXml;

                LayoutDefinitionActionsNode layoutNodeToApply = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                foreach (XmlNode wanted in htmlForm.SelectNodes(layoutNodeToApply.AttributesTableHTMLXpathSearchExpression))
                {
                    WebLayoutHelper.SetProperty(wanted, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
                    wanted.InnerXml = webForm;
                }
            }
        }

        // Maps the slot's AttributesTable control name to this node's container name, so
        // references in the layout resolve to the generated control. An existing entry for that
        // key is overwritten, and the variable maps are left untouched.
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionsNode layoutNodeToApply = (LayoutDefinitionActionsNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));
            controlNameMap[layoutNodeToApply.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
        }

        // Appends the code for one toolbar item. When the action returns security load code, that
        // code goes to securityChecksb and the item code is wrapped in an If on the activity list
        // entry at the incoming index, and the outgoing index is one higher. Otherwise the index
        // is unchanged. Example: incoming 3 with security checks entry 3 and returns 4. tabs is
        // not used.
        private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
        {
            string sSecurity = ac.GenerateSecuritySDTLoadCode();
            bool hasSecurity = sSecurity != null;

            nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

            if (hasSecurity)
            {
                securityChecksb.AppendLine("//Check action security before loading");
                securityChecksb.Append(sSecurity);
                sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
                nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
            }

            sbLoadUserControlSDT.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("ToolbarOption")));
            // The Id is the action's internal name, which GenerateExecuteActionCode compares with
            // ButtonPressedId.
            sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Id = !\"{1}\"", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName));
            sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Text = \"{1}\"", this.GetVariableNameFromId("ToolbarOption"), ac.Caption));
            sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Type = gxuiToolbarItemTypes.Button", this.GetVariableNameFromId("ToolbarOption")));
            
            // Image actions get an icon link built from the image name resolved in the model.
            if (ac.Type == ActionTypeEnum.Image)
            {
                string imageName = ac.Image.GetName(this.FormDesignerPart.Model);
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Icon = {1}.Link()", this.GetVariableNameFromId("ToolbarOption"), imageName));
            }        

            // Top-level actions become toolbar buttons; actions inside a group go into the current
            // menu's Items.
            if (addToMainMenu)
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Buttons.Add(&{1})", this.GetVariableNameFromId("ToolbarOptions"), this.GetVariableNameFromId("ToolbarOption")));
            else
                sbLoadUserControlSDT.AppendLine(string.Format("&{0}.Items.Add(&{1})", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOption")));
            
            if (hasSecurity)
                sbLoadUserControlSDT.AppendLine("EndIf");
        }

        #region IMethodsGenerator implementation
		
        // Only in gxui mode. Builds a Do Case with one Case per Action element found by
        // ".//Action", which searches all descendants, so actions inside groups are dispatched
        // too, matching the items LoadOptions adds to menus. Each case compares the toolbar's
        // ButtonPressedId with the action's internal name. Returns null in every other mode.
        [BaseDesignerNodeMethodImplementer("ExecuteAction")]
        public string GenerateExecuteActionCode()
        {
			StringBuilder sb = null;
            if (this.Render == RenderEnum.gxui)
            {
                sb = new StringBuilder();
                sb.AppendLine("Do Case");
                foreach (ActionNode ac in this.SelectElements(".//Action"))
                {
                    sb.AppendLine("Case " + this.GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
                    sb.Append(ac.GenerateMainMethodContentForAction());
                    sb.AppendLine();
                }
                sb.AppendLine("Endcase");
                return sb.ToString();
            }
            return null;
        }

        // Builds code in two buffers. All security load code is emitted first, then a single
        // authorization call if any action was secured, and then the toolbar-building code, so
        // each IsAuthorized check reads entries that have already been filled. actionIndex is
        // 1-based and advances only for secured actions. Example: A secured, B not, and C secured
        // inside a group gives A checking entry 1, C checking entry 2, and a final index of 3.
        [BaseDesignerNodeMethodImplementer("LoadOptions")]
        public string GenerateLoadOptionsCode()
        {
            if (Render != RenderEnum.Default)
            {
                StringBuilder localSecurity = new StringBuilder();
                StringBuilder localSBTool = new StringBuilder();

                localSBTool.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("ToolbarOptions")));

                int actionIndex = 1;

				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
                {
					int nextSecurityActivityIndexBefore = actionIndex;
                    int nextSecurityActivityIndexAfter;
					
                    addActionToLoadEvent(ac, localSecurity, localSBTool, "", nextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
					
					actionIndex = nextSecurityActivityIndexAfter;
				}

                // Each group becomes a Menu item holding only its direct ActionNode children.
                foreach (ActionGroupNode ac in this.GetChildrenByType<ActionGroupNode>())
                {
                    localSBTool.AppendLine(string.Format("&{0} = new()", this.GetVariableNameFromId("MenuOption")));
                    localSBTool.AppendLine(string.Format("&{0}.Id = !\"{1}\"", this.GetVariableNameFromId("MenuOption"), ac.InternalName));
                    localSBTool.AppendLine(string.Format("&{0}.Text = \"{1}\"", this.GetVariableNameFromId("MenuOption"), ac.Caption));
                    localSBTool.AppendLine(string.Format("&{0}.Type = gxuiToolbarItemTypes.Menu", this.GetVariableNameFromId("MenuOption")));

                    foreach (ActionNode delButton in ac.GetChildrenByType<ActionNode>())
                    {
                        int nextSecurityActivityIndexBefore = actionIndex;
						int nextSecurityActivityIndexAfter;
						
                        addActionToLoadEvent(delButton, localSecurity, localSBTool, "", nextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexAfter);

						actionIndex = nextSecurityActivityIndexAfter;
                    }

                    // The menu is added only if it ended up with at least one item, so a group
                    // whose actions are all unauthorized does not appear.
                    localSBTool.AppendLine(string.Format("If &{0}.Items.Count>0", this.GetVariableNameFromId("MenuOption")));
                    localSBTool.AppendLine(string.Format("&{0}.Buttons.Add(&{1})", this.GetVariableNameFromId("ToolbarOptions"), this.GetVariableNameFromId("MenuOption")));
                    localSBTool.AppendLine("EndIf\n");
                }

                // The index moves past 1 only when at least one action produced security code, so
                // the authorization call is skipped otherwise.
                if (actionIndex > 1)
                    localSecurity.AppendLine(string.Format("SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList")));

                localSecurity.AppendLine(localSBTool.ToString());

                return localSecurity.ToString();
            }
            
            return null;
        }

        // These methods take no parameters, and parameters entered by the user are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region IDynamicLayoutContentNode implementation
        // The node handles action initialization itself when not in Default mode, or whenever its
        // direct parent is a BaseGridNode.
        public bool HandlesActionInitialization
        {
            get
            {
                return Render != RenderEnum.Default || Parent is BaseGridNode;
            }
        }

        public bool HandlesActionInvocation
        {
            get
            {
                return Render != RenderEnum.Default;
            }
        }

        // In gxui mode it reports no security code, returns empty outputs and leaves the index
        // unchanged, because LoadOptions already emits the security checks for toolbar items.
        // Other modes defer to the base class.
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

        // The gxui toolbar always renders images and tooltips.
        public bool AlwaysRendersImages
        {
            get { return Render == RenderEnum.gxui; }
        }

        public bool AlwaysRendersTooltips
        {
            get { return Render == RenderEnum.gxui; }
        }

        // Finds the layout actions slot whose InternalName equals LayoutSlotName among the
        // parent's layout elements; children of other types compare as an empty string and never
        // match. Returns the slot's default button class, or null when there is no slot name, the
        // parent is not a LayoutContentNode, or no slot matches.
        internal ClassType GetLayoutDefinedButtonClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode parent = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode ? (c as LayoutDefinitionActionsNode).InternalName : "") == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (parent != null)
                    return parent.DefaultButtonClass;
            }
            return null;
        }
        // Same slot lookup as the button class, returning the default image class.
        internal ClassType GetLayoutDefinedImageClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode parent = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode ? (c as LayoutDefinitionActionsNode).InternalName : "") == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (parent != null)
                    return parent.DefaultImageClass;
            }
            return null;
        }
        // Same slot lookup, returning the default text class.
        internal ClassType GetLayoutDefinedTextClassValue()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode parent = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode ? (c as LayoutDefinitionActionsNode).InternalName : "") == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (parent != null)
                    return parent.DefaultTextClass;
            }
            return null;
        }
        // Same slot lookup, returning the slot's default action type, boxed as object, or null.
        internal object GetDefaultActionType()
        {
            if (!String.IsNullOrEmpty(LayoutSlotName) && Parent is LayoutContentNode)
            {
                LayoutDefinitionActionsNode parent = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => (c is LayoutDefinitionActionsNode ? (c as LayoutDefinitionActionsNode).InternalName : "") == LayoutSlotName) as LayoutDefinitionActionsNode;
                if (parent != null)
                    return parent.DefaultType;
            }
            return null;
        }
        #endregion

        #region IHelpProvider Members

        public override int GetHelpPageId()
        {
            return 19921;
        }

        #endregion
    }
}

/*
 * Generates the form markup and event code for a node that holds a set of action buttons in a web
 * panel designer tree. The Render property picks one of two outputs. With Default, child actions
 * go into tables split into a left and a right region. With gxui, the node emits a single toolbar
 * control instead. For the toolbar, GetVariables declares its SDT variables and Initialize makes
 * the Load event call LoadOptions. GenerateLoadOptionsCode fills those variables behind security
 * checks, and GenerateExecuteActionCode routes each button press back to its action. The layout
 * methods render the form to XML and copy its inner markup into layout nodes found through
 * LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using BaseStandaloneAction = Jalnora.SELDAZO.Common.BaseStandaloneAction;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // The ids named first in these declarations are the keys that GetVariableNameFromId,
   // GetControlNameFromId and GetEventNameFromId look up further down. The name patterns carry the
   // {InternalName} placeholder.
   [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
   [VariableDef(id:"MenuOption",visibility:VariableVisibilityType_Enum.InARead, name:"{InternalName}_ToolbarMenu",alde:true)]
   [VariableDef(id: "ToolbarOptions", visibility: VariableVisibilityType_Enum.InARead, name: "{InternalName}_ToolbarOptions", alde: true)]
   [VariableDef(id: "ToolbarOption", visibility: VariableVisibilityType_Enum.InARead, name: "{InternalName}_ToolbarOption", alde: true)]
   [ControlDef("ActionsToolbar", ControlType_Enum.html_table, ControlVisibilityType_Enum.Visible, "{InternalName}_Toolbar", false)]
   [MethodDef("LoadOptions", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Extensible, "'E_LoadOptions({InternalName})'", true)]
   [MethodDef("ExecuteAction", MethodType_Enum.InstanceEvent, MethodVisibilityType_Enum.Extensible, @"{InternalName}_Toolbar.ButtonPressed", true)]
   [ControlDef(id: "ActionsContainerTableLeft", type: ControlType_Enum.html_table, visibility: ControlVisibilityType_Enum.Visible, name: @"ActionsContainerTableLeft_{InternalName}")]
   [ControlDef(id: "ActionsContainerTableRight", type: ControlType_Enum.html_table, visibility: ControlVisibilityType_Enum.Visible, name: @"ActionsContainerTableRight_{InternalName}")]
   [ControlDef(id: "ActionsContainerResponsiveTable", type: ControlType_Enum.html_table, visibility: ControlVisibilityType_Enum.Visible, name: @"ResponsiveTable_ContainerNode_{InternalName}")]
   public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
   {
      // Cached grid parent. The setter can assign it directly; otherwise the getter fills it.
      private GridNode _parentGridNode;

      internal GridNode ParentGridNode
      {
         get
         {
            // The parent is cached only when it is a GridNode. For any other parent the field
            // stays null, so the type check runs again on every get.
            if (_parentGridNode == null)
            {
               if (Parent is GridNode)
               {
                  _parentGridNode = (GridNode)Parent;
               }
            }
            return _parentGridNode;
         }
         set { _parentGridNode = value; }
      }
      // Only children of type ActionNode are returned. Export generators from a grid parent are
      // not included; GetAllIWebFormActions adds those.
      public IEnumerable<ActionNode> Actions
      {
         get{ return GetChildrenByType<ActionNode>(); }
      }         

      [NodePropertyDefinition()]
      [DefaultValue("Default")]
      [BaseDesignerNodeVisibleResolver("")]
      [Category("Appearance")]
      public RenderEnum Render
      {
         get { return GetPropertyValue<RenderEnum>("Render"); }
         set { SetPropertyValue("Render", value); }
      }

      [DefaultValue("")]
      [NodePropertyDefinition()]
      [ReadOnly(true)]
      public string LayoutSlotName
      {
          get { return GetPropertyValue<string>("LayoutSlotName"); }
          set { SetPropertyValue("LayoutSlotName", value); }
      }

      #region Overrides
      // Render is the only property with a visibility rule; any other property name throws. Render
      // is shown only when the root web form's WebFormGenerator differs from the enum's default
      // value.
      public virtual bool IsVisibleProperty
            (string propertyName, IPropertyBag propertyBag)
      {
         if (propertyName == "Render")
         {
            return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
         }
         else
         {
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
         }
      }
      #endregion

      #region IInitialize Members
      // Only the Load event with gxui render produces code: a Do call to the LoadOptions
      // subroutine, which fills the toolbar variables when the panel loads. Every other event, and
      // Load with Default render, returns an empty string.
      string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
      {
         StringBuilder sb = new StringBuilder();
         switch (event_type)
         {
            case Event_Type.Load:
               if (this.Render == RenderEnum.gxui)
               {
                  sb.AppendLine("Do " + GetEventNameFromId("LoadOptions"));
               }
               break;
            case Event_Type.Load_Grid:
               break;
            case Event_Type.Refresh:
               break;
            default:
               break;
         }
         return sb.ToString();
      }
      #endregion

      #region IVariablesGenerator Members
      // This is an iterator, so the body runs only when the result is enumerated. It yields
      // nothing unless Render is gxui. The toolbar gets one gxuiToolbar variable, and
      // ToolbarOption and MenuOption are each a gxuiToolbarItem.
      IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varPart)
      {
         if (this.Render == RenderEnum.gxui)
         {
            WebPanel wp = varPart.KBObject as WebPanel;
            Variable var;

            // A new Variable is created for each yield, so each FormVariable gets its own instance
            // even though the local is reused.
            var = new Variable(wp.Variables);
            {
               DataType.ParseInto(wp.Model, "gxuiToolbar", var);
               yield return new FormVariable(var, "ToolbarOptions");
            }

            var = new Variable(wp.Variables);
            {
               DataType.ParseInto(wp.Model, "gxuiToolbarItem", var);
               yield return new FormVariable(var, "ToolbarOption");
            }

            var = new Variable(wp.Variables);
            {
               DataType.ParseInto(wp.Model, "gxuiToolbarItem", var);
               yield return new FormVariable(var, "MenuOption");
            }
         }
      }
      #endregion

      #region IGenerator Members
      // Returns an empty string when the node has no children. Otherwise it writes one responsive
      // table row, with the left-region cell first and then the right-region cell.
      public string GetAbstractWebForm(WebFormPart webFormPart)
      {
         StringBuilder sb = new StringBuilder();

         // Add Actions if node has any
         if (this.Children.Any())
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

      // Appends nothing when no child is in the given region. For example, with two left actions
      // and no right ones, only the left cell is written.
      private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
      {
         // Each child is cast to IWebFormAction to read its Region, so every child is expected to
         // implement that interface.
         IEnumerable<BaseDesignerNode> explicitActions = Children.Where(action => (action as IWebFormAction).Region == region);
         // Only Right gets the right-container class. Left and any other region value get the
         // left-container class.
         string controlClassPrefix = (region == Region_Enum.Right) ? "SELDAZOTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
          
         if (explicitActions.Count() > 0)
         {
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), controlClassPrefix));
            sb.Append(WebLayoutHelper.BeginTableRow());
            foreach (IWebFormAction action in explicitActions.OfType<IWebFormAction>())
            {
               sb.Append(WebLayoutHelper.BeginTableCell(controlNameTable: null, cellClass: "LanviRaTableCell_ActionContainer"));
               sb.Append(action.GetAbstractWebForm(webFormPart));
               sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
         }
      }

      // Only ActionNode children are checked; export generators from a grid parent are not.
      // Positions are compared with the string == operator, which is an exact, case-sensitive
      // match.
      public bool HasActionWithPosition(string region)
      {
         Func<ActionNode, bool> actionPositionIs = delegate(ActionNode action)
         {
            return action.Position == region;
         };

         if (Actions != null)
         {
            return Actions.FirstOrDefault(actionPositionIs) != null;
         }
         else
         {
            return false;
         }
      }

      // Combines the children that implement IWebFormAction with the enabled export generators of
      // the grid parent. Union drops duplicates using default equality. The query is lazy and is
      // evaluated each time it is enumerated.
      public IEnumerable<IWebFormAction> GetAllIWebFormActions()
      {
         IEnumerable<IWebFormAction> actions = Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
         // GetEnabledStandardActions returns null rather than an empty sequence when there is no
         // grid parent. This check keeps Union from receiving null.
         if (GetEnabledStandardActions() != null)
         {
            actions = actions.Union(GetEnabledStandardActions());
         }

         return actions;
      }

      // Matches Position as an exact string, over both child actions and enabled export
      // generators.
      public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
      {
         return GetAllIWebFormActions().Where(c => c.Position == position);
      }

      // A null result means no grid parent, which is different from an empty result. Only export
      // generators whose ShouldBeGenerated is true are returned.
      public IEnumerable<IWebFormAction> GetEnabledStandardActions()
      {
         GridNode grid = ParentGridNode;
         if (grid == null)
         {
            return null;
         }
         return grid.ExportGenerators.List.Where(x=>x.ShouldBeGenerated);
      }      

      // Orphans are actions whose Position is not among the regions the layout object offers.
      public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
      {
         return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
      }

      /// <summary>
      /// This is to generate the actions position associated with the grid in the correct place. 
      /// </summary>
      public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
      {
         // Only actions flagged ShouldBeGenerated are kept for the requested position. The left
         // grid-associated slot also receives the orphans, so actions in positions the layout
         // lacks still appear there.
         IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position).Where(x => x.ShouldBeGenerated);
         if (position == "Grid-Associated (Left)")
         {
            actions = actions.Concat(GetOrphanActions(layoutObject));
         }

         // Returns null instead of an empty string when there are no actions, so the caller can
         // tell that there is no table to place.
         if (actions.Any())
         {
            StringBuilder sb = new StringBuilder();
         sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
         sb.Append(WebLayoutHelper.BeginTableRow());
         foreach (IWebFormAction action in actions)
         {
            sb.Append(WebLayoutHelper.BeginTableCell(controlNameTable: null, cellClass: cellClass));
            sb.Append(action.GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndTableCell());
         }
         sb.Append(WebLayoutHelper.EndTableRow());
         sb.Append(WebLayoutHelper.EndTable());
         
         return sb.ToString();
         }
         else
         {
            return null;
         }
         
      }


      // With Default render, a one-row table gets two cells: left-region actions go in the first
      // cell and right-region actions in the right-aligned second cell. Actions in any other
      // region are not written. With gxui render, the output is one self-closing toolbar element.
      // Any other Render value yields an empty string. The foreach casts every child to
      // IWebFormAction, so a child that is not one throws.
      public string GetWebForm(WebFormPart webFormPart)
      {
         StringBuilder sb = new StringBuilder();
         RenderEnum currentRenderEnumChecked = this.Render;
         if (currentRenderEnumChecked == RenderEnum.Default)
         {
            sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
            sb.Append("<TR>");
            sb.Append("<TD>");
            foreach (IWebFormAction action in Children)
            {
               if (action.Region == Region_Enum.Left)
               {
                  sb.Append(action.GetWebForm(webFormPart));
               }
            }
            sb.Append("</TD>");
            sb.Append("<TD align=\"right\">");
            foreach (IWebFormAction action in Children)
            {
               if (action.Region == Region_Enum.Right)
               {
                  sb.Append(action.GetWebForm(webFormPart));
               }
            }
            sb.Append("</TD>");
            sb.Append("</TR>");
            sb.Append(WebForm.EndTable());
         }
         else if (currentRenderEnumChecked == RenderEnum.gxui)
         {
            sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
         }
         return sb.ToString();
      }

      // Each attribute ends with a space so the string can be placed straight into the element
      // tag. Data binds the toolbar to the ToolbarOptions variable, which the generated
      // LoadOptions code fills.
      private string getGxUIToolbarPropertiesString()
      {
         StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar"));
         // The ampersand of the variable reference is written as &amp; because it sits inside an
         // attribute value in markup that is later parsed as XML.
         sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
         sb.Append("Width=\"100%\" ");
         return sb.ToString();
      }
      #endregion

      #region ILayoutSupport
      // Runs only when there is at least one ActionNode child. Such a child makes Children
      // non-empty, so GetAbstractWebForm returns the responsive table and LoadXml always receives
      // content. Only the root's inner XML is copied, so the outer table element is dropped. Each
      // matched layout node instead gets this node's control name as its id, and its content is
      // replaced.
      public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
      {
         //One should only pass in actions transformation for a grid node that has actions
         if (GetChildrenByType<ActionNode>().Any())
         {
            //Identify the Grid layout node to identify xpath.
            LayoutDefinitionActionsNode actionsNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string codeToReplace = doc.DocumentElement.InnerXml;
            foreach (XmlNode actionsTable in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
            {
               WebLayoutHelper.SetProperty(actionsTable, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
               actionsTable.InnerXml = codeToReplace;
            }
         }
      }

      // Same steps as ApplyTransformation, but for the HTML form. GetWebForm output is parsed as
      // XML, the HTML XPath expression selects the targets, and the name is set through the
      // controlName attribute. The generated markup must be well-formed XML with a single root, or
      // LoadXml throws.
      public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
      {
         //One should only pass in actions transformation for a grid node that has actions
         if (GetChildrenByType<ActionNode>().Any())
      {
            //Identify the Grid layout node to identify xpath.
            LayoutDefinitionActionsNode actionsNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));
            string codeToReplace = doc.DocumentElement.InnerXml;
            foreach (XmlNode actionsTable in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
            {
               WebLayoutHelper.SetProperty(actionsTable, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
               actionsTable.InnerXml = codeToReplace;
            }
         }

      }

      // Maps the layout slot's AttributesTable control name to this node's responsive table name.
      // An existing entry for that key is overwritten; the other maps are left as they are.
      public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
      {
         LayoutDefinitionActionsNode actionsNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
         controlNameMap[actionsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
      }

      #endregion
      #region Load Event
      // A null result from GenerateSecuritySDTLoadCode means the action has no security check. For
      // an action that has one, its load code is added to securityChecksb and its toolbar lines
      // are wrapped in an If on the ActivityList item at the current index, and the index moves up
      // by one. For example, a secured action with before 3 tests Item(3) and returns after 4,
      // while an unsecured action returns 3.
      private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
      {
         string strSecurityCheckCode = (string) ac.GenerateSecuritySDTLoadCode();
         bool wasAuthorized = strSecurityCheckCode != null;
         nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
         // Check Action Security
         if (wasAuthorized)
         {
            sbLoadUserControlSDT.AppendLine(string.Format("If &{0}.Item({1}).IsAuthorized", (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore));
            securityChecksb.AppendLine("//Check action security before loading");
            securityChecksb.Append(strSecurityCheckCode);

            //Update index for next call
            nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
            tabs = tabs + "\t";
         }
         // ToolbarOption is recreated for each action, so every Add call below receives a new
         // item. Id is the action's InternalName, the same value that GenerateExecuteActionCode
         // compares with ButtonPressedId.
         sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + " = new()");
         sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Id = !\"" + ac.InternalName + "\"");
         sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Text = \"" + ac.Caption + "\"");
         sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Type = gxuiToolbarItemTypes.Button");

         // Only image-type actions get an icon. The icon is the link of the image, found by the
         // name it has in the model.
         if (ac.Type == ActionTypeEnum.Image)
         {
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOption") + ".Icon = " + ac.Image.GetName(this.FormDesignerPart.Model) + ".Link()");
         }

         // Top-level actions are added straight to the toolbar's Buttons. Actions inside a group
         // are added to the Items of the current MenuOption, which GenerateLoadOptionsCode resets
         // for each group.
         if (addToMainMenu)
         {
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
         }
         else
         {
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Items.Add(&" + this.GetVariableNameFromId("ToolbarOption") + ")");
         }

         // Closes the If opened above, and only in the same case, so the generated block stays
         // balanced.
         if (wasAuthorized)
         {
            sbLoadUserControlSDT.AppendLine("EndIf");
         }
      }

      // Returns null unless Render is gxui. Builds one Case for each action found by the
      // ".//Action" selection, comparing the toolbar's ButtonPressedId with the action's
      // InternalName. That is the Id set when the options were loaded.
      [BaseDesignerNodeMethodImplementer("ExecuteAction")]
      public string GenerateExecuteActionCode()
      {
         if (this.Render != RenderEnum.gxui)
         {
            return null;
         }

         StringBuilder sb = new StringBuilder();
         sb.AppendLine("Do Case");
         foreach (ActionNode ac in SelectElements<ActionNode>(".//Action"))
         {
            sb.AppendLine("Case " + GetControlNameFromId("ActionsToolbar") + ".ButtonPressedId = \"" + ac.InternalName + "\"");
            sb.Append(ac.GenerateMainMethodContentForAction());
            sb.AppendLine();
         }
         sb.AppendLine("Endcase");
         return sb.ToString();
      }

      // Returns null for Default render. The security index starts at 1 and is carried through the
      // direct actions first and then through each group's actions. Each secured action therefore
      // gets the next ActivityList position, in the same order its security load code was
      // appended. The output is the security load code, then the authorization call, then the
      // toolbar-building code.
      [BaseDesignerNodeMethodImplementer("LoadOptions")]
      public string GenerateLoadOptionsCode()
      {
         int currentNextSecurityActivityIndexBefore;
         int nextSecurityActivityIndexAfter;
         if (this.Render == RenderEnum.Default)
         {
            return null;
         }

         StringBuilder securityChecksb = new StringBuilder();
         StringBuilder sbLoadUserControlSDT = new StringBuilder();

         //Check if node has actions defined explicitly as children
         sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + " = new()");
         // Example: a secured action A, an unsecured action B, and a group holding a secured
         // action C. A uses index 1 and C uses index 2, and the index ends at 3.
         currentNextSecurityActivityIndexBefore = 1;
         foreach (ActionNode ac in (GetChildrenByType<ActionNode>()))
         {
            addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", currentNextSecurityActivityIndexBefore, true, out nextSecurityActivityIndexAfter);
            currentNextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
         }

         // Each group becomes a menu item. The group is added to the toolbar only if, at run time,
         // at least one of its items passed its authorization check.
         foreach (ActionGroupNode actionGroup in (GetChildrenByType<ActionGroupNode>()))
         {
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + " = new()");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Id = !\"" + actionGroup.InternalName + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Text = \"" + actionGroup.Caption + "\"");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("MenuOption") + ".Type = gxuiToolbarItemTypes.Menu");

            foreach (ActionNode ac in (actionGroup.GetChildrenByType<ActionNode>()))
            {
               addActionToLoadEvent(ac, securityChecksb, sbLoadUserControlSDT, "", currentNextSecurityActivityIndexBefore, false, out nextSecurityActivityIndexAfter);
               currentNextSecurityActivityIndexBefore = nextSecurityActivityIndexAfter;
            }


            sbLoadUserControlSDT.AppendLine("If &" + this.GetVariableNameFromId("MenuOption") + ".Items.Count>0");
            sbLoadUserControlSDT.AppendLine("&" + this.GetVariableNameFromId("ToolbarOptions") + ".Buttons.Add(&" + this.GetVariableNameFromId("MenuOption") + ")");
            sbLoadUserControlSDT.AppendLine("EndIf\n");
         }

         // An index above 1 means at least one secured action exists, so the authorization
         // procedure is called to fill the ActivityList before the If checks in the toolbar code
         // read it.
         if (currentNextSecurityActivityIndexBefore > 1)
         {
            securityChecksb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + (FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList") + ")");
         }
         securityChecksb.AppendLine(sbLoadUserControlSDT.ToString());
         return securityChecksb.ToString();
      }
      #endregion

      #region Security
      public string GetMethodParameters(MethodDefAttribute method)
      {
         return null;
      }

      public bool KeepUserParameters(MethodDefAttribute method)
      {
         return false;
      }

      #endregion



      // A grid parent makes this node handle action initialization even with Default render.
      // Invocation is handled only when Render is not Default.
      public bool HandlesActionInitialization
      {
         get { return this.Render != RenderEnum.Default || this.Parent is BaseGridNode; }
      }

      public bool HandlesActionInvocation
      {
         get { return this.Render != RenderEnum.Default; }
      }

      // With gxui render, the security checks are already emitted inside LoadOptions. This path
      // therefore outputs empty code and returns the index unchanged, so beforeIndex 5 gives
      // afterIndex 5, and it returns false. Other render values defer to the base implementation.
      public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
      {
         if (this.Render == RenderEnum.gxui)
         {
            // When the actions are rendered as gxui toolbar, security checks are done when the toolbar options is loaded            
            checkPermission = string.Empty;
            loadSDT = string.Empty;
            afterIndex = beforeIndex;
         return false;
      }
         else
      {
            return base.GetSecurityCode(beforeIndex, out loadSDT, out checkPermission, out afterIndex);
      }
      }

      #region PreviewRendering
      // Both preview flags are true only for gxui render.
      public bool AlwaysRendersImages
      {
         get { return this.Render == RenderEnum.gxui; }
      }

      public bool AlwaysRendersTooltips
      {
         get { return this.Render == RenderEnum.gxui; }
      }
      #endregion

      #region LayoutDefinition

      // Looks up the layout definition node only when LayoutSlotName is set and the parent is a
      // LayoutContentNode. The first actions node whose InternalName matches is used. Null means
      // no layout-defined class, whether the slot is missing, unnamed or the parent has another
      // type.
      internal ClassType GetLayoutDefinedButtonClassValue()
      {
         if (!string.IsNullOrEmpty(LayoutSlotName) && this.Parent is LayoutContentNode)
         {
            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
               Where(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            if (actionsNode != null)
            {
               return actionsNode.DefaultButtonClass;
            }
      }
         return null;
   }

      // Uses the same lookup as the button class method, returning the slot's default image class
      // or null.
      internal ClassType GetLayoutDefinedImageClassValue()
      {
         if (!string.IsNullOrEmpty(LayoutSlotName) && this.Parent is LayoutContentNode)
         {
            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
               Where(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            if (actionsNode != null)
            {
               return actionsNode.DefaultImageClass;
            }
         }
      return null;
   }

      // Uses the same lookup as the button class method, returning the slot's default text class
      // or null.
      internal ClassType GetLayoutDefinedTextClassValue()
      {
         if (!string.IsNullOrEmpty(LayoutSlotName) && this.Parent is LayoutContentNode)
            {
            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
               Where(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            if (actionsNode != null)
               {
               return actionsNode.DefaultTextClass;
            }
            }
         return null;
      }

      // Uses the same lookup as the class methods and returns the slot's DefaultType as an object.
      // The result is null when no slot matches.
      internal object GetDefaultActionType()
         {
         if (!string.IsNullOrEmpty(LayoutSlotName) && this.Parent is LayoutContentNode)
            {
            LayoutDefinitionActionsNode actionsNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
               Where(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName).FirstOrDefault() as LayoutDefinitionActionsNode;
            if (actionsNode != null)
            {
               return actionsNode.DefaultType;
               }
            }
         return null;
      }

      #endregion

      public override int GetHelpPageId()
      {
         return 19921;
      }
   }
}

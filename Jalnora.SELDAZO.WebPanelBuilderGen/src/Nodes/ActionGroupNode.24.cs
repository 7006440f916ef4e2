/*
 * Defines a design-time node for a group of actions. The generator renders the group either as a
 * combo box with an action image, or as an action group user control whose rows are buttons. It
 * also emits the event, initialization, visibility and security code for the group. Two things
 * decide nearly every branch: the root web form's generator (Classic, ResponsiveOld or another
 * value) and whether the node sits under a GridColumnsNode. Child ActionNode instances supply
 * captions, control names, handler bodies and security code, and this node wraps them in combo
 * items, Do Case blocks or table rows. Combo item keys are the children's internal names, and the
 * click handler switches on those same keys, so Initialize and GetMethod must stay in agreement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.UI.Framework.Selector;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The name templates in these attributes contain an {InternalName} placeholder, so two groups
    /// on one form get distinct control, variable and event names. The methods below look those
    /// names up by id ("Combo", "Action", "ActionGroupUC", "Event") rather than building them
    /// directly.
    /// </summary>
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Static, ControlVisibilityType_Enum.All, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "&{InternalName}_Combo.Click", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.AbstractDesignerNode, MethodVisibilityType_Enum.All, "'UpdateVisibility_{InternalName}'", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.All, "{InternalName}_Combo", false)] 
    [VariableDef("Action", VariableVisibilityType_Enum.All, "{InternalName}_Action", true)]
    [ControlDef("ActionGroupContents", ControlType_Enum.Static, ControlVisibilityType_Enum.All, "ActionGroupContents_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.All, "Table_ComboActionsNoSkipContainer_{InternalName}", true)] 
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.All, "'E_{InternalName}'", true)] 
    public class ActionGroupNode : NoSkipAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IWebFormAction, IVariablesGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues 
    {

        #region Properties

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            // Caption doubles as the text of the empty-key placeholder item added in
            // AppendClearComboContentsCode. When Caption is empty, no placeholder is added and
            // GetMethod skips its "please select" case.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            // This message is emitted only by GetMethod's case for the empty combo key. That case
            // exists only when Caption is non-empty.
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Both arguments are passed straight to the base node. The property values are resolved
        /// later through the property bag and the default resolvers below, not here.
        /// </summary>
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        #endregion

        #region visible/default/chages properties

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            // The visibility resolver routes through IsVisibleProperty, which hides NoSkip
            // whenever the parent is an ActionsNode or a GridColumnsNode.
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [Description(@"Position")]
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Shown only when the group sits in an ActionsNode whose own parent is not a grid. It
            // is the complement of Position in IsVisibleProperty.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        [DefaultValue("Grid-Associated (Left)")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public string Position
        {
            // The allowed values are computed at design time by GetValues from the layout object's
            // action regions. The default string is not checked against that list here.
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        [BaseDesignerNodeDynamicValuesResolver]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a dynamic value list; any other property name gets an empty
            // sequence, not an exception.
            if(propertyName == "Position")
            {
                WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
                LayoutObject layoutObject = null;
                // The ResponsiveOld generator reads regions from the responsive layout object, and
                // every other generator uses the regular one. The cache lookup is keyed by that
                // object's entity key and the model.
                if(webform.WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld)
                        layoutObject = LayoutObjectCache.GetLayoutObject(webform.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    else
                        layoutObject = LayoutObjectCache.GetLayoutObject(webform.LayoutObject.EntityKey, FormDesignerPart.Model);
                // Each region string becomes both the value and the display text of its item, so
                // the stored Position is exactly one of the layout's region names.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        [BaseDesignerNodeDynamicDefaultValueResolver]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Defaults for both text properties come from the model's web panel designer settings,
            // so a group left unedited follows any later change to those settings.
            switch (propertyName)
            {
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    break;
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    break;
                default:
                    // Any other property name routed here is a configuration error, so it throws
                    // with the property name and the node path instead of returning false.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }

            return true;
        }

        #endregion

        #region Implementation of IWebFormAction
        /// <summary>
        /// The action id exposed to the form is the node's Name, not its InternalName, which is
        /// what the combo item keys use.
        /// </summary>
        string IWebFormAction.Id { get { return this.Name; } }
         bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }
        #endregion

        #region Implementation of IVariablesGenerator
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // The combo variable is always declared as a character variable with ControlType 0. It
            // holds the internal name of the selected child action, or an empty value for the
            // placeholder.
            Jalnora.Genexus.Common.Variable combo = new Jalnora.Genexus.Common.Variable(variablesPart);
            combo.Type = eDBType.VARCHAR;
            combo.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(combo, "Combo");
            // The image variable is needed only inside a grid, where the action image is a grid
            // column bound to a variable. Outside a grid, GetWebForm emits a plain image control
            // instead.
            if (Parent is GridColumnsNode)
            {
                Jalnora.Genexus.Common.Variable action = new Jalnora.Genexus.Common.Variable(variablesPart);
                action.Type = eDBType.BITMAP;
                yield return new FormVariable(action, "Action");
            }
        }

        #endregion

        #region Implementation of IWebFormGenerator

        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attrs;
            // Inside a grid, the group becomes one or two grid columns whose titles are empty and
            // which do not auto-resize, with widths taken from the settings.
            if (Parent is GridColumnsNode)
            {
                /*Attrs of the ComboBox in a Grid based in the style configuration*/
                attrs = new Dictionary<string, object>();
                attrs["ColTitleExpression"] = string.Empty;
                attrs["ColAutoResize"] = false;
                attrs["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, attrs));

                // When choosing an item runs the action at once, the image column is not emitted.
                // The combo's Click event, produced by GetMethod for ClickEvent, does the work.
                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                    return sb.ToString();

                attrs = new Dictionary<string, object>();
                attrs["ColTitleExpression"] = string.Empty;
                attrs["ColAutoResize"] = false;
                // The image column raises this node's "Event" event. That is the only event
                // GetMethod fills when ExecuteComboActionOnClick is off.
                attrs["eventGX"] = GetEventNameFromId("Event");
                attrs["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                attrs["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, attrs));
            }
            else
            {
                // Outside a grid, the same rule applies: only the combo when selection triggers
                // the action, otherwise combo plus a clickable image.
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                    return sb.ToString();

                Dictionary<string, object> imgAttrs = new Dictionary<string, object>();
                // The alt attribute is added only when a tooltip is configured, so an empty
                // setting yields no empty alt attribute. The same tooltip is still passed as the
                // image's title argument.
                if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    imgAttrs.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imgAttrs));
            }

            return sb.ToString();
        }

        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Responsive layouts do not use the combo. In a grid each child renders its own
            // in-grid action; elsewhere the children become buttons inside a user control.
            if (Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
            else
                return GetAbstractWebFormOutsideGrid();
        }

        private string GetAbstractWebFormOutsideGrid()
        {
          StringBuilder sb = new StringBuilder();
          Dictionary<string, object> attrs = new Dictionary<string, object>();

          // The user control's header shows Caption. For ResponsiveOld, Initialize also sets the
          // same header at run time during the Security event.
          attrs.Add("HeaderCaption", Caption);
          sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", attrs));
          sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));
          // Each child ActionNode gets its own row and cell holding a single button wired to that
          // child's Event. With no children, the control's table is empty.
          foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
              sb.Append(WebLayout.BeginTableRow());
              sb.Append(WebLayout.BeginTableCell());
              sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
              sb.Append(WebLayout.EndTableCell());
              sb.Append(WebLayout.EndTableRow());
            }
          sb.Append(WebLayoutHelper.EndTable());
          sb.Append(WebLayoutHelper.EndUserControl());
          return sb.ToString();
        } 
        
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                // No wrapper is emitted in a grid: the output is just the children's in-grid
                // markup concatenated in child order.
                sb.Append(action.GenerateActionInGrid());
            }
            
            return sb.ToString();
        }

        #endregion

        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Only the ResponsiveOld generator needs column headers initialized for the children.
            // For other generators this appends nothing.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld)
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
        }


        #region Security

        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // For every generator except Classic, each child sets its own cell class, because
            // there the actions are separate controls rather than one combo.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
                return;
            }

            // In Classic mode only the combo column gets the class. A null or empty rowClass
            // becomes an empty string literal so the generated assignment stays well formed.
            if (String.IsNullOrEmpty(rowClass))
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """"");
            else
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """ + rowClass + @"""");
        }

        #endregion


        #region IMethodsGenerator

        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            // Only ResponsiveOld groups outside a grid need this subroutine; every other case
            // returns null. The group is shown if any child action control is visible. For
            // children A and B it emits "If A.Visible = True or B.Visible = True", then shows or
            // hides the user control.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                List<string> visibilityConditions = GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True").ToList();
                sb.AppendLine("If " + String.Join(" or ", visibilityConditions));
                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer()]
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;
            // This node implements only the Event and ClickEvent method definitions. Any other id,
            // such as UpdateVisibility, which is served by its own implementer, is rejected here.
            if (methodId != "Event" && methodId != "ClickEvent")
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));

            // The checks run in this order and each returns null, meaning no code. First come
            // ResponsiveOld forms, where buttons carry their own events. Next is a parent
            // ActionsNode that invokes actions itself.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld)
                return null;

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

            if (Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                return null;

            // Exactly one of the two events gets a body. ClickEvent is used when selection
            // executes immediately, and Event (the image click) is used otherwise. For example,
            // with ExecuteComboActionOnClick true, Event returns null and ClickEvent emits the Do
            // Case.
            if (methodId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                return null;

            if (methodId != "ClickEvent" && settings.ExecuteComboActionOnClick)
                return null;

            StringBuilder code = new StringBuilder(); 

            // With no child actions the result is an empty string rather than null, so an empty
            // event body is still produced.
            if (GetChildrenByType<ActionNode>().Any())
            {
                code.AppendLine("Do Case");
                // The empty-key case matches the placeholder item added in
                // AppendClearComboContentsCode, so choosing the caption row shows the
                // please-select message instead of running an action.
                if (!string.IsNullOrEmpty(Caption))
                {
                    code.AppendLine(@"Case &" + GetVariableNameFromId("Combo") + " = !''");
                    code.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                }
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    // Each case compares the combo value with the child's InternalName, the same
                    // key Initialize uses in AddItem. Renaming one side without the other breaks
                    // the match.
                    code.AppendLine(@"Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                    code.AppendLine(action.GenerateMainMethodContentForAction());
                }
                code.AppendLine(@"EndCase");
                // Clearing the selection after dispatch leaves the combo back on the placeholder,
                // so the next choice starts from an empty value.
                code.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
            }

            return code.ToString();
        }

        public string  GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region ISecurity Implementation
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer"); 
        }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // Three layouts count as a row action. The first is a direct child of grid
                // columns. The second is a group nested in another group under grid columns. The
                // third is any node inside a free-style section, which yields that section's grid.
                if (Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                if (this.Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                FreeStyleSectionNode fs = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (fs != null)
                    return fs.GetParent<BaseGridNode>();

                return null;
            }
        }

        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTBuilder = new StringBuilder();
            StringBuilder checkPermissionBuilder = new StringBuilder();
            // afterIndex doubles as the running index into the activity list. For example, with
            // beforeIndex 3 and two children that return load code, the checks use items 3 and 4,
            // afterIndex ends at 5, and the method returns true.
            afterIndex = beforeIndex;
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string tempLoadSDT = action.GenerateSecuritySDTLoadCode();
                // Children with no security load code are skipped without consuming an index, so
                // the indices stay aligned with the items actually loaded.
                if (tempLoadSDT != null)
                {
                    loadSDTBuilder.Append(tempLoadSDT);
                    checkPermissionBuilder.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
                    action.HideAction(checkPermissionBuilder);
                    checkPermissionBuilder.AppendLine("EndIf");
                    afterIndex = afterIndex + 1;
                }
            }
            loadSDT = loadSDTBuilder.ToString();
            checkPermission = checkPermissionBuilder.ToString();
            return afterIndex != beforeIndex;
        }
        #endregion



        #region IInitialize MEMBERS

        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // Refresh and Load share one path, and Security has its own. Any other event type
            // throws.
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {

                // A group inside grid columns or a free-style section must be initialized in Load.
                // Every other group must be initialized in Refresh, and a call in the wrong event
                // throws. For example, a grid group reached with Refresh throws the
                // must-be-initialized-in-Load message.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption)); 
                }
                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption)); 
                }
                // A parent ActionsNode that initializes its own actions, or that sits directly
                // under a grid, takes over this work, so nothing is emitted here.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                    return string.Empty;
                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    return string.Empty;

                if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
                {
                    StringBuilder sb = new StringBuilder();

                    // Only in Load and only in grid columns is the image variable filled from the
                    // configured selector image. Outside a grid, the image is a control set in the
                    // form.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                        sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                    
                    // The combo is cleared and refilled with the optional placeholder, then with
                    // one item per child keyed by InternalName. The result is that repeated
                    // initialization does not duplicate items.
                    AppendClearComboContentsCode(tabs, sb);
                    foreach (ActionNode action in Children)
                    {
                        sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }

                    bool isFirstAction = true;
                    int actionCount = 1;
                    StringBuilder securitySB = new StringBuilder();
                    foreach (IInitialize action in Children)
                    {
                        // Child indices count only children that return security code. With three
                        // children where the second returns none, the first and third use indices
                        // 1 and 2. The same index is then passed for the CheckSecurity code.
                        string actionCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionCount);
                        if (!String.IsNullOrEmpty(actionCode))
                        {
                            // The activity list is created once, just before the first child's
                            // load code, and is not created at all when no child contributes.
                            if (isFirstAction)
                            {
                                isFirstAction = false;
                                String activityReferenceObject = ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList");
                                sb.AppendLine("&" + activityReferenceObject + " = new SELDAZOActivityList()");
                            }
                            sb.AppendLine(actionCode);
                            securitySB.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionCount++));
                        }
                    }
                    // The authorization call runs after every item is loaded, and the per-child
                    // checks are appended only after it. The checks therefore see the results of
                    // that call.
                    if (!isFirstAction)
                    {
                        String activityReferenceObject = ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList");
                        const string checkActivityList = "SELDAZOIsAuthorizedActivityList.Call(&{0})";
                        sb.AppendLine(String.Format(checkActivityList, activityReferenceObject));
                        sb.Append(securitySB);
                    }

                    // Conditional actions are removed at run time after security has run. An
                    // action whose condition is false disappears from the combo, while
                    // unconditioned actions stay.
                    foreach (ActionNode action in Children)
                    {
                        if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
                        {
                            sb.AppendLine("If not (" + action.Condition.Data + ")");
                            sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }
                    return sb.ToString();
                }
                else
                    return string.Empty;
            }
            else if (event_type == Event_Type.Security)
            {


                // Security initialization produces code only for ResponsiveOld; every other
                // generator returns empty.
                if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld)
                {
                    StringBuilder sb = new StringBuilder();

                    if (this.IsInsideParentType<GridColumnsNode>())
                    {
                        GridColumnsNode grid = this.GetParent<GridColumnsNode>();
                        // The first group in a grid (position 1) creates the grid's action group
                        // collection. Every group then adds its own item with its Caption and the
                        // column class for its position.
                        if (this.GetActionGroupPositionInGrid() == 1)
                            sb.AppendLine("&" + grid.GetVariableNameFromId("InGridActionGroups") + " = new()");
                        sb.AppendLine("&" + grid.GetVariableNameFromId("InGridActionGroupsItem") + " = new()");
                        sb.AppendLine("&" + grid.GetVariableNameFromId("InGridActionGroupsItem") + ".Caption = \"" + Caption + "\"");
                        sb.AppendLine("&" + grid.GetVariableNameFromId("InGridActionGroupsItem") + ".Class = \"" + GetGridActionColumnClass() + "\"");
                        sb.AppendLine("&" + grid.GetVariableNameFromId("InGridActionGroups") + ".Add(&" + grid.GetVariableNameFromId("InGridActionGroupsItem") + ")");
                    }
                    else
                    {
                        // Outside a grid, the header caption is set and every child button is made
                        // visible. Security code emitted elsewhere can then hide individual
                        // buttons.
                        sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");
                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }
                    return sb.ToString();
                }
                else
                    return string.Empty;
            }
            else
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        internal string GetGridActionColumnClass()
        {
            // The column class depends on the group's 1-based position among its sibling groups,
            // so reordering groups changes the classes they get.
            return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid()); 
        }
        private int GetActionGroupPositionInGrid()
        {
            // IndexOf is zero-based, so adding 1 gives positions 1, 2, 3 and so on. A node that is
            // not found would yield 0.
            var x = Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this); 
            return x + 1; 
        }

        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            // Only the Classic combo has contents to clear. For other generators this appends
            // nothing, and Initialize calls it only in Classic mode.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
                return;

            sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (String.IsNullOrEmpty(Caption))
                return;

            // The placeholder always has an empty key. Its text is Caption, optionally wrapped in
            // the start and end caption symbols when the setting asks for them.
            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + @"' + SELDAZOSymbols.ComboActionEndCaption)");
            else
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + @"')");
        }  
        #endregion

        #region IVisibleProperty MEMBERS

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Position and Region are shown only inside an ActionsNode and never together.
                // Position is used when that node's parent is a grid, and Region otherwise.
                // Elsewhere both are hidden.
                case "Position":
                    if (Parent is ActionsNode)
                        return ((Parent.Parent is BaseGridNode));
                    return false;
                case "Region":
                    if (Parent is ActionsNode)
                        return !((Parent.Parent is BaseGridNode));
                    return false;
                case "NoSkip":
                    if (Parent is ActionsNode)
                        return false;
                    else if (Parent is GridColumnsNode)
                        return false;
                    return true;
                default:
                    return true;
            }
        }

        #endregion

        internal bool IsInitializedInLoadEvent()
        {
            // Any grid-columns or free-style-section ancestor counts, not only the direct parent.
            // Initialize uses this to pick Load over Refresh.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        public string GetVisibilityCheckCondition()
        {
            // ResponsiveOld tests the user control's visibility. Other generators test whether the
            // combo holds any item.
            if (((FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveOld)
                return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        public bool HasConditionalVisibility()
        {
            // True if at least one child ActionNode reports conditional visibility; with no
            // children, it is false.
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

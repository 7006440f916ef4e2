/*
 * Builds a designer node that shows a group of actions as a combo selector and emits its
 * variables, form markup and generated event code. Each output changes with where the node sits:
 * under a GridColumnsNode it becomes grid columns, and elsewhere it becomes a standalone combo or
 * a user-control group of buttons. The root WebFormNode's WebFormGenerator also steers output:
 * Original relies on button visibility and the ActionGroupUC control, while ServerSideArchitecture
 * fills, secures and dispatches the combo in code. Child ActionNode objects supply per-action
 * captions, internal names, security loads, conditions and main method bodies.
 * WebPanelDesignerSettings flags decide, among other things, whether the combo's Click event or a
 * separate image event runs the selected action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the Combo and Action variables, three table controls and three methods (the combo
    // Click event, the 'E_' user event and the UpdateVisibility subroutine). GetVariables creates
    // the Action variable only under a GridColumnsNode.
    [VariableDef("Combo", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneratedAndUserAssigned, "{InternalName}_Combo", false)]
    [VariableDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneratedAndUserAssigned, "{InternalName}_Action", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneratedAndUserAssigned, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [ControlDef("ActionGroupUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneratedAndUserAssigned, "ActionGroupUC_{InternalName}", true)]
    [ControlDef("ActionGroupContents", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneratedAndUserAssigned, "ActionGroupContents_{InternalName}", true)]
    [MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GeneratedAndUserAssigned, "&{InternalName}_Combo.Click", true)]
    [MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GeneratedAndUserAssigned, "'E_{InternalName}'", true)]
    [MethodDef("UpdateVisibility", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GeneratedAndUserAssigned, "'UpdateVisibility_{InternalName}'", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        // When non-empty, becomes the text of a leading combo item whose value is empty, and
        // enables the please-select branch in GetMethod. Its default comes from
        // ComboSelectorCaption through GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        // Placed between !' and ' in a msg call, so it is shown when the user triggers the event
        // with the caption item still selected. Its default comes from the designer settings.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        // Stored through the shared ElementRelativePositionProperty instance on Attributes rather
        // than GetPropertyValue; InternalValidateData hands the node to the same property class
        // for warnings.
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        // IsVisibleProperty shows this only when the parent is an ActionsNode that is not under a
        // grid.
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { this.SetPropertyValue("Region", value); }
        }

        // Shown only when the parent ActionsNode belongs to a grid, and its choices come from
        // GetValues rather than from a fixed enum.
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { this.SetPropertyValue("Position", value); }
        }

        // For Position, picks the layout object of the root web form from LayoutObjectCache and
        // offers each AvailableActionsRegions string as both value and display text. Any other
        // property name yields an empty sequence.
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
                // Under the Original generator the responsive layout object supplies the regions.
                // Every other generator reads LayoutObject instead.
                if (root.WebFormGenerator == WebFormGenerators_Enum.Original)
                    layoutObject = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                else
                    layoutObject = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            else
            {
                return Enumerable.Empty<ValuesItem>();
            }
        }

        // Returns true for the two properties it knows and writes the settings value into value.
        // Any other name throws, so a new property marked with
        // BaseDesignerNodeDefaultValueResolver needs a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    break;
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }

            return true;
        }

        #region IWebFormAction Members

        // The action is identified by the node's Name and is always generated.
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        #endregion

        #region IVariablesGenerator Members

        // Lazy iterator that yields a VARCHAR Combo variable with ControlType 0 and, only inside a
        // grid, a BITMAP Action variable. A fresh Variable is built for each, so the two never
        // share an object.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            var.Type = eDBType.VARCHAR;
            var.SetPropertyValue("ControlType", 0);
            yield return (new FormVariable(var, "Combo"));

            if (this.Parent is GridColumnsNode)
            {
                var = new Variable(varPart);
                var.Type = eDBType.BITMAP;
                yield return (new FormVariable(var, "Action"));
            }
        }

        #endregion

        #region IWebFormGenerator Members

        // Inside a grid, emits the combo as a column with no title and a width from settings.
        // Outside a grid, emits a plain variable. A trigger image is added only when
        // ExecuteComboActionOnClick is false.
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> parameters;

            if (this.Parent is GridColumnsNode)
            {
                // Se agregan los seteos necesarios cuando es parte de una grilla
                parameters = new Dictionary<string, object>();
                parameters["ColTitleExpression"] = string.Empty;
                parameters["ColAutoResize"] = false;
                parameters["ColWidth"] =
                  FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                    ComboSelectorWidth;

                sb.Append(
                  WebForm.GridVariable(this.GetVariableNameFromId("Combo"), string.Empty, string.Empty, true,
                                       null, parameters));

                // When ExecuteComboActionOnClick is true, GetMethod puts the dispatch code in the
                // combo's own Click event, so no image column is emitted.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                      ExecuteComboActionOnClick)
                {
                    parameters = new Dictionary<string, object>();
                    parameters["ColTitleExpression"] = string.Empty;
                    parameters["ColAutoResize"] = false;
                    // The Action image column raises the 'E_' user event, which GetMethod fills
                    // when combo-click execution is off.
                    parameters["eventGX"] = GetEventNameFromId("Event");
                    parameters["ColWidth"] =
                      FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                        ComboSelectorImageWidth;
                    parameters["title"] =
                      FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                        ComboSelectorImageTooltip;

                    sb.Append(
                      WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true,
                                           null, parameters));
                }
            }
            else
            {
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), string.Empty, null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                      ExecuteComboActionOnClick)
                {
                    parameters = new Dictionary<string, object>();

                    // An alt entry is added only when the tooltip is non-empty, so an empty
                    // tooltip leaves the parameter dictionary empty.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()
                            .ComboSelectorImageTooltip))
                    {
                        parameters.Add("alt",
                                       FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                         ComboSelectorImageTooltip);
                    }

                    // Outside a grid the trigger is an Image control bound to the same 'E_' event
                    // and showing ComboSelectorImage.
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                              ComboSelectorImage.ToString(), GetEventNameFromId("Event"),
                                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
                                              ComboSelectorImageTooltip, parameters));
                }
            }

            return sb.ToString();
        }

        // The choice depends only on whether the direct parent is a GridColumnsNode.
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            return GetAbstractWebFormOutsideGrid();
        }

        // Wraps the children in a K2BT_ActionGroup user control whose HeaderCaption is Caption,
        // with a responsive table in its Contents slot. Each child ActionNode becomes a single row
        // holding one button cell. Children of other types are skipped.
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder abstractWebForm = new StringBuilder();

            Dictionary<string, object> propDictionary = new Dictionary<string, object>();

            propDictionary.Add("HeaderCaption", this.Caption);
            abstractWebForm.Append(
              WebLayoutHelper.BeginUserControl(Model, this.GetControlNameFromId("ActionGroupUC"),
                                               "K2BT_ActionGroup", propDictionary));

            abstractWebForm.Append(
              WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));

            foreach (ActionNode action in base.GetChildrenByType<ActionNode>())
            {
                abstractWebForm.Append(WebLayout.BeginTableRow());
                abstractWebForm.Append(WebLayout.BeginTableCell());
                abstractWebForm.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"),
                                                        "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
                abstractWebForm.Append(WebLayout.EndTableCell());
                abstractWebForm.Append(WebLayout.EndTableRow());
            }

            // The table is closed before the user control, which is the reverse of the order in
            // which they were opened.
            abstractWebForm.Append(WebLayoutHelper.EndTable());
            abstractWebForm.Append(WebLayoutHelper.EndUserControl());
            return abstractWebForm.ToString();
        }

        // Concatenates each child action's own grid markup with no wrapper, so a group with no
        // ActionNode children yields an empty string.
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder abstractWebForm = new StringBuilder();

            foreach (ActionNode action in base.GetChildrenByType<ActionNode>())
            {
                abstractWebForm.Append(action.GenerateActionInGrid());
            }

            return abstractWebForm.ToString();
        }

        #endregion

        // Only the Original generator needs per-action column headers, so each child appends its
        // own. ServerSideArchitecture adds nothing here.
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
        {
            if (((((WebFormNode)(this.FormDesignerPart.RootElement))).WebFormGenerator == WebFormGenerators_Enum.Original))
            {
                foreach (var action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        // Under ServerSideArchitecture the combo is the single grid column, so its ColumnClass
        // gets rowClass directly. For example, rowClass "Odd" yields &<combo>.ColumnClass = "Odd",
        // and a null or empty rowClass yields an empty string literal. Other generators delegate
        // to each child action.
        internal void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
        {
            if (((((WebFormNode)(this.FormDesignerPart.RootElement))).WebFormGenerator == WebFormGenerators_Enum.ServerSideArchitecture))
            {
                if (String.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine(
                        "&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                }
                else
                {
                    sb.AppendLine(
                        "&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                }
            }
            else
            {
                foreach (var action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
        }

        // Produces code only for the Original generator outside any grid, and returns null
        // otherwise. With children A and B it emits "If A.Visible = True or B.Visible = True",
        // then shows ActionGroupUC when any child button is visible and hides it otherwise.
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((((WebFormNode)(this.FormDesignerPart.RootElement))).WebFormGenerator == WebFormGenerators_Enum.Original && !this.IsInsideParentType<GridColumnsNode>())
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // With no child actions there is no condition to test, so the group is just hidden.
                if (!this.GetChildrenByType<ActionNode>().Any())
                {
                    sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                    return sb.ToString();
                }
                sb.AppendLine("If " + String.Join(" or ", this.GetChildrenByType<ActionNode>().Select(b => b.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        #region IBaseDesignerNodeMethodCodeProvider Members

        // Supplies the body of either the combo Click event or the 'E_' event.
        // ExecuteComboActionOnClick makes sure only one of the two receives code. The Original
        // generator, and a parent ActionsNode that handles invocation, both suppress the code
        // entirely.
        public override string GetMethod(MethodDefAttribute method)
        {
            if ((method.InternalId == "Event") || (method.InternalId == "ClickEvent"))
            {
                if ((((WebFormNode)(this.FormDesignerPart.RootElement))).WebFormGenerator == WebFormGenerators_Enum.Original)
                    return null;

                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings =
                  ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)(
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Get(
                      this.FormDesignerPart.Model)));

                if (this.Parent is ActionsNode && ((ActionsNode)(this.Parent)).HandlesActionInvocation)
                    return null;

                // A ClickEvent request with combo-click execution off, or an Event request with it
                // on, returns null, so the two events never both dispatch.
                if (method.InternalId == "ClickEvent")
                {
                    if (!settings.ExecuteComboActionOnClick)
                    {
                        // No se codifica el evento Click del combo.
                        return null;
                    }
                }
                else if (settings.ExecuteComboActionOnClick)
                {
                    return null;
                }

                System.Text.StringBuilder methodCode = new System.Text.StringBuilder();

                // With no child actions the result is an empty string rather than null. Otherwise
                // the dispatch is a Do Case over the combo value.
                if (this.GetChildrenByType<ActionNode>().Any())
                {
                    methodCode.AppendLine("Do Case");

                    // The caption item carries an empty value, so selecting it matches this first
                    // case and shows the please-select message instead of running an action.
                    if (!System.String.IsNullOrEmpty(this.Caption))
                    {
                        methodCode.AppendLine(("Case &" + (this.GetVariableNameFromId("Combo") + " = !''")));
                        // Mensaje a mostrar al seleccionar elemento "Seleccione"
                        methodCode.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                    }

                    // Se agregan los CASE
                    foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                    {
                        // Each case compares the combo value with the child's InternalName. That
                        // is the value Initialize gives the item, and the child supplies the code
                        // that follows.
                        methodCode.AppendLine(("Case &" + (GetVariableNameFromId("Combo") + (" = !'"
                                            + (action.InternalName + "'")))));
                        methodCode.AppendLine(action.GenerateMainMethodContentForAction());
                    }
                    methodCode.AppendLine("EndCase");
                    // Resets the combo to empty after dispatch, which matches the value of the
                    // caption item added in AppendClearComboContentsCode.
                    methodCode.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
                }

                return methodCode.ToString();
            }
            else
            {
                // Only the Event and ClickEvent ids are handled. A new MethodDef on this class
                // needs a branch here or it throws.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
            }
        }

        // The generated methods take no parameters, and user-supplied parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        // The container is the Table_ComboActionNoSkipContainer control declared in the class
        // attributes.
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        // Returns the enclosing grid in three cases: when this node is a grid column, when it sits
        // in an action group that is a grid column, or when it has a FreeStyleSection ancestor
        // (that section's grid is used). Otherwise it returns null.
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return base.GetParent<BaseGridNode>();

                if (this.Parent is ActionGroupNode)
                    if (this.Parent.Parent is GridColumnsNode)
                        return base.GetParent<BaseGridNode>();

                FreeStyleSectionNode ancestorNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (ancestorNode != null)
                    return ancestorNode.GetParent<BaseGridNode>();

                return null;
            }
        }

        // Numbers the secured child actions from beforeIndex. For example, beforeIndex 3 with two
        // children that produce SDT load code checks Item(3) and Item(4), sets afterIndex to 5 and
        // returns true.
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            System.Text.StringBuilder sbSDT = new System.Text.StringBuilder();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            afterIndex = beforeIndex;
            //Recorremos los hijos del bloque de acciones
            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                // Children that return null load code consume no index and get no permission
                // check, so the indices stay consecutive.
                string actionSDT = action.GenerateSecuritySDTLoadCode();
                if (actionSDT != null)
                {
                    sbSDT.Append(actionSDT);
                    sb.AppendLine(String.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));
                    // Each failing authorization check gets the child's own hide code, wrapped in
                    // the If and EndIf lines.
                    action.HideAction(sb);
                    sb.AppendLine("EndIf");
                    afterIndex++;
                }
            }
            loadSDT = sbSDT.ToString();
            checkPermission = sb.ToString();

            // True only when at least one child added security code.
            return afterIndex != beforeIndex;
        }

        #region IInitialize Members

        // Handles Refresh, Load and Start, and throws for any other event type. Grid and
        // free-style nodes must be initialized in Load, and all others in Refresh. A mismatch
        // between the event and IsInitializedInLoadEvent throws before any code is built.
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }

                if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }


                // A parent ActionsNode that initializes its own actions, or one that belongs to a
                // grid, takes over, so this node emits nothing.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }

                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    return string.Empty;

                // Only ServerSideArchitecture fills the combo in code. Under Original, Refresh and
                // Load emit an empty string.
                if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ServerSideArchitecture)
                {
                    StringBuilder initializationCode = new StringBuilder();
                    // The Action image is loaded only in Load and only when the node is a grid
                    // column, using the name of the configured ComboSelectorImage.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                    {
                        initializationCode.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" +
                          this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.Model) + ")");
                    }

                    //Se agrega el codigo para inicializar el combo
                    AppendClearComboContentsCode(tabs, initializationCode);

                    foreach (ActionNode action in this.Children.OfType<ActionNode>())
                    {
                        // Each child action becomes a combo item whose value is its InternalName
                        // and whose text is its Caption. GetMethod's Case lines and the RemoveItem
                        // calls below match on the same value.
                        initializationCode.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(" +
                                         "!'" + action.InternalName + "', " +
                                         "!'" + action.Caption + "')");
                    }

                    // count starts at 1 and advances only after a child returns load code. With
                    // children A (secured), B (no load code) and C (secured), A gets index 1 and C
                    // gets index 2.
                    bool first = true;
                    int count = 1;

                    StringBuilder securityChecks = new StringBuilder();
                    foreach (IInitialize initializableAction in this.Children.OfType<IInitialize>())
                    {
                        // Each child is asked for Refresh code regardless of this node's event.
                        // The partId "LoadSDT" requests the activity-list load, and
                        // "CheckSecurity" requests the matching check.
                        string actionValue = initializableAction.Initialize(tabs, Event_Type.Refresh, "LoadSDT", count);
                        if (!string.IsNullOrEmpty(actionValue))
                        {
                            if (first)
                            {
                                first = false;
                                // The activity list is created once, just before the first child
                                // load.
                                initializationCode.AppendLine("&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
                            }
                            initializationCode.AppendLine(actionValue);
                            // The post-increment passes the same index the child was just loaded
                            // with, and only then advances count for the next secured child.
                            securityChecks.AppendLine(initializableAction.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", count++));
                        }
                    }
                    // The authorization call runs only after every child has loaded its activity,
                    // and the buffered checks are appended after it.
                    if (!first)
                    {
                        initializationCode.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                        initializationCode.Append(securityChecks);
                    }

                    // Runs after security, removing the combo item of any child whose condition
                    // text is non-empty and evaluates false at runtime.
                    foreach (ActionNode action in this.Children.OfType<ActionNode>())
                    {
                        if (!string.IsNullOrEmpty(action.GetConditionText()))
                        {
                            initializationCode.AppendLine("If not (" + action.GetConditionText() + ")");
                            initializationCode.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(" + "!'" + action.InternalName + "')");
                            initializationCode.AppendLine("EndIf");
                        }
                    }

                    return initializationCode.ToString();
                }
                return string.Empty;
            }
            else if (event_type == Event_Type.Start)
            {
                // Under Original outside a grid, Start sets the group's header caption and makes
                // every child button visible. UpdateVisibility then hides the group when none of
                // them stays visible. In all other cases Start emits an empty string.
                if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Original)
                {
                    StringBuilder visibilityInitializationCode = new StringBuilder();
                    if (!IsInsideParentType<GridColumnsNode>())
                    {
                        visibilityInitializationCode.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
                        foreach (var action in GetChildrenByType<ActionNode>())
                        {
                            visibilityInitializationCode.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }

                    return visibilityInitializationCode.ToString();
                }
                return string.Empty;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        #endregion

        // The class depends on the 1-based position of this group among its sibling action groups.
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(this.GetActionGroupPositionInGrid());
        }

        // For example, the second ActionGroupNode under the same parent yields 2. Siblings of
        // other node types do not count.
        private int GetActionGroupPositionInGrid()
        {
            return ((BaseDesignerNode)this.Parent)
                .GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        // Only ServerSideArchitecture emits code here. With a non-empty Caption such as Actions,
        // it adds an item with value !'' and text 'Actions', or, when
        // AddStartEndCaptionInComboActions is set, 'Actions' wrapped in
        // K2BSymbols.ComboActionStartCaption and K2BSymbols.ComboActionEndCaption.
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ServerSideArchitecture)
            {
                // El GX Combo debe quedar vacio antes de volver a cargarse
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

                if (!String.IsNullOrEmpty(this.Caption))
                {
                    if (FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '"
                                      + this.Caption + "' + K2BSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(" + "!''"
                                      + ", '" + this.Caption + "')");
                    }
                }
            }
        }

        // Region and Position are mutually exclusive, and both are hidden when the parent is not
        // an ActionsNode. Every other property stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    {
                        return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                    }
                case "Position":
                    {
                        return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                    }
                default:
                    return true;
            }
        }

        // Only reports warnings through ElementRelativePositionProperty and always returns true,
        // so validation never fails on this node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        // A GridColumnsNode or FreeStyleSectionNode ancestor requires initialization in Load.
        // Initialize checks the event it receives against this result.
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        // Under Original, visibility is read from the ActionGroupUC control. Otherwise the group
        // counts as visible when the combo holds at least one item.
        public string GetVisibilityCheckCondition()
        {
            if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Original)
                return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            else
                return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        // True when any child action has conditional visibility, and false for a group with no
        // ActionNode children.
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a =>  a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

        public string GetCaption()
        {
            return this.Caption;
        }

        // Casts every child, so enumerating the result throws if any child does not implement
        // IStandardGridActionGroupMember.
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }
    }
}

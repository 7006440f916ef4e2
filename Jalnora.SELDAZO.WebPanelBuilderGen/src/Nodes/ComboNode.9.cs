/*
 * Generates the code and markup for a combo-box action selector on a designed web panel. The
 * selector declares a combo variable, plus an action image variable when it sits in grid columns.
 * It emits web form or abstract layout markup, choosing the shape by whether its parent is a
 * GridColumnsNode. It writes event code that dispatches on the selected combo value to each child
 * ActionNode, and initialization code that fills the combo, runs security checks and removes items
 * whose conditions fail. WebPanelDesignerSettings.ExecuteComboActionOnClick decides whether an
 * action runs on the combo's own click event or on a separate image's event, and it is read
 * consistently by the markup, variable and method generators. Initialize must be called in Load
 * for nodes under grid columns or free-style sections and in Refresh otherwise, or it throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("Table_ComboActionContainer", "ActionControl", "Action", "Combo",
    /// "Event", "ClickEvent" and the NoSkip container) are the same ids passed to
    /// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId below, and each name
    /// template embeds {InternalName} so that every combo node gets distinct names.
    /// </summary>
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Default, "{InternalName}", true)]

    [VariableDef("Action", VariableVisibilityType_Enum.Default, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Default, "{InternalName}_Combo", false)]

    [MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Default, "&{InternalName}_Combo.Click", true)]
    [MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Default, "'E_{InternalName}'", true)]

    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    public class ComboNode : Nodes.NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// GetDefaultValue supplies this property's default from the settings'
        /// ComboSelectorCaption. A non-empty caption adds a placeholder item with an empty value to
        /// the combo, which changes GetMethod, AppendClearComboContentsCode and
        /// GetVisibilityCheckCondition.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Shown through msg() by the generated event code when the placeholder (empty) value is
        /// selected, which happens only if Caption is non-empty. Its default comes from the
        /// settings via GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Defaults to true; IsVisibleProperty shows it only when the parent is neither an
        /// ActionsNode nor a GridColumnsNode.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }


        /// <summary>
        /// IsVisibleProperty shows Region only for a combo under an ActionsNode that is not itself
        /// inside a BaseGridNode, the opposite case from Position.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [NodePropertyDefinition]
        [Description("Position")]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Its allowed values come from GetValues, and it is visible only for a combo under an
        /// ActionsNode inside a BaseGridNode.
        /// </summary>
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only "Position" has a value list. The layout object is looked up from the responsive
            // layout when the root form uses the KB2 generator and from the regular layout
            // otherwise, and each available actions region becomes an item whose value and text
            // are the same string.
            if (propertyName == "Position")
            {
                Common.LayoutObject lp = null;
                WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
                if (root.WebFormGenerator == WebFormGenerators_Enum.KB2)
                {
                    lp = Common.LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    lp = Common.LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                return lp.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Handles only the two string properties whose defaults come from the designer settings.
        /// Any other property name throws, so a new property using the default resolver needs a
        /// case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // The combo variable is always yielded. The second variable, with id "Action", is
            // yielded only in grid columns, where the action image must be a grid column variable
            // rather than an image control.
            var v = new Variable(variablesPart);
            v.Type = (eDBType)5;
            v.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(v, "Combo");

            if (Parent is GridColumnsNode)
            {
                v = new Variable(variablesPart);
                v.Type = (eDBType)7;
                yield return new FormVariable(v, "Action");
            }
        }

        /// <summary>
        /// Outside a grid, the method emits the combo variable followed, when needed, by an image
        /// control. Inside grid columns it emits one grid column for the combo and, when needed, a
        /// second column for the action variable.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> attributes;

            if (Parent is GridColumnsNode)
            {
                attributes = new Dictionary<string, object>();
                attributes["ColTitleExpression"] = string.Empty;
                attributes["ColAutoResize"] = false;
                attributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, attributes));

                // The action column is only needed when actions are not executed on the combo
                // click. In that mode the user picks an item and then clicks this column, which
                // fires the 'E_' event generated by GetMethod for id "Event".
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    attributes = new Dictionary<string, object>();
                    attributes["ColTitleExpression"] = string.Empty;
                    attributes["ColAutoResize"] = false;
                    attributes["eventGX"] = GetEventNameFromId("Event");
                    attributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    attributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, attributes));
                }
            }
            else
            {
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                // Same rule as in the grid branch: the image, bound to the "Event" event, appears
                // only when ExecuteComboActionOnClick is false.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    attributes = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip; the tooltip is
                    // still passed as its own argument to WebForm.Image either way.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        attributes.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action"
                                    , FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString()
                                    , GetEventNameFromId("Event")
                                    , FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, attributes));
                }
            }

            return sb.ToString();
        }

        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Chooses between grid column variables and a one-row table holding the combo and the
            // optional image, matching the split in GetWebForm.
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }

        }

        /// <summary>
        /// Builds a table with one row whose first cell holds the combo, rendered with the
        /// LanviRaEnhancedCombo control and no label. A second cell with the action image is added
        /// only when actions don't run on click.
        /// </summary>
        string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributes;

            attributes = new Dictionary<string, object>();
            attributes["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, attributes));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                attributes = new Dictionary<string, object>();
                attributes["eventGX"] = GetEventNameFromId("Event");
                attributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString()
                                                                    , attributes));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Emits the combo as a simple grid variable, plus the "Action" grid variable bound to the
        /// "Event" event when actions don't run on click.
        /// </summary>
        string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributes;

            attributes = new Dictionary<string, object>();
            attributes["ColAutoResize"] = false;
            attributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, string.Empty, null, null));
            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                attributes = new Dictionary<string, object>();
                attributes["ColTitleExpression"] = string.Empty;
                attributes["ColAutoResize"] = false;
                attributes["eventGX"] = GetEventNameFromId("Event");
                attributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                attributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, attributes));
            }

            return sb.ToString();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override string GetMethod(MethodDefAttribute method)
        {
            // Only the two MethodDef ids declared on this class are valid here; any other id
            // throws.
            if (!(method.InternalId == "Event") && !(method.InternalId == "ClickEvent"))
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }
            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
            // When the parent ActionsNode handles action invocation itself, this node writes no
            // event body and returns null.
            if ((this.Parent is ActionsNode) && ((ActionsNode) this.Parent).HandlesActionInvocation)
            {
                return null;
            }
            // Exactly one of the two events gets code. For example, with ExecuteComboActionOnClick
            // true, "ClickEvent" gives true != true, which is false, so code is generated, while
            // "Event" gives false != true and returns null.
            if ((method.InternalId == "ClickEvent") != settings.ExecuteComboActionOnClick)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // With no ActionNode children the result is an empty string rather than null, so the
            // event still exists but has an empty body.
            if (!GetChildrenByType<ActionNode>().Any())
            {
                return sb.ToString();
            }
            sb.AppendLine(@"Do Case");
            // With a caption, the empty value belongs to the placeholder item, so selecting it
            // shows PleaseSelectItemMessage instead of running an action.
            if (!string.IsNullOrEmpty(Caption))
            {
                sb.AppendLine(@"Case &" + GetVariableNameFromId("Combo") + @" = !''");
                sb.AppendLine(@"msg(!'" + PleaseSelectItemMessage + @"')");
            }
            // One Case per child action, matching on the same internal name that Initialize uses
            // as the item value, with the action's own main method content as the body.
            foreach (var action in GetChildrenByType<ActionNode>())
            {
                sb.AppendLine(@"Case &" + GetVariableNameFromId("Combo") + @" = !'" + action.InternalName + @"'");
                sb.AppendLine((action as Nodes.BaseStandaloneAction).GenerateMainMethodContentForAction());
            }
            sb.AppendLine(@"EndCase");
            // Clears the selection after dispatch, returning the combo to its empty value.
            sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".SetEmpty()");
            return sb.ToString();
        }

        /// <summary>
        /// No parameters are generated for either event, and KeepUserParameters below returns
        /// false.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the enclosing BaseGridNode when the combo sits directly in grid columns, when
        /// its parent is a ComboNode placed in grid columns, or when it lies inside a
        /// FreeStyleSection ancestor. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                var section = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (section != null)
                    return section.GetParent<BaseGridNode>();

                return null;
            }
        }

        /// <summary>
        /// For each child action that yields security SDT load code, appends an If block that
        /// removes that action's item from the combo when activity list item afterIndex is not
        /// authorized. Actions with null load code consume no index. For example, with beforeIndex
        /// 3 and two actions that produce load code, items 3 and 4 are checked, afterIndex becomes
        /// 5 and the method returns true.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbCheck = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string activitySDT = (action as Nodes.BaseStandaloneAction).GenerateSecuritySDTLoadCode(tabs);
                if (activitySDT != null)
                {
                    sb.Append(activitySDT);
                    sbCheck.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    sbCheck.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
                    sbCheck.AppendFormat("\r\n{0}EndIf", tabs);
                    afterIndex = afterIndex + 1;
                }
                
            }
            loadSDT = sb.ToString();
            checkPermission = sbCheck.ToString();
            return (afterIndex != beforeIndex);
        }

        /// <summary>
        /// Only Load and Refresh generate code, CheckSecurity yields an empty string, and any other
        /// event type throws.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if ((event_type == Event_Type.Refresh) || (event_type == Event_Type.Load))
            {
                // The event must match IsInitializedInLoadEvent: nodes under grid columns or
                // free-style sections must be initialized in Load, and all others in Refresh. A
                // mismatch throws.
                if ((event_type == Event_Type.Refresh) && IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                if ((event_type == Event_Type.Load) && !IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

                // An ActionsNode parent that handles initialization, or an ActionsNode placed
                // inside a grid, produces the combo's contents itself, so nothing is emitted here.
                if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).HandlesActionInitialization)
                    return string.Empty;
                if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                    return string.Empty;

                StringBuilder sb = new StringBuilder();
                // In grid columns the "Action" variable is loaded from the configured selector
                // image name during Load.
                if ((event_type == Event_Type.Load) && (this.Parent is GridColumnsNode))
                    sb.AppendFormat (@"
{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"),
                 this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model),
                                                  tabs);
                // Clears the combo and re-adds the optional placeholder before the action items,
                // so repeated Refresh runs don't duplicate items.
                AppendClearComboContentsCode(tabs, sb);

                // Every child is iterated as an ActionNode, so all children must be of that type.
                // Each item's value is the action's internal name and its text is its caption.
                foreach (ActionNode action in Children)
                    sb.AppendFormat(@"
{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);

                // Each child's Initialize is called with the "LoadSDT" part first, and only
                // children returning code take an activity list index. For example, if children A,
                // B and C return empty, code and code, then B uses index 1, C uses index 2 and A
                // gets no CheckSecurity call.
                bool first = true;
                int index1 = 1;
                StringBuilder sbCheckSecurityCalls = new StringBuilder();
                foreach (IInitialize node in Children)
                {
                    string s = node.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index1);
                    if (!string.IsNullOrEmpty(s))
                    {
                        // The activity list variable is created once, just before the first piece
                        // of load code, and only if some child needs security.
                        if (first)
                        {
                            first = false;
                            sb.AppendFormat(@"
{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(s);
                        sbCheckSecurityCalls.Append(node.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index1++));
                    }
                }
                // The authorization call runs after all items are loaded and before the per-item
                // checks, so the checks read authorization results.
                if (!first)
                {
                    sb.AppendFormat(@"
{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(sbCheckSecurityCalls);
                }

                // Runs after the security removals. Each action with non-empty condition data has
                // its item removed when the condition is false.
                foreach (ActionNode action in Children)
                {
                    if (((ActionNode)action).Condition != null && !string.IsNullOrEmpty(((ActionNode)action).Condition.Data))
                    {
                        sb.AppendFormat(@"
{1}If not ({0})", ((ActionNode)action).Condition.Data, tabs);
                        sb.AppendFormat(@"
	{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
                        sb.AppendFormat(@"
{0}EndIf", tabs);
                    }
                }            

                return sb.ToString();
            }
            else if (event_type == Event_Type.CheckSecurity)
            {
                return string.Empty;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
            }
        }

        /// <summary>
        /// Always clears the combo. When Caption is non-empty, it adds a placeholder with an empty
        /// value whose text is the caption, optionally wrapped in the start and end caption symbols
        /// from the settings. The caption is placed inside single quotes as it stands.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine();
            sb.AppendLine(tabs + @"&" + GetVariableNameFromId("Combo") + @".Clear()");
            if (!string.IsNullOrEmpty(Caption))
            {
                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    sb.AppendLine(tabs + @"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                else
                    sb.AppendLine(tabs + @"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', '" + Caption + "')");
            }
        }

        /// <summary>
        /// Sets the combo's ColumnClass to rowClass, or to an empty string when rowClass is null or
        /// empty.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """"");
            else
                sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".ColumnClass = """ + rowClass + @"""");
        }

        /// <summary>
        /// Region and Position are never visible together: under an ActionsNode, Region shows
        /// outside a grid and Position inside one. Any other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return (Parent is ActionsNode) && !(Parent.Parent is BaseGridNode);
                case "Position":
                    return (Parent is ActionsNode) && (Parent.Parent is BaseGridNode);
                case "NoSkip":
                    return !(Parent is ActionsNode) && !(Parent is GridColumnsNode);
                default:
                    return true;
            }
        }

        /// <summary>
        /// True when any ancestor is a GridColumnsNode or a FreeStyleSectionNode. Initialize uses
        /// it to require the Load event.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }


        /// <summary>
        /// The placeholder counts as an item, so with a caption at least two items are needed. For
        /// a combo named X_Combo with a caption, this returns "&amp;X_Combo.Count &gt; 1"; without
        /// a caption it returns "&amp;X_Combo.Count &gt; 0".
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            return "&" + GetVariableNameFromId("Combo") + ".Count > " + (string.IsNullOrEmpty(Caption) ? "0" : "1");
        }

        /// <summary>
        /// True if any child action has conditional visibility, since Initialize may then remove
        /// items at run time.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        /// <summary>
        /// Returns a fixed help page id, the same for every combo node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

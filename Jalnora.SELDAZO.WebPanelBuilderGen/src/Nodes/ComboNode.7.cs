/*
 * Defines the designer node for a dropdown that lets the user pick one of its child actions on a
 * web panel, and generates that dropdown's variables, form markup, event code, initialization code
 * and security checks. Most outputs branch on two things: whether the parent is a GridColumnsNode
 * (the combo becomes a grid column) and whether the ExecuteComboActionOnClick setting is on
 * (selection alone runs the action, or a separate action image must be clicked). Initialize fills
 * the combo with one item per child action and then removes items that fail permission or
 * condition checks. GetMethod dispatches on the selected item's value, which is the child's
 * InternalName, so both must use the same item values.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Entities;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The ids declared here ('Combo', 'Action', 'Event', 'ClickEvent', 'ActionControl' and the two
    /// table containers) are the ones the methods below resolve through GetVariableNameFromId,
    /// GetEventNameFromId and GetControlNameFromId.
    /// </summary>
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo")]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [ControlDef("ActionControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties

        /// <summary>
        /// A non-empty Caption adds a placeholder item whose value is empty, adds an
        /// empty-selection branch in GetMethod, and raises the visibility threshold to Count &gt;
        /// 1. Its default comes from ComboSelectorCaption in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Used only by GetMethod, and only when Caption is non-empty, as the message shown when
        /// the empty placeholder value is still selected.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is neither an ActionsNode nor a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }

        }

        #region Layout Category

        /// <summary>
        /// Hides the base Region member. It is shown only under an ActionsNode whose own parent is
        /// not a grid, which is exactly the case where Position is hidden.
        /// </summary>
        [Description("Position"), Category("Layout"), NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public new Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only under an ActionsNode that sits in a BaseGridNode. Its choices come from
        /// GetValues.
        /// </summary>
        [Category("Layout"), NodePropertyDefinition]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// The choices are read from the root's layout object: the classic LayoutObject when the
        /// root uses the Traditional generator, otherwise the ResponsiveLayoutObject. Each
        /// available region string becomes a ValuesItem whose value and text are the same. Any
        /// other property gets an empty list, and the root element must be a WebFormNode or the
        /// cast throws.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                if (((WebFormNode)(FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.Traditional)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)FormDesignerPart.RootElement).LayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(((WebFormNode)FormDesignerPart.RootElement).ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        #endregion

        #endregion

        #region IBaseDesignerNode implementation

        /// <summary>
        /// Supplies the settings-based defaults for the two text properties. Any other name throws
        /// instead of returning false, so a new property routed here needs its own case.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region IVariablesGenerator implementation

        /// <summary>
        /// A lazy iterator, so the variables are only built when the caller enumerates them. The
        /// combo is always a VARCHAR, because it holds the chosen action's InternalName. The bitmap
        /// 'Action' variable is produced only in a grid, where the action image is a column bound
        /// to a variable rather than a standalone image control.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable comboVariable = new Variable(variablesPart) { Type = eDBType.VARCHAR };
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");

            if (this.Parent is GridColumnsNode)
            {
                yield return new FormVariable(new Variable(variablesPart)
                    {
                        Type = eDBType.BITMAP
                    }, "Action");
            }
        }

        #endregion

        #region IWebFormGenerator implementation
        /// <summary>
        /// In a grid, the combo is a title-less column of width ComboSelectorWidth. Unless the
        /// action runs on click, a second image column bound to the 'Action' variable follows it.
        /// Outside a grid, the combo is a plain variable, optionally followed by an image control.
        /// In both layouts the image raises the 'Event' event, whose body GetMethod generates.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder html = new StringBuilder();
            Dictionary<string, object> properties;
            Dictionary<string, object> flexImageProperties;
            if (this.Parent is GridColumnsNode)
            {
                properties = new Dictionary<string, object>
                        {
                            {"ColTitleExpression", String.Empty},
                            {"ColAutoResize", false},
                            {"ColWidth",
                                FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth
                            }
                        };

                html.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"),
                    "", "", true, null, properties));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    flexImageProperties = new Dictionary<string, object>
                            {
                                {"ColTitleExpression", String.Empty},
                                {"ColAutoResize", false}
                            };

                    // eventGX wires the image column's click to the 'Event' method, which is the
                    // one that gets a body when ExecuteComboActionOnClick is off.
                    flexImageProperties["eventGX"] = GetEventNameFromId("Event");
                    flexImageProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    flexImageProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                    html.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null,
                       string.Empty, true, null, flexImageProperties));
                }
            }
            else
            {
                html.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    flexImageProperties = new Dictionary<string, object>();

                    string tooltip = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    // The alt attribute is added only for a non-empty tooltip, while the tooltip
                    // argument itself is always passed.
                    if (!string.IsNullOrEmpty(tooltip))
                        flexImageProperties.Add("alt", tooltip);

                    html.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), tooltip, flexImageProperties));
                }
            }
            return html.ToString();
        }
        #endregion

        #region IAbstractWebFormGenerator implementation
        /// <summary>
        /// Makes the same grid versus non-grid split as GetWebForm, but builds the abstract layout
        /// form through WebLayoutHelper.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
            else
                return GetAbstractWebFormOutsideGrid();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds a one-row table named by the 'Table_ComboActionContainer' id. The first cell
        /// holds the combo with no label. A second cell holds the action image only when selection
        /// does not run the action by itself.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> properties;

            properties = new Dictionary<string, object>
                            {
                                {"labelPosition", "None"}
                            };

            StringBuilder html = new StringBuilder();
            html.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            html.Append(WebLayoutHelper.BeginTableRow());
            html.Append(WebLayoutHelper.BeginTableCell());

            html.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties));

            html.Append(WebLayoutHelper.EndTableCell());

            if (!settings.ExecuteComboActionOnClick)
            {
                // A fresh dictionary is used so that the combo's labelPosition entry is not passed
                // on to the image.
                properties = new Dictionary<string, object>();

                properties["eventGX"] = GetEventNameFromId("Event");
                properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                html.Append(WebLayoutHelper.BeginTableCell());
                html.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), properties));
                html.Append(WebLayoutHelper.EndTableCell());
            }
            html.Append(WebLayoutHelper.EndTableRow());
            html.Append(WebLayoutHelper.EndTable());

            return html.ToString();
        }

        /// <summary>
        /// The grid form has no table wrapper: the combo and the optional image are two consecutive
        /// grid columns, and the image column carries the same title, width and event keys as in
        /// GetWebForm.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder html = new StringBuilder();

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            html.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));

            if (!settings.ExecuteComboActionOnClick)
            {

                Dictionary<string, object> flexImageProperties = new Dictionary<string, object>
                            {
                                {"ColTitleExpression", String.Empty},
                                {"ColAutoResize", false}
                            };

                flexImageProperties["eventGX"] = GetEventNameFromId("Event");
                flexImageProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                flexImageProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                html.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, flexImageProperties));
            }

            return html.ToString();
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Only the 'Event' and 'ClickEvent' ids are accepted. Null means no body: that happens
        /// when the parent ActionsNode handles invocation itself, and for whichever of the two
        /// events does not match the ExecuteComboActionOnClick setting. With no child actions the
        /// body is an empty string. Example with Caption set and children A and B: Do Case, Case
        /// &amp;combo = !'', msg(!'message'), Case &amp;combo = !'A', A's content, Case &amp;combo
        /// = !'B', B's content, EndCase, &amp;combo.SetEmpty().
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = method.InternalId;

            if (methodId != "Event" && methodId != "ClickEvent")
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));

            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                return null;

            // The click event runs the action only when the combo executes it on selection; otherwise the action image does.
            if (method.InternalId == "ClickEvent")
            {
                if (!settings.ExecuteComboActionOnClick)
                    return null;
            }
            else if (settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            StringBuilder result = new StringBuilder();

            if (!this.GetChildrenByType<ActionNode>().Any())
                return result.ToString();

            // The empty-value case comes first. Without a caption there is no placeholder, so an
            // empty value simply matches no case and nothing runs.
            result.AppendLine("Do Case");

            if (!string.IsNullOrEmpty(this.Caption))
            {
                result.AppendLine(string.Concat("Case &", this.GetVariableNameFromId("Combo"), " = !''"));
                result.AppendLine(string.Concat("msg(!'", this.PleaseSelectItemMessage, "')"));
            }

            var childrenToAssociate = this.GetChildrenByType<ActionNode>();
            foreach (ActionNode childNode in childrenToAssociate)
            {
                result.AppendLine(string.Concat("Case &", this.GetVariableNameFromId("Combo"), " = !'", childNode.InternalName, "'"));
                result.AppendLine(childNode.GenerateMainMethodContentForAction());
            }
            result.AppendLine("EndCase");
            // The combo is reset after dispatch. When a caption placeholder exists, this leaves
            // the combo on that placeholder's empty value.
            result.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".SetEmpty()"));
            
            return result.ToString();
        }

        /// <summary>
        /// No parameters are generated for either event, and user-entered parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// The container name returned here is the NoSkip table, which is separate from the layout
        /// table built in GetAbstractWebFormOutsideGrid.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the enclosing grid in three cases: when the combo is directly a grid column,
        /// when it is nested in another combo that is a grid column, or when it sits inside a
        /// FreeStyleSection, in which case the grid is searched from that section. Otherwise it
        /// returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                FreeStyleSectionNode freeStyleSectionParent = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSectionParent != null)
                    return freeStyleSectionParent.GetParent<BaseGridNode>();
                else
                    return null;
            }
        }

        /// <summary>
        /// Numbering continues from the caller's beforeIndex, and afterIndex advances once per
        /// child that produced load code. Example: with beforeIndex 3 and two producing children,
        /// the checks read Item(3) and Item(4), afterIndex becomes 5, and the method returns true.
        /// If no child produced load code, both outputs are empty and the method returns false.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTBody = new StringBuilder();
            StringBuilder checkPermissionBody = new StringBuilder();

            afterIndex = beforeIndex;

            foreach (var child in this.GetChildrenByType<ActionNode>())
            {
                string childGenerated = child.GenerateSecuritySDTLoadCode(tabs);
                
                if(childGenerated != null)
                {
                    loadSDTBody.Append(childGenerated);

                    checkPermissionBody.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    // If the child's activity is not authorized, its item is removed by
                    // InternalName, which is the same value that Initialize used when adding it.
                    checkPermissionBody.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), child.InternalName, tabs);
                    checkPermissionBody.AppendFormat("\r\n{0}EndIf", tabs);

                    afterIndex++;
                }
            }

            loadSDT = loadSDTBody.ToString();
            checkPermission = checkPermissionBody.ToString();

            return afterIndex == beforeIndex ? false : true;
        }

        /// <summary>
        /// Start yields nothing and any other event type throws. A combo inside a grid column or a
        /// free-style section must be initialized from Load, and any other combo from Refresh.
        /// Calling the wrong one throws, so this method only produces code from the matching event.
        /// </summary>
        public String Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            switch (event_type)
            {
                case Event_Type.Load:
                case Event_Type.Refresh:
                    if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                        throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                    if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                        throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

                    // In these two cases no code is generated here: when the parent ActionsNode
                    // takes over initialization, or when the ActionsNode belongs to a grid.
                    if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                    {
                        return string.Empty;
                    }
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    {
                        return string.Empty;
                    }
                    StringBuilder sb = new StringBuilder();

                    // The grid's action bitmap is loaded only on Load, from the configured
                    // ComboSelectorImage.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                        sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model), tabs);

                    // The combo is emptied and the optional placeholder is added before the items,
                    // so each run rebuilds the list rather than adding to what is already there.
                    AppendClearComboContentsCode(tabs, sb);
                    // The loop variable casts every child to ActionNode, so a child of any other
                    // type throws here. Item values are InternalName and item texts are Caption.
                    foreach (ActionNode childNode in this.Children)
                        sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), childNode.InternalName, childNode.Caption, tabs);

                    #region Generar el código para el chequeo de seguridad inicial
                    // Each child is first asked for its "LoadSDT" code. Only when that code is
                    // non-empty is the child asked again for "CheckSecurity" with the same
                    // counter, which then advances. Example: if the second of three children
                    // returns nothing, the first child uses 1 and the third uses 2, so the check
                    // indices match the load order.
                    bool isFirstCheckAppended = true;
                    int counter = 1;
                    StringBuilder sbPermissionCheck = new StringBuilder();
                    foreach (IInitialize child in this.Children)
                    {
                        string childInitialize = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", counter);
                        if (!string.IsNullOrEmpty(childInitialize))
                        {

                            if (isFirstCheckAppended)
                            {
                                isFirstCheckAppended = false;
                                // The activity list is created only once, right before the first
                                // child's load code, and only if some child produces any.
                                sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                            }

                            sb.Append(childInitialize);

                            sbPermissionCheck.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", counter++));
                        }
                    }
                    // Permission checks are appended only after
                    // SELDAZOIsAuthorizedActivityList.Call, so that IsAuthorized has been filled
                    // when they run.
                    if (!isFirstCheckAppended)
                    {
                        sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        sb.Append(sbPermissionCheck);
                    }
                    #endregion

                    //Hide actions with condition
                    foreach (ActionNode childNode in this.Children)
                    {
                        // Condition removals run after the permission removals. A child with no
                        // condition, or with empty condition text, always keeps its item.
                        if(childNode.Condition != null && !string.IsNullOrEmpty(childNode.Condition.Data))
                        {
                            sb.AppendFormat("\r\n{1}If not ({0})", childNode.Condition.Data, tabs);
                            {
                                sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), childNode.InternalName, tabs);
                                sb.AppendFormat("\r\n{0}EndIf", tabs);
                            }
                        }
                    }

                    return sb.ToString();
                case Event_Type.Start:
                    return string.Empty;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
            }
        }


        /// <summary>
        /// Always clears the combo. With a caption, it then adds a placeholder whose value is
        /// empty, so GetMethod's !'' case and the Count &gt; 1 visibility test both rely on it. The
        /// AddStartEndCaptionInComboActions setting wraps the caption text between the two symbols.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".Clear()"));

            if (string.IsNullOrEmpty(this.Caption))
                return;

            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '", this.Caption, "' + SELDAZOSymbols.ComboActionEndCaption)"));
            else
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".AddItem(!'', '", this.Caption, "')"));
        }

        /// <summary>
        /// An empty rowClass still writes ColumnClass as an empty string, so any earlier class on
        /// the column is cleared.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (!String.IsNullOrEmpty(rowClass))
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".ColumnClass = \"", rowClass, "\""));
            else
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Combo"), ".ColumnClass = \"\""));
        }

        /// <summary>
        /// Under an ActionsNode, exactly one of Position and Region is shown, depending on whether
        /// the ActionsNode is inside a BaseGridNode. Elsewhere both are hidden, and every property
        /// not listed here is shown.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    if (this.Parent is ActionsNode)
                        return this.Parent.Parent is BaseGridNode;
                    else
                        return false;
                case "NoSkip":
                    return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
                case "Region":
                    if (this.Parent is ActionsNode)
                        return !(this.Parent.Parent is BaseGridNode);
                    else
                        return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Decides the Load versus Refresh rule enforced by Initialize.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        public string GetVisibilityCheckCondition()
        {
            // The combo counts as visible while any action items remain after the permission and
            // condition removals; the caption placeholder item is not counted.
            return string.Concat("&", this.GetVariableNameFromId("Combo"), string.IsNullOrEmpty(this.Caption) ? ".Count > 0" : ".Count > 1");
        }

        /// <summary>
        /// Is false when the combo has no child actions.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

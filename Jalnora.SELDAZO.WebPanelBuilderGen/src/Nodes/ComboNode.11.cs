/*
 * Generates a combo-box action selector whose child ActionNode items are offered as combo entries,
 * producing its variables, web form markup, abstract layout, event code and initialization code
 * for the panel generator. GetVariables declares a VARCHAR combo variable and, inside grid
 * columns, a BITMAP action variable. GetWebForm and GetAbstractWebForm emit the combo plus an
 * image button, and the button is left out when the ExecuteComboActionOnClick setting is on. That
 * setting also decides which of the two event methods GetMethod fills with a Do Case on the combo
 * value. Initialize fills the combo at Load or Refresh, then strips items by security and by
 * condition. The parent node (GridColumnsNode, ActionsNode, free-style section) selects the
 * variant each method emits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here (Combo, Action, Event, ClickEvent, ActionControl and the two table
    /// containers) are the keys that the methods below pass to GetVariableNameFromId,
    /// GetEventNameFromId and GetControlNameFromId. Each id carries a name pattern built around
    /// {InternalName}.
    /// </summary>
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ClickEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Public, "{InternalName}_Combo", false)]
    [ControlDef("ActionControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator,
        IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        #region Constructors
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart) { }
        #endregion

        #region Properties
        /// <summary>
        /// When non-empty, the caption becomes a placeholder item with empty value, added by
        /// AppendClearComboContentsCode, and it makes GetMethod emit a case for that empty value.
        /// Its default comes from GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Emitted inside msg() when the combo still holds the empty placeholder value, so it only
        /// reaches generated code when Caption is non-empty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property when the parent is an ActionsNode or a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Shown only when the parent is an ActionsNode that is not inside a BaseGridNode, which
        /// makes it the mirror case of Position.
        /// </summary>
        [Description("Position")]
        [NodePropertyDefinition]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only for an ActionsNode inside a BaseGridNode; the allowed strings come from
        /// GetValues.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }
        #endregion

        /// <summary>
        /// Only Position has a value list; every other property name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode rootElement = this.FormDesignerPart.RootElement as WebFormNode;
                // The responsive layout object is read for the WebFormGenerators_Enum.GeneXus
                // generator, and the classic layout object for any other generator. Both are
                // looked up through LayoutObjectCache by entity key.
                if (rootElement.WebFormGenerator == WebFormGenerators_Enum.GeneXus)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region string serves as both the stored value and the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            else
            {
                return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// This never returns false. Caption and PleaseSelectItemMessage are taken from the
        /// designer settings and return true, and any other name throws with the node path in the
        /// message.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption": value = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorCaption; return true;
                case "PleaseSelectItemMessage": value = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().PleaseSelectItemMessage; return true;
                default: throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// A lazy iterator. The combo variable is always produced, while the Action bitmap variable
        /// is produced only under a GridColumnsNode, whatever the ExecuteComboActionOnClick setting
        /// is.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable variable = new Variable(variablesPart);
            variable.Type = eDBType.VARCHAR;
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            // Only grid placement needs a per-row bitmap variable; outside grids the action button
            // is an image control instead.
            if (this.Parent is GridColumnsNode)
            {
                variable = new Variable(variablesPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
            yield break;
        }
        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Output depends on two things: whether the node sits in grid columns, and whether a
        /// separate action button is needed, which is the case when ExecuteComboActionOnClick is
        /// false.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // In a grid, the combo becomes a column with an empty title, no auto-resize and the
            // configured ComboSelectorWidth.
            if (this.Parent is GridColumnsNode)
            {
                string varName = this.GetVariableNameFromId("Combo");
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(varName, "", "", true, null, properties));

                // The action column is wired to the Event method through eventGX, so clicking the
                // bitmap runs the dispatch that GetMethod generates for Event.
                if (!this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    varName = this.GetVariableNameFromId("Action");
                    properties = new Dictionary<string, object>();
                    properties["ColTitleExpression"] = string.Empty;
                    properties["ColAutoResize"] = false;
                    properties["eventGX"] = this.GetEventNameFromId("Event");
                    properties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    properties["title"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(varName, null, string.Empty, true, null, properties));
                }
            }
            else
            {
                // Outside a grid, the combo is a plain variable, followed by an image control that
                // fires the Event method.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

                if (!this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                    // An alt attribute is added only for a non-empty tooltip; the tooltip is still
                    // passed as its own argument either way.
                    if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        imageProperties.Add("alt", this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                        this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
                        this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip,
                        imageProperties));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same grid/non-grid split as GetWebForm, but emits abstract layout markup
        /// through WebLayoutHelper.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }
        }

        /// <summary>
        /// Builds a one-row table, named by the Table_ComboActionContainer id, whose first cell
        /// holds the combo with its label hidden. A second cell holds the action image only when
        /// ExecuteComboActionOnClick is false. Here the local named properties holds the settings
        /// object, not a property dictionary.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();
            Settings.WebPanelDesignerSettings properties = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            Dictionary<string, object> variablecomboProperties = new Dictionary<string, object>();
            variablecomboProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variablecomboProperties));

            sb.Append(WebLayoutHelper.EndTableCell());

            if (!properties.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["eventGX"] = this.GetEventNameFromId("Event");
                imageProperties["title"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                    this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImage.ToString(), imageProperties));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Emits grid column variables instead of a table. The action column, with its event, title
        /// and width, is appended only when the click setting is off.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            string varName = GetVariableNameFromId("Combo");
            sb.Append(WebLayoutHelper.SimpleGridVariable(varName, null, "", null, null));

            if (!this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["eventGX"] = GetEventNameFromId("Event");
                properties["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageWidth;
                properties["title"] = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                varName = GetVariableNameFromId("Action");
                sb.Append(WebLayoutHelper.SimpleGridVariable(varName, null, null, null, properties));
            }

            return sb.ToString();
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Only the ClickEvent and Event ids are handled, and any other id throws. At most one of
        /// the two ever receives code: with ExecuteComboActionOnClick true, Event returns null at
        /// the third check and ClickEvent goes on; with it false, ClickEvent returns null.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodId = (string)method.InternalId;
            if (methodId == "ClickEvent" || methodId == "Event")
            {
                Settings.WebPanelDesignerSettings properties = Settings.WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

                // When the parent ActionsNode handles action invocation, both methods yield null.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                {
                    return null;
                }

                if (methodId == "ClickEvent" && !properties.ExecuteComboActionOnClick)
                {
                    return null;
                }

                if (methodId != "ClickEvent" && properties.ExecuteComboActionOnClick)
                {
                    return null;
                }

                StringBuilder sb = new StringBuilder();

                // With no ActionNode children, the result is an empty string rather than null. For
                // children A and B with a caption, the output is Do Case, then Case &var = !''
                // with the message, then Case &var = !'A' with A's code, then the same for B, then
                // EndCase.
                if (GetChildrenByType<ActionNode>().Count() > 0)
                {
                    sb.Append("Do Case");

                    // The empty-value case matches the placeholder item added when Caption is set,
                    // so choosing the placeholder shows PleaseSelectItemMessage instead of running
                    // an action.
                    if (!string.IsNullOrEmpty(this.Caption))
                    {
                        sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
                        sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
                    }

                    foreach (ActionNode comboOption in GetChildrenByType<ActionNode>())
                    {
                        sb.AppendLine();
                        // Case values are the actions' internal names, which are the same values
                        // Initialize passes to AddItem.
                        sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), comboOption.InternalName);
                        sb.AppendLine();
                        sb.Append(comboOption.GenerateMainMethodContentForAction());
                    }
                    sb.Append("\r\nEndCase");
                }

                return sb.ToString();
            }
            else
            {
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }
        }

        /// <summary>
        /// Methods generated by this node take no parameters, and user-entered parameters are not
        /// kept.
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
        /// Names the NoSkip container table through the Table_ComboActionNoSkipContainer control
        /// id.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the enclosing BaseGridNode when the combo lives in grid columns, directly or
        /// nested in a ComboNode that does. Otherwise it returns the grid that owns an ancestor
        /// FreeStyleSection, and null when neither placement applies.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode>();
                }

                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection != null)
                {
                    return freeStyleSection.GetParent<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode>();
                }
                return null;
            }
        }

        /// <summary>
        /// For each child action that yields security load code, the load text is appended, along
        /// with a check that removes that action's item from the combo when ActivityList item
        /// afterIndex is not authorized. For example, beforeIndex 3 with two secured actions uses
        /// items 3 and 4, ends with afterIndex 5 and returns true. When no action is secured, the
        /// method returns false.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSDTBuilder = new StringBuilder();
            StringBuilder checkPermissionBuilder = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string fileName = action.GenerateSecuritySDTLoadCode(tabs);
                if (fileName != null)
                {
                    loadSDTBuilder.Append(fileName);
                    checkPermissionBuilder.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    checkPermissionBuilder.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
                    checkPermissionBuilder.AppendFormat("\r\n{0}EndIf", tabs);
                    afterIndex++;
                }
            }

            loadSDT = loadSDTBuilder.ToString();
            checkPermission = checkPermissionBuilder.ToString();
            return (afterIndex != beforeIndex);
        }

        /// <summary>
        /// Code is produced only for Refresh and Load, LocalVariableGeneration yields an empty
        /// string, and any other event type throws.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // A combo inside grid columns or a free-style section must be filled in Load, and
                // any other combo in Refresh. A request for the wrong event throws, naming the
                // caption.
                if (event_type == Event_Type.Refresh)
                {
                    if (IsInitializedInLoadEvent())
                    {
                        throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));
                    }
                }
                else
                {
                    if (!IsInitializedInLoadEvent())
                    {
                        throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
                    }
                }

                // Either an ActionsNode that handles initialization or an ActionsNode inside a
                // grid takes over filling, so nothing is emitted here.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }

                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();

                // Only grid combos loaded in Load set the per-row Action bitmap, using the name of
                // the configured selector image.
                if ((event_type == Event_Type.Load) && (this.Parent is GridColumnsNode))
                {
                    // SET: &Action = ...image
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"),
                        FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
                }

                // Clearing first keeps repeated runs from duplicating items.
                AppendClearComboContentsCode(tabs, sb);

                // Each child adds one item, using its internal name as the value and its caption
                // as the text.
                foreach (ActionNode comboOption in this.Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), comboOption.InternalName, comboOption.Caption, tabs);
                }

                // Each child is called twice with the same index: once with partId LoadSDT and
                // once with CheckSecurity. itemIndex advances only for children that returned load
                // code, so indexes stay contiguous. For example, children A (secured), B (none)
                // and C (secured) get 1 and 2.
                bool processingSecurityCode = true;
                int itemIndex = 1;
                StringBuilder securityCode = new StringBuilder();

                foreach (IInitialize initializer in this.Children)
                {
                    string code = initializer.Initialize(tabs, Event_Type.Refresh, "LoadSDT", itemIndex);
                    if (!string.IsNullOrEmpty(code))
                    {
                        // The activity list is created once, just before the first non-empty load
                        // code.
                        if (processingSecurityCode)
                        {
                            processingSecurityCode = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        }

                        sb.Append(code);
                        securityCode.Append(initializer.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", itemIndex++));
                    }
                }

                // The authorization call and the collected checks are emitted only if at least one
                // child contributed load code.
                if (!processingSecurityCode)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(securityCode);
                }

                // Condition removals run after the security removals, and only for children with
                // non-empty condition data.
                foreach (ActionNode comboOption in this.Children)
                {
                    if (comboOption.Condition != null && !string.IsNullOrEmpty(comboOption.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", comboOption.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), comboOption.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }
                return sb.ToString();
            }
            else if (event_type == Event_Type.LocalVariableGeneration)
            {
                return string.Empty;
            }
            else
            {
                throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, Description));
            }
        }

        /// <summary>
        /// After Clear, this adds the empty-valued placeholder only when Caption is set. The
        /// caption is wrapped in the start and end symbols when AddStartEndCaptionInComboActions is
        /// on, and it is inserted between quotes exactly as entered.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("\r\n" + tabs + "&" + GetVariableNameFromId("Combo") + ".Clear()");
            if (!string.IsNullOrEmpty(Caption))
            {
                if (FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
                }
            }
        }

        /// <summary>
        /// An empty or null rowClass writes an empty ColumnClass, and any other value is written as
        /// the class.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }

        #region INodeIsVisibleProperty members

        /// <summary>
        /// Region and Position are mutually exclusive under an ActionsNode, depending on whether a
        /// grid encloses it. NoSkip shows only outside ActionsNode and GridColumnsNode, and every
        /// other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return this.Parent is ActionsNode ? !(this.Parent.Parent is BaseGridNode) : false;

                case "Position":
                    return this.Parent is ActionsNode ? this.Parent.Parent is BaseGridNode : false;

                case "NoSkip":
                    return this.Parent is ActionsNode ? false : !(this.Parent is GridColumnsNode);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// This is the placement rule used by Initialize: an enclosing grid columns node or
        /// free-style section requires Load.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Produces condition text that is true when the combo holds at least one item after
        /// Initialize's removals.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// True when any child action has conditional visibility.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

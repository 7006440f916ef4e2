/*
 * Turns a combo-box action selector in the web panel designer into generated form variables,
 * web-form markup, event code, initialization code and security code. Behaviour depends on the
 * parent: a GridColumnsNode places the combo as a grid column, and an ActionsNode may take over
 * initialization or invocation. The ExecuteComboActionOnClick setting decides whether the chosen
 * action runs from the combo's own click event or from a separate image action. Child ActionNodes
 * supply the items: their InternalName is the item value and their Caption is the text. Initialize
 * fills the combo, and GetMethod dispatches on the selected value, so the two must agree on those
 * values.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using System.Collections.Generic;
using Jalnora.Common.Collections;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using SELDAZO.Packages.Editors.UI.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.Genexus.Common.CustomTypes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids used below through GetVariableNameFromId, GetControlNameFromId and
    /// GetEventNameFromId ("Combo", "Action", "ActionControl", "Event", the two table containers)
    /// refer to the named definitions declared in these attributes.
    /// </summary>
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDefAttribute("ClickEvent", MethodType_Enum.Simple, MethodVisibilityType_Enum.Public, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Public, "{InternalName}_Combo", false)]
    [ControlDef("ActionControl", ControlType_Enum.Simple, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Simple, ControlVisibilityType_Enum.Public, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Simple, ControlVisibilityType_Enum.Public, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Simple, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="formDesignerPart">Form designer part.</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        /// <summary>
        /// An empty caption means the combo gets no placeholder item; AppendClearComboContentsCode,
        /// GetMethod and GetVisibilityCheckCondition all branch on this. GetDefaultValue supplies
        /// the default from the designer settings.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public string Caption
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
        }
        /// <summary>
        /// This message is emitted as a msg call in GetMethod when the empty-valued placeholder
        /// item is selected, which happens only while Caption is non-empty.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is neither an ActionsNode nor a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValueAttribute(true)]
        public override bool NoSkip
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only for a combo under an ActionsNode that is not inside a
        /// grid.
        /// </summary>
        [Description("Position")]
        [NodePropertyDefinition()]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValueAttribute(Region_Enum.Left)]
        public Region_Enum Region
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only for a combo under an ActionsNode inside a grid; its
        /// choices come from GetValues.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValueAttribute("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver()]
        public string Position
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Only "Position" has a value list; it lists the action regions that the current layout
        /// object offers.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {

            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;

                // The root element is expected to be a WebFormNode; the code uses it without a
                // null check.
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;

                // The Theme1 generator reads regions from the responsive layout object, and every
                // other generator uses the regular layout object.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Theme1)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region string serves as both the stored value and the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            // Any other property name has no value list, so it gets an empty sequence rather than
            // null.
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Defaults come from the designer settings for Caption and PleaseSelectItemMessage only;
        /// any other property name throws, so a new property with a default resolver must be added
        /// here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
            else if (propertyName == "PleaseSelectItemMessage")
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
            else
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

            return true;
        }

        /// <summary>
        /// Lazy iterator: the Combo variable (VARCHAR, holding the selected action's InternalName)
        /// is always yielded. The BITMAP Action variable is added only when the parent is a
        /// GridColumnsNode, where Initialize fills it with the selector image on Load.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable var = new Variable(variablesPart);
            var.Type = eDBType.VARCHAR;
            var.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(var, "Combo");

            if (Parent is GridColumnsNode)
            {
                var = new Variable(variablesPart);
                var.Type = eDBType.BITMAP;

                yield return new FormVariable(var, "Action");
            }
        }

        /// <summary>
        /// Builds classic web-form markup; the grid and non-grid branches emit different controls
        /// for the same two roles, the combo and the action trigger.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // In a grid, the combo becomes an untitled, fixed-width column. The Action image
            // becomes a second column firing "Event", but only when actions do not run on click.
            if (Parent is GridColumnsNode)
            {
                sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, (ControlInfo)null, new Dictionary<string, object>(){
                                {"ColTitleExpression",string.Empty},
                                {"ColAutoResize",false},
                                {"ColWidth",((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth},
                                }));
                if (!((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
                {
                    sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, (ControlInfo)null, new Dictionary<string, object>(){
                               {"ColTitleExpression",string.Empty},
                               {"ColAutoResize",false},
                               {"eventGX",GetEventNameFromId("Event")},
                               {"ColWidth",((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth},
                              {"title",((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip},}));
                }
            }
            else
            {
                // Outside a grid, the combo is a plain variable, and the trigger is an image
                // control wired to "Event"; the image is omitted when actions run on click, since
                // ClickEvent handles them then.
                sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", (ControlInfo)null));
                if (!((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
                {
                    string tooltip = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip, while the tooltip
                    // is still passed to WebForm.Image as its own argument.
                    if (!string.IsNullOrEmpty(tooltip))
                        dic.Add("alt", tooltip);
                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"),
                        "Image_Action",
                        ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.ToString(),
                        GetEventNameFromId("Event"),
                        ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip,
                        dic));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Abstract layout dispatches on placement; a combo in a grid column renders as grid
        /// columns, and one anywhere else renders as a small table.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
                return GetAbstractWebFormInGrid();
                
            return GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Builds a one-row table: a cell with the combo, rendered with the enhanced combo class
        /// and labelPosition None, plus a second image cell when actions are not executed on click.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["labelPosition"] = "None";
            StringBuilder sb = new StringBuilder(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, (ControlInfo)null, parameters));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            // The image cell carries the "Event" trigger; without it no event would start the
            // selected action when ExecuteComboActionOnClick is false.
            if (!settings.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["eventGX"] = GetEventNameFromId("Event");
                dic["title"] = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("ActionControl"),
                                                                                "Image_Action",
                                                                                ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.ToString(), dic));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// In a grid, emits the combo column first and then, unless actions run on click, the
        /// Action column that fires "Event" with the configured width and tooltip.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", (ControlInfo)null, (Dictionary<string, object>)null));
            if (!settings.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters["ColTitleExpression"] = string.Empty;
                parameters["ColAutoResize"] = false;
                parameters["eventGX"] = GetEventNameFromId("Event");
                parameters["ColWidth"] = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
                parameters["title"] = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, (ControlInfo)null, parameters));
            }
            return sb.ToString();
        }


        /// <summary>
        /// Only "Event" and "ClickEvent" are accepted; any other id throws before any settings are
        /// read. A parent ActionsNode that handles invocation suppresses the code. Otherwise
        /// exactly one of the two ids yields code: with ExecuteComboActionOnClick true only
        /// ClickEvent does, and with it false only Event does, and the other returns null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            if (internalId != "Event" && internalId != "ClickEvent")
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));

            var settings = (WebPanelDesignerSettings)WebPanelDesignerSettings.Get(FormDesignerPart.Model);

            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                return null;

            if (method.InternalId == "ClickEvent")
            {
                if (!settings.ExecuteComboActionOnClick)
                    return null;
            }
            else if (settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // With no ActionNode children this returns an empty string, not null, so the method
            // exists but dispatches nothing.
            if (GetChildrenByType<ActionNode>().Count() <= 0)
                return sb.ToString();

            // With caption "Choose" and actions A and B the result reads Do Case, Case &combo =
            // !'' with msg of the please-select message, Case &combo = !'A' plus A's code, Case
            // &combo = !'B' plus B's code, and EndCase, each on its own line.
            sb.Append("Do Case");
            // The placeholder item has the empty value (see AppendClearComboContentsCode), so
            // selecting it shows the please-select message instead of running an action.
            if (!string.IsNullOrEmpty(Caption))
            {
                sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
                sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
            }
            // Each case compares against the child's InternalName, the same value Initialize
            // passes to AddItem; changing either side alone breaks the dispatch.
            foreach (var child in GetChildrenByType<ActionNode>())
            {
                sb.AppendLine();
                sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), child.InternalName);
                sb.AppendLine();
                sb.Append(child.GenerateMainMethodContentForAction());
            }
            sb.Append("\r\nEndCase");

            return sb.ToString();
        }

        /// <summary>
        /// No parameters are generated for either method.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters are not kept when the method is regenerated.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Returns the control name from the Table_ComboActionNoSkipContainer definition.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return (string)GetControlNameFromId("Table_ComboActionNoSkipContainer");       
        }

        /// <summary>
        /// Finds the grid a combo belongs to: directly in a grid column, nested in a combo inside a
        /// grid column, or inside a free-style section whose ancestor is a grid. Returns null when
        /// none of these match.
        /// </summary>
        public  BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
            if (Parent is GridColumnsNode)
                return base.GetParent<BaseGridNode>();

            if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
                return base.GetParent<BaseGridNode>();

            // An ancestor query; a free-style section that is not itself inside a grid yields null
            // from GetParent.
            var freeStyle = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
            if (freeStyle == null)
                return null;

            return freeStyle.GetParent<BaseGridNode>();
            }           
        }

        /// <summary>
        /// For each child ActionNode that produces security load code, appends that code plus a
        /// check that removes the child's item from the combo when its activity-list entry is not
        /// authorized. Indices start at beforeIndex and grow by one per secured child. Example:
        /// beforeIndex 3 with two secured children checks items 3 and 4, sets afterIndex to 5 and
        /// returns true.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sbLoadSDT = new StringBuilder();
            StringBuilder sbCheckPermission = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode child in GetChildrenByType<ActionNode>())
            {
                string loadSDTChild = child.GenerateSecuritySDTLoadCode(tabs);
                if (loadSDTChild != null)
                {
                    sbLoadSDT.Append(loadSDTChild);
                    sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    sbCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), child.InternalName, tabs);
                    sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);

                    afterIndex++;
                }
            }
            loadSDT = sbLoadSDT.ToString();
            checkPermission = sbCheckPermission.ToString();
            return (afterIndex != beforeIndex);
        }

        /// <summary>
        /// Load and Refresh produce code, Events produces an empty string, and any other event type
        /// throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // The event must match placement: a combo inside a grid column or free-style
                // section must initialize on Load, and any other combo must initialize on Refresh.
                // A mismatch throws.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                else if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }

                // A parent ActionsNode that handles initialization, or one that sits inside a
                // grid, initializes the combo itself, so nothing is emitted here.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                    return string.Empty;

                //Inside grids, parent node is actions
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    return string.Empty;


                StringBuilder sb = new StringBuilder();

                // Only on Load inside a grid column is the Action bitmap loaded with the selector
                // image, since that variable exists only there.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"),
                        FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model),
                        tabs);

                // The combo is cleared and the placeholder re-added before items are added, so
                // repeated Refresh runs do not duplicate entries.
                AppendClearComboContentsCode(tabs, sb);

                // Every child is cast to ActionNode; a child of any other type would throw here.
                foreach (ActionNode child in base.Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), child.InternalName, child.Caption, tabs);                    
                }
                // The flag stays true until the first child produces security code; at that point
                // the shared activity list is created once, before any child's load code is
                // appended.
                bool firstActivityISAuthorized = true;
                int index2 = 1;
                StringBuilder sbCheckPermission = new StringBuilder();
                // Each child that returns load code for "LoadSDT" is called again with
                // "CheckSecurity" and the same index. index2 advances only then, so secured
                // children get consecutive indices. Example: children A (unsecured), B and C give
                // B index 1 and C index 2.
                foreach (IInitialize child in base.Children)
                {
                    string initialize = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index2);
                    if (!string.IsNullOrEmpty(initialize))
                    {
                        if (firstActivityISAuthorized)
                        {
                            firstActivityISAuthorized = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(initialize);
                        sbCheckPermission.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index2++));
                    }
                }
                // The authorization call runs once for the whole list, and only then are the
                // per-item permission checks appended, since they read its results.
                if (!firstActivityISAuthorized)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(sbCheckPermission);
                }
                // Condition-based removals come after the permission removals; a child whose
                // condition Data is null or empty is always kept.
                foreach (ActionNode child in base.Children)
                {
                    var condition = child.Condition;
                    if (condition != null && !string.IsNullOrEmpty(condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), child.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.Events)
            {
                return string.Empty;
            }


            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        /// <summary>
        /// Always clears the combo. With a non-empty caption, it then adds a placeholder whose
        /// value is the empty string, optionally wrapped in the start and end caption symbols when
        /// the setting is enabled.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
            if (string.IsNullOrEmpty(Caption))
                return;

            if (((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddStartEndCaptionInComboActions)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                return;
            }

            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
        }

        /// <summary>
        /// An empty or null rowClass resets the combo column's class to an empty string instead of
        /// leaving the previous value.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            else
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
        }

        /// <summary>
        /// Region is visible for a combo under ActionsNode outside a grid and Position for one
        /// inside a grid, so the two are never shown together. NoSkip is visible only when the
        /// parent is neither ActionsNode nor GridColumnsNode. All other properties are visible.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Region")
                return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
            else if (propertyName == "Position")
                return Parent is ActionsNode && Parent.Parent is BaseGridNode;
            else if (propertyName == "NoSkip")
                return (Parent is ActionsNode ? false : !(Parent is GridColumnsNode));


            return true;
        }

        /// <summary>
        /// The action's initialization must be done on load event if it is in a free style grid
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent()
        {
            // Initialize relies on this to reject a Load or Refresh event that does not match the
            // combo's placement.
            return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// The placeholder is one item, so the threshold is 1 when Caption is set. Example: caption
        /// "Choose" with two actions left gives Count 3 &gt; 1; with all actions removed, Count 1
        /// fails.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // The combo counts as visible while any action item remains after permission and condition
            // removals.
            return "&" + GetVariableNameFromId("Combo") + ".Count > " + (string.IsNullOrEmpty(Caption) ? "0" : "1");
        }

        /// <summary>
        /// True when any child action has its own conditional visibility, since removing it can
        /// change whether the combo still counts as visible.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            return base.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        /// <summary>
        /// Constant id that does not depend on node state or placement.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

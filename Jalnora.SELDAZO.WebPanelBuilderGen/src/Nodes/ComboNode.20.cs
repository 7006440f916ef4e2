/*
 * Builds a designer node that turns its child actions into a combo box. Unless the settings run
 * the action on click, it also adds an image that fires the selected action. It emits the combo's
 * variables, its classic and abstract web form markup, the event code that branches on the
 * selected value, and the load or refresh code that fills the combo and filters it by security and
 * by conditions. Placement drives much of the output: a parent GridColumnsNode, an ActionsNode or
 * a free style section ancestor changes which variables, controls, properties and initialization
 * event are used. Most generated strings read WebPanelDesignerSettings again on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node for a combo of actions. The ids in these attributes (Combo, Action, ActionControl, the
    /// two container tables, Event, ClickEvent) are the ids that the methods below pass to
    /// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId. These attributes and
    /// those calls must stay in step.
    /// </summary>
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
   	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Public, "{InternalName}_Combo", false)]
    [ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]


    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// When set, the caption becomes the first combo item with an empty key (see
        /// AppendClearComboContentsCode), and it raises the visibility threshold in
        /// GetVisibilityCheckCondition. GetDefaultValue supplies ComboSelectorCaption from the
        /// settings for this name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Text that the generated event code shows when the empty caption item is still selected.
        /// GetDefaultValue supplies its default from the settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Hidden by IsVisibleProperty when the parent is an ActionsNode or a GridColumnsNode.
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
        /// Shown only when the parent is an ActionsNode that is not inside a grid, as
        /// IsVisibleProperty decides.
        /// </summary>
        [Description("Position")]
        [NodePropertyDefinition]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Region_Enum.Left)]
        public Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Region_Enum Region
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only for a combo in an ActionsNode under a grid. GetValues lists its choices.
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

        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a value list; any other name gets an empty sequence.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

                // The layout object comes from the responsive layout when the form uses that
                // generator, and from the classic layout otherwise. Both lookups go through
                // LayoutObjectCache with the entity key and the model.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayout)
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                else
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);

                // Each available action region becomes a value item whose value and display text
                // are the same string.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));

            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Supplies defaults for the two text properties from the web panel designer settings;
        /// returning true marks the value as resolved. Any other property name throws, naming the
        /// property and this node's path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "PleaseSelectItemMessage")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                return true;
            }
            else if (propertyName == "Caption")
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                return true;
            }

            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        /// <summary>
        /// Always yields the Combo variable, a VARCHAR whose value is matched against action
        /// internal names in GetMethod. Inside grid columns it also yields the bitmap Action
        /// variable that shows the image clicked to run the action.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
        {
            // Variable that holds the selected item
            Variable variable = new Variable(variablesPart);
            variable.Type = eDBType.VARCHAR;
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");

            // Outside a grid the image is an ActionControl image control rather than a variable,
            // so no bitmap variable is declared there.
            if (this.Parent is GridColumnsNode)
            {
                // Variable to image
                variable = new Variable(variablesPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
        }

        /// <summary>
        /// Builds classic web form markup. Under a GridColumnsNode it emits a grid column for the
        /// combo, plus one for the action image. Elsewhere it emits a plain variable followed by an
        /// image control.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb;
            Dictionary<string, object> properties;
            Dictionary<string, object> imgProperties;

            sb = new StringBuilder();

            if (this.Parent is GridColumnsNode)
            {
                properties = new Dictionary<string, object>();
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                // Auto resize is off so that the ComboSelectorWidth value from the settings sets
                // the column width.
                properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;// To define a short width for our control

                // Add variable control to form.
                sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), string.Empty, String.Empty, true, null/*custom control info*/, properties));

                // When ExecuteComboActionOnClick is set, ClickEvent runs the action and no image
                // column is added. Otherwise the image column carries eventGX, so clicking it
                // raises the Event method.
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    properties = new Dictionary<string, object>();
                    properties["ColTitleExpression"] = string.Empty;
                    properties["ColAutoResize"] = false;
                    properties["eventGX"] = this.GetEventNameFromId("Event");
                    properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
                    properties["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                    sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty/*nobar*/, true, null/*custom control info*/, properties));
                }
            }
            else
            {
                // Add variable control to form.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), string.Empty, null));

                // The alt attribute is added only when a tooltip is configured. The tooltip is
                // still passed as the image's own tooltip argument either way.
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    imgProperties = new Dictionary<string, object>();
                    if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                        imgProperties.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), (string)this.GetEventNameFromId("Event"), (string)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imgProperties));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Chooses the grid or non-grid abstract layout by the direct parent alone, matching the
        /// split in GetWebForm.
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
        /// Wraps the combo and the optional image in a one-row table named from
        /// Table_ComboActionContainer; labelPosition None suppresses the combo's label. The image
        /// cell appears only when actions are not executed on click, and its eventGX raises Event.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            Dictionary<string, object> cellProperties;
            Dictionary<string, object> properties;
            StringBuilder sb;
            WebPanelDesignerSettings settings;


            settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            properties = new Dictionary<string, object>();
            properties["labelPosition"] = "None";

            sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());


            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties));
            sb.Append(WebLayoutHelper.EndTableCell());

            if (!settings.ExecuteComboActionOnClick)
            {
                cellProperties = new Dictionary<string, object>();
                cellProperties["eventGX"] = this.GetEventNameFromId("Event");
                cellProperties["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), cellProperties));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
        }


        /// <summary>
        /// Grid version of the abstract layout. It emits one simple grid variable for the combo
        /// and, unless actions run on click, a second one for the Action bitmap. That second
        /// variable takes its eventGX from the Event name and its width and title from the
        /// settings.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb;
            Dictionary<string, object> properties;



            sb = new StringBuilder();

            properties = new Dictionary<string, object>();

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            properties["ColAutoResize"] = false;

            properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;// To define a short width for our control
            sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, string.Empty/*nobar*/, null/*custom control info*/, null));

            if (!settings.ExecuteComboActionOnClick)
            {
                properties = new Dictionary<string, object>();

                properties["ColTitleExpression"] = string.Empty;

                properties["ColAutoResize"] = false;

                properties["eventGX"] = this.GetEventNameFromId("Event");

                properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;

                properties["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, null, properties));
            }

            return sb.ToString();
        }



        /// <summary>
        /// Generates the body of Event or ClickEvent. A parent ActionsNode with
        /// HandlesActionInvocation suppresses both. Otherwise ExecuteComboActionOnClick picks the
        /// one that gets code, and the other returns null. Any other method id throws.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
            {
                WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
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

                StringBuilder code = new StringBuilder();

                // With no child actions an empty body is returned rather than null.
                if (this.GetChildrenByType<ActionNode>().Count() <= 0)
                    return code.ToString();

                // For a combo with a caption and actions A and B this builds: Do Case; a case on
                // the empty value that shows the please-select message; Case on !'A' followed by
                // A's main method content; the same for B; then EndCase.
                code.Append("Do Case");

                // The empty-value case exists only when a caption item was added, since that item
                // has an empty key.
                if (!string.IsNullOrEmpty(Caption))
                {
                    code.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
                    code.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
                }

                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    code.AppendLine();
                    code.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), action.InternalName);
                    code.AppendLine();
                    code.Append(action.GenerateMainMethodContentForAction());
                }

                code.Append("\r\nEndCase");

                return code.ToString();
            }

            // Method ids other than Event and ClickEvent are not supported and throw with the
            // node's name and path.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
        }

        /// <summary>
        /// No parameter list is generated for these methods, and KeepUserParameters below reports
        /// that user-entered parameters are not kept.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
       
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// The no-skip container uses the Table_ComboActionNoSkipContainer control, which is
        /// separate from the Table_ComboActionContainer table used by the abstract layout.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid whose rows carry this combo. That is the grid above a GridColumnsNode
        /// parent, the grid above a parent combo that sits in grid columns, or the grid above the
        /// nearest FreeStyleSection ancestor. It returns null when none applies.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (!(this.Parent is GridColumnsNode))
                {
                    if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                        return this.GetParent<BaseGridNode>();

                    FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

                    if (freeStyleSection == null)
                        return null;


                    return freeStyleSection.GetParent<BaseGridNode>();

                }

                return this.GetParent<BaseGridNode>();



            }
        }



        /// <summary>
        /// Collects security load code from each child action. For each child that produced code,
        /// it adds an If block that removes that action from the combo when its ActivityList item
        /// is not authorized. Items are numbered from beforeIndex, and afterIndex ends as the next
        /// free index. Example: beforeIndex 3 with two producing children checks items 3 and 4,
        /// sets afterIndex to 5 and returns true; with none, afterIndex stays 3 and it returns
        /// false.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadsdt = new StringBuilder();
            StringBuilder checkActions = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode childAction in this.GetChildrenByType<ActionNode>())
            {
                string activity = childAction.GenerateSecuritySDTLoadCode(tabs);

                // A child with no activity is skipped without using an index, so the indexes stay
                // aligned with the appended load code.
                if (activity == null)
                    continue;

                loadsdt.Append(activity);
                checkActions.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                checkActions.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), childAction.InternalName, tabs);
                checkActions.AppendFormat("\r\n{0}EndIf", tabs);
                afterIndex += 1;
            }

            checkPermission = checkActions.ToString();

            loadSDT = loadsdt.ToString();

            return !(afterIndex == beforeIndex);
        }

        // Nodes inside a grid or a free style section are initialized in the load event.
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }



        /// <summary>
        /// Emits the code that fills the combo on Load or Refresh, returns empty for Dispose, and
        /// throws for any other event. The event must match placement: Load for a combo inside grid
        /// columns or a free style section, Refresh elsewhere. A mismatch throws with the caption.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {

            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                }

                if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                }


                // No code is produced when a parent ActionsNode does its own initialization, or
                // when that ActionsNode sits in a grid.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                    return string.Empty;

                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    return string.Empty;

                StringBuilder sb = new StringBuilder();

                // The Action bitmap is loaded from the settings image only on Load under grid
                // columns, the one placement where GetVariables declares that variable.
                if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                {
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);


                }

                // Clearing first and then re-adding the caption keeps repeated runs from piling up
                // items.
                AppendClearComboContentsCode(tabs, sb);

                // Each child is added with its internal name as the key and its caption as the
                // text; GetMethod's Do Case matches on that key.
                foreach (ActionNode childNode in (BaseCollection<BaseDesignerNode>)this.Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), childNode.InternalName, childNode.Caption, tabs);
                }

                // Each child is asked for LoadSDT code at the current index. The first non-empty
                // result creates the ActivityList, and only once. CheckSecurity code for the same
                // index is buffered and emitted after the authorization call. actionIndex advances
                // only for children that produced code: for children A (no code), B and C, B gets
                // index 1 and C gets index 2.
                bool needsInitialization = true;

                int actionIndex = 1;

                System.Text.StringBuilder sbSecurity = new StringBuilder();

                foreach (IInitialize children in (BaseCollection<BaseDesignerNode>)this.Children)
                {
                    string refreshCode = children.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);

                    if (!string.IsNullOrEmpty(refreshCode))
                    {
                        if (needsInitialization)
                        {
                            needsInitialization = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"),tabs);
                        }

                        sb.Append(refreshCode);
                        sbSecurity.Append(children.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
                    }
                }

                // The authorization procedure runs over the whole list before any buffered check
                // reads its items.
                if (!needsInitialization)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"),tabs);
                    sb.Append(sbSecurity);

                }

                // Actions with a non-empty condition are removed at run time when the condition is
                // false. This step is emitted after the security removals.
                foreach (ActionNode actionNode in (BaseCollection<BaseDesignerNode>)this.Children)
                {
                    if (actionNode.Condition != null && !string.IsNullOrEmpty(actionNode.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);

                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.Dispose)
            {
                return string.Empty;
            }

            // Any event other than Load, Refresh or Dispose throws with the node description.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction,this.Description));

        }

        /// <summary>
        /// Emits a Clear of the combo. When a caption is set, it re-adds the caption as the first
        /// item with an empty key. If AddStartEndCaptionInComboActions is set, the caption is
        /// wrapped in the SELDAZOSymbols start and end caption values.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

            if (!string.IsNullOrEmpty(this.Caption))
            {
                if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                else
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
            }
        }


        /// <summary>
        /// Emits a ColumnClass assignment for the combo: the given class, or an empty string when
        /// rowClass is null or empty, so the statement is written in both cases.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (!string.IsNullOrEmpty(rowClass))
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");

            else
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");

        }

		/// <summary>
		/// Region and Position both require a parent ActionsNode and never show together: Region
		/// when that ActionsNode is not in a grid, Position when it is. Outside an ActionsNode both
		/// are hidden. NoSkip is hidden under an ActionsNode or a GridColumnsNode. Every other
		/// property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
            {
                if (this.Parent is ActionsNode)
                {
                    return !(this.Parent.Parent is BaseGridNode);
                }

                return false;
            }
            if (propertyName == "Position")
            {
                if (this.Parent is ActionsNode)
                {
                    return this.Parent.Parent is BaseGridNode;

                }

                return false;
            }

			if (propertyName == "NoSkip")
			{
                return !(this.Parent is ActionsNode || this.Parent is GridColumnsNode);
			}

			return true;
		}

        /// <summary>
        /// The combo counts as visible while it still has at least one action item after the security
        /// and condition removals.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            // A caption item, when present, is never removed, so the threshold rises to 1.
            // Example: caption plus actions A and B, with both removed, leaves Count 1 and the
            // condition is false. Without a caption, one remaining action gives Count 1, which is
            // greater than 0.
            return "&" + this.GetVariableNameFromId("Combo") + ".Count > " + (string.IsNullOrEmpty(this.Caption) ? "0" : "1");
        }

        /// <summary>
        /// True when any child action reports conditional visibility; with no child actions it is
        /// false.
        /// </summary>
        public bool HasConditionalVisibility()
        {
           
                return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        /// <summary>
        /// Returns a constant that does not depend on the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

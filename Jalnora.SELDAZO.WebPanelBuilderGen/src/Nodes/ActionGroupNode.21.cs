/*
 * Models a group of actions that the designer renders as a combo selector, or as a user control
 * holding one button per child action, and generates the form markup, variables, event code,
 * initialization code and security code for it. The output depends on two things: the root form's
 * WebFormGenerator version and where the node sits, whether under a GridColumnsNode, an
 * ActionsNode, a grid or a freestyle section. With the New_Version generator, Initialize fills the
 * combo with one item per child ActionNode, keyed by its InternalName. GetMethod then emits a Do
 * Case that matches the selected key and runs that action's code. The setting
 * ExecuteComboActionOnClick decides which handler carries that dispatch: ClickEvent on the combo
 * itself, or Event fired from a separate image or grid column that GetWebForm emits only when the
 * setting is off. Designer settings supply defaults, widths, images and tooltips.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Common.CodeGen;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using Jalnora.Common.Collections;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.Common.Security;
    using LanviRa.Utils;
    using Jalnora.SELDAZO.Common.Api;
    using LanviRa.UI.Utils;
    using Jalnora.Common.Diagnostics;

    /// <summary>
    /// The ids declared by these attributes (Combo, Action, Event, ClickEvent, ActionGroupUC,
    /// ActionGroupContents, Table_ComboActionNoSkipContainer, UpdateVisibility) are the ones passed
    /// below to GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId; each carries a
    /// name pattern built around the node's InternalName.
    /// </summary>
    [ControlDef("ActionGroupContents", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysVisible, "ActionGroupContents_{InternalName}", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Mandatory, "{InternalName}_Action", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysVisible, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Mandatory, "{InternalName}_Combo", generateOnlyForFreestyleGrids: false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Mandatory, "'E_{InternalName}'", generateOnlyForFreestyleGrids: true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Panel, ControlVisibilityType_Enum.AlwaysVisible, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Mandatory, "'UpdateVisibility_{InternalName}'", generateOnlyForFreestyleGrids: true)]

    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            // Caption doubles as the text of the empty-valued first combo item and as the header
            // caption of the user control; when it is empty, no placeholder item and no "please
            // select" case are generated.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            // Shown through msg() when the user picks the empty placeholder item; that case exists
            // only when Caption is non-empty, so otherwise the text is never emitted.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            // Stored through the shared ElementRelativePositionProperty instance on the node's
            // Attributes rather than through the named property bag used by the other properties.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Visual alignment
        /// </summary>
        [NodePropertyDefinition, DefaultValue(Region_Enum.Left) ]
        [Category("Layout"), Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Region is offered in the property grid only when the parent is an ActionsNode that
            // is not under a BaseGridNode (see IsVisibleProperty), so it is the complement of
            // Position.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            // Position is offered only for an ActionsNode parent that sits under a BaseGridNode;
            // its allowed values come from GetValues.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Position", value); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a value list; any other property name gets an empty sequence.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject;
                // The root element is assumed to be a WebFormNode; the as-cast otherwise yields
                // null and the next line dereferences it.
                WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                // The Original_Version generator reads regions from the form's
                // ResponsiveLayoutObject; every other generator reads them from LayoutObject.
                if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Original_Version)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }
                // Each region string is used both as the stored value and as the displayed text.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            } 
            return Enumerable.Empty<ValuesItem>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Default values come from the WebPanelDesignerSettings at resolve time, so changing
            // the settings changes every node still on its default; the passed property bag is not
            // consulted.
            if (propertyName == "PleaseSelectItemMessage")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                return true;
            }
            else if (propertyName == "Caption")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                return true;
            }
            else
            {
                // Any property other than the two above reaching this resolver is treated as a
                // configuration error and throws, naming the property and this node's path.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        #region IWebFormAction

        string IWebFormAction.Id
        {
            // The action id exposed to form generation is simply the node's Name.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        #endregion

        #region IVariablesGenerator Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Combo is always declared. A second variable, Action, holds the clickable image cell
            // and is declared only inside a grid column, matching the grid branch of GetWebForm
            // and the FromImage call in Initialize.
            Variable tempVariable = new Variable(variablesPart);
            tempVariable.Type = (eDBType)5;
            tempVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(tempVariable, "Combo");
            // Checks only the direct parent, unlike IsInitializedInLoadEvent, which looks at any
            // ancestor.
            if (Parent is GridColumnsNode)
            {
                tempVariable = new Variable(variablesPart);
                tempVariable.Type = (eDBType)7;
                yield return new FormVariable(tempVariable, "Action");
            }
        }

        #endregion

        #region WebForm generation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            // Builds the concrete form. In a grid column it emits one column for the combo and,
            // when ExecuteComboActionOnClick is off, a second column for the Action variable wired
            // to Event. Outside a grid it emits the combo variable plus an image control wired to
            // Event.
            StringBuilder sb = new StringBuilder();
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties1 = new Dictionary<string, object>();
                properties1["ColTitleExpression"] = String.Empty;
                properties1["ColAutoResize"] = false;
                // Column widths for the combo and the action image come from separate settings,
                // ComboSelectorWidth and ComboSelectorImageWidth.
                properties1["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(
                    WebForm.GridVariable(
                        GetVariableNameFromId("Combo"),
                        string.Empty,
                        string.Empty,
                        true,
                        null,
                        properties1));

                // When the combo executes the action on click, no trigger column is needed,
                // because ClickEvent carries the dispatch code (see GetMethod).
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> properties2 = new Dictionary<string, object>();
                    properties2["ColTitleExpression"] = String.Empty;
                    properties2["ColAutoResize"] = false;
                    properties2["eventGX"] = GetEventNameFromId("Event");
                    properties2["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    properties2["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(
                        WebForm.GridVariable(
                            GetVariableNameFromId("Action"),
                            null,
                            String.Empty,
                            true,
                            null,
                            properties2));
                }
            }
            else
            {
                sb.Append(
                    WebForm.Variable(
                        GetVariableNameFromId("Combo"),
                        string.Empty,
                        null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip; the tooltip is
                    // still passed as the image title either way.
                    if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        properties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }

                    sb.Append(
                        WebForm.Image(
                            GetControlNameFromId("ActionControl"),
                            "Image_Action",
                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
                            GetEventNameFromId("Event"),
                            FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
                            properties));
                }
            }
            
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The abstract layout differs by parent type: inside a grid column each child action
            // renders itself, while elsewhere the group becomes a user control with a button list.
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }
        }

        private string GetAbstractWebFormOutsideGrid()
        {
            // The markup nests as user control, then a responsive table in its Contents slot, then
            // one row and cell per child ActionNode. The closing calls run in reverse order, table
            // before user control, to keep that nesting balanced.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties;

            properties = new Dictionary<string, object>();
            properties.Add("HeaderCaption", Caption);

            sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", properties));
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

            // Only ActionNode children are listed; children of other types are skipped here.
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayout.BeginTableRow());

                sb.Append(WebLayout.BeginTableCell());
                // Each button reuses the child's own ActionControl name and Event, so the click
                // goes straight to that action's event rather than through the combo dispatch.
                sb.Append(WebLayout.Button(
                    action.GetControlNameFromId("ActionControl"),
                    "LanviRaButton_ActionInGroup",
                    action.Caption,
                    action.GetEventNameFromId("Event")));
                sb.Append(WebLayout.EndTableCell());

                sb.Append(WebLayout.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
            
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                // Each child action produces its own in-grid markup, and the group adds no wrapper
                // around it.
                sb.Append(action.GenerateActionInGrid());
            }

            return sb.ToString();
        }

        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Column header initialization applies only to the Original_Version generator and is
            // delegated wholly to the child actions.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Original_Version)
            {
                return;
            }

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                action.AppendColumnHeaderInitialization(sb);
            }
        }

        #endregion

        #region PreviewHTML

        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Non-New_Version generators style each child action's own cell. New_Version styles
            // the single combo column instead, for example producing `&<combo>.ColumnClass =
            // "Odd"` for rowClass "Odd", or an empty class string for a null or empty rowClass.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.New_Version)
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
                return;
            }

            if (String.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }

        #endregion

        #region IMethodsGenerator

        //This method is generated here instead of inside the InternalName_Combo click method
        //Because as the controls are rendered/generated in another event (Grid Refresh), the controls
        //are not always visible on server.
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            // Generated only for the Original_Version generator outside any grid column; otherwise
            // null means no subroutine body. With child actions A and B it emits "If A.Visible =
            // True or B.Visible = True", so the group's user control stays visible while at least
            // one of its buttons is.
            if (((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original_Version) && !IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + String.Join(" or ", GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            // Only the Event and ClickEvent ids are produced here; any other id throws.
            string internalId = (string)method.InternalId;
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            if (internalId != "Event" && internalId != "ClickEvent")
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }

            // The Original_Version generator gets no dispatch body, since its buttons fire their
            // own events.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original_Version)
            {
                return null;
            }

            settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
            // When the parent ActionsNode handles invocation itself, this node emits nothing,
            // leaving the dispatch to the parent.
            if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInvocation)
            {
                return null;
            }

            // Exactly one of the two handlers gets the dispatch: ClickEvent when
            // ExecuteComboActionOnClick is on, Event when it is off. The other returns null.
            if (internalId == "ClickEvent")
            {
                if (!settings.ExecuteComboActionOnClick)
                {
                    return null;
                }
            }
            else if (settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            // A group with no ActionNode children yields an empty string rather than null.
            sb = new StringBuilder();
            if (GetChildrenByType<ActionNode>().Any())
            {
                sb.AppendLine("Do Case");
                // The placeholder item added in AppendClearComboContentsCode has an empty value,
                // so this case catches a submit with no real choice and shows
                // PleaseSelectItemMessage.
                if (!String.IsNullOrEmpty(Caption))
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                    sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
                }
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    // Each case compares against the child's InternalName, which is the item key
                    // Initialize used when it added that child to the combo.
                    sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                    sb.AppendLine(action.GenerateMainMethodContentForAction());
                }
                sb.AppendLine("EndCase");

                // Clearing the value after dispatch returns the combo to the empty key, which is
                // the placeholder item's value when one exists.
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
            }
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // These generated methods take no parameters.
            return null;
        }

        #endregion

        #region IStandardGridActionGroupColumn

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-edited parameters of these methods are never preserved.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Resolves the container declared by the Table_ComboActionNoSkipContainer ControlDef
            // on this class.
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A node sitting directly in grid columns, or nested in an ActionGroupNode that
                // sits in grid columns, returns its nearest BaseGridNode ancestor. Otherwise a
                // FreeStyleSection ancestor's grid is used, and null means the group is not tied
                // to any grid row.
                if (!(this.Parent is GridColumnsNode) && !(this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
                {
                    FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                    if (freeStyleSection != null)
                    {
                        return freeStyleSection.GetParent<BaseGridNode>();
                    }

                    return null;
                }
                return this.GetParent<BaseGridNode>();
            }
        }

        #endregion

        #region Security

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // beforeIndex is the next free ActivityList index. Each child action that supplies SDT
            // load code gets one authorization check at the current index, hides itself when
            // unauthorized, and advances the index. For example, beforeIndex 3 with two secured
            // children checks Item(3) and Item(4), leaves afterIndex at 5 and returns true.
            StringBuilder loadGeneratedCode = new StringBuilder();
            StringBuilder securityGeneratedCode = new StringBuilder();
            afterIndex = beforeIndex;

            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string sdtLoad;
                sdtLoad = (string)action.GenerateSecuritySDTLoadCode();
                if (sdtLoad != null)
                {
                    // The activity list variable belongs to the root form, so indexes are shared
                    // with other nodes; that is why the index is threaded in and out.
                    securityGeneratedCode.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex));

                    action.HideAction(securityGeneratedCode);

                    securityGeneratedCode.AppendLine("EndIf");
                    loadGeneratedCode.Append(sdtLoad);

                    afterIndex++;
                }
            }

            loadSDT = loadGeneratedCode.ToString();
            checkPermission = securityGeneratedCode.ToString();

            // False means no child contributed, in which case both output strings are empty.
            return afterIndex != beforeIndex;
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // A combo inside a grid column or freestyle section must be initialized in Load and
            // any other combo in Refresh. A call for the wrong event throws, naming the required
            // event.
            if ((event_type == Event_Type.Refresh) || (event_type == Event_Type.Load))
            {
                if ((event_type == Event_Type.Refresh) && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                }
                if ((event_type == Event_Type.Load) && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                }

                // A parent ActionsNode that handles initialization, or one placed under a grid,
                // produces the initialization itself, so this node contributes nothing.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                if (Parent is ActionsNode && Parent.Parent is Nodes.BaseGridNode)
                {
                    return string.Empty;
                }
                // Only the New_Version generator fills the combo; other generators return an empty
                // string here.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.New_Version)
                {
                    StringBuilder sb = new StringBuilder();
                    // The grid's Action cell gets the configured selector image once, in Load,
                    // since that is when grid-column combos are initialized.
                    if ((event_type == Event_Type.Load) && (Parent is Nodes.GridColumnsNode))
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                    }
                    // Clearing first prevents items from piling up when the event runs repeatedly;
                    // the optional placeholder is added before the action items so it is listed
                    // first.
                    AppendClearComboContentsCode(tabs, sb);

                    // The loop casts each child, so every child must be an ActionNode at this
                    // point.
                    foreach (ActionNode action in this.Children)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }

                    bool isFirstInitialization = true;
                    Int32 actionsVariableNameIndex = 1;
                    StringBuilder securityGeneratedCode = new StringBuilder();

                    // Each child is first asked for its LoadSDT code. The first non-empty result
                    // causes a fresh activity list to be created. The same child is then asked for
                    // its CheckSecurity code at the same index, and the index is incremented after
                    // that call. Children A (secured), B (not secured) and C (secured) therefore
                    // get indexes 1 and 2.
                    foreach (IInitialize action in this.Children)
                    {
                        string userLogicInitializationCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionsVariableNameIndex);
                        if (!string.IsNullOrEmpty(userLogicInitializationCode))
                        {
                            if (isFirstInitialization)
                            {
                                isFirstInitialization = false;
                                sb.AppendLine("&" +
                                    FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") +
                                    " = new SELDAZOActivityList()");
                            }

                            sb.AppendLine(userLogicInitializationCode);
                            securityGeneratedCode.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionsVariableNameIndex++));
                        }
                    }

                    // The checks are collected separately and appended after the single
                    // authorization call, so every activity is loaded before that call and every
                    // check reads its result.
                    if (!isFirstInitialization)
                    {
                        sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" +
                            FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList") +
                             ")");

                        sb.Append(securityGeneratedCode);
                    }

                    // Items whose condition is false are removed after all items are added. A
                    // child with condition "&Mode = 'DSP'" yields "If not (&Mode = 'DSP')", the
                    // RemoveItem call and "EndIf".
                    foreach (ActionNode action in this.Children)
                    {
                        if (!string.IsNullOrEmpty(action.GetConditionText()))
                        {
                            sb.AppendLine("If not (" + action.GetConditionText() + ")");
                            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                            sb.AppendLine("EndIf");
                        }
                    }
                    return sb.ToString();
                }
                return string.Empty;
            }
            else if (event_type == Event_Type.HideActionsButtons)
            {
                // For the Original_Version generator outside grid columns, this sets the user
                // control's header caption and marks every child button visible. Other generators,
                // or a node inside a grid column, get an empty string.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original_Version)
                {
                    StringBuilder sb = new StringBuilder();
                    if (!IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");
                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                        }
                    }

                    return sb.ToString();
                }
                return string.Empty;
            }

            // Event types other than Load, Refresh and HideActionsButtons are unsupported and
            // throw.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GetGridActionColumnClass()
        {
            // The column class depends on this group's 1-based position among its sibling
            // ActionGroupNodes.
            return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetActionGroupPositionInGrid()
        {
            List<ActionGroupNode> actionGroups = ((BaseDesignerNode)this.Parent).GetChildrenByType<ActionGroupNode>().ToList();
            // The first ActionGroupNode under the parent gets 1, the second gets 2, and so on.
            return (actionGroups.IndexOf(this) + 1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            // Only the New_Version generator emits this code. It clears the combo and, for a
            // non-empty Caption, adds a placeholder item with an empty key, optionally wrapped in
            // the ComboActionStartCaption and ComboActionEndCaption symbols. GetMethod's "please
            // select" case relies on that empty key.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.New_Version)
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

                if (!String.IsNullOrEmpty(Caption))
                {
                    if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
                    }
                }
            }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Region and Position are mutually exclusive under an ActionsNode, with Position used
            // when the ActionsNode sits in a grid. Neither is shown for other parents, and every
            // other property stays visible.
            if (propertyName == "Region")
            {
                return (Parent is ActionsNode) && !(Parent.Parent is BaseGridNode);
            }
            else
            if (propertyName == "Position")
            {
                if (Parent is ActionsNode)
                {
                    return (Parent.Parent is BaseGridNode);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Validation can only add a warning about element position under older form defaults;
            // it always returns true and never blocks.
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        /// <summary>Verifies if the combo is initialized in the Load event.</summary>
        /// <returns>true if it has to be initialized in the Load event.</returns>
        internal bool IsInitializedInLoadEvent()
        {
            // Checks any ancestor, not only the direct parent, so a group nested deeper in a grid
            // column or freestyle section still counts as initialized in Load.
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        public string GetVisibilityCheckCondition()
        {
            // The Original_Version generator tests the user control's visibility; other generators
            // treat the group as visible while the combo holds at least one item.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Original_Version)
            {
                return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }
        public bool HasConditionalVisibility()
        {
            // False when there are no ActionNode children; otherwise true if any child's
            // visibility is conditional.
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

        public string GetCaption()
        {
            // Exposes the raw Caption property to the grid action-group interface.
            return Caption;
        }

        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            // The cast is applied lazily, so a child that is not an IStandardGridActionGroupMember
            // fails only when the sequence is enumerated.
            return Children.Cast<IStandardGridActionGroupMember>();
        }
    }
}

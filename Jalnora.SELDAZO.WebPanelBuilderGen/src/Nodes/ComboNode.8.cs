/*
 * A designer node for a combo-box action selector. It declares a text combo variable and, when
 * placed in grid columns, a bitmap action variable. It then emits form markup in grid and non-grid
 * shapes, and event code that branches on the selected item to run each child action's code.
 * Initialization code fills the combo with one item per child action, loads and checks security
 * data, and removes items whose permission or condition fails. The parent node type
 * (GridColumnsNode, ActionsNode or other) and the ExecuteComboActionOnClick setting pick the
 * branch in nearly every generator method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using LanviRa.Resources;

using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Names come from these templates with {InternalName} replaced; for internal name "Sel" the
    /// combo variable is "Sel_Combo" and the event is 'E_Sel'. GetMethod emits at most one of Event
    /// and ClickEvent, depending on ExecuteComboActionOnClick.
    /// </summary>
    [MethodDef("Event", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    //Grid Table definition for NoSkip=true
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    //Grid Table definition for NoSkip=false
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
    //Image definition
    [ControlDef("ActionControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible=false)]
    public class ComboNode : NoSkipAction, IWebFormAction, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IInitialize
    {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) {}

        //Properties
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            // When non-empty, Caption becomes a placeholder item with an empty key
            // (AppendClearComboContentsCode) and turns on the "please select" case in GetMethod;
            // its default comes from GetDefaultValue via the designer settings.
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            // Inserted verbatim inside a !'...' literal in the generated msg call when the
            // placeholder item is selected.
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }
        //Layout
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(true)]
        public override bool NoSkip
        {
            // Shown in the property grid only when the parent is neither an ActionsNode nor a
            // GridColumnsNode (see IsVisibleProperty).
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Layout")]
        [System.ComponentModel.DefaultValue(Region_Enum.Left)]
        [System.ComponentModel.Description("Position")]
        public Region_Enum Region
        {
            // Shown only under an ActionsNode that is not inside a grid; Position takes over in
            // the grid case.
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver()]
        [System.ComponentModel.Category("Layout")]
        [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            // Shown only under an ActionsNode inside a grid; the allowed values come from
            // GetValues.
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        //INodeGetValues implementation
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a list of values; any other property name gets an empty sequence.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
                // The responsive generator has its own layout object, so the regions offered
                // depend on which generator the root web form uses.
                if (webform.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebPanel)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webform.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(webform.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
                }
                // Each available actions region becomes an item whose stored value and displayed
                // text are the same string.
                return layoutObject.AvailableActionsRegions.Select(s => { return new ValuesItem(s, s); });
            }
            return Enumerable.Empty<ValuesItem>();
        }

        //INodeGetDefaultValue implementation
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only Caption and PleaseSelectItemMessage have defaults here, both read from the
            // designer settings. Any other name throws with the property name and node path, so a
            // new property that uses this resolver needs a case added.
            switch (propertyName)
            {
                case "Caption":
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorCaption;
                    return true;
                case "PleaseSelectItemMessage":
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().PleaseSelectItemMessage;
                    return true;
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        //IVariablesGenerator implementation
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // The combo is a VARCHAR variable whose item keys are the child actions' internal
            // names; it is the value GetMethod branches on.
            Variable comboVariable = new Variable(variablesPart);
            comboVariable.Type = eDBType.VARCHAR;
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");   //Combo variable represent the inner control.

            BaseDesignerNode parent = Parent;
            // Only a grid-column combo needs a bitmap variable, because in a grid the trigger
            // image is its own column. Outside a grid the image is the ActionControl control
            // instead.
            if (parent is GridColumnsNode)
            {
                Variable actionVariable = new Variable(variablesPart);
                actionVariable.Type = eDBType.BITMAP;
                yield return new FormVariable(actionVariable, "Action");
            }
        }

        //IWebFormGenerator implementation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> actProperties;
            // In grid columns the combo and the optional trigger image are emitted as grid
            // columns. Elsewhere they are a standalone variable and an image control.
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> comboProperties = new Dictionary<string, object>();
                // The combo column has an empty title, no auto-resize and a fixed width from the
                // settings.
                comboProperties["ColTitleExpression"] = String.Empty;
                comboProperties["ColAutoResize"] = false;
                comboProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), String.Empty, String.Empty, true, null, comboProperties));
                // The trigger column is only needed when selecting an item does not itself run the
                // action; otherwise ClickEvent handles the selection and no image is emitted.
                if (!FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    actProperties = new Dictionary<string, object>();
                    actProperties["ColTitleExpression"] = String.Empty;
                    actProperties["ColAutoResize"] = false;
                    // Binds a click on the image column to the 'E_{InternalName}' event that
                    // GetMethod produces for the "Event" id.
                    actProperties["eventGX"] = GetEventNameFromId("Event");
                    actProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    actProperties["title"] = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, String.Empty, true, null, actProperties));
                }
            }
            else
            {
                // Outside a grid the combo gets the LanviRaEnhancedCombo class, and the trigger is
                // the {InternalName} image control with the Image_Action class.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null));
                if (!FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    actProperties = new Dictionary<string, object>();
                    // The alt attribute is added only when a tooltip is configured; the tooltip is
                    // also passed separately as the image title argument.
                    if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        actProperties.Add("alt", FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip, actProperties));
                }
            }
            return sb.ToString();
        }

        //IWebFormGenerator implementation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // The abstract layout follows the same grid/non-grid split as GetWebForm.
            if (Parent is GridColumnsNode)
            {
                return GetAbstractWebFormInGrid();
            }
            else
            {
                return GetAbstractWebFormOutsideGrid();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            // Builds a one-row table: the first cell holds the combo with its label hidden, and a
            // second cell holds the trigger image only in explicit-click mode.
            StringBuilder sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboControlInfoProperties = new Dictionary<string, object>();
            comboControlInfoProperties["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, comboControlInfoProperties));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            // Same condition as in GetWebForm: the image cell exists only when the combo selection
            // does not run the action by itself.
            if (!FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                Dictionary<string, object> imageActionProperties;
                imageActionProperties = new Dictionary<string, object>();
                imageActionProperties.Add("eventGX", GetEventNameFromId("Event"));
                imageActionProperties.Add("title", FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImage.ToString(), imageActionProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> imageActionProperties;

            // In a grid the combo becomes a plain grid column, followed by the bitmap Action
            // column when explicit-click mode is on.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, String.Empty, null, null));

            if (!FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                imageActionProperties = new Dictionary<string, object>();
                // The image column gets an empty title, a fixed width, a tooltip and the binding
                // to the 'E_{InternalName}' event.
                imageActionProperties["ColTitleExpression"] = String.Empty;
                imageActionProperties["ColAutoResize"] = false;
                imageActionProperties.Add("eventGX", GetEventNameFromId("Event"));

                imageActionProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageWidth;
                imageActionProperties["title"] = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, imageActionProperties));
            }

            return sb.ToString();
        }

        //Methods for implementing IMethodsGenerator
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            // Handles only the two method ids declared on the class; any other id throws with the
            // node name and path.
            if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
            {
                Settings.WebPanelDesignerSettings settings = (Settings.WebPanelDesignerSettings)Settings.WebPanelDesignerSettings.Get(((KBObjectPart)this.FormDesignerPart).Model);
                // A parent ActionsNode that handles action invocation generates the dispatch
                // itself, so returning null here keeps the method out of the output.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                {
                    return null;
                }
                // ClickEvent is produced only with ExecuteComboActionOnClick on, and Event only
                // with it off, so exactly one of the two is ever emitted.
                if (method.InternalId == "ClickEvent")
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

                StringBuilder sb = new StringBuilder();
                // With no child actions the method returns an empty string rather than null, so an
                // empty body is still generated.
                if (GetChildrenByType<ActionNode>().Any())
                {
                    sb.AppendLine("Do Case");
                    // The empty key is the placeholder item added in AppendClearComboContentsCode,
                    // so running the event while it is selected shows the message instead of doing
                    // anything.
                    if (!String.IsNullOrEmpty(Caption))
                    {
                        sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
                        sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
                    }

                    foreach (ActionNode action in GetChildrenByType<ActionNode>())
                    {
                        // Keys match the AddItem keys from Initialize. For a child named "Delete"
                        // this emits Case &Sel_Combo = !'Delete' followed by that action's
                        // generated body.
                        sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                        sb.AppendLine(action.GenerateMainMethodContentForAction());
                    }
                    sb.AppendLine("EndCase");

                    // Resets the selection to the empty value after the action runs.
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
                }
                return sb.ToString();
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
        }

        /// <summary>
        /// The generated events take no parameters; null signals that none are emitted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            //not has any parameter
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // The generated method's parameter list is not preserved from user edits.
            return false;
        }

        //NoSkipAction implementation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Supplies NoSkipAction with the container table used when NoSkip is on.
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the enclosing grid when the combo sits in grid columns, is nested in a combo
        /// that sits in grid columns, or lies under a FreeStyleSection. In that last case it
        /// returns the grid that owns the section, and otherwise null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                else if (this.Parent is ComboNode)
                {
                    if (this.Parent.Parent is GridColumnsNode)
                    {
                        return GetParent<BaseGridNode>();
                    }
                }
                // An XPath-style ancestor query on the node tree; a null result means the combo is
                // not inside any free-style section.
                FreeStyleSectionNode node = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (node != null)
                {
                    return node.GetParent<BaseGridNode>();
                }
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            // Shares one activity list with other nodes. Index starts at beforeIndex and advances
            // once per child action that produces security load code, so the positions across
            // nodes stay contiguous.
            int index = beforeIndex;
            StringBuilder sb = new StringBuilder(), sbEnd = new StringBuilder();
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                var loadSecuritySDTCode = action.GenerateSecuritySDTLoadCode(tabs);
                if (loadSecuritySDTCode != null)
                {
                    sb.Append(loadSecuritySDTCode);
                    // The check for each secured action removes its item from the combo when the
                    // activity list entry at that index is not authorized; {0} is the root's list
                    // variable, {1} the index and {2} the indent.
                    sbEnd.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), index++, tabs);
                    sbEnd.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
                    sbEnd.AppendFormat("\r\n{0}EndIf", tabs);
                }
            }
            loadSDT = sb.ToString();

            checkPermission = sbEnd.ToString();
            // For example, with beforeIndex 3 and two secured actions, the checks use items 3 and
            // 4, afterIndex is 5 and the method returns true. With no secured actions it returns
            // false and both outputs are empty.
            afterIndex = index;

            //If where are some actions with security, return true.
            return (afterIndex != beforeIndex);
        }        

        //IInitialize implementation
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // A combo inside grid columns or a free-style section must be filled in Load, since
            // rows are built per line; any other combo must be filled in Refresh. A call for the
            // wrong event throws.
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }

                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }
                // Under an ActionsNode that initializes its actions itself, or under an
                // ActionsNode inside a grid, the combo contributes no code of its own here.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                {
                    return String.Empty;    //The ComboNode has been initialized together with another type of action
                }

                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return String.Empty; //The ComboNode has been initialized together with another type of action
                }

                StringBuilder sb = new StringBuilder();
                // Only a grid-column combo in Load sets its bitmap Action variable from the
                // configured selector image name.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)  //If the combo is a column of the grid, define the image in the Action column.
                {
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ComboSelectorImage.GetName(((KBObjectPart)FormDesignerPart).Model), tabs );
                }
                // Clearing first and then adding the placeholder makes it the first item. Each
                // child then adds an item keyed by its internal name and shown with its caption.
                // Every child is cast to ActionNode, so a child of any other type throws.
                AppendClearComboContentsCode(tabs, sb);
                foreach (ActionNode action in Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
                }
                
                // Each child's security is asked for with the "LoadSDT" part and index i; a
                // non-empty result means the child is secured. For children A (unsecured), B and
                // C, B gets index 1 and C gets index 2.
                bool isFirstChild = true;
                int i = 1;
                StringBuilder securityStringBuilder = new StringBuilder();
                foreach (IInitialize child in Children)
                {
                    string sdtLoad = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
                    if (!String.IsNullOrEmpty(sdtLoad))
                    {
                        // The activity list is created only once, and only if at least one child
                        // is secured, so unsecured combos emit no list code.
                        if (isFirstChild)
                        {
                            isFirstChild = false;
                            sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(sdtLoad);
                        // The "CheckSecurity" code is gathered with the same index as its load
                        // code and emitted only after the single authorization call below.
                        securityStringBuilder.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
                    }
                }
                //If there is some children with security SDT, we need to create the call to check security
                if (!isFirstChild)
                {
                    // One authorization call covers all loaded entries; it must come after every
                    // load line and before any check that reads IsAuthorized.
                    sb.AppendFormat("\r\n{1}K2BIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(securityStringBuilder);
                }

                foreach (ActionNode action in Children)
                {
                    // Condition removal runs after the security checks. The condition text is
                    // inserted as-is inside If not (...), so it must already be a valid expression
                    // in the generated language.
                    Jalnora.Genexus.Common.CustomTypes.ParseableString condition = action.Condition;
                    if (condition != null && !String.IsNullOrEmpty(condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.None)
            {
                // Nothing is generated for the Start event. Any event type other than None, Load
                // or Refresh throws with the node description.
                return String.Empty;  //This node doesn't have to initialize in Start event.
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(String tabs, StringBuilder sb)
        {
            // Empties the combo and, when Caption is set, adds the placeholder with an empty key.
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (!String.IsNullOrEmpty(Caption))
            {
                // With start/end captions enabled and Caption "Actions", the item text becomes the
                // start symbol + 'Actions' + the end symbol. Otherwise it is just 'Actions'. The
                // caption is inserted without escaping.
                if (FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // A null or empty row class still emits an assignment of "", so a class set by an
            // earlier row is cleared.
            if (String.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Position applies only to an ActionsNode parent inside a grid, and Region only to one
            // outside a grid. NoSkip is hidden under an ActionsNode or in grid columns. Every
            // other property is visible.
            switch (propertyName)
            {
                case "Position":
                    return (Parent is ActionsNode) && (Parent.Parent is BaseGridNode);
                case "Region":
                    return (Parent is ActionsNode) && !(Parent.Parent is BaseGridNode);
                case "NoSkip":
                    return (Parent is ActionsNode)? false : !(Parent is GridColumnsNode);
            }
            return true;
        }


        //Custom methods
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent()
        {
            // True when any ancestor is a GridColumnsNode or FreeStyleSectionNode; Initialize uses
            // it to decide between the Load and Refresh events.
            return (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>());
        }

        /// <summary>
        /// Gets the check expression for apply the visibility conditions of each action children of current combo node.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // A runtime test of whether the combo still holds any item after the security and
            // condition removals in Initialize.
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// Determines if current combo node has any child node with some condition.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // True when at least one child action reports conditional visibility.
            return (from a in GetChildrenByType<ActionNode>() where a.HasConditionalVisibility() select a).Any();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Fixed help page identifier handed to the designer for this node type.
            return 19954;
        }
    }
}

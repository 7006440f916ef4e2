/*
 * Turns an action group in a web panel designer into generated form markup, layout, variables,
 * event code and initialization code, built around a combo of child actions and a trigger. Most
 * generation methods first check the root WebFormNode's WebFormGenerator (GXumnom or GXux) and
 * whether the parent is a GridColumnsNode, and then pick a different output shape. The generated
 * names come from the class-level Def attributes through GetVariableNameFromId,
 * GetControlNameFromId and GetEventNameFromId. Child ActionNode objects contribute their own
 * captions, event bodies, security code and conditions, which this node stitches together.
 * Behaviour switches such as ExecuteComboActionOnClick are read from WebPanelDesignerSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each Def attribute registers an id, such as "Combo", "Action", "Event" or "ActionGroupUC",
    /// with a name template in which {InternalName} is replaced per node. The methods below refer
    /// to these ids, so renaming an id here breaks the lookups that use it.
    /// </summary>
    [ControlDef("ActionGroupContents", ControlType_Enum.Table, ControlVisibilityType_Enum.Version2, "ActionGroupContents_{InternalName}", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Version2, "&{InternalName}_Combo.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Version2, "{InternalName}_Action", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Version2, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Version2, "{InternalName}_Combo", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Version2, "'E_{InternalName}'", true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Table, ControlVisibilityType_Enum.Version2, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Version2, "'UpdateVisibility_{InternalName}'", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
    {
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        /// <summary>
        /// An empty Caption turns off both the placeholder combo item in
        /// AppendClearComboContentsCode and the "nothing selected" case in GetMethod. The default
        /// value is read from the designer settings in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

        /// <summary>
        /// The text emitted as msg(...) when the event fires with an empty combo selection. It only
        /// appears in generated code when Caption is non-empty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage { get { return GetPropertyValue<string>("PleaseSelectItemMessage"); } set { SetPropertyValue("PleaseSelectItemMessage", value); } }

        /// <summary>
        /// Unlike the other properties, this value is read and written through the shared
        /// ElementRelativePositionProperty on Attributes rather than through the node's property
        /// bag.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get
            {
                return ElementRelativePositionProperty.Instance.GetValue(Attributes);
            }
            set
            {
                ElementRelativePositionProperty.Instance.SetValue(Attributes, value);
            }
        }

        /// <summary>
        /// Shown in the designer only when the parent is an ActionsNode that is not under a grid
        /// (see IsVisibleProperty).
        /// </summary>
        [Category("Layout"),
        NodePropertyDefinition,
        Description("Position"),
        BaseDesignerNodeVisibleResolver("OnParentChange"),
        DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get
            {
                return GetPropertyValue<Region_Enum>("Region");
            }
            set
            {
                SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// The allowed values come from GetValues and are the action regions offered by the form's
        /// layout object. The property is shown only when the parent ActionsNode sits under a
        /// BaseGridNode, which is the reverse of the rule for Region.
        /// </summary>
        [Category("Layout"),
        NodePropertyDefinition,
        BaseDesignerNodeValuesResolver,
        BaseDesignerNodeVisibleResolver("OnParentChange"),
        DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get
            {
                return GetPropertyValue<string>("Position");
            }
            set
            {
                SetPropertyValue("Position", value);
            }
        }

        /// <summary>
        /// Enumeration of the values shown in the grid value
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only "Position" has a value list, and any other property name yields an empty
            // sequence. The responsive layout object is used for the GXumnom generator and the
            // regular layout object otherwise. Each region name becomes a ValuesItem whose value
            // and text are identical.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;

                WebFormNode parent = FormDesignerPart.RootElement as WebFormNode;

                if (parent.WebFormGenerator == WebFormGenerators_Enum.GXumnom)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(parent.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(parent.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            // Only the two settings-backed properties have defaults, and each is returned with
            // true. Any other name throws instead of returning false, so the attribute wiring must
            // not route other properties here.
            switch (propertyName)
            {
                case "Caption":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
                    break;
                case "PleaseSelectItemMessage":
                    value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
                    break;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

        #region IWebFormAction implementation
        /// <summary>
        /// The action id exposed to the web form is simply the node's Name.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return Name; }
        }

        /// <summary>
        /// Group actions are always generated.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }
        #endregion

        /// <summary>
        /// A lazy iterator, so the variables are created only as the caller enumerates them. The
        /// "Combo" variable is always produced as VARCHAR with ControlType 0. The BITMAP "Action"
        /// variable exists only when the group is a grid column, and it matches the grid-only uses
        /// in GetWebForm and Initialize.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
        {
            {
                Variable v = new Variable(variablesPart);
                v.Type = eDBType.VARCHAR;
                v.SetPropertyValue("ControlType", 0);
                yield return (new FormVariable(v, "Combo"));

                if (this.Parent is GridColumnsNode)
                {
                    v = new Variable(variablesPart);
                    v.Type = eDBType.BITMAP;
                    yield return (new FormVariable(v, "Action"));
                }
            }
        }

        /// <summary>
        /// Inside grid columns the output is one combo column, plus an image column bound to the
        /// group's Event when the action is not run on combo click. Outside a grid the output is
        /// the combo variable plus an image control that raises the Event. The settings object is
        /// fetched again for each value read.
        /// </summary>
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            {
                if ((this.Parent is GridColumnsNode))
                {
                    Dictionary<string, object> propertiesDict = new Dictionary<string, object>();
                    propertiesDict["ColTitleExpression"] = string.Empty;
                    propertiesDict["ColAutoResize"] = false;
                    propertiesDict["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;

                    sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, propertiesDict));

                    // When ExecuteComboActionOnClick is set, the combo's own Click event runs the
                    // selected action (see GetMethod), so no separate trigger column is emitted.
                    if (!((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
                    {
                        propertiesDict = new Dictionary<string, object>();
                        propertiesDict["ColTitleExpression"] = string.Empty;
                        propertiesDict["ColAutoResize"] = false;
                        propertiesDict["eventGX"] = this.GetEventNameFromId("Event");
                        propertiesDict["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
                        propertiesDict["title"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;

                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, propertiesDict));
                    }
                }
                else
                {
                    sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

                    if (!((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
                    {
                        Dictionary<string, object> anchorProperties = new Dictionary<string, object>();

                        // The alt attribute is added only for a non-empty tooltip. The tooltip is
                        // still passed as the image's own text argument in either case.
                        if (!String.IsNullOrEmpty(((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip))
                        {
                            anchorProperties.Add("alt", ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip);
                        }

                        sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"),
                                                        "Image_Action",
                                                        ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage.ToString(),
                                                        this.GetEventNameFromId("Event"),
                                                        ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip, anchorProperties));
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Grid columns get one generated piece per child action. Elsewhere the group becomes a
        /// single user control that holds a button for each child.
        /// </summary>
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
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
        /// Builds a user control whose HeaderCaption is Caption, with a responsive table in its
        /// "Contents" slot. Each ActionNode child gets one row and cell holding a button bound to
        /// that child's own Event. Children of other types are skipped by GetChildrenByType.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();

            {
                Dictionary<string, object> propertiesDict = new Dictionary<string, object>();
                propertiesDict.Add("HeaderCaption", this.Caption);
                sb.Append(WebLayoutHelper.BeginUserControl(this.Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", propertiesDict));
                sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));
                foreach (ActionNode item in GetChildrenByType<ActionNode>())
                {
                    {
                        sb.Append(WebLayout.BeginTableRow());
                        sb.Append(WebLayout.BeginTableCell());
                        sb.Append(WebLayout.Button(item.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", item.Caption, item.GetEventNameFromId("Event")));
                        sb.Append(WebLayout.EndTableCell());
                        sb.Append(WebLayout.EndTableRow());
                    }
                }
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndUserControl());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Simply concatenates each child's GenerateActionInGrid output in child order. No children
        /// gives an empty string.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();
            {
                foreach (ActionNode item in GetChildrenByType<ActionNode>())
                {
                    {
                        sb.Append(item.GenerateActionInGrid());
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the GXumnom generator needs header setup, and it delegates to every child action.
        /// For other generators nothing is appended.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXumnom)
            {
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    action.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        /// <summary>
        /// Under GXux the whole group is one combo column, so the class is set on that column. For
        /// rowClass "Odd" and a combo variable named G_Combo, this emits &amp;G_Combo.ColumnClass =
        /// "Odd", and a null or empty rowClass emits an empty string literal. Other generators pass
        /// the class on to each child action's own column.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXux)
            {
                if (!String.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
                }
                else
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
                }
            }
            else
            {
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    action.AppendConditionalCellClassCode(sb, rowClass);
                }
            }
        }

        /// <summary>
        /// Produced only for GXumnom outside grid columns, and null otherwise. The group user
        /// control is shown when any child's ActionControl is visible and hidden otherwise. With
        /// children A and B the condition reads "If A.Visible = True or B.Visible = True".
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXumnom && !this.IsInsideParentType<GridColumnsNode>())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => a.GetControlNameFromId("ActionControl") + ".Visible = True")));
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }
        /// <summary>
        /// Returns the methods contents.
        /// </summary>
        /// <param name="method">Method contents </param>
        /// <returns></returns>
        public override string GetMethod(MethodDefAttribute method)
        {
            StringBuilder sb = null;
            WebPanelDesignerSettings settings = null;
            string internalId = method.InternalId;

            // The GXumnom check comes before the settings are loaded, so that generator never
            // reads the settings here.
            if (internalId == "Event" || internalId == "ClickEvent")
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXumnom)
                {
                    return null;
                }
                settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                {
                    return null; //The parent handles the invocation
                }
                // With click execution on, only ClickEvent gets a body. With it off, only Event
                // does.
                if (internalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
                {
                    return null;
                }
                if (internalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
                {
                    return null;
                }

                sb = new StringBuilder();
                // With no child actions the result is an empty string rather than null.
                if (GetChildrenByType<ActionNode>().Any())
                {
                    sb.AppendLine("Do Case");
                    // This case compares against the empty value of the placeholder item added by
                    // AppendClearComboContentsCode, so picking the placeholder shows the message
                    // instead of running an action.
                    if (!(String.IsNullOrEmpty(this.Caption)))
                    {
                        sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
                        sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                    }

                    foreach (ActionNode item in GetChildrenByType<ActionNode>())
                    {
                        {
                            sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + item.InternalName + "'");
                            sb.AppendLine(item.GenerateMainMethodContentForAction());
                        }
                    }

                    sb.AppendLine("EndCase");
                    // After dispatch the combo is reset to the empty selection, which is the
                    // placeholder value when one exists.
                    sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
                }
                return sb.ToString();
            }
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, Path));
        }
        /// <summary>
        /// Returns the methods Parameters
        /// </summary>
        /// <param name="method">Method contents</param>
        /// <returns></returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        /// <summary>
        /// Fake method which always indicates that the user parameters must not be kept.
        /// </summary>
        /// <param name="method">DAttribute corresponding to the method</param>
        /// <returns>Always returns false</returns>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Resolves the name registered by the Table_ComboActionNoSkipContainer ControlDef.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return (string)this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Returns the owning grid when the group is a grid column, or when it is nested in another
        /// ActionGroupNode that is a grid column. Otherwise it returns the grid of the nearest
        /// FreeStyleSection ancestor. Null means the group is not tied to any grid row.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyleSection != null)
                {
                    return freeStyleSection.GetParent<BaseGridNode>();
                }
                return null;
            }
        }

        /// <summary>
        /// For each child whose SDT load code is non-null, the load code is appended along with an
        /// If block that hides the action when ActivityList.Item(index) is not authorized. The
        /// index advances only for such children. With beforeIndex 3 and two qualifying children,
        /// items 3 and 4 are used, afterIndex is 5 and the method returns true. With none, it
        /// returns false and both strings are empty.
        /// </summary>
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sblist = new StringBuilder();

            StringBuilder sbPermissions = new StringBuilder();

            {
                afterIndex = beforeIndex;
                foreach (ActionNode action in GetChildrenByType<ActionNode>())
                {
                    {
                        string event1 = action.GenerateSecuritySDTLoadCode();

                        if (event1 != null)
                        {
                            sblist.Append(event1);

                            sbPermissions.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), (object)afterIndex));

                            action.HideAction(sbPermissions);

                            sbPermissions.AppendLine("EndIf");

                            afterIndex = afterIndex + 1;
                        }
                    }
                }
            }

            loadSDT = sblist.ToString();
            checkPermission = sbPermissions.ToString();
            return afterIndex != beforeIndex;
        }

        #region IInitialize implmentation
        /// <summary>
        /// Refresh and Load produce combo-filling code, Start produces GXumnom visibility setup,
        /// and any other event type throws. The first two checks enforce placement: a group inside
        /// grid columns or a FreeStyleSection may be initialized only in Load, and any other group
        /// only in Refresh.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                }
                if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                }
                // When the enclosing ActionsNode initializes its actions itself, or sits under a
                // grid, this node emits nothing, which avoids duplicate code.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXux)
                {
                    StringBuilder sb = new StringBuilder();

                    // The image for the grid's trigger column is loaded only in Load and only when
                    // the "Action" variable exists, which is in grid columns (see GetVariables).
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Action") + ".FromImage(" + this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
                    }

                    // The combo is cleared before items are added, so running this code again
                    // rebuilds the list instead of appending to it.
                    AppendClearComboContentsCode(tabs, sb);


                    // Each child becomes an item whose value is its InternalName and whose text is
                    // its Caption. GetMethod matches on the same InternalName values.
                    foreach (ActionNode action in Children)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
                    }

                    // The first child that yields "LoadSDT" code triggers creation of the activity
                    // list. actionIndex is post-incremented only after the matching
                    // "CheckSecurity" call, so both parts of a child share one index. With
                    // children A (has code), B (none) and C (has code), A uses 1 and C uses 2.
                    bool isFirst = true;
                    int actionIndex = 1;
                    StringBuilder checkSecuritySDTActionCode = new StringBuilder();
                    foreach (IInitialize action in Children)
                    {
                        {
                            string result = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);
                            if (!String.IsNullOrEmpty(result))
                            {
                                if (isFirst)
                                {
                                    isFirst = false;
                                    sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
                                }
                                sb.AppendLine(result);
                                checkSecuritySDTActionCode.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
                            }
                        }
                    }
                    // All loads must come before the single authorization call, and the per-action
                    // checks come after it, so the checks read authorized results.
                    if (!isFirst)
                    {
                        sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
                        sb.Append(checkSecuritySDTActionCode);
                    }

                    // Conditions are applied last, removing the item of any child whose condition
                    // text evaluates to false at runtime.
                    foreach (ActionNode action in Children)
                    {
                        {
                            if (!String.IsNullOrEmpty(action.GetConditionText()))
                            {
                                sb.AppendLine("If not (" + action.GetConditionText() + ")");
                                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
                                sb.AppendLine("EndIf");
                            }
                        }
                    }

                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            else if (event_type == Event_Type.Start)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXumnom)
                {
                    StringBuilder sb = new StringBuilder();

                    if (!(this.IsInsideParentType<GridColumnsNode>()))
                    {
                        // Outside grid columns, Start sets the user control's header caption and
                        // makes every child control visible.
                        sb.AppendLine(this.GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + this.Caption + "\"");

                        foreach (ActionNode action in GetChildrenByType<ActionNode>())
                        {
                            {
                                sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
                            }
                        }
                    }

                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
            }
        }
        #endregion

        /// <summary>
        /// The column class depends on this group's 1-based position among the sibling
        /// ActionGroupNode objects.
        /// </summary>
        internal string GetGridActionColumnClass()
        {
            return Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid());
        }

        /// <summary>
        /// IndexOf is 0-based, so the first sibling group yields 1 and the third yields 3.
        /// </summary>
        private int GetActionGroupPositionInGrid()
        {
            return this.Parent.GetChildrenByType<ActionGroupNode>().ToList().IndexOf(this) + 1;
        }

        /// <summary>
        /// Emitted only under GXux, where the group is a runtime combo. If Caption is non-empty, a
        /// placeholder item with an empty value is added first. Depending on
        /// AddStartEndCaptionInComboActions, its text is wrapped in the K2BSymbols start and end
        /// captions.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXux)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");
                if (!String.IsNullOrEmpty(this.Caption))
                {
                    if (((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + this.Caption + "' + K2BSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                    }
                }
            }
        }

        /// <summary>
        /// Region and Position are mutually exclusive, and both are hidden unless the parent is an
        /// ActionsNode. Any other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    return this.Parent is ActionsNode ? !(this.Parent.Parent is BaseGridNode) : false;
                case "Position":
                    return this.Parent is ActionsNode ? this.Parent.Parent is BaseGridNode : false;
            }
            return true;
        }

        /// <summary>
        /// Validation can only add a warning to the output. It always returns true, so it never
        /// blocks the node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        /// <summary>
        /// Checks if this action is initialized in the load event of the FSS
        /// </summary>
        /// <returns>true if it's located inside a grid or a FSS, false otherwise</returns>
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Gives the runtime test for "the group is shown". Under GXumnom this is the user
        /// control's Visible flag; otherwise it is whether the combo holds any items.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXumnom)
            {
                return this.GetControlNameFromId("ActionGroupUC") + ".Visible = True";
            }
            else
            {
                return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
            }
        }

        /// <summary>
        /// True when at least one child action has conditional visibility. No children gives false.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

        public string GetCaption()
        {
            return this.Caption;
        }


        /// <summary>
        /// The cast is applied lazily to every child, so each child must implement
        /// IStandardGridActionGroupMember when the sequence is enumerated.
        /// </summary>
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return this.Children.Cast<IStandardGridActionGroupMember>();
        }
    }
}

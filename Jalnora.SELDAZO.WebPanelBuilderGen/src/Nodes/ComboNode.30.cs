/*
 * Turns a designer node into a combo box whose items are its child actions, and generates every
 * artifact that combo needs: variables, classic and abstract web form markup, event code, security
 * checks and initialization code. Code generation branches on whether the parent is a
 * GridColumnsNode (one combo per grid row) or not. The ExecuteComboActionOnClick setting decides
 * whether the action runs from the combo's own Click event or from a separate action image, and
 * the markup and method generators must agree on that choice. Item keys are the child actions'
 * InternalName values, and the same keys are used by AddItem, RemoveItem and the Do Case dispatch.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	/// <summary>
	/// The ids in these attributes ("Combo", "Action", "ActionControl", "Event", "ClickEvent", and
	/// the table ids) are the strings this class passes to GetVariableNameFromId,
	/// GetControlNameFromId and GetEventNameFromId, so renaming one side requires renaming the
	/// other.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ActionControl", ControlType_Enum.ClientAndServer, ControlVisibilityType_Enum.OnlyServer, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.ClientAndServer, ControlVisibilityType_Enum.OnlyServer, "Table_ComboActionsContainer_{InternalName}", true)]

    [VariableDef("Action", VariableVisibilityType_Enum.OnlyServer, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.OnlyServer, "{InternalName}_Combo", false)]


	[MethodDef("ClickEvent", MethodType_Enum.ClientAndServer, MethodVisibilityType_Enum.OnlyServer, "&{InternalName}_Combo.Click", true)]
    [MethodDef("Event", MethodType_Enum.ClientAndServer, MethodVisibilityType_Enum.OnlyServer, "'E_{InternalName}'", true)]

    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.ClientAndServer, ControlVisibilityType_Enum.OnlyServer, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// When non-empty, Caption adds a blank-keyed first item to the combo and a matching
        /// "please select" case to the event code. Its default comes from the settings through
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Text shown by msg() when the event fires while the blank-keyed Caption item is selected;
        /// it is emitted only when Caption is non-empty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Visibility is decided by IsVisibleProperty: hidden under an ActionsNode or a
        /// GridColumnsNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(true)]
        public override bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Shown only when the combo sits in an ActionsNode that is not directly inside a grid;
        /// Position covers the grid case.
        /// </summary>
        [System.ComponentModel.DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Layout")]
        [System.ComponentModel.Description("Position")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The allowed values come from GetValues, and the property is shown only for an
        /// ActionsNode directly inside a grid, the reverse of Region.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Supplies the dropdown values for Position from the layout object of the root web form;
        /// every other property gets an empty list.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layout;
                // The root element is assumed to be a WebFormNode; with any other root the as-cast
                // yields null and the next line fails.
                WebFormNode webformNode = FormDesignerPart.RootElement as WebFormNode;

                // The responsive Angular generator keeps its own layout object, so the layout is
                // chosen by the form's generator before the cache lookup.
                if(webformNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveAngularGeneratorLayout)
                {
                    layout = LayoutObjectCache.GetLayoutObject(webformNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layout = LayoutObjectCache.GetLayoutObject(webformNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region string serves as both the stored value and the displayed text.
                return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            else
            {
                return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// Resolves the two properties marked with a default value resolver from the
        /// WebPanelDesignerSettings of the form; any other name throws, so adding the resolver
        /// attribute to a new property also needs a branch here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
                return true;
            }
            else if (propertyName == "PleaseSelectItemMessage")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
                return true;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
        }

        /// <summary>
        /// Iterator, so variables are produced lazily as the caller enumerates. The VARCHAR combo
        /// variable is always produced; the BITMAP Action variable only when the combo is a grid
        /// column, because only the in-grid markup shows the action image as a variable.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable comboVariable = new Variable(variablesPart);
            comboVariable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
            // Marks the variable's ControlType with the Combo member of ControlTypeEnum, stored as
            // its integer value.
            comboVariable.SetPropertyValue("ControlType", (int)Jalnora.SELDAZO.Common.Helpers.UIModel.Web.ControlTypeEnum.Combo);

            yield return (new FormVariable(comboVariable, "Combo"));

            if (Parent is GridColumnsNode)
            {
                yield return (new FormVariable(
                    new Variable(variablesPart)
                    {
                        Type = Jalnora.Genexus.Common.eDBType.BITMAP
                    }
                    , "Action")
                );
            }
        }

        /// <summary>
        /// Classic web form markup. In a grid it emits grid column variables; outside a grid it
        /// emits a plain variable plus an Image control bound to the "Event" method.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder code = new StringBuilder();

            if ((Parent is GridColumnsNode))
            {
                // Untitled, non-resizing column whose width comes from the settings.
                Dictionary<string, object> columnsAttributes = new Dictionary<string, object>();
                columnsAttributes["ColTitleExpression"] = string.Empty;
                columnsAttributes["ColAutoResize"] = false;
                columnsAttributes["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                code.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, columnsAttributes));

                // With ExecuteComboActionOnClick the combo's Click event runs the action (see
                // GetMethod), so the separate action image column is omitted.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    columnsAttributes = new Dictionary<string, object>();
                    columnsAttributes["ColTitleExpression"] = string.Empty;
                    columnsAttributes["ColAutoResize"] = false;
                    columnsAttributes["eventGX"] = GetEventNameFromId("Event");
                    columnsAttributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    columnsAttributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    code.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, "", true, null, columnsAttributes));
                }

                return code.ToString();

            }
            else
            {
                // Outside a grid the action image is a control named from "ActionControl", not the
                // "Action" variable, which GetVariables does not create in this case.
                code.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> imgAttributes = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip; the tooltip is
                    // still passed to Image separately.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                        imgAttributes.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    code.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imgAttributes));
                }
                return code.ToString();
            }
        }

        /// <summary>
        /// Abstract layout markup, split into the in-grid and outside-grid forms the same way as
        /// GetWebForm.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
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
        /// Wraps the combo in a one-row table named from "Table_ComboActionContainer": the first
        /// cell holds the combo, and a second cell holds the action image when the action is not
        /// run on click.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder code = new StringBuilder()
                .Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"))
                .Append(WebLayoutHelper.BeginTableRow())
                .Append(WebLayoutHelper.BeginTableCell());

            // labelPosition "None" renders the combo with no label.
            Dictionary<string, object> variableAttributes = new Dictionary<string, object> { { "labelPosition", "None" } };

            code.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variableAttributes));

            code.Append(WebLayoutHelper.EndTableCell());

            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                Dictionary<string, object> imgAttributes = new Dictionary<string, object>();
                // eventGX binds the image to the 'E_{InternalName}' method produced by GetMethod
                // for "Event".
                imgAttributes["eventGX"] = GetEventNameFromId("Event");
                imgAttributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                code.Append(WebLayoutHelper.BeginTableCell());

                code.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), imgAttributes));

                code.Append(WebLayoutHelper.EndTableCell());
            }

            code.Append(WebLayoutHelper.EndTableRow());
            code.Append(WebLayoutHelper.EndTable());

            return code.ToString();
        }

        /// <summary>
        /// In-grid abstract form: the combo as a simple grid variable, followed by an untitled
        /// Action image column wired to the "Event" method when the action is not run on click.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder code = new StringBuilder();

            code.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));

            if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                Dictionary<string, object> columnsAttributes = new Dictionary<string, object>();

                columnsAttributes["ColTitleExpression"] = string.Empty;
                columnsAttributes["ColAutoResize"] = false;
                columnsAttributes["eventGX"] = GetEventNameFromId("Event");
                columnsAttributes["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                columnsAttributes["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                code.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, columnsAttributes));
            }

            return code.ToString();
        }

        /// <summary>
        /// Produces the body for "Event" or "ClickEvent"; any other id throws. Only one of the two
        /// gets code: with ExecuteComboActionOnClick true, ClickEvent gets the Do Case and Event
        /// returns null; with it false, the reverse. A parent ActionsNode that handles invocation
        /// suppresses both.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            if (internalId.Equals("Event") || internalId.Equals("ClickEvent"))
            {
                WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

                if (Parent is ActionsNode)
                {
                    if (((ActionsNode)Parent).HandlesActionInvocation)
                        return null;
                }

                if (internalId.Equals("ClickEvent"))
                {
                    if (!settings.ExecuteComboActionOnClick)
                        return null;
                }
                else if (settings.ExecuteComboActionOnClick)
                {
                    return null;
                }

                StringBuilder code = new StringBuilder();
                // With no ActionNode children the result is an empty string rather than null.
                if (GetChildrenByType<ActionNode>().Count() > 0)
                {
                    code.Append("Do Case");
                    // The blank key '' is the value of the Caption item added by
                    // AppendClearComboContentsCode, so selecting it shows PleaseSelectItemMessage
                    // instead of running an action.
                    if (!string.IsNullOrEmpty(Caption))
                    {
                        code.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
                        code.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
                    }
                    foreach (ActionNode item in GetChildrenByType<ActionNode>())
                    {
                        code.AppendLine();
                        // Each case compares the combo value with the child's InternalName, the
                        // key used when Initialize adds the item, and then inlines that action's
                        // main method content.
                        code.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), item.InternalName);
                        code.AppendLine();
                        code.Append(item.GenerateMainMethodContentForAction());
                    }
                    code.Append("\r\nEndCase");
                }
                return code.ToString();
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
            }
        }


        /// <summary>
        /// The generated methods take no parameters, and user-edited parameters are not kept.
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
        /// Finds the grid this combo acts on per row: directly through grid columns, through a
        /// parent combo that sits in grid columns, or through an enclosing FreeStyleSection's grid;
        /// otherwise null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode) return GetParent<BaseGridNode>();

                if (Parent is ComboNode && Parent.Parent is GridColumnsNode) return GetParent<BaseGridNode>();

                FreeStyleSectionNode belongingFreeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

                if (belongingFreeStyleSection == null)
                {
                    return null;
                }
                else
                    return belongingFreeStyleSection.GetParent<BaseGridNode>();
            }
        }
        /// <summary>
        /// Collects security code for the child actions that produce SDT load code. Each one adds
        /// an authorization check at the next ActivityList index and removes its item from the
        /// combo when unauthorized. Example: beforeIndex 3 with two such children emits checks on
        /// Item(3) and Item(4), sets afterIndex to 5 and returns true.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sbLoadSDT = new StringBuilder();
            StringBuilder sbCheckPermission = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode actionChild in GetChildrenByType<ActionNode>())
            {
                string sdtLoadSdtCode = actionChild.GenerateSecuritySDTLoadCode(tabs); if (sdtLoadSdtCode != null)
                {
                    sbLoadSDT.Append(sdtLoadSdtCode);
                    sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    sbCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionChild.InternalName, tabs);
                    sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
                    afterIndex += 1;
                }
            }

            loadSDT = sbLoadSDT.ToString();
            checkPermission = sbCheckPermission.ToString();

            // Returns true only when at least one child contributed code.
            return !(afterIndex == beforeIndex);
        }

        #region IInitialize members

        /// <summary>
        /// Emits Load or Refresh code that fills the combo; OnDisplayMode produces nothing and any
        /// other event type throws.
        /// </summary>
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // Combos inside grid columns or a FreeStyleSection must be initialized in Load,
                // and all others in Refresh; calling with the other event throws.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                else if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));


                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                    return string.Empty; //action initialization will be handled by the parent actionsNode

                // Under an ActionsNode that is inside a grid, the ActionsNode produces the
                // initialization even when it does not report HandlesActionInitialization.
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    return string.Empty; //action initialization will be handled by the parent actionsNode

                StringBuilder sb = new StringBuilder();

                // Only the grid combo's Action bitmap variable needs loading from the settings
                // image, and only in Load.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)//grid combo
                {
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
                }

                // Clears the combo and re-adds the optional Caption item first, so the action
                // items below start from an empty list.
                AppendClearComboContentsCode(tabs, sb);

                // foreach casts each child, so every child is expected to be an ActionNode; the
                // AddItem key is InternalName and the text is Caption.
                foreach (ActionNode actionNode in Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), actionNode.InternalName, actionNode.Caption, tabs);
                }

                {
                    // Every child is asked twice with the same index: "LoadSDT" for load code,
                    // then "CheckSecurity" for the check. The index advances only for children
                    // that return code, so indices stay dense: if children 1 and 3 of three return
                    // code, they use indices 1 and 2.
                    bool first = true;
                    int securityIndex = 1;
                    var checkPermissionsCode = new StringBuilder();

                    foreach (IInitialize child in Children)
                    {
                        string childCode = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", securityIndex);
                        if (!string.IsNullOrEmpty(childCode))
                        {
                            if (first)
                            {
                                first = false;
                                // The ActivityList is created once, just before the first piece of
                                // load code.
                                sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                            }
                            sb.Append(childCode);
                            // The post-increment passes the current index to the check, matching
                            // the index used by the LoadSDT call above.
                            checkPermissionsCode.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", securityIndex++));
                        }
                    }

                    // The authorization call and the checks are emitted only when some child
                    // produced load code; the call must run after every item is loaded and before
                    // the checks read IsAuthorized.
                    if (!first)
                    {
                        sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        sb.Append(checkPermissionsCode);
                    }
                }

                // Actions with a non-empty Condition are removed from the combo when the condition
                // is false; this runs after the security removals.
                foreach (ActionNode actionNode in Children)
                {
                    if (actionNode.Condition != null && !string.IsNullOrEmpty(actionNode.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.OnDisplayMode)
            {
                return string.Empty;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
            }
        }

        /// <summary>
        /// Emits the Clear call and, when Caption is set, a first item with the blank key ''. The
        /// item text is either Caption between the start and end caption symbols or Caption alone,
        /// chosen by AddStartEndCaptionInComboActions. Caption is written inside single quotes
        /// unescaped.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

            if (!string.IsNullOrEmpty(Caption))
            {
                if(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                else //the combo should have a Please select... entry (user editable)
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
            }
        }


        /// <summary>
        /// Always emits a ColumnClass assignment for the combo: rowClass when non-empty, otherwise
        /// an empty class.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (!string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + @".ColumnClass = """ + rowClass + "\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
        }

        #endregion


        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Property visibility by placement. Region shows under an ActionsNode outside a grid,
        /// Position under an ActionsNode inside a grid, and NoSkip only when the parent is neither
        /// an ActionsNode nor a GridColumnsNode. All other properties are visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Region")
            {
                if (Parent is ActionsNode)
                    return !(Parent.Parent is BaseGridNode);
                return false;
            }
            if (propertyName == "Position")
            {
                if (Parent is ActionsNode)
                    return Parent.Parent is BaseGridNode;
                return false;
            }
            if (propertyName == "NoSkip")
            {
                if (Parent is ActionsNode)
                    return false;
                return !(Parent is GridColumnsNode);
            }

            return true;
        }

        #endregion
        /// <summary>
        /// True when any ancestor is a GridColumnsNode or a FreeStyleSectionNode; Initialize uses
        /// it to pick Load over Refresh.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// The combo counts as visible while it holds any item; the blank Caption item added by
        /// AppendClearComboContentsCode counts too.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// True when any child ActionNode reports conditional visibility.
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

/*
 * Models an action group in the web panel designer: a node that gathers its child ActionNode items
 * behind one selector and produces everything the generated panel needs for it. Its output depends
 * on two things: whether the root WebFormNode uses the Transaction or ResponsiveDesign generator,
 * and whether the group sits in a GridColumnsNode. In Transaction mode the group becomes a combo
 * variable that is filled in Load or Refresh, dispatched with a Do Case in its event, and
 * optionally triggered through an image. In ResponsiveDesign mode it becomes a K2BT_ActionGroup
 * user control holding one button per child, made visible at Start and hidden by the
 * UpdateVisibility subroutine when no child is visible. The ids passed to GetVariableNameFromId,
 * GetControlNameFromId and GetEventNameFromId, such as "Combo", "Action", "ActionGroupUC" and
 * "Event", match the ids declared in the class attributes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Options;
    using Artech.Common.Diagnostics;
    using Artech.Common.Properties;
    using Artech.Common.Services;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Extensions;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.Common.Utils;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeDefinitions;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    /// <summary>
    /// Each attribute declares a variable, control or method by an internal id, with a name
    /// template built from {InternalName}. The generation methods below refer to these items only
    /// by that id.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
    [ControlDef("ActionGroupUC", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("ActionGroupContents", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
    public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues,
        IStandardGridActionGroupColumn, IStandardGridColumn
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Text of the empty first combo item and the responsive header caption. When it is empty,
        /// both the placeholder item and the "please select" case in the event are left out.
        /// GetDefaultValue answers for this name with ComboSelectorCaption.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Message shown by the generated event when the combo still holds the empty placeholder
        /// value. GetDefaultValue answers for this name with the PleaseSelectItemMessage setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Stored through ElementRelativePositionProperty on Attributes rather than through
        /// GetPropertyValue, so its value lives wherever that helper keeps it.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Shown only when IsVisibleProperty finds an ActionsNode parent that is not under a grid;
        /// Position covers the grid case.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Description("Position")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only for an ActionsNode parent inside a BaseGridNode. Its choices come from
        /// GetValues, so the region list follows the form's layout object.
        /// </summary>
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Only "Position" has a value list; every other property name gets an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                // The layout object is chosen by generator: ResponsiveDesign reads
                // ResponsiveLayoutObject, any other generator reads LayoutObject. Both are loaded
                // through LayoutObjectCache for the part's model.
                WebFormNode form = FormDesignerPart.RootElement as WebFormNode;
                if (form.WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(form.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(form.LayoutObject.EntityKey, FormDesignerPart.Model);
                }
                // Each available region name is used as both the stored value and the displayed
                // text.
                return from s in layoutObject.AvailableActionsRegions select new ValuesItem(s, s);
            }
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Supplies defaults only for Caption and PleaseSelectItemMessage, read from the designer
        /// settings each time it is called. It returns true for both; any other property name
        /// throws, and the message includes the name and this node's Path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
            }
            else if (propertyName == "PleaseSelectItemMessage")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

        /// <summary>
        /// The node's Name doubles as the action id.
        /// </summary>
        string IWebFormAction.Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        /// <summary>
        /// A lazy iterator. The Combo variable is always produced as a VARCHAR with ControlType set
        /// to 0. The BITMAP Action variable is produced only under a GridColumnsNode, which matches
        /// GetWebForm and Initialize, as they refer to Action only in that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            variable.Type = eDBType.VARCHAR;
            variable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(variable, "Combo");
            if (this.Parent is GridColumnsNode)
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, "Action");
            }
        }

        /// <summary>
        /// Emits the Transaction-style form. Inside grid columns it emits a combo column and, when
        /// ExecuteComboActionOnClick is off, an image column that fires the group's Event. Outside
        /// a grid it emits the combo variable and, under the same setting, an image control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Column title is emptied and auto-resize disabled so the width comes solely from
                // ComboSelectorWidth.
                properties["ColTitleExpression"] = string.Empty;
                properties["ColAutoResize"] = false;
                properties["ColWidth"] = settings.ComboSelectorWidth;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, properties));
                // With ExecuteComboActionOnClick on, picking an item runs the action directly, so
                // no trigger image column is added.
                if (!settings.ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> cellProperties = new Dictionary<string, object>();
                    cellProperties["ColTitleExpression"] = string.Empty;
                    cellProperties["ColAutoResize"] = false;
                    // The image cell is bound to the group's Event, whose body GetMethod builds
                    // when on-click execution is off.
                    cellProperties["eventGX"] = this.GetEventNameFromId("Event");
                    cellProperties["ColWidth"] = settings.ComboSelectorImageWidth;
                    cellProperties["title"] = settings.ComboSelectorImageTooltip;
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, cellProperties));
                }
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));
                if (!settings.ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip; the tooltip is
                    // still passed separately to the Image call.
                    if (!string.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
                    {
                        properties.Add("alt", settings.ComboSelectorImageTooltip);
                    }
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), settings.ComboSelectorImageTooltip, properties));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Inside grid columns each child renders its own in-grid markup; elsewhere the children
        /// are wrapped in a user control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return this.Parent is GridColumnsNode ? GetAbstractWebFormInGrid() : GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Builds a K2BT_ActionGroup user control whose HeaderCaption is the Caption. Its
        /// "Contents" slot holds a table with one row and one cell per child ActionNode. With no
        /// ActionNode children the table is still opened and closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();
            var parameters = new Dictionary<string, object>();
            parameters.Add("HeaderCaption", Caption);
            sb.Append(WebLayoutHelper.BeginUserControl(Model, this.GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", parameters));
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(this.GetControlNameFromId("ActionGroupContents"), "Contents"));
            foreach (ActionNode child in base.GetChildrenByType<ActionNode>())
            {
                sb.Append(WebLayout.BeginTableRow());
                sb.Append(WebLayout.BeginTableCell());
                // Each button uses the child's own control name, caption and Event, so clicking it
                // runs the child's event, not the group's.
                sb.Append(WebLayout.Button(child.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", child.Caption, child.GetEventNameFromId("Event")));
                sb.Append(WebLayout.EndTableCell());
                sb.Append(WebLayout.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
            return sb.ToString();
        }

        /// <summary>
        /// No wrapper is emitted; the result is just the children's GenerateActionInGrid output
        /// concatenated in child order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
            {
                sb.Append(actionNode.GenerateActionInGrid());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only ResponsiveDesign forms get header initialization, and it is delegated entirely to
        /// the children. Other generators append nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            IEnumerable<ActionNode> children = this.GetChildrenByType<ActionNode>();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
            {
                foreach (ActionNode child in children)
                {
                    child.AppendColumnHeaderInitialization(sb);
                }
            }
        }

        /// <summary>
        /// In Transaction mode the whole group is one combo column, so the class is set once on the
        /// combo and the children are not visited. For example, a rowClass of "Odd" gives
        /// &amp;&lt;combo variable&gt;.ColumnClass = "Odd". Otherwise each child appends its own
        /// code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, String rowClass)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction)
            {
                if (string.IsNullOrEmpty(rowClass))
                {
                    sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.ColumnClass = \"\"");
                }
                else
                {
                    sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.ColumnClass = \"{rowClass}\"");
                }
                return;
            }

            var children = this.GetChildrenByType<ActionNode>();
            foreach (ActionNode child in children)
            {
                child.AppendConditionalCellClassCode(sb, rowClass);
            }
        }

        /// <summary>
        /// Produces a body only for ResponsiveDesign forms outside grid columns; otherwise it
        /// returns null. The user control is shown when at least one child's ActionControl is
        /// visible and hidden otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UpdateVisibility")]
        public string GenerateUpdateVisibilitySubroutineCode()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign && !this.IsInsideParentType<GridColumnsNode>())
            {
                var sb = new StringBuilder();
                // The child visibility tests are joined with " or ". For example, two children
                // give "If <first>.Visible = True or <second>.Visible = True".
                sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select(a => $"{a.GetControlNameFromId("ActionControl")}.Visible = True")));
                sb.AppendLine($"{this.GetControlNameFromId("ActionGroupUC")}.Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine($"{this.GetControlNameFromId("ActionGroupUC")}.Visible = False");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Handles only the Event and ClickEvent ids; any other id throws. It returns null for
        /// ResponsiveDesign forms, where each child button raises its own event, and when an
        /// ActionsNode parent handles invocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.InternalId != "Event" && method.InternalId != "ClickEvent")
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
            }

            WebFormGenerators_Enum webFormGenerator = (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
            if (webFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
            {
                return null;
            }
            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
            {
                return null;
            }
            // Exactly one of the two events receives code. ClickEvent gets it when
            // ExecuteComboActionOnClick is true, Event when it is false. For example, with the
            // setting false, ClickEvent returns null and Event continues.
            bool isClickEvent = method.InternalId == "ClickEvent";
            if (isClickEvent != settings.ExecuteComboActionOnClick)
            {
                return null;
            }

            var sb = new StringBuilder();
            var actions = this.GetChildrenByType<ActionNode>();
            // With no ActionNode children the result is an empty string rather than an empty Do
            // Case.
            if (actions.Any())
            {
                sb.AppendLine("Do Case");
                // The empty-value case exists only when Caption is set, because only then does
                // AppendClearComboContentsCode add the item whose value is empty.
                if (!string.IsNullOrEmpty(Caption))
                {
                    sb.AppendLine($"Case &{this.GetVariableNameFromId("Combo")} = !''");
                    sb.AppendLine($"msg(!'{PleaseSelectItemMessage}')");
                }
                foreach (ActionNode child in actions)
                {
                    // Each case matches the child's InternalName, which is the value Initialize
                    // gives that child's combo item.
                    sb.AppendLine($"Case &{this.GetVariableNameFromId("Combo")} = !'{child.InternalName}'");
                    sb.AppendLine(child.GenerateMainMethodContentForAction());
                }
                sb.AppendLine("EndCase");
                // Resets the combo after any case has run.
                sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.SetEmpty()");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The generated event takes no parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-written parameters are not kept for these methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Names the container table after the Table_ComboActionNoSkipContainer control declared on
        /// the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid whose rows carry this group. This covers a group directly under grid
        /// columns, a group nested in another group under grid columns, and a group anywhere inside
        /// a FreeStyleSection, where the grid is found from the section. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();

                if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
                    return this.GetParent<BaseGridNode>();

                //Grids aren't immediate children of FreeStyleSection.
                FreeStyleSectionNode parentFreeStyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (parentFreeStyle != null)
                    return parentFreeStyle.GetParent<BaseGridNode>();
                return null;
            }
        }

        /// <summary>
        /// Collects security code from each child that yields SDT load code. The check for a child
        /// reads ActivityList item afterIndex before that index is incremented. For example, with
        /// beforeIndex 3 and two such children, items 3 and 4 are checked, afterIndex ends at 5,
        /// and the method returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            afterIndex = beforeIndex;

            StringBuilder checkSb = new StringBuilder();

            StringBuilder sb = new StringBuilder();

            var actions = this.GetChildrenByType<ActionNode>();

            foreach (ActionNode action in actions)
            {
                var loadCode = action.GenerateSecuritySDTLoadCode();
                if (loadCode != null)
                {
                    sb.Append(loadCode);
                    // A child whose item is not authorized has its hide code placed between this
                    // If and EndIf.
                    checkSb.AppendLine($"If not &{this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")}.Item({afterIndex}).IsAuthorized");
                    action.HideAction(checkSb);
                    checkSb.AppendLine("EndIf");
                    afterIndex++;
                }
            }

            loadSDT = sb.ToString();
            checkPermission = checkSb.ToString();
            // True only if at least one child contributed code; otherwise both outputs are empty
            // strings.
            return afterIndex != beforeIndex;
        }

        /// <summary>
        /// Generates event code by event type. Load and Refresh are checked against where the group
        /// must be filled: inside grid columns or a FreeStyleSection it must be Load, elsewhere
        /// Refresh, and a mismatch throws. Start serves the responsive user control. Any other
        /// event type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                else if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }

                // When an ActionsNode parent handles initialization, or the parent ActionsNode
                // sits under a grid, the group emits nothing here.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                else if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                {
                    return string.Empty;//If it's the child of a grid, the initialization is handled by the grid.
                }

                // Only the Transaction generator fills the combo; for other generators Load and
                // Refresh produce an empty string.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction)
                {
                    StringBuilder sb = new StringBuilder();
                    // In a grid column the Action image is loaded from ComboSelectorImage only in
                    // Load.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                    {
                        //Assign the combo button.
                        sb.AppendLine($"&{this.GetVariableNameFromId("Action")}.FromImage({FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model)})");
                    }
                    // The combo is cleared first so that repeated events do not duplicate items.
                    // After the optional caption placeholder, each child is added with its
                    // InternalName as the value and its Caption as the text.
                    AppendClearComboContentsCode(tabs, sb);
                    foreach (ActionNode child in Children.OfType<ActionNode>())
                    {
                        sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.AddItem(!'{child.InternalName}', !'{child.Caption}')");
                    }

                    // Each IInitialize child is first asked for LoadSDT code with the current
                    // index. Only a child that returns code gets the matching CheckSecurity call.
                    // index2 is post-incremented in that second call, so both calls for a child
                    // share one index, and children without load code use none. For example, if
                    // the first and third children produce code, they use indexes 1 and 2.
                    bool first = true;
                    int index2 = 1;
                    StringBuilder securityCode = new StringBuilder();
                    foreach (var child in Children.OfType<IInitialize>())
                    {
                        var code = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index2);//Generate load SDT
                        if (!string.IsNullOrEmpty(code))
                        {
                            // The activity list variable is created once, just before the first
                            // child's load code.
                            if (first)
                            {
                                first = false;
                                sb.AppendLine($"&{FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")} = new SELDAZOActivityList()");
                            }
                            sb.AppendLine(code);
                            securityCode.AppendLine(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index2++));//Generate check security, increments index2.
                        }
                    }
                    // The authorization call runs once, after all load code and before the checks
                    // that read its results. It is skipped when no child produced load code.
                    if (!first)
                    {
                        sb.AppendLine($"SELDAZOIsAuthorizedActivityList.Call(&{FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList")})");
                        sb.Append(securityCode);
                    }

                    // Items whose child condition is false at run time are removed after the
                    // security checks.
                    foreach (ActionNode child in Children.OfType<ActionNode>())
                    {
                        if (!string.IsNullOrEmpty(child.GetConditionText()))
                        {
                            sb.AppendLine($"If not ({child.GetConditionText()})");
                            sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.RemoveItem(!'{child.InternalName}')");
                            sb.AppendLine("EndIf");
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
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
                {
                    StringBuilder sb = new StringBuilder();
                    if (!IsInsideParentType<GridColumnsNode>())
                    {
                        sb.AppendLine($"{this.GetControlNameFromId("ActionGroupUC")}.HeaderCaption = \"{Caption}\"");
                        foreach (ActionNode child in GetChildrenByType<ActionNode>())
                        {
                            sb.AppendLine($"{child.GetControlNameFromId("ActionControl")}.Visible = True");
                        }
                    }
                    return sb.ToString();
                }
                return string.Empty;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
            }
        }

        /// <summary>
        /// Maps the group's 1-based position among its siblings to a column class. For example, the
        /// second ActionGroupNode under the same parent uses index 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetGridActionColumnClass()
        {
            int index = GetActionGroupPositionInGrid();
            return CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetActionGroupPositionInGrid()
        {
            // Only ActionGroupNode siblings are counted, so other siblings do not shift the
            // position.
            ActionGroupNode[] groups = this.Parent.GetChildrenByType<ActionGroupNode>().ToList().ToArray();
            return Array.IndexOf(groups, this) + 1; //Column is 1-based.
        }

        /// <summary>
        /// Transaction only: clears the combo and, when Caption is set, adds the placeholder item
        /// with an empty value. Its text is the Caption, wrapped in the start and end symbols when
        /// AddStartEndCaptionInComboActions is on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction)
            {
                sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.Clear()");
                if (!string.IsNullOrEmpty(Caption))
                {
                    if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                    {
                        sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '{Caption}' + SELDAZOSymbols.ComboActionEndCaption)");
                    }
                    else
                    {
                        sb.AppendLine($"&{this.GetVariableNameFromId("Combo")}.AddItem(!'', '{Caption}')");
                    }
                }
            }
        }

        #region IBaseDesignerNode

        /// <summary>
        /// Region and Position are mutually exclusive. Region shows for an ActionsNode parent
        /// outside a grid, Position for one inside a BaseGridNode. Every other property stays
        /// visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Region")
                return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
            else if (propertyName == "Position")
                return Parent is ActionsNode && Parent.Parent is BaseGridNode;
            return true;
        }

        /// <summary>
        /// Adds any warning through ElementRelativePositionProperty and always returns true, so
        /// this node never fails validation here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }


        #endregion

        /// <summary>
        /// True anywhere below a GridColumnsNode or a FreeStyleSectionNode, not only as a direct
        /// child. Initialize uses this to decide whether Load or Refresh must fill the combo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Responsive forms test the user control's visibility, which UpdateVisibility maintains.
        /// Other generators test whether the combo still has items, for example "&amp;&lt;combo
        /// variable&gt;.Count &gt; 0".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
                return $"{GetControlNameFromId("ActionGroupUC")}.Visible = True";
            else
                return $"&{GetVariableNameFromId("Combo")}.Count > 0";
        }

        /// <summary>
        /// True if any child ActionNode has conditional visibility; false when there are none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        /// <summary>
        /// Returns a fixed help page id that is the same for every instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19954;
        }

        #region IStandardGridActionGroupColumn Members

        /// <summary>
        /// Exposes Caption as the grid action-group column caption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCaption()
        {
            return Caption;
        }

        /// <summary>
        /// Cast is lazy, so a child that does not implement IStandardGridActionGroupMember throws
        /// InvalidCastException when the sequence is enumerated, not here. Unlike the other
        /// methods, this one includes every child, not only ActionNode ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
        {
            return Children.Cast<IStandardGridActionGroupMember>();
        }

        #endregion
    }
}

/*
 * Defines a designer node that turns its child ActionNode entries into a combo box of actions,
 * along with the generated code that fills the combo, secures it and runs the chosen action.
 * GetVariables, GetWebForm and GetAbstractWebForm emit the combo variable. Unless the settings run
 * the action on combo click, they also emit an image or grid column that fires the "Event" method.
 * Placement under a GridColumnsNode switches each of these to a grid-column form. Initialize
 * writes code that clears the combo, adds one item per child, loads and checks an activity list,
 * and removes items whose condition fails. GetMethod writes a Do Case that runs the selected
 * child's action, and ExecuteComboActionOnClick decides whether Event or ClickEvent receives that
 * body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attributes declare the internal ids used throughout the class: variables "Combo" and
    /// "Action", methods "Event" and "ClickEvent", and the controls "ActionControl",
    /// "Table_ComboActionContainer" and "Table_ComboActionNoSkipContainer". The ids passed to
    /// GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId below are the ones
    /// declared here.
    /// </summary>
    [VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Combo.Click", true)]
    [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.TableContainer, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.TableContainer, ControlVisibilityType_Enum.Internal, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.TableContainer, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
    {

        /// <summary>
        /// ComboNode declares no fields of its own. Its properties are read and written through
        /// GetPropertyValue and SetPropertyValue, using their own names as keys.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) 
			: base(parent, formDesignerPart) { }

		/// <summary>
		/// Caption is the text of the first, empty-keyed combo item and also guards the
		/// please-select check. When it is empty, AppendClearComboContentsCode adds no placeholder
		/// item and GetMethod emits no empty-value case. GetDefaultValue supplies
		/// ComboSelectorCaption from the settings.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Caption"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Caption", value); }
		}

        /// <summary>
        /// This is the message the generated Do Case shows when the combo value is empty. GetMethod
        /// only uses it when Caption is not empty. Its default comes from the settings'
        /// PleaseSelectItemMessage in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }
        
        /// <summary>
        /// Un Combo es NO skipped siempre
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            // Defaults to true. IsVisibleProperty hides this property when the parent is an
            // ActionsNode or a GridColumnsNode.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

		/// <summary>
		/// Region is shown only for a combo under an ActionsNode whose own parent is not a
		/// BaseGridNode; see IsVisibleProperty.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
		}

        /// <summary>
        /// Position is shown only for a combo under an ActionsNode inside a BaseGridNode, which is
        /// the opposite case to Region. Its choices come from GetValues.
        /// </summary>
        [Category("Layout")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValuesResolver]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Only "Position" has a list of values: the action regions of the layout object used by
        /// the root web form. Each region string is offered as both value and text. A WebPanel
        /// generator reads the responsive layout object, and any other generator reads the plain
        /// one. Any other property name yields an empty sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layoutObject = null;
                    WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey,FormDesignerPart.Model);                        
                    }
                    else
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }
            
                    return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Resolves defaults for Caption and PleaseSelectItemMessage from the form designer part's
        /// WebPanelDesignerSettings, and reports success for both. Any other property name throws
        /// WebPanelDesignerException carrying the property name and the node Path. A new property
        /// resolved this way therefore needs its own case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /// <summary>
        /// Lazily yields the variables this node needs. A VARCHAR "Combo" variable with ControlType
        /// set to 0 is always yielded. An image-typed "Action" variable is added only under a
        /// GridColumnsNode. That Action variable backs the grid column from GetWebForm and the
        /// FromImage line that Initialize writes on Load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            Variable comboVariable = new Variable(variablesPart) {Type = eDBType.VARCHAR};
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");
            if (Parent is GridColumnsNode)
            {
                yield return new FormVariable(new Variable(variablesPart) {Type = eDBType.BLOB_GXIMAGE}, "Action");
            }
        }

        /// <summary>
        /// Builds the classic web form markup. Inside grid columns, the combo becomes a grid column
        /// of ComboSelectorWidth with no title and no auto-resize. Outside a grid, it is a plain
        /// variable. When ExecuteComboActionOnClick is off, a second control triggers "Event": a
        /// grid column on the Action variable inside a grid, or an image control outside it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // Both dictionaries start as null. imageprops is built only outside grids, and
            // variableprops is replaced for each grid column.
            Dictionary<string, object> variableprops = null, imageprops = null;
            if (Parent is GridColumnsNode)
            {
                variableprops = new Dictionary<string, object>();
                variableprops["ColTitleExpression"] = string.Empty;
                variableprops["ColAutoResize"] = false;
                variableprops["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

                sb.Append(Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true,
                                                                      null, variableprops));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    // A fresh dictionary is created so the combo column's properties do not carry
                    // over into the action column. The action column sets the event, its own image
                    // width and the tooltip as title.
                    variableprops = new Dictionary<string, object>();
                    variableprops["ColTitleExpression"] = string.Empty;
                    variableprops["ColAutoResize"] = false;
                    variableprops["eventGX"] = GetEventNameFromId("Event");
                    variableprops["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    variableprops["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null,
                                                                          String.Empty, true, null, variableprops));
                }
            }
            else
            {
                sb.Append(Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    imageprops = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip. The tooltip is also
                    // passed as its own argument in every case.
                    if (!String.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        imageprops.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action",
                                                                   FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),                                                               
                                                                   GetEventNameFromId("Event"),
                                                                   FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageprops));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The abstract layout output follows the same grid/non-grid split as GetWebForm and
        /// delegates to one of the two private builders below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return Parent is GridColumnsNode ? GetAbstractWebFormInGrid() : GetAbstractWebFormOutsideGrid();
        }

        /// <summary>
        /// Wraps the combo in a one-row table named from "Table_ComboActionContainer". The first
        /// cell holds the combo variable, passing "LanviRaEnhancedCombo" with labelPosition None.
        /// When actions do not run on click, a second cell holds the image that fires "Event", with
        /// the tooltip as title. Table, row and cell are opened and closed in nested Begin/End
        /// pairs, and any added cell must keep that order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings s = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> variableprops = new Dictionary<string, object>();
            variableprops["labelPosition"] = "None";

            StringBuilder sb = new StringBuilder();

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variableprops));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            if (!s.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> imageprops = new Dictionary<string, object>();
                imageprops["eventGX"] = GetEventNameFromId("Event");
                imageprops["title"] = s.ComboSelectorImageTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                    GetControlNameFromId("ActionControl"), "Image_Action",
                    FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
                    imageprops));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// This is the grid-column form for the abstract layout. The combo column gets
        /// ComboSelectorWidth and no auto-resize. When actions do not run on click, an Action
        /// column is appended that fires "Event" and carries its own width and tooltip.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb;
            Dictionary<string, object> variableprops;
            sb = new StringBuilder();
            variableprops = new Dictionary<string, object>();

            WebPanelDesignerSettings s = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            variableprops["ColAutoResize"] = false;
            variableprops["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, variableprops));

            if (!s.ExecuteComboActionOnClick)
            {
                variableprops = new Dictionary<string, object>();

                variableprops["ColTitleExpression"] = string.Empty;
                variableprops["ColAutoResize"] = false;
                variableprops["eventGX"] = GetEventNameFromId("Event");
                variableprops["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                variableprops["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, variableprops));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces the body of the "Event" or "ClickEvent" method, returning null when no body
        /// should be generated. Null is returned when the parent ActionsNode handles action
        /// invocation itself. Otherwise, exactly one of the two methods gets a body: ClickEvent
        /// when ExecuteComboActionOnClick is on, and Event when it is off. Any other method id
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            string id = method.InternalId;
            if (id == "Event" || id == "ClickEvent")
            {
                // Settings are read here through WebPanelDesignerSettings.Get on the model, while
                // the other methods use GetSettingsProperties on the form designer part.
                WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                {
                    return null;
                }

                // For example, with ExecuteComboActionOnClick true, "Event" returns null in the
                // else branch, while "ClickEvent" falls through and builds the case list.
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

                // The body is a Do Case whose branches compare the combo value with each child
                // action's InternalName and inline that action's main method content. With no
                // ActionNode children, the result is an empty string rather than null. For
                // example, a Caption with children A and B gives an empty-value case that shows
                // PleaseSelectItemMessage, then cases for 'A' and 'B', then EndCase.
                StringBuilder caseClick = new StringBuilder();
                if (GetChildrenByType<ActionNode>().Count() > 0)
                {
                    caseClick.Append("Do Case");
                    // This empty-value case pairs with the placeholder item that
                    // AppendClearComboContentsCode adds with an empty key when Caption is set.
                    if (!String.IsNullOrEmpty(Caption))
                    {
                        caseClick.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
                        caseClick.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
                    }
                    foreach (ActionNode action in GetChildrenByType<ActionNode>())
                    {
                        caseClick.AppendLine();
                        caseClick.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName);
                        caseClick.AppendLine();
                        caseClick.Append(action.GenerateMainMethodContentForAction());
                    }
                    caseClick.Append("\r\nEndCase");
                }
                return caseClick.ToString();
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, Path));
        }

        /// <summary>
        /// No parameters are generated for either event method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition passed in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// The container name reported here is the NoSkip table, not the
        /// "Table_ComboActionContainer" table that GetAbstractWebFormOutsideGrid opens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("Table_ComboActionNoSkipContainer");
        }

        /// <summary>
        /// Finds the grid this combo belongs to when it sits in a grid row. That is the case when
        /// it is directly in grid columns, when it is a child of a combo that is in grid columns,
        /// or when it is anywhere under a FreeStyleSection ancestor, whose BaseGridNode from
        /// GetParent is returned. Otherwise the result is null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                if (this.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }

                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }

                // The query uses an ancestor axis, so a FreeStyleSection at any depth above this
                // node matches. When none is found, the result falls through to null.
                FreeStyleSectionNode freeStyle = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if (freeStyle != null)
                {
                    return freeStyle.GetParent<BaseGridNode>();
                }

                return null;
            }
        }


        #region IActionWebFormGenerator members

        /// <summary>
        /// For each child action that produces security load code, appends that code plus an If
        /// block that removes the action's item from the combo when its entry in the root's
        /// activity list is not authorized. Entries are numbered upward from beforeIndex, one per
        /// action with load code, and afterIndex returns the next free number. For example,
        /// beforeIndex 3 with two such actions checks items 3 and 4 and sets afterIndex to 5. The
        /// method returns true only if at least one action contributed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder loadSecurity = new StringBuilder();
            StringBuilder checkSecurity = new StringBuilder();
            afterIndex = beforeIndex;
            foreach (ActionNode action in GetChildrenByType<ActionNode>())
            {
                string loadCode = action.GenerateSecuritySDTLoadCode(tabs);
                if (loadCode != null)
                {
                    loadSecurity.Append(loadCode);
                    // The item index is the current afterIndex, taken before the increment below,
                    // so it matches the position of the load code just appended.
                    checkSecurity.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                    checkSecurity.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
                    checkSecurity.AppendFormat("\r\n{0}EndIf", tabs);
                    afterIndex++;
                }
            }
            loadSDT = loadSecurity.ToString();
            checkPermission = checkSecurity.ToString();
            return afterIndex != beforeIndex;
        }

        #endregion

        #region Implementation of IInitialize

        /// <summary>
        /// Generates the combo's fill code for the Load or Refresh event, and returns empty for
        /// CustomInitialize. Any other event type throws. IsInitializedInLoadEvent decides which
        /// event is allowed: combos inside grid columns or a free-style section need Load, all
        /// others need Refresh. The mismatched event throws with the Caption in the message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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

                // A combo whose parent ActionsNode handles initialization, or whose parent
                // ActionsNode sits directly in a BaseGridNode, contributes no code here. The
                // Load/Refresh check above still applies to it.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }

                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                // The output order matters. On Load in a grid, the Action image is set first. Then
                // the combo is cleared and refilled, and security is loaded and checked.
                // Conditional items are removed last, so those removals act on the freshly added
                // items.
                StringBuilder sb = new StringBuilder();
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                {
                    // Loads the selector image into the Action variable, which GetVariables
                    // creates only under grid columns.
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"),FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model),tabs);
                }
                AppendClearComboContentsCode(tabs, sb);
                
                // Add Combo actions
                foreach (ActionNode combo_action in Children)
                {
                    // Each child adds one item keyed by its InternalName, with its Caption as
                    // text. GetMethod and the RemoveItem calls below match on the same
                    // InternalName.
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), combo_action.InternalName, combo_action.Caption,tabs);
                }

                // Initialize Combo action elements (action list)
                bool allMethodsEmpty = true;
                // Children are asked twice, with partId "LoadSDT" and then "CheckSecurity", and
                // both calls share one itemIndex that starts at 1. The index advances only after a
                // child returns load text. For example, with children A, B and C where only B and
                // C return text, B gets index 1, C gets index 2, and A uses none.
                int itemIndex = 1;
                StringBuilder checkSecurity = new StringBuilder();
                foreach (IInitialize combo_action in Children)
                {
                    string init_text = combo_action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", itemIndex);
                    if (!String.IsNullOrEmpty(init_text))
                    {
                        // The activity list variable is created once, just before the first
                        // non-empty load text. It is left out entirely when no child returns load
                        // text.
                        if (allMethodsEmpty)
                        {
                            allMethodsEmpty = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(init_text);
                        checkSecurity.Append(combo_action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", itemIndex++));
                    }

                }
                // Authorization is called once for the whole list, after every load line and
                // before all of the collected check code.
                if (!allMethodsEmpty)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(checkSecurity);
                }

                // Borro aquellos items que en realidad no deben aparecer en el combo (los que tienen condición)
                foreach (ActionNode combo_action in Children)
                {
                    // Only actions with non-empty condition data get a runtime If, which removes
                    // their item when the condition is false. The condition text is inserted as
                    // written.
                    if (combo_action.Condition != null && !String.IsNullOrEmpty(combo_action.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", combo_action.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), combo_action.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }

            if (event_type == Event_Type.CustomInitialize)
            {
                return string.Empty;
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
        }

        #endregion

        /// <summary>
        /// Writes code that empties the combo. When Caption is set, it also adds a first item with
        /// an empty key showing the caption, wrapped in the start and end caption symbols when
        /// AddStartEndCaptionInComboActions is on. Each line is written with AppendLine, so it ends
        /// in a line break instead of starting with one like the lines Initialize appends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
            if (!String.IsNullOrEmpty(Caption))
            {
                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                }
            }
        }


        /// <summary>
        /// Writes an assignment of the combo's ColumnClass: the given rowClass in double quotes, or
        /// an empty quoted string when rowClass is null or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (String.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine(("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\""));
            }
        }


        #region Implementation of INodeIsVisibleProperty

        /// <summary>
        /// Region is shown only under an ActionsNode outside a grid, and Position only under an
        /// ActionsNode inside a BaseGridNode, so at most one of the two is visible at a time.
        /// NoSkip is hidden under an ActionsNode or a GridColumnsNode and shown elsewhere. Every
        /// other property name is visible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {

            switch (propertyName)
            {
                case "Region":
                    if (Parent is ActionsNode)
                    {
                        return !(Parent.Parent is BaseGridNode);
                    }
                    return false;
                case "Position":
                    if (Parent is ActionsNode)
                    {
                        return Parent.Parent is BaseGridNode;
                    }
                    return false;
                case "NoSkip":
                    if (Parent is ActionsNode)
                    {
                        return false;
                    }
                    return !(Parent is GridColumnsNode);
            }
            return true;
        }

        #endregion       


        /// <summary>
        /// Returns true when IsInsideParentType finds a GridColumnsNode or a FreeStyleSectionNode.
        /// Initialize uses this to choose between Load and Refresh.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Only builds the text of a generated condition that holds when the combo has at least one
        /// item. Nothing is evaluated here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// Returns true if any child action has some condition to decide if it is visible or not.  
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // Returns false when there are no ActionNode children.
            return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19954;
        }

    }
}

/*
 * Generates a designer node that shows its child actions as entries of a combo box, with an
 * optional image button that runs the selected action. GetVariables, GetWebForm and
 * GetAbstractWebForm produce the combo variable and its markup, and the layout depends on whether
 * the node sits in a grid's columns. GetMethod produces the dispatch code. Initialize fills the
 * combo at Load or Refresh: it clears it, adds an optional caption entry and each action, then
 * removes entries that fail security or their conditions. Every part refers to the same generated
 * names through the ids "Combo", "Action", "ActionControl" and "Event". The
 * ExecuteComboActionOnClick setting decides between the image button and firing on selection, and
 * the markup and GetMethod must agree on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these attributes ("Combo", "Action", "ActionControl", "Event", "ClickEvent" and
	/// the table containers) are the ones this class passes to GetVariableNameFromId,
	/// GetControlNameFromId, GetEventNameFromId and GetMethod. Renaming one here means changing
	/// every such call. Each name template embeds the node's InternalName.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Visible, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Visible, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Table_ComboActionsContainer_{InternalName}", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Main, MethodVisibilityType_Enum.Visible, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		#region Constructors
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// The empty-string default is resolved through GetDefaultValue to the ComboSelectorCaption
		/// setting. A non-empty caption adds an empty-key placeholder entry in
		/// AppendClearComboContentsCode and an empty-selection case in GetMethod.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Read only by GetMethod, and only when Caption is non-empty, as the text shown when the
		/// empty placeholder is chosen. Its default comes from the PleaseSelectItemMessage setting
		/// via GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return base.GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only when the parent is neither an
		/// ActionsNode nor a GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

        /// <summary>
        /// Shown only when the parent is an ActionsNode that is not inside a grid, as decided by
        /// IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout")]
        [Description("Position")]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            get { return base.GetPropertyValue<Region_Enum>("Region"); }
            set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Shown only when the parent is an ActionsNode inside a grid. The list of allowed values
        /// comes from GetValues.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        public string Position
        {
            get
            {
                return GetPropertyValue<string>("Position");
            }
            set { SetPropertyValue("Position", value); }
        }
		#endregion

		#region IValuesGenerator methods
		/// <summary>
		/// Only "Position" has a value list, built from the layout object's
		/// AvailableActionsRegions, with each region name used as both value and display text.
		/// Every other property gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
                LayoutObject layoutObject = null;
                // The root element is read as the web form. Its generator picks the layout:
                // GridLayout reads the responsive layout object and any other generator reads the
                // classic one.
                WebFormNode parentWebForm = this.FormDesignerPart.RootElement as WebFormNode;
                if (parentWebForm.WebFormGenerator == WebFormGenerators_Enum.GridLayout)
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(parentWebForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(parentWebForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}
		#endregion

        #region IDefaultValuesGenerator methods
        /// <summary>
        /// Only PleaseSelectItemMessage and Caption take their defaults from the web panel designer
        /// settings, and both return true. Any other property name throws a
        /// WebPanelDesignerException rather than returning false.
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
        #endregion

		#region IVariablesGenerator methods
		/// <summary>
		/// This is an iterator, so the variables are created only when the caller enumerates the
		/// result. The combo is always a VARCHAR with ControlType 0. The bitmap "Action" variable
		/// exists only when the parent is a GridColumnsNode, where the action button is rendered as
		/// a grid column rather than an image control.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
            Variable comboVariable = new Variable(variablesPart);
            comboVariable.Type = eDBType.VARCHAR;
            comboVariable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(comboVariable, "Combo");
            if (this.Parent is GridColumnsNode)
            {
                Variable actionVariable = new Variable(variablesPart);
                actionVariable.Type = eDBType.BITMAP;
                yield return new FormVariable(actionVariable, "Action");
            }
		}
		#endregion
		#region IWebFormGenerator methods
		public override string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> procedureProps;
            Dictionary<string, object> colProps;
            // Inside grid columns the combo becomes a titleless, non-resizing column whose width
            // is ComboSelectorWidth.
            if (this.Parent is GridColumnsNode)
            {
                colProps = new Dictionary<string, object>();
                colProps["ColTitleExpression"] = string.Empty;
                colProps["ColAutoResize"] = false;
                colProps["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
                sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, colProps));
                // With ExecuteComboActionOnClick set, only the combo is emitted, because GetMethod
                // then puts the dispatch on the combo's ClickEvent. Otherwise a second column
                // shows the Action bitmap and raises the 'E_' event.
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    procedureProps = new Dictionary<string, object>();
                    procedureProps["ColTitleExpression"] = string.Empty;
                    procedureProps["ColAutoResize"] = false;
                    procedureProps["eventGX"] = this.GetEventNameFromId("Event");
                    procedureProps["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    procedureProps["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                    sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, procedureProps));
                }
            }
            else
            {
                // Outside a grid the combo is a plain variable, and the action button is an image
                // control named from "ActionControl" that raises the same event.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", (ControlInfo)null));
                if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    colProps = new Dictionary<string, object>();
                    // The alt attribute is added only when the tooltip setting is non-empty, while
                    // the tooltip argument itself is always passed.
                    if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        colProps.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }
                    sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, colProps));
                }
            }
            return sb.ToString();
		}
        /// <summary>
        /// Abstract-layout counterpart of GetWebForm, using the same split between grid columns and
        /// everything else.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is GridColumnsNode)
            {
                return this.GetAbstractWebFormInGrid();
            }
            else
            {
                return this.GetAbstractWebFormOutsideGrid();
            }
        }
        /// <summary>
        /// Builds a one-row table: the first cell holds the combo with its label hidden. A second
        /// cell with the action image is added only when ExecuteComboActionOnClick is off.
        /// </summary>
        private string GetAbstractWebFormOutsideGrid()
        {
            StringBuilder sb = new StringBuilder();                        
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> props = new Dictionary<string, object>();
            props["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, props));
            sb.Append(WebLayoutHelper.EndTableCell());
            if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                props = new Dictionary<string, object>();
                props["eventGX"] = this.GetEventNameFromId("Event");
                props["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), props));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();           
        }
        /// <summary>
        /// Emits the combo as a simple grid variable. When ExecuteComboActionOnClick is off, it
        /// adds the Action variable as a titleless column carrying the event name, the image width
        /// and the tooltip.
        /// </summary>
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb;
            Dictionary<string, object> colProps;

            sb = new StringBuilder();
            colProps = new Dictionary<string, object>();
            colProps["ColAutoResize"] = false;
            colProps["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, "", (ControlInfo)null, null));
            if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
            {
                colProps = new Dictionary<string, object>();
                colProps["ColTitleExpression"] = string.Empty;
                colProps["ColAutoResize"] = false;
                colProps["eventGX"] = this.GetEventNameFromId("Event");
                colProps["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                colProps["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, (ControlInfo)null, colProps));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only the "Event" and "ClickEvent" definitions are accepted, and any other id throws. The
        /// code returns null when the parent ActionsNode handles action invocation. Otherwise
        /// exactly one of the two gets a body: ClickEvent when ExecuteComboActionOnClick is on,
        /// Event when it is off.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            if (internalId != "Event" && internalId != "ClickEvent")
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
            }
            WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
            {
                return null;
            }
            if (internalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
            {
                return null;
            }
            if (internalId == "Event" && settings.ExecuteComboActionOnClick)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // The body is a Do Case on the combo value. For example, with Caption "Select",
            // actions A and B and a combo named X_Combo, it produces: Case &X_Combo = !'' followed
            // by the message; Case &X_Combo = !'A' followed by A's code; the same for B; then
            // EndCase and &X_Combo.SetEmpty(). With no child actions it returns an empty string,
            // not null.
            if (this.GetChildrenByType<ActionNode>().Any())
            {
                sb.AppendLine("Do Case");
                if (!string.IsNullOrEmpty(this.Caption))
                {
                    // The empty key matches the placeholder entry that
                    // AppendClearComboContentsCode adds when Caption is set.
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !''");
                    sb.AppendLine("msg(!'" + this.PleaseSelectItemMessage + "')");
                }
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
                    sb.AppendLine(action.GenerateMainMethodContentForAction());
                }
                sb.AppendLine("EndCase");
                // Resets the combo to the empty key after dispatch, which is the placeholder entry
                // when a caption exists.
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".SetEmpty()");
            }
            return sb.ToString();
        }
        /// <summary>
        /// No parameters are generated for either method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        /// <summary>
        /// User-edited parameters are never kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// Returns the name of the container table declared as "Table_ComboActionNoSkipContainer"
        /// in the class attributes.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");            
        }
		#endregion

        /// <summary>
        /// When the node sits directly in grid columns, or under a ComboNode that does, this
        /// returns the nearest BaseGridNode ancestor. Otherwise it looks for an enclosing
        /// FreeStyleSection and returns that section's grid, or null when there is no such section.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (!(this.Parent is GridColumnsNode) && !(this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
                {
                    FreeStyleSectionNode ancestor = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");                    
                    if (ancestor == null)
                        return null;
                    else
                        return ancestor.GetParent<BaseGridNode>();
                }
                else
                {
                    return this.GetParent<BaseGridNode>();
                }                 
            }
        }

        #region ISecureRenderingGenerator methods
        /// <summary>
        /// For each child action that yields security load code, this appends that code and an If
        /// block. The block removes the action's entry from the combo when the ActivityList item at
        /// the current index is not authorized. For example, with beforeIndex 3 and two actions
        /// that have security, it checks items 3 and 4, ends with afterIndex 5 and returns true. It
        /// returns false when no action added anything.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder checkSDT = new StringBuilder();
            afterIndex = beforeIndex;
            using (IEnumerator<ActionNode> childrenIter = this.GetChildrenByType<ActionNode>().GetEnumerator())
            {
                while (childrenIter.MoveNext())
                {
                    ActionNode actionNode = childrenIter.Current;
                    string security = actionNode.GenerateSecuritySDTLoadCode(tabs);
                    if (security != null)
                    {
                        sb.Append(security);
                        checkSDT.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
                        checkSDT.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
                        checkSDT.AppendFormat("\r\n{0}EndIf", tabs);
                        afterIndex++;
                    }                
                }
            }
            loadSDT = sb.ToString();
            checkPermission = checkSDT.ToString();            
            return afterIndex != beforeIndex;
        }
        #endregion

		#region IInitialize methods
		/// <summary>
		/// Only Load and Refresh produce code. A combo inside grid columns or a free-style section
		/// must be filled in Load and any other combo in Refresh, and a mismatch throws, so each
		/// combo is initialized in exactly one of the two. Call returns nothing and any other event
		/// type throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
                if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
                {
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
                }
                else if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
                {
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
                }
                // Returns nothing when the parent ActionsNode initializes its actions itself, or
                // when the parent is an ActionsNode placed inside a grid.
                if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }
                else if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                {
                    return string.Empty;                    
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    // Only in Load and inside grid columns is the Action bitmap variable loaded
                    // from the ComboSelectorImage setting, because that variable exists only in
                    // that case.
                    if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
                    {
                        sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model), tabs);
                    }
                    // Entries are rebuilt from scratch: clear, then the optional caption
                    // placeholder, then one entry per child keyed by its InternalName and showing
                    // its Caption.
                    AppendClearComboContentsCode(tabs, sb);
                    // The foreach casts every child to ActionNode, and the later loop casts every
                    // child to IInitialize, so every child is expected to be both.
                    foreach (ActionNode actionNode in this.Children)
                    {
                        sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), actionNode.InternalName, actionNode.Caption, tabs);
                    }
                    // The ActivityList is created once, before the first child that returns
                    // LoadSDT code. Each such child is then asked for CheckSecurity code with the
                    // same index, because index_Actions is incremented only after that second
                    // call. For example, with children A (no security), B and C, B gets index 1
                    // and C gets index 2.
                    bool firstTime = true;
                    int index_Actions = 1;
                    StringBuilder securityActions = new StringBuilder();
                    foreach (IInitialize initializeAction in this.Children)
                    {										
                        string actionInitStr = initializeAction.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index_Actions);
                        if (!string.IsNullOrEmpty(actionInitStr))
                        {
                            if (firstTime)
                            {
                                firstTime = false;
                                sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                            }
                            sb.Append(actionInitStr);
                            securityActions.Append(initializeAction.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index_Actions++));
                        }
                    }     
                    // The authorization procedure is called once over the whole list, and only
                    // then are the per-action checks appended. The checks read IsAuthorized, which
                    // must be filled first.
                    if (!firstTime)
                    {
                        sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
                        sb.Append(securityActions);
                    }
                    // Condition checks run after the security removals. They remove the entry of
                    // every action whose Condition text is non-empty and evaluates false at
                    // runtime.
                    foreach (ActionNode actionNode in this.Children)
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
			}
			else if (event_type == Event_Type.Call)
			{
				return string.Empty;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
		}

        /// <summary>
        /// Always clears the combo. When Caption is non-empty it adds an empty-key entry showing
        /// the caption, wrapped in the SELDAZOSymbols start and end markers when
        /// AddStartEndCaptionInComboActions is set. The caption is placed inside single quotes as
        /// written.
        /// </summary>
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            sb.AppendLine("\r\n" + tabs + "&" + this.GetVariableNameFromId("Combo") + ".Clear()");
            if (!string.IsNullOrEmpty(this.Caption))
            {
                if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    sb.AppendLine("\r\n" + tabs + "&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine("\r\n" + tabs + "&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
                }
            }
        }

        /// <summary>
        /// Sets the combo column's class to rowClass, or to an empty string literal when rowClass
        /// is null or empty.
        /// </summary>
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }
		#endregion

        #region IVisibleNode methods
        /// <summary>
        /// Region and Position are mutually exclusive: both need an ActionsNode parent, and Region
        /// applies outside a grid while Position applies inside one. NoSkip is shown only outside
        /// ActionsNode and GridColumnsNode parents. Any other property is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Region")
            {
                return (this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode));
            }
            else if (propertyName == "NoSkip")
            {
                return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
            }
            else if (propertyName == "Position")
            {
                return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode);
            }
            return true;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// True when the node is inside a GridColumnsNode or a FreeStyleSectionNode. Initialize
        /// uses this to decide whether Load or Refresh must fill the combo.
        /// </summary>
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Produces a condition that holds while the combo has at least one entry at runtime.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
        }
        /// <summary>
        /// True when at least one child action has conditional visibility of its own.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }
        #endregion

        /// <summary>
        /// Fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19954;
        }
    }
}

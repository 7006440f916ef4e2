/*
 * Models a drop-down of actions in a generated web panel and produces every piece of generated
 * code the drop-down needs. GetVariables declares the combo variable and, inside grid columns, an
 * extra action variable. GetWebForm and GetAbstractWebForm lay these out either as grid columns or
 * as a one-row table with an optional action image. Initialize emits Load or Refresh code that
 * fills the combo from the child actions, applies activity-list security checks, and removes items
 * whose condition fails. GetMethod emits a Do Case that runs the child action chosen by the
 * combo's value. The parent node type and the WebPanelDesignerSettings flag
 * ExecuteComboActionOnClick decide most branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Helpers;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	

	/// <summary>
	/// The first argument of each ControlDef, VariableDef and MethodDef attribute ("Combo",
	/// "Action", "ActionControl", "Event" and so on) is the same id that the methods below pass to
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId. Renaming one side
	/// without the other breaks those lookups.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionControl", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Always, "{InternalName}", true)]
    [ControlDef("Table_ComboActionContainer", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Always, "Table_ComboActionsContainer_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Always, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Always, "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Always, "&{InternalName}_Combo.Click", true)]
    [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Fixed, ControlVisibilityType_Enum.Always, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Fixed, MethodVisibilityType_Enum.Always, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
		{
		}

		#region Properties
		
		/// <summary>
		/// When this is non-empty it adds a placeholder item with an empty key to the combo
		/// (AppendClearComboContentsCode) and a matching "nothing selected" case in GetMethod. Its
		/// default comes from GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Caption", value); }
		}
		
		
		/// <summary>
		/// Emitted inside msg(!'...') only when Caption is non-empty. Its default comes from the
		/// settings in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage 
		{ 
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); } 
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("PleaseSelectItemMessage", value); } 
		}
        
        
		/// <summary>
		/// IsVisibleProperty hides this when the parent is an ActionsNode or a GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}
					
		/// <summary>
		/// Shown only when the parent is an ActionsNode that is not directly under a BaseGridNode.
		/// This is the opposite case to Position.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}
		
		/// <summary>
		/// Shown only for an ActionsNode parent inside a BaseGridNode. The allowed strings come
		/// from GetValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Position"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}
	   #endregion

		#region INodeGetValues Members
        /// <summary>
        /// Only "Position" has a value list; any other property name gets an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				// The Form belongs to an Web Form
				WebFormNode rootWebFormNode = FormDesignerPart.RootElement as WebFormNode;
				// The adaptive generator reads its regions from the responsive layout object, and
				// every other generator reads them from the plain layout object, so the choices
				// depend on the root form's generator.
				if (rootWebFormNode.WebFormGenerator == WebFormGenerators_Enum.GeneXusSDAdaptive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootWebFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				} else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootWebFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				// Each region string becomes both the stored value and the displayed text.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}
        #endregion

        /// <summary>
        /// Only Caption and PleaseSelectItemMessage are resolved here, both from
        /// WebPanelDesignerSettings. The method returns true for these two.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
            // Any other property name throws instead of returning false.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        /*
         * Generates an iterator block that enumerates all the variables very lazily.
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Because this is an iterator, no Variable is built until the caller enumerates it.
            // Each enumeration builds new instances. The combo variable always comes first.
            Variable comboVariable = new Variable(variablesPart);
            comboVariable.Type = (eDBType)5;
            comboVariable.SetPropertyValue("ControlType", 0);
            yield return new FormVariable(comboVariable, "Combo");

            // The "Action" variable exists only inside grid columns, where it backs the action
            // image column. Outside a grid, GetWebForm uses the "ActionControl" image control
            // instead.
            if (Parent is GridColumnsNode)
            {
                Variable actionVariable = new Variable(variablesPart);
                actionVariable.Type = (eDBType)7;
                yield return new FormVariable(actionVariable, "Action");
            }
        }


		#region IWebFormAction Members
        /// <summary>
        /// Returns markup for two layouts chosen by the parent type. Inside grid columns it emits
        /// one or two columns. Elsewhere it emits a variable followed by an optional image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

            // The combo column gets an empty title, no auto-resize and a fixed width taken from
            // the settings.
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> propertiesDic = new Dictionary<string, object>();
                propertiesDic["ColTitleExpression"] = String.Empty;
                propertiesDic["ColAutoResize"] = false;
                propertiesDic["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

                sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, propertiesDic));

                // The separate action column appears only when actions do not run on combo click.
                // Its eventGX ties a click to the "Event" method generated by GetMethod.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    // A fresh dictionary is built so the action column gets its own property set
                    // rather than extra entries added to the combo column's set.
                    propertiesDic = new Dictionary<string, object>();
                    propertiesDic["ColTitleExpression"] = String.Empty;
                    propertiesDic["ColAutoResize"] = false;
                    propertiesDic["eventGX"] = this.GetEventNameFromId("Event");
                    propertiesDic["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                    propertiesDic["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                    sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, String.Empty, true, null, propertiesDic));
                }
            }
            else
            {
                // Outside a grid the combo is a plain variable with no caption.
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), string.Empty, null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    Dictionary<string, object> propertiesDic1 = new Dictionary<string, object>();
                    // The alt attribute is added only when a tooltip is configured. The tooltip is
                    // also passed separately as the image's title argument.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                    {
                        propertiesDic1.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    }

                    // The image raises the "Event" method, so clicking it runs the Do Case built
                    // by GetMethod.
                    sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, propertiesDic1));
                }
            }

			return sb.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members
        /// <summary>
        /// Uses the same parent test as GetWebForm, so both renderings pick the same layout for a
        /// given node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Parent is GridColumnsNode)
            {
                return this.GetAbstractWebFormInGrid();
            }
            else
            {
                return this.GetAbstractWebFormOutsideGrid();
            }
        }

        /// <summary>
        /// Builds a one-row table named from "Table_ComboActionContainer". The first cell holds the
        /// combo with its label hidden. A second cell holds the action image only when
        /// ExecuteComboActionOnClick is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormOutsideGrid()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            Dictionary<string, object> propertiesDic1 = new Dictionary<string, object>();
            propertiesDic1["labelPosition"] = "None";

            StringBuilder sb = new StringBuilder();

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, propertiesDic1));
            sb.Append(WebLayoutHelper.EndTableCell());
            if (!settings.ExecuteComboActionOnClick)
            {
                Dictionary<string, object> propertiesDic = new Dictionary<string, object>();
                propertiesDic["eventGX"] = this.GetEventNameFromId("Event");
                propertiesDic["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), propertiesDic));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// Grid variant: the combo column has a fixed width and no auto-resize. An action column
        /// with the click event, width and tooltip follows when actions are not run on click.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormInGrid()
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> propertiesDic = new Dictionary<string, object>();
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            propertiesDic["ColAutoResize"] = false;
            propertiesDic["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
            sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, "", null, propertiesDic));

            if (!settings.ExecuteComboActionOnClick)
            {
                propertiesDic = new Dictionary<string, object>();
                propertiesDic["ColTitleExpression"] = String.Empty;
                propertiesDic["ColAutoResize"] = false;
                propertiesDic["eventGX"] = this.GetEventNameFromId("Event");
                propertiesDic["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
                propertiesDic["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

                sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, null, propertiesDic));
            }

            return sb.ToString();
        }
		#endregion

		#region IMethodsGenerator Members
        /// <summary>
        /// Only the "Event" and "ClickEvent" ids are accepted. "ClickEvent" never gets a body here,
        /// and neither id does when the parent ActionsNode handles invocation itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
		{
            string methodType = (string)method.InternalId;
            if (methodType != "Event" && methodType != "ClickEvent")
            {
                // Any other method id is a configuration error and throws.
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
            }

            // Returning null means this node emits no body, so the parent's own handling is used.
            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
            {
                return null;
            }

            if (methodType == "ClickEvent")
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // With no child ActionNode the result is an empty string, not null. The caller
            // therefore sees an event with no content.
            if (this.GetChildrenByType<ActionNode>().Count() > 0)
            {
                sb.Append("Do Case");
                // For a combo named X_Combo with a Caption and children A and B, the output is "Do
                // Case", then "Case &X_Combo = !''" and "\tmsg(!'...')", then "Case &X_Combo =
                // !'A'" with A's body, then the same for B, then "EndCase". The empty key matches
                // the placeholder item.
                if (!string.IsNullOrEmpty(Caption))
                {
                    sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));  //Select nothing in the combo -> show message
                    sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
                }
                foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
                {
                    sb.AppendLine();
                    // The case key is the child's InternalName, the same key Initialize uses in
                    // AddItem, so the two must stay in step.
                    sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), action.InternalName);
                    sb.AppendLine();
                    sb.Append(action.GenerateMainMethodContentForAction());
                }
                sb.Append("\r\nEndCase");
            }
            return sb.ToString();
        }

        /// <summary>
        /// No parameters are generated for either method id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
        /// <summary>
        /// Returning false means user-supplied parameters are not kept for these methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
		#endregion
		
		#region IWebFormGenerator Members
        /// <summary>
        /// Returns the container named from "Table_ComboActionNoSkipContainer", not the one from
        /// "Table_ComboActionContainer" that GetAbstractWebFormOutsideGrid builds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName() 
        {
            return this.GetControlNameFromId("Table_ComboActionNoSkipContainer"); 
        }

        /// <summary>
        /// Returns the owning grid in three cases: the combo sits directly in grid columns, it is
        /// nested in another ComboNode that does, or it lies inside a FreeStyleSection. Otherwise
        /// it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                else if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                else
                {
                    // The ancestor query gives null when there is no FreeStyleSection above, and
                    // the null check then falls through to return null.
                    FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                    if (freeStyleSectionNode != null)
                    {
                        return freeStyleSectionNode.GetParent<BaseGridNode>();
                    }
                }
                return null;
            }
        }
		#endregion

		#region IWebFormAction Members

        /// <summary>
        /// Emits SDT load code plus one removal check for each child that has security code. Checks
        /// are numbered from beforeIndex. For example, with beforeIndex 3 and two contributing
        /// children, items 3 and 4 are checked, afterIndex is 5 and the result is true. With no
        /// contributing child the result is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder refresh_sb = new StringBuilder();     //Generates code used to load the sdt.
            StringBuilder checkPermission_sb = new StringBuilder();     //Generase code inside a function to check permissions using the loaded sdt.
            afterIndex = beforeIndex;

            foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
            {
                string initlialize = action.GenerateSecuritySDTLoadCode(tabs);
                if (initlialize != null)
                {
                    refresh_sb.Append(initlialize);

                    // The activity list variable belongs to the root form, so indices are shared
                    // across nodes. Passing beforeIndex in and afterIndex out keeps the numbering
                    // continuous between callers.
                    checkPermission_sb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);

                    checkPermission_sb.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);

                    checkPermission_sb.AppendFormat("\r\n{0}EndIf", tabs);

                    afterIndex++;
                }
            }
            loadSDT = refresh_sb.ToString();
            checkPermission = checkPermission_sb.ToString();

            return afterIndex != beforeIndex;
        }
        #endregion

		#region IInitialize Members

        /// <summary>
        /// Only Refresh and Load produce code. Save yields an empty string, and any other event
        /// type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
            {
                // A combo inside grid columns or a FreeStyleSection must be initialized on Load,
                // and any other combo on Refresh. Asking for the wrong event throws.
                if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
                }
                else if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
                {
                    throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
                }

                // A parent that initializes its actions itself gets nothing from this node, which
                // avoids filling the combo twice.
                if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
                {
                    return string.Empty;
                }

                //If its a combo in a grid, they are handled in the Initialize method of BaseGridNode.
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();

                // Only on Load inside grid columns is the action variable loaded with the
                // configured image, referenced by its name in the model.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                {
                    sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
                }

                // Clearing first makes repeated Refresh runs rebuild the list instead of appending
                // duplicates.
                this.AppendClearComboContentsCode(tabs, sb);

                // Every child must be an ActionNode, because the foreach casts each one and any
                // other type throws InvalidCastException. Each child adds one item keyed by its
                // InternalName and shown with its Caption.
                foreach (ActionNode action in Children)
                {
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
                }
                // Tracks whether the activity list has been created yet. It is created just once,
                // right before the first load code.
                bool noSecutirySDT = true;

                int index1 = 1;
                StringBuilder checkPermission_sb = new StringBuilder();     //Generase code inside a function to check permissions using the loaded sdt.
                foreach (IInitialize action in Children)
                {
                    // Each child is asked twice, for "LoadSDT" and "CheckSecurity", with the same
                    // index. The index advances only for children that return load code. With
                    // children A (no security), B and C, B uses 1 and C uses 2.
                    string load = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", index1);
                    if (!string.IsNullOrEmpty(load))
                    {
                        if (noSecutirySDT)
                        {
                            noSecutirySDT = false;
                            sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)(FormDesignerPart.RootElement)).GetVariableNameFromId("ActivityList"), tabs);
                        }
                        sb.Append(load);
                        string check = action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", index1);
                        checkPermission_sb.Append(check);
                        index1++;
                    }
                }

                // The authorization procedure runs once, after all loads. The per-item checks
                // follow it, so they read the filled list.
                if (!noSecutirySDT)
                {
                    sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)(FormDesignerPart.RootElement)).GetVariableNameFromId("ActivityList"), tabs);
                    sb.Append(checkPermission_sb);
                }

                // Condition filtering runs after the security removals. An item is dropped if
                // either test fails, and only children with non-empty condition data get an If
                // block.
                foreach (ActionNode action in Children)
                {
                    if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
                    {
                        sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
                        sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
                        sb.AppendFormat("\r\n{0}EndIf", tabs);
                    }
                }

                return sb.ToString();
            }
            else if (event_type == Event_Type.Save)
            {
                return string.Empty;
            }
            // Reached for any event type other than Refresh, Load or Save.
            throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
        }

        /// <summary>
        /// Appends code to clear combo contents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
        {
            // Clear comes before the placeholder so the placeholder is always the first item.
            sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
            // The placeholder has an empty key, which is the case GetMethod answers with
            // PleaseSelectItemMessage.
            if (!string.IsNullOrEmpty(Caption))
            {
                // The setting wraps the caption between the start and end caption symbols.
                // Otherwise the caption is used alone. In both forms the caption is placed inside
                // single quotes as written.
                if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
                {
                    sb.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("Combo"), ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '", Caption, "' + SELDAZOSymbols.ComboActionEndCaption)" }));
                }
                else
                {
                    sb.AppendLine(string.Concat(new[] { "&", GetVariableNameFromId("Combo"), ".AddItem(!'', '", Caption, "')" }));
                }
            }
        }

        /// <summary>
        /// Emits an assignment of the given class to the combo's ColumnClass, writing an empty
        /// string when rowClass is null or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            if (string.IsNullOrEmpty(rowClass))  //Needed cause GX does not supports null values on web actions properties.
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
            }
            else
            {
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
            }
        }

		#endregion
		
		#region INodeIsVisibleProperty Members
        /// <summary>
        /// Under an ActionsNode in a grid only Position shows. Under an ActionsNode elsewhere only
        /// Region shows. Under GridColumnsNode none of the three shows. Anywhere else NoSkip shows.
        /// Every other property is always visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "NoSkip")
			{
				if (this.Parent is ActionsNode)
				{
					return false;
				}
				return !(this.Parent is GridColumnsNode);
			}

			if (propertyName == "Position")
			{
				if (!(this.Parent is ActionsNode))
				{
					return false;
				}
				return this.Parent.Parent is BaseGridNode;
			}

			if (propertyName == "Region")
			{
				if (!(this.Parent is ActionsNode))
				{
					return false;
				}
				
				return !(this.Parent.Parent is BaseGridNode);
			}

			return true;
		}

        #endregion

        /// <summary>
        /// Checks any ancestor, not just the direct parent. Initialize uses this result to decide
        /// whether Load or Refresh is the allowed event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        #region AbstractStandalondAction Members
        /// <summary>
        /// The generated condition tests the combo's item count at runtime.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
        }

        /// <summary>
        /// True when at least one child ActionNode has conditional visibility.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            return this.GetChildrenByType<ActionNode>().Any(a => ((ActionNode)a).HasConditionalVisibility());
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id that does not depend on the node's state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId() { return 19954; }
    }
}

/*
 * Builds a combo-box selector whose entries are the node's child ActionNode items. It produces the
 * combo variable and its markup in both the classic and the abstract layout, the event code that
 * runs the selected action, and the initialization code that fills the combo and removes entries
 * that are unauthorized or whose condition fails. Output differs when the parent is a
 * GridColumnsNode, where both the combo and the trigger become grid columns. The
 * ExecuteComboActionOnClick setting decides whether the combo's own Click subroutine runs the
 * action or a separate trigger image wired to the Event subroutine does. GetSecurityCode and
 * Initialize both number ActivityList items with a running index, so child security code must be
 * emitted in the same order as the permission checks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these attributes (Combo, Action, ActionControl, Event, ClickEvent and the two
	/// table containers) are the same strings passed to GetVariableNameFromId, GetControlNameFromId
	/// and GetEventNameFromId below.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]		
	[MethodDef("ClickEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo", false)]
	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The real default comes from GetDefaultValue (the ComboSelectorCaption setting). A
		/// non-empty Caption adds an empty-valued first entry to the combo and a matching "please
		/// select" case in the generated event.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
        /// <summary>
        /// Shown as a message when the empty-valued caption entry is the current selection; its
        /// default is the PleaseSelectItemMessage setting.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public string PleaseSelectItemMessage
		{
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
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
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Visible only under an ActionsNode that is not inside a BaseGridNode; Position covers the
		/// opposite grid case.
		/// </summary>
		[Description("Position")]		 		 		 		 
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}
		/// <summary>
		/// Visible only under an ActionsNode whose own parent is a BaseGridNode; the choices come
		/// from GetValues.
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

		/// <summary>
		/// Only Position has a list of choices: the action regions of the form's layout object.
		/// Each region string is used as both the value and the display text. Any other property
		/// gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if(propertyName == "Position")
			{
				LayoutObject layoutObj = null;
				WebFormNode wfNode = FormDesignerPart.RootElement as WebFormNode;
				// The K2BridgeBootstrap generator reads its regions from the responsive layout
				// object; every other generator uses the plain layout object.
				if (wfNode.WebFormGenerator == WebFormGenerators_Enum.K2BridgeBootstrap)
				{
					layoutObj = LayoutObjectCache.GetLayoutObject(wfNode.ResponsiveLayoutObject.EntityKey,FormDesignerPart.Model);					
				}
				else
				{
					layoutObj = LayoutObjectCache.GetLayoutObject(wfNode.LayoutObject.EntityKey,FormDesignerPart.Model);
				}
                return (from s in layoutObj.AvailableActionsRegions select new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Supplies defaults from the web panel designer settings for the two string properties and
		/// returns true. Any other property name throws, so this must only be reached for Caption
		/// and PleaseSelectItemMessage.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            if(propertyName == "Caption")
                value =FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
            else if (propertyName == "PleaseSelectItemMessage")
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            return true;
		}

		/// <summary>
		/// The VARCHAR Combo variable is yielded every time. The BITMAP Action variable is yielded
		/// only inside a grid column, the only place the markup and Initialize refer to it.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable var = new Variable(variablesPart);
			var.Type = eDBType.VARCHAR;
			var.SetPropertyValue("ControlType", ControlType_Enum.Image);
			yield return new FormVariable(var, "Combo");

            if (this.Parent is GridColumnsNode)
            {
                var = new Variable(variablesPart);
                var.Type = eDBType.BITMAP;
                yield return new FormVariable(var, "Action");
            }
		}

		/// <summary>
		/// Classic web form markup. Inside a grid column the combo is a grid column with an empty
		/// title and a fixed ComboSelectorWidth. Outside a grid it is a plain variable followed by
		/// an image control.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{			
			StringBuilder loadData = new StringBuilder();
			Dictionary<string, object> properties, cellProperties;
			
            if (this.Parent is GridColumnsNode) 			
            {
                properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				loadData.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, properties));

                // When the action runs on the combo's click, no trigger column is emitted, because
                // GetMethod then generates ClickEvent instead of Event.
                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
					properties = new Dictionary<string, object>();
					properties["ColTitleExpression"] = string.Empty;
					properties["ColAutoResize"] = false;
					properties["eventGX"] = GetEventNameFromId("Event");
					properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					loadData.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, properties));
				}
            }
            else
            {
                loadData.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

                if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
                {
                    cellProperties = new Dictionary<string, object>();
                    // The alt attribute is added only for a non-empty tooltip, while the tooltip
                    // itself is always passed as the image title argument.
                    if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
                        cellProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
                    loadData.Append(
					Jalnora.Genexus.Common.Helpers.WebForm.Image( 
						GetControlNameFromId("ActionControl"), 
						"Image_Action",
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), 
						GetEventNameFromId("Event"), 
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						cellProperties
					)
				);
				}
            }

			return loadData.ToString();
		}

		/// <summary>
		/// Abstract layout version of GetWebForm, split the same way on whether the parent is a
		/// grid column.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			
			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the combo, with its label hidden through labelPosition None, in a one-row table
		/// named by the container control id. A second cell holds the trigger image only when
		/// ExecuteComboActionOnClick is off.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> properties;

			Dictionary<string, object> variableProperties = new Dictionary<string, object>();
			variableProperties["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variableProperties));

			sb.Append(WebLayoutHelper.EndTableCell());
			if (!settings.ExecuteComboActionOnClick)
			{
				properties = new Dictionary<string, object>();
				properties["eventGX"] = GetEventNameFromId("Event");
				properties["title"] = settings.ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(), properties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// The combo becomes a simple grid variable. When the action does not run on click, a
		/// second grid column shows the Action bitmap and raises the Event subroutine.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties;

			properties = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			properties["ColAutoResize"] = false;
			properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));

			if (!settings.ExecuteComboActionOnClick)
			{
				properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["eventGX"] = GetEventNameFromId("Event");
				properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, properties));
			}
          	return sb.ToString();
		}

		/// <summary>
		/// Both method ids arrive here, but only one yields code: ClickEvent when
		/// ExecuteComboActionOnClick is on, Event when it is off; the other returns null. Null is
		/// also returned when the parent ActionsNode handles action invocation itself. With no
		/// child actions the result is an empty string instead of an empty Do Case block.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
					return null;

				if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
					return null;

				if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
					return null;

				StringBuilder sb = new StringBuilder();

				if (GetChildrenByType<ActionNode>().Count() <= 0)
					return sb.ToString();

				// Example with Caption set and children A and B, where V is the combo variable
				// name: Do Case, Case &V = !'' with msg(...), Case &V = !'A' followed by A's code,
				// Case &V = !'B' followed by B's code, EndCase.
				sb.Append("Do Case");

				// The empty-value case matches the caption entry added by
				// AppendClearComboContentsCode, so picking it shows the message instead of running
				// an action.
				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
                    sb.AppendFormat("\r\n\tmsg(!'{0}')",PleaseSelectItemMessage);
				}

				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName);
					sb.AppendLine();
					sb.Append(action.GenerateMainMethodContentForAction());
				}

				sb.Append("\r\nEndCase");
				return sb.ToString();
			}
			else 				
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, Name,Path));
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// The NoSkip container control name comes from the Table_ComboActionNoSkipContainer id
		/// declared on the class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Returns the enclosing grid when the combo sits directly in a grid column, or under a
		/// combo that sits in a grid column. Otherwise it uses an ancestor FreeStyleSection's grid,
		/// and returns null when there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return this.GetParent<BaseGridNode>();
				}
                if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
                {
					return this.GetParent<BaseGridNode>();
				}
				else
				{
                    FreeStyleSectionNode fsNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                    if (fsNode != null) {
						return fsNode.GetParent<BaseGridNode>();                        
					} else
						return null;
				}
			}
		}

		/// <summary>
		/// For each child action that yields security load code, adds a check that removes that
		/// action's entry from the combo when ActivityList item afterIndex is not authorized.
		/// Example: beforeIndex 3 with two such actions checks items 3 and 4, leaves afterIndex at
		/// 5 and returns true. It returns false when no child produced code.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder security_SDT_load = new StringBuilder();
			StringBuilder check_permission = new StringBuilder();
			IEnumerator<ActionNode> actions;
			string securityCode;
									
			afterIndex = beforeIndex;
			actions = GetChildrenByType<ActionNode>().GetEnumerator();				
			while (actions.MoveNext())
			{
				securityCode = actions.Current.GenerateSecuritySDTLoadCode(tabs);
				if (securityCode != null)
				{
					security_SDT_load.Append(securityCode);

					check_permission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex,tabs);
					check_permission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')",GetVariableNameFromId("Combo"), actions.Current.InternalName, tabs);
					check_permission.AppendFormat("\r\n{0}EndIf",tabs);

					afterIndex++;
				}
			}
			loadSDT = security_SDT_load.ToString();
			checkPermission = check_permission.ToString();
			return afterIndex != beforeIndex;
		}

		/// <summary>
		/// Load and Refresh produce the fill code, Start produces nothing, and any other event
		/// throws. The event must match IsInitializedInLoadEvent: Load inside a grid column or
		/// free-style section, Refresh elsewhere. A mismatch throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
				// Nothing is emitted when the parent ActionsNode initializes its actions itself,
				// or when that ActionsNode belongs to a grid.
				if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
					return string.Empty;

                if(Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        return string.Empty;

                StringBuilder sb = new StringBuilder();

				// The Action bitmap column takes the configured selector image only on Load inside
				// a grid column.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", 
						GetVariableNameFromId("Action"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model),
						tabs);
				}

				// Clearing first keeps repeated Refresh runs from piling up duplicate entries.
				// Each child is then added with its InternalName as the value and its Caption as
				// the text, which are the values GetMethod's Case lines compare against.
				AppendClearComboContentsCode(tabs,sb);

				foreach (ActionNode item in base.Children)
				{	                    
                    sb.AppendFormat("\r\n{3}&{0}.AddItem(!\'{1}\', !\'{2}\')", new object[] { GetVariableNameFromId("Combo"), item.InternalName, item.Caption, tabs });
                }

				// The ActivityList is created once, just before the first child that returns
				// LoadSDT code. idx counts only those children, and the CheckSecurity call reuses
				// the same idx before incrementing it. Example: children A, B and C where only A
				// and C return code give A index 1 and C index 2.
				bool initialize_events = true;
				int idx = 1;
				StringBuilder checkSecurity = new StringBuilder();
				foreach(IInitialize item in base.Children)
				{
					string code = item.Initialize(tabs, Event_Type.Refresh, "LoadSDT", idx);
					if(!string.IsNullOrEmpty(code))
					{						
						if(initialize_events)
						{
							initialize_events = false;						
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(code);
						checkSecurity.Append(item.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", idx++));
					}
				}

				// The authorization call runs after all items are loaded and before the per-item
				// checks, so the checks see the authorization results.
				if(!initialize_events)					
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", new object[]{ ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs});
					sb.Append(checkSecurity);					
				}
								
				// Entries whose condition evaluates false are removed after the security checks,
				// so an entry stays only if it passes both.
				foreach (ActionNode item in base.Children)
				{
					if (item.Condition != null && !string.IsNullOrEmpty(item.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", item.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!\'{1}\')", GetVariableNameFromId("Combo"), item.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}
				return sb.ToString();
			}
			else if (event_type == Event_Type.Start)
				return string.Empty;
			else			
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, Description));
		}

		/// <summary>
		/// Emits the Clear call and, when Caption is non-empty, the empty-valued caption entry.
		/// AddStartEndCaptionInComboActions wraps that caption in the SELDAZOSymbols start and end
		/// captions.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs,StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if(!string.IsNullOrEmpty(this.Caption))
			{
				if(!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{					
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");							
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");				
				}
			}
		}
		
		/// <summary>
		/// Sets the combo column's class to rowClass. A null or empty rowClass writes an empty
		/// string, which clears any class set earlier.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (!string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
            else
                sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
		}

		/// <summary>
		/// Region and Position are mutually exclusive under an ActionsNode, depending on whether it
		/// sits in a grid. NoSkip shows only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode. Every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (!(this.Parent is ActionsNode))
					return false;

				return !(this.Parent.Parent is BaseGridNode);
			}
			else if (propertyName == "Position")
			{
				if (!(this.Parent is ActionsNode))
					return false;

				return (this.Parent.Parent is BaseGridNode);
			}
			else if (propertyName == "NoSkip")
			{
				if (this.Parent is ActionsNode)
					return false;

				return !(this.Parent is GridColumnsNode);
			} else
				return true;
		}

		/// <summary>
		/// Initialize uses this to require Load inside grid columns or free-style sections and
		/// Refresh everywhere else.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Generated condition that is true when the combo variable holds at least one item.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child ActionNode reports conditional visibility, since Initialize can
		/// remove those entries at runtime.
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

/*
 * Builds a combo box that lists this node's child actions and runs the one the user picks. It
 * produces the form markup, the variables, the event code, the initialization code and the
 * security checks for it. The output depends on where the node sits: directly in grid columns,
 * under an ActionsNode, or elsewhere. The ExecuteComboActionOnClick setting decides whether the
 * action runs when the combo itself is clicked or when a separate action image is clicked.
 * Initialize fills the combo items and then removes unauthorized or condition-hidden ones, and
 * GetMethod emits a matching Do Case over the same item values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes ("Combo", "Action", "ActionControl", "Event",
	/// "ClickEvent" and the two table containers) are the strings the methods below pass to
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, so renaming one here
	/// means renaming it in the code too.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.ElementNeeded, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.ElementNeeded, "Table_ComboActionsContainer_{InternalName}", true)]
    [VariableDef("Combo", VariableVisibilityType_Enum.Always, "{InternalName}_Combo", false)]
    [VariableDef("Action", VariableVisibilityType_Enum.Always, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "&{InternalName}_Combo.Click", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.ElementNeeded, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		/// When non-empty, the caption becomes a blank-valued first combo item, and GetMethod adds
		/// a case that shows PleaseSelectItemMessage for it; the default comes from
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get
			{
				return GetPropertyValue<string>("Caption");
			}
			set
			{
				SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// Used only by GetMethod, and only when Caption is non-empty, as the text shown when the
		/// blank caption item is selected.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get
			{
				return GetPropertyValue<string>("PleaseSelectItemMessage");
			}
			set
			{
				SetPropertyValue("PleaseSelectItemMessage", value);
			}
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty hides it under an ActionsNode and when the parent is
		/// GridColumnsNode.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Shown by IsVisibleProperty only when the parent is an ActionsNode that is not inside a
		/// grid, the opposite case to Position.
		/// </summary>
		[DefaultValue(Region_Enum.Left), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Layout")]
		[Description("Position")]
		[NodePropertyDefinition]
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
		/// The allowed values come from GetValues, and IsVisibleProperty shows this only for an
		/// ActionsNode parent inside a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeValuesResolver, DefaultValue("Grid-Associated (Left)"), Category("Layout"), BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#endregion

		#region INodeGetValues members

		/// <summary>
		/// Only Position has a value list: the action regions of the layout object used by the root
		/// web form, with each region name serving as both value and display text. Any other
		/// property gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
                LayoutObject aLayoutObject = null;
                // Requires the root element to be a WebFormNode, because its generator decides
                // which layout object's regions are offered.
                WebFormNode lWebFormNode = FormDesignerPart.RootElement as WebFormNode;
                if (lWebFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                {
                    aLayoutObject = LayoutObjectCache.GetLayoutObject(
                        lWebFormNode.ResponsiveLayoutObject.EntityKey,
                        FormDesignerPart.Model);
                }
                else
                {
                    aLayoutObject = LayoutObjectCache.GetLayoutObject(
                        lWebFormNode.LayoutObject.EntityKey,
                        FormDesignerPart.Model);                    
                    
                }
				return from s in aLayoutObject.AvailableActionsRegions select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Only Caption and PleaseSelectItemMessage have defaults, each read from the designer
		/// settings. Any other name throws, so a new property that declares a default resolver
		/// needs a branch here.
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
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion		

		#region IVariablesGenerator Members

		/// <summary>
		/// The Combo variable is a character variable and is always produced. The Action variable
		/// is an image, produced only in grid columns, where the action trigger is a grid column;
		/// outside a grid it is the ActionControl image control instead.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable lActionVariable = new Variable(variablesPart);
			lActionVariable.Type = eDBType.CHARACTER;
			lActionVariable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(lActionVariable, "Combo");
			if (Parent is GridColumnsNode)
			{
				lActionVariable = new Variable(variablesPart);
				lActionVariable.Type = eDBType.GX_IMAGE;
				yield return new FormVariable(lActionVariable, "Action");
			}
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Classic markup. In grid columns this emits a combo column of ComboSelectorWidth, plus an
		/// image column bound to the Event method when actions are not executed on click. Outside a
		/// grid it emits the combo variable followed by an image control bound to the same event.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder lFormContent = new StringBuilder();
			Dictionary<string, object> lControlProperties;
			Dictionary<string, object> lImageProperties;
			if (Parent is GridColumnsNode)
			{
				lControlProperties = new Dictionary<string, object>();
				lControlProperties["ColTitleExpression"] = string.Empty;
				lControlProperties["ColAutoResize"] = false;
				lControlProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				lFormContent.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, lControlProperties));
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					lControlProperties = new Dictionary<string, object>();
					lControlProperties["ColTitleExpression"] = string.Empty;
					lControlProperties["ColAutoResize"] = false;
					lControlProperties["eventGX"] = GetEventNameFromId("Event");
					lControlProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					lControlProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					lFormContent.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, lControlProperties));
				}
			}
			else
			{
				lFormContent.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					lImageProperties = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip, while the tooltip
					// itself is always passed to the image.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						lImageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					lFormContent.Append(WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
						GetEventNameFromId("Event"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						lImageProperties));
				}
			}
			return lFormContent.ToString();
		}

		/// <summary>
		/// Dispatches on placement: a GridColumnsNode parent gets column definitions, and
		/// everything else gets a small table.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Lays out a one-row table with the combo in the first cell and its label hidden. A second
		/// cell holding the action image is added only when the action is not executed on click,
		/// giving one or two cells.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> lLabelProperties = new Dictionary<string, object>();
			lLabelProperties["labelPosition"] = "None";

			StringBuilder lFormContent = new StringBuilder();
			lFormContent.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			lFormContent.Append(WebLayoutHelper.BeginTableRow());
			lFormContent.Append(WebLayoutHelper.BeginTableCell());
			lFormContent.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, lLabelProperties));
			lFormContent.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				Dictionary<string, object> lControlProperties = new Dictionary<string, object>();
				lControlProperties["eventGX"] = GetEventNameFromId("Event");
				lControlProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				lFormContent.Append(WebLayoutHelper.BeginTableCell());
				lFormContent.Append(WebLayoutHelper.Image(
					this.GetControlNameFromId("ActionControl"),
					"Image_Action",
					this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
					lControlProperties));
				lFormContent.Append(WebLayoutHelper.EndTableCell());
			}

			lFormContent.Append(WebLayoutHelper.EndTableRow());
			lFormContent.Append(WebLayoutHelper.EndTable());
			return lFormContent.ToString();
		}

		/// <summary>
		/// Mirrors the grid branch of GetWebForm. Unlike the image column, the combo column here
		/// sets no ColTitleExpression.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder lFormContent = new StringBuilder();

			Dictionary<string, object> lControlProperties;
			lControlProperties = new Dictionary<string, object>();
			lControlProperties["ColAutoResize"] = false;
			lControlProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			lFormContent.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, lControlProperties));
			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				lControlProperties = new Dictionary<string, object>();
				lControlProperties["ColTitleExpression"] = string.Empty;
				lControlProperties["ColAutoResize"] = false;
				lControlProperties["eventGX"] = GetEventNameFromId("Event");
				lControlProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				lControlProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				lFormContent.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, lControlProperties));
			}
			return lFormContent.ToString();
		}
		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Handles only Event and ClickEvent, and at most one of them yields code: ClickEvent when
		/// ExecuteComboActionOnClick is true, Event when it is false. For example, with Caption
		/// "Select" and actions Edit and Delete, the output is Do Case, a blank-value case showing
		/// the message, then Case for !'Edit' and !'Delete' with each action's body, and finally
		/// EndCase.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

				// A parent ActionsNode that handles action invocation takes over the dispatch, so
				// both events return null here.
				if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInvocation)
					return null;

				if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
					return null;

				if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
					return null;

				StringBuilder lMethodSource = new StringBuilder();
				// With no child actions, an empty string is returned instead of a Do Case with no
				// branches.
				if (this.GetChildrenByType<ActionNode>().Count() <= 0)
					return lMethodSource.ToString();

                lMethodSource.Append("Do Case");
				// This guard matches AppendClearComboContentsCode, which adds the blank-valued
				// item only when Caption is set.
				if (!string.IsNullOrEmpty(Caption))
				{
					lMethodSource.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					lMethodSource.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
				}

				// Each case compares against the action's InternalName, the same value Initialize
				// uses for AddItem, so the two must stay in step.
				foreach (ActionNode lAction in this.GetChildrenByType<ActionNode>())
				{
					lMethodSource.AppendLine();
					lMethodSource.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), lAction.InternalName);
					lMethodSource.AppendLine();
					lMethodSource.Append(lAction.GenerateMainMethodContentForAction());
				}

				lMethodSource.Append("\r\nEndCase");
				return lMethodSource.ToString();
			}
			// Any other method id declared on this class throws.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
		}
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region IWebFormAction Members

		/// <summary>
		/// Returns the NoSkip container control, not the ComboAction container used by the abstract
		/// layout.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#endregion

		/// <summary>
		/// Returns the grid this combo belongs to: the nearest BaseGridNode when the parent is
		/// GridColumnsNode or a ComboNode inside grid columns. Otherwise it returns the grid of an
		/// enclosing FreeStyleSection, and null if there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				FreeStyleSectionNode lFreeStyleSection = null;

				if (Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				else if ((Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode))
				{
					return GetParent<BaseGridNode>();
				}

				lFreeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

				if (lFreeStyleSection != null)
					return lFreeStyleSection.GetParent<BaseGridNode>();
				else
					return null;
			}
		}

		#region IWebFormAction Members

		/// <summary>
		/// Each child action that returns security load code gets one activity-list index, starting
		/// at beforeIndex. A failed authorization check for that index removes the action's item
		/// from the combo. For example, with beforeIndex 3 and two secured actions, indexes 3 and 4
		/// are checked, afterIndex becomes 5, and the method returns true; it returns false when no
		/// action contributed.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder lLoadSDT = new StringBuilder();
			StringBuilder lPermissions = new StringBuilder();

			afterIndex = beforeIndex;
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string loadSDTCode = action.GenerateSecuritySDTLoadCode(tabs);
				if (loadSDTCode != null)
				{
					lLoadSDT.Append(loadSDTCode);
					lPermissions.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					lPermissions.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					lPermissions.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}
			loadSDT = lLoadSDT.ToString();
			checkPermission = lPermissions.ToString();

			return afterIndex != beforeIndex;
		}

		#endregion

		/// <summary>
		/// Only Load and Refresh generate code; Init yields an empty string and any other event
		/// throws. Combos inside grid columns or a free style section must be initialized at Load
		/// and all others at Refresh, and a call at the wrong event throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if ((event_type == Event_Type.Refresh) || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if(event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}
				// No code is generated here when the parent ActionsNode handles initialization or
				// when the actions container belongs to a grid.
				if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
					return string.Empty;
				if ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode))
					return string.Empty;
                StringBuilder lInitializeSource = new StringBuilder();

                // The Action image variable needs its picture set only at Load in grid columns,
                // the one case where it exists as a variable.
                if (event_type == Event_Type.Load && Parent is GridColumnsNode)
                {
                    lInitializeSource.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"),
                        FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model),
                        tabs);
                }
                // Clearing first keeps repeated Refresh runs from duplicating items, and it puts
                // the optional caption item before the action items.
                AppendClearComboContentsCode(tabs, lInitializeSource);
                // The foreach casts every child to ActionNode, so any child of another type throws
                // here. Each item uses InternalName as its value and Caption as its text.
                foreach (ActionNode action in Children)
                {
                    lInitializeSource.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
                }
				// foundFirst stays true until some child produces security code; the first one
				// triggers creation of the ActivityList. count numbers the activity items from 1
				// and advances only after a contributing child's CheckSecurity call, so that
				// child's two calls share one index. For example, if only the first and third of
				// three children contribute, they get indexes 1 and 2.
				bool foundFirst = true;
				int count = 1;
				StringBuilder permissions = new StringBuilder();
				foreach (IInitialize initialize in Children)
				{
					// Children are always asked for Refresh code, whatever the event here, with
					// partId choosing load code or check code.
					string s = initialize.Initialize(tabs, Event_Type.Refresh, "LoadSDT", count);
					if (!string.IsNullOrEmpty(s))
					{
						if (foundFirst)
						{
							foundFirst = false;
							lInitializeSource.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						lInitializeSource.Append(s);
						permissions.Append(initialize.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", count++));
					}
				}
				// The authorization call must run after all items are loaded and before any
				// permission check reads the results.
				if (!foundFirst)
				{
					lInitializeSource.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					lInitializeSource.Append(permissions);
				}
				// Items whose action condition is false are removed after the security removals.
				// An action without condition data always stays in the list.
				foreach (ActionNode action in Children)
				{					
					if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
					{
						lInitializeSource.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
                        lInitializeSource.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
						lInitializeSource.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}
				return lInitializeSource.ToString();
			}
			if (event_type == Event_Type.Init)
			{
				return string.Empty;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}
		
		
		/// <summary>
		/// Emits Clear and then, for a non-empty Caption, a blank-valued caption item, optionally
		/// wrapped in the start and end caption symbols. These lines are written without the tabs
		/// prefix.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			   sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			   if (!string.IsNullOrEmpty(this.Caption))
			   {
				   WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				   if (!settings.AddStartEndCaptionInComboActions)
				   {
					   sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				   }
				   else
				   {
					   sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				   }
			   }	   
		}

		/// <summary>
		/// An empty or null rowClass resets the column class to an empty string instead of leaving
		/// the previous value in place.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			   if(!string.IsNullOrEmpty(rowClass))
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			   else
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Region is shown for an ActionsNode parent outside a grid, and Position for an
		/// ActionsNode parent inside one. NoSkip is shown unless the parent is an ActionsNode or
		/// GridColumnsNode. All other properties are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (Parent is ActionsNode)
				{
					return !(Parent.Parent is BaseGridNode);
				}
				return false;
			}
			else if (propertyName == "Position")
			{
				if (Parent is ActionsNode)
				{
					return (Parent.Parent is BaseGridNode);
				}
				return false;
			}
			else if (propertyName == "NoSkip")
			{
				if (Parent is ActionsNode)
				{
					return (false);
				}
				return !(Parent is GridColumnsNode);
			}
			return true;
		}

		#endregion

		/// <summary>
		/// This decides which event Initialize accepts: Load when the node is inside
		/// GridColumnsNode or FreeStyleSectionNode, Refresh otherwise.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// The condition checks item count, and a non-empty Caption adds a blank item, so that item
		/// also counts toward it.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True as soon as any child action reports conditional visibility.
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

/*
 * Builds a designer node that shows a dropdown of its child actions, with an optional image button
 * that runs the selected action. It declares a VARCHAR combo variable, plus a BITMAP action
 * variable when it sits in grid columns. It emits web form and abstract layout markup in either a
 * grid-column shape or a standalone shape. The event code it generates branches on the selected
 * value and runs each child ActionNode's content. Initialization code clears and refills the
 * combo, then removes items that fail security or their condition. The ExecuteComboActionOnClick
 * setting decides which event carries the action code and whether the image is emitted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here are the ones passed to GetVariableNameFromId, GetEventNameFromId and
	/// GetControlNameFromId below. By these templates, a node whose InternalName is Export would
	/// get the variable Export_Combo and the event 'E_Export'.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[VariableDef("Combo", VariableVisibilityType_Enum.InsideNode, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.InsideNode, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Object, MethodVisibilityType_Enum.InsideNode, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Object, MethodVisibilityType_Enum.InsideNode, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Virtual, ControlVisibilityType_Enum.InsideNode, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Virtual, ControlVisibilityType_Enum.InsideNode, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Virtual, ControlVisibilityType_Enum.InsideNode, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	public class ComboNode :
		NoSkipAction,
		IVariablesGenerator,
		IWebFormAction,
		IMethodsGenerator,
		IInitialize,
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		INodeGetValues
	{
		#region Construction

		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		#endregion

		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty hides it when the parent is an ActionsNode or a
		/// GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The selectable values come from GetValues. The property is only visible when the combo
		/// belongs to an ActionsNode inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		#endregion

		#region IWebFormAction implementation

		/// <summary>
		/// Position values are the action regions of the layout object, looked up from the
		/// responsive layout when the web form uses the responsive generator and from the classic
		/// layout otherwise. Each region name serves as both value and display text. Any other
		/// property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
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
		/// Supplies defaults only for Caption and PleaseSelectItemMessage, both read from the
		/// designer settings. Any other property name throws, so a property marked with the default
		/// resolver must have a case here.
		/// </summary>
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

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// The Action bitmap variable is only produced inside grid columns. Outside a grid the
		/// action is rendered as an image control rather than a variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.SetPropertyValue("ControlType", (int)VarControlType_Enum.NotSelected);
			variable.Type = eDBType.VARCHAR;
			yield return new FormVariable(variable, "Combo");
			if (Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		/// <summary>
		/// Inside grid columns this emits one column for the combo and, optionally, one for the
		/// action bitmap. Elsewhere it emits the combo variable and, optionally, an image control.
		/// The action part is left out when ExecuteComboActionOnClick is set, because then the
		/// combo's own click runs the action.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder fullTable = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				// Combo
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				variableProperties["ColTitleExpression"] = string.Empty;
				variableProperties["ColAutoResize"] = false;
				variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				fullTable.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, variableProperties));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					// Action
					variableProperties = new Dictionary<string, object>();
					variableProperties["ColTitleExpression"] = string.Empty;
					variableProperties["ColAutoResize"] = false;
					variableProperties["eventGX"] = GetEventNameFromId("Event");
					variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					variableProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					fullTable.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, variableProperties));
				}
			}
			else
			{
				// Combo
				fullTable.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					// Action
					Dictionary<string, object> variableProperties = new Dictionary<string, object>();
					string alt = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					// The alt attribute is added only for a non-empty tooltip. The tooltip is
					// still passed separately as the image title argument.
					if (!string.IsNullOrEmpty(alt))
					{
						variableProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					fullTable.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, variableProperties));
				}
			}

			return fullTable.ToString();
		}

		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the combo and the optional image in a one-row table named after the
		/// Table_ComboActionContainer control. Each element gets its own cell, and the image cell
		/// is skipped entirely when the action runs on click. Setting labelPosition to None keeps
		/// the layout from showing a label next to the combo.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder fullTable = new StringBuilder();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Begin Table
			fullTable.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));

			// Begin TableRow
			fullTable.Append(WebLayoutHelper.BeginTableRow());

			// Begin TableCell
			fullTable.Append(WebLayoutHelper.BeginTableCell());

			// Combo
			Dictionary<string, object> variableProperties = new Dictionary<string, object>();
			variableProperties["labelPosition"] = "None";

			fullTable.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variableProperties));

			// End TableCell
			fullTable.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				// Begin TableCell
				fullTable.Append(WebLayoutHelper.BeginTableCell());

				// Image
				variableProperties = new Dictionary<string, object>();
				variableProperties["eventGX"] = GetEventNameFromId("Event");
				variableProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				fullTable.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), variableProperties));

				// End TableCell
				fullTable.Append(WebLayoutHelper.EndTableCell());
			}

			// End TableRow
			fullTable.Append(WebLayoutHelper.EndTableRow());

			// End Table
			fullTable.Append(WebLayoutHelper.EndTable());

			return fullTable.ToString();
		}

		/// <summary>
		/// Grid version of the abstract layout: two sibling grid columns with no surrounding table,
		/// and the Action column only when the action does not run on click.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder fullTable = new StringBuilder();

			// Combo
			Dictionary<string, object> variableProperties = new Dictionary<string, object>();
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			variableProperties["ColAutoResize"] = false;
			variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

			fullTable.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, variableProperties));
			
			// Action
			if (!settings.ExecuteComboActionOnClick)
			{
				variableProperties = new Dictionary<string, object>();
				variableProperties["ColTitleExpression"] = string.Empty;
				variableProperties["ColAutoResize"] = false;
				variableProperties["eventGX"] = GetEventNameFromId("Event");
				variableProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				variableProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				fullTable.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, variableProperties));
			}

			return fullTable.ToString();
		}

		#endregion

		#region IMethodsGenerator implementation

		/// <summary>
		/// Only the "Event" and "ClickEvent" ids are accepted; any other id throws. Returns null
		/// when the parent ActionsNode handles invocation itself. At most one of the two ids
		/// produces code: ClickEvent when ExecuteComboActionOnClick is true, Event when it is
		/// false, and the other returns null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId != "Event" && methodId != "ClickEvent")
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			if (Parent is ActionsNode)
			{
				ActionsNode actions = (ActionsNode)Parent;
				if (actions.HandlesActionInvocation)
				{
					return null;
				}
			}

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

			StringBuilder content = new StringBuilder();
			// With no child actions the result is an empty string rather than null.
			if (GetChildrenByType<ActionNode>().Any())
			{
				content.AppendLine("Do Case");
				// When a caption exists, AppendClearComboContentsCode adds it as an item with an
				// empty value. Choosing that placeholder therefore shows the please-select message
				// instead of running an action.
				if (!String.IsNullOrEmpty(Caption))
				{
					content.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
					content.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
				}
				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					// Each case compares the combo value with the action's InternalName, the same
					// key that Initialize uses in AddItem.
					content.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
					content.AppendLine(action.GenerateMainMethodContentForAction());
				}
				content.AppendLine("EndCase");
				// Resetting the combo after the case block brings it back to the placeholder item
				// once an action has run.
				content.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
			}
			return content.ToString();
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

		#region Methods

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the owning grid in three situations: directly under grid columns, nested in a
		/// combo that sits under grid columns, or anywhere below a free-style section, where the
		/// grid is that section's parent grid. Returns null when none applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				else if (Parent is ComboNode)
				{
					if (Parent.Parent is GridColumnsNode)
					{
						return GetParent<BaseGridNode>();
					}
				}
				FreeStyleSectionNode freeStyleSectionAncestor = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionAncestor != null)
				{
					return freeStyleSectionAncestor.GetParent<BaseGridNode>();
				}
				return null;
			}

		}

		/// <summary>
		/// For each child action that yields SDT load code, this emits a check of the activity list
		/// item at the running index and removes that action's item from the combo when it is not
		/// authorized. afterIndex advances once per such action so the caller can continue
		/// numbering. For example, beforeIndex 3 with two secured actions checks items 3 and 4 and
		/// returns afterIndex 5. Returns false when no action added security code.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sbSecurityCode = new StringBuilder();
			StringBuilder sb = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				//Security
				string securityCode = action.GenerateSecuritySDTLoadCode(tabs);
				if (securityCode != null)
				{
					sbSecurityCode.Append(securityCode);
					sb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					sb.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					sb.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = sbSecurityCode.ToString();
			checkPermission = sb.ToString();
			if (afterIndex == beforeIndex)
			{
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Accepts only Load or Refresh; None yields an empty string and anything else throws. A
		/// combo inside grid columns or a free-style section must be initialized in Load, and any
		/// other combo in Refresh. A mismatch in either direction throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type != Event_Type.Refresh && event_type != Event_Type.Load)
			{
				if (event_type == Event_Type.None)
				{
					return string.Empty;
				}
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
			}

			if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));
			}

			if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
			}

			// No code is produced when the parent ActionsNode initializes its actions itself, or
			// when those actions belong to a grid.
			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}
			if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
			{
				return string.Empty;
			}
			StringBuilder initialization = new StringBuilder();

			// The action bitmap is loaded from the configured image only during Load and only in
			// grid columns, the one place where the Action variable exists.
			if (event_type == Event_Type.Load && Parent is GridColumnsNode)
			{
				initialization.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
			}

			AppendClearComboContentsCode(tabs, initialization);

			// Each child becomes an item whose value is its InternalName and whose text is its
			// Caption, listed after the placeholder added just above.
			foreach (ActionNode action in Children)
			{
				initialization.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
			}
			// The activity list is created once, just before the first child that returns security
			// load code. actionIndex starts at 1 and rises only for children that returned code,
			// so each child's CheckSecurity code refers to its own position in the list. Children
			// are always called with Refresh, whatever the combo's own event type.
			bool newActivityList = true;
			int actionIndex = 1;
			StringBuilder checkSecurity = new StringBuilder();
			foreach (IInitialize action in Children)
			{
				string add = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);
				if (!string.IsNullOrEmpty(add))
				{
					if (newActivityList)
					{
						newActivityList = false;
						initialization.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					}
					initialization.Append(add);
					checkSecurity.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
				}
			}
			// The authorization call runs only when at least one item was added to the list, and
			// it must come before the per-action checks that read its results.
			if (!newActivityList)
			{
				initialization.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
				initialization.Append(checkSecurity);
			}
			// Condition checks run after the security checks. An item that is unauthorized or
			// fails its condition is removed either way.
			foreach (ActionNode action in Children)
			{
				if ((action.Condition != null) && (!string.IsNullOrEmpty(action.Condition.Data)))
				{
					initialization.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
					initialization.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					initialization.AppendFormat("\r\n{0}EndIf", tabs);
				}
			}
			return initialization.ToString();
		}

		/// <summary>
		/// Clears the combo and, when a caption exists, adds it back as the placeholder item with
		/// an empty value. For example, Caption "Select" gives AddItem(!'', 'Select'). With
		/// AddStartEndCaptionInComboActions set, the caption is wrapped in the start and end
		/// caption symbols.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (!string.IsNullOrEmpty(Caption))
			{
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
		/// Sets the combo's column class to rowClass, or to an empty string when rowClass is null
		/// or empty, which clears a class left from an earlier row.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (String.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
		}
		
		/// <summary>
		/// Region applies only to actions outside a grid, and Position only to actions inside a
		/// grid. NoSkip applies only when the combo is neither in an actions container nor in grid
		/// columns. All other properties are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);

				case "Position":
					return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);

				case "NoSkip":
					return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);

				default:
					return true;
			}
		}

		/// <summary>
		/// Load-event initialization is required anywhere below grid columns or a free-style
		/// section. Initialize enforces this rule.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// The combo counts as visible while it has at least one item. This is evaluated after
		/// initialization has removed unauthorized or conditional items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True if any child action has conditional visibility, since removing that action can
		/// leave the combo empty.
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

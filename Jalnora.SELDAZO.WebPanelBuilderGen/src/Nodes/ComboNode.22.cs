/*
 * Defines the designer node for a combo box that lists child actions, and generates the web panel
 * variables, form markup, event code, security checks and initialization code for it. GetVariables
 * declares the character combo, plus a bitmap trigger only when the node sits in a grid column.
 * GetWebForm and GetAbstractWebForm lay out the combo and, unless ExecuteComboActionOnClick is
 * set, a trigger image wired to the Event method. GetMethod dispatches on the selected combo value
 * to each child ActionNode's code. Initialize fills the combo during Load or Refresh, then removes
 * items that fail security or their conditions. The parent node type (grid column, ActionsNode,
 * free-style section) decides placement, property visibility and which event initializes the
 * combo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes register the ids ("Action", "Combo", "Event", "ClickEvent", "ActionControl"
	/// and the two container tables) that GetVariableNameFromId, GetEventNameFromId and
	/// GetControlNameFromId resolve below, each built from the node's InternalName template.
	/// </summary>
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{

		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		/// When Caption is non-empty, AppendClearComboContentsCode adds an empty-key caption item
		/// and GetMethod adds a matching case that shows PleaseSelectItemMessage.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition]
		public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage { get { return GetPropertyValue<string>("PleaseSelectItemMessage"); } set { SetPropertyValue("PleaseSelectItemMessage", value); } }

		/// <summary>
		/// IsVisibleProperty hides NoSkip when the parent is an ActionsNode or a GridColumnsNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true), NodePropertyDefinition]
		public override bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// Shown only when the parent is an ActionsNode that is not inside a grid; Position covers
		/// the grid case.
		/// </summary>
		[Category("Layout"), NodePropertyDefinition]
		[Description("Position"), DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region { get { return GetPropertyValue<Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

		/// <summary>
		/// Offered values come from GetValues, which reads the regions of the current layout
		/// object.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Layout"), DefaultValue("Grid-Associated (Left)"), BaseDesignerNodeValuesResolver()]
		public string Position { get { return GetPropertyValue<string>("Position"); } set { SetPropertyValue("Position", value); } }

		#endregion

		#region INodeGetValues Members

		/// <summary>
		/// For "Position", reads AvailableActionsRegions from the layout object and uses each
		/// region name as both value and display text; every other property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;

				WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
				// The GeneXus generator uses the responsive layout object, and any other generator
				// uses the classic one, so the offered regions follow the panel's generator.
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.GeneXus)
					layout = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				else
					layout = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, FormDesignerPart.Model);

				return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Supplies defaults from the designer settings: PleaseSelectItemMessage from the setting
		/// of the same name, and Caption from ComboSelectorCaption. Any other property name throws,
		/// so the method returns true whenever it returns at all.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "PleaseSelectItemMessage")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
			else if (propertyName == "Caption")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			return true;
		}

		#endregion

		#region IGenerator Members

		/// <summary>
		/// Always yields the character "Combo" variable. The bitmap "Action" variable is yielded
		/// only under a GridColumnsNode, because outside a grid the trigger is the "ActionControl"
		/// image control instead.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable v = new Variable(variablesPart);
			v.Type = eDBType.CHARACTER;
			v.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(v, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				v = new Variable(variablesPart);
				v.Type = eDBType.BITMAP;
				yield return new FormVariable(v, "Action");
			}
		}

		/// <summary>
		/// Emits the combo first, then the trigger unless ExecuteComboActionOnClick is set. In a
		/// grid the trigger is a bitmap column bound to the Event method; outside a grid it is an
		/// image control bound to the same event.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is GridColumnsNode)
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, new Dictionary<string, object>{
						{"ColTitleExpression", ""},
						{"ColAutoResize", false},
						{"ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth},
					}));
			else
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), String.Empty, null));


			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				if (this.Parent is GridColumnsNode)
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, "", true, null, new Dictionary<string, object>{
						{"ColTitleExpression", ""},
						{"ColAutoResize", false},
						{"eventGX", GetEventNameFromId("Event")},
						{"ColWidth", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth},
						{"title", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip},
					}));
				else
				{
					// "alt" is added only for a non-empty tooltip, while the tooltip is still
					// passed as its own argument in every case.
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						imageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);

					sb.Append(WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
						(string)GetEventNameFromId("Event"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						imageProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Picks the grid or non-grid abstract layout by the same GridColumnsNode test used in
		/// GetWebForm.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			else
				return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Builds a one-row table: one cell holds the combo with its label suppressed ("None"), and
		/// a second cell holds the trigger image only when actions run on a trigger rather than on
		/// click.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["labelPosition"] = "None";
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties));
			sb.Append(WebLayoutHelper.EndTableCell());


			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters["eventGX"] = this.GetEventNameFromId("Event");
				parameters["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"),
					"Image_Action",
					FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
					parameters));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Inside a grid no table is needed: the combo and the optional trigger become sibling grid
		/// columns, and the trigger column carries the event, width and tooltip.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = "";
				properties["ColAutoResize"] = false;
				properties["eventGX"] = this.GetEventNameFromId("Event");
				properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
		
				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, properties));
				
			}
			return sb.ToString();
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Builds the body of either "Event" or "ClickEvent", never both: ClickEvent gets code only
		/// when ExecuteComboActionOnClick is true, and Event only when it is false. Both return
		/// null when a parent ActionsNode handles invocation. Any other method id throws.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "Event" || method.InternalId == "ClickEvent")
			{
				WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

				if ((Parent is ActionsNode) &&
					((ActionsNode)Parent).HandlesActionInvocation)
					return null;

				if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
					return null;

				if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
					return null;

				StringBuilder sb = new StringBuilder();
				// With no ActionNode children the result is an empty string rather than null.
				// Example with combo variable Cmb, Caption set and children A and B: "Do Case",
				// "Case &Cmb = !''" with msg, "Case &Cmb = !'A'" followed by A's code, the same
				// for B, then "EndCase".
				if (GetChildrenByType<ActionNode>().Count() > 0)
				{
					sb.Append("Do Case");
					if (!string.IsNullOrEmpty(Caption))
					{
						// The empty-key case matches the caption item that
						// AppendClearComboContentsCode adds, so picking the caption shows the
						// message instead of running an action.
						sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
						sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
					}
					foreach (ActionNode childAction in GetChildrenByType<ActionNode>())
					{
						sb.AppendLine();
						// Case values are the child's InternalName, which Initialize also uses as
						// the item key, so the two must stay in step.
						sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), childAction.InternalName);
						sb.AppendLine();
						sb.Append(childAction.GenerateMainMethodContentForAction());
					}
					sb.Append("\r\nEndCase");
				}

				return sb.ToString();
			}
			throw new WebPanelDesignerException(
				String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, this.Path));
		}

		/// <summary>
		/// The generated events take no parameters, and user parameters are not kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region ISecurity Members

		/// <summary>
		/// Security code places the node inside the "Table_ComboActionNoSkipContainer" control.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return (string)GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the enclosing grid when the combo is a grid column, sits under a combo that is a
		/// grid column, or sits under a FreeStyleSection ancestor; otherwise returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				if (Parent is ComboNode)
					if ((Parent as ComboNode).Parent is GridColumnsNode)
						return GetParent<BaseGridNode>();

				FreeStyleSectionNode freestyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freestyleSection != null)
				{
					return freestyleSection.GetParent<BaseGridNode>();
				}
				return null;
			}
		}
		/// <summary>
		/// Each child that yields SDT load code gets a check against ActivityList.Item(afterIndex)
		/// that removes its item from the combo when unauthorized. Example: beforeIndex 3 and two
		/// such children check Item(3) and Item(4), leave afterIndex at 5, and return true. Without
		/// such children it returns false and afterIndex equals beforeIndex.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sbLoadSDT, sbCheckPermission;

			sbLoadSDT = new StringBuilder();
			sbCheckPermission = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode child in GetChildrenByType<ActionNode>())
			{
				string token = child.GenerateSecuritySDTLoadCode(tabs);
				if (token != null)
				{
					sbLoadSDT.Append(token);
					sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					sbCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), child.InternalName, tabs);
					sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}
			loadSDT = sbLoadSDT.ToString();
			checkPermission = sbCheckPermission.ToString();
			return !(afterIndex == beforeIndex);
		}
		#endregion

		#region IInitialize Members

		/// <summary>
		/// Only Load and Refresh produce code, Start yields an empty string, and any other event
		/// throws. Load is required inside a grid column or free-style section and Refresh
		/// everywhere else; calling the other event throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// Returns nothing when a parent ActionsNode initializes its actions itself, or
				// when the ActionsNode belongs to a grid.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
					return string.Empty;

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();
				// Only a grid combo has the bitmap "Action" variable, so the trigger image is
				// loaded into it once per row in Load.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);

				AppendClearComboContentsCode(tabs, sb);

				// Each child is cast to ActionNode, so every child must be one. Items are keyed by
				// InternalName and show the Caption.
				foreach (ActionNode action in Children)
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);

				// Each child is asked for LoadSDT code at index listItem, and listItem advances
				// only when a child produced code, so the indexes stay consecutive. Example: A
				// yields code, B none, C code, so A uses 1 and C uses 2. The ActivityList is
				// created just once, before the first load.
				bool isListEmpty = true;
				int listItem = 1;
				StringBuilder check = new StringBuilder();
				foreach (IInitialize iInitialize in Children)
				{
					string generatedLoad = iInitialize.Initialize(tabs, Event_Type.Refresh, "LoadSDT", listItem);
					if (!string.IsNullOrEmpty(generatedLoad))
					{
						if (isListEmpty)
						{
							isListEmpty = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(generatedLoad);
						check.Append(iInitialize.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", listItem++));
					}
				}

				// The authorization call must run after every item is loaded and before the
				// CheckSecurity code that reads its results.
				if (!isListEmpty)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(check);
				}

				// After the security removals, items whose non-empty Condition is false are
				// removed as well.
				foreach (ActionNode action in Children)
				{
					if (action.Condition != null && !String.IsNullOrEmpty(action.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();

			}

			if (event_type == Event_Type.Start)
				return string.Empty;

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}

		/// <summary>
		/// Clears the combo, then adds the empty-key caption item when Caption is set. If
		/// AddStartEndCaptionInComboActions is set, the caption is wrapped in the SELDAZOSymbols
		/// start and end captions.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

			if (!string.IsNullOrEmpty(Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					sb.AppendLine( "&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				else
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
			}
		}

		/// <summary>
		/// Sets the combo's ColumnClass to rowClass, or to an empty string when rowClass is null or
		/// empty.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			else
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
		}

		#endregion

		#region IGenerationFilter Members

		/// <summary>
		/// Region is shown for an ActionsNode outside a grid, Position for an ActionsNode inside a
		/// grid, and NoSkip outside both ActionsNode and grid columns. Every other property is
		/// visible.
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
					return (Parent.Parent is BaseGridNode);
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


		/// <summary>
		/// Decides Load versus Refresh for Initialize by checking for a GridColumnsNode or
		/// FreeStyleSectionNode ancestor.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		#endregion

		/// <summary>
		/// The condition holds while the combo still has at least one item after the security and
		/// condition removals.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True if any child ActionNode reports conditional visibility of its own.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		#region IGenerationHelpPage Members

		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion

	}

}

/*
 * Turns a combo-box selector of actions in a web panel designer into generated form markup,
 * variables and event code. The node's child actions become the combo's items. Initialize fills
 * the combo in the Load or Refresh event and applies security and condition filtering, then
 * GetMethod emits a Do Case that runs the code of the chosen action. Placement drives most
 * branches: under a grid-columns node the combo and an optional action image become grid columns,
 * and elsewhere plain controls or a table are written. The designer setting
 * ExecuteComboActionOnClick decides whether the action runs from the combo's click event or from a
 * separate image's event, and the form, layout and method generators all check it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Collections;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The declarations below name each generated variable, control and event from the node's
	/// InternalName. Their ids, such as "Combo", "Action", "ActionControl" and "Event", are what
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId look up later in this
	/// class.
	/// </summary>
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.TableWithConditionalOnColumnClass, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click",  true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'",  true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{}

		#region Properties

		/// <summary>
		/// When Caption is non-empty it becomes a first combo item with an empty key, and GetMethod
		/// then adds a case that shows PleaseSelectItemMessage when that item is chosen.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return this.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return this.GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Shown only when IsVisibleProperty allows it, that is when the parent is neither an
		/// actions node nor a grid-columns node.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		public override bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Region and Position are alternatives. IsVisibleProperty shows Region for a combo in an
		/// actions node outside a grid, and Position for one inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return this.GetPropertyValue<Region_Enum>("Region"); }
			set	{ 	this.SetPropertyValue("Region", value); }
		}

		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return this.GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Position's choices are the regions of the layout object cached for the root web form.
		/// Standard web forms read the responsive layout object, and other forms read the classic
		/// one. Any other property name yields an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode rootElement = this.FormDesignerPart.RootElement as WebFormNode;
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.StandardWebForm)
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				else
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);

				// Each region string serves as both the stored value and the displayed text.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			else
				return Enumerable.Empty<Artech.Common.Properties.ValuesItem>();
		}

		#endregion

		#region Generators Methods

		/// <summary>
		/// Only Caption and PleaseSelectItemMessage get defaults, both read from the model's
		/// designer settings. Any other name throws, so a new property with a default resolver
		/// needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorCaption;
					return true;
				case "PleaseSelectItemMessage":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).PleaseSelectItemMessage;
					return true;

			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Combo is always declared, as a character variable. Action is a bitmap and exists only
		/// when the node sits in grid columns, matching the image column written by GetWebForm and
		/// the FromImage line written by Initialize on Load.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		/// <summary>
		/// In grid columns the combo becomes an untitled, fixed-width column. When
		/// ExecuteComboActionOnClick is set the method returns after it, because the combo's click
		/// event runs the action and no image column is needed.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties;
			Dictionary<string, object> webCombo;

			if (Parent is GridColumnsNode)
			{
				properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, properties));
				if (((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
					return sb.ToString();

				// The second column shows the Action bitmap, with its own width and tooltip, and
				// fires the event named by the "Event" method id.
				properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["eventGX"] = this.GetEventNameFromId("Event");
				properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
				properties["title"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
				sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"),null,string.Empty,true,null,properties));
			}
			else
			{
				// Outside a grid the combo is a plain variable. Unless actions run on click, it is
				// followed by an image control that fires the same event, and the alt attribute is
				// set only when a tooltip is configured.
				sb.Append(WebForm.Variable(base.GetVariableNameFromId("Combo"), "", null));
				if (!((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ExecuteComboActionOnClick)
				{
					webCombo = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip))
						webCombo["alt"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action",(((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage).ToString(), (string)this.GetEventNameFromId("Event"),((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip,webCombo));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Layout-based counterpart of GetWebForm, split by whether the parent is a grid-columns
		/// node.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			else
				return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the combo and the optional image in a one-row table, each in its own cell, with
		/// the combo's label suppressed through labelPosition None.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb;
            Dictionary<string, object> properties;

            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            properties = new Dictionary<string, object>();
            properties["labelPosition"] = "None";
			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties)); 
			sb.Append(WebLayoutHelper.EndTableCell());
            if (!settings.ExecuteComboActionOnClick)
            {
                properties = new Dictionary<string, object>();
                properties["eventGX"] = this.GetEventNameFromId("Event");
                properties["title"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", (((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImage).ToString(), properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Writes the combo as a grid column. Unless actions run on click, it also writes a second
		/// column with the Action bitmap bound to the event.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;
            Dictionary<string, object> properties;

			sb = new StringBuilder();
			properties = new Dictionary<string, object>();

			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			properties["ColAutoResize"] = false;
			properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorWidth;
			sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, String.Empty, null, null));

			if (!settings.ExecuteComboActionOnClick)
			{
				properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["eventGX"] = this.GetEventNameFromId("Event");
				properties["ColWidth"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageWidth;
				properties["title"] = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ComboSelectorImageTooltip;
				sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, null, properties));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only the "Event" and "ClickEvent" ids are valid, and anything else throws.
		/// ExecuteComboActionOnClick chooses which one gets a body. With the setting true,
		/// ClickEvent is generated and Event returns null; with it false, the reverse. A parent
		/// actions node that handles invocation itself suppresses both.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = (string)method.InternalId;
			WebPanelDesignerSettings settings;
			StringBuilder sb;

			if (methodId != "Event" && methodId != "ClickEvent")
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));

			settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				return null;
			if (methodId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
				return null;
			if (methodId == "Event" && settings.ExecuteComboActionOnClick)
				return null;

			// With no child actions the result is an empty string rather than null.
			sb = new StringBuilder();
			if (!this.GetChildrenByType<ActionNode>().Any())
				return sb.ToString();

			sb.AppendLine("Do Case");
			// This empty-key case matches the caption item added by AppendClearComboContentsCode.
			// Choosing the caption therefore shows the please-select message instead of running an
			// action.
			if (!String.IsNullOrEmpty(Caption))
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
				sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
			}
			// Each case compares the combo value with the action's InternalName, the same key
			// Initialize passes to AddItem, so both sides must use the same key for dispatch to
			// find the action.
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.AppendLine("Case &" + this.GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
				sb.AppendLine(action.GenerateMainMethodContentForAction());
			}
			sb.AppendLine("EndCase");
			// Returns the combo to its empty value after the chosen action's code has run.
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");

			return sb.ToString();
		}

		/// <summary>
		/// Both generated events take no parameters, and KeepUserParameters below keeps none
		/// entered by the user.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// The no-skip container is the table control declared for this node under the
		/// "Table_ComboActionNoSkipContainer" id.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the grid that an action in this combo belongs to. That is the enclosing grid when
		/// the parent is grid columns or is a combo directly in grid columns; otherwise it is the
		/// grid above an ancestor free-style section. The result is null when none of these apply.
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

				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode == null)
					return null;

				return freeStyleSectionNode.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// For each child action that yields security load code, collects that code and a check.
		/// The check removes the action's item from the combo when the ActivityList entry at its
		/// index is not authorized. Indices start at beforeIndex: with beforeIndex 3 and two
		/// secured children the checks read items 3 and 4, afterIndex returns as 5, and the result
		/// is true. With no secured children the result is false and afterIndex equals beforeIndex.
		/// </summary>
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// The base contract carries no indentation; the generated lines start at the margin.
			string tabs = string.Empty;
			StringBuilder sbLoadSDT = new StringBuilder();
			StringBuilder sbCheckPermission;
			string code;
			sbCheckPermission = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				code = action.GenerateSecuritySDTLoadCode();
				if (code != null)
				{
					sbLoadSDT.Append(code);
					sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					sbCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}
			loadSDT = sbLoadSDT.ToString();
			checkPermission = sbCheckPermission.ToString();
			return !(afterIndex == beforeIndex);
		}

		#endregion

		#region IWebFormAction Members

		/// <summary>
		/// The combo's InternalName identifies it as a web form action.
		/// </summary>
		string IWebFormAction.Id
		{
			get { return InternalName; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// Only Load and Refresh produce code; None returns an empty string and any other event
		/// throws. A combo inside grid columns or a free-style section must be initialized in Load,
		/// and any other combo in Refresh. Asking for the wrong one of these two events throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// Parents that initialize actions themselves, and actions nodes directly under a
				// grid, get no code from here.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
					return string.Empty;

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();
				// The grid's Action bitmap is loaded from the configured selector image only on
				// Load.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model), tabs);
				}
				// The combo is rebuilt from scratch: it is cleared, given the optional caption
				// item, then given one item per child, keyed by InternalName and showing the
				// child's Caption.
				AppendClearComboContentsCode(tabs, sb);
				foreach (ActionNode action in Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				// childIndex numbers only the children that return code, starting at 1. The LoadSDT
				// and CheckSecurity passes for one child share the same index, so the load entry
				// and its permission check point to the same ActivityList item.
				bool first = true;
				int childIndex = 1;
				StringBuilder sbPermission = new StringBuilder();
				// The ActivityList is created only before the first child that returns load code,
				// so a combo without secured actions emits no security code at all.
				foreach (IInitialize child in this.Children)
				{
					string initialize = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", childIndex);
					if (!String.IsNullOrEmpty(initialize))
					{
						if (first)
						{
							first = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(initialize);
						sbPermission.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", childIndex++));
					}
				}

				// The authorization call must come after every load entry and before the
				// permission checks that read its results.
				if (!first)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(sbPermission);
				}
				
				// Conditions are applied last: an item is removed when its action's condition is
				// false. Actions with no condition text keep their item.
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
			else if (event_type == Event_Type.None)
				return String.Empty;
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}

		/// <summary>
		/// Clears the combo and, when Caption is set, adds the caption as the first item with an
		/// empty key. The AddStartEndCaptionInComboActions setting wraps the caption text in the
		/// start and end symbols.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (String.IsNullOrEmpty(Caption))
				return;
			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.AddStartEndCaptionInComboActions)
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
			else
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
		}

		#endregion

		/// <summary>
		/// Emits a ColumnClass assignment for the combo column, and a null or empty rowClass clears
		/// the class.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (String.IsNullOrEmpty(rowClass))
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			else
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
		}

		/// <summary>
		/// Decides from the node's position which layout properties the designer shows. Properties
		/// not named here stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (!(this.Parent is ActionsNode))
					return false;
				else return !(this.Parent.Parent is BaseGridNode);
			}
			if (propertyName == "Position")
			{
				if (!(this.Parent is ActionsNode))
					return false;
				else return this.Parent.Parent is BaseGridNode;
			}
			if (propertyName == "NoSkip")
			{
				if (this.Parent is ActionsNode)
					return false;
				else return !(this.Parent is GridColumnsNode);
			}
			return true;
		}

		#region Internal Methods

		/// <summary>
		/// True when the node is anywhere under grid columns or a free-style section, the places
		/// where Initialize requires the Load event.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// The generated expression is true while the combo holds at least one item after
		/// Initialize has removed unauthorized or conditioned items.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		// A combo in a grid is filled line by line when the grid loads, not once in the Refresh event.
		public bool IsDynamic
		{
			get { return GetParent<BaseGridNode>() != null; }
		}

		/// <summary>
		/// True if any child action has conditional visibility.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

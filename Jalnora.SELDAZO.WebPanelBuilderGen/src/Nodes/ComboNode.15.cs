/*
 * Generates a combo-box control whose items are this node's child actions, and the code that runs
 * the selected one. GetVariables declares a text combo variable and, inside grid columns, a bitmap
 * action variable. GetWebForm and GetAbstractWebForm lay these out either as grid columns or as a
 * one-row table. Initialize fills the combo during Load or Refresh, then removes items that fail
 * security or their conditions. GetMethod emits a Do Case over the combo value, either in the
 * combo's click event or in the image's event, depending on the ExecuteComboActionOnClick setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the ids the generator methods resolve through the Get...NameFromId
	/// calls: the "Combo" and "Action" variables, the "ActionControl" image and two container
	/// tables, and the "Event" and "ClickEvent" methods. Each id maps to a name pattern built from
	/// the node's internal name.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo", false)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{

		}

		#region Properties

		/// <summary>
		/// When non-empty, the caption becomes a first combo item with an empty value, added by
		/// AppendClearComboContentsCode. It also makes GetMethod add a Case that catches that empty
		/// selection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Used only by GetMethod, and only when Caption is non-empty. It is inserted unchanged
		/// between !' and ' inside the generated msg call.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}


		/// <summary>
		/// Shown only when the parent is neither an ActionsNode nor a GridColumnsNode (see
		/// IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Defines the action position.
		/// </summary>
		[Description("Position")]
		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// The allowed values come from GetValues. IsVisibleProperty shows this property only when
		/// the parent is an ActionsNode inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		public string Position
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Only "Position" has a value list: the action region names offered by the root form's
		/// layout object, each used as both value and display text. Any other property gets an
		/// empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode root = FormDesignerPart.RootElement as WebFormNode;
				// The responsive design-system generator takes its regions from the responsive
				// layout object; every other generator uses the classic layout object.
				if (root.WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesignSystemDesign)
				{
					layout = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layout = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Only Caption and PleaseSelectItemMessage have defaults, both read from the designer
		/// settings. Any other property name throws rather than returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			else if (propertyName == "PleaseSelectItemMessage")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#endregion

		#region Generator

		/// <summary>
		/// The combo is always a VARCHAR variable. The bitmap Action variable exists only in grid
		/// columns, where Initialize assigns its image with FromImage in the Load event.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable comboVariable = new Variable(variablesPart) { Type = eDBType.VARCHAR };
			comboVariable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(comboVariable, "Combo");

			if (Parent is GridColumnsNode)
			{
				yield return new FormVariable(new Variable(variablesPart) { Type = eDBType.BITMAP }, "Action");
			}

		}
		#endregion

		/// <summary>
		/// Emits one of two layouts. In a grid, the combo is a column sized by ComboSelectorWidth,
		/// optionally followed by an image column that fires Event. Outside a grid, the combo
		/// variable is followed by an optional image control wired to Event.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder result = new StringBuilder();

			Dictionary<string, object> props;
			Dictionary<string, object> imageProps;

			if (Parent is GridColumnsNode)
			{
				props = new Dictionary<string, object>();
				props["ColTitleExpression"] = string.Empty;
				props["ColAutoResize"] = false;
				props["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				result.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, props));

				// When the combo runs its action on click, no image column is emitted. This
				// matches GetMethod, which then generates ClickEvent code instead of Event code.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					props = new Dictionary<string, object>();
					props["ColTitleExpression"] = string.Empty;
					props["ColAutoResize"] = false;
					props["eventGX"] = GetEventNameFromId("Event");
					props["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					props["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					result.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, props));
				}
			}
			else
			{
				result.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					imageProps = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured; the tooltip is
					// still passed as the image title either way.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProps.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					result.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProps));
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// The choice of layout depends only on the direct parent being a GridColumnsNode, the same
		/// test GetWebForm uses.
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
		/// Container table for the combo and its action image.
		/// </summary>
		/// <returns></returns>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder result = new StringBuilder();
			Dictionary<string, object> props;

			props = new Dictionary<string, object>();
			// labelPosition "None" hides the combo's own label inside the container table.
			props["labelPosition"] = "None";

			// The result is a one-row table: the combo in the first cell and, unless actions run
			// on click, the action image in a second cell.
			result.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			result.Append(WebLayoutHelper.BeginTableRow());
			result.Append(WebLayoutHelper.BeginTableCell());
			result.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, props));
			result.Append(WebLayoutHelper.EndTableCell());

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				props = new Dictionary<string, object>();
				props["eventGX"] = GetEventNameFromId("Event");
				props["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				result.Append(WebLayoutHelper.BeginTableCell());
				result.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), props));
				result.Append(WebLayoutHelper.EndTableCell());
			}

			result.Append(WebLayoutHelper.EndTableRow());
			result.Append(WebLayoutHelper.EndTable());

			return result.ToString();
		}

		private string GetAbstractWebFormInGrid()
		{
			StringBuilder result = new StringBuilder();
			Dictionary<string, object> props;

			// The combo column gets no extra properties; only the optional action image column
			// carries width, tooltip and the event binding.
			result.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				props = new Dictionary<string, object>();
				props["ColTitleExpression"] = string.Empty;
				props["ColAutoResize"] = false;
				props["eventGX"] = GetEventNameFromId("Event");
				props["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				props["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				result.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, props));
			}

			return result.ToString();
		}

		/// <summary>
		/// Exactly one of Event and ClickEvent produces code, depending on
		/// ExecuteComboActionOnClick; the other returns null. Both return null when the parent
		/// ActionsNode handles invocation itself. For example, with Caption "Pick" and children A
		/// and B, the output is Do Case, then Case combo = !'' with msg, then Case combo = !'A' and
		/// Case combo = !'B', each followed by its action's code, then EndCase.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			StringBuilder sb;
			string methodId = method.InternalId;
			// Unsupported method ids throw before any settings are read.
			if (methodId != "Event" && methodId != "ClickEvent")
			{
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
			{
				return null;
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

			sb = new StringBuilder();
			// With no ActionNode children the builder stays empty, so the result is an empty
			// string rather than null.
			if (GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");
				// The empty-value guard is needed only when Caption has added the empty-value
				// first item.
				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
				}
				foreach (ActionNode actionNode in GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), actionNode.InternalName);
					sb.AppendLine();
					sb.Append(actionNode.GenerateMainMethodContentForAction());
				}
				sb.Append("\r\nEndCase");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns null for every method id, so no parameters are generated.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "ClickEvent")
				return null;

			return null;
		}

		/// <summary>
		/// Returns false for every method id.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			if (method.InternalId == "ClickEvent")
				return false;
			return false;
		}

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Parent grid node.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			// The grid is found in one of three ways: the parent is grid columns; the parent is a
			// combo placed directly in grid columns; or the node has any FreeStyleSection
			// ancestor. Otherwise the result is null.
			get
			{
				if (Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				//If the combo is in a free form column...
				FreeStyleSectionNode freeStyleParent = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleParent != null)
				{
					return freeStyleParent.GetParent<BaseGridNode>();
				}
				return null;

			}
		}

		/// <summary>
		/// For each child action that yields SDT load code, emits a check on the activity list item
		/// at the running index, removing that action's combo item if it is not authorized. For
		/// example, beforeIndex 3 and two actions with code check items 3 and 4, set afterIndex to
		/// 5 and return true. Actions without code neither consume an index nor add a check.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder permissions = new StringBuilder();

			afterIndex = beforeIndex;

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string code = action.GenerateSecuritySDTLoadCode(tabs);
				if (code == null) continue;
				sb.Append(code);
				permissions.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
				permissions.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
				permissions.AppendFormat("\r\n{0}EndIf", tabs);
				afterIndex++;
			}
			loadSDT = sb.ToString();
			checkPermission = permissions.ToString();
			return afterIndex != beforeIndex;
		}

		/// <summary>
		/// Generates the initialization method.
		/// </summary>
		/// <param name="tabs"></param>
		/// <param name="event_type"></param>
		/// <returns></returns>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Only Load and Refresh generate code, None yields an empty string, and any other
			// event throws. Combos inside grid columns or free-style sections must initialize in
			// Load and all others in Refresh; using the wrong event throws.
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}
				// In these two cases the parent emits the initialization, so this node returns
				// nothing.
				if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
				{
					//las acciones en una grilla se inicializan en el load de la grilla.
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();

				// The action image is assigned only in Load and only when the parent is grid
				// columns, where the Action variable exists.
				if (event_type == Event_Type.Load && Parent is GridColumnsNode)
				{
					//In grid columns the action image is set in the load event.
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
					sb.AppendLine();
				}

				// Clearing first lets the list be rebuilt on every run without duplicate items;
				// the optional caption item is then added ahead of the actions.
				AppendClearComboContentsCode(tabs, sb);
				//Add one combo item per action
				foreach (ActionNode action in Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				// The flag stays true until the first child returns security code; that moment
				// emits the activity list creation exactly once. The index i advances only for
				// children with code, so a child's LoadSDT and CheckSecurity calls share an index.
				// For example, if only the 2nd and 3rd of three children return code, they use
				// indices 1 and 2.
				bool activityListInitialized = true;
				int i = 1;
				StringBuilder securitySdtOrInit = new StringBuilder();
				foreach (IInitialize initializable in Children)
				{
					//in case checking security...
					string code = initializable.Initialize(tabs, Event_Type.Refresh, "LoadSDT", i);
					if (!string.IsNullOrEmpty(code))
					{
						if (activityListInitialized)
						{
							activityListInitialized = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(code);
						securitySdtOrInit.Append(initializable.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", i++));
					}
				}
				// Every item is loaded into the activity list first, a single authorization call
				// follows, and only then do the accumulated CheckSecurity snippets run.
				if (!activityListInitialized)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(securitySdtOrInit);
				}

				//Remove the items whose condition is not met
				foreach (ActionNode childNode in Children)
				{
					if ((childNode).Condition != null && !string.IsNullOrEmpty((childNode).Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", childNode.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), childNode.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}
			else if (event_type == Event_Type.None)
			{
				return string.Empty;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
			}
		}


		/// <summary>
		/// Clears the combo contents, supports the addItem of a start end caption.
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="tabs"></param>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			// The caption item has an empty value, the same value GetMethod's first Case detects.
			// When AddStartEndCaptionInComboActions is set, the caption is wrapped in the start
			// and end caption symbols. The caption is inserted unchanged inside single quotes.
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

			if (!string.IsNullOrEmpty(Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
				}
			}
		}


		/// <summary>
		/// Appends conditional member class code
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			//conditional class
			if (string.IsNullOrEmpty(rowClass))
			{
				// An empty or null rowClass still emits an assignment, setting the class to an
				// empty string instead of leaving the previous value.
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
		}


		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Position is shown only under an ActionsNode inside a grid, and Region only under an
			// ActionsNode outside one. NoSkip is shown only outside ActionsNode and
			// GridColumnsNode parents, and every other property is always visible.
			switch (propertyName)
			{
				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
				case "NoSkip":
					return !(Parent is ActionsNode) && !(Parent is GridColumnsNode);
			}
			return true;
		}

		#endregion

		internal bool IsInitializedInLoadEvent()
		{
			// The test covers any ancestor, not just the direct parent, so a combo nested deeper
			// in grid columns or a free-style section still initializes in Load.
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		public string GetVisibilityCheckCondition()
		{
			// In generated code this is true only while at least one item remains after
			// Initialize's security and condition removals. When a caption item exists, it counts
			// toward that total.
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		public bool HasConditionalVisibility()
		{
			// True if any child action has conditional visibility; with no action children the
			// result is false.
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

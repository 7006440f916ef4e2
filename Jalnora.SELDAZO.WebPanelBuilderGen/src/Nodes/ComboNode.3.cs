/*
 * Defines a combo-box action selector node for the web panel designer. It declares its variables,
 * controls and events through class attributes, then emits web form markup, abstract layout
 * markup, event code and Load/Refresh initialization code. Each output branches on two things:
 * whether the parent is a GridColumnsNode, and the ExecuteComboActionOnClick designer setting. The
 * child ActionNode list is shared by every generator. Initialize fills the combo with the
 * children, GetMethod dispatches on the selected child's InternalName, and GetSecurityCode and the
 * condition checks remove items by that same name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Messages = LanviRa.Resources.Messages;
using Icons = LanviRa.Resources.Icons;
using WebPanelDesignerException = Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes (the two table ids, ActionControl, ClickEvent, Event,
	/// Combo and Action) are the strings the methods below pass to GetControlNameFromId,
	/// GetEventNameFromId and GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("Combo", false, @"LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Editable, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Editable, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Editable, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "'E_{InternalName}'", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Editable, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Editable, "{InternalName}_Action", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator, IInitialize, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		/// <summary>
		/// GetValues supplies the choices and IsVisibleProperty decides visibility, so this only
		/// shows for a combo in an ActionsNode whose parent is a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[BaseDesignerNodeValuesResolver()]
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		public string Position
		{
			get { return this.GetPropertyValue<string>(nameof(Position)); }
			set { this.SetPropertyValue(nameof(Position), value); }
		}

		/// <summary>
		/// A non-empty Caption adds an empty-key leading item to the combo and a "please select"
		/// case to the generated event. When unset, GetDefaultValue reads the default from the
		/// designer settings.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return this.GetPropertyValue<string>(nameof(Caption)); }
			set { this.SetPropertyValue(nameof(Caption), value); }
		}

		/// <summary>
		/// This text is placed inside a msg(!'...') call in GetMethod without escaping. It is only
		/// used when Caption is non-empty.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return this.GetPropertyValue<string>(nameof(PleaseSelectItemMessage)); }
			set { this.SetPropertyValue(nameof(PleaseSelectItemMessage), value); }
		}

		/// <summary>
		/// Visible only when the parent is neither an ActionsNode nor a GridColumnsNode (see
		/// IsVisibleProperty).
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[NodePropertyDefinition()]
		public override bool NoSkip
		{
			get { return this.GetPropertyValue<bool>(nameof(NoSkip)); }
			set { this.SetPropertyValue(nameof(NoSkip), value); }
		}

		/// <summary>
		/// This is the counterpart of Position: it is visible only for a combo in an ActionsNode
		/// that is not under a BaseGridNode.
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[Description("Position")]
		[Category("Layout")]
		[NodePropertyDefinition()]
		public Region_Enum Region
		{
			get { return this.GetPropertyValue<Region_Enum>(nameof(Region)); }
			set { this.SetPropertyValue(nameof(Region), value); }
		}

		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) { }

		/// <summary>
		/// Only Position has values. Each available actions region becomes an item whose value and
		/// text are the same string; any other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (string.Equals(propertyName, nameof(Position)))
			{
				var rootElement = FormDesignerPart.RootElement as WebFormNode;
				LayoutObject layout = null;
				// The Flex generator reads its regions from the responsive layout object, and
				// every other generator uses the regular layout object.
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.Flex)
					layout = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				else
					layout = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, FormDesignerPart.Model);
				return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Both supported properties take their default from WebPanelDesignerSettings. An
		/// unsupported name throws instead of returning false, so callers must only ask for Caption
		/// or PleaseSelectItemMessage.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (string.Equals(propertyName, nameof(Caption)))
			{
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.ComboSelectorCaption;
				return true;
			}
			if (string.Equals(propertyName, nameof(PleaseSelectItemMessage)))
			{
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.PleaseSelectItemMessage;
				return true;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Iterator that yields a character Combo variable with ControlType 0 for every placement.
		/// The bitmap Action variable is yielded only inside grid columns, which matches the grid
		/// branches of GetWebForm and Initialize. The inner braces let both blocks reuse the local
		/// name var.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			{
				Variable var = new Variable(variablesPart) { Type = eDBType.CHARACTER };
				var.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(var, "Combo");
			}

			if (Parent is GridColumnsNode)
			{
				Variable var = new Variable(variablesPart) { Type = eDBType.BITMAP };
				yield return new FormVariable(var, "Action");
			}
		}

		/// <summary>
		/// Inside grid columns this emits a combo column sized by ComboSelectorWidth. Outside a
		/// grid it emits a plain combo variable. When the action does not run on click, an action
		/// control wired to the Event method is added next to the combo.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();
				dic["ColTitleExpression"] = string.Empty;
				dic["ColAutoResize"] = false;
				dic["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, dic));

				// With ExecuteComboActionOnClick set, no action column is emitted, because
				// GetMethod then produces code only for ClickEvent.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					dic = new Dictionary<string, object>();
					dic["ColTitleExpression"] = string.Empty;
					dic["ColAutoResize"] = false;
					dic["eventGX"] = GetEventNameFromId("Event");
					dic["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					dic["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, String.Empty, true, null, dic));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", (ControlInfo)null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> dic = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip. The tooltip is also
					// passed separately to WebForm.Image.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						dic.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);

					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, dic));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Picks the grid or non-grid layout form with the same parent test that GetWebForm uses.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			else
				return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Builds a one-row table with the combo in the first cell and its label hidden. Unless the
		/// action runs on click, a second cell holds the action image, with the Event method as
		/// eventGX and the tooltip as its title.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			var parameters = new Dictionary<string, object>();
			parameters["labelPosition"] = "None";
			var sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(
				GetVariableNameFromId("Combo"),
				"LanviRaEnhancedCombo",
				null,
				null,
				parameters));
			sb.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				var chorizoC = new Dictionary<string, object>();
				chorizoC["eventGX"] = GetEventNameFromId("Event");
				chorizoC["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"),
					"Image_Action",
					FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
					chorizoC));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// In a grid there is no table wrapper: the combo and, optionally, the Action bitmap are
		/// emitted as two grid variables.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			var sb = new StringBuilder();

			var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo")
				, null, string.Empty, null, null
				));

			if (!settings.ExecuteComboActionOnClick)
			{
				var chorizoC = new Dictionary<string, object>();
				chorizoC["ColTitleExpression"] = string.Empty;
				chorizoC["ColAutoResize"] = false;
				chorizoC["eventGX"] = GetEventNameFromId("Event");
				chorizoC["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				chorizoC["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, chorizoC));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only ClickEvent and Event are accepted, and any other method id throws. Exactly one of
		/// the two gets code: ClickEvent when ExecuteComboActionOnClick is set, Event otherwise;
		/// the other returns null.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (!String.Equals(method.InternalId, "ClickEvent") &&
				  !String.Equals(method.InternalId, "Event"))
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, Path));

			// Settings are read here from the model rather than through GetSettingsProperties as
			// elsewhere.
			var settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

			// Returns null when the parent ActionsNode performs the invocation itself, so no
			// handler is generated here.
			if (Parent is ActionsNode)
			{
				if (((ActionsNode)Parent).HandlesActionInvocation)
					return null;
			}

			if (String.Equals(method.InternalId, "ClickEvent") == true)
			{
				if (!settings.ExecuteComboActionOnClick)
					return null;
			} else
			{
				if (settings.ExecuteComboActionOnClick)
				{
					return null;
				}
			}

			// With no ActionNode children the result is an empty string, not null.
			StringBuilder sb = new StringBuilder();

			if (this.GetChildrenByType<ActionNode>().Any())
			{
				// Example: with Caption set and children A and B, the output is Do Case; a case
				// for !'' showing the message; Case !'A' with A's code; Case !'B' with B's code;
				// EndCase; and then a SetEmpty on the combo variable.
				sb.AppendLine("Do Case");
				// The empty key belongs to the caption item added by AppendClearComboContentsCode,
				// so choosing it shows PleaseSelectItemMessage instead of running an action.
				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendLine(@"Case &" + GetVariableNameFromId("Combo") + " = !''");
					sb.AppendLine(@"msg(!'" + PleaseSelectItemMessage + "')");
				}

				foreach (var action in GetChildrenByType<ActionNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
					sb.AppendLine(action.GenerateMainMethodContentForAction());
				}
				sb.AppendLine("EndCase");
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
			}

			return sb.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the owning grid in three cases: a combo directly in grid columns, a combo nested
		/// in another combo in grid columns, or a combo under a FreeStyleSection ancestor. It
		/// returns null otherwise, and the cast throws if the ancestor found is not a
		/// FreeStyleSectionNode.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();

				if ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode))
					return this.GetParent<BaseGridNode>();

				var freestyleGridAncesor = (FreeStyleSectionNode) this.SelectSingleElement("ancestor::FreeStyleSection");

				if (freestyleGridAncesor == null)
					return null;
				return freestyleGridAncesor.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// For each child action that returns security load code, this appends that code and a
		/// check that removes the action's item when its activity-list entry is not authorized.
		/// Example: beforeIndex 3 with two secured actions checks Item(3) and Item(4), sets
		/// afterIndex to 5 and returns true.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			afterIndex = beforeIndex;

			StringBuilder sb2 = new StringBuilder();
			foreach (ActionNode node in this.GetChildrenByType<ActionNode>())
			{
				string secCode = node.GenerateSecuritySDTLoadCode(tabs);
				if (secCode != null)
				{
					sb.Append(secCode);

					sb2.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);

					sb2.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), node.InternalName, tabs);

					sb2.AppendFormat("\r\n{0}EndIf", tabs);

					afterIndex++;
				}
			}
			loadSDT = sb.ToString();
			checkPermission = sb2.ToString();
			return (afterIndex != beforeIndex);
		}

		/// <summary>
		/// Load and Refresh produce code, Save produces an empty string, and any other event
		/// throws. A combo inside grid columns or a freestyle section must be initialized in Load;
		/// any other combo must be initialized in Refresh. A call with the wrong event throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// Returns nothing when the parent ActionsNode handles initialization, or when that
				// ActionsNode sits directly under a BaseGridNode.
				if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
					return string.Empty;

				if (Parent is ActionsNode && ((ActionsNode)Parent).Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();

				// The Action bitmap gets its image only in the Load event of a combo in grid
				// columns, the only place that variable exists.
				if (event_type == Event_Type.Load && Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", base.GetVariableNameFromId("Action"),
					base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(base.FormDesignerPart.Model), tabs);
				}

				AppendClearComboContentsCode(tabs, sb);

				// The loop casts each child, so every child must be an ActionNode. Items use the
				// InternalName as key and the Caption as text.
				foreach (ActionNode action in base.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", base.GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				// The flag stays true until the first child returns load code. It makes the
				// activity list creation line appear once, and actionIndex grows only for secured
				// children. Example: with three children where only the first and third are
				// secured, they get indexes 1 and 2.
				bool writtenSecurityCheck = true;
				int actionIndex = 1;
				StringBuilder securitySB = new StringBuilder();

				// Each child must also implement IInitialize. It is called with partId "LoadSDT"
				// for the load code and then "CheckSecurity" with the same index.
				foreach (IInitialize initAction in base.Children)
				{
					string loadSDT = initAction.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);

					if (!String.IsNullOrEmpty(loadSDT))
					{
						if (writtenSecurityCheck)
						{
							writtenSecurityCheck = false;
							sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList()", base.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(loadSDT);

						securitySB.Append(initAction.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
					}
				}

				// The authorization call and the per-item checks are emitted only if at least one
				// child produced load code.
				if (!writtenSecurityCheck)
				{
					sb.AppendFormat("\r\n{1}K2BIsAuthorizedActivityList.Call(&{0})", base.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(securitySB);
				}

				// Condition checks come after the security checks. Each action with non-empty
				// condition data removes its item when that condition is false.
				foreach (ActionNode action in base.Children)
				{
					if ((action.Condition != null) && (!string.IsNullOrEmpty(action.Condition.Data)))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", base.GetVariableNameFromId("Combo"), action.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}
			else if (event_type == Event_Type.Save)
				return string.Empty;

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		/// <summary>
		/// This emits a Clear on the combo and then, for a non-empty Caption, an empty-key item
		/// showing the caption, wrapped in the start and end caption symbols when
		/// AddStartEndCaptionInComboActions is set. Lines are added with AppendLine, so the tabs
		/// argument does not indent them.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".Clear()");

			if (!String.IsNullOrEmpty(Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + @"' + K2BSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + @".AddItem(!'', '" + Caption + @"')");
				}
			}
		}

		/// <summary>
		/// A null or empty rowClass sets ColumnClass to an empty string; any other value is quoted
		/// as given.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
				sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			else
				sb.AppendLine(@"&" + GetVariableNameFromId("Combo") + ".ColumnClass = " + '"' + rowClass + '"');
		}

		/// <summary>
		/// Position and Region are mutually exclusive for combos in an ActionsNode: Position under
		/// a grid, Region elsewhere. NoSkip shows only outside ActionsNode and grid columns, and
		/// any other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, nameof(Position)))
			{
				if (!(this.Parent is ActionsNode))
					return false;

				return this.Parent.Parent is BaseGridNode;
			}
			else if (string.Equals(propertyName, nameof(NoSkip)))
			{
				if (this.Parent is ActionsNode)
					return false;

				return !(this.Parent is GridColumnsNode);
			}

			if (string.Equals(propertyName, nameof(Region)))
			{
				if (this.Parent is ActionsNode)
					return !(this.Parent.Parent is BaseGridNode);

				return false;
			}

			return true;
		}

		/// <summary>
		/// This decides whether Initialize expects the Load or the Refresh event.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		public string GetVisibilityCheckCondition()
		{
			// The generated condition is true while the combo has any item. This includes the
			// caption item when Caption is set.
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child action has conditional visibility; a combo with no action children
		/// returns false.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

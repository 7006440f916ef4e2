/*
 * Represents a combo-box action selector and emits everything it needs: the form variables, the
 * web form and abstract layout markup, the event code, the security checks and the initialization
 * code. The Combo variable holds the InternalName of the chosen child ActionNode. Initialize fills
 * it with one item per child and then removes items that fail security or their Condition.
 * GetMethod then dispatches on the chosen value with a Do Case block. The
 * ExecuteComboActionOnClick setting decides whether that dispatch runs from the combo's own click
 * or from a separate action image or Action column. Whether the parent is a GridColumnsNode, an
 * ActionsNode or something else selects the markup variant and whether initialization belongs in
 * Load or Refresh.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Text;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Properties;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Intf;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Exception = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

	using IPropertiesNode = Jalnora.SELDAZO.ObjectDesigner.Interop.IPropertiesNode;

	/// <summary>
	/// The ids declared here (Combo, Action, ActionControl, the two table containers, Event and
	/// ClickEvent) are the ones later passed to GetVariableNameFromId, GetControlNameFromId and
	/// GetEventNameFromId. Each pattern expands {InternalName}, so a node named X gets the variable
	/// X_Combo and the event 'E_X'.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", MethodType_Enum.Propagating, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Public, "{InternalName}_Combo", false)]
	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", MethodType_Enum.Propagating, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// When left empty, no placeholder item is added to the combo and GetMethod emits no
		/// "please select" case. When unset, its default comes from ComboSelectorCaption through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Shown with msg() by the generated event code when the empty-valued placeholder item is
		/// still selected, which only happens when Caption is non-empty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Shown in the property grid only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode (see IsVisibleProperty).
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
		/// Only visible for a combo under an ActionsNode whose own parent is not a grid. Position
		/// covers the grid case.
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
		/// Only visible for a combo under an ActionsNode that sits in a grid. The allowed values
		/// come from GetValues.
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
		/// Supplies the choices for Position from the layout object's AvailableActionsRegions, with
		/// each region used as both value and display text. Any other property name gets an empty
		/// sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;

				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				// A WorkWithDevices form takes its regions from the responsive layout object.
				// Every other generator uses the plain layout object.
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.WorkWithDevices)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}

				return from s in layoutObject.AvailableActionsRegions
					   select new ValuesItem(s, s);
			}

			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Resolves defaults from the panel designer settings for just Caption and
		/// PleaseSelectItemMessage. Any other property name throws instead of returning false.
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

			throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Yields the VARCHAR Combo variable every time. It yields the BITMAP Action variable only
		/// when the parent is a GridColumnsNode, because only the grid markup and the Load
		/// initialization refer to Action.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(variablesPart);
			var.Type = eDBType.VARCHAR;
			var.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(var, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				var = new Jalnora.Genexus.Common.Variable(variablesPart);
				var.Type = eDBType.BITMAP;
				yield return new FormVariable(var, "Action");
			}
		}

		/// <summary>
		/// Builds classic web form markup. Inside grid columns, the combo becomes a grid column,
		/// and an optional image column carries the action event. Elsewhere, the combo is a plain
		/// variable followed by an optional clickable image. The image or column is left out when
		/// ExecuteComboActionOnClick is set, because the click event then runs the action.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				var properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, properties));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					properties = new Dictionary<string, object>();
					properties["ColTitleExpression"] = string.Empty;
					properties["ColAutoResize"] = false;
					properties["eventGX"] = GetEventNameFromId("Event");
					properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, properties));
				}
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var imageProperties = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured, so an empty
					// setting leaves no empty alt.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Picks the abstract layout variant with the same grid test that GetWebForm uses.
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
		/// Wraps the combo and the optional action image in a one-row table named from
		/// Table_ComboActionContainer. labelPosition None keeps the combo from rendering a label.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			{
				var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				var labelPropertiesVariable = new Dictionary<string, object>();
				labelPropertiesVariable.Add("labelPosition", "None");

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, labelPropertiesVariable));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				if (!settings.ExecuteComboActionOnClick)
				{
					var properties = new Dictionary<string, object>();
					properties["eventGX"] = GetEventNameFromId("Event");
					properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), properties));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				}
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Emits the combo as a simple grid column. When actions do not fire on click, it adds the
		/// Action bitmap column, which raises the node's event and carries a tooltip.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			{
				var style = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, string.Empty, null, null));

				if (!style.ExecuteComboActionOnClick)
				{
					var properties = new Dictionary<string, object>();
					properties["ColTitleExpression"] = string.Empty;
					properties["ColAutoResize"] = false;
					properties["eventGX"] = GetEventNameFromId("Event");
					properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					properties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, properties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only the Event and ClickEvent definitions are accepted, and at most one of them gets a
		/// body. With ExecuteComboActionOnClick true, ClickEvent gets the dispatch code and Event
		/// returns null. With it false, the reverse holds. Both return null when the parent
		/// ActionsNode handles action invocation itself.
		/// </summary>
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			string internalId = method.InternalId;

			if (internalId != "Event" && internalId != "ClickEvent")
			{
				throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
			}

			var settings = (WebPanelDesignerSettings)WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				return null;

			if (internalId == "ClickEvent")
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

			StringBuilder sb = new StringBuilder();

			// With no ActionNode children, the result is an empty string rather than null.
			if (this.GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");

				// The first Case matches the empty-valued placeholder added by
				// AppendClearComboContentsCode and shows PleaseSelectItemMessage instead of
				// running an action.
				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
				}

				// Each case compares the combo value with the action's InternalName, the same
				// value Initialize uses for the item. The body is the action's own main method
				// content.
				foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName);
					sb.AppendLine();
					sb.Append(action.GenerateMainMethodContentForAction());
				}

				sb.Append("\r\nEndCase");
			}

			return sb.ToString();
		}

		public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Names the container used for NoSkip handling, taken from the
		/// Table_ComboActionNoSkipContainer control id.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Returns the grid that owns this combo in three cases: when it sits directly in grid
		/// columns, when it is nested in another combo that does, and when it has a
		/// FreeStyleSection ancestor. Otherwise it returns null.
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

				var freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

				if (freeStyleSection != null)
				{
					return freeStyleSection.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		/// <summary>
		/// For every child action that yields security load code, appends that code plus a check.
		/// The check removes the action's item from the combo when the ActivityList entry at the
		/// current index is not authorized. The index advances only for such actions. For example,
		/// with beforeIndex 3 and two secured actions, entries 3 and 4 are checked, afterIndex ends
		/// at 5, and the method returns true.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			afterIndex = beforeIndex;
			StringBuilder sb = new StringBuilder();
			StringBuilder sbCheckPermission = new StringBuilder();

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				{
					string securityCode = action.GenerateSecuritySDTLoadCode(tabs);
					if (securityCode == null)
						continue;
					sb.Append(securityCode);
				}

				sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex, tabs);
				sbCheckPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
				sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
				afterIndex++;
			}

			loadSDT = sb.ToString();
			checkPermission = sbCheckPermission.ToString();
			return !(afterIndex == beforeIndex);
		}

		/// <summary>
		/// Produces the item-filling code for Load or Refresh and nothing for Start, and it throws
		/// for any other event. A combo inside grid columns or a free-style section must be
		/// initialized in Load, and any other combo in Refresh. Calling it in the wrong event
		/// throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));
				}

				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}

				// An ActionsNode that initializes its actions itself, or any ActionsNode inside a
				// grid, takes over this work, so nothing is emitted here.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();

				// In grid Load, each row's Action bitmap is set from the configured selector
				// image.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(this.FormDesignerPart.Model), tabs);
				}

				// Clearing first keeps repeated Refresh calls from piling up duplicate items. It
				// also puts the optional placeholder ahead of the action items.
				AppendClearComboContentsCode(tabs, sb);

				string initializationCode;
				bool first = true;
				// Every child is added as an item, with its InternalName as the value and its
				// Caption as the text. Filtering happens afterwards, by removal.
				foreach (ActionNode action in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				// Each child is asked twice, once for "LoadSDT" and once for "CheckSecurity", with
				// the same index. The index increments only when load code exists, so the indexes
				// stay aligned with the list positions. For example, with three children where the
				// second has no security, the first uses 1 and the third uses 2.
				int actionIndex = 1;
				StringBuilder securityCode = new StringBuilder();
				foreach (IInitialize action in this.Children)
				{
					initializationCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);
					if (!string.IsNullOrEmpty(initializationCode))
					{
						if (first)
						{
							first = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}

						sb.Append(initializationCode);
						securityCode.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
					}
				}

				// The ActivityList is created once, before the first load code. The authorization
				// call then runs once after all loads, and only then are the per-item checks
				// appended.
				if (!first)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(securityCode);
				}

				// Condition filtering runs after the security removals. It drops any item whose
				// Condition text evaluates false at runtime.
				foreach (ActionNode action in this.Children)
				{
					if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}

			if (event_type == Event_Type.Start)
			{
				return string.Empty;
			}

			throw new Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		/// <summary>
		/// Writes the combo's ColumnClass assignment. A null or empty rowClass produces an explicit
		/// empty string, which clears any class from an earlier row.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
		}

		/// <summary>
		/// Clears the combo and, if Caption is set, adds a placeholder item with an empty value.
		/// The caption is wrapped in the start and end symbols when
		/// AddStartEndCaptionInComboActions is on. GetMethod relies on that empty value to detect
		/// "nothing selected".
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
			if (!string.IsNullOrEmpty(Caption))
			{
				if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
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
		/// Region and Position are mutually exclusive under an ActionsNode: Region applies outside
		/// a grid and Position inside one. NoSkip applies only outside ActionsNode and
		/// GridColumnsNode parents. Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (!(this.Parent is ActionsNode))
					return false;

				return !(this.Parent.Parent is BaseGridNode);
			}

			if (propertyName == "Position")
			{
				if (!(this.Parent is ActionsNode))
					return false;

				return this.Parent.Parent is BaseGridNode;
			}

			if (propertyName == "NoSkip")
			{
				return ((this.Parent as ActionsNode) == null && !(this.Parent is GridColumnsNode));
			}

			return true;
		}

		/// <summary>
		/// True when the combo sits anywhere under grid columns or a free-style section. Initialize
		/// uses this to require Load instead of Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		/// <summary>
		/// The generated condition holds while the combo has at least one item left after
		/// initialization.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child action has conditional visibility.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return (this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility()));
		}

		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

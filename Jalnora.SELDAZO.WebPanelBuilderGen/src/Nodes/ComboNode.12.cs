/*
 * Generates the panel pieces for a combo box that lists child actions and runs the one the user
 * picks: its variables, web form markup, event source, security checks and item loading. Property
 * values are kept with GetPropertyValue/SetPropertyValue, and GetDefaultValue fills Caption and
 * PleaseSelectItemMessage from WebPanelDesignerSettings. Most methods branch on the parent node.
 * Under a GridColumnsNode the combo and an optional "Action" image variable become grid columns;
 * elsewhere the output is a plain variable and an optional image control. The
 * ExecuteComboActionOnClick setting decides whether that action image exists and which event
 * method carries the Do Case over the child ActionNodes. Initialize fills the combo from the
 * children and then removes unauthorized items, then items whose condition is false.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Entities;
	using Jalnora.Genexus.Common.Helpers;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Resources;
	using System.Text;
	using Jalnora.SELDAZO.Common.Helpers;
	using FS = Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;

	/// <summary>
	/// The ids given here ("Combo", "Action", "Event", "ClickEvent", "ActionControl" and the two
	/// table containers) are the keys that GetVariableNameFromId, GetEventNameFromId and
	/// GetControlNameFromId resolve below, each expanded from the "{InternalName}" pattern.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"&{InternalName}_Combo.Click", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	[ControlDef("ActionControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region PROPERTIES

		/// <summary>
		/// When non-empty, Caption becomes a first combo item with an empty key
		/// (AppendClearComboContentsCode), and GetMethod adds a case for that empty key that shows
		/// PleaseSelectItemMessage.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get{ return this.GetPropertyValue<string>("Caption"); }
			set{ this.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get{ return this.GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set{ this.SetPropertyValue("PleaseSelectItemMessage", value); }
		}
		#endregion

		#region NodePropertyDefinition
		/// <summary>
		/// Shown in the property grid only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode, per IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get{ return this.GetPropertyValue<bool>("NoSkip"); }
			set{ this.SetPropertyValue("NoSkip", value); }
		}
		#endregion
		#region NodePropertyDefinition
		/// <summary>
		/// Shown only when the parent is an ActionsNode that does not sit directly in a
		/// BaseGridNode; Position covers the grid case.
		/// </summary>
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get{ return this.GetPropertyValue<Region_Enum>("Region"); }
			set{ this.SetPropertyValue("Region", value); }
		}
		#endregion

		#region NodePropertyDefinition
		/// <summary>
		/// Shown only for an ActionsNode inside a BaseGridNode; its allowed values come from
		/// GetValues, which reads the form's layout object.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get{ return this.GetPropertyValue<string>("Position"); }
			set{ this.SetPropertyValue("Position", value); }
		}
		#endregion

		#region PROPERTY RESOLVERS

		/// <summary>
		/// Only "Position" has a value list; any other name yields an empty sequence. The layout
		/// object comes from ResponsiveLayoutObject when the root form uses the Table generator,
		/// otherwise from LayoutObject. Each available region name serves as both the stored value
		/// and the displayed text.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject automaticLayout = null;
				WebFormNode webfromNode = this.FormDesignerPart.RootElement as WebFormNode;

				if (webfromNode.WebFormGenerator == FS.Table)
				{
					automaticLayout = LayoutObjectCache.GetLayoutObject(webfromNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);
				}
				else
				{
					automaticLayout = LayoutObjectCache.GetLayoutObject(webfromNode.LayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);
				}
				return automaticLayout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Covers only the two text properties, reading each from the designer settings, and
		/// returns true once value is set. Any other property name throws a
		/// WebPanelDesignerException naming the property and this node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					break;
				case "PleaseSelectItemMessage":
					value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return true;
		}
		#endregion

		#region IVariablesGenerator

		/// <summary>
		/// The "Combo" variable is always yielded. The "Action" variable is yielded only inside
		/// grid columns, where the action image needs its own column. GetWebForm,
		/// GetAbstractWebFormInGrid and Initialize refer to both variables by these ids.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = (eDBType)5;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = (eDBType)7;
				yield return new FormVariable(variable, "Action");
			}
		}

		#endregion

		#region IWebFormAction Members

		/// <summary>
		/// Inside grid columns, the combo becomes a column with an empty title, no auto-resize and
		/// the ComboSelectorWidth. Elsewhere it is a plain variable. When ExecuteComboActionOnClick
		/// is false, a second control is added that raises the "Event" method: in a grid an
		/// "Action" column with the image width and tooltip; outside a grid an image control.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> eventControlParameters;

			if (this.Parent is GridColumnsNode)
			{
				eventControlParameters = new Dictionary<string, object>();
				eventControlParameters["ColTitleExpression"] = string.Empty;
				eventControlParameters["ColAutoResize"] = false;
				eventControlParameters["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Combo"), "", "", true, null, eventControlParameters));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					eventControlParameters = new Dictionary<string, object>();
					eventControlParameters["ColTitleExpression"] = string.Empty;
					eventControlParameters["ColAutoResize"] = false;
					eventControlParameters["eventGX"] = this.GetEventNameFromId("Event");
					eventControlParameters["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					eventControlParameters["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), null, string.Empty, true, null, eventControlParameters));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("Combo"), "", null));

				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					eventControlParameters = new Dictionary<string, object>();

					// The "alt" parameter is added only for a non-empty tooltip, although the
					// tooltip is still passed as its own argument to WebForm.Image.
					if (!string.IsNullOrEmpty(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						eventControlParameters.Add("alt", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), this.GetEventNameFromId("Event"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, eventControlParameters));
				}
			}

			return sb.ToString();
		}
		#endregion

		#region IWebFormAction Members
		/// <summary>
		/// Chooses the layout form by the same parent test that GetWebForm and GetVariables use, so
		/// the abstract layout stays consistent with the variables that were generated.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			else
			{
				return GetAbstractWebFormOutsideGrid();
			}
		}
		#endregion

		#region IWebFormAction Members
		/// <summary>
		/// Builds a one-row table named from the "Table_ComboActionContainer" id. The first cell
		/// holds the combo with its label hidden ("labelPosition" = "None"). A second cell with the
		/// action image wired to the "Event" method is added only when ExecuteComboActionOnClick is
		/// false.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> parameterList = new Dictionary<string, object>();
			parameterList["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, parameterList));
			sb.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				Dictionary<string, object> controlParameters = new Dictionary<string, object>();
				controlParameters["eventGX"] = this.GetEventNameFromId("Event");
				controlParameters["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("ActionControl"), "Image_Action", this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), controlParameters));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}
		#endregion

		#region IWebFormAction Members
		/// <summary>
		/// Emits the combo as a grid column and, when the action does not run on click, an "Action"
		/// column with the same event, width and tooltip parameters that GetWebForm uses for its
		/// grid branch.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> controlParameters;

			sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Combo"), null, "", null, null));

			if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				controlParameters = new Dictionary<string, object>();
				controlParameters["ColTitleExpression"] = string.Empty;
				controlParameters["ColAutoResize"] = false;
				controlParameters["eventGX"] = this.GetEventNameFromId("Event");
				controlParameters["ColWidth"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				controlParameters["title"] = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), null, null, null, controlParameters));
			}

			return sb.ToString();
		}
		#endregion

		#region ActionNode Members

		/// <summary>
		/// "Event" and "ClickEvent" share one body. Returns null when the parent ActionsNode
		/// handles invocation itself. Returns an empty string when there are no ActionNode
		/// children, and throws for any other method id.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(((KBObjectPart)this.FormDesignerPart).Model);

					if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
					{
						return null;
					}

					// Only one of the two methods gets code. With ExecuteComboActionOnClick true,
					// "ClickEvent" gives (true != true) = false and proceeds, while "Event" gives
					// (false != true) = true and returns null. With the setting false, the roles
					// swap.
					if ((method.InternalId == "ClickEvent") != settings.ExecuteComboActionOnClick)
					{
						return null;
					}

					StringBuilder sb = new StringBuilder();

					if (this.GetChildrenByType<ActionNode>().Count() > 0)
					{
						sb.Append(@"Do Case");

						// The empty-key case matches the caption item that
						// AppendClearComboContentsCode adds, so choosing the caption shows the
						// please-select message and runs no action.
						if (!string.IsNullOrEmpty(this.Caption))
						{
							sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
							sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
						}

						// One case per child, keyed by the child's InternalName. This is the same
						// key that Initialize uses in AddItem, so the selected value picks the
						// matching action body.
						foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
						{
							sb.AppendLine();
							sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), ac.InternalName);
							sb.AppendLine();
							sb.Append(ac.GenerateMainMethodContentForAction());
						}

						sb.Append("\r\nEndCase");
					}

					return sb.ToString();
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));
		}
		#endregion

		/// <summary>
		/// Returns no parameter text for either event method.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are never kept for these methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Resolves the container declared by the "Table_ComboActionNoSkipContainer" attribute id.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#region Security
		/// <summary>
		/// Returns the enclosing grid when this node sits directly in grid columns, or under a
		/// ComboNode that does. Otherwise it looks for a FreeStyleSection ancestor and returns that
		/// section's grid, or null when there is no such ancestor.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}
				else
				{
					FreeStyleSectionNode freeStyleParentSection = (FreeStyleSectionNode)base.SelectSingleElement("ancestor::FreeStyleSection");

					if (freeStyleParentSection == null)
					{
						return null;
					}
					else
					{
						return freeStyleParentSection.GetParent<BaseGridNode>();
					}
				}
			}
		}

		/// <summary>
		/// For each child action that returns load code, emits an authorization test on the
		/// activity list item at the running index and removes that action's item from the combo
		/// when the test fails. The indices run consecutively from beforeIndex: with beforeIndex 3
		/// and two such children, Item(3) and Item(4) are checked, afterIndex ends at 5, and the
		/// result is true. If no child returns code, both outputs are empty and the result is
		/// false.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sbLoad = new StringBuilder(), sbSecurity = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string actionSDTLoad = action.GenerateSecuritySDTLoadCode(tabs);

				if (actionSDTLoad != null)
				{
					sbLoad.Append(actionSDTLoad);
					sbSecurity.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					sbSecurity.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), action.InternalName, tabs);
					sbSecurity.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex = afterIndex + 1;
				}
			}

			loadSDT = sbLoad.ToString();
			checkPermission = sbSecurity.ToString();

			return afterIndex != beforeIndex;
		}
		#endregion

		/// <summary>
		/// Only Refresh and Load produce code, Unload yields an empty string, and any other event
		/// type throws. A node inside grid columns or a free-style section must be initialized on
		/// Load and any other node on Refresh; a call for the wrong event throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}

				// Returns nothing when the parent ActionsNode does the initialization itself, or
				// when the ActionsNode sits in a grid.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();

				// Only the grid form has the "Action" variable, and its image is loaded once on
				// Load, before the items are built.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"), this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(((KBObjectPart)this.FormDesignerPart).Model), tabs);
					sb.AppendLine();
				}

				// The combo is cleared before AddItem runs, so repeated initialization does not
				// duplicate items; the caption item, if any, stays first.
				AppendClearComboContentsCode(tabs, sb);

				foreach (ActionNode child in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), child.InternalName, child.Caption, tabs);
				}

				// The activity list is created only once, just before the first child that returns
				// initialization code. iCheckSecurity starts at 1 and advances only for such
				// children, so the indices stay consecutive. For example, if children A and C
				// return code and B does not, A gets 1 and C gets 2. Each child is initialized as
				// Refresh, whatever the event type.
				bool showVariable = true;

				int iCheckSecurity = 1;

				StringBuilder sbCheckSecurity = new StringBuilder();

				foreach (IInitialize child in this.Children)
				{
					string actionInitialization = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", iCheckSecurity);

					if (!string.IsNullOrEmpty(actionInitialization))
					{
						if (showVariable)
						{
							showVariable = false;
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}

						sb.Append(actionInitialization);
						// The same index is passed to the "CheckSecurity" pass as to the "LoadSDT"
						// pass. Post-increment then moves it on for the next contributing child.
						sbCheckSecurity.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", iCheckSecurity++));
					}
				}

				// The authorization call and its checks are emitted only if at least one child
				// added to the activity list.
				if (!showVariable)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(sbCheckSecurity);
				}

				// Condition removals run after the security removals. An item survives only if the
				// action is authorized and its condition holds.
				foreach (ActionNode child in this.Children)
				{
					if (child.Condition != null && !string.IsNullOrEmpty(child.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", child.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), child.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}
			else if (event_type == Event_Type.Unload)
			{
				return string.Empty;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));

		}

		/// <summary>
		/// Clears the combo and, for a non-empty Caption, adds the caption item under an empty key.
		/// The caption is wrapped in the start/end symbols when AddStartEndCaptionInComboActions is
		/// set. Lines end with AppendLine here, while the lines built with AppendFormat begin with
		/// "\r\n".
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".Clear()");

			if (!string.IsNullOrEmpty(this.Caption))
			{
				if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				}
				else
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
				}
			}
		}

		/// <summary>
		/// A null or empty rowClass sets ColumnClass to an empty string, which resets any class set
		/// earlier.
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

		#region IsVisible

		/// <summary>
		/// These rules match the resolvers on Position, NoSkip and Region. Any other property is
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					return base.Parent is ActionsNode && base.Parent.Parent is BaseGridNode;
				case "NoSkip":
					return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);

			}

			return true;
		}

		#endregion

		#region Search For Load Sentences

		/// <summary>
		/// True when a GridColumnsNode or FreeStyleSectionNode is among this node's parents.
		/// Initialize uses this to require Load rather than Refresh.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}

		#endregion

		#region ComboActions Visibility

		/// <summary>
		/// Counts every item left after initialization; when Caption is non-empty, its empty-key
		/// item also counts toward this total.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True if any child action has conditional visibility; false when there are no ActionNode
		/// children.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
        }

        public override int GetHelpPageId()
        {
            return 19954;
        }

		#endregion


    }
}

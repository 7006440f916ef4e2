/*
 * Models a combo-box action selector in the web panel designer and generates everything it needs:
 * variables, web form markup, abstract layout, event code, security code and initialization code.
 * Nearly every generator branches on two things. One is whether the parent is a GridColumnsNode,
 * which makes it a per-row combo column. The other is the ExecuteComboActionOnClick setting, which
 * decides whether selecting an item fires the action directly or a separate image or bitmap must
 * be clicked. Initialize fills the combo at runtime: it clears it, adds a caption item and one
 * item per child action, then removes unauthorized items and items whose condition fails.
 * GetMethod emits the matching dispatch, a Do Case on the selected value that runs each child
 * action's main content.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("Action", "Combo", "ClickEvent", "Event", "ActionControl" and the two
	/// table containers) are the ones resolved below through GetVariableNameFromId,
	/// GetEventNameFromId and GetControlNameFromId, with {InternalName} taken from the node.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Private, "{InternalName}_Combo", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.GridTable, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.GridTable, ControlVisibilityType_Enum.Private, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.GridTable, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The empty default resolver routes to GetDefaultValue, which supplies
		/// ComboSelectorCaption from the settings. A non-empty caption adds a placeholder item with
		/// value '' to the combo and an empty-selection case to the generated event.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Only used by GetMethod, as the msg shown when the combo still holds the empty
		/// placeholder value, and only when Caption is non-empty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty. It is hidden under an ActionsNode or a
		/// GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.DefaultValue(true)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Shown by IsVisibleProperty only when the parent is an ActionsNode not directly inside a
		/// BaseGridNode, which is the complement of Position.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Layout")]
		[System.ComponentModel.Description("Position")]
		[System.ComponentModel.DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The allowed values come from GetValues, the regions of the current layout object. The
		/// property is shown only for a combo under an ActionsNode of a grid.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[System.ComponentModel.Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// For "Position", picks the responsive or the standard layout object according to the root
		/// web form's generator. It returns that layout's AvailableActionsRegions with each region
		/// as both value and text. Any other property yields an empty sequence.
		/// </summary>
		public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				}

				return layoutObject.AvailableActionsRegions.Select(s => new Jalnora.Common.Properties.ValuesItem(s, s));
			}

			return Enumerable.Empty<Jalnora.Common.Properties.ValuesItem>();
		}

		/// <summary>
		/// Supplies the settings-based defaults for the two string properties. Any other property
		/// name throws, so a new property with a default resolver needs a case here. When no
		/// exception is thrown the result is always true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					break;

				case "PleaseSelectItemMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					break;

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return true;
		}

		/// <summary>
		/// The Combo variable is always produced as VARCHAR, because the item values are action
		/// internal names. The BITMAP Action variable exists only for grid columns, where the
		/// clickable image must be a per-row column rather than a standalone image control.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			if (Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		/// <summary>
		/// Inside a grid, the combo becomes a fixed-width, non-resizing column with an empty title.
		/// The action image becomes a second column bound to the Event event. Outside a grid, the
		/// combo is a plain variable followed by an image control that raises the same event.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> extraProperties = new Dictionary<string, object>();
				extraProperties["ColTitleExpression"] = string.Empty;
				extraProperties["ColAutoResize"] = false;
				extraProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, extraProperties: extraProperties));

				// With ExecuteComboActionOnClick the action runs from the combo's Click event, so
				// no separate image column is generated.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> actionProperties = new Dictionary<string, object>();
					actionProperties["ColTitleExpression"] = string.Empty;
					actionProperties["ColAutoResize"] = false;
					actionProperties["eventGX"] = GetEventNameFromId("Event");
					actionProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					actionProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, extraProperties: actionProperties));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					// The alt attribute is added only for a non-empty tooltip, so an empty setting
					// leaves no empty alt in the markup.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, imageProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Same grid versus non-grid split as GetWebForm, but expressed through WebLayoutHelper for
		/// the abstract layout.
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
		/// Wraps the combo and the optional image in a one-row table so they render side by side.
		/// The combo uses the LanviRaEnhancedCombo custom type with its label hidden.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> comboProperties = new Dictionary<string, object>()
			{
				{ "labelPosition", "None" }
			};
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), customType: "LanviRaEnhancedCombo", extraProperties: comboProperties));

			sb.Append(WebLayoutHelper.EndTableCell());

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["eventGX"] = GetEventNameFromId("Event");
				imageProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), imageProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		/// <summary>
		/// Emits the combo as a fixed-width grid column and, when the action is not executed on
		/// click, a second column for the Action bitmap that raises Event.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			comboProperties["ColAutoResize"] = false;
			comboProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, string.Empty, null, comboProperties));

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> actionProperties = new Dictionary<string, object>();
				actionProperties["ColTitleExpression"] = string.Empty;
				actionProperties["ColAutoResize"] = false;
				actionProperties["eventGX"] = GetEventNameFromId("Event");
				actionProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				actionProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, actionProperties));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Exactly one of the two declared events gets code. When ExecuteComboActionOnClick is true
		/// only ClickEvent does, and when it is false only Event does; the other returns null. For
		/// example, a true setting with method "Event" hits the second check and returns null. Any
		/// other method id throws.
		/// </summary>
		public override string GetMethod(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
		{
			if ((method.InternalId != "Event") && (method.InternalId != "ClickEvent"))
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(((KBObjectPart)FormDesignerPart).Model);

			//for the acctions repositories we do not generate the click event
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
				return null;

			if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
				return null;

			if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
				return null;

			StringBuilder sb = new StringBuilder();
			// With no child ActionNode the result is an empty string, not null.
			if (GetChildrenByType<ActionNode>().Any())
			{
				sb.AppendLine("Do Case");

				// The empty-value case must come before the action cases. It catches the
				// placeholder item added in AppendClearComboContentsCode and shows the
				// please-select message instead of running an action.
				if (!string.IsNullOrEmpty(this.Caption))
				{
					sb.AppendLine(string.Format("Case &{0} = !''", GetVariableNameFromId("Combo")));
					sb.AppendLine(string.Format("msg(!'{0}')", this.PleaseSelectItemMessage));
				}

				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					// Each case compares the combo value with the action's internal name, which is
					// the value Initialize gives that action's item.
					sb.AppendLine(string.Format("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName));
					sb.AppendLine(action.GenerateMainMethodContentForAction());
				}

				sb.AppendLine("EndCase");
				// Clears the combo's selection after dispatch, whichever case ran.
				sb.AppendLine(string.Format("&{0}.SetEmpty()", GetVariableNameFromId("Combo")));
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

		/// <summary>
		/// Returns the NoSkip container table declared in the class attributes.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the grid that owns this combo when it acts per row: directly in a grid column,
		/// nested in a combo that is in a grid column, or anywhere under a free-style section.
		/// Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{ 
			get
			{
				//Soy una accion de row dentro de grid
				if (this.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}

				if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		//Si bien los combo actions tiene CheckSecurity, no se pregunta en la main por los permisos en el action, sino en el Initialize, por lo tanto se filtran en el combo,
		//aquellos que no estan permitidos.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Each child action that produces security load code gets one entry in the activity
			// list, at index afterIndex, and an If block that removes its item when not
			// authorized. For example, beforeIndex 3 with two secured actions checks items 3 and 4
			// and leaves afterIndex at 5. The method returns true only if at least one entry was
			// added.
			StringBuilder loadSDTSb = new StringBuilder();
			StringBuilder checkPermissionSb = new StringBuilder();
			afterIndex = beforeIndex;
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string securityCode = action.GenerateSecuritySDTLoadCode(tabs);
				if (securityCode != null)
				{
					loadSDTSb.Append(securityCode);
					checkPermissionSb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					checkPermissionSb.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					checkPermissionSb.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = loadSDTSb.ToString();
			checkPermission = checkPermissionSb.ToString();
			if (afterIndex == beforeIndex)
				return false;
			else
				return true;
		}

		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Refresh and Load both generate the fill code, but only one of them is valid for a
			// given placement. A combo inside a grid column or free-style section must use Load,
			// and any other combo must use Refresh; the wrong event throws.
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				// In both of these cases nothing is generated here, because the parent ActionsNode
				// initializes its own actions or the grid handles them.
				if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
					return string.Empty;

				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();

				//Si es GridColumn y e Load se le asigna el valor a la variable Action para que se muestre la imagen: (&combo.Action=)
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(((KBObjectPart)FormDesignerPart).Model), tabs);

				// The combo is cleared and the caption placeholder added before the action items,
				// so the placeholder always comes first.
				AppendClearComboContentsCode(tabs, sb);

				foreach (ActionNode action in Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				bool firstInitialization = true;
				// order advances only for children that returned load code, so activity-list
				// indexes stay contiguous. For example, with three children where the second
				// returns nothing, the first uses 1 and the third uses 2. Both the LoadSDT and
				// CheckSecurity calls of a child receive the same order.
				int order = 1;
				StringBuilder checkSecuritySb = new StringBuilder();
				foreach (IInitialize item in Children)
				{
					string itemSource = item.Initialize(tabs, Event_Type.Refresh, "LoadSDT", order);

					if (!string.IsNullOrEmpty(itemSource))
					{
						if (firstInitialization)
						{
							firstInitialization = false;
							// The activity list is created once, just before the first child that
							// contributes load code. If none does, no list, call or checks are
							// emitted.
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}

						sb.Append(itemSource);
						// The CheckSecurity parts are buffered and written only after
						// SELDAZOIsAuthorizedActivityList has run, because they read its
						// IsAuthorized results.
						checkSecuritySb.Append(item.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", order++));
					}
				}

				//Se trata de colocar todos en la activity list para que la ejecute una sola vez (SELDAZOIsAuthorizedActivityList)
				if (!firstInitialization)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(checkSecuritySb);
				}

				// Condition-based removal runs after the security checks. An item stays only if it
				// is both authorized and its condition holds.
				foreach (ActionNode action in Children)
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
			else if (event_type == Event_Type.Validation)
			{
				// Validation needs no combo initialization. Any event type other than Refresh,
				// Load or Validation throws.
				return string.Empty;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
			}

		}

		/// <summary>
		/// Lines are written with AppendLine, so each ends with a line break. In contrast, the
		/// Initialize lines start with "\r\n". The placeholder item uses value '' so that
		/// GetMethod's empty-value case matches it. The setting decides whether the caption is
		/// wrapped in the SELDAZOSymbols start and end markers.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.Clear()", GetVariableNameFromId("Combo")));

			if (!string.IsNullOrEmpty(this.Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine(string.Format("&{0}.AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '{1}' + SELDAZOSymbols.ComboActionEndCaption)", GetVariableNameFromId("Combo"), this.Caption));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.AddItem(!'', '{1}')", GetVariableNameFromId("Combo"), this.Caption));
				}
			}
		}

		/// <summary>
		/// Sets the combo column's class to rowClass, or to an empty string when rowClass is null
		/// or empty, so a class from a previous row does not carry over.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (!string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine(string.Format("&{0}.ColumnClass = \"{1}\"", GetVariableNameFromId("Combo"), rowClass));
			}
			else
			{
				sb.AppendLine(string.Format("&{0}.ColumnClass = \"\"", GetVariableNameFromId("Combo")));
			}
		}

		/// <summary>
		/// Property visibility follows placement. Under an ActionsNode in a grid only Position
		/// shows. Under an ActionsNode elsewhere only Region shows. In a grid column neither
		/// NoSkip, Position nor Region shows. Any other placement shows only NoSkip. Unlisted
		/// properties are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Position")
			{
				if (this.Parent is ActionsNode)
				{
					return this.Parent.Parent is BaseGridNode;
				}
				return false;
			}

			if (propertyName == "Region")
			{
				if (this.Parent is ActionsNode)
				{
					return !(this.Parent.Parent is BaseGridNode);
				}
				return false;
			}

			if(propertyName == "NoSkip")
			{
				if (this.Parent is ActionsNode)
				{
					return false;
				}
				return !(this.Parent is GridColumnsNode);
			}

			return true;
		}

		/// <summary>
		/// True when the node lies within a GridColumnsNode or a FreeStyleSectionNode. Initialize
		/// uses this to require the Load event there and the Refresh event elsewhere.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Visible while the combo has any item. A non-empty Caption adds the placeholder item, so
		/// the count stays above zero even if every action item was removed.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return string.Format("&{0}.Count > 0", this.GetVariableNameFromId("Combo"));
		}

		/// <summary>
		/// True if any child action has conditional visibility. Because Initialize removes failing
		/// items at runtime, the combo's own visibility then depends on its contents.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}

		//Set up HelpPageId to the current help page
		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

/*
 * Generates everything a combo-box action selector needs in a generated web panel: its variables,
 * web form and abstract layout markup, event method source, initialization code and security
 * checks. Every generator branches on whether the parent is a GridColumnsNode, which gives per-row
 * grid column variables, or not, which gives a standalone variable with an optional image control.
 * The ExecuteComboActionOnClick setting decides whether the actions run from the combo's click
 * event or from a separate action image and its own event. Child ActionNodes supply the item keys,
 * captions, method bodies, security load code and conditions. Initialize adds each child as an
 * item and then removes the items that fail security or their condition, and
 * GetVisibilityCheckCondition tests how many items remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef, VariableDef and MethodDef is the id that
	/// GetControlNameFromId, GetVariableNameFromId, GetEventNameFromId and GetMethod's InternalId
	/// switch use, and the template builds the generated name. For example, an InternalName of
	/// Orders gives the variable Orders_Combo and the event 'E_Orders'.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.NotGenerated, "{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.NotGenerated, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.NotGenerated, "Table_ComboActionsContainer_{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.NotGenerated, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.NotGenerated, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.Regular, MethodVisibilityType_Enum.NotGenerated, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
		#region Constructor
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// GetDefaultValue fills this from the ComboSelectorCaption setting. When it is empty there
		/// is no placeholder item, no "please select" case in GetMethod, and the threshold in
		/// GetVisibilityCheckCondition drops to 0.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// Emitted inside !'...' in the generated msg call, and only when Caption is not empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is neither an ActionsNode nor a
		/// GridColumnsNode.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// Shown only when the parent is an ActionsNode that does not sit under a BaseGridNode,
		/// while Position below covers the grid case.
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The allowed values come from GetValues, which reads the regions of the panel's layout
		/// object.
		/// </summary>
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		#endregion

		#region IValuesResolver Members

		/// <summary>
		/// For "Position", picks the layout object by generator type: DefaultWebForm uses the
		/// responsive layout object and every other generator uses LayoutObject. Each available
		/// actions region is returned as a value and text pair. Any other property gets an empty
		/// list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject lo=null;
				WebFormNode wp = FormDesignerPart.RootElement as WebFormNode;
				if (wp.WebFormGenerator == WebFormGenerators_Enum.DefaultWebForm)
				{
					lo=LayoutObjectCache.GetLayoutObject(wp.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					lo = LayoutObjectCache.GetLayoutObject(wp.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				return lo.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}

			return Enumerable.Empty<ValuesItem>();
		}

		#endregion

		#region IInitialize Members

		/// <summary>
		/// Both defaults are read from the designer settings. Any other property name throws
		/// instead of returning false, so only these two properties may use this resolver.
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

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// The combo is a VARCHAR variable with ControlType set to 0. The bitmap Action variable is
		/// needed only inside a grid, where the action image is a column variable; outside a grid
		/// the image is the ActionControl image control instead.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable var = new Variable(variablesPart)
				{
					Type = eDBType.VARCHAR
				};

			var.SetPropertyValue("ControlType", 0);

			yield return new FormVariable(var, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				var = new Variable(variablesPart)
					{
						Type = eDBType.BITMAP
					};

				yield return new FormVariable(var, "Action");
			}
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Inside a grid, emits a combo column of ComboSelectorWidth and, unless actions run on
		/// click, an action image column wired to the Event event. Outside a grid, emits the combo
		/// variable and an optional image control.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder layout = new StringBuilder();

			// Combo

			if(this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> comboProperties = new Dictionary<string, object>();
				comboProperties["ColTitleExpression"] = string.Empty;
				comboProperties["ColAutoResize"] = false;
				comboProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				layout.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), string.Empty, string.Empty, true, null, comboProperties));

				// Spacer/Image

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> comboProperties1 = new Dictionary<string, object>();
					comboProperties1["ColTitleExpression"] = string.Empty;
					comboProperties1["ColAutoResize"] = false;
					comboProperties1["eventGX"] = GetEventNameFromId("Event");
					comboProperties1["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					comboProperties1["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					layout.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, comboProperties1));
				}
			}
			else
			{
				layout.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				// Spacer/Image

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> parameters = new Dictionary<string, object>();
				
					// The alt attribute is added only for a non-empty tooltip, while the tooltip
					// itself is still passed to WebForm.Image.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						parameters.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					layout.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, parameters));
				}
			}
			
			return layout.ToString();
		}

		#endregion

		#region IWebFormAction Members

		/// <summary>
		/// Chooses the layout by the same grid-or-not test that GetWebForm and GetVariables use, so
		/// the Action variable is referenced only when it exists.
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

		/// <summary>
		/// Builds a one-row table: one cell holds the combo with no label, and a second cell holds
		/// the action image only when actions do not run on click.
		/// </summary>
		string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder layout = new StringBuilder();
			layout.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			layout.Append(WebLayoutHelper.BeginTableRow());
			layout.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			comboProperties.Add("labelPosition", "None");
			layout.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, comboProperties));
			layout.Append(WebLayoutHelper.EndTableCell());

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("eventGX", GetEventNameFromId("Event"));
				parameters.Add("title", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
				layout.Append(WebLayoutHelper.BeginTableCell());
				layout.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), parameters));
				layout.Append(WebLayoutHelper.EndTableCell());
			}

			layout.Append(WebLayoutHelper.EndTableRow());
			layout.Append(WebLayoutHelper.EndTable());

			return layout.ToString();
		}

		/// <summary>
		/// Emits the combo as a grid column, plus an image column for the Action variable when
		/// actions are not run on click.
		/// </summary>
		string GetAbstractWebFormInGrid()
		{
			StringBuilder layout = new StringBuilder();

			layout.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, string.Empty, null, (Dictionary<string, object>)null));

			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				Dictionary<string, object> comboProperties = new Dictionary<string, object>();
				comboProperties["ColTitleExpression"] = string.Empty;
				comboProperties["ColAutoResize"] = false;
				comboProperties["eventGX"] = GetEventNameFromId("Event");
				comboProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				comboProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				layout.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, comboProperties));
			}

			return layout.ToString();
		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Event and ClickEvent share one body, and the setting makes exactly one of them produce
		/// code: with ExecuteComboActionOnClick true, ClickEvent returns the body and Event returns
		/// null, and the reverse when it is false. Both return null when a parent ActionsNode
		/// handles action invocation. With no ActionNode children the result is an empty string,
		/// not null. Other ids throw.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);

					if (this.Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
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

					StringBuilder method1 = new StringBuilder();

					// Example with Caption set and children A and B: Do Case, Case &X_Combo = !''
					// with the msg line, then a Case for !'A' and one for !'B', each followed by
					// that action's method content, then EndCase.
					if (GetChildrenByType<ActionNode>().Count() > 0)
					{
						method1.Append("Do Case");

						// The empty-key case matches the placeholder item that
						// AppendClearComboContentsCode adds, so choosing the caption shows the
						// prompt instead of running an action.
						if (!string.IsNullOrEmpty(Caption))
						{
							method1.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
							method1.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
						}

						foreach (ActionNode actionNode in GetChildrenByType<ActionNode>())
						{
							method1.AppendLine();
							method1.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), actionNode.InternalName);
							method1.AppendLine();
							method1.Append(actionNode.GenerateMainMethodContentForAction());
						}

						method1.Append("\r\nEndCase");
					}

					return method1.ToString();
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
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

		#region IWebFormControl Members

		/// <summary>
		/// The no-skip container is the Table_ComboActionNoSkipContainer control declared on the
		/// class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		#endregion

		#region GetSecurityCode

		/// <summary>
		/// Only children whose GenerateSecuritySDTLoadCode returns non-null take an activity list
		/// slot, numbered from beforeIndex. Each slot produces an If that removes that action's
		/// item when it is not authorized. Example: beforeIndex 3 and two contributing actions use
		/// items 3 and 4, set afterIndex to 5 and return true. The method returns false when no
		/// child contributes.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder _LoadSDT = new StringBuilder();
			StringBuilder _checkPermission = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				string partial;
				if ((partial = action.GenerateSecuritySDTLoadCode(tabs)) != null)
				{
					_LoadSDT.Append(partial);

					_checkPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					_checkPermission.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
					_checkPermission.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = _LoadSDT.ToString();
			checkPermission = _checkPermission.ToString();

			return (afterIndex != beforeIndex);
		}
		#endregion

		#region Initialize

		/// <summary>
		/// Only Load and Refresh produce code, Cancel yields an empty string and any other event
		/// throws. The event must match IsInitializedInLoadEvent: combos inside grid columns or
		/// free-style sections must initialize in Load and all others in Refresh. Otherwise it
		/// throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			//El combo se inicializa cuando es Load o Refresh
			if ((event_type == Event_Type.Refresh) || (event_type == Event_Type.Load))
			{
				if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, Caption));
				}
				if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}
				// When the parent ActionsNode initializes its actions, or the ActionsNode belongs
				// to a grid, that code is generated elsewhere and nothing is emitted here.
				if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInitialization)
				{
					return string.Empty;
				}
				if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				StringBuilder initialization = new StringBuilder();

				if (event_type == Event_Type.Load)
				{
					// In a grid, the per-row Action bitmap is loaded from the ComboSelectorImage
					// setting during Load.
					if (Parent is GridColumnsNode)
					{
						initialization.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
					}
				}

				// Clearing comes first so a repeated Refresh does not duplicate items. Each
				// child's InternalName then becomes the item key that GetMethod's Case lines
				// compare against.
				AppendClearComboContentsCode(tabs, initialization);

				//La lista de actions del combo
				foreach (ActionNode action in Children)
				{
					initialization.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
				}

				// The activity list is created once, before the first action that produces
				// security code. activityIndex starts at 1 and advances only for those actions,
				// and the load call and the CheckSecurity call for an action share the same index.
				// For example, children A, B and C with no code for B give indices 1 and 2.
				bool first = true;
				int activityIndex = 1;
				StringBuilder checkSecurity = new StringBuilder();

				//Seguridad de cada action del combo
				foreach (ActionNode action in Children)
				{
					string initializeCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", activityIndex);

					if (!string.IsNullOrEmpty(initializeCode))
					{
						if (first)
						{
							first = false;
							initialization.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()",
								((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"),
								tabs);
						}
						initialization.Append(initializeCode);

						// initialize activities in security method
						checkSecurity.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", activityIndex++));
					}
				}

				// Authorization runs only after all activities are loaded, and the per-action
				// removal checks collected in checkSecurity come after it.
				if (!first)
				{
					initialization.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})",
						((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					initialization.Append(checkSecurity);
				}

				//Condition de cada action del combo
				foreach (ActionNode action in Children)
				{
					// The condition text is inserted verbatim into If not (...), and the item is
					// removed when the condition is false. An action with no condition or empty
					// condition data keeps its item.
					if (action.Condition != null && !string.IsNullOrEmpty((action.Condition).Data))
					{
						initialization.AppendFormat("\r\n{1}If not ({0})", action.Condition.Data, tabs);
						initialization.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
						initialization.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return initialization.ToString();
			}
			else if (event_type == Event_Type.Cancel)
			{
				return string.Empty;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
			}
		}
		#endregion

		#region AppendClearComboContentsCode

		/// <summary>
		/// Clears the combo and, when Caption is not empty, adds a placeholder item with the empty
		/// key !''. With AddStartEndCaptionInComboActions set, the caption is wrapped between the
		/// SELDAZOSymbols start and end captions. Caption is inserted between single quotes as is.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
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

		#endregion

		#region Visibility

		#region AppendConditionalCellClassCode

		/// <summary>
		/// An empty or null rowClass writes an empty ColumnClass, which resets any class set by an
		/// earlier row.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (!string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}
		}

		#endregion

		#region IsVisibleProperty

		/// <summary>
		/// Region and Position are mutually exclusive, depending on whether the ActionsNode parent
		/// sits under a grid. Every other property not listed is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					return ((this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode));
				case "Position":
					return ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode));
				case "NoSkip":
					return !(this.Parent is ActionsNode) && !(this.Parent is GridColumnsNode);
			}

			return true;
		}
		#endregion

		#region IsInitializedInLoadEvent

		/// <summary>
		/// A combo inside grid columns or a free-style section must be filled in Load. Initialize
		/// relies on this to reject a mismatched event.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}
		#endregion

		/// <summary>
		/// Returns the grid when the combo is directly in grid columns or is inside a combo that
		/// is. Otherwise it looks for an enclosing FreeStyleSection and returns that section's
		/// grid, or null when there is no such section.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
				{
					return GetParent<BaseGridNode>();
				}
				else
				{
					FreeStyleSectionNode refTo = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
					if(refTo==null)
					{
						return null;
					}
					else
					{
						return refTo.GetParent<BaseGridNode>();
					}
				}
			}
		}

		#region GetVisibilityCheckCondition

		/// <summary>
		/// Example: with Caption set and variable Orders_Combo this yields "&amp;Orders_Combo.Count
		/// &gt; 1", and with an empty Caption it yields "&amp;Orders_Combo.Count &gt; 0".
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			// After security and condition removals the combo is visible only if some entry
			// remains; the empty-key caption entry is not counted as an action.
			return ("&" + GetVariableNameFromId("Combo") + ".Count > " + (string.IsNullOrEmpty(Caption) ? "0" : "1"));
		}
		#endregion

		#region HasConditionalVisibility

		/// <summary>
		/// The combo's visibility is conditional when at least one child ActionNode's visibility
		/// is, and false when there are no ActionNode children.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}
		#endregion

		#endregion

		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 19954;
		}
		#endregion
	}
}

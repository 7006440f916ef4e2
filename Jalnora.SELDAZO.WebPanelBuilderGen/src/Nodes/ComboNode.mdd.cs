/*
 * Describes a combo-box action selector for a web panel designer and turns it into generated form
 * markup, variables, event code and initialization code. The node holds child action nodes. Their
 * internal names and captions fill a combo variable. Code generated for the selector's event
 * dispatches on the selected value, and security and condition checks remove items the user may
 * not run. Output differs depending on whether the node sits in grid columns or elsewhere. It also
 * depends on whether the settings run the action as soon as an item is picked or only after
 * clicking a separate action image.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	 /// <summary>
	 /// The name templates expand from the node's internal name. For an internal name "Ops", the
	 /// variables become "Ops_Combo" and "Ops_Action", the image control "Ops", and the user event
	 /// "'E_Ops'". The click event is bound to "&amp;Ops_Combo.Click". GetVariableNameFromId,
	 /// GetControlNameFromId and GetEventNameFromId resolve these ids throughout the class.
	 /// </summary>
	 [NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	 [ControlDef("ActionControl", ControlType_Enum.ControlWithValue, ControlVisibilityType_Enum.DataWithDefaultOnChange, "{InternalName}", true)]
	 [ControlDef("Table_ComboActionContainer", ControlType_Enum.ControlWithValue, ControlVisibilityType_Enum.DataWithDefaultOnChange, "Table_ComboActionsContainer_{InternalName}", true)]
	 [VariableDef("Combo", VariableVisibilityType_Enum.DataWithDefaultOnChange, "{InternalName}_Combo", false)]
	 [VariableDef("Action", VariableVisibilityType_Enum.DataWithDefaultOnChange, "{InternalName}_Action", true)]
	 [MethodDef("ClickEvent", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.DataWithDefaultOnChange, "&{InternalName}_Combo.Click", true)]
	 [ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.ControlWithValue, ControlVisibilityType_Enum.DataWithDefaultOnChange, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	 [MethodDef("Event", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.DataWithDefaultOnChange, "'E_{InternalName}'", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues
	{
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public ComboNode(BaseDesignerNode parent,FormDesignerPart formDesignerPart):base(parent,formDesignerPart)
			{
			}

		    /// <summary>
		    /// The empty default resolver name routes the default through GetDefaultValue, which
		    /// reads it from the designer settings.
		    /// </summary>
		    [NodePropertyDefinition()]
			[BaseDesignerNodeDefaultValueResolver("")]
			public string Caption { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<string>("Caption"); } [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set{ SetPropertyValue("Caption", value); } }
				  

		    /// <summary>
		    /// Shown by the generated event code as a message when the empty placeholder entry is
		    /// still selected. It only matters when Caption is non-empty.
		    /// </summary>
		    [NodePropertyDefinition()]
			[BaseDesignerNodeDefaultValueResolver("")]
			public string PleaseSelectItemMessage { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<string>("PleaseSelectItemMessage"); } [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set{ SetPropertyValue("PleaseSelectItemMessage", value); } }
				  

		    /// <summary>
		    /// Visibility is decided by IsVisibleProperty, which hides this flag under an actions
		    /// container or grid columns.
		    /// </summary>
		    [DefaultValue(true)]
		    [NodePropertyDefinition()]
			[BaseDesignerNodeVisibleResolver("OnParentChange")]
			public override bool NoSkip { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<bool>("NoSkip"); } [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set{ SetPropertyValue("NoSkip", value); } }
				  

		    /// <summary>
		    /// Offered only for an actions container that is not inside a grid, per
		    /// IsVisibleProperty.
		    /// </summary>
		    [NodePropertyDefinition()]
			[Description("Position")]
			[BaseDesignerNodeVisibleResolver("OnParentChange")]
			[DefaultValue(Region_Enum.Left)]
			[Category("Layout")]
			public Region_Enum Region { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<Region_Enum>("Region"); } [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set{ SetPropertyValue("Region", value); } }
				  

		    /// <summary>
		    /// Its choices come from GetValues, and it is shown only for an actions container
		    /// inside a grid.
		    /// </summary>
		    [BaseDesignerNodeValuesResolver()]
		    [NodePropertyDefinition()]
			[Category("Layout")]
			[DefaultValue("Grid-Associated (Left)")]
			[BaseDesignerNodeVisibleResolver("OnParentChange")]
			public string Position { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return GetPropertyValue<string>("Position"); } [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set{ SetPropertyValue("Position", value); } }
				  
			/// <summary>
			/// Only "Position" has a value list. It is read from the layout object of the root web
			/// form, choosing the responsive layout when the form uses the responsive generator.
			/// Each region name serves as both value and display text. Any other property gets an
			/// empty sequence.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public IEnumerable<ValuesItem> GetValues(string propertyName)
			{
				if (propertyName == "Position")
				{
					LayoutObject oLayout = null;
					WebFormNode wf = FormDesignerPart.RootElement as WebFormNode;
					if (wf.WebFormGenerator == WebFormGenerators_Enum.Responsive)
						oLayout = LayoutObjectCache.GetLayoutObject(wf.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					else
						oLayout = LayoutObjectCache.GetLayoutObject(wf.LayoutObject.EntityKey, FormDesignerPart.Model);
					return from s in oLayout.AvailableActionsRegions select new ValuesItem(s, s);
				}
				return Enumerable.Empty<ValuesItem>();
			}

			/// <summary>
			/// Both supported defaults are read from the model's web panel designer settings each
			/// time they are asked for. Any other property name throws, so a new property using the
			/// default resolver needs a case here.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
			{
				switch (propertyName)
				{
					case "Caption" : 
							value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption; 
							return true;
					case "PleaseSelectItemMessage" : 
							value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage; 
							return true;
				}
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			/// <summary>
			/// The combo variable is always produced. The bitmap "Action" variable exists only for
			/// grid columns, where GetWebForm and Initialize use it as a per-row image cell.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
			{
				Variable comboVariable = new Variable(variablesPart) { Type = eDBType.VARCHAR };
				// Sets the variable's ControlType property to 0 before it is handed to the form.
				comboVariable.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(comboVariable, "Combo");

				if (Parent is GridColumnsNode)
				{
					yield return new FormVariable(new Variable(variablesPart) { Type = eDBType.BITMAP }, "Action");
				}
			}

			/// <summary>
			/// In a grid, the combo becomes a title-less fixed-width column, optionally followed by
			/// an image column that raises the selector's event. Outside a grid, the combo is a
			/// plain variable followed by an image control. Both image parts are skipped when the
			/// settings run the action on click, because the combo's own click event then does the
			/// dispatch.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override string GetWebForm(WebFormPart webFormPart)
			{
				StringBuilder sb = new StringBuilder();

				if ((Parent is GridColumnsNode))
				{
					var atts = new Dictionary<string, object>();
					atts["ColTitleExpression"] = string.Empty;
					atts["ColAutoResize"] = false;
					atts["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, atts));

					if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
					{
						atts = new Dictionary<string, object>();
						atts["ColTitleExpression"] = string.Empty;
						atts["ColAutoResize"] = false;
						atts["eventGX"] = GetEventNameFromId("Event");
						atts["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
						atts["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, atts));
					}
				}
				else
				{
					sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

					if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
					{
						var atts = new Dictionary<string, object>();
						// The alt attribute is added only when a tooltip is configured, so an
						// empty setting leaves no empty attribute behind.
						if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						{
							atts["alt"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
						}

						sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, atts));
					}
				}
					
				return sb.ToString();
			}

			/// <summary>
			/// Same split as GetWebForm, but emitting the abstract layout form through the layout
			/// helper.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override string GetAbstractWebForm(WebFormPart webFormPart)
			{
				if (Parent is GridColumnsNode)
					return GetAbstractWebFormInGrid();
				else
					return GetAbstractWebFormOutsideGrid();
			}

			/// <summary>
			/// Builds a one-row table with the combo in the first cell and label position "None". A
			/// second cell with the action image is added only when actions do not run on click.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private string GetAbstractWebFormOutsideGrid()
			{
				StringBuilder sb = new StringBuilder();
				var rowAtts = new Dictionary<string, object>();
				rowAtts["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));

				sb.Append(WebLayoutHelper.BeginTableRow());

				sb.Append(WebLayoutHelper.BeginTableCell());				

				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo",null, null,rowAtts));

				sb.Append(WebLayoutHelper.EndTableCell());

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var atts = new Dictionary<string, object>();
					atts["eventGX"] = GetEventNameFromId("Event");
					atts["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), atts));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());					
				
				return sb.ToString();
			}

			/// <summary>
			/// No table is built here: the combo and, optionally, the action image are added as
			/// grid columns. The image column carries the event, width and tooltip from the
			/// settings.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private string GetAbstractWebFormInGrid()
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));
				 
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var atts = new Dictionary<string, object>();
					atts["ColTitleExpression"] = string.Empty;				
					atts["ColAutoResize"] = false;
					atts["eventGX"] = GetEventNameFromId("Event");
					atts["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					atts["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;					
					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, atts));
				}
				
				return sb.ToString();
			}
			
			/// <summary>
			/// Only the "Event" and "ClickEvent" definitions are accepted. Exactly one of them
			/// produces code, chosen by ExecuteComboActionOnClick, and both return null when a
			/// parent actions container handles invocation itself. Without child actions, the
			/// result is an empty string rather than null. With children, a Do Case is emitted with
			/// one branch per action matching its internal name. The branch body comes from the
			/// action itself.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override string GetMethod(MethodDefAttribute method)
			{
				string internalId = method.InternalId;
				if (internalId == "Event" || internalId == "ClickEvent")
				{
					WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
					if (Parent is ActionsNode)
					{
						if (((ActionsNode)Parent).HandlesActionInvocation)
							return null;
					}

					if (internalId == "ClickEvent")
					{
						if (!settings.ExecuteComboActionOnClick)
							return null;
					}
					else if (settings.ExecuteComboActionOnClick)
						return null;

					StringBuilder sb = new StringBuilder();
					if (this.GetChildrenByType<ActionNode>().Count() > 0)
					{
						sb.Append("Do Case");
						// This branch catches the empty value of the placeholder item that
						// AppendClearComboContentsCode adds when Caption is set. Choosing the
						// placeholder shows PleaseSelectItemMessage instead of running an action.
						if (!string.IsNullOrEmpty(Caption))
						{
							sb.AppendFormat("\r\n" + "Case &{0} = !''", GetVariableNameFromId("Combo"));
							sb.AppendFormat("\r\n" + "\tmsg(!'{0}')", PleaseSelectItemMessage);
						}
						foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
						{
							sb.AppendLine();
							sb.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), action.InternalName);
							sb.AppendLine();
							
							sb.Append(action.GenerateMainMethodContentForAction());
						}

						sb.Append("\r\n" + "EndCase");
					}
					return sb.ToString();
				}
				else
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, Name, this.Path));
			}

			/// <summary>
			/// Null and false mean the generated events take no parameters and any user-written
			/// parameters are not preserved.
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
			/// Points the inherited no-skip handling at this node's own container table.
			/// </summary>
			public override string GetTableContainerControlName()
			{
				return GetControlNameFromId("Table_ComboActionNoSkipContainer");
			}

			/// <summary>
			/// Finds the owning grid in three cases: directly in grid columns, nested in another
			/// combo that is in grid columns, or anywhere below a free-style section. Otherwise it
			/// returns null.
			/// </summary>
			public BaseDesignerNode GetGridIfIsInRowGridAction
			{
				[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get
				{
					if (this.Parent is GridColumnsNode)
						return this.GetParent<BaseGridNode>();
					if ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode))
						return this.GetParent<BaseGridNode>();
					var ifInRowGridAction = this.SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode;
					if (ifInRowGridAction != null)
						return ifInRowGridAction.GetParent<BaseGridNode>();
					return null;
				}
			}

			/// <summary>
			/// Only actions that yield security load code get a check. Each check tests the
			/// activity list item at the running index and removes that action's entry from the
			/// combo. Example: beforeIndex 3 and two such actions give checks on items 3 and 4 and
			/// afterIndex 5. The result is true only when at least one check was written.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
			{
				StringBuilder sbLoadSDT = new StringBuilder();
				StringBuilder sbBlock = new StringBuilder();
				string authtoString = null;
				afterIndex = beforeIndex;

				foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
				{
					authtoString = action.GenerateSecuritySDTLoadCode(tabs);					

					if (authtoString != null)
					{
						sbLoadSDT.Append(authtoString);
						sbBlock.AppendFormat("\r\n" + "{2}If not &{0}.Item({1}).IsAuthorized", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
						sbBlock.AppendFormat("\r\n" + "{2}\t&{0}.RemoveItem(!'{1}')",  GetVariableNameFromId("Combo"), action.InternalName, tabs);
						sbBlock.AppendFormat("\r\n" + "{0}EndIf", tabs);
						afterIndex = afterIndex + 1;
					}
				}
				loadSDT = sbLoadSDT.ToString();
				checkPermission = sbBlock.ToString();

				return afterIndex != beforeIndex;

			}

			/// <summary>
			/// Only Load and Refresh produce code, and the event must match where the node lives.
			/// Nodes inside grid columns or free-style sections must be initialized in Load, all
			/// others in Refresh, and a mismatch throws. ValuesInAttribute yields nothing, and any
			/// other event throws.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
			{
				if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
				{					
					if (event_type == Event_Type.Refresh && IsInitializedInLoadEvent())
						throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, Caption));				
					if (event_type == Event_Type.Load && !IsInitializedInLoadEvent())
						throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));					

					// An actions container that initializes its actions, or one that sits in a
					// grid, takes over this work, so nothing is emitted here.
					if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInitialization)
						return string.Empty;
					if (Parent is ActionsNode && (Parent.Parent is BaseGridNode))
						return string.Empty;

					StringBuilder sb = new StringBuilder();
					// The action image is assigned only in Load for grid columns, matching the
					// bitmap variable that GetVariables creates there.
					if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
					{
						sb.AppendFormat("\r\n" + "{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
					}
					// Items are rebuilt from scratch: clear and optional placeholder first, then
					// one entry per child action. The value is the internal name that the Do Case
					// in GetMethod compares against.
					AppendClearComboContentsCode(tabs, sb);
					foreach (ActionNode action in this.Children)
					{
						sb.AppendFormat("\r\n" + "{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), action.InternalName, action.Caption, tabs);
					}

					// Each child is asked twice with the same index, once for its load code and
					// once for its check. The index advances only for children that returned load
					// code. Example: children A (none), B and C give B index 1 and C index 2. The
					// activity list is created only before the first child that has load code.
					bool isFirst = true;
					int securityIndex = 1;
					StringBuilder sbCheckSecurity = new StringBuilder();
					foreach (IInitialize child in this.Children)
					{
						string loadCode = child.Initialize(tabs, Event_Type.Refresh, "LoadSDT", securityIndex);
						if (!string.IsNullOrEmpty(loadCode))
						{
							if (isFirst)
							{
								isFirst = false;
								sb.AppendFormat("\r\n" + "{1}&{0} = new K2BActivityList()", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
							}
							sb.Append(loadCode);
							sbCheckSecurity.Append(child.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", securityIndex++));
						}
					}
					// The authorization call and the removal checks run only when at least one
					// child added an entry, which keeps them after all list items are loaded.
					if (!isFirst)
					{
						sb.AppendFormat("\r\n" + "{1}K2BIsAuthorizedActivityList.Call(&{0})", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						sb.Append(sbCheckSecurity);
					}

					// Conditional removal comes last, so an item survives only if it passed
					// security and its own condition.
					foreach (ActionNode action in this.Children)
					{
						if (action.Condition != null && !string.IsNullOrEmpty(action.Condition.Data))
						{
							sb.AppendFormat("\r\n" + "{1}If not ({0})", action.Condition.Data, tabs);
							sb.AppendFormat("\r\n" + "\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), action.InternalName, tabs);
							sb.AppendFormat("\r\n" + "{0}EndIf", tabs);
						}
					}
					return sb.ToString();					
				}
				if (event_type == Event_Type.ValuesInAttribute)
					return string.Empty;

				throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));

			}

			/// <summary>
			/// Emits a Clear of the combo, then, when Caption is non-empty, an entry with an empty
			/// value showing the caption. The caption is optionally wrapped in start and end
			/// symbols depending on AddStartEndCaptionInComboActions. Callers rely on the empty
			/// value to detect that no action was chosen.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");
				if (!string.IsNullOrEmpty(Caption))
				{
					if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
					}
					else
					{
						sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
					}					
				}
			}

			/// <summary>
			/// Writes a column class assignment for the combo. A null or empty row class becomes an
			/// empty string literal, so a class set for an earlier row is cleared.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
			{
				if (!string.IsNullOrEmpty(rowClass))
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
				else
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
			}

			/// <summary>
			/// Drives the visibility resolvers on Region, Position and NoSkip. Region and Position
			/// are mutually exclusive under an actions container, depending on whether it is in a
			/// grid. NoSkip appears only when the parent is neither an actions container nor grid
			/// columns. Every other property is visible.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
			{
				if (propertyName == "Region")
				{
					if (!(Parent is ActionsNode))
						return false;
					return !(Parent.Parent is BaseGridNode);
				}
				if (propertyName == "Position")
				{
					if (!(Parent is ActionsNode))
						return false;		
					else
						return Parent.Parent is BaseGridNode;
				}
				if (propertyName == "NoSkip")
				{
					if ((Parent is ActionsNode))
						return false;
					return !(Parent is GridColumnsNode);
				}

				return true;
			}

			/// <summary>
			/// Decides which event Initialize must be called with. Being within grid columns or a
			/// free-style section means Load, anything else Refresh.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal bool IsInitializedInLoadEvent()
			{
				return IsInsideParentType<GridColumnsNode>()
					|| IsInsideParentType<FreeStyleSectionNode>();
			}

			/// <summary>
			/// Generated test that the combo still holds at least one item after removals, counting
			/// the placeholder when one was added.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string GetVisibilityCheckCondition()
			{
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
			}

			/// <summary>
			/// The selector counts as conditionally visible as soon as any child action reports
			/// conditional visibility.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool HasConditionalVisibility()
			{
				return GetChildrenByType<ActionNode>().Any((ActionNode a) => a.HasConditionalVisibility());
			}

			/// <summary>
			/// A fixed value that no node property affects.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override int GetHelpPageId()
			{
				return 19954;
			}
	}
}

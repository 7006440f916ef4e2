/*
 * Models a designer node for a combo box whose entries are its child actions, and generates the
 * pieces a web panel needs for it. GetVariables declares the combo variable (plus an image
 * variable in grid columns), while GetWebForm and GetAbstractWebForm emit the matching layout.
 * Initialize emits code that fills the combo. GetMethod emits the event that dispatches on the
 * selected value. GetSecurityCode emits code that removes entries the user may not run. The shared
 * WebPanelDesignerSettings decide whether choosing an entry runs the action at once or waits for a
 * separate image click. The parent node, whether a grid column, an ActionsNode or another
 * container, decides which layout and init paths apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes ("Combo", "Action", "ActionControl", "Event",
	/// "ClickEvent" and the two table containers) are the ids that the methods below pass to
	/// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId. GetMethod answers only
	/// for the "Event" and "ClickEvent" ids.
	/// </summary>
	[VariableDef("Combo", VariableVisibilityType_Enum.Protected, "{InternalName}_Combo", false)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Protected, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "&{InternalName}_Combo.Click", true)]
	[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof (Icons), InternalNameVisible=false)]
	public class ComboNode : NoSkipAction, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IWebFormAction, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, global::Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, global::Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, global::Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetValues
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		// Its real default comes from ComboSelectorCaption in GetDefaultValue. A non-empty caption
		// adds a placeholder first entry with an empty value, and GetMethod then adds a matching
		// "please select" case.
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Caption", value); }
		}
		
		// Used only when Caption is non-empty, as the text passed to msg() in the empty-value case
		// of GetMethod. Its default comes from the settings, through GetDefaultValue.
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}
		
		// IsVisibleProperty shows this property only when the parent is neither an ActionsNode nor
		// a GridColumnsNode.
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}
		
		// Visible only when the parent is an ActionsNode whose own parent is not a grid.
		[Category("Layout")]
		[Description("Position")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}
		
		// Visible only for an ActionsNode inside a grid, the case where Region is hidden. Its
		// allowed values come from GetValues.
		[Category("Layout")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue("Grid-Associated (Left)")]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
		[global::Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver()]
		public string Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Position"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}
		
		// Lists the choices for Position, using each region name as both value and display text.
		// Any other property gets an empty list.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				// The ResponsiveAngular generator uses a separate layout object, so the regions
				// are read from whichever layout applies to the current generator.
				if (webFormNode.WebFormGenerator == global::Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.ResponsiveAngular)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, base.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, base.FormDesignerPart.Model);
				}
				return from s in layoutObject.AvailableActionsRegions
					select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		// Supplies the defaults for the two properties marked with an empty default resolver,
		// reading them from the panel settings. Any other name throws. A new property that uses
		// the resolver therefore needs its own branch here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			if (propertyName == "PleaseSelectItemMessage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Iterator method, so the variables are created only when the caller enumerates them. The
		// VARCHAR combo variable is always yielded.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable = new Variable(variablesPart);
			variable.Type = eDBType.VARCHAR;
			variable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(variable, "Combo");

			// Only inside a grid column is the action image held in a BITMAP variable, because
			// there the image is a column of its own. Outside a grid it is an image control
			// instead (see GetWebForm).
			if (base.Parent is GridColumnsNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, "Action");
			}
		}

		// Builds the classic web form. In a grid column it emits one or two grid columns.
		// Elsewhere it emits the combo variable and, when needed, an image control.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (base.Parent is GridColumnsNode)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["ColTitleExpression"] = string.Empty;
				dictionary["ColAutoResize"] = false;
				dictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				stringBuilder.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, dictionary));
				// When ExecuteComboActionOnClick is set, choosing an entry runs the action itself,
				// so no separate action image is emitted.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					dictionary = new Dictionary<string, object>();
					dictionary["ColTitleExpression"] = string.Empty;
					dictionary["ColAutoResize"] = false;
					dictionary["eventGX"] = GetEventNameFromId("Event");
					dictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					dictionary["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					stringBuilder.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, dictionary));
				}
			}
			else
			{
				stringBuilder.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured, so an empty
					// value never reaches the markup.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						dictionary.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}
					stringBuilder.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, dictionary));
				}
			}
			return stringBuilder.ToString();
		}
		
		// Abstract-layout counterpart of GetWebForm, split on the same grid-column test.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}
			return GetAbstractWebFormOutsideGrid();
		}
		
		// Wraps the combo, and optionally the action image, in a one-row table. The table is named
		// from the "Table_ComboActionContainer" control id. The combo's label is suppressed with
		// labelPosition "None".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormOutsideGrid()
		{
			WebPanelDesignerSettings settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["labelPosition"] = "None";

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			stringBuilder.Append(WebLayoutHelper.BeginTableRow());
			stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			stringBuilder.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, dictionary));
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			if (!settingsProperties.ExecuteComboActionOnClick)
			{
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
				dictionary2["eventGX"] = GetEventNameFromId("Event");
				dictionary2["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				stringBuilder.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), dictionary2));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
			}
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			stringBuilder.Append(WebLayoutHelper.EndTable());
			return stringBuilder.ToString();
		}
		
		// Emits the combo as a grid column sized by ComboSelectorWidth. When the action does not
		// run on click, it also emits an image column wired to the "Event" handler, with its own
		// width and tooltip.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormInGrid()
		{
			WebPanelDesignerSettings settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["ColAutoResize"] = false;
			dictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
			stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, dictionary));
			if (!settingsProperties.ExecuteComboActionOnClick)
			{
				dictionary = new Dictionary<string, object>();
				dictionary["ColTitleExpression"] = string.Empty;
				dictionary["ColAutoResize"] = false;
				dictionary["eventGX"] = GetEventNameFromId("Event");
				dictionary["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
				dictionary["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				stringBuilder.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), null, null, null, dictionary));
			}
			return stringBuilder.ToString();
		}

		// Generates the body of one of the two declared handlers. Other ids throw. Exactly one
		// handler gets a body: "ClickEvent" when ExecuteComboActionOnClick is set, "Event"
		// otherwise, and the other returns null. Null is also returned when a parent ActionsNode
		// handles invocation itself.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			string internalId = method.InternalId;
			if (internalId != "Event" && internalId != "ClickEvent")
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, base.Name, Path));
			}
			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(FormDesignerPart.Model);
			if (base.Parent is ActionsNode && (base.Parent as ActionsNode).HandlesActionInvocation)
			{
				return null;
			}
			if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
			{
				return null;
			}
			if (method.InternalId != "ClickEvent" && settings.ExecuteComboActionOnClick)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// With no child actions the result is an empty string rather than null. Example: with
			// Caption "Pick" and children A and B, the output is Do Case, a case for the empty
			// value showing the message, a case for value A followed by A's code, the same for B,
			// then EndCase.
			if (GetChildrenByType<ActionNode>().Count() > 0)
			{
				stringBuilder.Append("Do Case");
				if (!string.IsNullOrEmpty(Caption))
				{
					// The empty value matches the placeholder entry added by
					// AppendClearComboContentsCode, so picking the caption line shows the message
					// instead of running an action.
					stringBuilder.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					stringBuilder.AppendFormat("\r\n\tmsg(!'{0}')", PleaseSelectItemMessage);
				}
				using (IEnumerator<ActionNode> enumerator = GetChildrenByType<ActionNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ActionNode actionNode = enumerator.Current;
						stringBuilder.AppendLine();
						// Entry values are the actions' InternalName, the same values Initialize
						// uses in AddItem. The two must stay in step.
						stringBuilder.AppendFormat("Case &{0} = !'{1}'", GetVariableNameFromId("Combo"), actionNode.InternalName);
						stringBuilder.AppendLine();
						stringBuilder.Append(actionNode.GenerateMainMethodContentForAction());
					}
				}
				stringBuilder.Append("\r\nEndCase");
			}
			return stringBuilder.ToString();
		}

		// The generated handlers take no parameters.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Returns the name of the container declared for the no-skip case.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}
		
		// Finds the grid that owns the combo when it sits in a grid row. That is the case in a
		// grid column, directly or through a parent ComboNode, or anywhere under a
		// FreeStyleSection. Otherwise it yields null.
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (base.Parent is GridColumnsNode || (base.Parent is ComboNode && base.Parent.Parent is GridColumnsNode))
				{
					return base.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode != null)
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		// Collects security code for each child action that produces load code. Each such action
		// gets a check that removes its entry from the combo when it is not authorized. Indices
		// continue from beforeIndex so several nodes can share one activity list. Example:
		// beforeIndex 3 and two qualifying actions give Item(3) and Item(4), afterIndex 5, and
		// true. With none, the result is false and both strings are empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			afterIndex = beforeIndex;
			using (IEnumerator<ActionNode> enumerator = GetChildrenByType<ActionNode>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ActionNode actionNode = enumerator.Current;
					string securitySDTLoadCode = actionNode.GenerateSecuritySDTLoadCode(tabs);
					if (securitySDTLoadCode != null)
					{
						stringBuilder.Append(securitySDTLoadCode);
						stringBuilder2.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", new object[]
						{
							FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"),
							afterIndex,
							tabs
						});
						stringBuilder2.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
						stringBuilder2.AppendFormat("\r\n{0}EndIf", tabs);
						afterIndex++;
					}
				}
			}
			loadSDT = stringBuilder.ToString();
			checkPermission = stringBuilder2.ToString();
			return afterIndex != beforeIndex;
		}

		// Only Refresh and Load produce code, CheckSecurity yields an empty string and any other
		// event type throws. Each combo must be set up in exactly one of Load and Refresh: Load
		// inside grid columns or free-style sections, Refresh everywhere else. A call for the
		// other one throws.
		[MethodImpl(MethodImplOptions.NoInlining)]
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
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, Caption));
				}
				// An ActionsNode that handles initialization, or one placed inside a grid, fills
				// the combo itself, so nothing is emitted here.
				if (base.Parent is ActionsNode && (base.Parent as ActionsNode).HandlesActionInitialization)
				{
					return string.Empty;
				}
				if (base.Parent is ActionsNode && base.Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}
				StringBuilder stringBuilder = new StringBuilder();
				// The image variable exists only in grid columns (see GetVariables), so it is
				// loaded only there, and only once, in Load.
				if (event_type == Event_Type.Load && base.Parent is GridColumnsNode)
				{
					stringBuilder.AppendFormat("\r\n{2}&{0}.FromImage({1})\r\n", GetVariableNameFromId("Action"), base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
				}
				// The combo is cleared before entries are added, so repeated Refresh runs do not
				// duplicate them.
				AppendClearComboContentsCode(tabs, stringBuilder);
				// The foreach casts each child, so every child must be an ActionNode here (and an
				// IInitialize in the next loop), or an InvalidCastException is thrown.
				foreach (ActionNode item in (BaseCollection<BaseDesignerNode>)base.Children)
				{
					stringBuilder.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", new object[]
					{
						GetVariableNameFromId("Combo"),
						item.InternalName,
						item.Caption,
						tabs
					});
				}
				// The flag makes the activity list get created once, just before the first child
				// that yields security code. num advances only for children that yield code, so
				// each child's LoadSDT and CheckSecurity calls share an index. Example: if A and C
				// yield code and B does not, A uses 1 and C uses 2.
				bool flag = true;
				int num = 1;
				StringBuilder stringBuilder2 = new StringBuilder();
				foreach (IInitialize item2 in (BaseCollection<BaseDesignerNode>)base.Children)
				{
					string text = item2.Initialize(tabs, Event_Type.Refresh, "LoadSDT", num);
					if (!string.IsNullOrEmpty(text))
					{
						if (flag)
						{
							flag = false;
							stringBuilder.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", base.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
						}
						stringBuilder.Append(text);
						stringBuilder2.Append(item2.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", num++));
					}
				}
				// The authorization call must come after all items are loaded and before the
				// per-item checks. It is emitted only when some child yielded code.
				if (!flag)
				{
					stringBuilder.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", base.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), tabs);
					stringBuilder.Append(stringBuilder2);
				}
				// Each action with a non-empty condition has its entry removed when the condition
				// is false. This runs after the security removals.
				foreach (ActionNode actionNode in (BaseCollection<BaseDesignerNode>)base.Children)
				{
					if (actionNode.Condition != null && !string.IsNullOrEmpty(actionNode.Condition.Data))
					{
						stringBuilder.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
						stringBuilder.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
						stringBuilder.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}
				return stringBuilder.ToString();
			}
			if (event_type == Event_Type.CheckSecurity)
			{
				return string.Empty;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToInitializeComboAction, Description));
		}
		
		// Clears the combo, then, when a caption is set, adds the caption as a placeholder entry
		// with an empty value. The text is wrapped in start and end symbols if
		// AddStartEndCaptionInComboActions is on.
		[MethodImpl(MethodImplOptions.NoInlining)]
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
		
		// Emits an assignment of the column class for the combo variable. A null or empty rowClass
		// sets it to an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendConditionalCellClassCode(StringBuilder sb,string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
				return;
			}
			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
		}
		
		// Decides which layout properties the designer shows, based on where the node sits.
		// Properties not named here are always visible.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Region")
			{
				if (base.Parent is ActionsNode)
				{
					return !(Parent.Parent is BaseGridNode);
				}
				return false;
			}
			if (propertyName == "Position")
			{
				if (base.Parent is ActionsNode)
				{
					return Parent.Parent is BaseGridNode;
				}
				return false;
			}
			if (propertyName == "NoSkip")
			{
				if (base.Parent is ActionsNode)
				{
					return false;
				}
				return !(base.Parent is GridColumnsNode);
			}
			return true;
		}
		
		// True when any ancestor is a grid column or a free-style section. Initialize uses it to
		// tell Load from Refresh.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}
		
		// The generated condition is true while the combo still holds at least one entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
		}
		
		// True if any child action has conditional visibility. With no children it is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any((ActionNode a) => a.HasConditionalVisibility());
		}
		
		// Fixed help page id for this node type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19954;
		}
	}
}

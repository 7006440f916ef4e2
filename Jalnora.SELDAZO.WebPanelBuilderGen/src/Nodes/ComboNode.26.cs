/*
 * Builds a designer node for a dropdown of actions, where each child ActionNode becomes one item
 * of a generated combo variable and the generated event code branches on the selected value.
 * GetVariables declares the combo variable, plus an image variable when the node sits in grid
 * columns. GetWebForm and GetAbstractWebForm emit the matching markup. Initialize emits Load or
 * Refresh code that fills the combo and then removes items that fail authorization or their own
 * condition. GetMethod emits the Do Case dispatcher. Two things shape every output: whether the
 * parent is a GridColumnsNode, and the ExecuteComboActionOnClick setting, which chooses between
 * dispatching on the combo click and dispatching from a separate action image.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.StringUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Table.Container;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.InstructionInterfaces;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("ActionControl", "Combo", "Action", "Event", "ClickEvent" and the two
	/// table containers) are the keys the methods below pass to GetControlNameFromId,
	/// GetVariableNameFromId and GetEventNameFromId, so renaming one requires changing both places.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "{InternalName}", true)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "Table_ComboActionsContainer_{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.ActionVariable, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.ActionVariable, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ActionMethod, "&{InternalName}_Combo.Click", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Mandatory, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.ActionMethod, "'E_{InternalName}'", true)]
	public class ComboNode: NoSkipAction, IVariablesGenerator, IWebFormAction, IMethodsGenerator
	{

		#region constructor
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)	:
			base(parent, formDesignerPart)
		{
		}
		#endregion

		#region node properties
		/// <summary>
		/// GetDefaultValue returns the settings' ComboSelectorCaption for this property. A
		/// non-empty caption adds a blank-valued first item to the combo and a matching "please
		/// select" case in GetMethod, and it raises the visibility threshold from 0 to 1.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get
			{
				return GetPropertyValue<string>("Caption");
			}
			set
			{
				SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// GetDefaultValue takes the default from the settings. The text is used only by GetMethod,
		/// and only when Caption is non-empty, as the message shown when the blank placeholder item
		/// is selected.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get
			{
				return GetPropertyValue<string>("PleaseSelectItemMessage");
			}
			set
			{
				SetPropertyValue("PleaseSelectItemMessage", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty hides this property when the parent is an ActionsNode or a
		/// GridColumnsNode.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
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
		/// Shown only for a combo under an ActionsNode that is not inside a grid; Position covers
		/// the grid case.
		/// </summary>
		[NodePropertyDefinition, Category("Layout"), Description("Position"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// The allowed values come from GetValues, and the property is shown only under an
		/// ActionsNode whose parent is a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition, Category("Layout"), BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get
			{
				return GetPropertyValue<string>("Position");
			}
			set
			{
				this.SetPropertyValue("Position", value);
			}
		}
		#endregion

		#region IBaseDesignerNode members
		/// <summary>
		/// Only "Position" has a value list: the action regions of the layout object used by the
		/// root web form. Any other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode wf = FormDesignerPart.RootElement as WebFormNode;
				// The responsive generator keeps its layout in a separate object, so the layout
				// key is chosen by generator type before the cache lookup.
				if (wf.WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayout) layout = LayoutObjectCache.GetLayoutObject(wf.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				else layout = LayoutObjectCache.GetLayoutObject(wf.LayoutObject.EntityKey, FormDesignerPart.Model);
				return from s in layout.AvailableActionsRegions select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Resolves defaults for exactly two properties, both from the web panel designer settings.
		/// Any other name throws instead of returning false, so adding a resolver attribute to a
		/// new property requires adding a branch here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if(propertyName == "Caption")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
				return true;
			}
			else if(propertyName == "PleaseSelectItemMessage")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion
		#region IVariablesGenerator

		/// <summary>
		/// Iterator method, so the variables are created only as the caller enumerates. The combo
		/// is always declared as VARCHAR, because the item values are the actions' internal names.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
		{
			Variable comboVariable = new Variable(variablesPart);
			comboVariable.Type = eDBType.VARCHAR;
			comboVariable.SetPropertyValue("ControlType", 0); //comboBox
			yield return new FormVariable(comboVariable, "Combo");

			// The bitmap Action variable exists only inside grid columns. It backs the grid action
			// column in the web forms and is filled with FromImage in the Load code of Initialize.
			if (this.Parent is GridColumnsNode)
			{
				Variable actionVariable = new Variable(variablesPart);
				actionVariable.Type = eDBType.BITMAP;
				yield return new FormVariable(actionVariable, "Action");
			}
		}
		#endregion
		#region IWebFormActionNode

		/// <summary>
		/// Outside a grid, the output is the combo variable followed by an optional clickable
		/// image. Inside grid columns, the output is a combo column and an optional image column.
		/// </summary>
		public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			if (!(this.Parent is GridColumnsNode))
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", (ControlInfo)null));
				// When the action runs on the combo click, ClickEvent handles dispatch and no
				// separate action image is emitted.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					var actionProps = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured, so an empty
					// setting produces no empty alt.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
						actionProps.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), GetEventNameFromId("Event"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip, actionProps));
				}
			}
			else
			{
				// Grid columns get an empty title and a fixed, non-auto-resized width taken from
				// the settings.
				var comboProperties = new Dictionary<string, object>();
				comboProperties["ColTitleExpression"] = string.Empty;
				comboProperties["ColAutoResize"] = false;
				comboProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;
				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, comboProperties));
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> actionProperties = new Dictionary<string, object>();
					actionProperties["ColTitleExpression"] = string.Empty;
					actionProperties["ColAutoResize"] = false;
					actionProperties["eventGX"] = GetEventNameFromId("Event");
					actionProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					actionProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, actionProperties));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Chooses between the grid-column form and the table form using the same parent test as
		/// GetWebForm.
		/// </summary>
		public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormInGrid();
			else
				return GetAbstractWebFormOutsideGrid();
		}

		/// <summary>
		/// Wraps the combo in a one-row table named after the Table_ComboActionContainer control.
		/// The first cell holds the combo with its label suppressed, and a second cell holds the
		/// action image only when actions do not run on click.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb;
			Dictionary<string, object> actionProperties;

			sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());


			var variableProps = new Dictionary<string, object>();
			variableProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, variableProps));
			sb.Append(WebLayoutHelper.EndTableCell());

			// Action Button/Link.
			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				actionProperties = new Dictionary<string, object>();
				actionProperties["eventGX"] = GetEventNameFromId("Event");
				actionProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("ActionControl"), "Image_Action", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(), actionProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// Inside a grid no container table is used. Each variable becomes a grid column, and the
		/// image column carries the event name so a click in a row raises the "Event" method.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;
			Dictionary<string, object> actionProperties;

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Combo"), null, "", null, null));
			if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
			{
				actionProperties = new Dictionary<string, object>();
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
		/// Exactly one of the two methods receives code, depending on the setting. With
		/// ExecuteComboActionOnClick true, "ClickEvent" gets the Do Case body and "Event" returns
		/// null; with it false, the reverse. Any other id throws. A parent ActionsNode that handles
		/// invocation suppresses both.
		/// </summary>
		public override string GetMethod(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId != "Event" && methodId != "ClickEvent")
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECMethodDefinitionNotImplemented, this.Name, Path));

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			if (this.Parent is ActionsNode)
			{
				ActionsNode actions = this.Parent as ActionsNode;
				if (actions.HandlesActionInvocation) return null;
			}

			if (method.InternalId == "ClickEvent")
			{
				if (!settings.ExecuteComboActionOnClick) return null;
			}
			else
			{
				if (settings.ExecuteComboActionOnClick) return null;
			}

			StringBuilder sb = new StringBuilder();
			// With no ActionNode children the result is an empty string, not null. Example:
			// caption "Choose", combo variable X and children A and B give "Do Case", a Case for
			// &X = !'' with the please-select msg, then one Case per child holding that child's
			// main method content, then "EndCase".
			if (this.GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");
				if (!string.IsNullOrEmpty(Caption))
				{
					// This branch matches the blank-valued placeholder item that
					// AppendClearComboContentsCode adds when Caption is non-empty.
					sb.AppendFormat("\r\nCase &{0} = !''", GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
				}
				foreach (var action in this.GetChildrenByType<ActionNode>())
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

		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region public methods

		/// <summary>
		/// The NoSkip container control is used as this node's table container, not the plain
		/// action container.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// Finds the grid whose rows contain this combo: directly in grid columns, through a parent
		/// combo that is in grid columns, or through an enclosing freestyle section. Returns null
		/// when none of these applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();
				if (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();
				FreeStyleSectionNode freestyleSection = this.SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode;
				if (freestyleSection != null) return freestyleSection.GetParent<BaseGridNode>();
				return null;
			}
		}

		/// <summary>
		/// For each child action that yields security load code, emits a check that removes that
		/// item from the combo when the activity list item at the running index is not authorized.
		/// Example: beforeIndex 3 and two such actions check items 3 and 4 and leave afterIndex at
		/// 5. Returns true only when at least one check was written.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder logic;
			StringBuilder security;

			security = new StringBuilder();
			logic = new StringBuilder();
			afterIndex = beforeIndex;

			foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
			{
				string tmp = actionNode.GenerateSecuritySDTLoadCode(tabs);
				if (tmp != null)
				{
					security.Append(tmp);
					logic.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					logic.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
					logic.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}
			loadSDT = security.ToString();
			checkPermission = logic.ToString();
			return !(afterIndex == beforeIndex);
		}

		/// <summary>
		/// Emits combo setup for Refresh or Load in a fixed order: optional image, clear and
		/// placeholder, one item per child, authorization removal, then condition removal. Removals
		/// must follow the adds because RemoveItem works on the items already added.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				// Nodes in grid columns or freestyle sections have to be filled per row in Load,
				// and all others in Refresh. Asking for the other event throws.
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
					throw new WebPanelDesignerException(String.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));

				if (this.Parent is ActionsNode)
				{
					ActionsNode actions = this.Parent as ActionsNode;
					if (actions.HandlesActionInitialization)
						return string.Empty;
				}

				// Actions attached to a grid's ActionsNode get no per-combo initialization here.
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return string.Empty;

				StringBuilder sb = new StringBuilder();
				// The action image is set per row in Load, and only in grid columns, where the
				// bitmap Action variable exists.
				if (event_type == Event_Type.Load && this.Parent is GridColumnsNode)
				{
					sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", GetVariableNameFromId("Action"), FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(FormDesignerPart.Model), tabs);
					sb.AppendLine();
				}
				AppendClearComboContentsCode(tabs, sb);
				// Each child is cast to ActionNode, so every child must be an ActionNode; any
				// other type makes the loop throw.
				foreach (ActionNode actionNode in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", GetVariableNameFromId("Combo"), actionNode.InternalName, actionNode.Caption, tabs);
				}

				// count advances only for children that produce a visibility clause, so it gives
				// each authorized action its position in the activity list. Example: if only the
				// second and third children produce clauses, they use indexes 1 and 2, and the
				// LoadSDT and CheckSecurity calls for one child share the same index.
				bool isFirstTime = true;
				int count = 1;
				StringBuilder security = new StringBuilder();
				foreach (IInitialize action in this.Children)
				{
					string initVisibilityClause = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", count);
					if(!string.IsNullOrEmpty(initVisibilityClause))
					{
						if (isFirstTime)
						{
							isFirstTime = false;
							// The activity list is created once, just before the first clause that
							// loads into it.
							sb.AppendFormat("\r\n{1}&{0} = new K2BActivityList()", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(initVisibilityClause);
						security.Append(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", count++));
					}
				}
				// The authorization call and the collected checks are emitted only when at least
				// one child loaded an activity, so combos without secured actions produce no
				// authorization call.
				if (!isFirstTime)
				{
					sb.AppendFormat("\r\n{1}K2BIsAuthorizedActivityList.Call(&{0})", (this.FormDesignerPart.RootElement as BaseDesignerNode).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(security);
				}

				// Condition checks run last, so an action stays in the combo only when it passes
				// both authorization and its condition.
				foreach (ActionNode actionNode in this.Children)
				{
					if (actionNode.Condition != null && !string.IsNullOrEmpty(actionNode.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", actionNode.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}
				return sb.ToString();
			}
			else if (event_type == Event_Type.Submit)
			{
				// Do nothing.
				return string.Empty;
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}

		/// <summary>
		/// Clears the combo and, when Caption is set, adds a blank-valued first item showing the
		/// caption. When the setting asks for it, that caption is wrapped in start and end symbols.
		/// The blank value is what GetMethod's first Case and the Count threshold in
		/// GetVisibilityCheckCondition rely on.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine(string.Concat("&", GetVariableNameFromId("Combo"), ".Clear()"));
			if (!string.IsNullOrEmpty(this.Caption))
			{
				if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
					sb.AppendLine(string.Concat("&", GetVariableNameFromId("Combo"), ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '", this.Caption, "' + K2BSymbols.ComboActionEndCaption)"));
				else
					sb.AppendLine(string.Concat("&", GetVariableNameFromId("Combo"), ".AddItem(!'', '", this.Caption, "')"));
			}
		}

		/// <summary>
		/// An empty or null rowClass sets the column class to an empty string literal instead of
		/// leaving the previous value.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (string.IsNullOrEmpty(rowClass))
			{
				sb.AppendLine(string.Concat("&", GetVariableNameFromId("Combo"), ".ColumnClass = \"\""));
				return;
			}
			sb.AppendLine(string.Concat("&", GetVariableNameFromId("Combo"), ".ColumnClass = \"", rowClass, "\""));
		}
		#endregion
		#region IBaseDesignerNode

		/// <summary>
		/// Example: under an ActionsNode inside a grid, Position is shown and Region and NoSkip are
		/// hidden. Directly in grid columns, all three are hidden. Properties without a rule are
		/// always shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Position")
			{
				if (!(this.Parent is ActionsNode))
					return false;
				return (this.Parent.Parent is BaseGridNode);
			}

			if(propertyName == "Region")
			{
				if (!(this.Parent is ActionsNode))
					return false;
				return !(this.Parent.Parent is BaseGridNode);
			}

			if (propertyName == "NoSkip")
			{
				if (this.Parent is ActionsNode)
				{
					return false;
				}
				return !(this.Parent is GridColumnsNode);
			}
			return true;
		}

		#endregion
		#region Internal Methods

		/// <summary>
		/// Combos that repeat per row (in grid columns or a freestyle section) must be filled in
		/// the Load event. Initialize uses this to reject the other event.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		#endregion
		#region IGenerator
		/// <summary>
		/// Example: with Caption "Choose", the condition becomes "&amp;X.Count &gt; 1"; with no
		/// caption it becomes "&amp;X.Count &gt; 0".
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			// The count includes the blank caption item when one was added, so that item is
			// excluded from the threshold.
			return string.Concat("&", GetVariableNameFromId("Combo"), ".Count > ", string.IsNullOrEmpty(this.Caption) ? "0" : "1");
		}

		/// <summary>
		/// True when any child action has conditional visibility; false with no child actions.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}
		#endregion
		#region IHelpNode
		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion
	}
}

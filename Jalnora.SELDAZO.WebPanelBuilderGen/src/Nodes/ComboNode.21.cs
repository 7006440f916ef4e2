/*
 * Builds a designer node that shows the child actions in a drop-down and can run the chosen one,
 * either from a separate image button or when the combo is clicked. The class attributes declare
 * the variables, controls and events the node owns, and the methods below look them up by id
 * ("Combo", "Action", "Event" and so on). GetVariables creates those variables. GetWebForm and
 * GetAbstractWebForm emit markup that depends on whether the parent is a GridColumnsNode and on
 * the ExecuteComboActionOnClick setting. GetMethod writes a Do Case that dispatches on the
 * selected item to each child ActionNode. Initialize fills the combo in Load or Refresh, adds
 * security checks and conditional removals, and refuses an event that does not match
 * IsInitializedInLoadEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids given as first argument here ("Action", "Combo", "ActionControl", "Event", etc.) are
	/// the ones passed to GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId
	/// throughout the class.
	/// </summary>
	[NodeDefinition("Combo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Internal, "{InternalName}_Combo",false)]
	[ControlDef("Table_ComboActionContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsContainer_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Combo.Click", true)]
	public class ComboNode : NoSkipAction, IVariablesGenerator, IWebFormAction
	{
		#region Constructors
		public ComboNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			:base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Node Definitions
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PleaseSelectItemMessage
		{
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		[NodePropertyDefinitionAttribute]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Layout")]
		[NodePropertyDefinitionAttribute]
		[DefaultValue(Region_Enum.Left)]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[Category("Layout")]
		[NodePropertyDefinitionAttribute]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Only "Position" has a value list; it offers the action regions of the layout object
		/// chosen by the root web form's generator, responsive or classic, with each region used as
		/// both value and display text. Every other property yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.Responsive)
					layout = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				else
					layout = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);

				return	from s in layout.AvailableActionsRegions
						select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Only the two text properties have resolvers, both read from the panel settings; any
		/// other property name throws, so a new property using this resolver needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PleaseSelectItemMessage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					return true;
				case "Caption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					return true;
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region Variables Generator
		/// <summary>
		/// The combo is a VARCHAR holding the selected action's InternalName. The bitmap "Action"
		/// variable is created only for grid columns, where the run button is a bitmap column;
		/// outside a grid the ActionControl image is used instead. Being an iterator, nothing is
		/// created until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			#region For each variable node

			Variable var = null;

			var = new Variable(variablesPart);
			var.Type = eDBType.VARCHAR;
			var.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(var, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				var = new Variable(variablesPart);
				var.Type = eDBType.BITMAP;
				yield return new FormVariable(var, "Action");
			}

			#endregion
		}
		#endregion

		#region WebForm Generator
		/// <summary>
		/// Emits the combo and, unless actions run on click, the trigger for the "Event" method: a
		/// second grid column in a grid, or an image control elsewhere.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			Dictionary<string, object> gridVarArgs;
			Dictionary<string, object> eventArgs;

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb = new StringBuilder();
			if (this.Parent is GridColumnsNode)
			{
				gridVarArgs = new Dictionary<string, object>();
				gridVarArgs["ColTitleExpression"] = string.Empty;
				gridVarArgs["ColAutoResize"] = false;
				gridVarArgs["ColWidth"] = settings.ComboSelectorWidth;
				sb.Append(
					WebForm.GridVariable(
						GetVariableNameFromId("Combo"),
						string.Empty,
						string.Empty,
						true,
						null,
						gridVarArgs));

				// With ExecuteComboActionOnClick set, no button column is emitted because the
				// combo's ClickEvent runs the action instead (see GetMethod).
				if (!settings.ExecuteComboActionOnClick)
				{
					gridVarArgs = new Dictionary<string, object>();
					gridVarArgs["ColTitleExpression"] = string.Empty;
					gridVarArgs["ColAutoResize"] = false;
					gridVarArgs["eventGX"] = GetEventNameFromId("Event");
					gridVarArgs["ColWidth"] = settings.ComboSelectorImageWidth;
					gridVarArgs["title"] = settings.ComboSelectorImageTooltip;
					sb.Append(
						WebForm.GridVariable(GetVariableNameFromId("Action"),
							null, string.Empty, true, null, gridVarArgs));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), string.Empty, null));

				if (!settings.ExecuteComboActionOnClick)
				{
					eventArgs = new Dictionary<string, object>();

					// The alt attribute is added only for a non-empty tooltip, while the tooltip
					// is still passed as its own argument either way.
					if (!string.IsNullOrEmpty(settings.ComboSelectorImageTooltip))
					{
						eventArgs.Add("alt", settings.ComboSelectorImageTooltip);
					}

					sb.Append(
						WebForm.Image(
							GetControlNameFromId("ActionControl"), "Image_Action", settings.ComboSelectorImage.ToString(),
							GetEventNameFromId("Event"), settings.ComboSelectorImageTooltip, eventArgs));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Chooses the abstract layout by the same grid/non-grid rule as GetWebForm.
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
		/// Lays out a one-row table: the combo with its label hidden in the first cell and, when a
		/// button is needed, the action image in a second cell wired to the "Event" event.
		/// </summary>
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb;
			Dictionary<string, object> eventArgs;

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["labelPosition"] = "None";

			sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("Table_ComboActionContainer"), "Table_ComboActionsContainer"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Combo"), "LanviRaEnhancedCombo", null, null, properties));
			sb.Append(WebLayoutHelper.EndTableCell());

			if (!settings.ExecuteComboActionOnClick)
			{
				eventArgs = new Dictionary<string, object>();
				eventArgs["eventGX"] = this.GetEventNameFromId("Event");
				eventArgs["title"] = settings.ComboSelectorImageTooltip;
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(
					WebLayoutHelper.Image(
						GetControlNameFromId("ActionControl"), 
						"Image_Action", 
						settings.ComboSelectorImage.ToString(),
						eventArgs));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			return sb.ToString();
		}

		/// <summary>
		/// In a grid the combo and the optional Action column are emitted as plain grid variables
		/// with no wrapping table.
		/// </summary>
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb;
			Dictionary<string, object> eventArgs;

            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            sb = new StringBuilder();

			sb.Append(
				WebLayoutHelper.SimpleGridVariable(
					GetVariableNameFromId("Combo"),
					null,
					string.Empty,
					null,
					null));

			if (!settings.ExecuteComboActionOnClick)
			{
				eventArgs = new Dictionary<string, object>();
				eventArgs["ColTitleExpression"] = string.Empty;
				eventArgs["ColAutoResize"] = false;
				eventArgs["eventGX"] = this.GetEventNameFromId("Event");
				eventArgs["ColWidth"] = settings.ComboSelectorImageWidth;
				eventArgs["title"] = settings.ComboSelectorImageTooltip;
				sb.Append(
					WebLayoutHelper.SimpleGridVariable(
						GetVariableNameFromId("Action"),
						null,
						null,
						null,
						eventArgs));
			}

			return sb.ToString();
		}
		#endregion

		#region Code Generator
		/// <summary>
		/// Exactly one of the two declared events gets code: ClickEvent when
		/// ExecuteComboActionOnClick is true, Event when it is false; the other returns null. Null
		/// is also returned when the parent ActionsNode handles invocation itself, and an empty
		/// string when there are no child ActionNodes.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if ((method.InternalId != "Event") && (method.InternalId != "ClickEvent"))
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, this.Name, this.Path));

			WebPanelDesignerSettings settings = (WebPanelDesignerSettings)Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			if ((this.Parent is ActionsNode) && (((ActionsNode)this.Parent).HandlesActionInvocation))
				return null;

			if (method.InternalId == "ClickEvent")
			{
				if (!settings.ExecuteComboActionOnClick)
					return null;
			}
			else if (settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			if (this.GetChildrenByType<ActionNode>().Count() > 0)
			{
				sb.Append("Do Case");
				// A caption means the combo's first item has an empty key (see
				// AppendClearComboContentsCode), so choosing it shows the please-select message
				// instead of running anything.
				if (!String.IsNullOrEmpty(this.Caption))
				{
					sb.AppendFormat("\r\nCase &{0} = !''", this.GetVariableNameFromId("Combo"));
					sb.AppendFormat("\r\n\tmsg(!'{0}')", this.PleaseSelectItemMessage);
				}
				// For a child named Edit this writes "Case &<combo> = !'Edit'" followed by that
				// action's own method body, matching the key used by AddItem in Initialize.
				foreach (ActionNode child in this.GetChildrenByType<ActionNode>())
				{
					sb.AppendLine();
					sb.AppendFormat("Case &{0} = !'{1}'", this.GetVariableNameFromId("Combo"), child.InternalName);
					sb.AppendLine();
					sb.Append(child.GenerateMainMethodContentForAction());
				}
				sb.Append("\r\nEndCase");
			}

			return sb.ToString();
		}

		/// <summary>
		/// No parameters are generated for either event.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// Returning false lets any parameters the user typed be replaced.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// The NoSkip container is a table of its own, distinct from the container used in the
		/// abstract layout.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		/// <summary>
		/// When the combo is directly in grid columns, or nested in a combo that is, the nearest
		/// BaseGridNode ancestor is returned. Otherwise the grid is found through an enclosing
		/// FreeStyleSection, and null is returned when there is none.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (!(this.Parent is GridColumnsNode) && (!(this.Parent is ComboNode) || !(this.Parent.Parent is GridColumnsNode)))
				{
					FreeStyleSectionNode freeStyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
					if(freeStyle != null)
						return freeStyle.GetParent<BaseGridNode>();
					else
						return null;
				}
                return this.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// Each child action that yields security load code takes the next ActivityList index,
		/// starting at beforeIndex, and removes itself from the combo when unauthorized. Example:
		/// beforeIndex 3 with two secured actions checks items 3 and 4, sets afterIndex to 5 and
		/// returns true; with none, both strings are empty and the result is false.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			afterIndex = beforeIndex;
			StringBuilder loadSDTsb = new StringBuilder();
			StringBuilder checkPermissionSb = new StringBuilder();
			foreach (ActionNode actionNode in this.GetChildrenByType<ActionNode>())
			{
				String codeActionSecurity = actionNode.GenerateSecuritySDTLoadCode(tabs);
				if (codeActionSecurity != null)
				{
					loadSDTsb.Append(codeActionSecurity);
					checkPermissionSb.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), afterIndex, tabs);
					checkPermissionSb.AppendFormat("\r\n{2}\t&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), actionNode.InternalName, tabs);
					checkPermissionSb.AppendFormat("\r\n{0}EndIf", tabs);
					afterIndex++;
				}
			}

			loadSDT = loadSDTsb.ToString();
			checkPermission = checkPermissionSb.ToString();
			return afterIndex != beforeIndex;
		}

		#endregion

		#region Initialize
		/// <summary>
		/// Combos in grid columns or free-style sections must be filled in Load, all others in
		/// Refresh, and a mismatch throws; Start produces nothing and any other event type throws.
		/// </summary>
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			if (event_type == Event_Type.Refresh || event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				// Returning empty here leaves the filling to the parent ActionsNode.
				if ((this.Parent is ActionsNode) && (((ActionsNode)this.Parent).HandlesActionInitialization))
				{
					return string.Empty;
				}
				//Los combos de sólo una columna de un grid, el método Initialize ya lo genera.
				if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
				{
					return string.Empty;
				}

				StringBuilder sb = new StringBuilder();
				if (event_type == Event_Type.Load)
				{
					// Only grid columns have the Action bitmap, so its image is loaded from the
					// configured combo image once in Load.
					if (this.Parent is GridColumnsNode)
					{
						sb.AppendFormat("\r\n{2}&{0}.FromImage({1})", this.GetVariableNameFromId("Action"),
						                this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.
						                	GetName(this.FormDesignerPart.Model), tabs);
						                	
					}
				}

				// Clearing first keeps repeated Refresh runs from duplicating items.
				this.AppendClearComboContentsCode(tabs, sb);

				// The foreach casts each child to ActionNode, so every child is expected to be
				// one; items are keyed by InternalName and show the child's Caption.
				foreach (ActionNode child in this.Children)
				{
					sb.AppendFormat("\r\n{3}&{0}.AddItem(!'{1}', !'{2}')", this.GetVariableNameFromId("Combo"), child.InternalName, child.Caption, tabs);
				}

				// position counts only children that produce security code, starting at 1, so with
				// children A (none), B and C, B gets 1 and C gets 2. Each child's LoadSDT and
				// CheckSecurity calls receive the same position because the increment happens on
				// the second call.
				bool isFirstSecurity = true;
				int position = 1;
				StringBuilder checkSecurity = new StringBuilder();
				foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode child in Children)
				{
					String initializeString = ((IInitialize)child).Initialize(tabs, Event_Type.Refresh, "LoadSDT", position);
					if (!string.IsNullOrEmpty(initializeString))
					{
						if(isFirstSecurity)
						{
							isFirstSecurity = false;
							// The ActivityList is created only once, before the first child that
							// needs it, and never when no child has security code.
							sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList()", ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
						}
						sb.Append(initializeString);
						checkSecurity.Append(((IInitialize)child).Initialize(tabs, Event_Type.Refresh, "CheckSecurity", position++));
					}
				}

				// The authorization call runs once after all activities are loaded, and only then
				// are the per-item checks appended.
				if(!isFirstSecurity)
				{
					sb.AppendFormat("\r\n{1}SELDAZOIsAuthorizedActivityList.Call(&{0})", ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs);
					sb.Append(checkSecurity);
				}

				// Condition-based removal runs after security removal; an item is removed when its
				// condition is false.
				foreach (ActionNode child in this.Children)
				{
					if (child.Condition != null && !String.IsNullOrEmpty(child.Condition.Data))
					{
						sb.AppendFormat("\r\n{1}If not ({0})", child.Condition.Data, tabs);
						sb.AppendFormat("\r\n\t{2}&{0}.RemoveItem(!'{1}')", this.GetVariableNameFromId("Combo"), child.InternalName, tabs);
						sb.AppendFormat("\r\n{0}EndIf", tabs);
					}
				}

				return sb.ToString();
			}

			if (event_type == Event_Type.Start)
			{
				return string.Empty;
			}

			throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, this.Description));
		}
		
		/// <summary>
		/// Only the Clear line gets the tabs prefix, and the leading "\r\n" plus AppendLine leaves
		/// a blank line before it. With a caption, an empty-key placeholder item is added,
		/// optionally wrapped in the start and end caption symbols.
		/// </summary>
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			sb.AppendLine("\r\n" + tabs + "&" + this.GetVariableNameFromId("Combo") + ".Clear()");
			if (!String.IsNullOrEmpty(this.Caption))
			{
				if (!this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', '" + this.Caption + "')");
				}
				else
				{
					sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'', SELDAZOSymbols.ComboActionStartCaption + '" + this.Caption + "' + SELDAZOSymbols.ComboActionEndCaption)");
				}
			}
		}
		#endregion

		#region Conditional display management
		/// <summary>
		/// An empty or null rowClass resets the combo's column class to an empty string rather than
		/// leaving the previous class.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			if (!String.IsNullOrEmpty(rowClass))
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
			else
				sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
		}
		#endregion

		#region Visibility
		/// <summary>
		/// Region is shown only for combos in an action bar outside a grid, Position only for an
		/// action bar whose parent is a grid, and NoSkip only when the parent is neither an
		/// ActionsNode nor a GridColumnsNode; every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Region":
					{
						if (!(this.Parent is ActionsNode))
						{
							return false;
						}

						return !(this.Parent.Parent is BaseGridNode);
					}
				case "NoSkip":
					{
						if (this.Parent is ActionsNode)
						{
							return false;
						}

						return !(this.Parent is GridColumnsNode);
					}
				case "Position":
					{
						if (this.Parent is ActionsNode)
						{
							return this.Parent.Parent is BaseGridNode;
						}

						return false;
					}
			}
			return true;
		}

		/// <summary>
		/// Decides which event Initialize accepts: true (Load) inside grid columns or a free-style
		/// section, false (Refresh) elsewhere.
		/// </summary>
		internal bool IsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		/// <summary>
		/// The count includes the empty-key placeholder added when Caption is set.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			return "&" + this.GetVariableNameFromId("Combo") + ".Count > 0";
		}

		/// <summary>
		/// True when any child action declares conditional visibility.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		} 
		#endregion

		#region Help

		/// <summary>
		/// Returns the fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19954;
		}
		#endregion
	}
}

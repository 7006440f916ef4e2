/*
 * Generates the code and markup for a group of actions, shown either as a dropdown selector
 * (combo) or, on WorkPanel forms, as a user control with one button per child action. What it
 * emits depends on two things: the root form's generator kind (WorkPanel or Transaction) and
 * whether the node sits directly in grid columns. From that it produces web form markup, abstract
 * layout markup, variables, event dispatch code, Load/Refresh/property-change initialization and
 * security-check code. Most of the per-action output comes from the child ActionNode instances,
 * visited in child order. Options are read from WebPanelDesignerSettings through FormDesignerPart.
 * Initialization must happen on Load inside grid columns or free-style sections and on Refresh
 * elsewhere, or Initialize throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These class attributes declare the private controls, events, subroutine and local variables
	/// this node contributes, each name templated on InternalName. The ids later passed to
	/// GetControlNameFromId, GetEventNameFromId and GetVariableNameFromId (ActionGroupUC,
	/// ActionGroupContents, Combo, Action, Event, ClickEvent) are the first arguments used here.
	/// </summary>
	[ControlDef("ActionGroupUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionGroupUC_{InternalName}", true)]
	[ControlDef("ActionGroupContents", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ActionGroupContents_{InternalName}", true)]
	[ControlDef("Table_ComboActionNoSkipContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_ComboActionsNoSkipContainer_{InternalName}", true)]

	[MethodDef("ClickEvent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, "&{InternalName}_Combo.Click", true)]
	[MethodDef("Event", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UpdateVisibility", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdateVisibility_{InternalName}'", true)]
	[VariableDef("Combo", VariableVisibilityType_Enum.Local, "{InternalName}_Combo", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]

	[NodeDefinition("ActionGroup", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false)]
	public class ActionGroupNode : NoSkipAction, IVariablesGenerator, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, INodeGetValues, IStandardGridActionGroupColumn, IStandardGridColumn
	{
		#region Constructors

		/// <summary>
		/// The constructor only forwards to the base node; every property below is kept in the base
		/// node's property storage, not in fields of this class.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionGroupNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Properties Definition

		/// <summary>
		/// An empty Caption changes the generated code: AppendClearComboContentsCode adds no
		/// placeholder item, and GetMethod emits no case for an empty selection.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string Caption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// This text is spliced verbatim into a msg(!'...') call by GetMethod, and only when
		/// Caption is non-empty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PleaseSelectItemMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("PleaseSelectItemMessage", value); }
		}

		/// <summary>
		/// Unlike the other properties, this one is read and written through the shared
		/// ElementRelativePositionProperty instance against Attributes, so its default and
		/// conversion come from that definition.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Region is visible only when the group's parent is an ActionsNode that is not inside a
		/// grid; see IsVisibleProperty.
		/// </summary>
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		public Region_Enum Region
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Position is the grid counterpart of Region: it is visible only under an ActionsNode
		/// whose parent is a grid, and its allowed values come from GetValues.
		/// </summary>
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		public string Position
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("Position"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Position", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only Position has a value list; any other property name gets an empty sequence.
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				// WorkPanel forms take their regions from the responsive layout object; every
				// other generator kind uses the regular layout object.
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.WorkPanel)
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}

				// Each available region string becomes both the value and the display text of a
				// ValuesItem. Select is deferred, so the regions are read only when the caller
				// enumerates.
				return layoutObject.AvailableActionsRegions.Select(s =>
				{
					return new ValuesItem(s, s);
				});
			}

			return Enumerable.Empty<ValuesItem>();
		}

		// Devuelve el valor por defecto para las propiedades Caption y PleaseSelectItemMessage
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only Caption and PleaseSelectItemMessage have defaults here, both taken from the
			// model's designer settings. Any other name raises WebPanelDesignerException with the
			// property name and the node Path.
			switch (propertyName)
			{
				case "Caption":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorCaption;
					return true;
				case "PleaseSelectItemMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().PleaseSelectItemMessage;
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
		}

		#endregion

		#region IWebFormAction Members

		#region Properties

		/// <summary>
		/// The group exposes its Name as the action id, and ShouldBeGenerated is unconditionally
		/// true.
		/// </summary>
		string IWebFormAction.Id
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return true; }
		}
		#endregion

		/// <summary>
		/// Combo is a VARCHAR variable yielded for every placement. The BITMAP Action variable is
		/// yielded only when the parent is GridColumnsNode. It holds the image shown in the grid's
		/// action column; Initialize fills it on Load from the configured selector image.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable comboVariable = new Variable(variablesPart);
			comboVariable.Type = eDBType.VARCHAR;
			comboVariable.SetPropertyValue("ControlType", 0);
			yield return new FormVariable(comboVariable, "Combo");

			if (this.Parent is GridColumnsNode)
			{
				yield return new FormVariable(
					new Variable(variablesPart)
					{
						Type = eDBType.BITMAP
					},
					"Action");
			}
		}

		#endregion

		#region WebForm & AbstractWebForm Generation

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// Inside grid columns the combo becomes a grid column with an empty title, no
			// auto-resize and the width set in the settings. Outside a grid it is a plain variable
			// control.
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["ColTitleExpression"] = string.Empty;
				properties["ColAutoResize"] = false;
				properties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorWidth;

				sb.Append(WebForm.GridVariable(GetVariableNameFromId("Combo"), "", "", true, null, properties));

				// With ExecuteComboActionOnClick off, choosing an item does not run anything by
				// itself, so an image is added whose click raises the group's Event. With it on,
				// no image is emitted and GetMethod puts the dispatch in ClickEvent instead.
				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> actionProperties = new Dictionary<string, object>();
					actionProperties["ColTitleExpression"] = string.Empty;
					actionProperties["ColAutoResize"] = false;
					// eventGX binds the image column to the group's Event, the same event
					// GetMethod fills when ExecuteComboActionOnClick is off.
					actionProperties["eventGX"] = GetEventNameFromId("Event");
					actionProperties["ColWidth"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageWidth;
					actionProperties["title"] = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip;

					sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), null, string.Empty, true, null, actionProperties));
				}
			}
			else
			{
				sb.Append(WebForm.Variable(GetVariableNameFromId("Combo"), "", null));

				if (!FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExecuteComboActionOnClick)
				{
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					// The alt attribute is added only when a tooltip is configured; the tooltip is
					// still passed as the image title argument either way.
					if (!string.IsNullOrEmpty(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip))
					{
						imageProperties.Add("alt", FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip);
					}

					sb.Append(WebForm.Image(
						GetControlNameFromId("ActionControl"),
						"Image_Action",
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.ToString(),
						GetEventNameFromId("Event"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImageTooltip,
						imageProperties));
				}
			}

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Grid placement yields only the children's own markup; any other placement wraps the
			// children in a user control.
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormInGrid();
			}

			return GetAbstractWebFormOutsideGrid();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormOutsideGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("HeaderCaption", this.Caption);

			// The user control gets Caption as HeaderCaption, and a responsive table is opened in
			// its Contents slot. Each child action then becomes one row holding a single button,
			// bound to that child's Event.
			sb.Append(WebLayoutHelper.BeginUserControl(Model, GetControlNameFromId("ActionGroupUC"), "K2BT_ActionGroup", properties));
			sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetControlNameFromId("ActionGroupContents"), "Contents"));

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(WebLayout.BeginTableRow());
				sb.Append(WebLayout.BeginTableCell());
				sb.Append(WebLayout.Button(action.GetControlNameFromId("ActionControl"), "LanviRaButton_ActionInGroup", action.Caption, action.GetEventNameFromId("Event")));
				sb.Append(WebLayout.EndTableCell());
				sb.Append(WebLayout.EndTableRow());
			}

			// EndTable closes the Contents table before EndUserControl closes the control; these
			// calls must stay paired with the two Begin calls above, in reverse order.
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndUserControl());

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormInGrid()
		{
			StringBuilder sb = new StringBuilder();

			// In a grid there is no wrapper: each child renders its own in-grid markup,
			// concatenated in child order.
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				sb.Append(action.GenerateActionInGrid());
			}

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Header initialization is emitted only for WorkPanel forms, and each child action
			// writes its own part into sb.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkPanel)
			{
				return;
			}

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				action.AppendColumnHeaderInitialization(sb);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Transaction forms render the whole group as one combo column, so the class is set
			// once on the combo variable. Other generators delegate to each child, since the
			// actions are rendered individually.
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction)
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					// If the combo variable is Grp_Combo and rowClass is Odd, this appends
					// &Grp_Combo.ColumnClass = "Odd"; a null or empty rowClass takes the branch
					// below and sets "".
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"" + rowClass + "\"");
				}
				else
				{
					sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".ColumnClass = \"\"");
				}
				return;
			}

			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				action.AppendConditionalCellClassCode(sb, rowClass);
			}
		}
		#endregion

		#region Methods Implementation

		/// <summary>
		/// Returns null unless the form is a WorkPanel and the group is not inside grid columns.
		/// The generated subroutine shows the user control when any child's button is visible, and
		/// hides it otherwise.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UpdateVisibility")]
		public string GenerateUpdateVisibilitySubroutineCode()
		{
			// solo si no esta en la grilla
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkPanel && !this.IsInsideParentType<GridColumnsNode>())
			{
				StringBuilder sb = new StringBuilder();

				// Children A and B give one condition joined with or, like If A_ctrl.Visible =
				// True or B_ctrl.Visible = True, where A_ctrl stands for A's ActionControl name.
				sb.AppendLine("If " + string.Join(" or ", this.GetChildrenByType<ActionNode>().Select((a) =>
				{
					return a.GetControlNameFromId("ActionControl") + ".Visible = True";
				})));
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = True");
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".Visible = False");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// Only the Event and ClickEvent methods are generated here; any other method id
			// throws. UpdateVisibility is produced by GenerateUpdateVisibilitySubroutineCode
			// instead.
			switch (method.InternalId)
			{
				case "Event":
				case "ClickEvent":
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECMethodDefinitionNotImplemented, Name, Path));
			}

			// On WorkPanel forms each action is a button bound to its own event, so no group-level
			// dispatch code is needed.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkPanel)
			{
				return null;
			}

			WebPanelDesignerSettings settings = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model);

			// When the parent ActionsNode handles invocation itself, this node contributes no
			// event body.
			if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInvocation)
			{
				return null;
			}

			// Exactly one of the two events carries the dispatch: ClickEvent when
			// ExecuteComboActionOnClick is on, Event when it is off. This matches which control
			// GetWebForm generated.
			if (method.InternalId == "ClickEvent" && !settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			if (method.InternalId == "Event" && settings.ExecuteComboActionOnClick)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			// The dispatch is a Do Case over the combo value. With a Caption, the empty value (the
			// placeholder item) shows PleaseSelectItemMessage. Each child's InternalName then
			// selects that child's main method code. Afterwards the combo is set empty again. With
			// no child actions the result is an empty string.
			if (GetChildrenByType<ActionNode>().Any())
			{
				sb.AppendLine("Do Case");

				if (!string.IsNullOrEmpty(Caption))
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !''");
					sb.AppendLine("msg(!'" + PleaseSelectItemMessage + "')");
				}

				foreach (ActionNode action in GetChildrenByType<ActionNode>())
				{
					// For a child whose InternalName is Edit and a combo variable Grp_Combo, this
					// appends Case &Grp_Combo = !'Edit', followed by that child's generated body.
					sb.AppendLine("Case &" + GetVariableNameFromId("Combo") + " = !'" + action.InternalName + "'");
					sb.AppendLine(action.GenerateMainMethodContentForAction());
				}

				sb.AppendLine("EndCase");
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".SetEmpty()");
			}

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated events take no parameters, and KeepUserParameters below returns false.
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetTableContainerControlName()
		{
			// The container table name is resolved from the Table_ComboActionNoSkipContainer
			// control declared on the class.
			return GetControlNameFromId("Table_ComboActionNoSkipContainer");
		}

		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A group directly in grid columns, or nested in another action group that is in
				// grid columns, belongs to the nearest BaseGridNode ancestor.
				if (this.Parent is GridColumnsNode || (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode))
				{
					return GetParent<BaseGridNode>();
				}

				// Otherwise an enclosing FreeStyleSection, found with an ancestor-axis query,
				// supplies the grid; null means the group is not tied to grid rows.
				FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSection != null)
				{
					return freeStyleSection.GetParent<BaseGridNode>();
				}

				return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetSecurityCode(int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sbBeforeCheck = new StringBuilder();

			// Activity-list slots are numbered from beforeIndex. Each child whose
			// GenerateSecuritySDTLoadCode is non-null takes the next slot, and afterIndex ends one
			// past the last slot used. Example: beforeIndex 3 with two securable children uses
			// slots 3 and 4 and ends at 5.
			afterIndex = beforeIndex;

			// se generan que se van a cargar al SDT setAction
			foreach (ActionNode action in this.GetChildrenByType<ActionNode>())
			{
				string data = action.GenerateSecuritySDTLoadCode();

				// Children returning null get no slot and no check, so slots stay contiguous and
				// in child order.
				if (data != null)
				{
					sb.Append(data);
					// The check uses afterIndex before it advances, so each IsAuthorized test
					// matches the child whose load code was appended just above. An unauthorized
					// result runs that child's HideAction code.
					sbBeforeCheck.AppendLine(string.Format("If not &{0}.Item({1}).IsAuthorized", this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), afterIndex));
					action.HideAction(sbBeforeCheck);
					sbBeforeCheck.AppendLine("EndIf");
					afterIndex++;
				}
			}

			loadSDT = sb.ToString();

			checkPermission = sbBeforeCheck.ToString();

			// Returns true only if at least one child contributed security code.
			return (afterIndex != beforeIndex);
		}
		#endregion

		// funcion para implementar la interface.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Load and Refresh share one path after the event is checked against placement. Groups
			// inside grid columns or free-style sections must be initialized on Load, all others
			// on Refresh; the wrong event throws.
			if (event_type == Event_Type.Refresh ||
				event_type == Event_Type.Load)
			{
				if (event_type == Event_Type.Refresh && this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInLoad, this.Caption));
				}

				if (event_type == Event_Type.Load && !this.IsInitializedInLoadEvent())
				{
					throw new WebPanelDesignerException(string.Format(Messages.ComboActionMustBeInitializedInRefresh, this.Caption));
				}

				// A parent ActionsNode that initializes actions itself, or an ActionsNode parent
				// under a grid, leaves nothing for this node to generate.
				if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInitialization)
				{
					return string.Empty;
				}

				if (this.Parent is ActionsNode && Parent.Parent is BaseGridNode)
				{
					return string.Empty;
				}

				// Only Transaction forms build combo contents here; other generators return an
				// empty string for Load and Refresh.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transaction)
				{
					StringBuilder sb = new StringBuilder();

					if (event_type == Event_Type.Load && Parent is GridColumnsNode)
					{
						// On Load in grid columns, the Action bitmap variable is loaded from the
						// configured selector image, so the action column shows it in every row.
						sb.AppendLine("&" + GetVariableNameFromId("Action") + ".FromImage(" + FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ComboSelectorImage.GetName(Model) + ")");
					}

					// The combo is cleared first so that each run rebuilds the list from scratch.
					// Then the optional placeholder is added, followed by one item per child:
					// value InternalName, text Caption.
					AppendClearComboContentsCode(tabs, sb);

					// se generan para el load
					foreach (ActionNode action in Children)
					{
						sb.AppendLine("&" + this.GetVariableNameFromId("Combo") + ".AddItem(!'" + action.InternalName + "', !'" + action.Caption + "')");
					}

					bool first = true;
					int actionIndex = 1;
					StringBuilder actionCheckSecurity = new StringBuilder();

					// Each child is asked for its LoadSDT code with a 1-based index, and its
					// CheckSecurity code is collected separately under the same index. actionIndex
					// advances only after both calls, and only for children that produced code.
					foreach (IInitialize action in Children)
					{
						string actionCode = action.Initialize(tabs, Event_Type.Refresh, "LoadSDT", actionIndex);

						if (!string.IsNullOrEmpty(actionCode))
						{
							// The activity list is created once, just before the first child that
							// produced code. If no child produced code, the list is never created.
							if (first)
							{
								first = false;
								sb.AppendLine("&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + " = new K2BActivityList()");
							}

							sb.AppendLine(actionCode);
							actionCheckSecurity.AppendLine(action.Initialize(tabs, Event_Type.Refresh, "CheckSecurity", actionIndex++));
						}
					}

					// The authorization call runs once on the whole list, and the collected
					// per-action checks are appended after it.
					if (!first)
					{
						sb.AppendLine("K2BIsAuthorizedActivityList.Call(&" + ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList") + ")");
						sb.Append(actionCheckSecurity);
					}

					// Conditional children are handled last. A condition like &Mode = 'UPD' yields
					// If not (&Mode = 'UPD'), then a RemoveItem of that child's value, then EndIf,
					// so the condition is evaluated at run time.
					foreach (ActionNode action in Children)
					{
						if (!string.IsNullOrEmpty(action.GetConditionText()))
						{
							sb.AppendLine("If not (" + action.GetConditionText() + ")");
							sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".RemoveItem(!'" + action.InternalName + "')");
							sb.AppendLine("EndIf");
						}
					}

					return sb.ToString();
				}

				return string.Empty;
			}

			// On property change, a WorkPanel group outside grid columns refreshes its header
			// caption and marks every child button visible; in grid columns it yields an empty
			// string. Other generators also yield empty, and any other event type throws.
			if (event_type == Event_Type.OnPropertyChange)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkPanel)
				{
					StringBuilder sb = new StringBuilder();

					if (!IsInsideParentType<GridColumnsNode>())
					{
						sb.AppendLine(GetControlNameFromId("ActionGroupUC") + ".HeaderCaption = \"" + Caption + "\"");

						foreach (ActionNode action in GetChildrenByType<ActionNode>())
						{
							sb.AppendLine(action.GetControlNameFromId("ActionControl") + ".Visible = True");
						}
					}
					return sb.ToString();
				}
				return string.Empty;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToInitializeComboAction, Description));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetGridActionColumnClass()
		{
			// The column class depends on the group's 1-based position among sibling action
			// groups; the second such group under the same parent gets position 2.
			return (CommonGenerationHelpers.Actions.GetColumnClassForGridActionsInActionGroup(GetActionGroupPositionInGrid()));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetActionGroupPositionInGrid()
		{
			return (this.Parent.GetChildrenByType<ActionGroupNode>()).ToList().IndexOf(this) + 1;
		}

		#region Methods Helpers
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendClearComboContentsCode(string tabs, StringBuilder sb)
		{
			// Only Transaction forms use a combo list, so other generators get nothing appended.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Transaction)
			{
				return;
			}

			sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".Clear()");

			// Without a Caption only the Clear is written, and there is no placeholder item.
			if (string.IsNullOrEmpty(Caption))
			{
				return;
			}

			// The placeholder has an empty value, matching GetMethod's Case for !''. Caption
			// Select yields AddItem(!'', 'Select'), or is wrapped in the start and end caption
			// symbols when AddStartEndCaptionInComboActions is on.
			if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AddStartEndCaptionInComboActions)
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', K2BSymbols.ComboActionStartCaption + '" + Caption + "' + K2BSymbols.ComboActionEndCaption)");
			}
			else
			{
				sb.AppendLine("&" + GetVariableNameFromId("Combo") + ".AddItem(!'', '" + Caption + "')");
			}
		}

		#endregion Methods Helpers

		#region IInitialize Members

		#region BaseDesignerNode Override

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Region and Position are mutually exclusive under an ActionsNode: Region outside
				// grids, Position inside them. Both are hidden when the parent is anything else,
				// and every other property is visible.
				case "Region":
					if (this.Parent is ActionsNode)
					{
						return !(this.Parent.Parent is BaseGridNode);
					}
					return false;
				case "Position":
					if (this.Parent is ActionsNode)
					{
						return this.Parent.Parent is BaseGridNode;
					}
					return false;
				default:
					return true;
			}
		}


		#endregion

		#region BaseDesignerNodeStandard validations

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation can add a warning to output but never fails, since the method always
			// returns true.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		#endregion

		/// <summary>
		/// Indica si el grupo se inicializa en el evento Load.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsInitializedInLoadEvent()
		{
			// This placement rule decides which event Initialize accepts: Load inside grid columns
			// or free-style sections, Refresh elsewhere.
			return this.IsInsideParentType<GridColumnsNode>() ||
				this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Obtiene la condición de visibilidad del grupo.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetVisibilityCheckCondition()
		{
			// WorkPanel forms test the user control's visibility. Other generators test whether
			// the combo holds at least one item.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkPanel)
			{
				return GetControlNameFromId("ActionGroupUC") + ".Visible = True";
			}
			else
			{
				return "&" + GetVariableNameFromId("Combo") + ".Count > 0";
			}
		}

		/// <summary>
		/// Indica si tiene acciones con visibilidades condicionales.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasConditionalVisibility()
		{
			// False when there are no child actions; true as soon as one child reports conditional
			// visibility.
			return this.GetChildrenByType<ActionNode>().Any(a => a.HasConditionalVisibility());
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19954;
		}

		#endregion

		#region IStandardGridColumn Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetCaption()
		{
			// The grid column caption is the group's Caption.
			return this.Caption;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IStandardGridActionGroupMember> GetMemberActions()
		{
			// Cast is deferred, so a child that does not implement IStandardGridActionGroupMember
			// throws only when enumeration reaches it.
			return this.Children.Cast<IStandardGridActionGroupMember>();
		}

		#endregion
	}
}

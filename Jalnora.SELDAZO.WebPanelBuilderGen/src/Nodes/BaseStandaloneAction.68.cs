/*
 * Describes one action node of a web panel designer and turns its settings into generated event
 * source text. The node answers the designer's questions about each property: its default value,
 * whether it is visible and whether a value is valid. The methods tagged with
 * BaseDesignerNodeMethodImplementer return the body of a declared method, or null when that method
 * gets no body. GenerateMainMethodContentForAction is shared by the click event and the named
 * event, so that exactly one of them carries the action logic. What gets emitted depends on the
 * node's ancestors (Parent, grandparent), on the action Type, and on RowSelection, Confirm,
 * Condition and the security properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef( "UserSub", MethodType_Enum.SubDoMethod, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef( "SetRowPosition", MethodType_Enum.SubDoMethod, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef( "ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef( "Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, INodeValidProperty
	{
		#region ctor
		/// <summary>
		/// Only hands the parent and designer part to the base; most later decisions test the type
		/// of Parent and its ancestors, so the position given here shapes all generated code.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) :
			base(parentNode, formDesignerPart)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// The default is InternalName with a space inserted at each lower-to-upper case change;
		/// the property is shown only when Type is not Image.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName"), BaseDesignerNodeVisibleResolver("Type")]
		public string Caption { get { return GetPropertyValue<string>("Caption"); } set { SetPropertyValue("Caption", value); } }

		/// <summary>
		/// A value of Enter makes both GenerateClickEventCode and GenerateMainMethodForAction
		/// return null, so no action body is generated.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType { get { return GetPropertyValue<EventTypeEnum>("EventType"); } set { SetPropertyValue("EventType", value); } }

		/// <summary>
		/// The default comes from InternalName only for Image actions and is an empty string
		/// otherwise; when non-empty, it is written into the TooltipText assignments during
		/// initialization.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip { get { return GetPropertyValue<string>("Tooltip"); } set { SetPropertyValue("Tooltip", value); } }

		/// <summary>
		/// The default is derived the same way as Tooltip; the property is visible only for Image
		/// actions.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName:Type"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText { get { return GetPropertyValue<string>("AlternateText"); } set { SetPropertyValue("AlternateText", value); } }

		/// <summary>
		/// A Condition counts only when it is non-null and its Data is non-empty; it then wraps
		/// both the initialization code and the main method body in an If.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.DefaultValue(null)]
		public ConditionType Condition { get { return GetPropertyValue<ConditionType>("Condition"); } set { SetPropertyValue("Condition", value); } }

		/// <summary>
		/// Picks the control property that the conditional initialization toggles: Hide toggles
		/// Visible, any other value toggles Enabled.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Type:OnParentChange"), BaseDesignerNodeValidResolver("Type:Condition"), BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType { get { return GetPropertyValue<DisableTypeEnum>("DisableType"); } set { SetPropertyValue("DisableType", value); } }

		/// <summary>
		/// A non-empty value in this property, TransactionName or ActivityName turns on security
		/// code (see HasSecurityEnabled).
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("Security")]
		public string EntityName { get { return GetPropertyValue<string>("EntityName"); } set { SetPropertyValue("EntityName", value); } }

		/// <summary>
		/// The default copies the current EntityName, so setting only EntityName also fills the
		/// transaction name used in the security item.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("EntityName"), System.ComponentModel.Category("Security")]
		public string TransactionName { get { return GetPropertyValue<string>("TransactionName"); } set { SetPropertyValue("TransactionName", value); } }

		/// <summary>
		/// Written after "SELDAZOStandardActivityType." in the security load code, so the value
		/// must be one of the listed members.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}"), System.ComponentModel.DefaultValue("None"), System.ComponentModel.Category("Security")]
		public string StandardActivityType { get { return GetPropertyValue<string>("StandardActivityType"); } set { SetPropertyValue("StandardActivityType", value); } }

		/// <summary>
		/// Written into the security item as UserActivityType.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Description("User Activity"), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("Security")]
		public string ActivityName { get { return GetPropertyValue<string>("ActivityName"); } set { SetPropertyValue("ActivityName", value); } }

		/// <summary>
		/// Required when Type is Image (see IsValid); initialization resolves its name through the
		/// model and passes it to FromImage.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type"), BaseDesignerNodeValidResolver("Type")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { SetPropertyValue("Image", value); } }

		/// <summary>
		/// Used only in the Else branch of image initialization, so it matters only when a
		/// non-empty Condition exists and DisableType is Disable.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage { get { return GetPropertyValue<KBObjectReference>("DisableImage"); } set { SetPropertyValue("DisableImage", value); } }

		/// <summary>
		/// Conditional switches the main method into the confirmation flow; Never hides
		/// ConfirmMessage.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Category("Confirm")]
		public ConfirmTypeEnum Confirm { get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { SetPropertyValue("Confirm", value); } }

		/// <summary>
		/// Inserted unquoted as the right-hand side of an assignment, so it is an expression in the
		/// generated code, not a literal.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Description("Confirm Message Expression"), BaseDesignerNodeVisibleResolver("Confirm"), BaseDesignerNodeDefaultValueResolver(""), System.ComponentModel.Category("Confirm")]
		public string ConfirmMessage { get { return GetPropertyValue<string>("ConfirmMessage"); } set { SetPropertyValue("ConfirmMessage", value); } }

		/// <summary>
		/// The stored value is honoured only for grid actions; use EffectiveRowSelection when
		/// generating code.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), System.ComponentModel.Category("MultiRow")]
		public RowSelectionEnum RowSelection { get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { SetPropertyValue("RowSelection", value); } }
		/// <summary>
		/// Returns RowSelection only when the action sits in a grid's ActionsNode, either directly
		/// or inside a combo; everywhere else it yields None, whatever is stored.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// The static helpers compare this value only against "AllSelectedRows"; any other value,
		/// including the default taken from settings, selects the visible-rows variant.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}"), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("RowSelection"), System.ComponentModel.Category("MultiRow")]
		public string RowSelectionScope { get { return GetPropertyValue<string>("RowSelectionScope"); } set { SetPropertyValue("RowSelectionScope", value); } }

		/// <summary>
		/// Embedded inside msg("...") quotes, so the text is emitted as a literal and is not
		/// evaluated.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Category("MultiRow"), BaseDesignerNodeDefaultValueResolver("RowSelection"), BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		public string ErrorNoSelectLineMessage { get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); } set { SetPropertyValue("ErrorNoSelectLineMessage", value); } }

		/// <summary>
		/// Emitted inside msg("...") when more than one row is selected under Single selection.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.Category("MultiRow"), BaseDesignerNodeDefaultValueResolver("RowSelection"), BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage { get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); } set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); } }

		/// <summary>
		/// Returns true for every name it handles and throws for any other name instead of
		/// returning false. Example: an InternalName of "DeleteCustomer" yields the caption "Delete
		/// Customer", while "URLLink" stays unchanged because no lowercase letter comes before an
		/// uppercase one.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
				case "AlternateText":
					// Both properties share this rule: an Image action gets the spaced
					// InternalName, and any other type gets an empty string.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// Grid column actions default to being disabled; actions anywhere else default
					// to being hidden.
					if (this.Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;

					return true;
				case "ErrorNoSelectLineMessage":
					// These defaults are read from the designer part's WebPanelDesignerSettings
					// each time they are resolved.
					WebPanelDesignerSettings settingsNoSelection = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsNoSelection.ErrorNoneRowsSelected;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					WebPanelDesignerSettings settingsMoreThanOne = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsMoreThanOne.ErrorMoreThanOneRowSelected;
					return true;
				case "ConfirmMessage":
					WebPanelDesignerSettings settings = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;
				case "RowSelectionScope":
					WebPanelDesignerSettings settingsRowSelection = (WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsRowSelection.RowSelectionScope;
					return true;

				// Reads EntityName from the same property bag, so it follows the value being
				// edited and not a stored value.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}
			// Any property listed with a default resolver but not handled above ends here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region IPropertiesEvaluation Members

		/// <summary>
		/// actionNode is the parent ActionsNode, or the grandparent one when the action sits inside
		/// a combo or another container; it is null otherwise.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ActionsNode actionNode = (this.Parent is ActionsNode) ? (ActionsNode)this.Parent : this.Parent.Parent as ActionsNode;
			switch (propertyName)
			{
				case "Tooltip":
					// An ActionsNode that always renders tooltips forces the property to be
					// visible, even for combo items; without it, combo items hide the tooltip.
					if (actionNode != null && actionNode.AlwaysRendersTooltips)
						return true;
					return !(this.Parent is ComboNode);
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "DisableImage":
					// This uses the same test that IsValid applies to DisableImage, so the
					// property is shown exactly when it is required.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
						&& propertyBag.GetPropertyValue<ConditionType>("Condition") != null
						&& !String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").Data);
				case "Image":
					if (actionNode != null && actionNode.AlwaysRendersImages)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableType":
					// Only checks that a Condition object exists, not that its Data is non-empty.
					return !(this.Parent is ColumnsNode) && !(this.Parent is ComboNode) && propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.Never;
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Multiple selection alone is not enough: the root WebFormNode must also
					// report HasSmoothUX.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				case "ErrorNoSelectLineMessage":
					// The message applies to both Single and Multiple selection, and only for grid
					// actions.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
			}
			// Any property listed with a visibility resolver but not handled above ends here.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region IPropertiesValidation Members        
		/// <summary>
		/// Validates a proposed value against the other values in the bag; a property without a
		/// rule here throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// Non-image actions accept any value; image actions need a non-null reference.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || value != null;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
						&& propertyBag.GetPropertyValue<ConditionType>("Condition") != null
						&& !String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").Data))
						return value != null;
					else
						return true;
				case "DisableType":
					// A Text action may use Disable only when it has no effective Condition; with
					// a non-empty condition, only Hide passes. All other combinations pass.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
						return propertyBag.GetPropertyValue<ConditionType>("Condition") == null || String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").Data);
					else
						return true;
			}

			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}
		#endregion

		/// <summary>
		/// Combo actions report true here; such actions are skipped by Initialize and removed from
		/// the combo in HideAction.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		#region IGeneratorNode Members

		#region IVariablesGenerator Members

		/// <summary>
		/// Runs lazily, as an iterator, and yields at most one variable. Combo children get none.
		/// Text actions get a VARCHAR. A BITMAP goes to Image actions in grid columns and to any
		/// non-Text action in a LayoutContentNode, because &amp;&amp; binds tighter than || and
		/// Text is caught first.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			BaseStandaloneAction This = this;
			if (This.Parent is ComboNode)
				yield break;
			if (This.Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;

				yield return new FormVariable(variable, This.VariableInternalId);
			}
			else if ((This.Type == ActionTypeEnum.Image && This.Parent is GridColumnsNode) || This.Parent is LayoutContentNode)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;

				yield return new FormVariable(variable, This.VariableInternalId);
			}
		}

		#endregion

		#region IMethodsGenerator Members
		/// <summary>
		/// Returns a body only for Image or Text actions directly in a LayoutContentNode;
		/// GenerateMainMethodForAction returns null for exactly those, so the shared body is
		/// emitted once.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == EventTypeEnum.Enter || this.Parent is ComboNode)
			{
				return null;
			}

			// An ActionsNode that handles invocation itself takes over the call, so no click body
			// is generated here.
			if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInvocation)
			{
				return null;
			}

			if (this.Parent is LayoutContentNode)
			{
				if (this.Type == ActionTypeEnum.Image)
				{
					return GenerateMainMethodContentForAction();
				}
				else if (this.Type == ActionTypeEnum.Text)
				{
					return GenerateMainMethodContentForAction();
				}
			}
			return null;
		}

		/// <summary>
		/// Emits a loop over the parent grid's lines that finds the row whose selected-key values
		/// equal the stored key variables, then runs the user subroutine for it. The comparison
		/// depends on the grid kind: attributes for a base-table grid, SDT item fields for an SDT
		/// grid, and variables for every other kind.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (!this.NeedSetRowPositionSubrutine)
			{
				return null;
			}

			// Reached only when NeedSetRowPositionSubrutine is true, which has already read this
			// same grid ancestor.
			BaseGridNode gridColumns = base.GetParent<BaseGridNode>();
			if (gridColumns.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				List<string> rowPositionConditions = new List<string>();

				sb.Append(String.Format("For Each line in {0}", (base.GetParent<BaseGridNode>()).GetControlNameFromId("Grid")));
				foreach (IGridAttributeNode gridAtt in gridColumns.GridAttributes)
				{
					if (gridAtt.IsSelectedKey())
						rowPositionConditions.Add(string.Format("{0} = &{1}", gridAtt.Attribute.GetName(this.FormDesignerPart.Model), gridAtt.GridKeyVariableName));
				}
				sb.Append(String.Format("\r\n\tIf {0}", String.Join(" and ", rowPositionConditions.ToArray())));
				sb.Append(String.Format("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub")));
				// Only the base-table branch emits Exit after the user sub, so the loop stops at
				// the first match; the other two branches keep iterating.
				sb.Append("\r\n\t\tExit");
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else if (gridColumns.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				List<string> rowPositionConditions = new List<string>();

				sb.Append(String.Format("For Each line in {0}", (base.GetParent<BaseGridNode>()).GetControlNameFromId("Grid")));
				foreach (SDTVariableNode variableNode in gridColumns.GridSDTVariables)
				{
					if (variableNode.SelectedKey)
						rowPositionConditions.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", variableNode.GetVariableSDT(), variableNode.Field, variableNode.GridKeyVariableName));
				}
				sb.Append(String.Format("\r\n\tIf {0}", String.Join(" and ", rowPositionConditions.ToArray())));
				sb.Append(String.Format("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub")));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else
			{
				List<string> rowPositionConditionVariables = new List<string>();

				sb.Append(String.Format("For Each line in {0}", (base.GetParent<BaseGridNode>()).GetControlNameFromId("Grid")));
				foreach (IGridVariableNode gridVariable in gridColumns.GridVariables)
				{
					if (gridVariable.IsSelectedKey())
						rowPositionConditionVariables.Add(string.Format("&{0} = &{1}", gridVariable.GetEffectiveVariableName(), gridVariable.GridKeyVariableName));
				}
				sb.Append(String.Format("\r\n\tIf {0}", String.Join(" and ", rowPositionConditionVariables.ToArray())));
				sb.Append(String.Format("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub")));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Generate the required confirm control usage, in order to enable/disable the client code for the 
		/// conditional confirm processing.
		/// </summary>
		/// <returns></returns>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// For Conditional confirm it emits two commented template lines for the user, followed
			// by one live assignment that sets ConfirmationRequired to True. The main method calls
			// this subroutine and then tests that same variable. Returns null for any other
			// confirm type.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetVariableNameFromId("ConfirmationRequired"), webFormNode.GetVariableNameFromId("ConfirmMessage")) + string.Format("\r\n&{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
			}
			return null;
		}

		/// <summary>
		/// Produces only commented hint text for the user subroutine. It returns an empty string
		/// (not null) unless the action is a grid action with an effective row selection.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			System.Text.StringBuilder sbHelp = new System.Text.StringBuilder();
			BaseGridNode baseGridNode;

			//Only actions of the grid actions, directly or inside a combo, get a helper
			bool isGridAction = (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				|| (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode);

			// isGridAction repeats the ancestor test of
			// IsStandaloneActionRelatedToGridOrFreestyle, which EffectiveRowSelection already
			// applies.
			if (isGridAction && EffectiveRowSelection() != RowSelectionEnum.None)
			{
				if (this.Parent is ActionsNode)
				{
					baseGridNode = this.Parent.Parent as BaseGridNode;
				}
				else
				{
					baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
				}

				// For Single selection, the hint shows a loop over the grid lines that tests the
				// ItemSelected variable.
				if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					sbHelp.AppendLine("//For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
					sbHelp.AppendLine("//\tIf &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
					sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
					sbHelp.AppendLine("//\tEndIf");
					sbHelp.AppendLine("//EndFor");
				}
				else if (!baseGridNode.ShouldGenerateNewRowSelection())
				{
					GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
				}
				else
				{
					sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
					sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
					sbHelp.AppendLine("//Do While &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
					sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
					// Lists the row-selection variables, at most three per commented line, inside
					// the hint loop.
					PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
					sbHelp.AppendLine();
					sbHelp.AppendLine("//\tDo " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
					sbHelp.Append("//EndDo");
				}
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Writes the names of grid items that generate a row-selection variable,
		/// maxVariablesPerLine per line. Example with four items and a maximum of 3:
		/// "////\t\t&amp;A, &amp;B, &amp;C", a newline, then "////\t\t&amp;D" and a final newline.
		/// No trailing newline is added when the count ends exactly on a full line.
		/// </summary>
		void PutSelectedHelpItemsInLine(System.Text.StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int variablesPerLine = 0;
			foreach (IGridItem item in baseGridNode.GridItems)
			{
				if (item.GenerateRowSelectionVariable)
				{
					variablesPerLine++;
					if (variablesPerLine == 1)
					{
						sbHelp.Append(String.Format("////\t\t&{0}", item.GridRowSelectionVariableName));
					}
					else
					{
						sbHelp.Append(String.Format(", &{0}", item.GridRowSelectionVariableName));
					}
					if (variablesPerLine == maxVariablesPerLine)
					{
						sbHelp.AppendLine();
						variablesPerLine = 0;
					}
				}
			}
			if (variablesPerLine != 0)
			{
				sbHelp.AppendLine();
			}
		}


		/// <summary>
		/// Uses explicit \r\n separators and adds no trailing newline, unlike the AppendLine-based
		/// hints.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(System.Text.StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.Append(String.Format("// Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator")));
			sbHelp.Append(String.Format("\r\n// Do {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem")));
			sbHelp.Append(String.Format("\r\n// Do While &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext")));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.Append(String.Format("\r\n//\t\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem")));
			sbHelp.Append("\r\n// EndDo");
		}

		/// <summary>
		/// Returns null when the event is Enter, when the action is a combo child, when it is a
		/// layout image or text action (its click event carries the body), or when the parent
		/// ActionsNode handles invocation; otherwise it returns the shared body.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}

			if (this.Parent is ComboNode)
			{
				return null;
			}

			//Image and text actions of a layout are generated in the click event
			if (this.Parent is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
			{
				return null;
			}

			if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInvocation)
			{
				return null;
			}

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// The generated methods take no parameters.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		/// <summary>
		/// User-edited parameters are not preserved for these methods.
		/// </summary>
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Partial methods

		/// <summary>
		/// Emits code that unselects items. With "AllSelectedRows", every item in AllSelectedItems
		/// is cleared. Otherwise an item is cleared only if it matches a line currently in the
		/// grid, and the inner loop exits at the first match.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine(String.Format("For &{0} in &{1}", baseGridNode.GetVariableNameFromId("SelectedItem"), baseGridNode.GetVariableNameFromId("AllSelectedItems")));
				sb.AppendLine(String.Format("&{0}.IsSelected = False", baseGridNode.GetVariableNameFromId("SelectedItem")));
				sb.AppendLine("EndFor");
			}
			else
			{
				sb.AppendLine(String.Format("For &{0} in &{1}", baseGridNode.GetVariableNameFromId("SelectedItem"), baseGridNode.GetVariableNameFromId("AllSelectedItems")));
				sb.AppendLine(String.Format("For Each Line in {0}", baseGridNode.GetControlNameFromId("Grid")));
				// The grid writes the key-match condition here; the EndIf appended below closes
				// it.
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
				sb.AppendLine(String.Format("&{0}.IsSelected = False", baseGridNode.GetVariableNameFromId("SelectedItem")));
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// With "AllSelectedRows", SelectedItems becomes the whole AllSelectedItems collection.
		/// Otherwise it is rebuilt to hold only the items that match a line currently in the grid,
		/// each added once because the inner loop exits at the first match.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine(String.Format("&{0} = &{1}", baseGridNode.GetVariableNameFromId("SelectedItems"), baseGridNode.GetVariableNameFromId("AllSelectedItems")));
			}
			else
			{
				sb.AppendLine(String.Format("&{0} = new()", baseGridNode.GetVariableNameFromId("SelectedItems")));
				sb.AppendLine(String.Format("For &{0} in &{1}", baseGridNode.GetVariableNameFromId("SelectedItem"), baseGridNode.GetVariableNameFromId("AllSelectedItems")));
				sb.AppendLine(String.Format("For Each Line in {0}", baseGridNode.GetControlNameFromId("Grid")));
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
				sb.AppendLine(String.Format("&{0}.Add(&{1})", baseGridNode.GetVariableNameFromId("SelectedItems"), baseGridNode.GetVariableNameFromId("SelectedItem")));
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		#endregion

		#region Protected Methods

		#region Generate helpers

		/// <summary>
		/// Builds the action body, then, when security or a Condition applies, wraps it in an If.
		/// Grid actions inside an ActionsNode branch on EffectiveRowSelection; every other action
		/// only chooses between a direct user-sub call and the confirmation flow.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

			if (this.InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
				// Grids without a base table, or with the enum's zero value, also get code that
				// sets the Reload variable to False on the paths that stop without running the
				// user subroutine now.
				bool reloadGrid = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == default(BaseGridNode.GridType_Enum);

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					if (this.Confirm != ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
					}
					else
					{
						// Confirmation flow: set the message expression, call RequiredConfirm, and
						// if confirmation is needed, store the user sub name as a literal in
						// ConfirmationSubId and show TableConditionalConfirm; otherwise run the
						// user sub at once.
						sb.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (reloadGrid)
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						// When a SetRowPosition subroutine exists, the grid adds its selected-keys
						// code before the confirmation panel is shown.
						if (this.NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\tElse");
						sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						sb.Append("\r\n\tEndIf");
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// Under the new row selection, SelectedItems is filled from the chosen scope
					// before the iterator runs.
					if (baseGridNode.ShouldGenerateNewRowSelection())
						AppendMainMethodMultipleSelectionScopeCode(sb, baseGridNode, RowSelectionScope);

					sb.AppendFormat("Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
					// The first GetNextMultirowItem only checks whether any row is selected; when
					// none is, only the error message is emitted.
					sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
					if (reloadGrid)
						sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.Append("\r\nElse");
					if (this.Confirm != ConfirmTypeEnum.Conditional)
					{
						// The iterator is reset again because the probe above consumed an item, so
						// the user subroutine starts from the first selected row.
						sb.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
					}
					else
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (reloadGrid)
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						if (this.NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\tElse");
						sb.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						sb.Append("\r\n\tEndIf");
					}
					sb.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// The new row selection counts the lines whose ItemSelected is true: a count
					// of 0 gives the no-selection message and a count above 1 gives the
					// more-than-one message. For example, two checked lines hit the second
					// message. Both Ifs stay open for the shared tail below.
					if (baseGridNode.ShouldGenerateNewRowSelection())
					{
						sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
						sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
						sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
						sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + "+=1");
						sb.AppendLine("EndIf");
						sb.AppendLine("EndFor");
						sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
						sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						sb.AppendLine("Else");
						sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " > 1");
						sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Legacy single selection probes the iterator twice: no first item means
						// nothing is selected, and a second item means more than one is selected.
						sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (reloadGrid)
							sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						sb.AppendFormat("\r\n\tIf &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (reloadGrid)
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					// Shared tail: this Else belongs to the innermost open If, and the two EndIfs
					// close both If levels opened in either branch above.
					sb.Append("\r\n\tElse");
					if (this.Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\t\tIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
						if (reloadGrid)
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						if (this.NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\t\tElse");
						// Only the legacy path advanced the iterator, so only it needs a reset
						// before the user subroutine.
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							sb.AppendFormat("\r\n\t\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\t\tDo {0}", this.GetEventNameFromId("UserSub"));
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							sb.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
					}
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				// Actions outside a grid's ActionsNode get the same confirm choice; the Reload and
				// selected-keys lines are added only when the action sits in grid columns.
				if (this.Confirm != ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
				}
				else
				{
					sb.AppendFormat("&{0} = {1}", webFormNode.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("RequiredConfirm"));
					sb.AppendFormat("\r\nIf &{0} = True", webFormNode.GetVariableNameFromId("ConfirmationRequired"));
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webFormNode.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
					BaseGridNode rowPositionGrid = base.GetParent<BaseGridNode>();
					if (this.InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum rowPositionGridType = rowPositionGrid.GridType;
						if (rowPositionGridType == BaseGridNode.GridType_Enum.WithoutBaseTable || rowPositionGridType == default(BaseGridNode.GridType_Enum))
							sb.AppendFormat("\r\n\t&{0} = False", rowPositionGrid.GetVariableNameFromId("Reload"));
						if (this.NeedSetRowPositionSubrutine)
							rowPositionGrid.SetSelectedKeysSource(sb);
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", webFormNode.GetControlNameFromId("TableConditionalConfirm"));
					sb.Append("\r\nElse");
					sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
					sb.Append("\r\nEndIf");
				}
			}

			// With neither security nor a non-empty Condition, the body is returned unwrapped.
			// Otherwise the conditions are joined with " and ", for example "If
			// &L.Item(1).IsAuthorized and (cond)".
			bool hasCondition = this.Condition != null && !String.IsNullOrEmpty(this.Condition.Data);
			StringBuilder sbResult = new StringBuilder();
			if (!this.HasSecurityEnabled && !hasCondition)
			{
				return sb.ToString();
			}

			List<string> conditions = new List<string>();
			if (this.HasSecurityEnabled)
			{
				sbResult.AppendLine("&" + webFormNode.GetVariableNameFromId("ActivityList") + " = new()");
				// The list was just created and this call adds one item, so Item(1) below refers
				// to this action's activity.
				sbResult.AppendLine(GenerateSecuritySDTLoadCode(""));
				sbResult.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + webFormNode.GetVariableNameFromId("ActivityList") + ")");
				conditions.Add("&" + webFormNode.GetVariableNameFromId("ActivityList") + ".Item(1).IsAuthorized");
			}
			if (hasCondition)
			{
				// The condition is wrapped in parentheses so that its own operators cannot bind
				// across the joined " and ".
				conditions.Add("(" + this.Condition.Data + ")");
			}
			sbResult.AppendLine("If " + String.Join(" and ", conditions));
			sbResult.AppendLine(sb.ToString());
			sbResult.AppendLine();
			sbResult.AppendLine("EndIf");
			return sbResult.ToString();
		}

		#endregion
		#endregion
		#endregion

		#region Initialize Methods

		/// <summary>
		/// Without smooth UX, Refresh produces nothing; with it, Start produces nothing. The
		/// non-short-circuit &amp; gives the same result as &amp;&amp; on these bools. Combo
		/// actions, ActionsNode-handled actions and grid-column or freestyle actions outside the
		/// Load event also produce an empty string.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool bindingInitialize = (this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();

			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !bindingInitialize)
					return string.Empty;
			if (event_type == Event_Type.Start & bindingInitialize)
					return string.Empty;
			//only standard actions generates initialize code. Combo actions are initialized in the combo node.
			if (IsComboAction)
				return string.Empty;

			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
				return string.Empty;

			//If this action is an action of an ActionsNode the initialization is handled by the ActionsNode
			if (this.Parent is ActionsNode && (this.Parent as ActionsNode).HandlesActionInitialization)
				return string.Empty;

			GenerateActionInitializationCode(tabs, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Dispatches on Type; the enum's zero value gets button initialization, and any other
		/// value emits nothing.
		/// </summary>
		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			if (this.Type == ActionTypeEnum.Text)
			{
				GenerateTextActionInitializationCode(tabs, sb);
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				GenerateImageActionInitializationCode(tabs, sb);
			}
			else if (this.Type == default(ActionTypeEnum))
			{
				GenerateButtonActionInitializationCode(tabs, sb);
			}
		}

		/// <summary>
		/// The format puts tabs after "\r\n\t", and AppendLine adds one more line break.
		/// </summary>
		public void ShowAction(string tabs, StringBuilder sb)
		{
			sb.AppendLine(String.Format("\r\n\t{1}{0}.Visible = True", this.ControlName, tabs));
		}

		/// <summary>
		/// A combo action is removed from its combo by InternalName; any other action is hidden
		/// through its control.
		/// </summary>
		public void HideAction(string tabs, StringBuilder sb)
		{
			if (this.IsComboAction)
			{
				ComboNode comboNode = this.Parent as ComboNode;
				sb.AppendLine("&" + comboNode.GetVariableNameFromId("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
			}
			else
			{
				sb.AppendLine(String.Format("\r\n{1}{0}.Visible = False", this.ControlName, tabs));
			}
		}

		/// <summary>
		/// With an effective Condition, the true branch turns Visible or Enabled on and sets the
		/// tooltip, while the Else branch turns it off and clears the tooltip. Without a Condition,
		/// only a non-empty tooltip is written.
		/// </summary>
		void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			if ((Condition) != null && !String.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs);
			}  

		}

		/// <summary>
		/// A text action shows its caption through its variable, so the Else branch empties the
		/// variable with a !"" literal and toggles Visible or Enabled.
		/// </summary>
		void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			if ((Condition) != null && !String.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Caption, tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.GetVariableNameFromId(this.VariableInternalId), tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.GetVariableNameFromId(this.VariableInternalId), tabs);
				sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.GetVariableNameFromId(this.VariableInternalId), tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetVariableNameFromId(this.VariableInternalId), tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Caption, tabs);
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Tooltip, tabs);
			}  

		}

		/// <summary>
		/// Image is read without a null check; IsValid reports a null Image as invalid for image
		/// actions.
		/// </summary>
		void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			string imgCallString = this.Image.GetName(this.FormDesignerPart.Model);
			if ((Condition) != null && !String.IsNullOrEmpty(this.Condition.Data))
			{
				sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
				sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, imgCallString, tabs);
				sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs);
				sb.AppendFormat("\r\n{0}Else", tabs);
				// Without a DisableImage, the disabled state keeps the image already set on the
				// control.
				if (DisableImage != null)
				{
					string disableImgCallString = this.DisableImage.GetName(this.FormDesignerPart.Model);
					sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, disableImgCallString, tabs);
				}
				sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs, DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
				sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);
			}
			else
			{
				sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ControlName, imgCallString, tabs);
				if (!String.IsNullOrEmpty(Tooltip))
					sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs);
			}  
		}
		#endregion

		/// <summary>
		/// True when any ancestor is grid columns or a freestyle section; such actions initialize
		/// only in the Load event.
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Gets if the control is a grid action, directly or inside a combo: that is to generate the RowSelection subrutine
		/// elements of the code generation helpers.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			// True only for Parent ActionsNode under a BaseGridNode, or for ComboNode under
			// ActionsNode under BaseGridNode; no other ancestor chain qualifies.
			get
			{
				if (this.Parent is ActionsNode)
				{
					if (this.Parent.Parent is BaseGridNode)
					{
						return true;
					}
				}
				if (this.Parent is ComboNode)
				{
					if (this.Parent.Parent is ActionsNode)
					{
						if (this.Parent.Parent.Parent is BaseGridNode)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				// The && order matters: the grid ancestor is looked up only after the confirm and
				// load-event tests pass, which places the action inside grid columns or a
				// freestyle section.
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !base.GetParent<BaseGridNode>().IsNestedGrid;
			}
		}

		private bool InsideActionsNode
		{
			// Covers both direct children and actions nested one level down, such as combo items.
			get { return this.Parent is ActionsNode || this.Parent.Parent is ActionsNode; }
		}

		private bool InsideGridColumnsNode
		{
			get { return this.Parent is GridColumnsNode || this.Parent.Parent is GridColumnsNode; }
		}

		protected bool HasSecurityEnabled
		{
			get
			{
				// Any one non-empty name is enough to turn security code on.
				return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
			}
		}

		/// <summary>
		/// Emits code that creates one activity item, copies the three names in as literals, takes
		/// PgmName from &amp;Pgmname, sets the standard type and adds the item to ActivityList.
		/// Returns null when security is off.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList.SELDAZOActivityListItem()", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.EntityName = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), EntityName, tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.TransactionName = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), TransactionName, tabs);
				sb.AppendFormat("\r\n{2}&{0}.Activity.UserActivityType = !\"{1}\"", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), ActivityName, tabs);
				sb.AppendFormat("\r\n{1}&{0}.Activity.PgmName = &Pgmname", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				sb.AppendFormat("\r\n{1}&{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs, StandardActivityType);
				sb.AppendFormat("\r\n{2}&{0}.Add(&{1})", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"), tabs);
				return sb.ToString();
			}
			return null;
		}

		#region Overrides

		/// <summary>
		/// beforeIndex is the position of this action's item in the shared ActivityList, and
		/// afterIndex hands the next position to the following node. Example: beforeIndex 3 checks
		/// Item(3) and returns 4. When security is off, the base implementation decides.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (this.HasSecurityEnabled)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendFormat("\r\n{1}If not &{0}.Item({2}).IsAuthorized", ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), tabs, beforeIndex);
				sb.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
				sb.AppendFormat("\r\n{0}EndIf", tabs);

				loadSDT = GenerateSecuritySDTLoadCode(tabs);
				checkPermission = sb.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}
		#endregion
	}
}

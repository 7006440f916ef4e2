/*
 * Builds the designer behaviour and the generated event code for one action in a web panel
 * designer tree. Property values are read and written by name through the node's property bag.
 * Resolver attributes send properties such as Caption, Tooltip and DisableType to GetDefaultValue,
 * IsVisibleProperty and IsValid, which decide from the action's Type and from where it sits among
 * grids, ActionsNode, ComboNode and LayoutContentNode parents. Methods tagged
 * BaseDesignerNodeMethodImplementer fill the declared events and subroutines, mostly through
 * GenerateMainMethodContentForAction, which checks grid row selection, handles conditional
 * confirmation and calls the user subroutine. IInitialize emits per-type initialization code for
 * the right event, and security settings add an activity-list authorization check around the event
 * body and in GetSecurityCode.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Text, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode,
		IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// The class attributes declare the generated members, with names templated on
		/// InternalName. For example, InternalName Delete gives the private subroutine 'U_Delete',
		/// the event 'E_Delete', the click event &amp;Delete_Action.Click and the variable
		/// Delete_Action. The generator methods below fill those bodies by id. The constructor only
		/// hands both arguments to the base.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// Each resolver attribute routes this property to the same-named case in IsVisibleProperty
		/// or GetDefaultValue. The names listed, Type and InternalName, are the values those cases
		/// read.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// When this is Enter, neither GenerateClickEventCode nor GenerateMainMethodForAction
		/// produces any code for the action.
		/// </summary>
		[NodePropertyDefinition()]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// Defaults to empty for non-image actions and to the spaced InternalName for image
		/// actions. Its visibility depends on whether the parent is a ComboNode and on the
		/// enclosing ActionsNode.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Uses the same default rule as Tooltip, but IsVisibleProperty shows it only for Image
		/// actions.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// A null Condition or one with empty Data makes the action unconditional. Initialization
		/// then emits no If, and the event body is not wrapped by it.
		/// </summary>
		[DefaultValue(null)]
		[NodePropertyDefinition()]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Chooses whether a false Condition turns off Visible (Hide) or Enabled (Disable) in the
		/// generated initialization code.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		/// <summary>
		/// A non-empty value in any one of EntityName, TransactionName or ActivityName turns on
		/// HasSecurityEnabled.
		/// </summary>
		[DefaultValue("")]
		[Category("Security")]
		[NodePropertyDefinition()]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// When left at its default, this takes whatever EntityName holds (see GetDefaultValue).
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[Category("Security")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// GenerateSecuritySDTLoadCode emits this unquoted after 'SELDAZOStandardActivityType.', so
		/// it has to be one of the listed member names.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		/// <summary>
		/// Written as the UserActivityType of the security activity list item.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		/// <summary>
		/// GenerateImageActionInitializationCode calls GetName on this with no null test, so image
		/// actions need it set. IsValid enforces that by rejecting null when Type is Image.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Read only in the Else branch of conditional image initialization. When null, that branch
		/// keeps the normal image and only toggles Visible or Enabled.
		/// </summary>
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

		/// <summary>
		/// Conditional makes the event body run RequiredConfirm first. If confirmation is required,
		/// it records the user sub in ConfirmationSubId and shows TableConditionalConfirm instead
		/// of calling the sub.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// Inserted unquoted after '=' in the generated code, so its text is treated as an
		/// expression, not as a literal message.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Confirm")]
		[Description("Confirm Message Expression")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		/// <summary>
		/// Takes effect only for actions placed under a grid's ActionsNode; see
		/// EffectiveRowSelection.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		/// <summary>
		/// Gives None outside a grid's ActionsNode, directly or through a ComboNode. The generators
		/// then emit no row-selection checks even if RowSelection was set on a standalone action.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			else
				return RowSelectionEnum.None;
		}

		/// <summary>
		/// AllSelectedRows uses the whole AllSelectedItems collection. Any other value keeps only
		/// items whose keys match a line currently in the grid (see
		/// AppendMainMethodMultipleSelectionScopeCode).
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// Placed inside double quotes in msg(...), so unlike ConfirmMessage it is emitted as
		/// literal text. It is used by both Single and Multiple selection when no row is selected.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// Shown, and emitted, only for Single selection, when more than one row turns out to be
		/// selected.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// Reads its inputs from the passed bag rather than from this node's properties. It returns
		/// true for every handled name and throws WebPanelDesignerException for any other, so each
		/// property with a default resolver needs a case here or in an override.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space at each lowercase-to-uppercase boundary.
					// 'DeleteSelectedRows' becomes 'Delete Selected Rows'. 'PDFExport' stays
					// unchanged, because no lowercase letter is directly followed by a capital.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Tooltip":
				case "AlternateText":
					// Non-image actions get an empty string. Image actions, whose Caption is
					// hidden, reuse the spaced InternalName, so a 'ShowDetail' image gets the
					// tooltip 'Show Detail'.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ?
						string.Empty : Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// Only a GridColumnsNode parent selects Disable; every other parent, including
					// ActionsNode and ComboNode, gets Hide.
					if (Parent is GridColumnsNode)
						value = BaseStandaloneAction.DisableTypeEnum.Disable;
					else
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
					return true;
				case "ConfirmMessage":
					// This and the next three defaults come from the WebPanelDesignerSettings of
					// the owning part. The cast requires that part to be a FormDesignerPart.
					value = ((FormDesignerPart)base.FormDesignerPart)
						.GetSettingsProperties<WebPanelDesignerSettings>().ConfirmMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					value = ((FormDesignerPart)base.FormDesignerPart)
						.GetSettingsProperties<WebPanelDesignerSettings>().ErrorNoneRowsSelected;
					return true;
				case "RowSelectionScope":
					value = ((FormDesignerPart)base.FormDesignerPart)
						.GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionScope;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					value = ((FormDesignerPart)base.FormDesignerPart)
						.GetSettingsProperties<WebPanelDesignerSettings>().ErrorMoreThanOneRowSelected;
					return true;
				case "TransactionName":
					// Keeps TransactionName equal to EntityName until it is set explicitly.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					// Reaching this means a property declares a default resolver without a case
					// here; the message names the property and this node's Path.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented,
						propertyName, this.Path));
			}
		}

		/// <summary>
		/// Like GetDefaultValue, this reads sibling values from the bag and throws for any property
		/// name that has no case.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Finds the nearest ActionsNode one level up, or two levels up for actions inside a
			// combo. When there is none, Tooltip and Image fall back to their per-type rules
			// below.
			ActionsNode actionsParent;
			if (Parent is ActionsNode) actionsParent = (ActionsNode)Parent;
			else if (Parent.Parent is ActionsNode) actionsParent = (ActionsNode)Parent.Parent;
			else actionsParent = null;

			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Tooltip":
					// Without an ActionsNode that always renders tooltips, only actions inside a
					// ComboNode hide the tooltip.
					if (actionsParent == null || !actionsParent.AlwaysRendersTooltips)
						return !(Parent is ComboNode);
					return true;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
				case "RowSelectionScope":
					// The scope matters only for Multiple selection, and only on forms where the
					// root WebFormNode reports smooth UX.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				case "ErrorNoSelectLineMessage":
					// Single and Multiple selection both emit the no-row message, so only None
					// hides it.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					// Only Single selection can fail because more than one row is selected.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "DisableType":
					// Column and combo actions never show DisableType. Elsewhere it appears once a
					// Condition object exists, even one whose Data is empty.
					if (this.Parent is ColumnsNode || this.Parent is ComboNode)
						return false;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "Image":
					// An ActionsNode that always renders images shows Image for every action type.
					// Otherwise only Image actions see it.
					if (actionsParent == null || !actionsParent.AlwaysRendersImages)
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
					return true;
				case "DisableImage":
					{
						// Shown only when an image action is disabled, not hidden, by a non-empty
						// Condition. This matches the only path in
						// GenerateImageActionInitializationCode that reads DisableImage.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
							propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return false;
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						return condition != null && !string.IsNullOrEmpty(condition.Data);
					}
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented,
						propertyName, Path));
			}
		}

		/// <summary>
		/// Returns false to flag the proposed value as invalid. Only Image, DisableType and
		/// DisableImage have rules here, and any other name throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// A null Image is invalid only when Type is Image; for other types any value
					// passes.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ?
						value != null : true;
				case "DisableType":
					// Any other type, or any value other than Disable, passes. A Text action set
					// to Disable is valid only while Condition is null, so Text + Disable + any
					// Condition object returns false.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text ||
						(DisableTypeEnum)value != DisableTypeEnum.Disable)
						return true;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") == null;
				case "DisableImage":
					{
						// Uses the same test as DisableImage visibility. Whenever the property is
						// shown, it must be set; in every other case any value passes.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
							propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return true;
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						if (condition == null || string.IsNullOrEmpty(condition.Data))
							return true;
						return value != null;
					}
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Initialize returns nothing for combo actions, and HideAction removes them from the combo
		/// by InternalName instead of hiding a control.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		// IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Being an iterator, none of this runs until the caller enumerates. Combo actions
			// yield no variable. Text actions get a VARCHAR holding the caption. Non-Text actions
			// get a BITMAP when they are an Image in grid columns, or of any type inside a
			// LayoutContentNode. Other cases yield nothing.
			if (Parent is ComboNode)
				yield break;
			if (this.Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;
				// GenerateTextActionInitializationCode resolves this same VariableInternalId to a
				// name, so both refer to one variable.
				yield return new FormVariable(variable, (string)this.VariableInternalId);
			}
			else if ((this.Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, (string)this.VariableInternalId);
			}
		}

		// IMethodsGenerator		
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Returns null, meaning no click-event code, for Enter actions, combo actions and
			// actions whose ActionsNode handles invocation itself.
			if (EventType == EventTypeEnum.Enter)
				return null;
			if (Parent is ComboNode)
				return null;
			if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInvocation)
				return null;
			// Only Image or Text actions in a LayoutContentNode get their body in the click event.
			// GenerateMainMethodForAction excludes exactly this case, so the body lands in one
			// event only.
			if (Parent is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
				return GenerateMainMethodContentForAction();
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Built only when conditional confirm is on for a grid-column or freestyle action of a
			// non-nested grid. Otherwise there is no SetRowPosition body.
			if (!NeedSetRowPositionSubrutine)
				return null;

			// Relies on an enclosing BaseGridNode; NeedSetRowPositionSubrutine has already looked
			// it up successfully.
			BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();

			// Each grid kind matches the saved key variables differently. Base-table grids compare
			// attributes, SDT grids compare CurrentItem fields, and other grids compare grid
			// variables.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				sb.AppendFormat("For Each line in {0}", baseGridNode.GetControlNameFromId("Grid"));
				List<string> conditions = new List<string>();
				// Only items marked as selected keys take part. Two key attributes A and B with
				// key variables KA and KB yield 'If A = &KA and B = &KB'.
				foreach (IGridAttributeNode gridAttribute in baseGridNode.GridAttributes)
				{
					if (!gridAttribute.IsSelectedKey())
						continue;
					// The attribute's name is looked up in the part's model, so the cast to
					// FormDesignerPart has to hold.
					conditions.Add(string.Format("{0} = &{1}", gridAttribute.Attribute.GetName(((FormDesignerPart)FormDesignerPart).Model), gridAttribute.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", conditions.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
				sb.AppendLine();
				// In this branch the loop stops after the first matching line; the SDT and
				// variable branches go on through every line.
				sb.AppendLine("Exit");
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				sb.AppendFormat("For Each line in {0}", baseGridNode.GetControlNameFromId("Grid"));
				List<string> conditions = new List<string>();
				foreach (SDTVariableNode sdtVariable in baseGridNode.GridSDTVariables)
				{
					if (!sdtVariable.SelectedKey)
						continue;
					// For example, SDT variable Orders, field Id and key variable KeyId give
					// '&Orders.CurrentItem.Id= &KeyId'.
					conditions.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", sdtVariable.GetVariableSDT(), sdtVariable.Field, sdtVariable.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", conditions.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}
			else
			{
				sb.AppendFormat("For Each line in {0}", baseGridNode.GetControlNameFromId("Grid"));
				List<string> conditions = new List<string>();
				foreach (IGridVariableNode gridVariable in baseGridNode.GridVariables)
				{
					if (!gridVariable.IsSelectedKey())
						continue;
					conditions.Add(string.Format("&{0} = &{1}", gridVariable.GetEffectiveVariableName(), gridVariable.GridKeyVariableName));
				}
				sb.Append("\r\n\tIf ");
				sb.Append(string.Join(" and ", conditions.ToArray()));
				sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
				sb.Append("\r\n\tEndIf");
				sb.Append("\r\nEndFor");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Used only for Conditional confirm. It produces the default RequiredConfirm body: two
		/// commented hint lines, then a live assignment of True to ConfirmationRequired, so the
		/// confirmation dialog is shown unless the user changes this code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode rootform = FormDesignerPart.RootElement as WebFormNode;
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"",
					rootform.GetVariableNameFromId("ConfirmationRequired"),
					rootform.GetVariableNameFromId("ConfirmMessage")) +
					string.Format("\r\n&{0} = True",
						rootform.GetVariableNameFromId("ConfirmationRequired"));
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("UserSub")]
		public string GenerateUserSubHelperCode()
		{
			// Produces only commented guidance for the user sub. It returns an empty string, not
			// null, for actions outside a grid's ActionsNode (directly or through a combo) and for
			// actions with no row selection.
			StringBuilder sbHelp = new StringBuilder();

			BaseGridNode baseGridNode;

			if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
				baseGridNode = this.Parent.Parent as BaseGridNode;
			else if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode &&
				this.Parent.Parent.Parent is BaseGridNode)
				baseGridNode = this.Parent.Parent.Parent as BaseGridNode;
			else
				return sbHelp.ToString();

			if (EffectiveRowSelection() == RowSelectionEnum.None)
				return sbHelp.ToString();

			// For Single selection, the hint loops over the grid lines and tests the grid's
			// ItemSelected variable.
			if (EffectiveRowSelection() == RowSelectionEnum.Single)
			{
				sbHelp.AppendLine("//For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
				sbHelp.AppendLine("//\tIf &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
				sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
				sbHelp.AppendLine("//\tEndIf");
				sbHelp.AppendLine("//EndFor");
			}
			else if (baseGridNode.ShouldGenerateNewRowSelection())
			{
				// The newer row-selection mode walks the grid's multirow iterator subroutines and
				// lists the row-selection variables available inside the loop, three per line.
				sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sbHelp.AppendLine("//Do " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.AppendLine("//Do While &" + baseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
				this.PutSelectedHelpItemsInLine(sbHelp, baseGridNode, 3);
				sbHelp.AppendLine();
				sbHelp.AppendLine("//\tDo " + baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sbHelp.Append("//EndDo");
			}
			else
			{
				// Grids without the newer row selection get the older iterator hint.
				GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
			}
			return sbHelp.ToString();
		}

		/// <summary>
		/// Lists the row-selection variables of the grid items that generate one, wrapping after
		/// maxVariablesPerLine. With seven such items and a maximum of 3, the lines hold items 1–3,
		/// 4–6 and 7, and the final AppendLine ends the last line. With exactly six, the count
		/// resets to 0 and no extra newline follows. With none, nothing is appended.
		/// </summary>
		private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
		{
			int count = 0;
			foreach (IGridItem gridItem in baseGridNode.GridItems)
			{
				if (!gridItem.GenerateRowSelectionVariable)
					continue;

				count++;

				if (count == 1)
					sbHelp.Append("////\t\t&" + gridItem.GridRowSelectionVariableName);
				else
					sbHelp.Append(", &" + gridItem.GridRowSelectionVariableName);

				if (count == maxVariablesPerLine)
				{
					// Resetting to 0 makes the next item start a fresh line with the comment
					// prefix and tab indent instead of a leading comma.
					count = 0; // restart
					sbHelp.AppendLine(); // new line
				}
			}
			if (count != 0)
				sbHelp.AppendLine();
		}

		/// <summary>
		/// Appends the older commented multirow hint. Unlike the Single and newer branches, it
		/// leaves no trailing newline.
		/// </summary>
		public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
		{
			sbHelp.AppendFormat("// Do {0}",
				baseGridNode.GetEventNameFromId("ResetMultirowIterator")
				);
			sbHelp.AppendFormat("\r\n// Do {0}",
				baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.AppendFormat("\r\n// Do While &{0} = True",
								baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
			sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
			sbHelp.AppendFormat("\r\n//\t\tDo {0}",
				baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
			sbHelp.Append("\r\n// EndDo");
		}

		[BaseDesignerNodeMethodImplementer("Event")]
		public string GenerateMainMethodForAction()
		{
			// This is the complement of GenerateClickEventCode. Both skip Enter actions, combo
			// actions and actions whose ActionsNode handles invocation; this one also skips the
			// LayoutContentNode Image/Text case that the click event covers.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ComboNode) return null;

			if (Parent is LayoutContentNode &&
				(this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
				return null;

			if ((Parent is ActionsNode) && ((ActionsNode)Parent).HandlesActionInvocation)
				return null;

			return GenerateMainMethodContentForAction();
		}

		/// <summary>
		/// Emits code that sets IsSelected to False. With AllSelectedRows every item in
		/// AllSelectedItems is cleared. With any other value, including empty, only items matching
		/// a line currently in the grid are cleared.
		/// </summary>
		public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
				sb.AppendLine("EndFor");
				return;
			}
			sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
			// GenerateSelectedKeysMatchSDTConditionInIf writes the If that the EndIf below closes.
			// Exit then leaves the line loop after the first match for each item.
			sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
			// Generate each gridAttribute isSelectedKey in If			
			baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb,
				baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
			sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
		}

		/// <summary>
		/// Sets the grid's SelectedItems variable. With AllSelectedRows it is a direct assignment.
		/// With any other value it starts from new() and adds each selected item that matches a
		/// line currently in the grid, using the same nested loop and key-match If as
		/// AppendMainClearSelectedItems.
		/// </summary>
		public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
		{
			if (rowSelectionScope == "AllSelectedRows")
			{
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
			}
			else
			{
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + " = new()");
				sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
				sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));

				// Generate each gridAttribute isSelectedKey in If			
				baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb,
					baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));

				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + ".Add(&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ")");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// Builds the body shared by both event generators in two layers. The inner layer is the
		/// action call, shaped by grid context, row selection and conditional confirmation. The
		/// outer layer, added only when security or a non-empty Condition applies, wraps that call
		/// in an If.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			StringBuilder sb = new StringBuilder();

			WebFormNode rootform = FormDesignerPart.RootElement as WebFormNode;

			// The grid path needs the action both inside an ActionsNode and somewhere below a
			// BaseGridNode. Grid-column actions and non-grid actions go to the Else branch.
			if (InsideActionsNode && base.IsInsideParentType<BaseGridNode>())
			{
				BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
				// Only WithoutBaseTable and Default grids get their Reload variable set to False
				// on the error and confirmation paths. WithBaseTable and SDT grids never do.
				bool resetsReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable ||
					gridType == BaseGridNode.GridType_Enum.Default;

				if (EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// The confirmation pattern used throughout: set the message expression, run
					// RequiredConfirm, and if confirmation is required, store the user sub's name
					// and show TableConditionalConfirm. Otherwise, call the user sub directly.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", rootform.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True",
							rootform.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", rootform.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
						if (resetsReload)
							sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
						// The same NeedSetRowPositionSubrutine test gates the SetRowPosition body,
						// which compares lines against the grid key variables.
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", rootform.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\tElse");
						sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						sb.AppendFormat("Do {0}", GetEventNameFromId("UserSub"));
					}
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// The newer selection mode first fills SelectedItems according to
					// RowSelectionScope. The iterator check below runs in both modes.
					if (baseGridNode.ShouldGenerateNewRowSelection())
						AppendMainMethodMultipleSelectionScopeCode(sb, baseGridNode, RowSelectionScope);

					// Resets and advances the multirow iterator once as a probe. If nothing comes
					// back, the no-row message is shown. Otherwise the user sub runs, after
					// confirmation when needed.
					sb.AppendFormat("Do {0}",
						baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
					sb.AppendFormat("\r\nDo {0}",
						baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
					sb.AppendFormat("\r\nIf &{0} = False",
						baseGridNode.GetVariableNameFromId("MultiRowHasNext")
						);
					if (resetsReload)
						sb.AppendFormat("\r\n\t&{0} = False",
							baseGridNode.GetVariableNameFromId("Reload"));
					sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
					sb.Append("\r\nElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t&{0} = {1}", rootform.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\tDo {0}",
							GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\tIf &{0} = True",
							rootform.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", rootform.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
						if (resetsReload)
							sb.AppendFormat("\r\n\t\t&{0} = False",
								baseGridNode.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t{0}.Visible=True", rootform.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\tElse");
						sb.AppendFormat("\r\n\t\tDo {0}",
							baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\tDo {0}",
							GetEventNameFromId("UserSub"));
						sb.Append("\r\n\tEndIf");
					}
					else
					{
						// Resets again before calling the user sub, because the probe above has
						// already advanced the iterator past the first item.
						sb.AppendFormat("\r\n\tDo {0}",
							baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\tDo {0}",
							GetEventNameFromId("UserSub"));
					}
					sb.Append("\r\nEndIf");
				}
				else if (EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// The newer mode counts ticked lines: 0 gives the no-row message and more than
					// 1 the too-many message. With two rows ticked, &SelectedRows ends at 2, so
					// the second message appears. Both branches leave two Ifs open, which the
					// shared Else below and the two EndIfs close.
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
						// The older mode probes the iterator twice. No first item means no
						// selection, and a second item means more than one row.
						sb.AppendFormat("\r\nDo {0}",
							baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\nDo {0}",
							baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						sb.AppendFormat("\r\nIf &{0} = False",
							baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (resetsReload)
							sb.AppendFormat("\r\n\t&{0} = False",
								baseGridNode.GetVariableNameFromId("Reload"));
						sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
						sb.Append("\r\nElse");
						sb.AppendFormat("\r\n\tDo {0}",
							baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
						sb.AppendFormat("\r\n\tIf &{0} = True",
							baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
						if (resetsReload)
							sb.AppendFormat("\r\n\t\t&{0} = False",
								baseGridNode.GetVariableNameFromId("Reload"));
						sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
					}
					sb.Append("\r\n\tElse");

					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						sb.AppendFormat("\r\n\t\t&{0} = {1}", rootform.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
						sb.AppendFormat("\r\n\t\tDo {0}",
							GetEventNameFromId("RequiredConfirm"));
						sb.AppendFormat("\r\n\t\tIf &{0} = True",
							rootform.GetVariableNameFromId("ConfirmationRequired"));
						sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", rootform.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
						if (resetsReload)
							sb.AppendFormat("\r\n\t\t&{0} = False",
								baseGridNode.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							baseGridNode.SetSelectedKeysSource(sb);
						sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", rootform.GetControlNameFromId("TableConditionalConfirm"));
						sb.Append("\r\n\t\tElse");
						// The older mode resets the iterator, which its checks advanced twice,
						// before the user sub runs. The newer mode counted lines with For Each and
						// has no iterator to reset.
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							sb.AppendFormat("\r\n\t\t\tDo {0}",
								baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\t\tDo {0}",
							GetEventNameFromId("UserSub"));
						sb.Append("\r\n\t\tEndIf");
					}
					else
					{
						if (!baseGridNode.ShouldGenerateNewRowSelection())
							sb.AppendFormat("\r\n\t\tDo {0}",
								baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
						sb.AppendFormat("\r\n\t\tDo {0}",
							GetEventNameFromId("UserSub"));
					}
					sb.Append("\r\n\tEndIf");
					sb.Append("\r\nEndIf");
				}
			}
			else
			{
				// Actions outside a grid's ActionsNode. Grid-column actions still clear Reload and
				// save keys, using the enclosing grid.
				if (Confirm == ConfirmTypeEnum.Conditional)
				{
					sb.AppendFormat("&{0} = {1}", rootform.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
					sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("RequiredConfirm"));
					sb.AppendFormat("\r\nIf &{0} = True",
						rootform.GetVariableNameFromId("ConfirmationRequired"));
					sb.AppendFormat("\r\n\t&{0} = !\"{1}\"",
						rootform.GetVariableNameFromId("ConfirmationSubId"),
						GetEventNameFromId("UserSub"));
					BaseGridNode parentGridNode = base.GetParent<BaseGridNode>();
					if (InsideGridColumnsNode)
					{
						BaseGridNode.GridType_Enum gridType = parentGridNode.GridType;
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable ||
							gridType == BaseGridNode.GridType_Enum.Default)
							sb.AppendFormat("\r\n\t&{0} = False", parentGridNode.GetVariableNameFromId("Reload"));
						if (NeedSetRowPositionSubrutine)
							parentGridNode.SetSelectedKeysSource(sb);
					}
					sb.AppendFormat("\r\n\t{0}.Visible=True", rootform.GetControlNameFromId("TableConditionalConfirm"));
					sb.Append("\r\nElse");
					sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("UserSub"));
					sb.Append("\r\nEndIf");
				}
				else
				{
					sb.AppendFormat("Do {0}", GetEventNameFromId("UserSub"));
				}
			}

			// With no security and no usable Condition, the body is returned unwrapped.
			if (!HasSecurityEnabled && (Condition == null || string.IsNullOrEmpty(Condition.Data)))
				return sb.ToString();

			StringBuilder mainSb = new StringBuilder();
			List<string> conditionSteps = new List<string>();

			// Creates a fresh activity list, adds this action's single item and asks
			// SELDAZOIsAuthorizedActivityList to evaluate it. Item(1) is therefore the only entry
			// the If needs to test.
			if (HasSecurityEnabled)
			{
				string activityList = FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList");
				mainSb.AppendLine("&" + activityList + " = new()");
				mainSb.AppendLine(GenerateSecuritySDTLoadCode(""));
				mainSb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + activityList + ")");
				conditionSteps.Add("&" + activityList + ".Item(1).IsAuthorized");
			}

			if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
				conditionSteps.Add("(" + Condition.Data + ")");

			// Both tests give 'If &<list>.Item(1).IsAuthorized and (<condition>)'; only a
			// Condition gives 'If (<condition>)'.
			mainSb.AppendLine("If " + string.Join(" and ", conditionSteps));
			mainSb.AppendLine(sb.ToString());
			mainSb.AppendLine();
			mainSb.AppendLine("EndIf");

			return mainSb.ToString();
		}

		// IMethodsGenerator		
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Gives the same answer for every MethodDefAttribute; the argument is not inspected,
			// and neither method reads any node state.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// With security, this appends one item to the activity list the caller is assembling and
		/// hides the control when that item is not authorized. afterIndex moves on by one, so the
		/// next node checks the next item. For example, beforeIndex 3 emits 'If not
		/// &amp;&lt;list&gt;.Item(3).IsAuthorized' and returns 4. Without security, the base
		/// decides.
		/// </summary>
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			if (HasSecurityEnabled)
			{
				StringBuilder sbLoadSDT = new StringBuilder();
				StringBuilder sbCheckPermission = new StringBuilder();
				sbLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));
				sbCheckPermission.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized",
					((FormDesignerPart)FormDesignerPart).RootElement.GetVariableNameFromId("ActivityList"), beforeIndex, tabs);
				sbCheckPermission.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
				sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
				loadSDT = sbLoadSDT.ToString(); checkPermission = sbCheckPermission.ToString();
				afterIndex = beforeIndex + 1;
				return true;
			}
			else
				return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		/// <summary>
		/// Decides whether this action's initialization belongs in the event being generated.
		/// Refresh is skipped unless the form has smooth UX, and Start is skipped when it does.
		/// Grid-column and freestyle actions are skipped in every event but Load. Combo actions and
		/// actions whose ActionsNode initializes its children are skipped too.
		/// </summary>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			bool hasSmoothUX = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			if (event_type == Event_Type.Refresh && !hasSmoothUX)
			{
				return string.Empty;
			}
			if (event_type == Event_Type.Start && hasSmoothUX)
			{
				return string.Empty;
			}
			if (IsComboAction)
			{
				return string.Empty;
			}
			if (IsInitializedInLoadEvent() && event_type != Event_Type.Load)
			{
				return string.Empty;
			}
			if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
			{
				return string.Empty;
			}

			GenerateActionInitializationCode(tabs, sb);

			return sb.ToString();
		}

		public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Only Image, Text and Button have initializers; any other Type appends nothing.
			switch (this.Type)
			{
				case ActionTypeEnum.Image:
					GenerateImageActionInitializationCode(tabs, sb); break;
				case ActionTypeEnum.Text:
					GenerateTextActionInitializationCode(tabs, sb); break;
				case ActionTypeEnum.Button:
					GenerateButtonActionInitializationCode(tabs, sb); break;
			}
		}

		public void ShowAction(string tabs, StringBuilder sb)
		{
			// The leading tab adds one indent level on top of the caller's tabs.
			sb.AppendLine(string.Format("\r\n\t{1}{0}.Visible = True", this.ControlName, tabs));
		}

		public void HideAction(string tabs, StringBuilder sb)
		{
			// Combo actions are removed from the combo variable by InternalName; every other
			// action has its control's Visible set to False.
			if (this.IsComboAction)
			{
				ComboNode comboNode = (this.Parent as ComboNode);
				sb.AppendLine("&" + comboNode.GetVariableNameFromId("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
			}
			else
				sb.AppendLine(string.Format("\r\n{1}{0}.Visible = False", this.ControlName, tabs));
		}

		private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
		{
			// With a non-empty Condition, the true branch turns Visible or Enabled on (per
			// DisableType) and sets any tooltip. The false branch turns it off and clears the
			// tooltip. With no Condition, only a non-empty Tooltip produces code.
			if ((Condition != null) && !string.IsNullOrEmpty(Condition.Data))
			{
				sb.Append(string.Format("\r\n{1}If ({0})", Condition.Data, tabs));
				sb.Append(string.Format("\r\n\t{1}{0}.{2} = True",
						this.ControlName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.Append(string.Format("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs));
				}
				sb.Append(string.Format("\r\n{0}Else", tabs));
				sb.Append(string.Format("\r\n\t{1}{0}.{2} = False",
						this.ControlName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				sb.Append(string.Format("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs));
				sb.Append(string.Format("\r\n{0}EndIf", tabs));
			}
			else if (!string.IsNullOrEmpty(Tooltip))
			{
				sb.Append(string.Format("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs));
			}
		}

		private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
		{
			// Text actions act on their caption variable rather than on a control. The caption is
			// assigned inside quotes when the condition holds and blanked in the false branch.
			string variableName = GetVariableNameFromId((string)this.VariableInternalId);

			if ((Condition != null) && !string.IsNullOrEmpty(Condition.Data))
			{
				sb.Append(string.Format("\r\n{1}If ({0})", Condition.Data, tabs));
				sb.Append(string.Format("\r\n{2}\t&{0} = \"{1}\"", variableName, Caption, tabs));
				sb.Append(string.Format("\r\n{1}\t&{0}.{2} = True",
						variableName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.Append(string.Format("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", variableName, Tooltip, tabs));
				}
				sb.Append(string.Format("\r\n{0}Else", tabs));
				sb.Append(string.Format("\r\n{1}\t&{0} = !\"\"", variableName, tabs));
				sb.Append(string.Format("\r\n{1}\t&{0}.{2} = False",
						variableName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				sb.Append(string.Format("\r\n{1}\t&{0}.Tooltiptext = \"\"", variableName, tabs));
				sb.Append(string.Format("\r\n{0}EndIf", tabs));
			}
			else
			{
				sb.Append(string.Format("\r\n{2}&{0} = \"{1}\"", variableName, Caption, tabs));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.Append(string.Format("\r\n{2}&{0}.Tooltiptext = \"{1}\"", variableName, Tooltip, tabs));
				}
			}
		}

		private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
		{
			// The image's model name is passed unquoted to FromImage. In the false branch,
			// DisableImage replaces it when set; otherwise the enabled image stays.
			string path = (string)Image.GetName(((FormDesignerPart)this.FormDesignerPart).Model);

			if ((Condition != null) && !string.IsNullOrEmpty(Condition.Data))
			{
				sb.Append(string.Format("\r\n{1}If ({0})", Condition.Data, tabs));
				sb.Append(string.Format("\r\n\t{2}{0}.FromImage({1})", this.ControlName, path, tabs));
				sb.Append(string.Format("\r\n\t{1}{0}.{2} = True",
						this.ControlName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.Append(string.Format("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs));
				}
				sb.Append(string.Format("\r\n{0}Else", tabs));
				if (DisableImage != null)
				{
					sb.Append(string.Format("\r\n\t{2}{0}.FromImage({1})", this.ControlName, (string)DisableImage.GetName(((FormDesignerPart)this.FormDesignerPart).Model), tabs));
				}
				sb.Append(string.Format("\r\n\t{1}{0}.{2} = False",
						this.ControlName, tabs, (DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled")));
				sb.Append(string.Format("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs));
				sb.Append(string.Format("\r\n{0}EndIf", tabs));
			}
			else
			{
				sb.Append(string.Format("\r\n{2}{0}.FromImage({1})", this.ControlName, path, tabs));
				if (!string.IsNullOrEmpty(Tooltip))
				{
					sb.Append(string.Format("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs));
				}
			}
		}

		/// <summary>
		/// Grid columns and freestyle sections anywhere above the node count, not just the direct
		/// parent. These actions are initialized only in Load (see Initialize).
		/// </summary>
		private bool IsInitializedInLoadEvent()
		{
			return (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>());
		}

		/// <summary>
		/// True only for an ActionsNode directly under a BaseGridNode, or for a ComboNode inside
		/// such an ActionsNode. Every grid row-selection rule depends on this.
		/// </summary>
		private bool IsStandaloneActionRelatedToGridOrFreestyle
		{
			get
			{
				if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
					return true;
				if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
					return this.Parent.Parent.Parent is BaseGridNode;
				return false;
			}
		}

		/// <summary>
		/// Requires Conditional confirm, a grid-column or freestyle context, and a non-nested grid.
		/// Short-circuit &amp;&amp; means GetParent&lt;BaseGridNode&gt;() is evaluated only when
		/// the first two hold.
		/// </summary>
		internal bool NeedSetRowPositionSubrutine
		{
			get
			{
				return Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() &&
					!base.GetParent<BaseGridNode>().IsNestedGrid;
			}
		}

		/// <summary>
		/// Checks one and two levels up, so actions inside a combo under an ActionsNode also count.
		/// </summary>
		private bool InsideActionsNode
		{
			get
			{
				return (Parent as ActionsNode != null || Parent.Parent as ActionsNode != null);
			}
		}

		private bool InsideGridColumnsNode
		{
			get
			{
				return (Parent as GridColumnsNode != null || Parent.Parent as GridColumnsNode != null);
			}
		}

		/// <summary>
		/// Setting any one of the three names enables security, even when the other two are empty.
		/// </summary>
		protected bool HasSecurityEnabled 
		{
			get 
			{
				return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName);
			}
		}		

		/// <summary>
		/// Returns null without security. Otherwise it fills the form's ActivityListItem variable
		/// and appends it to ActivityList. The list must already exist;
		/// GenerateMainMethodContentForAction creates it with new() just before calling this.
		/// </summary>
		internal string GenerateSecuritySDTLoadCode(string tabs)
		{
			if (!HasSecurityEnabled)
				return null;
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("\r\n{1}&{0} = new SELDAZOActivityList.SELDAZOActivityListItem()",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				tabs);
			sb.AppendFormat("\r\n{2}&{0}.Activity.EntityName = !\"{1}\"",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				this.EntityName,
				tabs);
			sb.AppendFormat("\r\n{2}&{0}.Activity.TransactionName = !\"{1}\"",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				this.TransactionName,
				tabs);
			sb.AppendFormat("\r\n{2}&{0}.Activity.UserActivityType = !\"{1}\"",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				this.ActivityName,
				tabs);
			sb.AppendFormat("\r\n{1}&{0}.Activity.PgmName = &Pgmname",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				tabs);
			// Emitted as an unquoted member name, so 'None' gives
			// 'SELDAZOStandardActivityType.None'.
			sb.AppendFormat("\r\n{1}&{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				tabs, StandardActivityType);
			sb.AppendFormat("\r\n{2}&{0}.Add(&{1})",
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"),
				this.FormDesignerPart.RootElement.GetVariableNameFromId("ActivityListItem"),
				tabs);
			return sb.ToString();
		}
	}
}

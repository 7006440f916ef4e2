/*
 * Implements the designer node for a standalone action, which can be an image, a text link or a
 * default-type button. It stores its editable settings in a property bag and answers default,
 * visibility and validity queries for them. It also declares the variable the action needs and
 * writes source text for its event handlers, helper subroutines, control initialization and
 * permission checks. Each generator reads the stored properties and the node's place in the tree
 * (Parent, Parent.Parent, the ancestor grid) to decide what to emit.
 * GenerateMainMethodContentForAction holds the shared event body. The Event and ClickEvent
 * implementers call it under complementary parent conditions. Initialize dispatches through
 * GenerateActionInitializationCode to one of three type-specific writers, and
 * GenerateSecuritySDTLoadCode feeds both the main event body and GetSecurityCode.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Constructors

		/// <summary>
		/// Only forwards the parent node and the designer part to the base class. Every property
		/// below reads and writes through the base property bag, so nothing is stored here.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) :
			base(parentNode, formDesignerPart) { }

		#endregion

		#region Properties

		/// <summary>
		/// GetDefaultValue derives the default from InternalName by splitting camel case.
		/// IsVisibleProperty hides the property for Image actions.
		/// GenerateTextActionInitializationCode writes the value between quotes as the text of the
		/// action variable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// The only value tested in this file is Enter. When EventType is Enter, both
		/// GenerateClickEventCode and GenerateMainMethodForAction return null, so no event body is
		/// produced for the action.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// Defaults to the spaced InternalName for Image actions and to an empty string otherwise.
		/// It is hidden under a ComboNode unless the enclosing ActionsNode forces tooltips. A
		/// non-empty value is written as TooltipText in the initialization code.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Uses the same default rule as Tooltip, but IsVisibleProperty shows it only when Type is
		/// Image.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// A null reference and a condition with empty Data are both treated as "no condition".
		/// Only non-empty Data wraps the initialization in If (...) and adds the parenthesised
		/// clause to the main event's guard.
		/// </summary>
		[DefaultValue(null)]
		[NodePropertyDefinition]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// The default depends on the parent node, not on the bag: Disable under GridColumnsNode
		/// and Hide elsewhere. Hide makes the initialization toggle the Visible property, and any
		/// other value toggles Enabled.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		#region Security

		/// <summary>
		/// A non-empty value in any one of EntityName, TransactionName or ActivityName turns on
		/// HasSecurityEnabled. That causes permission-check code to be generated for this action.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// When unset, this resolves to the current EntityName, so a transaction name normally
		/// mirrors the entity unless it is overridden.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// The chosen word is appended after "SELDAZOStandardActivityType." in the generated
		/// activity item, so it must be one of the listed names.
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
		/// The value is written as the item's UserActivityType, wrapped in !"...".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		#endregion

		/// <summary>
		/// IsValid requires a non-null reference only when Type is Image. The property stays
		/// visible for other types only when the enclosing ActionsNode forces images.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// This property is visible and required only when all of these hold: the action is an
		/// Image, DisableType is Disable, and the condition has non-empty Data. The image
		/// initialization loads it in the Else branch, when the condition is false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

        #region ConfirmActionProperties

        /// <summary>
        /// Conditional switches the main event body to the confirmation flow and enables
        /// GenerateRequiredConfirmHelperCode. Off hides ConfirmMessage. No other value is tested in
        /// this file.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
            set { SetPropertyValue("Confirm", value); }
        }

        /// <summary>
        /// The value is appended without added quotes as the right-hand side of the ConfirmMessage
        /// variable assignment, so it is emitted as an expression.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Confirm Message Expression")]
        [Category("Confirm")]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        #endregion

        #region MultirowProperties

        /// <summary>
        /// The raw setting is shown only for actions tied to a grid. Generators read
        /// EffectiveRowSelection instead, which masks the setting for other placements.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
        public RowSelectionEnum RowSelection
        {
            get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
            set { SetPropertyValue("RowSelection", value); }
        }

        /// <summary>
        /// Returns the stored setting only when the action sits in a grid's ActionsNode, directly
        /// or through a ComboNode. For example, Multiple stored on an action whose ActionsNode
        /// hangs off the form rather than a grid yields None, so no row-selection code is
        /// generated.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
            {
                return RowSelection;
            }
            else
                return BaseStandaloneAction.RowSelectionEnum.None;
        }

        /// <summary>
        /// The static helpers compare this value with the exact string "AllSelectedRows". Any other
        /// value, OnlyVisibleRows included, takes the path that keeps only items matching lines in
        /// the grid.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        [Category("MultiRow")]
        public string RowSelectionScope
        {
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        /// <summary>
        /// The text is placed between double quotes inside msg("...") in the generated code. It is
        /// visible for both Single and Multiple selection.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        public string ErrorNoSelectLineMessage
        {
            get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
            set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
        }

        /// <summary>
        /// This message is used only by the Single selection branch, when more than one row is
        /// selected.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [Category("MultiRow")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
            set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
        }

        #endregion

        #endregion Properties



		#region Methods

        #region IPropertyDescriptorsProvider Members
        /// <summary>
        /// Answers the default for each property whose attributes name a default resolver. Every
        /// handled name sets value and returns true. An unhandled name throws instead of returning
        /// false, so a new resolver attribute needs a matching case here.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					{
						// The regex inserts a space between a lowercase letter and the uppercase
						// letter after it. For example, "NewCustomer" becomes "New Customer",
						// while "XMLFile" is left unchanged because no lowercase letter precedes
						// an uppercase one.
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
                // Only Image actions get a name-based default tooltip. Other types default to an
                // empty string, which the initialization writers skip.
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                    else
                    {
                        value = string.Empty;
                        return true;
                    }
				case "AlternateText":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
                    else
                    {
                        value = string.Empty;
                        return true;
                    }
				// EntityName is read at resolve time, so the default follows whatever entity is
				// set at that moment.
				case "TransactionName":
					{
						value = properties.GetPropertyValue<string>("EntityName");
						return true;
					}
                // This case and the three after it read form-wide WebPanelDesignerSettings, so
                // per-form configuration supplies the default text.
                case "ConfirmMessage":
                    {
                        WebPanelDesignerSettings wpSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = wpSettings.ConfirmMessage;
                        return true;
                    }
                case "ErrorNoSelectLineMessage":
                    {
                        WebPanelDesignerSettings wpSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = wpSettings.ErrorNoneRowsSelected;
                        return true;
                    }
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        WebPanelDesignerSettings wpSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = wpSettings.ErrorMoreThanOneRowSelected;
                        return true;
                    }
                case "RowSelectionScope":
                    {
                        WebPanelDesignerSettings wpSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = wpSettings.RowSelectionScope;
                        return true;
                    }
                // Decided by the node's position rather than the bag: actions in grid columns
                // disable by default, and all others hide.
                case "DisableType":
                    if (Parent is GridColumnsNode)
                    {
                        value = DisableTypeEnum.Disable;
                        return true;
                    }
                    else
                    {
                        value = DisableTypeEnum.Hide;
                        return true;
                    }
                // The thrown message is formatted with the property name and this node's Path so
                // the offending node can be found.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
		}

        /// <summary>
        /// Decides whether the designer shows a property. theActionsNode is the ActionsNode one or
        /// two levels up, when there is one. Its AlwaysRendersTooltips and AlwaysRendersImages
        /// flags override the per-type rules for Tooltip and Image.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
            ActionsNode theActionsNode = (this.Parent is ActionsNode)
                                       ? (ActionsNode)this.Parent
                                       : ((this.Parent.Parent is ActionsNode) ? (ActionsNode)this.Parent.Parent : null);

			switch (propertyName)
			{
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "Tooltip":
                    if (theActionsNode != null && theActionsNode.AlwaysRendersTooltips)
                        return true;

                    return !(this.Parent is ComboNode);
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Image":
                    if (theActionsNode != null && theActionsNode.AlwaysRendersImages)
                        return true;

                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                // This property is never shown in ColumnsNode or ComboNode parents. Elsewhere it
                // is shown as soon as a Condition object exists, even when its Data is empty.
                case "DisableType":
                    if (this.Parent is ColumnsNode || this.Parent is ComboNode)
                        return false;

                    return !object.ReferenceEquals(propertyBag.GetPropertyValue<ConditionType>("Condition"), null);
                // All checks must pass: the action is an Image, DisableType is Disable, and the
                // condition has non-empty Data. These are the same checks IsValid applies.
                case "DisableImage":
                    {
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                            return false;
                        if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                            return false;
                        ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
                        if (object.ReferenceEquals(condition, null))
                            return false;
                        return !string.IsNullOrEmpty(condition.Data);
                    }
                case "ConfirmMessage":
                    return (propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.Off);
#region Multirow
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                // Shown only for Multiple selection on a form whose root WebFormNode reports
                // HasSmoothUX. The root is cast with as, so it is expected to be a WebFormNode.
                case "RowSelectionScope":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Multiple)
                        return false;
                    return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                // Shown for both Single and Multiple, because both branches of the main event body
                // emit this message.
                case "ErrorNoSelectLineMessage":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
                        return false;
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                // Only the Single branch checks for more than one selected row.
                case "ErrorSelectMoreThanOneLineMessage":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Single)
                        return false;
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
#endregion

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            }
		}

        /// <summary>
        /// Validates a proposed value against the rest of the bag. Only three properties are
        /// handled, and any other name throws.
        /// </summary>
        public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // For an Image action the image is mandatory. For other types any value, null
                // included, is accepted.
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return (value != null);
                    else
                        return true;
                // The disabled image is mandatory only when it would actually be displayed, using
                // the same rule as its visibility.
                case "DisableImage":
                    {
                        ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                            && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                            && !object.ReferenceEquals(condition, null)
                            && !string.IsNullOrEmpty(condition.Data))
                            return (value != null);
                        else
                            return true;
                    }
                // For example, a Text action set to Disable is valid only while Condition is null.
                // With a condition present the combination is rejected, and Hide must be used
                // instead.
                case "DisableType":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
                        return object.ReferenceEquals(propertyBag.GetPropertyValue<ConditionType>("Condition"), null);
                    else
                        return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }
        #endregion


        #region IMethodsGenerator Members
        /// <summary>
        /// This implementation always returns false. When the property is true, Initialize returns
        /// nothing and HideAction removes the entry from the parent combo instead of hiding a
        /// control.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// These two members return a fixed null and a fixed false for every method definition.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Declares at most one variable, always under VariableInternalId. A ComboNode parent gets
		/// none. A Text action gets a VARCHAR variable to hold its caption. A non-Text action gets
		/// a BITMAP variable only when it is an Image in grid columns or sits under a
		/// LayoutContentNode. Every other case gets nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			if (this.Parent is ComboNode)
				yield break;

			if (Type == ActionTypeEnum.Text)
			{
				Variable varCaption = new Variable(variablesPart);
				varCaption.Type = eDBType.VARCHAR;
				yield return new FormVariable(varCaption, VariableInternalId);
				yield break;
			}

			// Text actions under a LayoutContentNode already returned above, so this branch only
			// adds bitmaps for non-Text types.
			if ((Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
			{
				Variable varImage = new Variable(variablesPart);
				varImage.Type = eDBType.BITMAP;
				yield return new FormVariable(varImage, VariableInternalId);
			}
		}

		#endregion

		#endregion

        #region Code Generation

        #region Method Generators

        /// <summary>
        /// Produces the control-click body only for Image or Text actions placed directly under a
        /// LayoutContentNode. GenerateMainMethodForAction returns null in exactly that case, so
        /// only one of the two handlers carries the body.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;

            if (Parent is ComboNode)
                return null;

            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                return null;

            if (Parent is LayoutContentNode && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
                return GenerateMainMethodContentForAction();

            return null;
        }

        /// <summary>
        /// Emits a loop over the ancestor grid's lines that calls the user subroutine for the line
        /// whose selected keys equal the stored key variables. It returns null unless
        /// NeedSetRowPositionSubrutine holds. Each grid type takes its keys from a different
        /// collection.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (!NeedSetRowPositionSubrutine)
                return null;

            BaseGridNode parentGridOfAction = GetParent<BaseGridNode>();
            StringBuilder sbSetRowPositionCodeContent = new StringBuilder();
            sbSetRowPositionCodeContent.AppendFormat("For Each line in {0}", GetParent<BaseGridNode>().GetControlNameFromId("Grid"));

            switch (parentGridOfAction.GridType)
            {
                // For a base-table grid, each selected key attribute is compared with its key
                // variable. For example, keys A and B with variables KA and KB produce "If A = &KA
                // and B = &KB".
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    List<string> gridKeyVariableAssignmentListWBT = new List<string>();
                    foreach (IGridAttributeNode gridKey in parentGridOfAction.GridAttributes)
                    {
                        if (((IGridItem)gridKey).IsSelectedKey())
                        {
                            gridKeyVariableAssignmentListWBT.Add(string.Format("{0} = &{1}", ((KBObjectReference)gridKey.Attribute).GetName(FormDesignerPart.Model), gridKey.GridKeyVariableName));
                        }
                    }
                    sbSetRowPositionCodeContent.Append("\r\n\tIf ");
                    sbSetRowPositionCodeContent.Append(string.Join(" and ", gridKeyVariableAssignmentListWBT.ToArray()));
                    sbSetRowPositionCodeContent.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    // "Exit" goes on its own line after the Do call, so the loop ends after the
                    // first match. Only the base-table variant emits Exit.
                    sbSetRowPositionCodeContent.Append("\r\n\t\tExit");
                    sbSetRowPositionCodeContent.Append("\r\n\tEndIf");
                    sbSetRowPositionCodeContent.Append("\r\nEndFor");
                    break;
                // For an SDT grid, each selected field of the current SDT item is compared with
                // its key variable, as in &Sdt.CurrentItem.Field= &Key.
                case BaseGridNode.GridType_Enum.SDTGrid:
                    List<string> gridKeyVariableAssignmentListSDT = new List<string>();
                    foreach (SDTVariableNode gridKeySDT in parentGridOfAction.GridSDTVariables)
                    {
                        if (gridKeySDT.SelectedKey)
                        {
                            gridKeyVariableAssignmentListSDT.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", gridKeySDT.GetVariableSDT(), gridKeySDT.Field, gridKeySDT.GridKeyVariableName));
                        }
                    }
                    sbSetRowPositionCodeContent.Append("\r\n\tIf ");
                    sbSetRowPositionCodeContent.Append(string.Join(" and ", gridKeyVariableAssignmentListSDT.ToArray()));
                    sbSetRowPositionCodeContent.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sbSetRowPositionCodeContent.Append("\r\n\tEndIf");
                    sbSetRowPositionCodeContent.Append("\r\nEndFor");
                    break;
                // Every other grid type compares each selected grid variable, by its effective
                // name, with its key variable.
                default:
                    List<string> gridKeyVariableAssignmentListSF = new List<string>();
                    foreach (IGridVariableNode gridKeySF in parentGridOfAction.GridVariables)
                    {
                        if (((IGridItem)gridKeySF).IsSelectedKey())
                        {
                            gridKeyVariableAssignmentListSF.Add(string.Format("&{0} = &{1}", gridKeySF.GetEffectiveVariableName(), gridKeySF.GridKeyVariableName));
                        }
                    }
                    sbSetRowPositionCodeContent.Append("\r\n\tIf ");
                    sbSetRowPositionCodeContent.Append(string.Join(" and ", gridKeyVariableAssignmentListSF.ToArray()));
                    sbSetRowPositionCodeContent.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sbSetRowPositionCodeContent.Append("\r\n\tEndIf");
                    sbSetRowPositionCodeContent.Append("\r\nEndFor");
                    break;
            }

            return sbSetRowPositionCodeContent.ToString();
        }

        /// <summary>
        /// Returns null unless Confirm is Conditional. Otherwise it returns two commented sample
        /// lines and one active line setting the form's ConfirmationRequired variable to True, so
        /// confirmation is requested by default.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode myWebForm = this.FormDesignerPart.RootElement as WebFormNode;
                string helperCodeFormat = string.Format("//&{0} = True\r\n//&{1} = \".........\"", myWebForm.GetVariableNameFromId("ConfirmationRequired"), myWebForm.GetVariableNameFromId("ConfirmMessage"));
                helperCodeFormat += string.Format("\r\n&{0} = True", myWebForm.GetVariableNameFromId("ConfirmationRequired"));
                return helperCodeFormat;
            }
            return null;
        }

        /// <summary>
        /// Builds commented guidance for the user subroutine. It returns an empty string, not null,
        /// when the action is not a grid action or has no effective row selection.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            // This is the same test as IsStandaloneActionRelatedToGridOrFreestyle: the action is
            // in a grid's ActionsNode, directly or through a ComboNode.
            bool isGridAction = (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                || (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);

            if (isGridAction && EffectiveRowSelection() != RowSelectionEnum.None)
            {
                BaseGridNode aBaseGridNode = (Parent is ActionsNode)
                    ? Parent.Parent as BaseGridNode
                    : Parent.Parent.Parent as BaseGridNode;

                // Single selection suggests scanning the grid lines for the one whose ItemSelected
                // variable is true.
                if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    sbHelp.AppendLine("//For Each Line in " + aBaseGridNode.GetControlNameFromId("Grid"));
                    sbHelp.AppendLine("//\tIf &" + aBaseGridNode.GetVariableNameFromId("ItemSelected"));
                    sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                    sbHelp.AppendLine("//\tEndIf");
                    sbHelp.AppendLine("//EndFor");
                }
                else if (!aBaseGridNode.ShouldGenerateNewRowSelection())
                {
                    GenerateDeprecatedUserSubHelperCode(sbHelp, aBaseGridNode);
                }
                else
                {
                    // The newer template loops with the grid's multirow iterator and lists the
                    // per-row selection variables the user may read.
                    sbHelp.AppendLine("//Do " + aBaseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                    sbHelp.AppendLine("//Do " + aBaseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                    sbHelp.AppendLine("//Do While &" + aBaseGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
                    sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                    PutSelectedHelpItemsInLine(sbHelp, aBaseGridNode, 3);
                    sbHelp.AppendLine();
                    sbHelp.AppendLine("//\tDo " + aBaseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                    sbHelp.Append("//EndDo");
                }
            }
            return sbHelp.ToString();
        }

        /// <summary>
        /// Appends the row-selection variable names of the grid items that generate one, at most
        /// maxVariablesPerLine per commented line. For example, with 3 per line and five variables
        /// a–e, this gives "////\t\t&amp;a, &amp;b, &amp;c", then a line break, then
        /// "////\t\t&amp;d, &amp;e" and a final line break.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode parentGridOfAction, int maxVariablesPerLine)
        {
            int varCount = 0;
            foreach (IGridItem gridItem in parentGridOfAction.GridItems)
            {
                if (!gridItem.GenerateRowSelectionVariable)
                    continue;

                ++varCount;
                if (varCount == 1)
                    sbHelp.Append("////\t\t&" + gridItem.GridRowSelectionVariableName);
                else
                    sbHelp.Append(", &" + gridItem.GridRowSelectionVariableName);

                if (varCount == maxVariablesPerLine)
                {
                    varCount = 0;
                    sbHelp.AppendLine();
                }
            }
            // Ends a partly filled last line. When the count is an exact multiple, the reset
            // inside the loop already added the line break.
            if (varCount != 0)
                sbHelp.AppendLine();
        }

        /// <summary>
        /// Writes the older commented iterator template. Each line after the first starts with \r\n
        /// and there is no trailing line break, unlike the AppendLine-based template.
        /// </summary>
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            sbHelp.AppendFormat("// Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
            sbHelp.AppendFormat("\r\n// Do {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
            sbHelp.AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
            sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            sbHelp.AppendFormat("\r\n//\t\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
            sbHelp.Append("\r\n// EndDo");
        }

        /// <summary>
        /// Produces the body of the named event. The checks are ordered so that Enter events, combo
        /// entries, layout Image/Text actions (handled by ClickEvent) and actions whose ActionsNode
        /// handles invocation all get null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (EventType == EventTypeEnum.Enter)
                return null;

            if (Parent is ComboNode)
                return null;

            if (Parent is LayoutContentNode && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
                return null;

            if (Parent is ActionsNode && ((ActionsNode)Parent).HandlesActionInvocation)
                return null;

            return GenerateMainMethodContentForAction();
        }
        #endregion

        #region Code Generators

        /// <summary>
        /// Emits code that clears IsSelected on stored selected items. With "AllSelectedRows" every
        /// item in AllSelectedItems is cleared. Otherwise an item is cleared only when it matches a
        /// grid line, and Exit stops the line scan after the first match.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Fills the grid's SelectedItems collection before the multirow iteration.
        /// "AllSelectedRows" copies AllSelectedItems whole. Any other scope starts from an empty
        /// collection and adds only the stored items that match a grid line, each item at most once
        /// because of Exit.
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
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), (string)baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + ".Add(&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ")");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Builds the action's event body in two stages. The first stage is the core call of the
        /// user subroutine, shaped by grid placement, row selection and confirmation. When security
        /// or a condition applies, the second stage wraps that core in an If guard. Both event
        /// implementers return this text.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            WebFormNode myWebForm = this.FormDesignerPart.RootElement as WebFormNode;

            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode parentGridOfAction = GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum grdType = parentGridOfAction.GridType;
                // Grids without a base table, or with the default grid type, get a Reload = False
                // assignment before each early exit. The generated code uses it so those paths
                // leave the grid's Reload flag false.
                bool reloadGrid = grdType == BaseGridNode.GridType_Enum.WithoutBaseTable || grdType == default(BaseGridNode.GridType_Enum);

                // With no row selection, the grid action either calls the user subroutine directly
                // or runs the confirmation flow.
                if (EffectiveRowSelection() == RowSelectionEnum.None)
                {
                    if (Confirm != ConfirmTypeEnum.Conditional)
                    {
                        sb.AppendFormat("Do {0}", GetEventNameFromId("UserSub"));
                    }
                    else
                    {
                        // Confirmation flow: set the message expression and call the
                        // RequiredConfirm subroutine. If it leaves ConfirmationRequired true,
                        // store the user subroutine's name in ConfirmationSubId and show the
                        // TableConditionalConfirm control. Otherwise call the user subroutine at
                        // once.
                        sb.AppendFormat("\r\n\t&{0} = {1}", myWebForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", myWebForm.GetVariableNameFromId("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", myWebForm.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
                        if (reloadGrid)
                            sb.AppendFormat("\r\n\t\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                        if (NeedSetRowPositionSubrutine)
                            parentGridOfAction.SetSelectedKeysSource(sb);
                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", myWebForm.GetControlNameFromId("TableConditionalConfirm"));
                        sb.Append("\r\n\tElse");
                        sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
                        sb.Append("\r\n\tEndIf");
                    }
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Multiple)
                {
                    // Only grids on the newer row-selection mechanism first narrow SelectedItems
                    // according to RowSelectionScope.
                    if (parentGridOfAction.ShouldGenerateNewRowSelection())
                        AppendMainMethodMultipleSelectionScopeCode(sb, parentGridOfAction, RowSelectionScope);

                    // The iterator is reset and advanced once to test for an empty selection. If
                    // nothing is selected, the no-selection message is shown.
                    sb.AppendFormat("Do {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                    sb.AppendFormat("\r\nDo {0}", parentGridOfAction.GetEventNameFromId("GetNextMultirowItem"));
                    sb.AppendFormat("\r\nIf &{0} = False", parentGridOfAction.GetVariableNameFromId("MultiRowHasNext"));
                    if (reloadGrid)
                        sb.AppendFormat("\r\n\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                    sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                    sb.Append("\r\nElse");

                    if (Confirm != ConfirmTypeEnum.Conditional)
                    {
                        // The iterator is rewound because the emptiness check above already
                        // advanced it, so the user subroutine starts from the first selected item.
                        sb.AppendFormat("\r\n\tDo {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                        sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("UserSub"));
                    }
                    else
                    {
                        sb.AppendFormat("\r\n\t&{0} = {1}", myWebForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("RequiredConfirm"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", myWebForm.GetVariableNameFromId("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", myWebForm.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
                        if (reloadGrid)
                            sb.AppendFormat("\r\n\t\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                        if (NeedSetRowPositionSubrutine)
                            parentGridOfAction.SetSelectedKeysSource(sb);
                        sb.AppendFormat("\r\n\t\t{0}.Visible=True", myWebForm.GetControlNameFromId("TableConditionalConfirm"));
                        sb.Append("\r\n\tElse");
                        sb.AppendFormat("\r\n\t\tDo {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                        sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
                        sb.Append("\r\n\tEndIf");
                    }
                    sb.Append("\r\nEndIf");
                }
                else if (EffectiveRowSelection() == RowSelectionEnum.Single)
                {
                    if (parentGridOfAction.ShouldGenerateNewRowSelection())
                    {
                        // The newer mechanism counts lines whose ItemSelected is true into
                        // SelectedRows. It then emits "If count = 0", the message, "Else", and "If
                        // count > 1" with its message.
                        sb.AppendLine("&" + parentGridOfAction.GetVariableNameFromId("SelectedRows") + " = 0");
                        sb.AppendLine("For Each Line in " + parentGridOfAction.GetControlNameFromId("Grid"));
                        sb.AppendLine("If &" + parentGridOfAction.GetVariableNameFromId("ItemSelected"));
                        sb.AppendLine("&" + parentGridOfAction.GetVariableNameFromId("SelectedRows") + "+=1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                        sb.AppendLine("If &" + parentGridOfAction.GetVariableNameFromId("SelectedRows") + " = 0");
                        sb.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
                        sb.AppendLine("Else");
                        sb.AppendLine("If &" + parentGridOfAction.GetVariableNameFromId("SelectedRows") + " > 1");
                        sb.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
                    }
                    else
                    {
                        // The older mechanism advances the iterator twice. No first item means
                        // nothing is selected, and a second item means more than one is selected.
                        sb.AppendFormat("\r\nDo {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                        sb.AppendFormat("\r\nDo {0}", parentGridOfAction.GetEventNameFromId("GetNextMultirowItem"));
                        sb.AppendFormat("\r\nIf &{0} = False", parentGridOfAction.GetVariableNameFromId("MultiRowHasNext"));
                        if (reloadGrid)
                            sb.AppendFormat("\r\n\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                        sb.AppendFormat("\r\n\tmsg(\"{0}\")", ErrorNoSelectLineMessage);
                        sb.Append("\r\nElse");
                        sb.AppendFormat("\r\n\tDo {0}", parentGridOfAction.GetEventNameFromId("GetNextMultirowItem"));
                        sb.AppendFormat("\r\n\tIf &{0} = True", parentGridOfAction.GetVariableNameFromId("MultiRowHasNext"));
                        if (reloadGrid)
                            sb.AppendFormat("\r\n\t\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                        sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", ErrorSelectMoreThanOneLineMessage);
                    }

                    sb.Append("\r\n\tElse");
                    if (Confirm != ConfirmTypeEnum.Conditional)
                    {
                        // Only the older mechanism needs the iterator rewound before the user
                        // subroutine, because its checks advanced it.
                        if (!parentGridOfAction.ShouldGenerateNewRowSelection())
                            sb.AppendFormat("\r\n\t\tDo {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                        sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("UserSub"));
                    }
                    else
                    {
                        sb.AppendFormat("\r\n\t\t&{0} = {1}", myWebForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                        sb.AppendFormat("\r\n\t\tDo {0}", GetEventNameFromId("RequiredConfirm"));
                        sb.AppendFormat("\r\n\t\tIf &{0} = True", myWebForm.GetVariableNameFromId("ConfirmationRequired"));
                        sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", myWebForm.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
                        if (reloadGrid)
                            sb.AppendFormat("\r\n\t\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                        if (NeedSetRowPositionSubrutine)
                            parentGridOfAction.SetSelectedKeysSource(sb);
                        sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", myWebForm.GetControlNameFromId("TableConditionalConfirm"));
                        sb.Append("\r\n\t\tElse");
                        if (!parentGridOfAction.ShouldGenerateNewRowSelection())
                            sb.AppendFormat("\r\n\t\t\tDo {0}", parentGridOfAction.GetEventNameFromId("ResetMultirowIterator"));
                        sb.AppendFormat("\r\n\t\t\tDo {0}", GetEventNameFromId("UserSub"));
                        sb.Append("\r\n\t\tEndIf");
                    }
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndIf");
                }
            }
            else if (Confirm != ConfirmTypeEnum.Conditional)
            {
                sb.AppendFormat("Do {0}", GetEventNameFromId("UserSub"));
            }
            else
            {
                sb.AppendFormat("&{0} = {1}", myWebForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("RequiredConfirm"));
                sb.AppendFormat("\r\nIf &{0} = True", myWebForm.GetVariableNameFromId("ConfirmationRequired"));
                sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", myWebForm.GetVariableNameFromId("ConfirmationSubId"), GetEventNameFromId("UserSub"));
                // For actions in grid columns, the confirmation branch also applies the Reload
                // rule. When a row-position subroutine is needed, it lets the grid record the
                // clicked row's keys.
                if (InsideGridColumnsNode)
                {
                    BaseGridNode parentGridOfAction = GetParent<BaseGridNode>();
                    BaseGridNode.GridType_Enum grdType = parentGridOfAction.GridType;
                    if (grdType == BaseGridNode.GridType_Enum.WithoutBaseTable || grdType == default(BaseGridNode.GridType_Enum))
                        sb.AppendFormat("\r\n\t&{0} = False", parentGridOfAction.GetVariableNameFromId("Reload"));
                    if (NeedSetRowPositionSubrutine)
                        parentGridOfAction.SetSelectedKeysSource(sb);
                }
                sb.AppendFormat("\r\n\t{0}.Visible=True", myWebForm.GetControlNameFromId("TableConditionalConfirm"));
                sb.Append("\r\nElse");
                sb.AppendFormat("\r\n\tDo {0}", GetEventNameFromId("UserSub"));
                sb.Append("\r\nEndIf");
            }

            // A condition counts only when its Data is non-empty. Without security and without a
            // condition, the core text is returned unwrapped.
            bool hasCondition = !object.ReferenceEquals(Condition, null) && !string.IsNullOrEmpty(Condition.Data);
            if (!HasSecurityEnabled && !hasCondition)
                return sb.ToString();

            StringBuilder sbResult = new StringBuilder();
            List<string> lstAnds = new List<string>();
            // The generated code rebuilds the activity list, loads this action's single item, and
            // asks for authorization. Item(1) is checked because the list was just reset with
            // new() and holds only this item.
            if (HasSecurityEnabled)
            {
                sbResult.AppendLine("&" + myWebForm.GetVariableNameFromId("ActivityList") + " = new()");
                sbResult.AppendLine(this.GenerateSecuritySDTLoadCode(""));
                sbResult.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + myWebForm.GetVariableNameFromId("ActivityList") + ")");
                lstAnds.Add("&" + myWebForm.GetVariableNameFromId("ActivityList") + ".Item(1).IsAuthorized");
            }
            if (hasCondition)
            {
                lstAnds.Add("(" + Condition.Data + ")");
            }
            // The guards are joined with "and". For example, with security and a condition X this
            // gives "If &List.Item(1).IsAuthorized and (X)", where List stands for the form's
            // activity list variable.
            sbResult.AppendLine("If " + string.Join(" and ", lstAnds));
            sbResult.AppendLine(sb.ToString());
            sbResult.AppendLine();
            sbResult.AppendLine("EndIf");
            return sbResult.ToString();
        }

        #endregion

        #endregion

        /// <summary>
        /// Writes initialization for an image control from the Image reference's name. With a
        /// condition, the true branch loads the image, sets Visible or Enabled to True and applies
        /// the tooltip. The false branch loads DisableImage when one is set, sets the flag to False
        /// and blanks the tooltip.
        /// </summary>
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            string caption = this.Image.GetName(FormDesignerPart.Model);
            // Hide maps to the Visible property, and any other DisableType maps to Enabled.
            string visibleOrEnabled = DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";
            if (!Object.ReferenceEquals(this.Condition, null) && !String.IsNullOrEmpty(this.Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", this.Condition.Data, tabs);
                sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, caption, tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs, visibleOrEnabled);
                if (!String.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, this.Tooltip, tabs);
                }
                sb.AppendFormat("\r\n{0}Else", tabs);
                if (this.DisableImage != null)
                {
                    sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, this.DisableImage.GetName(FormDesignerPart.Model), tabs);
                }
                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs, visibleOrEnabled);
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                // Without a condition the image is always loaded. The tooltip line is emitted only
                // when Tooltip is non-empty.
                sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ControlName, caption, tabs);
                if (!String.IsNullOrEmpty(this.Tooltip))
                {
                    sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, this.Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// Button initialization has no image or text to set. It only toggles Visible or Enabled
        /// under the condition, and otherwise applies the tooltip.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            string visibleOrEnabled = DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";
            if (!object.ReferenceEquals(Condition, null) && !string.IsNullOrEmpty(Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.Data, tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", ControlName, tabs, visibleOrEnabled);
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", ControlName, Tooltip, tabs);
                }
                sb.AppendFormat("\r\n{0}Else", tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", ControlName, tabs, visibleOrEnabled);
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", ControlName, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else if (!string.IsNullOrEmpty(Tooltip))
            {
                sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", ControlName, Tooltip, tabs);
            }
        }

        /// <summary>
        /// Text actions are rendered through their variable. The true branch assigns the Caption
        /// text and enables or shows it. The false branch assigns !"" so no link text remains, and
        /// also turns the flag off and blanks the tooltip.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            var actionVariableName = GetVariableNameFromId(VariableInternalId);
            string visibleOrEnabled = DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled";
            if (!object.ReferenceEquals(Condition, null) && !string.IsNullOrEmpty(Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.Data, tabs);
                sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", actionVariableName, Caption, tabs);
                sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", actionVariableName, tabs, visibleOrEnabled);
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", actionVariableName, Tooltip, tabs);
                }
                sb.AppendFormat("\r\n{0}Else", tabs);
                sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", actionVariableName, tabs);
                sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", actionVariableName, tabs, visibleOrEnabled);
                sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", actionVariableName, tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", actionVariableName, Caption, tabs);
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", actionVariableName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// Returns initialization code for one event, or an empty string when this event should not
        /// carry it. Forms with smooth UX initialize in Refresh, and other forms in Start. Load
        /// passes this first test for both. Actions inside grid columns or freestyle sections
        /// initialize only in Load, and combo actions never do.
        /// </summary>
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            bool isLinkOrButton = ((WebFormNode)(FormDesignerPart.RootElement)).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            if (((event_type == Event_Type.Refresh) && (!isLinkOrButton)) || (event_type == Event_Type.Start) && (isLinkOrButton))
                return string.Empty;

            if (IsComboAction || (IsInitializedInLoadEvent() && event_type != Event_Type.Load))
                return string.Empty;

            //This is there to skip the initialization when there are Link/Buttons inside ActionGroups.
            if (this.Parent is ActionsNode && ((ActionsNode)(this.Parent)).HandlesActionInitialization)
                return string.Empty;

            GenerateActionInitializationCode(tabs, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Dispatches on Type. The default enum value is treated as a button, and any type other
        /// than Image, Text or the default emits nothing.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Type == ActionTypeEnum.Image)
                GenerateImageActionInitializationCode(tabs, sb);
            else if (Type == ActionTypeEnum.Text)
                GenerateTextActionInitializationCode(tabs, sb);
            else if (Type == default(ActionTypeEnum))
                GenerateButtonActionInitializationCode(tabs, sb);
        }

        /// <summary>
        /// Always emits a Visible = True line for the control, prefixed by a line break, a tab and
        /// the given indentation.
        /// </summary>
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.AppendLine(string.Format("\r\n\t{1}{0}.Visible = True", ControlName, tabs));
        }

        /// <summary>
        /// A combo entry cannot be hidden as a control, so it is removed from the parent combo
        /// variable by its InternalName. Any other action has its control set to Visible = False.
        /// </summary>
        public void HideAction(string tabs, StringBuilder sb)
        {
            if (this.IsComboAction)
            {
                ComboNode parentCombo = Parent as ComboNode;
                sb.AppendLine($"&{parentCombo.GetVariableNameFromId("Combo")}.RemoveItem(\"{InternalName}\")");
            }
            else
                sb.AppendLine(string.Format("\r\n{1}{0}.Visible = False", ControlName, tabs));
        }

        #region Properties
        /// <summary>
        /// True when any ancestor is a grid-columns node or a freestyle section. Such actions are
        /// initialized only in Load and may need the row-position subroutine.
        /// </summary>
        private bool IsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Matches a grid's ActionsNode reached directly or through a ComboNode. Every other
        /// placement returns false, which forces EffectiveRowSelection to None.
        /// </summary>
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    return true;
                if (Parent is ComboNode && Parent.Parent is ActionsNode)
                    return Parent.Parent.Parent is BaseGridNode;
                return false;
            }
        }

        /// <summary>
        /// A row-position subroutine is needed only when confirmation is Conditional, the action
        /// lives in grid columns or a freestyle section, and the ancestor grid is not nested.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine
        {
           get { return (Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !GetParent<BaseGridNode>().IsNestedGrid); }
        }

        /// <summary>
        /// Looks only one and two levels up, so an ActionsNode deeper in the tree does not count.
        /// </summary>
        private bool InsideActionsNode
        {
            get { return Parent is ActionsNode || Parent.Parent is ActionsNode; }
        }

        /// <summary>
        /// Like InsideActionsNode, this checks only the parent and the grandparent.
        /// </summary>
        private bool InsideGridColumnsNode
        {
            get { return Parent is GridColumnsNode || Parent.Parent is GridColumnsNode; }
        }

        /// <summary>
        /// Returns true if any security property of the action is configured
        /// </summary>
        protected bool HasSecurityEnabled
        {
            get { return !(string.IsNullOrEmpty(ActivityName)) || !(string.IsNullOrEmpty(TransactionName)) || !(string.IsNullOrEmpty(EntityName)); }
        }

        /// <summary>
        /// Returns the load statement with Act Object and Activity List added in the SDT
        /// </summary>
        /// <param name="tabs">indentation prefix</param>
        internal string GenerateSecuritySDTLoadCode(string tabs)
        {
            // Each emitted line starts with \r\n plus the tabs prefix. The lines create a new
            // activity item, fill its entity, transaction, user activity, program name and
            // standard activity type, and add it to the form's ActivityList. The method returns
            // null when security is off.
            if (HasSecurityEnabled)
            {
                WebFormNode myWebForm = FormDesignerPart.RootElement as WebFormNode;
                StringBuilder sb = new StringBuilder();
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")} = new SELDAZOActivityList.SELDAZOActivityListItem()");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")}.Activity.EntityName = !\"{EntityName}\"");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")}.Activity.TransactionName = !\"{TransactionName}\"");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")}.Activity.UserActivityType = !\"{ActivityName}\"");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")}.Activity.PgmName = &Pgmname");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityListItem")}.Activity.StandardActivityType = SELDAZOStandardActivityType.{StandardActivityType}");
                sb.Append($"\r\n{tabs}&{myWebForm.GetVariableNameFromId("ActivityList")}.Add(&{myWebForm.GetVariableNameFromId("ActivityListItem")})");
                return sb.ToString();
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Emits permission code for the form-level list. loadSDT adds this action's item, and
        /// checkPermission hides the control when the item at beforeIndex is not authorized. For
        /// example, beforeIndex 3 checks Item(3) and returns afterIndex 4, because exactly one item
        /// was added. Without security, the base implementation decides.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            StringBuilder builder;
            StringBuilder builder2;
            if (this.HasSecurityEnabled)
            {
                builder = new StringBuilder();
                builder.Append(this.GenerateSecuritySDTLoadCode(tabs));
                loadSDT = builder.ToString();
                builder2 = new StringBuilder();
                builder2.AppendFormat("\r\n{2}If not &{0}.Item({1}).IsAuthorized", (FormDesignerPart.RootElement as WebFormNode).GetVariableNameFromId("ActivityList"), beforeIndex, tabs);
                builder2.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
                builder2.AppendFormat("\r\n{0}EndIf", tabs);
                checkPermission = builder2.ToString();
                afterIndex = beforeIndex + 1;
                return true;
            }
            return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
        }
	}
}

/*
 * Models an action node of a web panel designer and produces the event-language source that
 * implements it. Every setting lives in a property bag that is reached through typed properties.
 * The resolver methods work out each property's default, whether it is shown and whether a value
 * is valid. They do this mostly from the action Type and from the kind of parent node: grid
 * columns, an actions bar, a combo or layout content. The Event and ClickEvent generators share
 * GenerateMainMethodContentForAction, which adds row-selection checks, an optional conditional
 * confirmation, and a security and Condition guard around the call to the user sub. Through
 * IInitialize, the action is also initialized in the Start, Refresh or Load event, where it is
 * shown, hidden, enabled or filled according to Condition and DisableType.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Text.RegularExpressions;
    using Jalnora.Genexus.Common;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common.Parts;
    using LanviRa.Resources;

    [MethodDef("UserSub", MethodType_Enum.WithDoBlock, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.WithDoBlock, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Control, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region Constructors

        /// <summary>
        /// Hands the parent node and form designer part to NoSkipAction. The properties below read
        /// and write their values only through GetPropertyValue and SetPropertyValue, not through
        /// backing fields.
        /// </summary>
        protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Text caption for non-image actions. IsVisibleProperty hides it when Type is Image. Its
        /// default, computed in GetDefaultValue, is InternalName with a space inserted at each
        /// lower-to-upper case boundary.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Caption
        {
            get
            {
                return (string)GetPropertyValue<string>("Caption");
            }

            set
            {
                SetPropertyValue("Caption", value);
            }
        }

        /// <summary>
        /// When this is Enter, both GenerateClickEventCode and GenerateMainMethodForAction return
        /// null, so no handler body is produced for the node.
        /// </summary>
        [NodePropertyDefinition]
        public EventTypeEnum EventType
        {
            get
            {
                return (EventTypeEnum)GetPropertyValue<EventTypeEnum>("EventType");
            }
            set
            {
                SetPropertyValue("EventType", value);
            }
        }

        /// <summary>
        /// Defaults to the spaced InternalName for Image actions and to an empty string otherwise.
        /// When it is non-empty, initialization assigns it to TooltipText, and the disabled branch
        /// clears TooltipText again.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Tooltip
        {
            get
            {
                return (string)GetPropertyValue<string>("Tooltip");
            }

            set
            {
                SetPropertyValue("Tooltip", value);
            }
        }


        /// <summary>
        /// Shown only for Image actions. Its default follows the same rule as Tooltip: the spaced
        /// InternalName for images, otherwise empty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]        
        public string AlternateText
        {
            get
            {
                return (string)GetPropertyValue<string>("AlternateText");
            }

            set
            {
                SetPropertyValue("AlternateText", value);
            }
        }

        /// <summary>
        /// Guard expression kept in Data. A null Condition and an empty Data are treated alike
        /// everywhere below. When Data is non-empty, initialization code wraps visibility or
        /// enablement in If (Data), and the main method runs the user sub only when it holds.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(null)]
        public ConditionType Condition
        {
            get
            {
                return (ConditionType)GetPropertyValue<ConditionType>("Condition");
            }
            set
            {
                SetPropertyValue("Condition", value);
            }
        }


        /// <summary>
        /// Decides whether a false Condition sets the control's Visible or its Enabled to False in
        /// the generated initialization. The default is Disable inside grid columns and Hide
        /// everywhere else.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
        [BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeValidResolver("Type:Condition")]
        public DisableTypeEnum DisableType
        {
            get
            {
                return (DisableTypeEnum)GetPropertyValue<DisableTypeEnum>("DisableType");
            }
            set
            {
                SetPropertyValue("DisableType", value);
            }
        }

        /// <summary>
        /// One of the three security fields. A non-empty EntityName, TransactionName or
        /// ActivityName turns HasSecurityEnabled on, and that adds the activity-list authorization
        /// code.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Security")]
        public string EntityName
        {
            get
            {
                return (string)GetPropertyValue<string>("EntityName");
            }
            set
            {
                SetPropertyValue("EntityName", value);
            }
        }

        /// <summary>
        /// Its default is the current EntityName from the same property bag. It is written as
        /// Activity.TransactionName in the security load code.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        [Category("Security")]
        public string TransactionName
        {
            get
            {
                return (string)GetPropertyValue<string>("TransactionName");
            }
            set
            {
                SetPropertyValue("TransactionName", value);
            }
        }


        /// <summary>
        /// Restricted to the six listed names. The value is appended as it stands after
        /// SELDAZOStandardActivityType., so Delete yields SELDAZOStandardActivityType.Delete in
        /// GenerateSecuritySDTLoadCode.
        /// </summary>
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        [DefaultValue("None")]
        [Category("Security")]
        public string StandardActivityType
        {
            get
            {
                return (string)GetPropertyValue<string>("StandardActivityType");
            }
            set
            {
                SetPropertyValue("StandardActivityType", value);
            }

        }

        /// <summary>
        /// Written into Activity.UserActivityType of the generated activity item. Any non-empty
        /// value enables security code on its own.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Security")]
        [DefaultValue("")]
        [Description("User Activity")]
        public string ActivityName
        {
            get
            {
                return (string)GetPropertyValue<string>("ActivityName");
            }
            set
            {
                SetPropertyValue("ActivityName", value);
            }
        }

        /// <summary>
        /// IsValid requires this image when Type is Image. It is visible for Image actions, or
        /// always when the parent actions node renders images.
        /// GenerateImageActionInitializationCode emits its model name in FromImage.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("Type")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference Image
        {
            get { return (KBObjectReference)GetPropertyValue<KBObjectReference>("Image"); }
            set { SetPropertyValue("Image", value); }
        }

        /// <summary>
        /// Matters only for an Image action with DisableType Disable and a non-empty Condition. It
        /// is then required, and it replaces the image in the Else branch of the initialization
        /// code.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DisableImage
        {
            get { return (KBObjectReference)GetPropertyValue<KBObjectReference>("DisableImage"); }
            set { SetPropertyValue("DisableImage", value); }
        }

        /// <summary>
        /// Conditional makes every generated handler run the RequiredConfirm sub before the user
        /// sub, and possibly show the confirmation table instead. DoNotAsk hides ConfirmMessage in
        /// the designer.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get
            {
                return (ConfirmTypeEnum)GetPropertyValue<ConfirmTypeEnum>("Confirm");
            }
            set
            {
                SetPropertyValue("Confirm", value);
            }
        }

        /// <summary>
        /// Placed unquoted on the right side of an assignment to the form's ConfirmMessage
        /// variable, so it is an expression in the generated language rather than literal text. The
        /// default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Confirm")]
        [Category("Confirm")]
        [Description("Confirm Message Expression")]
        public string ConfirmMessage
        {
            get
            {
                return (string)GetPropertyValue<string>("ConfirmMessage");
            }
            set
            {
                SetPropertyValue("ConfirmMessage", value);
            }
        }


        /// <summary>
        /// Only takes effect for actions attached to a grid's actions node; see
        /// EffectiveRowSelection. Elsewhere it is also hidden in the designer.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public RowSelectionEnum RowSelection
        {
            get
            {
                return (RowSelectionEnum)GetPropertyValue<RowSelectionEnum>("RowSelection");
            }
            set
            {
                SetPropertyValue("RowSelection", value);
            }
        }

        /// <summary>
        /// Returns the stored RowSelection only for an action directly under a grid's ActionsNode,
        /// or under a combo inside one. Otherwise it returns None, so a stale RowSelection value
        /// on, for example, a layout action never produces row checks.
        /// </summary>
        public RowSelectionEnum EffectiveRowSelection()
        {
            if (IsStandaloneActionRelatedToGridOrFreestyle)
            {
                return RowSelection;
            }
            else
            {
                return RowSelectionEnum.None;
            }
        }

        /// <summary>
        /// AllSelectedRows copies every selected item. Any other value keeps only items that match
        /// a grid line (see the scope helpers). Visible only for Multiple selection on a smooth-UX
        /// form, and the default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("RowSelection")]
        public string RowSelectionScope
        {
            get
            {
                return (string)GetPropertyValue<string>("RowSelectionScope");
            }
            set
            {
                SetPropertyValue("RowSelectionScope", value);
            }
        }

        /// <summary>
        /// Inserted between double quotes in a generated msg call. It is shown when the no-rows
        /// error is emitted, in both the Single and the Multiple selection paths.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorNoSelectLineMessage
        {
            get
            {
                return (string)GetPropertyValue<string>("ErrorNoSelectLineMessage");
            }
            set
            {
                SetPropertyValue("ErrorNoSelectLineMessage", value);
            }
        }

        /// <summary>
        /// Used only for Single selection, in the generated branch that finds more than one
        /// selected row.
        /// </summary>
        [NodePropertyDefinition]
        [Category("MultiRow")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
        [BaseDesignerNodeDefaultValueResolver("RowSelection")]
        public string ErrorSelectMoreThanOneLineMessage
        {
            get
            {
                return (string)GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage");
            }
            set
            {
                SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value);
            }
        }

        #endregion

        #region IPropertyResolver Members

        /// <summary>
        /// Each case sets value and returns true. Any property without a case throws
        /// WebPanelDesignerException, naming the property and the node Path. So a property that
        /// gains a default-value resolver attribute also needs a case here.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                default:
                    {
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                    }
                case "Caption":
                    {
                        // Inserts a space between each lowercase letter and the uppercase letter
                        // after it. For example, DeleteCustomer becomes Delete Customer, while
                        // HTMLExport stays HTMLExport because it never has a lowercase letter
                        // followed by an uppercase one.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                case "DisableType":
                    {
                        // Actions in grid columns default to being disabled, and actions anywhere
                        // else default to being hidden. GetVariables and initialization read this
                        // through the DisableType property.
                        if (Parent is GridColumnsNode)
                        {
                            value = DisableTypeEnum.Disable;
                        }
                        else
                        {
                            value = DisableTypeEnum.Hide;
                        }
                        return true;
                    }

                case "TransactionName":
                    // Read from the passed property bag rather than from the EntityName property,
                    // so the default follows the values in the bag being edited.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "AlternateText":
                    {
                        // Images get the spaced InternalName as their alternate text, and every
                        // other action type gets an empty string. Tooltip below applies the same
                        // rule.
                        if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        else
                            value = string.Empty;
                        return true;
                    }
                case "Tooltip":
                    {
                        if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                        else
                            value = string.Empty;
                        return true;
                    }
                case "RowSelectionScope":
                    {
                        // The multi-row scope and the three message defaults are taken from the
                        // form-wide WebPanelDesignerSettings returned by FormDesignerPart.
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RowSelectionScope;
                        return true;
                    }
                case "ErrorNoSelectLineMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorNoneRowsSelected;
                        return true;
                    }
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorMoreThanOneRowSelected;
                        return true;
                    }
                case "ConfirmMessage":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ConfirmMessage;
                        return true;
                    }
            }
        }

        /// <summary>
        /// Decides designer visibility per property. Most cases depend on Type, on other values in
        /// propertyBag, or on the parent node. An unknown name throws WebPanelDesignerException.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Uses the parent when it is an ActionsNode, otherwise the grandparent when that is
            // one, as for an action inside a combo of an actions bar. In every other case
            // parentActions is null.
            ActionsNode parentActions = (this.Parent is ActionsNode)
                                            ? (ActionsNode)this.Parent
                                            : this.Parent.Parent as ActionsNode;

            switch (propertyName)
            {
                default:
                    {

                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
                    }
                case "Caption":
                    {
                        return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);
                    }

                case "AlternateText":
                    {
                        return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                    }

                case "Tooltip":
                    {
                        // A parent actions node that always renders tooltips overrides the rule
                        // below. Otherwise combo items hide their tooltip.
                        if (parentActions != null && parentActions.AlwaysRendersTooltips)
                            return true;

                        return !(this.Parent is ComboNode);
                    }

                case "DisableType":
                    {
                        // Never offered in columns or combos. Elsewhere it is offered once a
                        // Condition object exists, even one with empty Data.
                        if (Parent is ColumnsNode || Parent is ComboNode)
                            return false;

                        return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
                    }
                case "DisableImage":
                    {
                        // Same test as the DisableImage case of IsValid: the property is visible
                        // exactly when it is required.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
                            propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                            return false;

                        ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
                        return condition != null && !string.IsNullOrEmpty(condition.Data);
                    }

                case "Image":
                    {
                        // The AlwaysRendersImages flag of the actions node shows Image for every
                        // type. Otherwise only Image actions show it.
                        if (parentActions != null && parentActions.AlwaysRendersImages)
                            return true;

                        return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                    }
               
                case "ConfirmMessage":
                    {
                        return (propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.DoNotAsk);
                    }

                case "RowSelection":
                    {
                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    }

                case "RowSelectionScope":
                    {
                        // A scope only makes sense for Multiple selection, and it is offered only
                        // on a smooth-UX form. The root element is cast to WebFormNode before
                        // HasSmoothUX is called.
                        if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                            return false;

                        return (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
                    }

                case "ErrorNoSelectLineMessage":
                    {
                        // Shown for both Single and Multiple, because either can fail when no row
                        // is selected.
                        if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                            return false;

                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    }

                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        // Only Single selection can fail because too many rows are selected, so
                        // the message stays hidden for None and Multiple.
                        if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                            return false;

                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    }
            }
        }
        #endregion

        #region IValidPropertyResolver Members

        /// <summary>
        /// Validates only Image, DisableImage and DisableType. Any other name throws
        /// WebPanelDesignerException with the property name.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                default:
                    {
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                    }
                case "Image":
                    {

                        // An Image action with no image reference is invalid. Every other action
                        // type accepts any value, null included.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        {
                            return (value != null);
                        }

                        return true;
                    }
                case "DisableImage":
                    {
                        // Required only when all three hold: Type is Image, DisableType is Disable
                        // and Condition has non-empty Data. In every other case any value passes.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
                            propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        {
                            return true;
                        }

                        ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
                        if (condition == null || string.IsNullOrEmpty(condition.Data))
                        {
                            return true;
                        }

                        return (value != null);
                    }
                case "DisableType":
                    {
                        // Only a Text action that chooses Disable is checked here. It passes only
                        // when no Condition object exists, because this tests Condition for null
                        // and not for empty Data.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text ||
                            (DisableTypeEnum)value != DisableTypeEnum.Disable)
                        {
                            return true;
                        }

                        ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
                        if (condition != null)
                        {
                            return false;
                        }

                        return true;
                    }
            }
        }

        #endregion

        /// <summary>
        /// False for this node. Initialize skips combo actions, and HideAction removes them from
        /// the combo instead of hiding a control.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// Declares the form variable that backs the action. A combo item gets none. A Text action
        /// gets a VARCHAR that holds its caption. An Image action in grid columns, or any non-Text
        /// action in layout content, gets a BITMAP. A Button elsewhere gets nothing.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            if (this.Parent is ComboNode)
            {
                yield break;
            }

            // Text is tested first, so a Text action in a LayoutContentNode receives a VARCHAR and
            // never reaches the BITMAP branch.
            if (Type == ActionTypeEnum.Text)
            {
                Variable v = new Variable(variablesPart);
                v.Type = eDBType.VARCHAR;
                yield return new FormVariable(v, VariableInternalId);
                yield break;
            }

            if ((Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
            {
                Variable variable = new Variable(variablesPart);

                variable.Type = eDBType.BITMAP;

                yield return new FormVariable(variable, VariableInternalId);
            }
        }
        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Counterpart of GenerateMainMethodForAction. Only Image or Text actions placed in a
        /// LayoutContentNode get a body for the variable's Click event. All other nodes return null
        /// here and are handled by the Event method.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            if (EventType == EventTypeEnum.Enter)
            {
                return null;
            }

            if (this.Parent is ComboNode)
            {
                return null;
            }

            // An actions node that handles action invocation itself suppresses both generated
            // handlers for its children.
            if (this.Parent is ActionsNode)
            {
                if (((ActionsNode)this.Parent).HandlesActionInvocation)
                {
                    return null;
                }
            }

            if (!(this.Parent is LayoutContentNode))
            {
                return null;
            }

            if (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text)
            {
                return GenerateMainMethodContentForAction();
            }

            return null;
        }

        /// <summary>
        /// Emitted only when NeedSetRowPositionSubrutine holds. The sub walks the grid lines and
        /// runs the user sub on the line whose selected-key values equal the saved key variables.
        /// The key expression differs by grid type.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SetRowPosition")]
        public string GenerateSetRowPositionCode()
        {
            if (NeedSetRowPositionSubrutine)
            {
                StringBuilder sb = new StringBuilder();
                var baseGrid = base.GetParent<BaseGridNode>();

                // Attribute-based grid: each selected key compares the attribute name with its key
                // variable. With keys CustomerId and OrderId this gives "If CustomerId = &k1 and
                // OrderId = &k2", where k1 and k2 stand for the GridKeyVariableName values.
                if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendFormat("For Each line in {0}", baseGrid.GetControlNameFromId("Grid"));
                    List<string> conditions = new List<string>();
                    foreach (IGridAttributeNode item in baseGrid.GridAttributes)
                    {
                        if (((IGridItem)item).IsSelectedKey())
                        {
                            conditions.Add(string.Format("{0} = &{1}",
                                        item.Attribute.GetName(FormDesignerPart.Model),
                                        item.GridKeyVariableName
                                        ));
                        }
                    }
                    sb.Append("\r\n\tIf ");
                    sb.Append(string.Join(" and ", conditions.ToArray()));
                    sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sb.AppendLine("Exit");
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndFor");
                }
                else if (baseGrid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // SDT grid: each selected key field is compared through the collection's
                    // CurrentItem, as in &Items.CurrentItem.Id= &key.
                    sb.AppendFormat("For Each line in {0}", baseGrid.GetControlNameFromId("Grid"));
                    List<string> conditions = new List<string>();
                    foreach (SDTVariableNode item in baseGrid.GridSDTVariables)
                    {
                        if (item.SelectedKey)
                        {
                            conditions.Add(string.Format("&{0}.CurrentItem.{1}= &{2}", item.GetVariableSDT(), item.Field, item.GridKeyVariableName));
                        }
                    }
                    sb.Append("\r\n\tIf ");
                    sb.Append(string.Join(" and ", conditions.ToArray()));
                    sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndFor");
                }
                else
                {
                    // Any other grid type compares each selected-key grid variable, using its
                    // effective name, with its key variable.
                    sb.AppendFormat("For Each line in {0}", baseGrid.GetControlNameFromId("Grid"));
                    List<string> conditions = new List<string>();
                    foreach (IGridVariableNode item in baseGrid.GridVariables)
                    {
                        if (((IGridItem)item).IsSelectedKey())
                        {
                            conditions.Add(string.Format("&{0} = &{1}",
                                        item.GetEffectiveVariableName(),
                                        item.GridKeyVariableName
                                        ));
                        }
                    }
                    sb.Append("\r\n\tIf ");
                    sb.Append(string.Join(" and ", conditions.ToArray()));
                    sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sb.Append("\r\n\tEndIf");
                    sb.Append("\r\nEndFor");
                }

                return sb.ToString();
            }
            return null;
        }

        /// <summary>
        /// Produces the RequiredConfirm sub body for Conditional confirmation. It sets
        /// ConfirmationRequired to True, which the main method then tests, and adds a commented
        /// template showing where a message could be set. For other Confirm values it returns null.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (this.Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode root = base.FormDesignerPart.RootElement as WebFormNode;
                // The commented lines set ConfirmationRequired and ConfirmMessage as a guide, and
                // the last line is live code. For example: //&ConfirmationRequired = True,
                // //&ConfirmMessage = ".........", then &ConfirmationRequired = True.
                return string.Format("//&{0} = True\r\n//&{1} = \".........\"", root.GetVariableNameFromId("ConfirmationRequired"), root.GetVariableNameFromId("ConfirmMessage"))
                    + string.Format("\r\n&{0} = True", root.GetVariableNameFromId("ConfirmationRequired"));
            }
            return null;
        }

        /// <summary>
        /// Builds the commented starter text placed in the user sub. It is empty unless the action
        /// belongs to a grid's actions node, directly or through a combo. The text depends on the
        /// effective row selection.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        public string GenerateUserSubHelperCode()
        {

            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGrid = null;

            // Finds the grid the same way IsStandaloneActionRelatedToGridOrFreestyle does, so
            // baseGrid is non-null exactly when EffectiveRowSelection can differ from None.
            if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
            {
                baseGrid = this.Parent.Parent as BaseGridNode;
            }
            else if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode)
            {
                baseGrid = this.Parent.Parent.Parent as BaseGridNode;
            }


            if (baseGrid != null)
            {
                switch (EffectiveRowSelection())
                {
                    case RowSelectionEnum.None:
                        {
                            break;
                        }
                    case RowSelectionEnum.Single:
                        {
                            sbHelp.AppendLine("//For Each Line in " + baseGrid.GetControlNameFromId("Grid"));
                            sbHelp.AppendLine("//\tIf &" + baseGrid.GetVariableNameFromId("ItemSelected"));
                            sbHelp.AppendLine("//\t\tSpecific User Code - You can use all grid variables and attributes");
                            sbHelp.AppendLine("//\tEndIf");
                            sbHelp.AppendLine("//EndFor");
                            break;
                        }
                    default:
                        {
                            // Multiple selection. With the newer row selection, the template shows
                            // the iterator loop and lists the row-selection variables the user
                            // code can read. Older grids get the deprecated wording.
                            if (baseGrid.ShouldGenerateNewRowSelection())
                            {
                                sbHelp.AppendLine("//Do " + baseGrid.GetEventNameFromId("ResetMultirowIterator"));
                                sbHelp.AppendLine("//Do " + baseGrid.GetEventNameFromId("GetNextMultirowItem"));
                                sbHelp.AppendLine("//Do While &" + baseGrid.GetVariableNameFromId("MultiRowHasNext") + " = True");
                                sbHelp.AppendLine("////\t Specific User Code - You can use the following variables");
                                // Lists at most three variable names per commented line.
                                PutSelectedHelpItemsInLine(sbHelp, baseGrid, 3);
                                sbHelp.AppendLine();
                                sbHelp.AppendLine("//\tDo " + baseGrid.GetEventNameFromId("GetNextMultirowItem"));
                                sbHelp.Append("//EndDo");
                            }
                            else
                            {
                                GenerateDeprecatedUserSubHelperCode(sbHelp, baseGrid);
                            }
                            break;
                        }

                }

            }


            return sbHelp.ToString();
        }

        /// <summary>
        /// Writes the names of grid items that generate a row-selection variable,
        /// maxVariablesPerLine per line, each line prefixed with ////. With max 3 and five names a
        /// through e this gives "////\t\t&amp;a, &amp;b, &amp;c", a newline, then "////\t\t&amp;d,
        /// &amp;e" and a final newline.
        /// </summary>
        private void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine)
        {
            int item = 0;
            foreach (IGridItem attribute in baseGridNode.GridItems)
            {
                if (attribute.GenerateRowSelectionVariable)
                {
                    item++;

                    if (item == 1)
                    {
                        sbHelp.Append("////\t\t&" + attribute.GridRowSelectionVariableName);
                    }
                    else
                    {
                        sbHelp.Append(", &" + attribute.GridRowSelectionVariableName);
                    }

                    // Resets the count after a full line, so the next name starts a new commented
                    // line with the prefix.
                    if (item == maxVariablesPerLine)
                    {
                        item = 0;
                        sbHelp.AppendLine();
                    }
                }
            }

            // Ends a partly filled last line. When the count is an exact multiple of the limit,
            // the newline was already written inside the loop.
            if (item != 0)
            {
                sbHelp.AppendLine();
            }
        }

        /// <summary>
        /// Older multi-row template: reset the iterator, fetch the first item, loop while
        /// MultiRowHasNext is True, and fetch the next item at the end of each pass.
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
        #region Helpers

        /// <summary>
        /// Body of the 'E_{InternalName}' event. It returns null whenever GenerateClickEventCode
        /// would produce the body instead (a Text or Image action in layout content), and also for
        /// Enter actions, combo items and actions nodes that handle invocation.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        public string GenerateMainMethodForAction()
        {
            if (
                (EventType == EventTypeEnum.Enter) ||
                (this.Parent is ComboNode) ||
                ((this.Parent is LayoutContentNode) && (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Image)) ||
                (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInvocation)
                )
            {
                return null;
            }
            return GenerateMainMethodContentForAction();
        }

        /// <summary>
        /// Emits code that sets IsSelected to False on the grid's selected items. It is not called
        /// in the code shown here.
        /// </summary>
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            // AllSelectedRows clears every item. Any other scope clears only the items that match
            // a grid line, and Exit stops the line scan once a match is found.
            if (rowSelectionScope == "AllSelectedRows")
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("EndFor");
            }
            else
            {
                sb.AppendLine("For &" + baseGridNode.GetVariableNameFromId("SelectedItem") + " in &" + baseGridNode.GetVariableNameFromId("AllSelectedItems"));
                sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ".IsSelected = False");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Fills the SelectedItems collection for Multiple selection. AllSelectedRows copies
        /// AllSelectedItems directly. Any other scope starts an empty collection and adds each
        /// selected item that matches a line currently in the grid.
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
                // The EndIf emitted a few lines below pairs with the condition that this key-match
                // helper writes into sb.
                baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), baseGridNode.GetVariableNameFromId("SelectedItem"));
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedItems") + ".Add(&" + baseGridNode.GetVariableNameFromId("SelectedItem") + ")");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Shared handler body. It first builds the call of the user sub, wrapped in row-selection
        /// checks when the action sits in a grid's actions node and in the conditional-confirm flow
        /// when Confirm is Conditional. Then, when security or a Condition applies, it wraps that
        /// text in an If.
        /// </summary>
        internal string GenerateMainMethodContentForAction()
        {
            StringBuilder sb = new StringBuilder();
            WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

            // Row selection only applies to an action inside an actions node that has a
            // BaseGridNode ancestor. Every other action takes the plain branch further down.
            if (InsideActionsNode && IsInsideParentType<BaseGridNode>())
            {
                BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
                BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
                // For grids of type WithoutBaseTable or Default, the generated code sets the
                // grid's Reload variable to False on the paths that stop with a message or wait
                // for confirmation.
                bool resetsReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Default;

                switch (EffectiveRowSelection())
                {
                    case RowSelectionEnum.None:
                        {
                            // Conditional confirmation sets the message expression and runs
                            // RequiredConfirm. If confirmation is required, it stores the user
                            // sub's name in ConfirmationSubId and shows the
                            // TableConditionalConfirm table. Otherwise it calls the user sub at
                            // once.
                            if (Confirm == ConfirmTypeEnum.Conditional)
                            {
                                sb.AppendFormat("\r\n\t&{0} = {1}", webForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                                sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
                                sb.AppendFormat("\r\n\tIf &{0} = True", webForm.GetVariableNameFromId("ConfirmationRequired"));
                                sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
                                if (resetsReload)
                                {
                                    sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    // Records the selected keys only when the set-row-position sub
                                    // will also be generated, so that sub can find the row again
                                    // later.
                                    baseGridNode.SetSelectedKeysSource(sb);
                                }
                                sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetControlNameFromId("TableConditionalConfirm"));
                                sb.Append("\r\n\tElse");
                                sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                                sb.Append("\r\n\tEndIf");
                            }
                            else
                            {
                                sb.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
                            }
                        }
                        break;
                    case RowSelectionEnum.Single:
                        {
                            // Newer selection: counts the lines whose ItemSelected is true,
                            // reports zero or more than one, and leaves two If blocks open. The
                            // shared tail from the Else below closes them.
                            if (baseGridNode.ShouldGenerateNewRowSelection())
                            {
                                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
                                sb.AppendLine("For Each Line in " + baseGridNode.GetControlNameFromId("Grid"));
                                sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("ItemSelected"));
                                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SelectedRows") + "+=1");
                                sb.AppendLine("EndIf");
                                sb.AppendLine("EndFor");
                                sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " = 0");
                                sb.AppendLine("msg(\"" + this.ErrorNoSelectLineMessage + "\")");
                                sb.AppendLine("Else");
                                sb.AppendLine("If &" + baseGridNode.GetVariableNameFromId("SelectedRows") + " > 1");
                                sb.AppendLine("msg(\"" + this.ErrorSelectMoreThanOneLineMessage + "\")");
                            }
                            else
                            {
                                // Older selection uses the iterator. The first fetch tests for no
                                // selection and the second tests for a second row. With exactly
                                // one selected row the first HasNext is True and the second is
                                // False, so control reaches the Else that runs the action.
                                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                                sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
                                if (resetsReload)
                                {
                                    sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                                }
                                sb.AppendFormat("\r\n\tmsg(\"{0}\")", this.ErrorNoSelectLineMessage);
                                sb.Append("\r\nElse");
                                sb.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                                sb.AppendFormat("\r\n\tIf &{0} = True", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
                                if (resetsReload)
                                {
                                    sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                                }
                                sb.AppendFormat("\r\n\t\tmsg(\"{0}\")", this.ErrorSelectMoreThanOneLineMessage);
                            }

                            // From here on the code is shared by both Single paths and forms the
                            // branch taken when exactly one row is selected.
                            sb.Append("\r\n\tElse");

                            if (Confirm == ConfirmTypeEnum.Conditional)
                            {
                                sb.AppendFormat("\r\n\t\t&{0} = {1}", webForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                                sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
                                sb.AppendFormat("\r\n\t\tIf &{0} = True", webForm.GetVariableNameFromId("ConfirmationRequired"));
                                sb.AppendFormat("\r\n\t\t\t&{0} = !\"{1}\"", webForm.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
                                if (resetsReload)
                                {
                                    sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    baseGridNode.SetSelectedKeysSource(sb);
                                }
                                sb.AppendFormat("\r\n\t\t\t{0}.Visible=True", webForm.GetControlNameFromId("TableConditionalConfirm"));
                                sb.Append("\r\n\t\tElse");
                                // The older path already moved the iterator twice while checking,
                                // so it is reset before the user sub so that user code iterates
                                // from the first selected row.
                                if (!baseGridNode.ShouldGenerateNewRowSelection())
                                {
                                    sb.AppendFormat("\r\n\t\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                                }
                                sb.AppendFormat("\r\n\t\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                                sb.Append("\r\n\t\tEndIf");
                            }
                            else
                            {
                                if (!baseGridNode.ShouldGenerateNewRowSelection())
                                {
                                    sb.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                                }
                                sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                            }

                            sb.Append("\r\n\tEndIf");
                            sb.Append("\r\nEndIf");
                        }
                        break;
                    case RowSelectionEnum.Multiple:
                        {
                            // Only the newer selection builds the SelectedItems collection from
                            // the chosen scope before the iterator checks.
                            if (baseGridNode.ShouldGenerateNewRowSelection())
                            {
                                AppendMainMethodMultipleSelectionScopeCode(sb, baseGridNode, this.RowSelectionScope);
                            }

                            // Fetching one item is enough to tell whether anything is selected. If
                            // nothing is, the no-selection message is shown and the user sub is
                            // skipped.
                            sb.AppendFormat("Do {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                            sb.AppendFormat("\r\nDo {0}", baseGridNode.GetEventNameFromId("GetNextMultirowItem"));
                            sb.AppendFormat("\r\nIf &{0} = False", baseGridNode.GetVariableNameFromId("MultiRowHasNext"));
                            if (resetsReload)
                            {
                                sb.AppendFormat("\r\n\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                            }
                            sb.AppendFormat("\r\n\tmsg(\"{0}\")", this.ErrorNoSelectLineMessage);
                            sb.Append("\r\nElse");

                            if (Confirm == ConfirmTypeEnum.Conditional)
                            {
                                sb.AppendFormat("\r\n\t&{0} = {1}", webForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                                sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("RequiredConfirm"));
                                sb.AppendFormat("\r\n\tIf &{0} = True", webForm.GetVariableNameFromId("ConfirmationRequired"));
                                sb.AppendFormat("\r\n\t\t&{0} = !\"{1}\"", webForm.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
                                if (resetsReload)
                                {
                                    sb.AppendFormat("\r\n\t\t&{0} = False", baseGridNode.GetVariableNameFromId("Reload"));
                                }
                                if (NeedSetRowPositionSubrutine)
                                {
                                    baseGridNode.SetSelectedKeysSource(sb);
                                }
                                sb.AppendFormat("\r\n\t\t{0}.Visible=True", webForm.GetControlNameFromId("TableConditionalConfirm"));
                                sb.Append("\r\n\tElse");
                                // The check above consumed the first item, so the iterator is
                                // reset before the user sub runs.
                                sb.AppendFormat("\r\n\t\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                                sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("UserSub"));
                                sb.Append("\r\n\tEndIf");
                            }
                            else
                            {
                                sb.AppendFormat("\r\n\tDo {0}", baseGridNode.GetEventNameFromId("ResetMultirowIterator"));
                                sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
                            }

                            sb.Append("\r\nEndIf");
                        }
                        break;
                }
            }
            else
            {
                // Actions outside a grid's actions bar. Only those in grid columns add the Reload
                // reset and key recording inside the confirmation branch.
                if (Confirm == ConfirmTypeEnum.Conditional)
                {
                    sb.AppendFormat("&{0} = {1}", webForm.GetVariableNameFromId("ConfirmMessage"), ConfirmMessage);
                    sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("RequiredConfirm"));
                    sb.AppendFormat("\r\nIf &{0} = True", webForm.GetVariableNameFromId("ConfirmationRequired"));
                    sb.AppendFormat("\r\n\t&{0} = !\"{1}\"", webForm.GetVariableNameFromId("ConfirmationSubId"), this.GetEventNameFromId("UserSub"));
                    if (InsideGridColumnsNode)
                    {
                        BaseGridNode baseGrid = this.GetParent<BaseGridNode>();
                        BaseGridNode.GridType_Enum gridType = baseGrid.GridType;
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.Default)
                        {
                            sb.AppendFormat("\r\n\t&{0} = False", baseGrid.GetVariableNameFromId("Reload"));
                        }
                        if (NeedSetRowPositionSubrutine)
                        {
                            baseGrid.SetSelectedKeysSource(sb);
                        }
                    }
                    sb.AppendFormat("\r\n\t{0}.Visible=True", webForm.GetControlNameFromId("TableConditionalConfirm"));
                    sb.Append("\r\nElse");
                    sb.AppendFormat("\r\n\tDo {0}", this.GetEventNameFromId("UserSub"));
                    sb.Append("\r\nEndIf");
                }
                else
                {
                    sb.AppendFormat("Do {0}", this.GetEventNameFromId("UserSub"));
                }
            }

            // When neither security nor a non-empty Condition applies, the body is returned
            // without a wrapper.
            bool hasCondition = Condition != null && !string.IsNullOrEmpty(Condition.Data);
            if (!HasSecurityEnabled && !hasCondition)
            {
                return sb.ToString();
            }

            StringBuilder result = new StringBuilder();
            List<string> conditions = new List<string>();
            // Builds a new activity list holding this action's item, calls
            // SELDAZOIsAuthorizedActivityList, and tests the first item. The list is created fresh
            // just before, so Item(1) is this action's entry.
            if (HasSecurityEnabled)
            {
                string activityList = webForm.GetVariableNameFromId("ActivityList");
                result.AppendLine("&" + activityList + " = new()");
                result.AppendLine(GenerateSecuritySDTLoadCode(""));
                result.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + activityList + ")");
                conditions.Add("&" + activityList + ".Item(1).IsAuthorized");
            }
            if (hasCondition)
            {
                // Parentheses keep an or inside the user's condition from binding wrongly once it
                // is joined with and.
                conditions.Add("(" + Condition.Data + ")");
            }
            // Example: with security and Condition &Mode = 1, the output is "If
            // &ActivityList.Item(1).IsAuthorized and (&Mode = 1)", the handler body, a blank line,
            // then EndIf. Here ActivityList stands for the form's variable name.
            result.AppendLine("If " + string.Join(" and ", conditions));
            result.AppendLine(sb.ToString());
            result.AppendLine();
            result.AppendLine("EndIf");

            return result.ToString();
        }
        #endregion

        #endregion

        /// <summary>
        /// No parameters are declared for any generated method of this node.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// User-edited parameters of generated methods are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        /// <summary>
        /// With security enabled, returns the code that adds this action's activity item, plus a
        /// check that hides the control when item beforeIndex is not authorized. afterIndex is one
        /// more than beforeIndex to show that one list position was used. Without security it
        /// defers to NoSkipAction.
        /// </summary>
        public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sbLoadSDT = new StringBuilder();
                StringBuilder sbCheckPermission = new StringBuilder();

                sbLoadSDT.Append(GenerateSecuritySDTLoadCode(tabs));
                loadSDT = sbLoadSDT.ToString();

                sbCheckPermission.AppendFormat(
                    "\r\n{2}If not &{0}.Item({1}).IsAuthorized",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), beforeIndex,
                    tabs);
                sbCheckPermission.AppendFormat("\r\n{1}\t{0}.Visible = False", this.ControlName, tabs);
                sbCheckPermission.AppendFormat("\r\n{0}EndIf", tabs);
                checkPermission = sbCheckPermission.ToString();
                afterIndex = beforeIndex + 1;

                return true;
            }
            else
            {
                return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
            }


        }

        #region IInitilize

        // Implementacion de "IInitialize".
        string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
        {
            // With smooth UX, initialization belongs in Refresh and is skipped in Start. Without
            // smooth UX, the opposite holds.
            bool hasSmoothUX = ((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX();
            StringBuilder sb = new StringBuilder();

            if (event_type == Event_Type.Refresh && !hasSmoothUX)
                return string.Empty;

            if (event_type == Event_Type.Start && hasSmoothUX)
                return string.Empty;

            if (IsComboAction)
                return string.Empty;

            // Actions inside grid columns or freestyle sections are initialized per row, so they
            // emit code only in the Load event.
            if (IsInitializedInLoadEvent()) 
                if(event_type != Event_Type.Load)
                    return string.Empty;

            // An actions node that handles initialization itself suppresses this node's own code.
            if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).HandlesActionInitialization)
                return string.Empty;

            GenerateActionInitializationCode(tabs, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Dispatches on Type. A Type other than Button, Image or Text appends nothing.
        /// </summary>
        public void GenerateActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Type == ActionTypeEnum.Button)
            {
                this.GenerateButtonActionInitializationCode(tabs, sb);
            }
            else if (Type == ActionTypeEnum.Image)
            {
                this.GenerateImageActionInitializationCode(tabs, sb);
            }
            else if (Type == ActionTypeEnum.Text)
            {
                this.GenerateTextActionInitializationCode(tabs, sb);
            }
        }

        /// <summary>
        /// Appends a line that sets the control's Visible property to True. The tabs are placed
        /// after one fixed tab.
        /// </summary>
        public void ShowAction(string tabs, StringBuilder sb)
        {
            sb.AppendLine(string.Format("\r\n\t{1}{0}.Visible = True", this.ControlName, tabs));
        }

        /// <summary>
        /// A combo action has no control of its own, so its item, identified by InternalName, is
        /// removed from the combo variable. Any other action has its control's Visible set to
        /// False.
        /// </summary>
        public void HideAction(string tabs, StringBuilder sb)
        {
            if (this.IsComboAction)
            {
                ComboNode combo = this.Parent as ComboNode;
                sb.AppendLine("&" + combo.GetVariableNameFromId("Combo") + ".RemoveItem(\"" + this.InternalName + "\")");
                return;
            }
            sb.AppendLine(string.Format("\r\n{1}{0}.Visible = False", this.ControlName, tabs));
        }

        /// <summary>
        /// With a non-empty Condition, the button's Visible or Enabled (chosen by DisableType)
        /// follows the condition, and its tooltip is cleared when the condition fails. Without one,
        /// only a non-empty tooltip is set.
        /// </summary>
        private void GenerateButtonActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.Data, tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs,
                    this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs);
                }
                sb.AppendFormat("\r\n{0}Else", tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs,
                    this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);

                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// A Text action is a form variable, not a control, so the caption is assigned to the
        /// variable and Visible or Enabled is set on the variable itself.
        /// </summary>
        private void GenerateTextActionInitializationCode(string tabs, StringBuilder sb)
        {
            if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.Data, tabs);
                sb.AppendFormat("\r\n{2}\t&{0} = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Caption, tabs);
                sb.AppendFormat("\r\n{1}\t&{0}.{2} = True", this.GetVariableNameFromId(this.VariableInternalId), tabs,
                        this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}\t&{0}.Tooltiptext = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Tooltip, tabs);
                }

                sb.AppendFormat("\r\n{0}Else", tabs);
                // When the condition fails the caption is emptied, so a disabled or hidden text
                // action shows no text.
                sb.AppendFormat("\r\n{1}\t&{0} = !\"\"", this.GetVariableNameFromId(this.VariableInternalId), tabs);

                sb.AppendFormat("\r\n{1}\t&{0}.{2} = False", this.GetVariableNameFromId(this.VariableInternalId), tabs,
                        this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");

                sb.AppendFormat("\r\n{1}\t&{0}.Tooltiptext = \"\"", this.GetVariableNameFromId(this.VariableInternalId), tabs);
                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                sb.AppendFormat("\r\n{2}&{0} = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Caption, tabs);

                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}&{0}.Tooltiptext = \"{1}\"", this.GetVariableNameFromId(this.VariableInternalId), Tooltip, tabs);
                }
            }
        }

        /// <summary>
        /// An Image action shows its image through FromImage. With a non-empty Condition it
        /// switches to DisableImage, when one is set, and turns Visible or Enabled off when the
        /// condition fails.
        /// </summary>
        private void GenerateImageActionInitializationCode(string tabs, StringBuilder sb)
        {
            // The image name is read before the Condition branch, because both branches emit
            // FromImage with it.
            string imageName = this.Image.GetName(this.FormDesignerPart.Model);

            if (Condition != null && !string.IsNullOrEmpty(Condition.Data))
            {
                sb.AppendFormat("\r\n{1}If ({0})", Condition.Data, tabs);
                sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, imageName, tabs);
                sb.AppendFormat("\r\n\t{1}{0}.{2} = True", this.ControlName, tabs,
                    this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n\t{2}{0}.TooltipText = \"{1}\"", this.ControlName, Tooltip, tabs);
                }
                sb.AppendFormat("\r\n{0}Else", tabs);

                // Without a DisableImage the normal image stays in place, and only Visible or
                // Enabled changes.
                if (this.DisableImage != null)
                {
                    sb.AppendFormat("\r\n\t{2}{0}.FromImage({1})", this.ControlName, this.DisableImage.GetName(this.FormDesignerPart.Model), tabs);
                }

                sb.AppendFormat("\r\n\t{1}{0}.{2} = False", this.ControlName, tabs,
                    this.DisableType == DisableTypeEnum.Hide ? "Visible" : "Enabled");
                sb.AppendFormat("\r\n\t{1}{0}.TooltipText = \"\"", this.ControlName, tabs);

                sb.AppendFormat("\r\n{0}EndIf", tabs);
            }
            else
            {
                sb.AppendFormat("\r\n{2}{0}.FromImage({1})", this.ControlName, imageName, tabs);
                if (!string.IsNullOrEmpty(Tooltip))
                {
                    sb.AppendFormat("\r\n{2}{0}.TooltipText = \"{1}\"\r\n", this.ControlName, Tooltip, tabs);
                }
            }
        }
        #endregion

        /// <summary>
        /// True for any action with a GridColumnsNode or FreeStyleSectionNode ancestor, which are
        /// initialized per row in the Load event.
        /// </summary>
        private bool IsInitializedInLoadEvent()
        {
            return (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>());
        }

        /// <summary>
        /// True for an ActionsNode directly under a BaseGridNode, or a ComboNode inside such an
        /// actions node. It controls RowSelection visibility and EffectiveRowSelection.
        /// </summary>
        private bool IsStandaloneActionRelatedToGridOrFreestyle
        {
            get
            {
                return (Parent is ActionsNode && Parent.Parent is BaseGridNode) ||
                   (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
            }
        }

        /// <summary>
        /// The set-row-position sub is needed only for Conditional confirmation on an action
        /// initialized per row, in a grid that is not nested. GetParent&lt;BaseGridNode&gt; is
        /// dereferenced here, so callers rely on a grid ancestor being present.
        /// </summary>
        internal bool NeedSetRowPositionSubrutine
        {
            get
            {
                return this.Confirm == ConfirmTypeEnum.Conditional && IsInitializedInLoadEvent() && !this.GetParent<BaseGridNode>().IsNestedGrid;
            }
        }

        /// <summary>
        /// Accepts the actions node as parent or grandparent, which covers actions inside a combo.
        /// </summary>
        private bool InsideActionsNode
        {
            get { return Parent is ActionsNode || Parent.Parent is ActionsNode; }
        }

        /// <summary>
        /// Grid columns as parent or grandparent. In the non-grid path of the main method it
        /// decides whether Reload and keys are handled.
        /// </summary>
        private bool InsideGridColumnsNode
        {
            get { return Parent is GridColumnsNode || Parent.Parent is GridColumnsNode; }
        }

        /// <summary>
        /// Any one non-empty security field is enough. TransactionName can also come from its
        /// EntityName default.
        /// </summary>
        protected bool HasSecurityEnabled
        {
            get { return !string.IsNullOrEmpty(ActivityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(EntityName); }
        }

        /// <summary>
        /// Emits code that builds an activity item from EntityName, TransactionName, ActivityName,
        /// the program name and StandardActivityType, then adds it to the form's ActivityList. It
        /// returns null when security is disabled. Every line starts with a newline followed by
        /// tabs.
        /// </summary>
        internal string GenerateSecuritySDTLoadCode(string tabs)
        {
            if (HasSecurityEnabled)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(
                 "\r\n{1}&{0} = new SELDAZOActivityList.SELDAZOActivityListItem()",
                 ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                 tabs);
                sb.AppendFormat(
                    "\r\n{2}&{0}.Activity.EntityName = !\"{1}\"",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    this.EntityName,
                    tabs);
                sb.AppendFormat(
                    "\r\n{2}&{0}.Activity.TransactionName = !\"{1}\"",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    this.TransactionName,
                    tabs);
                sb.AppendFormat(
                    "\r\n{2}&{0}.Activity.UserActivityType = !\"{1}\"",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    this.ActivityName,
                    tabs);
                // Sets Activity.PgmName to the generated program's &Pgmname variable, not to a
                // literal name.
                sb.AppendFormat(
                    "\r\n{1}&{0}.Activity.PgmName = &Pgmname",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    tabs);
                sb.AppendFormat(
                    "\r\n{1}&{0}.Activity.StandardActivityType = SELDAZOStandardActivityType.{2}",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    tabs,
                    this.StandardActivityType);
                // Appends the item to the form's shared ActivityList variable. Callers create or
                // index that list; the main method creates it just before this code.
                sb.AppendFormat("\r\n{2}&{0}.Add(&{1})",
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"),
                    ((WebFormNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityListItem"),
                    tabs);
                return sb.ToString();
            }
            return null;
        }
    }
}

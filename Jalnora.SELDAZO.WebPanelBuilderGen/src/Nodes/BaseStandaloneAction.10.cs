/*
 * Defines the designer-side settings of an abstract standalone action node, and the names under
 * which its generated methods, variables and button control are emitted. Those names are templates
 * filled from the node's InternalName, so an action named Save gets the event 'E_Save' and the
 * variable Save_Action. Each property stores its value in the node's property storage in one of
 * two ways: by its own name through GetPropertyValue/SetPropertyValue, or through a shared
 * property-definition object that is handed the node itself. The resolver attributes carry
 * colon-separated keys that tie a property's visibility, default or validity to other settings
 * such as Type, Condition or RowSelection.
 */
using System;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ConfirmNo", MethodType_Enum.Function, MethodVisibilityType_Enum.Friend, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Friend, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click")]
	[MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'")]

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Friend, "{InternalName}_Action")]

	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Friend, "{InternalName}")]

	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		#region Properties

		/// <summary>
		/// The default value is keyed on InternalName and visibility on Type, so Caption's shown
		/// state and starting text follow those two settings rather than being fixed here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { base.SetPropertyValue("Caption", value); }
		}
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return base.GetPropertyValue<EventTypeEnum>("EventType"); }
			set { base.SetPropertyValue("EventType", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			get { return base.GetPropertyValue<string>("Tooltip"); }
			set { base.SetPropertyValue("Tooltip", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			get { return base.GetPropertyValue<string>("AlternateText"); }
			set { base.SetPropertyValue("AlternateText", value); }
		}
		/// <summary>
		/// Unlike the typed getters, this reads the raw stored object and casts it, so an unset
		/// Condition comes back as null, matching the DefaultValue of null declared above.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue((string)null)]
		public ConditionType Condition
		{
			get { return GetConditionValue(this); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Returns null instead of throwing when no condition is set, so callers only need to test
		/// for null text.
		/// </summary>
		public string GetConditionText()
		{
			ConditionType conditionValue = Condition;
			return (string)(conditionValue != null ? conditionValue.Text : null);
		}
		/// <summary>
		/// Same lookup applied to any property bag, so a condition can be read from another set of
		/// values than this node's own, with the same null result when it is absent.
		/// </summary>
		public string GetConditionText(IPropertyBag propertyBag)
		{
			ConditionType conditionValue = GetConditionValue(propertyBag);
			return (string)(conditionValue != null ? conditionValue.Text : null);
		}
		/// <summary>
		/// The getter passes this node in, so the node itself must be an IPropertyBag; the cast
		/// fails if the bag holds a non-null value of another type under "Condition".
		/// </summary>
		ConditionType GetConditionValue(IPropertyBag propertyBag)
		{
			return (ConditionType)propertyBag.GetProperty("Condition");
		}
		/// <summary>
		/// Visibility is keyed on OnParentChange and Condition and validity on Type and Condition,
		/// so whether a disable mode is offered depends on a condition being present.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return base.GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { base.SetPropertyValue("DisableType", value); }
		}
		/// <summary>
		/// From here the value logic lives in singleton definition objects; the same type is named
		/// in the attribute and called in the accessors, so the designer metadata and the stored
		/// value stay consistent.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.SecurityProperty))]
		public bool Security
		{
			get { return Common.PropertyDefinitions.SecurityProperty.Instance.GetValue(this); }
			set { Common.PropertyDefinitions.SecurityProperty.Instance.SetValue(this, value); }
		}
		[NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.EntitySecurityNameProperty))]
		public string EntityName
		{
			get { return Common.PropertyDefinitions.EntitySecurityNameProperty.GetInstance().GetValue(this); }
			set { Common.PropertyDefinitions.EntitySecurityNameProperty.GetInstance().SetValue(this, value); }
		}
		[NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.TransactionNameProperty))]
		public string TransactionName
		{
			get { return Common.PropertyDefinitions.TransactionNameProperty.Instance.GetValue(this); }
			set { Common.PropertyDefinitions.TransactionNameProperty.Instance.SetValue(this, value); }
		}
		[NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.StandardActivityTypeProperty))]
		public Common.PropertyDefinitions.StandardActivityType StandardActivityType
		{
			get { return Common.PropertyDefinitions.StandardActivityTypeProperty.Instance.GetValue(this); }
			set { Common.PropertyDefinitions.StandardActivityTypeProperty.Instance.SetValue(this, value); }
		}
		[NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.ActivityNameProperty))]
		public string ActivityName
		{
			get { return Common.PropertyDefinitions.ActivityNameProperty.Instance.GetValue(this); }
			set { Common.PropertyDefinitions.ActivityNameProperty.Instance.SetValue(this, value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }
			set { base.SetPropertyValue("Image", value); }
		}
		/// <summary>
		/// Visible and valid only in combination with Type, Condition and DisableType, since a
		/// disabled image has meaning only when the action can be disabled.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { base.SetPropertyValue("DisableImage", value); }
		}
		/// <summary>
		/// These three confirmation settings use this project's PropertyDefinitions and carry no
		/// NodePropertyDefinition attribute, unlike the properties above them.
		/// </summary>
		public PropertyDefinitions.ConfirmTypeEnum Confirm
		{
			get { return PropertyDefinitions.ConfirmProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.ConfirmProperty.Instance.SetValue(this, value); }
		}
		public bool GenerateConfirmNoSubroutine
		{
			get { return PropertyDefinitions.GenerateConfirmNoSubroutineProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.GenerateConfirmNoSubroutineProperty.Instance.SetValue(this, value); }
		}
		public string ConfirmMessage
		{
			get { return PropertyDefinitions.ConfirmMessageProperty.Instance.GetValue(this); }
			set { PropertyDefinitions.ConfirmMessageProperty.Instance.SetValue(this, value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return base.GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { base.SetPropertyValue("RowSelection", value); }
		}
		/// <summary>
		/// The stored RowSelection counts only when the action is tied to a grid or freestyle
		/// container; otherwise this returns None whatever value was saved. Example: RowSelection
		/// saved as a multi-row mode on an action with no grid relation yields None.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (this.IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			return RowSelectionEnum.None;
		}
		/// <summary>
		/// The Values string limits the choice to OnlyVisibleRows or AllSelectedRows, and the
		/// property is only shown according to RowSelection.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get { return base.GetPropertyValue<string>("RowSelectionScope"); }
			set { base.SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// Both error messages take their default from RowSelection, so their text follows the
		/// chosen selection mode until the user overrides it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get { return base.GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { base.SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return base.GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { base.SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// Visibility and default resolvers are given empty keys, while the two properties after
		/// this key their visibility on ActivityLogValue, so this value controls whether those
		/// items appear.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Activity log")]
		[Category("SELDAZO Activity Log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return base.GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { base.SetPropertyValue("ActivityLogValue", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return base.GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { base.SetPropertyValue("ActivityLogDefaultItems", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return base.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { base.SetPropertyValue("ActivityLogItems", value); }
		}
		/// <summary>
		/// The log class is stored through its own definition object rather than by property name,
		/// like the other definition-backed properties.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return ActionActivityLogClassProperty.Instance.GetValue(this); }
			set { ActionActivityLogClassProperty.Instance.SetValue(this, value); }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Passes the parent node and designer part to the base class; this type adds no state of
		/// its own, and being abstract it is only built through derived node types.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		#endregion
	}
}

/*
 * Defines the designer-side properties of an abstract action node, and uses class attributes to
 * declare the control, subroutines, events and variables generated for it, with {InternalName} as
 * a placeholder in each template. Most properties read and write a named entry through
 * GetPropertyValue and SetPropertyValue, keyed by the property's own name. Condition and
 * ActivityLogClass take different routes. The GetConditionText overloads turn the stored condition
 * into text, either for this node or for another property bag. EffectiveRowSelection masks
 * RowSelection when the action is not tied to a grid or freestyle.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.InSubProcedure, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.GeneratedAndInSameLine, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Action, MethodVisibilityType_Enum.GeneratedAndInSameLine, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.GeneratedNotVisible, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.GeneratedNotVisible, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Action, MethodVisibilityType_Enum.GeneratedAndInSameLine, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.GeneratedNotVisible, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		/// <summary>
		/// Passes both arguments unchanged to NoSkipAction and adds no fields, so every value below
		/// lives in the storage reached through the base accessors.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{ }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			// Each accessor pair in this class uses the property's own name as its key; if a
			// getter and setter key differed, a value written could never be read back.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// EventType has no resolver attributes, so it carries neither a resolved default nor a
		/// visibility rule of its own.
		/// </summary>
		[NodePropertyDefinition]
		public BaseStandaloneAction.EventTypeEnum EventType
		{
			get { return GetPropertyValue<BaseStandaloneAction.EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// The default resolver names are colon-separated lists; here the default depends on both
		/// InternalName and Type.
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
		/// AlternateText has the same resolver setup as Tooltip.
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
		/// The null default means an action may have no condition at all; GetConditionText then
		/// yields null rather than an empty string.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(null)]
		public ConditionType Condition
		{
			// Reads through GetConditionValue with the node itself as the property bag, instead of
			// through GetPropertyValue; a stored value that is not a ConditionType makes the cast
			// throw.
			get { return GetConditionValue(this); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Returns the condition's text for this node, or null when no condition is set.
		/// </summary>
		public string GetConditionText()
		{
			// Going through the Condition getter keeps this overload on the same cast path as the
			// property itself.
			var propVal = this.Condition;
			// The condition is evaluated against this node, and the result is cast to string; a
			// null result stays null, but a result of any other type throws.
			return (propVal == null) ? null : (string)propVal.GetValue(this);
		}

		/// <summary>
		/// Both the condition and its evaluation come from the given bag, so this node's own
		/// Condition is never consulted; a bag with no Condition entry returns null if GetProperty
		/// yields null there.
		/// </summary>
		public string GetConditionText(Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			var propVal = this.GetConditionValue(propertyBag);
			return (propVal == null) ? null : (string)propVal.GetValue(propertyBag);
		}

		private ConditionType GetConditionValue(Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Uses no instance state; it serves both the Condition getter and the bag-based
			// GetConditionText.
			return (ConditionType)propertyBag.GetProperty("Condition");
		}

		/// <summary>
		/// DisableType's visibility, default and validity all depend on Condition as well as on
		/// Type or OnParentChange, so changing the condition can affect this property.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		/// <summary>
		/// Security settings start here; EntityName defaults to an empty string.
		/// </summary>
		[System.ComponentModel.Category("Security")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}


		/// <summary>
		/// The default resolver lists EntityName, so TransactionName's default depends on the
		/// entity chosen above.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[System.ComponentModel.Category("Security")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Stored as a plain string; the editor offers the six values in the Values list, and None
		/// is the default.
		/// </summary>
		[NodePropertyDefinition(Values = @"{List;Display;Insert;Update;Delete;None}")]
		[System.ComponentModel.Category("Security")]
		[System.ComponentModel.DefaultValue("None")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Security")]
		[System.ComponentModel.Description("User Activity")]
		[System.ComponentModel.DefaultValue("")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		//tab appearance
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition()]
		public KBObjectReference Image
		{
			// KBObjectReferenceSettings limits the reference to Image objects, and both visibility
			// and validity depend on Type.
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Shares the Image reference restriction, but its visibility and validity also depend on
		/// Condition and DisableType.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

		//tab Confirm
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		public BaseStandaloneAction.ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// The Confirm visibility resolver governs this flag and ConfirmMessage alike; it defaults
		/// to false.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[System.ComponentModel.DefaultValue(false)]
		public bool GenerateConfirmNoSubroutine
		{
			get { return GetPropertyValue<bool>("GenerateConfirmNoSubroutine"); }
			set { SetPropertyValue("GenerateConfirmNoSubroutine", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Confirm")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Confirm Message Expression")]//"System.ComponentModel.Description attribute can be used to set the description of the node in the Properties window." From MSDN...
		public string ConfirmMessage
		{
			// ConfirmMessage is described as a message expression, not literal text; its default
			// resolver has an empty name list.
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("MultiRow")]
		public BaseStandaloneAction.RowSelectionEnum RowSelection
		{
			// This is the raw stored value; generation that cares whether the action is attached
			// should call EffectiveRowSelection.
			get { return GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		public BaseStandaloneAction.RowSelectionEnum EffectiveRowSelection()
		{
			// For example, an action with RowSelection set to a non-None value, but not related to
			// a grid or freestyle, reports None, so the stored setting is ignored until the action
			// is attached.
			return (IsStandaloneActionRelatedToGridOrFreestyle) ? RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// The scope is one of two strings, OnlyVisibleRows or AllSelectedRows, and it is shown
		/// according to RowSelection.
		/// </summary>
		[NodePropertyDefinition(Values = @"{OnlyVisibleRows;AllSelectedRows}")]
		[System.ComponentModel.Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			// Both row-selection error messages take their defaults and visibility from
			// RowSelection, and their visibility also from OnParentChange.
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		#region SELDAZO Activity Log

		/// <summary>
		/// The activity-log value drives the visibility of both item collections below.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		[System.ComponentModel.Description("Activity log")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public LanviRa.Utils.ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		[System.ComponentModel.Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
		{
			// The item collection has no default resolver, unlike ActivityLogDefaultItems.
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		[System.ComponentModel.Description("Activity log default items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		/// <summary>
		/// Gets or sets the activity log bc.
		/// </summary>
		/// <value>The activity log bc.</value>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Bypasses the keyed accessors: on every get and set, the object returned by
			// ActivityLogClass_Define is cast to Property<string> and called with this node as
			// target, and the cast throws if that object is of another type.
			get { return ((LanviRa.Utils.Property<string>)ActivityLogClass_Define()).GetValue(this); }
			set { ((LanviRa.Utils.Property<string>)ActivityLogClass_Define()).SetValue(this, value); }
		}
		#endregion

	}
}

/*
 * Exposes the editable settings of a standalone action node in a web panel designer. Every
 * property reads and writes the node's property bag, which keeps the stored state. Most properties
 * go through GetPropertyValue/SetPropertyValue with a string key equal to the property name, while
 * the confirmation settings and ActivityLogClass use shared definitions on
 * WebPanelDesignProperties. Resolver attributes name the other properties that drive each one's
 * default, visibility or validity. The class attributes declare templates for the generated
 * control, variables, events and subroutines, built from the node's InternalName.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.WithoutLine, "{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WithoutLine, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.WithoutLine, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WithLine, "'U_ConfirmNo({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WithoutLine, "'E_SetRowPosition({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WithoutLine, "'E_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WithLine, "'U_{InternalName}'", false)]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
   {
		// Passes both arguments to the base constructor and adds no state of its own, so every
		// value below lives in the inherited property bag.
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart) { }

		// The default caption is resolved from InternalName, and whether the caption is shown
		// depends on Type.
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type"), NodePropertyDefinition()]
		public string Caption
		{
			get
			{
				return this.GetPropertyValue<string>("Caption");
			}
			set
			{
				this.SetPropertyValue("Caption", value);
			}
		}

		// The key passed to the property bag must match the property name exactly, because the bag
		// is indexed by that string here and in the resolver attributes.
		[NodePropertyDefinition()]
		public EventTypeEnum EventType
		{
			get
			{
				return this.GetPropertyValue<EventTypeEnum>("EventType");
			}
			set
			{
				this.SetPropertyValue("EventType", value);
			}
		}

		// The default is resolved from both InternalName and Type, so changing either can change
		// an unset tooltip; visibility follows OnParentChange.
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type"), NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get
			{
				return this.GetPropertyValue<string>("Tooltip");
			}
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}

		// Uses the same resolver keys as Tooltip, so both follow InternalName, Type and
		// OnParentChange in the same way.
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type"), NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get
			{
				return this.GetPropertyValue<string>("AlternateText");
			}
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}

		[DefaultValue(null)]
		[NodePropertyDefinition()]
		public ConditionType Condition
		{
			// Reads through GetConditionValue instead of GetPropertyValue, so the getter and
			// GetConditionText share one cast of the raw stored value.
			get
			{
				return this.GetConditionValue(this.PropertyBag);
			}
			set
			{
				this.SetPropertyValue("Condition", value);
			}
		}

		public String GetConditionText() { return this.GetConditionText(this.PropertyBag); }

		// Takes a bag argument so a condition can be rendered from a bag other than this node's
		// own. A missing condition gives String.Empty, not null, so callers can concatenate the
		// result directly.
		public String GetConditionText(IPropertyBag propertyBag)
		{ 
			ConditionType condition = this.GetConditionValue( propertyBag);
			return (condition != null ? condition.ToString() : String.Empty);
		}
		
			 
		// The raw bag value is cast to ConditionType. A null value casts to null, which
		// GetConditionText turns into an empty string, while a value of any other type makes the
		// cast throw InvalidCastException.
		private ConditionType GetConditionValue( Jalnora.Common.Properties.IPropertyBag propertyBag )
		{
			return (ConditionType)propertyBag.GetPropertyValue("Condition");
		}

		// DisableType depends on Condition for validity and visibility, so it only matters
		// together with a condition. Its default comes from Type and OnParentChange.
		[BaseDesignerNodeValidResolver("Type:Condition"), BaseDesignerNodeVisibleResolver("OnParentChange:Condition"), BaseDesignerNodeDefaultValueResolver("Type:OnParentChange"), NodePropertyDefinition()]
		public DisableTypeEnum DisableType
		{
			get
			{
				return this.GetPropertyValue<DisableTypeEnum>("DisableType");
			}
			set
			{
				this.SetPropertyValue("DisableType", value);
			}
		}

		[Category("Security"), DefaultValue(""), NodePropertyDefinition()]
		public string EntityName
		{
			get
			{
				return this.GetPropertyValue<string>("EntityName");
			}
			set
			{
				this.SetPropertyValue("EntityName", value);
			}
		}

		// An unset transaction name is resolved from EntityName, so the two match unless the
		// transaction name is set on its own.
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[NodePropertyDefinition()]
		[Category("Security")]
		public string TransactionName
		{
			get
			{
				return this.GetPropertyValue<string>("TransactionName");
			}
			set
			{
				this.SetPropertyValue("TransactionName", value);
			}
		}

		// The allowed values are limited to the listed set, and an unset value is treated as
		// "None".
		[DefaultValue("None"), Category("Security"), NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		public string StandardActivityType
		{
			get
			{
				return this.GetPropertyValue<string>("StandardActivityType");
			}
			set
			{
				this.SetPropertyValue("StandardActivityType", value);
			}
		}

		[Description("User Activity"), Category("Security"), DefaultValue(""), NodePropertyDefinition()]
		public string ActivityName
		{
			get
			{
				return this.GetPropertyValue<string>("ActivityName");
			}
			set
			{
				this.SetPropertyValue("ActivityName", value);
			}
		}

		// Validity and visibility depend on Type, and the reference settings restrict the choice
		// to Image objects.
		[NodePropertyDefinition(), BaseDesignerNodeValidResolver("Type"), BaseDesignerNodeVisibleResolver("Type"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Image");
			}
			set
			{
				this.SetPropertyValue("Image", value);
			}
		}

		// Shown and validated according to Type, Condition and DisableType together, in line with
		// DisableType itself depending on Condition.
		[NodePropertyDefinition(), BaseDesignerNodeValidResolver("Type:Condition:DisableType"), BaseDesignerNodeVisibleResolver("Type:Condition:DisableType"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DisableImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("DisableImage");
			}
			set
			{
				this.SetPropertyValue("DisableImage", value);
			}
		}

		// Has no NodePropertyDefinition attribute. Storage goes through the shared ConfirmProperty
		// definition, which reads and writes this node's bag.
		public ConfirmTypeEnum Confirm
		{
			get
			{
				return WebPanelDesignProperties.ConfirmProperty.GetValue( this.PropertyBag);
			}
			set
			{
				WebPanelDesignProperties.ConfirmProperty.SetValue( this.PropertyBag, value);
			}
		}

		// Stored through a shared definition on WebPanelDesignProperties, like Confirm and
		// ConfirmMessage.
		public bool GenerateConfirmNoSubroutine
		{
			get
			{
				return WebPanelDesignProperties.GenerateConfirmNoSubroutineProperty.GetValue( this.PropertyBag);
			}
			set
			{
				WebPanelDesignProperties.GenerateConfirmNoSubroutineProperty.SetValue( this.PropertyBag, value);
			}
		}

		public string ConfirmMessage
		{
			get
			{
				return WebPanelDesignProperties.ConfirmMessageProperty.GetValue( this.PropertyBag);
			}
			set
			{
				WebPanelDesignProperties.ConfirmMessageProperty.SetValue( this.PropertyBag, value);
			}
		}

		// Holds only the stored value. Code that needs the applied selection mode should call
		// EffectiveRowSelection, which can override it.
		[Category("MultiRow"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition()]
		public RowSelectionEnum RowSelection
		{
			get
			{
				return this.GetPropertyValue<RowSelectionEnum>("RowSelection");
			}
			set
			{
				this.SetPropertyValue("RowSelection", value);
			}
		}

		// Ignores the stored RowSelection unless the action is tied to a grid or freestyle. For
		// example, a stored multi-row value on an action with no grid yields None.
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (this.IsStandaloneActionRelatedToGridOrFreestyle)
				return this.RowSelection;
			else
				return RowSelectionEnum.None;
		}

		// Visible only according to RowSelection. Values are limited to OnlyVisibleRows or
		// AllSelectedRows, and the default resolver is keyed on an empty name.
		[BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("RowSelection"), NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}"), Category("MultiRow")]
		public string RowSelectionScope
		{
			get
			{
				return this.GetPropertyValue<string>("RowSelectionScope");
			}
			set
			{
				this.SetPropertyValue("RowSelectionScope", value);
			}
		}

		// The default message is resolved from RowSelection, so a different selection mode can
		// produce a different default text.
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection"), NodePropertyDefinition()]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get
			{
				return this.GetPropertyValue<string>("ErrorNoSelectLineMessage");
			}
			set
			{
				this.SetPropertyValue("ErrorNoSelectLineMessage", value);
			}
		}

		// Uses the same resolver keys as ErrorNoSelectLineMessage, so both messages react to
		// RowSelection and OnParentChange together.
		[Category("MultiRow")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection"), NodePropertyDefinition()]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get
			{
				return this.GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage");
			}
			set
			{
				this.SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value);
			}
		}

		// ActivityLogValue is the key that ActivityLogDefaultItems and ActivityLogItems name in
		// their visibility resolvers, so it controls whether those two are shown.
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Activity log"), Category("K2B Activity Log"), NodePropertyDefinition()]
		public ActivityLogValue ActivityLogValue
		{
			get
			{
				return this.GetPropertyValue<ActivityLogValue>("ActivityLogValue");
			}
			set
			{
                this.SetPropertyValue("ActivityLogValue", value);
			}
		}

		[Description("Activity log default items")]
		[Category("K2B Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get
			{
				return this.GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems");
			}
			set
			{
                this.SetPropertyValue("ActivityLogDefaultItems", value);
			}
		}

		[NodePropertyDefinition()]
		[Category("K2B Activity Log"), Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get
			{
				return this.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems");
			}
			set
			{
                this.SetPropertyValue("ActivityLogItems", value);
			}
		}

		// The Definition type ActionActivityLogClassProperty describes the property to the
		// designer, while the accessors store the value through
		// WebPanelDesignProperties.ActivityLogClass in this node's bag.
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get
			{
				return WebPanelDesignProperties.ActivityLogClass.GetValue( this.PropertyBag);
			}
			set
			{
				WebPanelDesignProperties.ActivityLogClass.SetValue( this.PropertyBag, value);
			}
		}
	}
}

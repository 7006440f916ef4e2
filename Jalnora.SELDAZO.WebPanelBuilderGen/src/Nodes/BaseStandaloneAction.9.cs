/*
 * Defines an abstract designer node for a standalone action that other nodes derive from. The
 * class-level attributes declare the methods, variable and button control this node contributes,
 * each under a name template built from {InternalName}. Every property keeps its value in the
 * node's property bag, in one of two ways. Plain properties call GetPropertyValue/SetPropertyValue
 * with a string key equal to the property name. The others go through the singleton Instance of
 * the definition class named in NodePropertyDefinition, applied to PropertiesObject. Resolver
 * attributes name, by those same strings, the other properties that a property's visibility,
 * default or validity depends on.
 */
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.NodesMetadata;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebEvents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Jalnora.Udm.Framework;
using System;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Properties;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The method declarations differ in kind (Event or Subroutine), in visibility, and in the
	/// trailing flag, which is true for Event, SetRowPosition and ClickEvent and false for
	/// ConfirmNo and UserSub. ClickEvent's template "&amp;{InternalName}_Action.Click" reuses the
	/// name pattern of the Action variable declared below. Renaming that variable's template
	/// without changing this one would leave the click event pointing at a different name.
	/// </summary>
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]	
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		#region Constructor


		/// <summary>
		/// The constructor only forwards the parent node and form part to NoSkipAction and adds no
		/// state of its own. NoInlining, as on every accessor here, makes the JIT keep each one as
		/// a real call instead of inlining it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// A caption assigned to this generator.
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]

		public string Caption 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The string key must stay identical to the property name, because the resolver
				// attributes throughout this class refer to properties by these exact strings.
				return this.GetPropertyValue<string>("Caption");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("Caption", value);
			}
		}

		/// <summary>
		/// SelectRow is the zero member, so it is what default(EventTypeEnum) yields.
		/// </summary>
		public enum EventTypeEnum
		{ 
			SelectRow,
			DeselectRow
		} 

		/// <summary>
		/// Unlike most properties here, EventType has no visibility, default or validity resolver
		/// attached.
		/// </summary>
		[NodePropertyDefinition()]
		public EventTypeEnum EventType 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<EventTypeEnum>("EventType");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<EventTypeEnum>("EventType", value);
			}
		}

		/// <summary>
		/// A tooltip (ToolTipText Web) assigned to this generator.
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Tooltip and AlternateText share the same resolvers. Their defaults depend on
				// InternalName and Type, and their visibility depends on OnParentChange; the colon
				// separates the names of the properties depended on.
				return this.GetPropertyValue<string>("Tooltip");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("Tooltip", value);
			}
		}

		/// <summary>
		/// A alternate text (AlternateText Web) assigned to this generator.
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("AlternateText");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("AlternateText", value);
			}
		}

		/// <summary>
		/// A condition assigned to this generator.
		/// </summary>

		[NodePropertyDefinition()] 
		[DefaultValue(null)]
		public ConditionType Condition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The getter does not use GetPropertyValue<ConditionType>. It reads the raw
				// "Condition" entry through GetConditionValue, the same path the IPropertyBag
				// overload of GetConditionText uses. The setter still writes through
				// SetPropertyValue.
				return GetConditionValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue<ConditionType>("Condition", value);
			}
		} 

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetConditionText()
		{
			// Returns null when no condition is set, otherwise the condition's ToText result. The
			// Condition getter runs twice here, so the bag is read twice.
			return (Condition != null) ? Condition.ToText() : null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetConditionText(IPropertyBag propertyBag)
		{
			// Reads "Condition" from the bag passed in rather than from this node's
			// PropertiesObject, so condition text can be taken from any property bag. A null
			// propertyBag throws NullReferenceException when GetConditionValue dereferences it.
			ConditionType condition = GetConditionValue(propertyBag);
			return (condition != null) ? condition.ToText() : null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ConditionType GetConditionValue(IPropertyBag propertyBag)
		{
			// An explicit cast from the untyped bag value: an entry holding some other type throws
			// InvalidCastException. Both GetConditionText overloads treat a null result as "no
			// condition" and return null.
			return (ConditionType)propertyBag.GetPropertyValue("Condition");
		}

		/// <summary>
		/// Image is the zero member. DisableImage's visibility and validity resolvers name
		/// DisableType, so the choice made here governs that property.
		/// </summary>
		public enum DisableTypeEnum
		{ 
			Image,
			Condition
		} 

		/// <summary>
		/// Each resolver depends on its own set of properties. The default comes from Type and
		/// OnParentChange, visibility from OnParentChange and Condition, and validity from Type and
		/// Condition.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<DisableTypeEnum>("DisableType");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<DisableTypeEnum>("DisableType", value);
			}
		} 

		/// <summary>
		/// The security value
		/// </summary>
		[NodePropertyDefinition(Definition=typeof(SecurityProperty))]
		public bool Security
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Security, EntityName, TransactionName, StandardActivityType, ActivityName and
				// ActivityLogClass skip the string-key helpers. Each reads and writes through its
				// definition class's Instance against PropertiesObject. That definition class is
				// the same type passed as Definition to NodePropertyDefinition.
				return SecurityProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SecurityProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		/// <summary>
		/// The EntityName
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(EntitySecurityNameProperty))]
		public string EntityName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return EntitySecurityNameProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				EntitySecurityNameProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		/// <summary>
		/// The TransactionName
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(TransactionNameProperty))]
		public string TransactionName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return TransactionNameProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				TransactionNameProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
		public StandardActivityType StandardActivityType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// StandardActivityType and ActivityName follow the same definition-instance
				// pattern. Neither carries resolver attributes.
				return StandardActivityTypeProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				StandardActivityTypeProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ActivityNameProperty))]
		public string ActivityName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ActivityNameProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ActivityNameProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		/// <summary>
		/// A binary file (Table) assigned to this generator.
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
        [KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// KBObjectReferenceSettings(typeof(Image)) sets the Image type as the kind of
				// object this reference is configured for. Visibility and validity both depend on
				// Type.
				return this.GetPropertyValue<KBObjectReference>("Image");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<KBObjectReference>("Image", value);
			}
		}

		/// <summary>
		/// A binary file (Table) assigned to this generator to Disable Image.
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
        [KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// DisableImage uses the same Image reference settings as Image. Its visibility and
				// validity depend on Type, Condition and DisableType together.
				return this.GetPropertyValue<KBObjectReference>("DisableImage");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<KBObjectReference>("DisableImage", value);
			}
		}

		/// <summary>
		/// Confirm, GenerateConfirmNoSubroutine and ConfirmMessage carry no NodePropertyDefinition
		/// attribute. All their reads and writes still go through their property classes' Instance
		/// on PropertiesObject.
		/// </summary>
		public ConfirmTypeEnum Confirm
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ConfirmTypeProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ConfirmTypeProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		public bool GenerateConfirmNoSubroutine
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ConfirmNoSubroutineProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ConfirmNoSubroutineProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		public string ConfirmMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ConfirmMessageProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ConfirmMessageProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}


		/// <summary>
		/// None is the zero member, and EffectiveRowSelection returns it whenever the action is not
		/// tied to a grid or freestyle.
		/// </summary>
		public enum RowSelectionEnum
		{
			None,
			OneRow,
			MultipleRows
		}

		[Category("MultiRow")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<RowSelectionEnum>("RowSelection");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<RowSelectionEnum>("RowSelection", value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RowSelectionEnum EffectiveRowSelection()
		{
			// The stored RowSelection is overridden rather than changed. For example, a node with
			// RowSelection = MultipleRows whose inherited
			// IsStandaloneActionRelatedToGridOrFreestyle is false yields None, and the stored
			// MultipleRows stays in the bag. Code that needs the setting that applies should call
			// this method instead of reading RowSelection.
			return (this.IsStandaloneActionRelatedToGridOrFreestyle) ? this.RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// Values lists the choices OnlyVisibleRows and AllSelectedRows, but the property is a
		/// plain string. The setter stores whatever it is given without checking it against that
		/// list. Visibility depends on RowSelection.
		/// </summary>
		[Category("MultiRow")]
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("RowSelectionScope");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("RowSelectionScope", value);
			}
		}

		/// <summary>
		/// Both selection error messages take their default and their visibility from RowSelection,
		/// and visibility also depends on OnParentChange. The pairing follows from their names: one
		/// message for no line selected, one for more than one line selected.
		/// </summary>
		[Category("MultiRow")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("ErrorNoSelectLineMessage");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("ErrorNoSelectLineMessage", value);
			}
		}

		[Category("MultiRow")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage", value);
			}
		}

		/// <summary>
		/// An empty string is passed to both the visibility and the default resolver here.
		/// ActivityLogDefaultItems and ActivityLogItems both name ActivityLogValue as the property
		/// their visibility depends on.
		/// </summary>
		[Description("Activity log")]
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ActivityLogValue ActivityLogValue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActivityLogValue>("ActivityLogValue");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<ActivityLogValue>("ActivityLogValue", value);
			}
		}

		[Description("Activity log default items")]
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                this.SetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems", value);
			}
		}

		/// <summary>
		/// Unlike the two Activity Log properties above it, ActivityLogItems declares no
		/// default-value resolver.
		/// </summary>
		[Description("Activity log items")]
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems", value);
			}
		}

		/// <summary>
		/// ActivityLogClass stores its value through ActionActivityLogClassProperty.Instance
		/// instead of a string key. It has no Category, so it is not grouped with the other
		/// Activity Log properties.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return ActionActivityLogClassProperty.Instance.GetValue(this.PropertiesObject);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				ActionActivityLogClassProperty.Instance.SetValue(this.PropertiesObject, value);
			}
		}

		#endregion
	}
}

/*
 * Defines an abstract designer node for a standalone action, with its label, tooltip, enabling
 * condition, disable style, security, images, confirmation, multi-row selection and activity-log
 * settings. Every property except ActivityLogClass is stored and read through the inherited
 * GetPropertyValue and SetPropertyValue, keyed by a PropertyNames constant. The resolver
 * attributes name the other properties that a property's default, visibility or validity depends
 * on, so changing a property like Type or RowSelection can affect several others. The class-level
 * attributes declare the methods, variables, event and control the node contributes, each with a
 * name template built around {InternalName}. EffectiveRowSelection and GetConditionValue are the
 * only members that derive a value instead of passing one through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Method Defs
	// Each definition pairs a name with a type, a visibility, a template and a flag. Every
	// template embeds {InternalName}, so if that placeholder is filled with a node named Delete,
	// UserSub would read 'U_Delete' and ClickEvent &Delete_Action.Click.
	[MethodDef("ClickEvent", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true )]
	[MethodDef("ConfirmNo", MethodType_Enum.Method,  MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Method,  MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Method,  MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	#endregion

	#region Variable Defs
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	#endregion

	#region Event Def
	[MethodDef("Event", MethodType_Enum.SubroutineCall, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	#endregion

	#region Control Defs
	[ControlDef("ActionControl", ControlType_Enum.ColumnCell, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	#endregion
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator,  INodeValidProperty
	{
		//------------------------------------------------------------------------------------
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		#region Properties
		//------------------------------------------------------------------------------------
		/// <summary>
		/// Action's label.
		/// </summary>
		///
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver( PropertyNames.InternalName )]
		[BaseDesignerNodeVisibleResolver( PropertyNames.Type )]
		public string Caption
		{
			// The default is resolved from InternalName, and visibility from Type, so renaming the
			// node or changing its type can alter what this returns.
			get
			{
				// The value comes from the node's property store under the Caption key, not from a
				// field, so the getter and setter must keep using the same key.
				return GetPropertyValue<string>(PropertyNames.Caption);
			}
			set
			{
				SetPropertyValue(PropertyNames.Caption, value);
			}
		}

		//------------------------------------------------------------------------------------
		/// <summary>
		/// Indicates the event type only used for standalone action
		/// </summary>
		/// 
		[NodePropertyDefinitionAttribute]
		public EventTypeEnum EventType
		{
			// The value is stored under the EventType key and converted to the enum by the generic
			// read.
			get
			{
				return GetPropertyValue<EventTypeEnum>(PropertyNames.EventType);
			}
			set
			{
				SetPropertyValue(PropertyNames.EventType, value);
			}
		}

		//------------------------------------------------------------------------------------
		/// <summary>
		/// Action's mouse over label.
		/// </summary>
		///
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.InternalName + ":" + PropertyNames.Type)]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange)]
		public string Tooltip
		{
			get
			{
				// The default is resolved from both InternalName and Type, so either one can
				// change the default text.
				return GetPropertyValue<string>(PropertyNames.Tooltip);
			}
			set
			{
				SetPropertyValue(PropertyNames.Tooltip, value);
			}
		}

		//------------------------------------------------------------------------------------
		/// <summary>
		/// Alternate label. This value is used for language (pt in which Delete action is not shown)
		/// </summary>
		///
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.InternalName + ":" + PropertyNames.Type)]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange)]
		public string AlternateText
		{
			// This shares its default and visibility dependencies with Tooltip: InternalName and
			// Type for the default, OnParentChange for visibility.
			get
			{
				return GetPropertyValue<string>(PropertyNames.AlternateText);
			}
			set
			{
				SetPropertyValue(PropertyNames.AlternateText, value);
			}
		}

		//------------------------------------------------------------------------------------
		/// <summary>
		/// This property represent the expression associated to the condition of the enabling the detail
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			// DefaultValue(null) means this can be null when no condition was set, which
			// GetConditionValue handles.
			get
			{
				return GetPropertyValue<ConditionType>(PropertyNames.Condition);
			}
			set
			{
				SetPropertyValue(PropertyNames.Condition, value);
			}
		}

		//------------------------------------------------------------------------------------
		public string GetConditionValue(IPropertyBag propertyBag)
		{
			// The condition is read from the bag passed in rather than from this node's own store,
			// so the bag decides whose condition is returned.
			ConditionType condition = propertyBag.GetPropertyValue<ConditionType>(PropertyNames.Condition);
			// A missing condition gives null instead of an empty string. Otherwise string is
			// sealed, so the cast below must use an explicit conversion that ConditionType
			// defines.
			if (condition == null)
				return null;
			else
				return (string)condition;
		}
		//------------------------------------------------------------------------------------
		// This property has a default value depending of type
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.Type + ":" + PropertyNames.OnParentChange)]
		[BaseDesignerNodeValidResolver(PropertyNames.Type + ":" + PropertyNames.Condition)]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange + ":" + PropertyNames.Condition)]
		public DisableTypeEnum DisableType
		{
			// The default depends on Type and OnParentChange, and validity depends on Type and
			// Condition, so editing the condition can make a stored disable type invalid.
			get
			{
				return GetPropertyValue<DisableTypeEnum>(PropertyNames.DisableType);
			}
			set
			{
				SetPropertyValue(PropertyNames.DisableType, value);
			}
		}

		//------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("Security"), DefaultValue("")]
		public string EntityName
		{
			get
			{
				// This is the first of the Security settings. DefaultValue("") makes an empty
				// string the baseline rather than null.
				return GetPropertyValue<string>(PropertyNames.EntityName);
			}
			set
			{
				SetPropertyValue(PropertyNames.EntityName, value);
			}
		}
		//------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.EntityName)]
		[Category("Security")]
		public string TransactionName
		{
			get
			{
				// The default is resolved from EntityName, so a new entity name can change this
				// unless a value was set explicitly.
				return GetPropertyValue<string>(PropertyNames.TransactionName);
			}
			set
			{
				SetPropertyValue(PropertyNames.TransactionName, value);
			}
		}
		//------------------------------------------------------------------------------------
		[NodePropertyDefinition(Values="{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue ("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			get
			{
				// The value is a string limited by the definition to List, Display, Insert,
				// Update, Delete or None, and None is the default.
				return GetPropertyValue<string>(PropertyNames.StandardActivityType);
			}
			set
			{
				SetPropertyValue(PropertyNames.StandardActivityType, value);
			}
		}
		//------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("Security"), DefaultValue("")]
		[Description("User Activity")]
		public string ActivityName
		{
			get
			{
				// This is stored as free text under the ActivityName key. The definition lists no
				// allowed values for it.
				return GetPropertyValue<string>(PropertyNames.ActivityName);
			}
			set
			{
				SetPropertyValue(PropertyNames.ActivityName, value);
			}
		}

		//------------------------------------------------------------------------------------
		/// <summary>
		/// Action image
		/// </summary>

		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver(PropertyNames.Type)]
		[BaseDesignerNodeVisibleResolver(PropertyNames.Type)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get
			{
				// The reference settings tie this property to Image objects. Visibility and
				// validity both follow Type.
				return GetPropertyValue<KBObjectReference>(PropertyNames.Image);
			}
			set
			{
				SetPropertyValue(PropertyNames.Image, value);
			}
		}
		//------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver(PropertyNames.Type + ":" + PropertyNames.Condition + ":" + PropertyNames.DisableType)]
		[BaseDesignerNodeValidResolver(PropertyNames.Type + ":" + PropertyNames.Condition + ":" + PropertyNames.DisableType)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage
		{
			get
			{
				// Visibility and validity depend on Type, Condition and DisableType together, so
				// this image matters only for some combinations of those three.
				return GetPropertyValue<KBObjectReference>(PropertyNames.DisableImage);
			}
			set
			{
				SetPropertyValue(PropertyNames.DisableImage, value);
			}
		}
		//------------------------------------------------------------------------------------------
        [NodePropertyDefinition()]
        [Category("Confirm")]
        public ConfirmTypeEnum Confirm
        {
            get
            {
                // This is the Confirm category's switch. GenerateConfirmNoSubroutine and
                // ConfirmMessage both list Confirm as what decides their visibility.
                return GetPropertyValue<ConfirmTypeEnum>(PropertyNames.Confirm);
            }
            set
            {
                SetPropertyValue(PropertyNames.Confirm, value);
            }
        }
		//------------------------------------------------------------------------------------------
        [NodePropertyDefinition()]
        [Category("Confirm")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.Confirm)]
        [DefaultValue(false)]
        public bool GenerateConfirmNoSubroutine
        {
            get
            {
                // DefaultValue(false) means the flag stays off unless it is set explicitly.
                return GetPropertyValue<bool>(PropertyNames.GenerateConfirmNoSubroutine);
            }
            set
            {
                SetPropertyValue(PropertyNames.GenerateConfirmNoSubroutine, value);
            }
        }
		//------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("Confirm"), Description("Confirm Message Expression")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.Confirm)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string ConfirmMessage
		{
			get
			{
				// The message is held as an expression string under the ConfirmMessage key.
				return GetPropertyValue<string>(PropertyNames.ConfirmMessage);
			}
			set
			{
				SetPropertyValue(PropertyNames.ConfirmMessage, value);
			}
		}
		//------------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange)]
		public RowSelectionEnum RowSelection
		{
			get
			{
				// This is the raw stored choice. Generation-side checks should use
				// EffectiveRowSelection, which also accounts for whether the action is related to
				// a grid or freestyle.
				return GetPropertyValue<RowSelectionEnum>(PropertyNames.RowSelection);
			}
			set
			{
				SetPropertyValue(PropertyNames.RowSelection, value);
			}
		}
		//------------------------------------------------------------------------------------------
		public RowSelectionEnum EffectiveRowSelection()
		{
			// If the action is not related to a grid or freestyle, any stored selection is
			// ignored. For example, a stored non-None RowSelection on an unrelated action yields
			// None here.
			if (IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			else
				return RowSelectionEnum.None;
		}
		//------------------------------------------------------------------------------------------
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.RowSelection)] 
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get
			{
				// The allowed values are OnlyVisibleRows and AllSelectedRows. Visibility follows
				// RowSelection, so this scope only matters once a row selection is chosen.
				return GetPropertyValue<string>(PropertyNames.RowSelectionScope);
			}
			set
			{
				SetPropertyValue(PropertyNames.RowSelectionScope, value);
			}
		}
		//------------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange + ":" + PropertyNames.RowSelection)] 
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.RowSelection)]
		public string ErrorNoSelectLineMessage
		{
			get
			{
				// The default is resolved from RowSelection, so the default message can change
				// when the selection mode changes.
				return GetPropertyValue<string>(PropertyNames.ErrorNoSelectLineMessage);
			}
			set
			{
				SetPropertyValue(PropertyNames.ErrorNoSelectLineMessage, value);
			}
		}
		//------------------------------------------------------------------------------------------
		[NodePropertyDefinition()]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.OnParentChange + ":" + PropertyNames.RowSelection)] 
		[BaseDesignerNodeDefaultValueResolver(PropertyNames.RowSelection)]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get
			{
				// This has the same dependencies as ErrorNoSelectLineMessage: visibility from
				// OnParentChange and RowSelection, and the default from RowSelection.
				return GetPropertyValue<string>(PropertyNames.ErrorSelectMoreThanOneLineMessage);
			}
			set
			{
				SetPropertyValue(PropertyNames.ErrorSelectMoreThanOneLineMessage, value);
			}
		}
		//------------------------------------------------------------------------------------------
		#region Activity log

		#region  Activity log commondata
		[NodePropertyDefinition]
		[Category("K2B Activity Log"), Description("Activity log")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ActivityLogValue ActivityLogValue
		{
			// The setter is listed before the getter here. The order has no effect, and both use
			// the same ActivityLogValue key.
			set { SetPropertyValue(PropertyNames.ActivityLogValue, value); }
			get { return GetPropertyValue<ActivityLogValue>(PropertyNames.ActivityLogValue); }
		}

		/// <summary>
		/// Both default items and items are shown only according to ActivityLogValue, so that value
		/// governs the rest of the activity-log group.
		/// </summary>
		[NodePropertyDefinition]
		[Category("K2B Activity Log"), Description("Activity log default items")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.ActivityLogValue)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			// This is stored and read under its own key, separate from ActivityLogItems.
			set { SetPropertyValue(PropertyNames.ActivityLogDefaultItems, value); }
			get { return GetPropertyValue<ActivityLogDefaultItems>(PropertyNames.ActivityLogDefaultItems); }
		}

		[NodePropertyDefinition]
		[Category("K2B Activity Log"), Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver(PropertyNames.ActivityLogValue)]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The whole collection is replaced through the store. Changing items inside the
			// returned collection does not go through this setter.
			set { SetPropertyValue(PropertyNames.ActivityLogItems, value); }
			get { return GetPropertyValue<ActivityLogItemsCollection>(PropertyNames.ActivityLogItems); }
		}
		#endregion

		/// <summary>
		/// Unlike the other properties, this one names a definition type, and its accessors
		/// delegate to that type instead of the node's own store.
		/// </summary>
		[NodePropertyDefinition(Definition=typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Writes go through the shared Instance with this node passed in, so that class
			// decides how and where the value is kept.
			set { ActionActivityLogClassProperty.Instance.SetValue(this, value); }
			// Reads must use the same Instance as writes, or the value set above would not be
			// found.
			get { return ActionActivityLogClassProperty.Instance.GetValue(this); }
		}
		#endregion
		#endregion
	}
}

/*
 * Models a standalone web panel action for the designer. Each property is stored and read by a
 * string key equal to its name through GetPropertyValue/SetPropertyValue. The class attributes
 * describe methods, a control and variables whose names come from templates on InternalName.
 * GetDefaultValue computes a property's default by name, reading sibling values from the supplied
 * property bag, the node's parent, its container grid or the form part's WebPanelDesignerSettings.
 * EffectiveRowSelection and ActivityLogClass add derived reads on top of the stored values.
 */
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Concurrency;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Common.ProviderModel;
using Artech.Common.Util;
using Artech.Core.UI.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeModel;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.ActionGroup;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Language.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Components.GringInteroperableAction;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Bool, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Bool, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]

	[ControlDef("ActionControl", ControlType_Enum.ControlHandler, ControlVisibilityType_Enum.Private, "{InternalName}", true)]

	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction,
			IMethodsGenerator,
			IInitialize,
			IBaseDesignerNode,
			IVariablesGenerator,
			INodeValidProperty
	{
		/// <summary>
		/// Protected, so only derived action kinds build this node; both arguments go straight to
		/// NoSkipAction and this level adds no state of its own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) :
			base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// The computed default is InternalName split into words, which is the property its
		/// default-value resolver names.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("Caption", value); }
		}

		/// <summary>
		/// Besides being stored, EventType drives the ActivityLogValue default: an Enter event
		/// yields Inherited.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<EventTypeEnum>("EventType", value); }
		}

		/// <summary>
		/// The resolver names InternalName and Type, the two values GetDefaultValue reads here: a
		/// spaced InternalName for image actions, an empty string for any other type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Tooltip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("Tooltip", value); }
		}

		/// <summary>
		/// Defaults the same way as Tooltip, because the two cases in GetDefaultValue are
		/// identical, so editing only one makes them differ.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AlternateText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("AlternateText", value); }
		}

		/// <summary>
		/// The declared default is a null ConditionType, and both DisableType and DisableImage name
		/// Condition in their resolvers.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue((string)null)]
		public ConditionType Condition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConditionType>("Condition"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<ConditionType>("Condition", value); }
		}

		/// <summary>
		/// The computed default depends on the parent node: Disable inside a GridColumnsNode, Hide
		/// anywhere else.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		public DisableTypeEnum DisableType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<DisableTypeEnum>("DisableType", value); }
		}



		/// <summary>
		/// An empty string by default, and the computed default of TransactionName is a copy of
		/// this value.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EntityName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("EntityName", value); }
		}

		[NodePropertyDefinition]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("TransactionName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("TransactionName", value); }
		}

		/// <summary>
		/// Kept as a string rather than an enum, so only the Values list limits it, and None is the
		/// declared default.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("StandardActivityType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("StandardActivityType", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ActivityName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("ActivityName", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<KBObjectReference>("Image", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<KBObjectReference>("DisableImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<ConfirmTypeEnum>("Confirm", value); }
		}

		/// <summary>
		/// The computed default is the panel-wide ConfirmMessage from WebPanelDesignerSettings,
		/// read again each time it is asked for.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Description("Confirm Message Expression")]
		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("ConfirmMessage", value); }
		}

		/// <summary>
		/// This is the raw stored mode, and EffectiveRowSelection masks it to None when the action
		/// is not tied to a grid or freestyle.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<RowSelectionEnum>("RowSelection", value); }
		}

		/// <summary>
		/// Returns the stored RowSelection only while IsStandaloneActionRelatedToGridOrFreestyle is
		/// true, and None otherwise, so a mode left set on an unrelated action reads as no
		/// selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RowSelectionEnum EffectiveRowSelection()
		{
			return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// A string limited by its Values list, and its computed default is RowSelectionScope from
		/// the panel settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("RowSelectionScope", value); }
		}

		/// <summary>
		/// Its computed default is the panel settings' RowSelectionErrorNoSelectLineMessage.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// Its computed default is the panel settings'
		/// RowSelectionErrorSelectMoreThanOneLineMessage.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// The computed default is Inherited for Enter events and the panel-level activity log
		/// value for every other event type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("K2B Activity Log")]
		[Description("Activity log")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ActivityLogValue ActivityLogValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<ActivityLogValue>("ActivityLogValue", value); }
		}

		/// <summary>
		/// Its computed default depends on whether GetContainerGrid finds a grid around this node,
		/// so moving the action into or out of a grid changes it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("K2B Activity Log")]
		[Description("Activity log default items")]
		[BaseDesignerNodeVisibleResolver(nameof(ActivityLogValue))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems", value); }
		}

		[NodePropertyDefinition]
		[Category("K2B Activity Log")]
		[Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver(nameof(ActivityLogValue))]
		public ActivityLogItemsCollection ActivityLogItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems", value); }
		}

		/// <summary>
		/// Unlike the other properties, ActivityLogClass is not read through a name key but through
		/// the property object held in _activityLogClassProperty, indexed by this node.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// The cast to Property<string> throws InvalidCastException if the held object has any
			// other type, and the setter makes the same cast.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((LanviRa.Utils.Property<string>)_activityLogClassProperty.Value)[this]; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((LanviRa.Utils.Property<string>)_activityLogClassProperty.Value)[this] = value; }
		}

		/// <summary>
		/// Every handled name sets value and returns true, and any other name throws
		/// WebPanelDesignerException, so the method never returns false. Sibling values such as
		/// InternalName, Type and EntityName come from the properties bag passed in, not from this
		/// node's getters, whereas EventType, ParentNode and the container grid come from the node
		/// itself. Derived nodes can override it to add names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Shared by the four cases that read panel-wide settings, each of which fetches it
			// fresh from FormDesignerPart.
			WebPanelDesignerSettings settings;

			switch (propertyName)
			{
				// The is test is false for a null parent, so a node with no parent also gets Hide.
				case "DisableType":
					value = !(this.ParentNode is GridColumnsNode) ? DisableTypeEnum.Hide : DisableTypeEnum.Disable;
					return true;
				// The pattern puts a space between a lowercase letter and the uppercase letter
				// after it. For example, "ExportToPDF" becomes "Export To PDF", because "PD" and
				// "DF" are uppercase pairs and stay together.
				case "Caption":
					value = Jalnora.Common.Helpers.Str.RegexReplace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				// Only image actions get a generated tooltip, since a text action already shows
				// its caption.
				case "Tooltip":
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Jalnora.Common.Helpers.Str.RegexReplace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;
				case "AlternateText":
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Jalnora.Common.Helpers.Str.RegexReplace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;
				// A plain copy of EntityName, so an empty entity name gives an empty transaction
				// name.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				// The next four cases copy one field each from WebPanelDesignerSettings, so a
				// change to the panel settings shows up in every action that has no value of its
				// own.
				case "ConfirmMessage":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;
				case "RowSelectionScope":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
				case "ErrorNoSelectLineMessage":
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionErrorNoSelectLineMessage;
					return true;
				case nameof(ErrorSelectMoreThanOneLineMessage):
					settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionErrorSelectMoreThanOneLineMessage;
					return true;
				// This reads the node's own EventType rather than the bag. For any event other
				// than Enter, the Settings.ActivityLogValue property object is read against the
				// panel settings object, which is cast to IPropertyBag.
				case nameof(ActivityLogValue):
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Inherited : ((LanviRa.Utils.Property<ActivityLogValue>)Settings.ActivityLogValue).GetValue((IPropertyBag)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				// FromGrid when a container grid is found, and FromTransaction when
				// GetContainerGrid returns null.
				case nameof(ActivityLogDefaultItems):
					value = GetContainerGrid(this) != null ? LanviRa.Utils.ActivityLogDefaultItems.FromGrid : LanviRa.Utils.ActivityLogDefaultItems.FromTransaction;
					return true;
				// An unknown name is treated as an error rather than a missing default, and the
				// message carries both the property name and this node's Name.
				default:
					throw new WebPanelDesignerException(Resources.NodeMethodNotImplementedError.FormatWithParameters(propertyName, this.Name));
			}
		}
	}
}

/*
 * Defines the shared designer model for a standalone action node. Each editable setting is a
 * property stored in and read from the node's property bag under its own name, and GetDefaultValue
 * supplies a value when a property has none. Defaults come from three sources: the property bag
 * passed in (InternalName, Type, EntityName), this node's own state (parent node, event type,
 * enclosing grid), and the web panel designer settings reached through FormDesignerPart. The class
 * attributes declare a control, events, a sub and variables whose generated names are templates
 * built from {InternalName}. EffectiveRowSelection applies the stored row selection only when the
 * action relates to a grid or freestyle container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Component, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.OnlyForSubClass, "'U_{InternalName}'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IVariablesGenerator, IMethodsGenerator
	{
		/// <summary>
		/// The class is abstract, so only concrete action nodes are built. Both arguments go
		/// straight to the base constructor with no extra setup here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BaseStandaloneAction(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parentNode, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) 
			: base(parentNode, formDesignerPart)
		{ }

		#region properties
		/// <summary>
		/// The default is InternalName split into words by GetDefaultValue. Keep the "Caption" key
		/// used here in step with the matching case label there.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Caption"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// GetDefaultValue reads this property from the node itself to choose the ActivityLogValue
		/// default.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// Defaults to the split InternalName only when the bag's Type is Image; for any other type
		/// it defaults to an empty string.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Tooltip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Follows the same default rule as Tooltip: the split InternalName for Image actions and
		/// an empty string otherwise.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<string>("AlternateText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// With [DefaultValue(null)] there is no condition until one is set. The resolvers of
		/// DisableType and DisableImage both name Condition.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConditionType>("Condition"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// The default depends on where the node sits rather than on the bag: Disable when the
		/// parent is a GridColumnsNode, and Hide anywhere else.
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
			set { this.SetPropertyValue("DisableType", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EntityName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// Defaults to the bag's current EntityName, so an unset transaction name follows the
		/// entity. An empty EntityName gives an empty default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[Category("Security")]
		public string TransactionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("TransactionName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Stored as a plain string, offered from the six names listed in Values, with None as the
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
			set { this.SetPropertyValue("StandardActivityType", value); }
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
			set { this.SetPropertyValue("ActivityName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("Type")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Image"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// GetDefaultValue has no case for this property, so asking it for a default here reaches
		/// the throwing default branch.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DisableImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DisableImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("DisableImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// The default is DefaultConfirmMessage from WebPanelDesignerSettings. The visibility
		/// resolver names Confirm.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		[Description("Confirm Message Expression")]
		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ConfirmMessage", value); }
		}

		/// <summary>
		/// This is only the stored value. Code that needs the value in force should call
		/// EffectiveRowSelection, which returns None outside grid or freestyle contexts.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("RowSelection", value); }
		}

		/// <summary>
		/// A string limited to the two listed scopes. Its default is DefaultRowSelectionScope from
		/// the panel's WebPanelDesignerSettings.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[Category("MultiRow")]
		public string RowSelectionScope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// This message and the one below default to the matching Default... text in
		/// WebPanelDesignerSettings. Both name RowSelection in their resolvers.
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
			set { this.SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// The default is ActionFirst when GetContainerGrid finds no enclosing grid for this node,
		/// and GridNodeFirst when it finds one.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ActivityLogItems", value); }
		}

		/// <summary>
		/// The default is Inherit for Enter events. For any other EventType it is the
		/// ActivityLogValue held in the panel designer settings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ActivityLogValue", value); }
		}

		/// <summary>
		/// Derives the row selection actually in effect from the stored RowSelection and the node's
		/// relation to a grid or freestyle container.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RowSelectionEnum EffectiveRowSelection()
		{
			// Example: with RowSelection set to a non-None value on an action that is not related
			// to a grid or freestyle, the stored value is ignored and the result is None.
			if (IsStandaloneActionRelatedToGridOrFreestyle)
			{
				return RowSelection;
			}
			return RowSelectionEnum.None;
		}

		#endregion

		#region defaults

		/// <summary>
		/// For each handled name this sets value and returns true; this implementation never
		/// returns false, and unknown names throw instead. Some cases read the properties bag and
		/// others read this node, so for DisableType, ActivityLogValue and ActivityLogDefaultItems
		/// the bag passed in has no effect. Being virtual, subclasses can override it to handle
		/// further names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// The regex inserts a space between a lowercase letter and the uppercase
					// letter that follows it. For example, "SaveAndClose" becomes "Save And
					// Close", while "XMLExport" stays unchanged because no lowercase letter
					// precedes an uppercase one. A null InternalName makes Regex.Replace throw
					// ArgumentNullException.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "AlternateText":
					// Type is read from the bag as ActionTypeEnum. Only Image produces generated
					// text; for example, "PrintReport" gives "Print Report", and every other type
					// gives an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "DisableType":
					// This tests the runtime type of this node's parent, not a bag value. A parent
					// whose class derives from GridColumnsNode also yields Disable.
					value = ParentNode is GridColumnsNode ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
					return true;
				case "RowSelectionScope":
					{
						// Each settings-based case declares settings inside its own braces so the
						// same local name can be reused in every case without clashing.
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultRowSelectionScope;
						return true;
					}
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultErrorNoSelectLineMessage;
						return true;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultErrorSelectMoreThanOneLineMessage;
						return true;
					}
				// Copies EntityName from the passed bag at the moment the default is requested.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ConfirmMessage":
					{
						WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.DefaultConfirmMessage;
						return true;
					}
				case "ActivityLogValue":
					// Reaches the settings through WebPanelBuilderGenUtil rather than
					// GetSettingsProperties. EventType here is this node's own property, not a bag
					// value.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Inherit : WebPanelBuilderGenUtil.GetWebPanelDesignerSettings(FormDesignerPart).ActivityLogValue;
					return true;
				case "ActivityLogDefaultItems":
					// GetContainerGrid is handed this node, and a null result is taken to mean
					// there is no enclosing grid.
					value = GetContainerGrid(this) == null ? ActivityLogDefaultItems.ActionFirst : ActivityLogDefaultItems.GridNodeFirst;
					return true;
				// Also reached for properties declared in this class that have no case above, such
				// as Image, DisableImage, EntityName or Condition. The message is formatted from
				// the property name and this node.
				default:
					// If you fail here you're missing a property in the message bag that should be provided by a concrete class.
					throw new Exception.WebPanelDesignerException(string.Format(Constants.InvalidPropertyNameException, propertyName, this));
			}
		}
		#endregion
	}
}

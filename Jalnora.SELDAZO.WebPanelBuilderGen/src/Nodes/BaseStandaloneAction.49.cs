/*
 * Defines an abstract form-designer node for a standalone action in a web panel. Its class
 * attributes declare the control, variables and methods the node contributes, using templates
 * built on {InternalName}. Each property reads and writes a named entry in the node's property
 * store through the base GetPropertyValue and SetProperty calls. GetDefaultValue computes defaults
 * for many of these entries from other properties, the parent node, the web panel designer
 * settings or the KB object, and throws for any name it does not handle.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Common.Properties;
	using Artech.Core.Collections;
	using Artech.Core.UI;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Consts;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using LanviRa.Utils;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	[ControlDef("ActionControl", ControlType_Enum.On, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Only forwards the parent node and the designer part to the base class; this class adds
		/// no fields of its own, so all state lives in the inherited property store.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
		: base(parentNode, formDesignerPart)
		{

		}

		/// <summary>
		/// When unset, the default comes from GetDefaultValue, which splits InternalName into
		/// words, so an action named SaveOrder gets the caption "Save Order".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("Caption"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("Caption", value); }
		}

		/// <summary>
		/// Besides its own use, EventType changes the ActivityLogValue default: an Enter event
		/// defaults to no activity logging.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<EventTypeEnum>("EventType"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("EventType", value); }
		}

		/// <summary>
		/// Defaults to an empty string unless the action Type is Image, in which case it gets the
		/// same word-split InternalName as Caption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("Tooltip"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("Tooltip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string AlternateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("AlternateText"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("AlternateText", value); }
		}

		/// <summary>
		/// Null by default, meaning no condition is attached to the action.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ConditionType>("Condition"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("Condition", value); }
		}

		/// <summary>
		/// The default depends on where the node sits: Disable when the parent is a
		/// GridColumnsNode, Hide everywhere else.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<DisableTypeEnum>("DisableType"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("DisableType", value); }
		}

		[NodePropertyDefinition]
		[Category("Security")]
		[DefaultValue("")]
		public string EntityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("EntityName"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("EntityName", value); }
		}

		/// <summary>
		/// Defaults to the current EntityName, so the two match until TransactionName is set
		/// explicitly.
		/// </summary>
		[Category("Security")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("TransactionName"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("TransactionName", value); }
		}

		/// <summary>
		/// Stored as a string; the Values list limits it to List, Display, Insert, Update, Delete
		/// or None, with None as the default.
		/// </summary>
		[Category("Security")]
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		public string StandardActivityType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("StandardActivityType"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("StandardActivityType", value); }
		}

		[NodePropertyDefinition]
		[Description("User Activity")]
		[Category("Security")]
		[DefaultValue("")]
		public string ActivityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("ActivityName"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ActivityName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<KBObjectReference>("Image"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("Image", value); }
		}

		/// <summary>
		/// Visibility and validity both depend on Type, Condition and DisableType together, since a
		/// disabled image only matters when the action can be disabled.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DisableImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<KBObjectReference>("DisableImage"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("DisableImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ConfirmTypeEnum>("Confirm"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("Confirm", value); }
		}

		/// <summary>
		/// Default text is read from the WebPanelDesignerSettings of the designer part each time a
		/// default is requested.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Confirm Message Expression")]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("ConfirmMessage"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ConfirmMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<RowSelectionEnum>("RowSelection"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("RowSelection", value); }
		}

		/// <summary>
		/// Returns the stored RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle is
		/// true; otherwise it reports None whatever value is stored, so callers should use this
		/// method instead of reading RowSelection directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RowSelectionEnum EffectiveRowSelection()
		{
			return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// Accepts OnlyVisibleRows or AllSelectedRows; the default comes from the RowSelectionScope
		/// in the web panel designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("RowSelectionScope"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("RowSelectionScope", value); }
		}

		/// <summary>
		/// Default message is taken from the designer settings, and its visibility depends on the
		/// parent and on RowSelection.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("ErrorNoSelectLineMessage"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// Same defaulting and visibility rule as ErrorNoSelectLineMessage, using the settings'
		/// message for selecting more than one line.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// Default is None for Enter events; otherwise it is the ActivityLogValue of the KB object
		/// being designed.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ActivityLogValue ActivityLogValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ActivityLogValue", value); }
		}

		/// <summary>
		/// Defaults to Grid when the action sits inside a grid, and to Full otherwise.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ActivityLogDefaultItems", value); }
		}

		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { base.SetProperty("ActivityLogItems", value); }
		}

		/// <summary>
		/// Unlike the other properties, this one goes through ActivityLogClassProperty with the
		/// node itself as the property bag, not through the base GetPropertyValue and SetProperty.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ActivityLogClassProperty.GetValue((IPropertyBag)this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ActivityLogClassProperty.SetValue((IPropertyBag)this, value);
			}
		}

		/// <summary>
		/// Computes the default for one property name and returns true with the value in the out
		/// parameter. Every handled case returns true and any other name throws, so the method
		/// never returns false. Some cases read the passed properties bag (InternalName, Type,
		/// EntityName), while others read this node's own state (ParentNode, EventType,
		/// FormDesignerPart).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Scratch variable shared by the cases that read designer settings; each of those
			// cases fetches the settings again before using them.
			WebPanelDesignerSettings webPanelDesignerSettings;
			switch (propertyName)
			{
				case "Caption":
					// The pattern inserts a space only where a lowercase letter is followed by an
					// uppercase one. For example, "DoPDFExport" becomes "Do PDFExport", because
					// capitals in a row and digits are left joined.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Tooltip":
				case "AlternateText":
					// Non-image actions get an empty tooltip and alternate text; only image
					// actions show the word-split InternalName.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// The check uses this node's actual parent, not the properties bag, so moving
					// the node changes its default.
					if (ParentNode is GridColumnsNode)
					{
						value = DisableTypeEnum.Disable;
					}
					else
					{
						value = DisableTypeEnum.Hide;
					}
					return true;
				case "ConfirmMessage":
					webPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.ConfirmMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					webPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.ErrorNoSelectLineMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					webPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "RowSelectionScope":
					webPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = webPanelDesignerSettings.RowSelectionScope;
					return true;
				case "ActivityLogDefaultItems":
					// A non-null containing grid selects the smaller Grid item set.
					if (GetContainerGrid(this) != null)
					{
						value = ActivityLogDefaultItems.Grid;
					}
					else
					{
						value = ActivityLogDefaultItems.Full;
					}
					return true;
				case "ActivityLogValue":
					// EventType is read from this node. For non-Enter events the value is
					// inherited from the form's KB object through ActivityLogValueProperty.
					value = ((EventType == EventTypeEnum.Enter) ? ActivityLogValue.None : ActivityLogValueProperty.GetValue((IPropertyBag)FormDesignerPart.KBObject));
					return true;
				case "TransactionName":
					// Reads EntityName from the passed bag, so the default follows the value in
					// that bag even if it differs from this node's stored one.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}
			// Reached for any property name without a case above; the message includes the name
			// and the designer definition so a missing default can be found.
			throw new WebPanelDesignerException(string.Format(WebPanelDesignerMessages.DEFAULT_VALUE_NOT_IMPLEMENTED, propertyName, base.GetWebPanelDesignerDefinition()));
		}
	}
}

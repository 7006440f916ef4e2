/*
 * Defines the designer-editable properties of a standalone action node and computes their default
 * values. Each property is read and written by name through the node's property bag. The class
 * attributes declare the generated sub, events, control and variables, each named from the node's
 * InternalName. GetDefaultValue derives each default in one of four ways: from InternalName, from
 * another value in the supplied bag, from the designer's WebPanelDesignerSettings, or from where
 * the node sits in the tree. EffectiveRowSelection lets the stored RowSelection take effect only
 * for actions tied to a grid or freestyle.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Actions;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Platform;
using Artech.Architecture.Common.EntityName;
using Jalnora.SELDAZO.Common.References;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.References.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]			
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Adds no state of its own; the parent node and form designer part go straight to the base
		/// action.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)	: base(parentNode, formDesignerPart)
		{
		}
		#region Public Properties
		/// <summary>
		/// The Caption case of GetDefaultValue builds the default from InternalName, the property
		/// named in the default-value resolver attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// The Tooltip case of GetDefaultValue fills in text only for Image-type actions; other
		/// types get an empty string.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[NodePropertyDefinition]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// Declared default is null, so an action with no condition has nothing to evaluate.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Default depends on placement: Disable under a GridColumnsNode, Hide anywhere else.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[NodePropertyDefinition]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// Defaults to the current EntityName, so the two match until one is edited.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[Category("Security")]
		public string TransactionName
		{			
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Stored as a string restricted to the listed values rather than as an enum; "None" is the
		/// declared default.
		/// </summary>
		[NodePropertyDefinition(Values="{List;Display;Insert;Update;Delete;None}")]
		[Category("Security")]
		[DefaultValue("None")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Description("User Activity")]
		[Category("Security")]		
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Visibility and validity depend on Type, Condition and DisableType together, the same
		/// three properties named in both resolver attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// The default is not a literal but the ConfirmMessageExpression read from the designer
		/// settings.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Confirm Message Expression")]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}
		/// <summary>
		/// Returns RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle holds and None
		/// otherwise, so a RowSelection value stored on an unrelated action is ignored.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			return RowSelectionEnum.None;
		}
		/// <summary>
		/// The default comes from MultirowActionSelectAllRows in the designer settings; allowed
		/// values are OnlyVisibleRows and AllSelectedRows.
		/// </summary>
		[NodePropertyDefinition(Values="{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// The default is the designer setting MultirowActionNoRowSelectedMessageExpression;
		/// visibility depends on OnParentChange and RowSelection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// Defaults to the value set on the KB object, except for Enter events, where it falls back
		/// to the type's default.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Activity log")]
		[Category("K2B Activity Log")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Activity log default items")]
		[Category("K2B Activity Log")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Description("Activity log items")]
		[Category("K2B Activity Log")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		/// <summary>
		/// Unlike the other properties, reads and writes go through the shared
		/// ActionActivityLogClassProperty instance over the Properties bag, not through
		/// GetPropertyValue and SetPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get{ return ActionActivityLogClassProperty.Instance.GetValue(Properties);}
			set{ ActionActivityLogClassProperty.Instance.SetValue(Properties, value);}
		}
		#endregion

		/// <summary>
		/// Every handled name sets value and returns true; an unhandled name throws instead of
		/// returning false. Most cases read the supplied bag, but ActivityLogValue, DisableType and
		/// ActivityLogDefaultItems use this node's own EventType, Parent and containing grid.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Puts a space between each lowercase letter and the uppercase letter after
					// it: "newOrderID" becomes "new Order ID". Runs of capitals stay joined, so
					// "HTMLExport" is unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "RowSelectionScope":
					{
						// Settings are fetched again on each call, so a changed setting affects
						// the next default computed.
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.MultirowActionSelectAllRows;
						return true;
					}
				case "Tooltip":
					// Only Image actions get a generated tooltip; every other Type yields an empty
					// string, not null.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "AlternateText":
					// Same rule as Tooltip: a spaced InternalName for Image actions, an empty
					// string otherwise.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "TransactionName":
					// Read from the supplied bag, so the default follows the EntityName value
					// stored there.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						// A message expression from the designer settings, shared by every
						// multirow action that keeps the default.
						value = settings.MultirowActionNoRowSelectedMessageExpression;
						return true;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						// Also a settings-wide expression, used as the default error when more
						// than one row is selected.
						value = settings.MultirowActionMoreThanOneRowSelectedMessageExpression;
						return true;
					}
				case "ConfirmMessage":
					{
						WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						// Also taken from settings, so every action left on the default shows the
						// same confirm message.
						value = settings.ConfirmMessageExpression;
						return true;
					}
				case "DisableType":
					{
						// Only the direct parent is tested; an action nested deeper inside grid
						// columns still gets Hide.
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
				case "ActivityLogValue":
					// An Enter event never inherits the object-level activity log setting.
					value = this.EventType == EventTypeEnum.Enter ? default(ActivityLogValue) : ActionActivityLogProperty.Instance.GetValue(FormDesignerPart.KBObject);
					return true;
				case "ActivityLogDefaultItems":
					{
						// GetContainerGrid finds a containing grid, so this looks beyond the
						// direct parent, unlike the DisableType case.
						if ((GetContainerGrid(this) != null))
						{
							value = ActivityLogDefaultItems.Record;
						}
						else
						{
							value = ActivityLogDefaultItems.Level;
						}
					}
					return true;
			}
			// The message carries both the property name and the node details, so a name with no
			// case here is easy to trace.
			throw new WebPanelDesignerException(String.Format(EngineMessages.NO_DEFAULT_VALUE, propertyName, this.GetNodeInformation()));
		}
	}
}

/*
 * Serves as the shared base for standalone actions in a web panel designer. The class attributes
 * declare the activity variable, the event blocks, the subroutines, the action variable and the
 * control that generators emit for each action, with names built from the node's InternalName.
 * Every designer property stores and reads its value by a string key through GetPropertyValue and
 * SetPropertyValue, so each key must match its property name. Resolver attributes name, separated
 * by colons, the properties each resolver refers to. GetDefaultValue computes defaults from
 * InternalName, Type, EntityName, the parent node, the container grid and the web panel designer
 * settings.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Annotations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Annotations.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Messages;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.SDPanel.Actions;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebForm.Actions;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.EventBlock, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		#region Constructor

		/// <summary>
		/// Hands the parent node and form designer part to the base node and adds no state of its
		/// own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// The default is InternalName split into words (see GetDefaultValue), and visibility is
		/// resolved against Type.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		public string Caption
		{
			// The key string is the bag entry, so renaming the property without renaming the key
			// would split reads from stored values.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// Defaults to null, so an action carries no condition until one is set.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(null)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// The default depends on where the node sits: Disable under a grid-columns parent and Hide
		/// elsewhere. Validity is resolved against Type and Condition, and visibility against the
		/// parent and Condition.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { SetPropertyValue("DisableType", value); }
		}

		[System.ComponentModel.Category("Security")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// Defaults to the current EntityName, read from the property bag passed to
		/// GetDefaultValue.
		/// </summary>
		[System.ComponentModel.Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[NodePropertyDefinition]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Values limits the choice to the six listed names, with None as the default.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[System.ComponentModel.Category("Security")]
		[System.ComponentModel.DefaultValue("None")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Security")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		/// <summary>
		/// Validity and visibility both depend on Type, Condition and DisableType together.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>("DisableImage"); }
			set { SetPropertyValue("DisableImage", value); }
		}

		#region Confirm

		[Category("Confirm")]
		[NodePropertyDefinition]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); }
			set { SetPropertyValue("Confirm", value); }
		}

		/// <summary>
		/// The default comes from the DefaultMessage setting of the web panel designer, and
		/// visibility follows Confirm.
		/// </summary>
		[Description("Confirm Message Expression")]
		[System.ComponentModel.Category("Confirm")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#endregion

		#region MultiRow

		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}

		/// <summary>
		/// Returns the configured RowSelection only while
		/// IsStandaloneActionRelatedToGridOrFreestyle holds. Otherwise it returns None, so a stored
		/// RowSelection on an unrelated action has no effect through this method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
			{
				return RowSelection;
			}
			return RowSelectionEnum.None;
		}

		/// <summary>
		/// Limited to the two listed scopes. The default comes from DefaultRowSelectionScope in the
		/// designer settings.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// The default comes from DefaultErrorMessageRowSelection in the designer settings, and
		/// visibility depends on the parent and RowSelection.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// The default comes from DefaultErrorMessageMoreThanOneRowSelection in the designer
		/// settings.
		/// </summary>
		[NodePropertyDefinition]
		[Category("MultiRow")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		#endregion

		#region Activity Log

		/// <summary>
		/// The default is Disabled for Enter events and otherwise the activity log value of the
		/// top-level KB object.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("K2B Activity Log")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		/// <summary>
		/// The default is All when no container grid is found and Select when one is.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("K2B Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		[NodePropertyDefinition()]
		[Category("K2B Activity Log")]
		[Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		#endregion
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns true with a value for each property name it handles and never returns false. Any
		/// other name throws. Caption, Tooltip, AlternateText and TransactionName read from the
		/// given property bag. DisableType, ActivityLogValue and ActivityLogDefaultItems read from
		/// this node itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings panelDesignerSettings;

			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// For example, "DeleteCustomer" becomes "Delete Customer", while "HTMLPage"
					// stays unchanged because no lowercase letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				case "Tooltip":
					// Only image actions get a derived tooltip. Every other Type gets an empty
					// string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;

				case "AlternateText":
					// Follows the same rule as Tooltip: text derived from InternalName for image
					// actions, empty otherwise.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;

				case "DisableType":
					// The test uses the parent KB object's runtime type, so only a GridColumnsNode
					// parent yields Disable.
					if (this.ParentKBObject is GridColumnsNode)
					{
						value = DisableTypeEnum.Disable;
					}
					else
					{
						value = DisableTypeEnum.Hide;
					}
					return true;

				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "ConfirmMessage":
					// Assumes TopFormDesignerPart is a FormDesignerPart, since the settings are
					// read through that cast. The four settings-based cases each repeat this
					// lookup.
					panelDesignerSettings = (this.TopFormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = panelDesignerSettings.DefaultMessage;
					return true;

				case "RowSelectionScope":
					panelDesignerSettings = (this.TopFormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = panelDesignerSettings.DefaultRowSelectionScope;
					return true;

				case "ErrorNoSelectLineMessage":
					panelDesignerSettings = (this.TopFormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = panelDesignerSettings.DefaultErrorMessageRowSelection;
					return true;

				case "ErrorSelectMoreThanOneLineMessage":
					panelDesignerSettings = (this.TopFormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = panelDesignerSettings.DefaultErrorMessageMoreThanOneRowSelection;
					return true;

				case "ActivityLogValue":
					// Uses the EventType stored on this node, not the one in the property bag, to
					// pick Disabled for Enter events.
					value = (EventType == EventTypeEnum.Enter) ? ActivityLogValue.Disabled : K2BActivityLog.GetActivityLogValue(this.TopFormDesignerPart.KBObject);
					return true;

				case "ActivityLogDefaultItems":
					// GetContainerGrid is searched from this node, and a null result means the
					// action is not inside a grid.
					value = (GetContainerGrid(this) == null) ? ActivityLogDefaultItems.All : ActivityLogDefaultItems.Select;
					return true;
			}
			// Reached for any property name without a case, and reports the name together with
			// this node's Name through the localized NoDefaultValueProperty message.
			throw new WebPanelDesignerException(string.Format(MessagesSelector.GetValue(Messages.MessagesDefault.NoDefaultValueProperty), propertyName, this.Name));
		}
		#endregion
	}
}

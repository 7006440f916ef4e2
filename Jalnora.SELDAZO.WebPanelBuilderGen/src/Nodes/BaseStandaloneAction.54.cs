/*
 * Abstract designer node for a web-panel action that stands on its own and is not skipped. Its
 * properties are stored by name through GetPropertyValue and SetPropertyValue. The class
 * attributes declare the generated methods, variables and label control, each named by a template
 * built on {InternalName}. Resolver attributes on each property name the other properties that
 * decide its visibility, validity or default. GetDefaultValue computes the default for each name
 * it handles: some come from InternalName and Type in the supplied property bag, some from
 * panel-wide WebPanelDesignerSettings, and some from where this node sits (its parent, a container
 * grid, or its EventType).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Media;
using Artech.Architecture.UI.Framework.AreaDefinitions;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Properties.DesignTime;
using Artech.Architecture.Common.Services;
using Artech.Common.Windows.Forms.PropertySheet;
using Artech.Architecture.Common.Objects.Property;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Property;
using Jalnora.SELDAZO.ObjectDesigner.Templates.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Node.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO;
using LanviRa.Utils;
using LanviRa.Utils.WinForms;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each template embeds {InternalName}. If that placeholder is replaced by the node's
	/// InternalName, a node named Save yields the sub 'U_Save', the event 'E_Save', the variable
	/// Save_Action and the click event &amp;Save_Action.Click.
	/// </summary>
	[MethodDefAttribute("UserSub", MethodType_Enum.TEMPLATE, MethodVisibilityType_Enum.PROTECTED, "'U_{InternalName}'", false)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.NO_TEMPLATE, MethodVisibilityType_Enum.PRIVATE, "&{InternalName}_Action.Click", true)]
	[VariableDefAttribute("Activity")]
	[ControlDefAttribute("ActionControl", ControlType_Enum.LABEL, ControlVisibilityType_Enum.PUBLIC, "{InternalName}", true)]
	[MethodDefAttribute("Event", MethodType_Enum.NO_TEMPLATE, MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}'", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_Action", true)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.TEMPLATE, MethodVisibilityType_Enum.PRIVATE, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator
	{
		#region Constructor
		/// <summary>
		/// Only forwards both arguments to the base constructor. This class keeps no fields of its
		/// own beyond the property bag behind the accessors.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}
		#endregion

		#region Properties

		#region Caption

		/// <summary>
		/// Visibility depends on Type. The default comes from InternalName through the "Caption"
		/// case of GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Caption
		{
			get
			{
				return GetPropertyValue<string>("Caption");
			}

			set
			{
				SetPropertyValue("Caption", value);
			}
		}

		#endregion

		#region EventType

		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get
			{
				return GetPropertyValue<EventTypeEnum>("EventType");
			}

			set
			{
				SetPropertyValue("EventType", value);
			}
		}
		#endregion

		#region Tooltip

		/// <summary>
		/// The default depends on both InternalName and Type. Only an Image action gets a non-empty
		/// default; every other type gets an empty string.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[NodePropertyDefinition]
		public string Tooltip
		{
			get
			{
				return GetPropertyValue<string>("Tooltip");
			}

			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}

		#endregion

		#region AlternateText

		/// <summary>
		/// Follows the same default rule as Tooltip: the spaced-out InternalName for Image actions,
		/// an empty string otherwise.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[NodePropertyDefinition]
		public string AlternateText
		{
			get
			{
				return GetPropertyValue<string>("AlternateText");
			}
			set
			{
				SetPropertyValue("AlternateText", value);
			}
		}
		#endregion

		#region Condition

		/// <summary>
		/// The declared default is a null reference, not an empty ConditionType.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue((string)null)]
		public ConditionType Condition
		{
			get
			{
				return GetPropertyValue<ConditionType>("Condition");
			}

			set
			{
				SetPropertyValue("Condition", value);
			}
		}
		#endregion

		#region DisableType
		/// <summary>
		/// The default is chosen by the node's parent in GetDefaultValue. Validity is checked
		/// against both Type and Condition.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[NodePropertyDefinition]
		public DisableTypeEnum DisableType
		{
			get
			{
				return GetPropertyValue<DisableTypeEnum>("DisableType");
			}

			set
			{
				SetPropertyValue("DisableType", value);
			}
		}

		#endregion


		#region EntityName

		/// <summary>
		/// Has a plain empty-string default and no default-value resolver, so GetDefaultValue has
		/// no case for it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Security")]
		[DefaultValue("")]
		public string EntityName
		{
			get
			{
				return GetPropertyValue<string>("EntityName");
			}

			set
			{
				SetPropertyValue("EntityName", value);
			}
		}
		#endregion

		#region TransactionName

		/// <summary>
		/// The default copies EntityName from the same property bag. An empty EntityName therefore
		/// gives an empty TransactionName.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get
			{
				return GetPropertyValue<string>("TransactionName");
			}

			set
			{
				SetPropertyValue("TransactionName", value);
			}
		}
		#endregion

		#region StandardActivityType

		/// <summary>
		/// Held as a string, not an enum. The allowed values are the ones listed in the attribute,
		/// and the default is "None".
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[Category("Security")]
		[DefaultValue("None")]
		public string StandardActivityType
		{
			get
			{
				return GetPropertyValue<string>("StandardActivityType");
			}

			set
			{
				SetPropertyValue("StandardActivityType", value);
			}
		}
		#endregion

		#region ActivityName

		[Description("User Activity")]
		[NodePropertyDefinition]
		[Category("Security")]
		[DefaultValue("")]
		public string ActivityName
		{
			get
			{
				return GetPropertyValue<string>("ActivityName");
			}

			set
			{
				SetPropertyValue("ActivityName", value);
			}
		}
		#endregion

		#region Image

		/// <summary>
		/// Both visibility and validity are resolved from Type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Image");
			}

			set
			{
				SetPropertyValue("Image", value);
			}
		}
		#endregion


		#region DisableImage

		/// <summary>
		/// Visibility and validity depend on Type, Condition and DisableType together, unlike
		/// Image, which depends on Type alone.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DisableImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DisableImage");
			}

			set
			{
				SetPropertyValue("DisableImage", value);
			}
		}

		#endregion

		#region Confirm

		/// <summary>
		/// The Confirm setting controls whether ConfirmMessage below is shown.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get
			{
				return GetPropertyValue<ConfirmTypeEnum>("Confirm");
			}

			set
			{
				SetPropertyValue("Confirm", value);
			}
		}
		#endregion

		#region ConfirmMessage
		/// <summary>
		/// Shown depending on Confirm. The default is the panel-wide ConfirmMessage from
		/// WebPanelDesignerSettings.
		/// </summary>
		[Description("Confirm Message Expression")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get
			{
				return GetPropertyValue<string>("ConfirmMessage");
			}

			set
			{
				SetPropertyValue("ConfirmMessage", value);
			}
		}
		#endregion

		#region RowSelection
		/// <summary>
		/// This stores the designer setting. Use EffectiveRowSelection when the value must reflect
		/// whether the action is tied to a grid or freestyle.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get
			{
				return GetPropertyValue<RowSelectionEnum>("RowSelection");
			}

			set
			{
				SetPropertyValue("RowSelection", value);
			}
		}
		#endregion
		#region EffectiveRowSelection
		/// <summary>
		/// Returns the stored RowSelection only while IsStandaloneActionRelatedToGridOrFreestyle is
		/// true; otherwise it returns None. For example, an action with RowSelection set but no tie
		/// to a grid or freestyle reports None here.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle)
			{
				return RowSelection;
			}
			else
			{
				return RowSelectionEnum.None;
			}
		}
		#endregion

		#region RowSelectionScope
		/// <summary>
		/// Shown depending on RowSelection. The default is RowSelectionScope read from the panel
		/// settings.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string RowSelectionScope
		{
			get
			{
				return GetPropertyValue<string>("RowSelectionScope");
			}

			set
			{
				SetPropertyValue("RowSelectionScope", value);
			}
		}
		#endregion

		#region ErrorNoSelectLineMessage

		/// <summary>
		/// Visible depending on the parent and RowSelection. The default is the panel-wide
		/// ErrorNoSelectLineMessage.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get
			{
				return GetPropertyValue<string>("ErrorNoSelectLineMessage");
			}

			set
			{
				SetPropertyValue("ErrorNoSelectLineMessage", value);
			}
		}
		#endregion

		#region ErrorSelectMoreThanOneLineMessage

		/// <summary>
		/// Same visibility rule as ErrorNoSelectLineMessage. The default is the panel-wide
		/// ErrorSelectMoreThanOneLineMessage.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get
			{
				return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage");
			}

			set
			{
				SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value);
			}
		}
		#endregion

		#region ActivityLogValue

		/// <summary>
		/// The default depends on EventType: Undefined for Enter, otherwise the value from
		/// EventLogValueProp.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[Category("K2B Activity Log")]
		[Description("Activity log")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public ActivityLogValue ActivityLogValue
		{
			get
			{
				return GetPropertyValue<ActivityLogValue>("ActivityLogValue");
			}
			set
			{
				SetPropertyValue("ActivityLogValue", value);
			}
		}
		#endregion
		#region ActivityLogDefaultItems

		/// <summary>
		/// Visible depending on ActivityLogValue. The default is GridRow inside a container grid
		/// and Panel otherwise.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Category("K2B Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get
			{
				return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems");
			}
			set
			{
				SetPropertyValue("ActivityLogDefaultItems", value);
			}
		}
		#endregion

		#region ActivityLogItems
		/// <summary>
		/// Has no default-value resolver, and GetDefaultValue has no case for it.
		/// </summary>
		[Category("K2B Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[NodePropertyDefinition]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get
			{
				return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems");
			}
			set
			{
				SetPropertyValue("ActivityLogItems", value);
			}
		}
		#endregion

		/// <summary>
		/// Skips the generic property bag. Reads and writes go through the shared
		/// ActionActivityLogClassProperty instance, which also serves as the property's Definition
		/// type.
		/// </summary>
		[NodePropertyDefinition(Definition=typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
        {
			set
            {
				ActionActivityLogClassProperty.Instance.SetValue(this, value);
            }
			get
			{
				return ActionActivityLogClassProperty.Instance.GetValue(this);
			}
        }

		#endregion  	
				
		#region Methods

		#region GetDefaultValue
		/// <summary>
		/// Returns true for every name it handles and sets value through the out parameter.
		/// InternalName, Type and EntityName are read from the supplied properties bag.
		/// DisableType, ActivityLogValue and ActivityLogDefaultItems instead use this node's own
		/// Parent, EventType and container grid.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// The pattern puts a space between a lowercase letter and the uppercase letter
					// after it. So SaveAndClose becomes "Save And Close", while URLLink is left
					// unchanged because no lowercase letter is followed by an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return true;

					// For any Type other than Image, the computed text is discarded and the
					// default is empty.
					value = String.Empty;
					return true;

				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				case "AlternateText":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return true;

					value = String.Empty;
					return true;

				case "ErrorNoSelectLineMessage":
					{
						// The settings are read from FormDesignerPart each time this case runs, so
						// the default follows the panel's current WebPanelDesignerSettings.
						var panelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = panelSettings.ErrorNoSelectLineMessage;
						return true;
					}

				case "ErrorSelectMoreThanOneLineMessage":
					{
						var panelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = panelSettings.ErrorSelectMoreThanOneLineMessage;
						return true;
					}

				case "RowSelectionScope":
					{
						var panelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
						value = panelSettings.RowSelectionScope;
						return true;
					}

				case "ConfirmMessage":
				{
					var panelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = panelSettings.ConfirmMessage;
					return true;
				}

				case "TransactionName":
				{
					// Copies EntityName as stored in the bag; no check for null or empty is made.
					value = properties.GetPropertyValue<string>("EntityName");
						return true;
				}
				case "DisableType":
					// Any parent that is not a GridColumnsNode, including a null parent, gives
					// Hide. Only actions placed directly under grid columns default to Disable.
					if (!(this.Parent is GridColumnsNode))
					{
						value = DisableTypeEnum.Hide;
						return true;
					}
					value = DisableTypeEnum.Disable;
					return true;
				case "ActivityLogValue":
					{
						// Enter events default to Undefined. Any other EventType takes its value
						// from EventLogValueProp for this node.
						value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Undefined : EventLogValueProp.Instance.GetValue(this);
						return true;
					}
				case "ActivityLogDefaultItems":
					{
						// A non-null container grid from GetContainerGrid(this) means the log
						// defaults to the grid row; otherwise it defaults to the panel.
						if (GetContainerGrid(this) != null)
						{
							value = ActivityLogDefaultItems.GridRow;
							return true;
						}
						value = ActivityLogDefaultItems.Panel;
						return true;
					}				
				default:
					// Any name without a case here, such as "Image" or "EntityName", throws a
					// WebPanelDesignerException. The message is formatted with the property name
					// and this node's InternalName.
					throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, InternalName));
			}
		}

		#endregion

		#endregion
	}
}

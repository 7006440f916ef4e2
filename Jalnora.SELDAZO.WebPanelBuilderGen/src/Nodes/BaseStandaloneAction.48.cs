/*
 * Declares an abstract designer node for a standalone web panel action. Its class attributes
 * describe the variables, control, events and subroutines tied to the node, with names built from
 * "{InternalName}". Each property stores its value in the node's property bag under a string key
 * that matches the property name. The exception is ActivityLogClass, which goes through a shared
 * property definition. GetDefaultValue supplies the fallback value for each property whose name it
 * matches, reading other bag values, this node's position in the tree or the settings of the
 * owning FormDesignerPart, and throws for any other name.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.WizardUI;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.GenexusProgram;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Standards;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Docs;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dependency;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Tag;
using Jalnora.SELDAZO.ObjectDesigner.Tasks;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.VisualStyle;
using Jalnora.Common.Controls;
using Jalnora.Core.UI.Framework.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.GXplorer.Common;
using Jalnora.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tag;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType.Action, ControlVisibilityType.Protected, "{InternalName}")]
	[VariableDef("Action", VariableVisibilityType.Protected, "{InternalName}_Action")]
	[MethodDef("Event", MethodType.Event, MethodVisibilityType.Protected, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType.Event, MethodVisibilityType.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType.Subroutine, MethodVisibilityType.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType.Subroutine, MethodVisibilityType.Private, "'U_{InternalName}'")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		#region BaseDesignerNet extension methods
		/// <summary>
		/// The default comes from InternalName: GetDefaultValue's "Caption" case splits it at
		/// lowercase-to-uppercase boundaries.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			// The bag key must stay identical to the case label in GetDefaultValue, or the default
			// lookup falls through to the exception.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		#endregion
		
		#region nodeProperties
		
		/// <summary>
		/// Read directly by GetDefaultValue's "ActivityLogValue" case, so a node with Enter as its
		/// event type gets no activity log by default.
		/// </summary>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { SetPropertyValue("EventType", value); }
		}
		
		/// <summary>
		/// Defaults to an empty string unless the bag's Type is Image; for an Image action it
		/// defaults to the spaced-out InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}
		
		/// <summary>
		/// Has no default resolver, so its default comes only from the DefaultValue attribute.
		/// </summary>
		[DefaultValue(null)]
		[NodePropertyDefinition]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}
		
		/// <summary>
		/// Defaults to Disable when the parent is a GridColumnsNode and to Hide otherwise.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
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
		/// Defaults to the bag's EntityName, which itself defaults to an empty string.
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
		/// Stores one of the six listed strings, not an enum, with "None" as the default.
		/// </summary>
		[DefaultValue("None")]
		[NodePropertyDefinition(Values="{List;Display;Insert;Update;Delete;None}")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}
		
		[DefaultValue("")]
		[NodePropertyDefinition]
		[Description("User Activity")]
		[Category("Security")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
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
		
		[NodePropertyDefinition]
		[Description("Confirm Message Expression")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Category("Confirm")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<string>("ConfirmMessage"); }
			set { SetPropertyValue("ConfirmMessage", value); }
		}

		#region MultiRow properties
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); }
			set { SetPropertyValue("RowSelection", value); }
		}
		
		/// <summary>
		/// Gives the stored RowSelection only when IsStandaloneActionRelatedToGridOrFreestyle is
		/// true. Otherwise it gives None whatever was stored, so a saved value survives while the
		/// node is not related to a grid or freestyle.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
		}
		
		
		/// <summary>
		/// The default comes from the designer settings' NewGridSelectionScopeProperty, always read
		/// under GxLanguage.English.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition(Values="{OnlyVisibleRows;AllSelectedRows}")]
		[Category("MultiRow")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { SetPropertyValue("RowSelectionScope", value); }
		}
		/// <summary>
		/// This message and ErrorSelectMoreThanOneLineMessage below both default to the matching
		/// text in WebPanelDesignerSettings.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}
		#endregion

		#region activitylogproperty
		/// <summary>
		/// Defaults to None for Enter events and otherwise to the value configured in the designer
		/// editor settings for this FormDesignerPart.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Activity log")]
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ActivityLogValue ActivityLogValue
		{
            get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        /// <summary>
        /// Defaults to a variant that adds grid keys when GetContainerGrid finds a grid, and to the
        /// plain action-name variant otherwise.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Activity log default items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
        {
            get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        [NodePropertyDefinition]
        [Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }
        
        /// <summary>
        /// Unlike the other properties, reads and writes through the ActivityLogClassProperty
        /// singleton against this node's Properties bag.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get {return ActivityLogClassProperty.Instance.GetValue(Properties);}
			set {ActivityLogClassProperty.Instance.SetValue(Properties, value);}
		}
		#endregion
		#endregion
		/// <summary>
		/// Protected because the class is abstract; both arguments are passed to the base node
		/// unchanged.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) 
            	: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// Returns true with the default for each property name handled below, or throws for any
		/// other name. Values that depend on sibling properties are read from the passed properties
		/// bag, while EventType, Parent and GetContainerGrid are read from this node itself.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;
			switch(propertyName) 
			{
				case "ErrorNoSelectLineMessage":
				{
					// Settings are fetched separately inside each case that needs them, so cases
					// that do not use them skip the lookup.
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;
				}
				case "ErrorSelectMoreThanOneLineMessage":
				{
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;
				}
				case "Caption":
					// Inserts a space between a lowercase letter and the uppercase letter after
					// it. For example, "ShowCustomerList" matches "wC" and "rL" and becomes "Show
					// Customer List", while runs of capitals such as "URLField" stay unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ActivityLogValue":
					// Uses this node's EventType property rather than a value from the passed bag.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : WebPanelDesignerEditorFactory.GetDesignerEditorSettings().ActivityLogValue.GetValue(FormDesignerPart);
					return true;
				case "ActivityLogDefaultItems":
					// A non-null container grid means the node sits inside a grid, so grid keys
					// are added to the default logged items.
					if (GetContainerGrid() != null)
						value = ActivityLogDefaultItems.ActionNameDotInternalNameAndGridKeys;
					else
						value = ActivityLogDefaultItems.ActionNameDotInternalName;
					return true;
				case "Tooltip":
					// Tooltip and AlternateText share the same rule: empty text for any action
					// type other than Image, and the spaced-out InternalName for Image.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					// Copies whatever EntityName currently holds, so TransactionName tracks it
					// until it is set explicitly.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// The check is on the direct parent only; any other parent type gives Hide.
					if (Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "RowSelectionScope":
				{
					settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					// Always reads the English entry, whereas ConfirmMessage below reads the
					// designer's current language.
					value = settings.NewGridSelectionScopeProperty[GxLanguage.English];
					return true;
				}
                case "ConfirmMessage":
                {
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    // Indexed by FormDesignerPart.Language, so the default confirm expression
                    // follows the language being designed.
                    value=settings.ConfirmMessageExpression[FormDesignerPart.Language];
                    return true;
                }
			}
			// Any name not matched above reaches here, and the message includes both the name and
			// this node's runtime type.
			throw new WebPanelDesignerException(string.Format(StringResources.WebPanelDesignerException_InvalidPropertyName, propertyName, this.GetType()));
		}
	}
}

/*
 * Defines the shared, designer-editable settings of a standalone action node: its caption and
 * texts, enabling rules, security, confirmation, multi-row selection and activity logging. Every
 * property keeps its value in the node's property bag through GetPropertyValue and
 * SetPropertyValue rather than in a field. Properties marked with a default-value resolver get
 * their default from GetDefaultValue, which has one case for each of those eleven properties.
 * EffectiveRowSelection is the row-selection value to act on, because the stored value only counts
 * when the action is tied to a grid or freestyle.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.ComponentModel;
	using LanviRa.Utils;
	using System.Collections.Generic;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Collections;
	using Jalnora.Architecture.UI.Framework;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.CodeCompletion;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.UI;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Properties = Jalnora.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
	using Jalnora.Common.Helpers.IO;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers; 
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// The constructor only forwards the parent node and designer part; all property values
		/// come from the bag or from GetDefaultValue.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// The default is derived from InternalName by splitting camel case, as traced in the
		/// Caption case of GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public string Caption {
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			get { return GetPropertyValue<EventTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// A null default means no condition is set, which the DisableType and DisableImage
		/// resolvers list as an input.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// The default depends on where the node sits: Disable under a GridColumnsNode, otherwise
		/// Hide.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<DisableTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// When not set, this follows EntityName, because its default case simply copies that
		/// property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[Category("Security")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Held as a string limited to the listed names, with the literal "None" as default rather
		/// than an enum value.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<ConfirmTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Description("Confirm Message Expression")]
		[Category("Confirm")]
		public string ConfirmMessage	
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<RowSelectionEnum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Returns None whenever the action is not related to a grid or freestyle, even if
		/// RowSelection holds another value, so code acting on selection should call this instead
		/// of reading RowSelection.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			return IsStandaloneActionRelatedToGridOrFreestyle
					? RowSelection
					: RowSelectionEnum.None;
		}

		/// <summary>
		/// The default is read from the web panel designer settings, not fixed here.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("MultiRow")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// The default is DoNotApply for Enter events; otherwise it comes from ActivityLogHelper
		/// for the owning object.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<ActivityLogValue>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>(); }
			set { SetPropertyValue(value); }
		}

		#region INodeValidProperty Members
		/// <summary>
		/// Every handled case sets value and returns true, so the method never returns false; any
		/// unlisted name throws instead. An override that adds properties must handle them before
		/// calling this, or the call throws.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// The pattern inserts a space between a lowercase letter and the uppercase
					// letter after it, so "SaveChanges" becomes "Save Changes". "URLAction" stays
					// unchanged, because no lowercase letter comes before an uppercase one. A null
					// InternalName makes Regex.Replace throw ArgumentNullException.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
																		"([a-z])([A-Z])",
																		"$1 $2");
					return true;
				case "Tooltip":
					// The Tooltip default is the spaced InternalName only for image actions; other
					// action types get an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
																		"([a-z])([A-Z])",
																		"$1 $2");
					else
						value = String.Empty;
					return true;
				case "AlternateText":
					// This uses the same rule as Tooltip, so both texts default to the spaced
					// InternalName only when Type is Image.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"),
																		"([a-z])([A-Z])",
																		"$1 $2");
					else
						value = String.Empty;
					return true;
				case "DisableType":
					// This reads the node's own ParentNode, not the bag passed in, so the result
					// depends only on what the node is attached to.
					value = ParentNode is GridColumnsNode
						? DisableTypeEnum.Disable
						: DisableTypeEnum.Hide;
					return true;
				case "ActivityLogValue":
					// For Enter events logging is switched off by default; otherwise the
					// object-level value from ActivityLogHelper applies.
					value = EventType == EventTypeEnum.Enter ?
						ActivityLogValue.DoNotApply :
						ActivityLogHelper.GetActivityLogValue(ParentPart.KBObject);
					return true;
				case "TransactionName":
					// This reads EntityName from the supplied bag, so an unset TransactionName
					// tracks the current entity name.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ErrorNoSelectLineMessage":
					// This default, and the three that follow, come from WebPanelDesignerSettings
					// on the designer part. The cast throws InvalidCastException if ParentPart is
					// not a FormDesignerPart.
					value = ((FormDesignerPart)ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().ErrorNoSelectLineMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					value = ((FormDesignerPart)ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().ErrorSelectMoreThanOneLineMessage;
					return true;
				case "RowSelectionScope":
					value = ((FormDesignerPart)ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionScope;
					return true;
				case "ConfirmMessage":
					value = ((FormDesignerPart)ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().ConfirmMessage;
					return true;
				case "ActivityLogDefaultItems":
					// An action with no containing grid defaults to logging Parameters only, while
					// one inside a grid defaults to Both.
					value = GetContainerGrid(this) == null
						? ActivityLogDefaultItems.Parameters
						: ActivityLogDefaultItems.Both;
					return true;
				default:
					// Reaching this case means a property asked for a default that has no case
					// above. The message names the property and the concrete node type to make the
					// gap easy to trace.
					throw new WebPanelDesignerException(string.Format(Resources.MessageIneffective, propertyName, GetType().Name));
			}
		}
		#endregion

	} 
}

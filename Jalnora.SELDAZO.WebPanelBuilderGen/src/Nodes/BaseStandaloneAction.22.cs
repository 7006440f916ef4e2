namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework;
	using Artech.Common.Framework;
	using Artech.Common.Framework.Commands;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.IDE;
	using Artech.Common.Framework.Mef;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Helpers.UI;
	using Artech.Common.Properties;
	using Artech.Common.Services;
	using Artech.Core.Helpers.Languages;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Collections;
	using Jalnora.SELDAZO.Common.Definitions;
	using Jalnora.SELDAZO.Common.Resources;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.Util.CaptionUtil;
	using Artech.Architecture.UI.Framework.Model;
	using Jalnora.SELDAZO.ObjectDesigner;
	using LanviRa.Utils;

	using BinaryWriter = System.IO.BinaryWriter;
	using BroadcastEvents = Artech.Architecture.UI.Framework.Constants.BroadcastEvents;
	using Brushes = System.Drawing.Brushes;
	using Cursors = System.Windows.Forms.Cursors;
	using DragDropEffects = System.Windows.Forms.DragDropEffects;
	using IntelliPrompt = Artech.Common.Framework.IntelliPrompt;
	using K2BResStrings = LanviRa.Resources.Strings;
	using K2BResources = LanviRa.Resources;
	using KBObject = Artech.Architecture.Common.Objects.KBObject;
	using Keys = System.Windows.Forms.Keys;
	using MessageBox = System.Windows.Forms.MessageBox;
	using MouseButtons = System.Windows.Forms.MouseButtons;
	using Point = System.Drawing.Point;
	using Rectangle = System.Drawing.Rectangle;
	using Regex = System.Text.RegularExpressions.Regex;
	using Role = Artech.Architecture.Common.Definitions.Role;
	using StringBuilder = System.Text.StringBuilder;
	using Node = Artech.Common.Structure.NodeTree.Node;
	using Trace = Artech.Common.Diagnostics.Trace;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Design;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using VariableVisibilityType = Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
	using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
	using EnumValueConverter = Jalnora.SELDAZO.ObjectDesigner.Extensibility.Utils.EnumValueConverter;
	using PropertyDescriptorCollection = Artech.Common.Collections.PropertyDescriptorCollection;


	/// <summary>
	/// This class creates a btn action
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Basic, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType.Internal, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Both arguments go straight to the base action. This constructor adds no state of its
		/// own; every setting lives in the node's property bag.
		/// </summary>
		protected BaseStandaloneAction(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		#region Properties
		
		/// <summary>
		/// Gets or sets the action caption.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		public string Caption
		{
			// The default follows InternalName, as the resolver above declares, and visibility
			// follows Type. Read through the bag, so an unset caption yields the resolved default
			// rather than a backing field.
			get { return GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}


		/// <summary>
		/// Gets or sets the event type.
		/// </summary>
		/// <value>The type.</value>
		[NodePropertyDefinition]
		public EventTypeEnum EventType
		{
			// Stored under the key "EventType". The key string must match the property name the
			// bag expects, or reads and writes go to different entries.
			get { return GetPropertyValue<EventTypeEnum>("EventType"); }
			set { this.SetPropertyValue("EventType", value); }
		}

		/// <summary>
		/// Gets or sets the action tooltip.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Tooltip
		{
			// Default is resolved from both InternalName and Type. Visibility is recalculated when
			// the parent node changes.
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Gets or sets the action alternate text.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[NodePropertyDefinition]
		public string AlternateText
		{
			// Same resolvers as Tooltip, listed in the opposite order. Both depend on
			// InternalName, Type and the parent.
			get { return GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// Gets or sets the condition.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(null)]
		public ConditionType Condition
		{
			// Reads through GetConditionValue, not GetPropertyValue. Condition therefore shares
			// one cast path with GetConditionText(IPropertyBag), and the two always agree for this
			// node.
			get { return this.GetConditionValue((IPropertyBag)this); }
			// Setting a condition affects DisableType and DisableImage, whose visible and valid
			// resolvers list Condition.
			set { this.SetPropertyValue("Condition", value); }
		}

		/// <summary>
		/// Gets or sets the disable behavior.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		public DisableTypeEnum DisableType
		{
			// Shown only when the parent and Condition allow it. Its validity is checked against
			// Type and Condition.
			get { return GetPropertyValue<DisableTypeEnum>("DisableType"); }
			set { this.SetPropertyValue("DisableType", value); }
		}

		/// <summary>
		/// Gets or sets the name of the entity.
		/// </summary>
		[Category("Security")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string EntityName
		{
			// EntityName defaults to the empty string. TransactionName's default is resolved from
			// it.
			get { return GetPropertyValue<string>("EntityName"); }
			set { this.SetPropertyValue("EntityName", value); }
		}

		/// <summary>
		/// Gets or sets the name of the transaction.
		/// </summary>
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		[NodePropertyDefinition]
		public string TransactionName
		{
			// Default comes from EntityName. Changing EntityName can therefore change the value
			// shown here when this property is left at its default.
			get { return GetPropertyValue<string>("TransactionName"); }
			set { this.SetPropertyValue("TransactionName", value); }
		}

		/// <summary>
		/// Gets or sets the Activity type.
		/// </summary>
		[Category("Security")]
		[DefaultValue("None")]
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		public string StandardActivityType
		{
			// Kept as a string, not an enum. Only the listed values List, Display, Insert, Update,
			// Delete and None are offered, and None is the default.
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { this.SetPropertyValue("StandardActivityType", value); }
		}

		/// <summary>
		/// Gets or sets the Activity.
		/// </summary>
		[Category("Security")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[Description("User Activity")]
		public string ActivityName
		{
			// Free-text user activity, separate from StandardActivityType. It defaults to empty.
			get { return GetPropertyValue<string>("ActivityName"); }
			set { this.SetPropertyValue("ActivityName", value); }
		}

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		/// <value>The image.</value>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		public KBObjectReference Image { get { return GetPropertyValue<KBObjectReference>("Image"); } set { this.SetPropertyValue("Image", value); } }

		/// <summary>
		/// Gets or sets the disabled image.
		/// </summary>
		/// <value>The image.</value>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		[NodePropertyDefinition]
		public KBObjectReference DisableImage { get { return GetPropertyValue<KBObjectReference>("DisableImage"); } set { this.SetPropertyValue("DisableImage", value); } }

		/// <summary>
		/// Gets or sets the confirm.
		/// </summary>
		/// <value>The confirm.</value>
		[NodePropertyDefinition]
		[Category("Confirm")]
		public ConfirmTypeEnum Confirm { get { return GetPropertyValue<ConfirmTypeEnum>("Confirm"); } set { this.SetPropertyValue("Confirm", value); } }

		/// <summary>
		/// Gets or sets whether a subroutine is generated to be called
		/// when the confirmation is answered with No.
		/// </summary>
		/// <value><c>true</c> if [GenerateConfirmNoSubroutine]; otherwise, <c>false</c>.</value>
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[NodePropertyDefinition]
		[Category("Confirm")]
		[DefaultValue(false)]
		public bool GenerateConfirmNoSubroutine { get { return GetPropertyValue<bool>("GenerateConfirmNoSubroutine"); } set { this.SetPropertyValue("GenerateConfirmNoSubroutine", value); } }

		/// <summary>
		/// Gets or sets the confirm message.
		/// </summary>
		/// <value>The confirm message.</value>
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[NodePropertyDefinition]
		[Category("Confirm")]
		[Description("Confirm Message Expression")]
		public string ConfirmMessage { get { return GetPropertyValue<string>("ConfirmMessage"); } set { this.SetPropertyValue("ConfirmMessage", value); } }

		/// <summary>
		/// Gets or sets the row selection type.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("MultiRow")]
		public RowSelectionEnum RowSelection { get { return GetPropertyValue<RowSelectionEnum>("RowSelection"); } set { this.SetPropertyValue("RowSelection", value); } }

		/// <summary>
		/// Computes the effective row selection property
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			// Row selection only applies to actions related to a grid or freestyle grid
			return IsStandaloneActionRelatedToGridOrFreestyle ? RowSelection : RowSelectionEnum.None;
		}

		/// <summary>
		/// Gets or sets the row selection scope.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("MultiRow")]
		public string RowSelectionScope
		{
			// A string limited to OnlyVisibleRows or AllSelectedRows. It is shown only depending
			// on RowSelection.
			get { return GetPropertyValue<string>("RowSelectionScope"); }
			set { this.SetPropertyValue("RowSelectionScope", value); }
		}

		/// <summary>
		/// Gets or sets the error select line (singular) message.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			// Default text is resolved from RowSelection. Changing the selection mode can
			// therefore change this message.
			get { return GetPropertyValue<string>("ErrorNoSelectLineMessage"); }
			set { this.SetPropertyValue("ErrorNoSelectLineMessage", value); }
		}

		/// <summary>
		/// Gets or sets the error select more rows (plural)  message.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			// Same resolvers as ErrorNoSelectLineMessage. This message is used for the plural
			// case.
			get { return GetPropertyValue<string>("ErrorSelectMoreThanOneLineMessage"); }
			set { this.SetPropertyValue("ErrorSelectMoreThanOneLineMessage", value); }
		}

		/// <summary>
		/// Gets or sets the activityLog.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("K2B Activity Log")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue { get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); } set { this.SetPropertyValue("ActivityLogValue", value); } }

		/// <summary>
		/// Gets or sets the default values of the Activity Log items/columns
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("K2B Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems { get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); } set { this.SetPropertyValue("ActivityLogDefaultItems", value); } }

		/// <summary>
		/// Gets or sets the Activity Log items values.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("K2B Activity Log")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems { get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); } set { this.SetPropertyValue("ActivityLogItems", value); } }

		/// <summary>
		/// Gets or sets the class of the activity log.
		/// </summary>
		private static readonly Property<string> m_classProperty = new ActionActivityLogClassProperty();

		/// <summary>
		/// Backed by a static Property instance, not by a string key as the other properties are.
		/// Reads and writes go through ActionActivityLogClassProperty, which is also declared as
		/// this property's definition.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// The static instance is shared by every node. The value itself is stored per node,
			// through the node passed as this.
			get { return m_classProperty.GetValue(this); }
			set { m_classProperty.SetValue(this, value); }
		}
		#endregion
	}
}

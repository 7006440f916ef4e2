/*
 * Defines the designer node for a standalone action in a web panel builder, whose settings live in
 * the node's property bag through GetPropertyValue and SetPropertyValue. Many properties carry
 * default-value, visibility and validity resolver attributes keyed on other property names, and
 * GetDefaultValue computes the defaults for the properties it lists. Defaults come from three
 * places: the node's InternalName and Type, its position in the node tree, or the form's
 * WebPanelDesignerSettings. The class-level attributes declare variables, a control and methods
 * whose names are built from {InternalName} templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Core;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CSharpCodeParser.Tree;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using PropertyBag = Jalnora.Common.Properties.PropertyBag;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Common;
using Convert = System.Convert;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parsers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.Renderers;
using Jalnora.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Html, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Html, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Holds no state of its own; the parent node and form designer part go straight to the
		/// base, which provides the property bag.
		/// </summary>
		protected BaseStandaloneAction(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parentNode, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, which splits InternalName at
		/// lowercase-to-uppercase boundaries. Whether it is visible depends on Type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("Type")]
		public string Caption
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		public BaseStandaloneAction.EventTypeEnum EventType
		{
			get { return GetPropertyValue<BaseStandaloneAction.EventTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Its default depends on both InternalName and Type: an Image action gets the split
		/// InternalName, and any other type gets an empty string.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Tooltip
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		[DefaultValue(null)]
		[NodePropertyDefinition]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Its default is chosen by parent node type in GetDefaultValue. Whether it is valid and
		/// visible depends on Type, Condition and the parent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type:OnParentChange")]
		[BaseDesignerNodeValidResolver("Type:Condition")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Condition")]
		public DisableTypeEnum DisableType
		{
			get { return GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// When not set, this takes the current EntityName value, so both names match unless
		/// edited.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Stored as a string but limited to the listed values, with None as the default.
		/// </summary>
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}
		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Security")]
		[Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<System.String>(); }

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

		/// <summary>
		/// Whether it is valid and visible depends on the chain Type, Condition and DisableType, so
		/// it applies only when the action is disabled or hidden by a condition.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type:Condition:DisableType")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Type:Condition:DisableType")]
		public KBObjectReference DisableImage
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[Category("Confirm")]
		public BaseStandaloneAction.ConfirmTypeEnum Confirm
		{
			get { return GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Its default is read from the form's designer settings (DefaultConfirmMessage). It is
		/// shown only according to Confirm.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Confirm")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Confirm")]
		[Description("Confirm Message Expression")]
		public string ConfirmMessage
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("MultiRow")]
		public BaseStandaloneAction.RowSelectionEnum RowSelection
		{
			get { return GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Returns the stored RowSelection only when the action relates to a grid or freestyle;
		/// otherwise None. A RowSelection left over after the action leaves a grid therefore has no
		/// effect through this method.
		/// </summary>
		public RowSelectionEnum EffectiveRowSelection()
		{
			if (this.IsStandaloneActionRelatedToGridOrFreestyle)
				return RowSelection;
			else
				return RowSelectionEnum.None;
		}

		/// <summary>
		/// Limited to the two listed scopes. Its default is DefaultRowSelectionScope from the
		/// designer settings, and it is shown according to RowSelection.
		/// </summary>
		[NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("RowSelection")]
		[Category("MultiRow")]
		public string RowSelectionScope
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Both error messages default to the matching designer settings text and are shown
		/// according to the parent and RowSelection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorNoSelectLineMessage
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("RowSelection")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:RowSelection")]
		[Category("MultiRow")]
		public string ErrorSelectMoreThanOneLineMessage
		{
			get { return GetPropertyValue<System.String>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Its default depends on EventType: Enter gives NoLog, and any other event inherits the
		/// form-level activity log value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogValue>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Its default depends on whether the action sits inside a grid; see GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>(); }

			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>(); }

			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Unlike the other properties, this one bypasses the generic bag accessors. It reads and
		/// writes through the shared ActionActivityLogClassProperty instance against this node's
		/// Properties.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ActionActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return ActionActivityLogClassProperty.Instance.GetValue(this.Properties); }
			set { ActionActivityLogClassProperty.Instance.SetValue(this.Properties, value); }
		}

		/// <summary>
		/// Returns true with a value for every name it handles and throws for any other name, so
		/// this implementation never returns false. InternalName, Type and EntityName are read from
		/// the passed bag. DisableType, ActivityLogValue and ActivityLogDefaultItems instead use
		/// this node's parent, EventType and container grid, and the settings-based cases read
		/// FormDesignerPart. It is virtual, so derived nodes can handle further names.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case ("Caption"):
					// Inserts a space between each lowercase letter and the uppercase letter after
					// it. For example, "EditCustomer" becomes "Edit Customer". Runs of capitals
					// are not split, so "SaveXML" becomes "Save XML".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case ("Tooltip"):
					// Only Image actions get a generated tooltip; other types return an empty
					// string, which still counts as a resolved default.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					else
					{
						value = string.Empty;
						return true;
					}
				case ("AlternateText"):
					// Follows the same rule as Tooltip: split InternalName for Image actions,
					// empty otherwise.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					else
					{
						value = string.Empty;
						return true;
					}
				case ("DisableType"):
					// Inside a GridColumnsNode the action is disabled by default; anywhere else it
					// is hidden.
					value = (this.ParentNode is GridColumnsNode) ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
					return true;
				case ("TransactionName"):
					// Reads EntityName from the passed bag, not from this node's property, so it
					// follows the bag being resolved.
					value = properties.GetPropertyValue<System.String>("EntityName");
					return true;
				case ("ConfirmMessage"):
					// Settings are fetched from FormDesignerPart on every call, so changing the
					// designer settings changes later defaults.
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultConfirmMessage;
					return true;
				case ("RowSelectionScope"):
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultRowSelectionScope;
					return true;
				case ("ErrorNoSelectLineMessage"):
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultErrorNoSelectLineMessage;
					return true;
				case ("ErrorSelectMoreThanOneLineMessage"):
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultErrorSelectMoreThanOneLineMessage;
					return true;
				case ("ActivityLogValue"):
					// An Enter event forces NoLog whatever the form setting is. Otherwise the
					// value comes from ActivityLogValueProperty on the form designer's properties.
					value = (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter) ? ActivityLogValue.NoLog : ActivityLogValueProperty.Instance.GetValue(this.FormDesignerPart.Properties);
					return true;
				case ("ActivityLogDefaultItems"):
					// A non-null container grid gives GridRow; with no grid, object parameters are
					// logged.
					value = (GetContainerGrid(this) != null) ? ActivityLogDefaultItems.GridRow : ActivityLogDefaultItems.ObjectParameters;
					return true;
				default:
					// The message includes the property name and this node's runtime type, which
					// identifies the resolver attribute with no matching case.
					throw new WebPanelDesignerException(string.Format("There are no automatic value generation defined for property \"{0}\" in {1} class", propertyName, this.GetType()));
			}
		}
	}
}

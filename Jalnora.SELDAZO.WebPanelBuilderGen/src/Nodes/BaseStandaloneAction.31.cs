/*
 * Supplies defaults, visibility and validation rules for the properties of a standalone action
 * node in a web panel designer, and produces its generated Action variable and click event code.
 * The class attributes declare the button control, subroutines, events and the variable, with
 * names built from InternalName. GetDefaultValue, IsVisibleProperty and IsValid each switch on a
 * property name and throw a WebPanelDesignerException for any name they don't handle, so every
 * property a caller asks about needs a case here. Most answers depend on the action Type, the
 * RowSelection setting, the node's Parent kind and the form designer settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.XPath;


using Artech.Common.Helpers;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.WebForm;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Links;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.BaseNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.StructureNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl",
				Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button,
				ControlVisibilityType_Enum.Private,
				"{InternalName}",
				true)]

	[MethodDef("ConfirmNo",
				MethodType_Enum.NormalSubroutine,
				MethodVisibilityType_Enum.Private,
				"'U_ConfirmNo({InternalName})'",
				false)]

	[MethodDef("UserSub",
				MethodType_Enum.NormalSubroutine,
				MethodVisibilityType_Enum.Private,
				"'U_{InternalName}'",
				false)]

	[MethodDef("SetRowPosition",
				MethodType_Enum.NormalSubroutine,
				MethodVisibilityType_Enum.Public,
				"'E_SetRowPosition({InternalName})'",
				true)]

	[VariableDef("Activity")]

	[VariableDef("Action",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private,
			   "{InternalName}_Action",
			   true)]

	[MethodDef("Event",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Public,
				"'E_{InternalName}'",
				true)]

	[MethodDef("ClickEvent",
				MethodType_Enum.Event,
				MethodVisibilityType_Enum.Public,
				"&{InternalName}_Action.Click",
				true)]

	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Sets value and returns true for every handled name; an unhandled name falls through to
		/// the throw, so this method never returns false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settingsProperties;
			switch (propertyName)
			{
				case "AlternateText":
					// Only image actions get a default alternate text, made by putting a space
					// between a lowercase letter and the uppercase one after it, so
					// "DeleteCustomer" becomes "Delete Customer"; other types get an empty string.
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
				case "Caption":
					// Caption applies the same word split for every action type, so "SaveAll"
					// becomes "Save All".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ActivityLogDefaultItems":
					// An action inside a container grid logs grid items by default, and any other
					// action logs form items.
					var container = GetContainerGrid(this);
					if (container != null)
					{
						value = ActivityLogDefaultItems.Grid;
					}
					else
					{
						value = ActivityLogDefaultItems.Form;
					}
					return true;
				case "ActivityLogValue":
					// Enter events default to no activity log, which matches IsVisibleProperty
					// hiding ActivityLogValue for them.
					if (EventType == EventTypeEnum.Enter)
					{
						value = ActivityLogValue.No;
					}
					else
					{
						value = P.ActivityLogValue.GetValue((IPropertyBag)FormDesignerPart.GetSettingsProperties());
					}
					return true;
				case "DisableType":
					// Text actions and actions outside grid columns are hidden when disabled; only
					// non-text actions under a GridColumnsNode are disabled instead.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
						value = DisableTypeEnum.Hide;
					else if (Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "ErrorNoSelectLineMessage":
					// The message and scope defaults are read from the WebPanelDesignerSettings
					// each time they are asked for.
					settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.ErrorNoSelectLineMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "RowSelectionScope":
					settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.GridSelectionScope;
					return true;
				case "TransactionName":
					// The transaction name defaults to the value of the EntityName property.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ConfirmMessage":
					settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.ConfirmMessage;
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Resources.NoDefaultValueForProperty, propertyName, Name));
		}

		/// <summary>
		/// Returns whether a property should be shown for this node; this depends on the property
		/// bag and on where the node sits in the tree.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ActionsNode actionsNode;
			// The nearest ActionsNode is looked up in the parent, then the grandparent; its
			// AlwaysShowImage and AlwaysShowTooltip flags override the Image and Tooltip rules
			// below.
			if (Parent is ActionsNode)
				actionsNode = (ActionsNode)Parent;
			else if (Parent.Parent is ActionsNode)
				actionsNode = (ActionsNode)Parent.Parent;
			else
				actionsNode = null;

			switch (propertyName)
			{
				case "AlternateText":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return true;
					else
						return false;
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Image":
					if (actionsNode != null && actionsNode.AlwaysShowImage)
						return true;
					else
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope only matters for multiple selection, and only when the root
					// WebFormNode allows a selection scope.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
						return (FormDesignerPart.RootNode as WebFormNode).AllowsRowSelectionScope;
					else
						return false;
				case "DisableType":
					// With no condition there is nothing to disable, so DisableType is hidden; it
					// is also hidden under columns or action groups, always shown under an
					// ActionsNode, and otherwise shown for non-text actions.
					if (string.IsNullOrWhiteSpace(GetConditionValue(propertyBag)))
						return false;
					else if (Parent is ColumnsNode)
						return false;
					else if (Parent is ActionGroupNode)
						return false;
					else if (Parent is ActionsNode)
						return true;
					else
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "DisableImage":
					// The disabled image is shown only when an image action is set to Disable and
					// has a non-empty condition, the same three checks IsValid uses.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
						return !string.IsNullOrEmpty(GetConditionValue(propertyBag));
					else
						return false;
				case "Tooltip":
					if (actionsNode != null && actionsNode.AlwaysShowTooltip)
						return true;
					else
						return !(Parent is ActionGroupNode);
				case "ActivityLogDefaultItems":
					return ActivityLogValue.IsLogValid();
				case "ErrorNoSelectLineMessage":
					// The no-row message applies to any row selection, but the more-than-one-row
					// message applies only to single selection.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None)
						return IsStandaloneActionRelatedToGridOrFreestyle;
					else
						return false;
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
						return IsStandaloneActionRelatedToGridOrFreestyle;
					else
						return false;
				case "ActivityLogValue":
					// Hidden for Enter events, which default to no logging; otherwise shown when
					// the default log items allow a log value.
					if (EventType != EventTypeEnum.Enter)
						return propertyBag.GetActivityLogDefaultItems().AllowsActivityLogValue();
					else
						return false;
				case "ActivityLogItems":
					return ActivityLogValue.IsLogValid();

				case "ConfirmMessage":
					{
						return (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None);
					}
				// This reads the node's own Confirm property rather than the property bag passed
				// in.
				case "GenerateConfirmNoSubroutine":
					{
						return (Confirm == ConfirmTypeEnum.Conditional);
					}

				default:
					throw new WebPanelDesignerException(string.Format(Resources.NoVisibilityForProperty, propertyName, Name));
			}
		}

		/// <summary>
		/// Returns whether value is acceptable for the property; only Image, DisableImage and
		/// DisableType have rules, and any other name throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An image action needs an image; other types accept any value, including
					// null.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return value != null;
					else
						return true;
				case "DisableImage":
					// A disabled image is required only when the action is an image, its
					// DisableType is Disable and it has a condition; each other case accepts any
					// value.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					else if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return true;
					else if (string.IsNullOrEmpty(GetConditionValue(propertyBag)))
						return true;
					else
						return value != null;
				case "DisableType":
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Resources.NoValidationForProperty, propertyName));
		}

		/// <summary>
		/// Overridable flag; this base class never acts as a combo action.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Cuando es de separated, no se debe generar las variales de las acciones si el evento ya está implementado porque ya fue generada en el UserControl
			// porque estas directamente en un Grid (no esta en otra accion).
			if ((Parent as ActionsNode).GenerateSeparated())
			{
				// In separated mode the variable is yielded only when
				// ShouldActionVariablesBeGenerated allows it; otherwise exactly one Action
				// variable, named "{InternalName}_Action" by its VariableDef, is always yielded.
				if (GenerateActionsStandard.ShouldActionVariablesBeGenerated(this))
				{
					yield return new FormVariable("Action", FormVariableType.ActionDef);
				}
			}
			else
			{
				yield return new FormVariable("Action", FormVariableType.ActionDef);
			}

		}

		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Builds the body of the "&amp;{InternalName}_Action.Click" event declared on the class;
		/// returning null means no event code is generated for this node.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// No click event is produced for Enter events, for actions inside an action group, for
			// parents tied to legacy code, or for parents that are not a LayoutContentNode.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (Parent is ActionGroupNode)
				return null;

			if (((ActionsNode)Parent).IsRelatedWithLegacy())
				return null;

			if (!(Parent is LayoutContentNode))
				return null;

			// Image and Text actions get the same main method content, and every other action type
			// gets null.
			if (this.ActionType == ActionTypeEnum.Image)
				return GenerateMainMethodContentForAction();

			if (this.ActionType != ActionTypeEnum.Text)
				return null;

			return GenerateMainMethodContentForAction();
	
		}
		#endregion

	}

}

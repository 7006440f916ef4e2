/*
 * Supplies the property-grid rules for a standalone designer action: default values, visibility
 * and validity for named properties, each chosen by a string switch on the property name. Defaults
 * come from the loaded form's WebPanelDesignerSettings, from other values in the same property bag
 * (Type, InternalName, EntityName), or from where the node sits in the tree (parent kind,
 * containing grid). Visibility and validity read the same bag, so image-related properties, for
 * example, only show and are only required when Type is Image. A name with no case in a method's
 * switch ends in a WebPanelDesignerException from that method. The class attributes declare the
 * variables, events and control whose names are built from InternalName.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Errors;
using Artech.Common.Exceptions;
using Artech.Common.Framework.References;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.StringTemplates;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Attributes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ClientObject;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesGrid;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Editors.UI.Forms;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers.Mapping;
using Artech.Genexus.Common.Objects.Preferences;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Factories;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Control, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Get default value of a property
		/// </summary>
		/// <param name="propertyName">Property to get default value</param>
		/// <param name="properties">Property Bag</param>
		/// <param name="value">Default value</param>
		/// <returns>True if a default value exists</returns>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Every handled case sets value and returns true. No path returns false, and unhandled
			// names fall through to the throw at the end.
			switch (propertyName)
			{
				case "ConfirmMessage":
				{
					// The default message is taken from the form's designer settings, not from the
					// property bag.
					var genSettings = this.FormLoaded.GetSettingsProperties<WebPanelDesignerSettings>();

					value = genSettings.DefaultConfirmMessage;
					return true;
				}

				case "RowSelectionScope":
				{
					var genSettings = this.FormLoaded.GetSettingsProperties<WebPanelDesignerSettings>();

					value = genSettings.DefaultRowSelectionScope;
					
					return true;
				}

				case "ErrorNoSelectLineMessage":
				{
					var genSettings = this.FormLoaded.GetSettingsProperties<WebPanelDesignerSettings>();

					value = genSettings.DefaultErrorNoSelectLineMessage;
					
					return true;
				}

				case "ErrorSelectMoreThanOneLineMessage":
				{
					var genSettings = this.FormLoaded.GetSettingsProperties<WebPanelDesignerSettings>();

					value = genSettings.DefaultErrorSelectMoreThanOneLineMessage;
					
					return true;
				}

				case "AlternateText":
				{
					// Only image actions get a default alternate text; other types get an empty
					// string. The regex puts a space between a lowercase letter and a following
					// uppercase one, so "deleteCustomer" matches at "eC" and becomes "delete
					// Customer" before the helper's further handling.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						? RegexReplaceFirstUpperCharacterToUpper(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2")
						: string.Empty;
					return true;
				}

				case "Caption":
				{
					// Caption gets a default for every action type, even though IsVisibleProperty
					// shows it only for non-image actions.
					value = RegexReplaceFirstUpperCharacterToUpper(
						properties.GetPropertyValue<string>("InternalName"),
						"([a-z])([A-Z])",
						"$1 $2");
					
					return true;
				}

				case "TransactionName":
				{
					// The transaction name defaults to the EntityName held in the same bag.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				}

				case "Tooltip":
				{
					// Same rule as AlternateText: derived from InternalName for image actions,
					// empty otherwise.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						? RegexReplaceFirstUpperCharacterToUpper(
							properties.GetPropertyValue<string>("InternalName"),
							"([a-z])([A-Z])",
							"$1 $2")
						: String.Empty;
					
					return true;
				}
				case "ActivityLogValue":
				{
					// Enter events get the type's default value, and every other event type takes
					// the form's configured activity log value. This pairs with IsVisibleProperty,
					// which hides ActivityLogValue for Enter events.
					value = this.EventType == EventTypeEnum.Enter
						? default(LanviRa.Utils.ActivityLogValue)
						: ActivityLogProperties.ActivityLogValueProperty.GetValue(this.FormLoaded.Settings);
					return true;
				}

				case "DisableType":
				{
					// Text actions always default to Hide. Other types get Disable only when the
					// direct parent is a GridColumnsNode, so an image action in a grid column
					// defaults to Disable while the same action in an actions bar defaults to
					// Hide.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
					{
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
					}
					else
					{
						value = this.Parent is GridColumnsNode
							? BaseStandaloneAction.DisableTypeEnum.Disable
							: BaseStandaloneAction.DisableTypeEnum.Hide;
					}
					return true;
				}

				case "ActivityLogDefaultItems":
				{
					// When no containing grid is found the default is Event items; otherwise it is
					// Grid items.
					value = GetContainerGrid(this) == null
						? ActivityLogDefaultItems.Event 
						: ActivityLogDefaultItems.Grid;

					return true;
				}


			}
			// Reached only for property names without a case above; the message carries the name
			// and the concrete node type.
			throw new WebPanelDesignerException(StringUtil.Format(WebPanelDesignerResources.GetDefaultValueNotImplementedException, propertyName, this.GetType().Name));
		}

		/// <summary>
		/// Checks if a property is visible or not
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="propertyBag">Property bag</param>
		/// <returns>True if visible, false otherwise</returns>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Holds the direct parent if it is an ActionsNode, else the grandparent if that is
			// one, else null. The Tooltip and Image cases depend on it.
			ActionsNode actionsNode = this.Parent as ActionsNode ?? this.Parent.Parent as ActionsNode;

			switch (propertyName)
			{
				case "RowSelection":
				{
					return IsStandaloneActionRelatedToGridOrFreestyle;
				}

				case "RowSelectionScope":
				{
					// Needs both Multiple row selection and a root form that allows a selection
					// scope.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple
						&& (this.FormLoaded.RootNode as WebFormNode).AllowsRowSelectionScope;
				}

				case "ErrorNoSelectLineMessage":
				{
					// The "no line selected" error applies to any row selection other than None.
					return IsStandaloneActionRelatedToGridOrFreestyle
						&& propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None;
				}

				case "ErrorSelectMoreThanOneLineMessage":
				{
					// The "more than one line" error applies only to Single selection.
					return IsStandaloneActionRelatedToGridOrFreestyle
						&& propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single;
				}

				case "AlternateText":
				{
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				}

				case "Caption":
				{
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				}

				case "DisableImage":
				{
					// Shown only when all three hold: the type is Image, DisableType is Disable
					// and there is condition text. IsValid requires a value under exactly these
					// conditions.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") == BaseStandaloneAction.DisableTypeEnum.Disable
						&& !string.IsNullOrEmpty(GetConditionText(propertyBag));
				}

				case "DisableType":
				{
					// The checks run in this order. Without condition text the property is hidden
					// whatever the parent is; Columns and ActionGroup parents hide it; an
					// ActionsNode parent shows it even for Text actions; any other parent shows it
					// only for non-Text types.
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
					{
						return false;
					}

					if (this.Parent is ColumnsNode || this.Parent is ActionGroupNode)
					{
						return false;
					}

					if (this.Parent is ActionsNode)
					{
						return true;
					}

					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				}

				case "Tooltip":
				{
					// Shown when the enclosing actions node shows tooltips. Without that, it is
					// hidden only when the parent is an ActionGroupNode.
					if (actionsNode != null && actionsNode.ShowTooltips)
					{
						return true;
					}

					return !(this.Parent is ActionGroupNode);
				}

				case "ConfirmMessage":
				{
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
				}

				case "GenerateConfirmNoSubroutine":
				{
					// Reads the node's own Confirm member rather than the property bag.
					return this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional;
				}

				case "ActivityLogDefaultItems":
				// Both item properties share one rule, based on the node's ActivityLogValue member
				// rather than the bag.
				case "ActivityLogItems":
				{
					return ActivityLogProperties.HasItems(ActivityLogValue);
				}

				case "ActivityLogValue":
				{
					// Enter events never show it, which matches the default handling in
					// GetDefaultValue.
					return this.EventType != EventTypeEnum.Enter
						&& ActivityLogProperties.IsEnabled(ActivityLogProperties.GetActivityLog(propertyBag));
				}

				case "Image":
				{
					// && binds tighter than ||, so the image shows if the actions node shows
					// images, or if the type is Image.
					return actionsNode != null && actionsNode.ShowImages
						|| propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				}
			}
			throw new WebPanelDesignerException(StringUtil.Format(WebPanelDesignerResources.IsVisiblePropertyNotImplementedException, propertyName, this.GetType().Name));
		}

		/// <summary>
		/// Checks if property value is valid or not
		/// </summary>
		/// <param name="propertyName">Index property name</param>
		/// <param name="propertyBag">Property bag</param>
		/// <param name="value">Property value</param>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
				{
					// An image is required only for image actions, and a null value is rejected
					// only in that case.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
						|| value != null;
				}
				case "DisableImage":
				{
					// A null value is rejected only when all three visibility conditions for
					// DisableImage hold.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
						|| propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable
						|| string.IsNullOrEmpty(GetConditionText(propertyBag))
						|| value != null;
				}
				case "DisableType":
				{
					// Any DisableType value is accepted.
					return true;
				}

			}
			// Unlike the other two methods, this message is formatted with the property name only.
			throw new WebPanelDesignerException(StringUtil.Format(WebPanelDesignerResources.IsValidNotImplementedException, propertyName));
		}

		#region IBaseDesignerNode Members

		/// <summary>
		/// Gets whether this node is a ComboAction or not
		/// </summary>
		public virtual bool IsComboAction { get { return false; } }

		#endregion
	}
}

/*
 * Supplies the designer-side behaviour of a standalone action node in a web panel: default values,
 * property visibility, property validation and the form variables it contributes. The class
 * attributes declare event, subroutine, variable and control templates whose names are built from
 * the node's InternalName. GetDefaultValue, IsVisibleProperty and IsValid each switch on a
 * property name and throw WebPanelDesignerException for any name they do not handle, so callers
 * must ask only about these properties. Several defaults come from WebPanelDesignerSettings, and
 * the parent chain decides how the node behaves inside grids, action bars and action groups.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;


using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true), 
	MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false), 
	MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true), 
	MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true),
	MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false), 
	VariableDef("Activity"),
	VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true),
	ControlDef("ActionControl", ControlType_Enum.None, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Each handled property sets value and returns true, so the return value never signals "no
		/// default"; unknown names fall through to the exception after the switch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// A Text action defaults to Hide, a non-text action directly under a
				// GridColumnsNode defaults to Disable, and anything else defaults to Hide.
				case "DisableType":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
					{
						value = DisableTypeEnum.Hide;
					}
					else if ((this.Parent as GridColumnsNode) != null)
					{
						value = DisableTypeEnum.Disable;
					}
					else
					{
						value = DisableTypeEnum.Hide;
					}
					return true;
				case "ConfirmMessage":
					{
						// Environment must be a FormDesignerPart here, or the cast throws
						// InvalidCastException before any setting is read.
						WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Environment).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.ConfirmMessage;
						return true;
					}
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					// The pattern inserts a space wherever a lowercase letter is followed by an
					// uppercase one, so "DeleteCustomer" becomes "Delete Customer" and
					// "getURLPath" becomes "get URLPath".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					// The transaction name simply mirrors the EntityName property from the same
					// bag.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "RowSelectionScope":
					{
						WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Environment).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.RowSelectionScope;
						return true;
					}
				case "ActivityLogDefaultItems":
					// Inside a container grid the log defaults to the action control itself;
					// outside one it defaults to the grid controls.
					if (base.GetContainerGrid() == null)
					{
						value = ActivityLogDefaultItems.GridControls;
					}
					else
					{
						value = ActivityLogDefaultItems.ActionControl;
					}
					return true;
				case "ActivityLogValue":
					{
						GridColumnsNode gridColumnsNode = this.GetContainerGrid() as GridColumnsNode;
						// Enter events and actions outside a GridColumnsNode log all controls;
						// otherwise the value is inherited from the first element of the grid
						// columns node.
						if (gridColumnsNode == null || this.EventType == EventTypeEnum.Enter)
						{
							value = ActivityLogValue.AllControls;
						}
						else
						{
							value = (ActivityLogValue)Figure.ActivityLogValue.GetValue(gridColumnsNode[0]);
						}
						return true;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Environment).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.ErrorSelectMoreThanOneLineMessage;
						return true;
					}
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Environment).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settingsProperties.ErrorNoSelectLineMessage;
						return true;
					}
			}
			// The message carries the property name and the runtime type, which identifies the
			// subclass that lacks a case.
			throw new WebPanelDesignerException(string.Format("Invalid DefaultValue ({0}) of {1}", propertyName, this.GetType().FullName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The owning ActionsNode is the parent or the grandparent; it stays null when neither
			// is one, and the Tooltip and Image cases below check for that.
			ActionsNode actionsNode;
			if ((this.Parent as ActionsNode) != null)
			{
				actionsNode = (this.Parent as ActionsNode);
			}
			else
			{
				actionsNode = (this.Parent.Parent as ActionsNode);
			}
			switch (propertyName)
			{
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope matters only for multiple row selection, and only when the level root
					// is a WebFormNode.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Multiple)
					{
						return false;
					}
					return (WebNode.GetLevelRoot(this) as WebFormNode) != null;
				case "DisableType":
					// Without a condition there is nothing to disable, so DisableType stays hidden
					// whatever the parent is; with one, actions under columns or groups hide it,
					// direct children of an ActionsNode show it, and others show it unless they
					// are Text actions.
					if (!this.GetConditionText(propertyBag).IsNotNullNorEmpty())
					{
						return false;
					}
					if ((this.Parent as ColumnsNode) != null)
					{
						return false;
					}
					if ((this.Parent as ActionGroupNode) != null)
					{
						return false;
					}
					if ((this.Parent as ActionsNode) != null)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "DisableImage":
					// These three checks match the DisableImage case in IsValid, so the image is
					// required only while it is visible.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return false;
					}
					return !string.IsNullOrEmpty(this.GetConditionText(propertyBag));
				case "Tooltip":
					// An action bar with ShowTooltip forces the tooltip on; otherwise it is hidden
					// only for actions inside an ActionGroupNode.
					if (actionsNode != null && actionsNode.ShowTooltip)
					{
						return true;
					}
					return !(this.Parent is ActionGroupNode);
				case "Image":
					if (actionsNode != null && actionsNode.ShowImage)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "ErrorSelectMoreThanOneLineMessage":
					// The "more than one line" message applies only to Single selection, while the
					// "no line" message below applies to any selection mode but None.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Single)
					{
						return false;
					}
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
					{
						return false;
					}
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "GenerateConfirmNoSubroutine":
					// This case and the next two read the node's current Confirm, ActivityLogValue
					// and EventType values, not the property bag being edited.
					return this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional;
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return this.ActivityLogValue == ActivityLogValue.Selected;
				case "ActivityLogValue":
					if (this.EventType != BaseStandaloneAction.EventTypeEnum.Enter)
					{
						// Enter events never show this property; for other events the bag's value
						// must itself be Selected.
						return Figure.ActivityLogValue.GetValue(propertyBag) == ActivityLogValue.Selected;
					}
					return false;
				default:
					throw new WebPanelDesignerException(string.Format("Invalid Visible Property ({0}) of {1}", propertyName, this.GetType().FullName));
			}
		}

		/// <summary>
		/// Each rule returns true when the property does not apply, so only an applicable property
		/// with a null value fails.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					return true;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return true;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return true;
					}
					// An empty condition means the disabled image is never shown, so no image is
					// required.
					if (string.IsNullOrEmpty(base.GetConditionText(propertyBag)))
					{
						return true;
					}
					return value != null;
				case "Image":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return true;
					}
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format("Invalid Validated Property ({0}) of {1}", propertyName, this.GetType().FullName));
			}
		}

		/// <summary>
		/// Defaults to false; subclasses may override it to mark combo actions.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Because this is an iterator, the parent lookup runs only when the result is enumerated.
		/// Unless the parent is an ActionsNode or a ColumnsNode, the parent is expected to be an
		/// ActionGroupNode whose own parent is the ActionsNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			ActionsNode actionsNode;
			if ((this.Parent as ActionsNode) != null)
			{
				actionsNode = (this.Parent as ActionsNode);
			}
			else
			{
				object parent = this.Parent;
				actionsNode = (ActionsNode)((parent is ColumnsNode) ? null : (parent as ActionGroupNode).Parent);
			}
			if (actionsNode == null)
			{
				// Actions under columns yield no variables.
				yield break;
			}
			string internalName = actionsNode.InternalName;
			// One SDT variable per action bar is produced, named from the bar, so a bar called
			// "Toolbar" gives "SdtToolbar" of type SdtInfoshort with the Must editor type.
			yield return new FormVariable("Sdt" + internalName, "SdtInfoshort", WebPanelAttributeNode.EmptyConstString, DomainXPropertyValue.BuiltIn)
			{
				EditorType = FormVariable.SdtEditorType.Must
			};
		}
	}
}

/*
 * Supplies the property-grid behaviour of a standalone action node in the web panel designer: the
 * default value, visibility and validity of each property, each chosen by a switch on the property
 * name. Defaults come from designer-wide settings on the editor part, from other values in the
 * node's property bag, or from where the node sits in the tree. Visibility and validity depend on
 * sibling properties such as Type, Confirm, RowSelection and the disable condition, so changing
 * one can show or hide others. A property name without a case throws WebPanelDesignerException, so
 * callers may pass only the names handled here.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Outputs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("SetRowPosition", MethodType_Enum.Input, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Input, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Input, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every handled name sets value and returns true, so the method never returns false; an
		/// unhandled name throws instead.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "RowSelectionScope":
					{
						// Settings-backed defaults are read from the editor, cast to
						// FormDesignerPart, each time they are asked for.
						WebPanelDesignerSettings webPanelSetting = ((FormDesignerPart)GetEditor()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSetting.WebPanelActionColumnScope;
						return true;
					}
				case "Tooltip":
					{
						// Only image actions get a tooltip default, built from the internal name:
						// "DeleteRow" becomes "Delete Row", while "URLLink" stays unchanged
						// because no lowercase letter is followed by an uppercase one.
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							value = string.Empty;
						else
							value = properties.GetPropertyValue<string>("InternalName").SafeRegExReplace("([a-z])([A-Z])", "$1 $2");
						return true;
					}
				case "AlternateText":
					{
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							value = string.Empty;
						else
							value = properties.GetPropertyValue<string>("InternalName").SafeRegExReplace("([a-z])([A-Z])", "$1 $2");
						return true;
					}
				case "TransactionName":
					{
						value = properties.GetPropertyValue<string>("EntityName");
						return true;
					}
				case "ConfirmMessage":
					{
						WebPanelDesignerSettings webPanelSetting = ((FormDesignerPart)GetEditor()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSetting.ConfirmMessage;
						return true;
					}
				case "Caption":
					{
						// Unlike Tooltip and AlternateText, the caption default is derived
						// whatever the action Type is.
						value = properties.GetPropertyValue<string>("InternalName").SafeRegExReplace("([a-z])([A-Z])", "$1 $2");
						return true;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings webPanelSetting = ((FormDesignerPart)GetEditor()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSetting.ErrorSelectMoreThanOneLineMessage;
						return true;
					}
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings webPanelSetting = ((FormDesignerPart)GetEditor()).GetSettingsProperties<WebPanelDesignerSettings>();
						value = webPanelSetting.ErrorNoSelectLineMessage;
						return true;
					}
				case "ActivityLogDefaultItems":
					{
						// An action found inside a grid gets the grid action log items; any other
						// gets the standalone set.
						if (GetContainerGrid(this) != null)
							value = ActivityLogDefaultItems.GridAction;
						else
							value = ActivityLogDefaultItems.StandaloneAction;
						return true;
					}
				case "ActivityLogValue":
					{
						// Enter events log nothing by default; other event types take the
						// editor-level default activity log value.
						value = EventType == EventTypeEnum.Enter ? LanviRa.Utils.ActivityLogValue.None : ActivityLogProperties.DefaultActivityLogValue.GetValue(GetEditor().Properties);
						return true;
					}
				case "DisableType":
					{
						// A non-text action placed in grid columns is disabled when its condition
						// fails; every other action is hidden.
						if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && GetParent() is GridColumnsNode)
							value = DisableTypeEnum.Disable;
						else
							value = DisableTypeEnum.Hide;
						return true;
					}
				default:
					// The message names both the unsupported property and the editor part.
					throw new WebPanelDesignerException(string.Format(Resources.DefaultValueForActionNotSupported, propertyName, GetEditorPart()));
			}
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The owning ActionsNode may be the parent or, for an action in a group, the
			// grandparent; otherwise this is null and the list-level flags below are ignored.
			ActionsNode actionsNode = GetParent() is ActionsNode ? (ActionsNode)GetParent() : GetParent().GetParent() as ActionsNode;
			switch (propertyName)
			{
				case "Image":
					{
						// A list-level ShowImage flag makes Image visible even for text actions.
						if (actionsNode != null && actionsNode.ShowImage)
							return true;
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
					}
				case "Tooltip":
					{
						if (actionsNode != null && actionsNode.ShowTooltip)
							return true;
						// Without ShowTooltip on the list, actions inside an ActionGroupNode hide
						// their tooltip.
						return !(GetParent() is ActionGroupNode);
					}
				case "ConfirmMessage":
					{
						return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.NoConfirm;
					}
				case "GenerateConfirmNoSubroutine":
					{
						// Reads the node's Confirm property rather than the bag passed in.
						return Confirm == ConfirmTypeEnum.Conditional;
					}
				case "RowSelection":
					{
						return IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "ErrorNoSelectLineMessage":
					{
						// The no-selection error applies to both Single and Multiple row
						// selection, while the next case applies to Single only.
						if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
							return false;
						return IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
							return false;
						return IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "RowSelectionScope":
					{
						if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
							return false;
						// A scope choice is needed only for multiple selection on a form with more
						// than one grid.
						return (GetEditor().RootNode as WebFormNode).HasMoreThanOneGrid;
					}
				case "DisableImage":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return false;
						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return false;
						// DisableImage appears only for an image action that is disabled, not
						// hidden, and has a disable condition.
						return !string.IsNullOrEmpty(GetConditionValue(propertyBag));
					}
				case "DisableType":
					{
						// Order matters: without a condition there is nothing to disable; actions
						// in columns or groups never show the choice; actions in an ActionsNode
						// always do; others show it unless they are text actions.
						if (string.IsNullOrWhiteSpace(GetConditionValue(propertyBag)))
							return false;
						if (GetParent() is ColumnsNode)
							return false;
						if (GetParent() is ActionGroupNode)
							return false;
						if (GetParent() is ActionsNode)
							return true;
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
					}
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					{
						// Both item lists show only while the current ActivityLogValue counts as
						// active.
						return ActivityLogHelper.IsActive(ActivityLogValue);
					}
				case "ActivityLogValue":
					{
						// Enter events never expose activity logging, matching their None default
						// above.
						if (EventType == EventTypeEnum.Enter)
							return false;
						return ActivityLogHelper.IsActivityLogEnabled(ActivityLogHelper.GetActivityLogSettings(propertyBag));
					}
				case "Caption":
					{
						// Caption and AlternateText are mutually exclusive on Type: text-style
						// actions show a caption, image actions show alternate text.
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
					}
				case "AlternateText":
					{
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
					}
				default:
					throw new WebPanelDesignerException(string.Format(Resources.PropertyForActionNotSupported, propertyName, GetEditorPart()));
			}
		}

		/// <summary>
		/// Image and DisableImage are required only in the cases where they apply; everywhere else,
		/// and for DisableType, any value is accepted.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						{
							return value != null;
						}
						else
						{
							return true;
						}
					}
				case "DisableImage":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return true;
						if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
							return true;
						if (string.IsNullOrEmpty(GetConditionValue(propertyBag)))
							return true;
						// Reached only for an image action with DisableType Disable and a
						// non-empty condition, where a disabled image must be chosen.
						return value != null;
					}
				case "DisableType":
					{
						return true;
					}
				default:
					// Unlike the other two methods, this message carries only the property name.
					throw new WebPanelDesignerException(string.Format(Resources.ParentPropertyValueNotSupported, propertyName));
			}
		}

		/// <summary>
		/// Subclasses that render as a combo override this; the base action reports false.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		/// <summary>
		/// The iterator yields nothing, so this action contributes no variables through this
		/// method.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			yield break;
		}
	}

}

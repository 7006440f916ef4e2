/*
 * Supplies a standalone action node in the web panel designer with the default, visibility and
 * validity of its properties, plus the form variable it declares. GetDefaultValue,
 * IsVisibleProperty and IsValid each pick a branch by property name and throw
 * WebPanelDesignerException for any name they do not handle, so a property routed to them needs a
 * branch here. Many branches read other values from the property bag (Type, RowSelection,
 * DisableType, Confirm) or look at where the node sits (Parent, container grid), so the answers
 * change when the node is reconfigured or moved. GetVariables yields one variable or none,
 * depending on the control's parent.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Prompts;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.PropertyMethod, MethodVisibilityType_Enum.Friend, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("SetRowPosition", MethodType_Enum.PropertyMethod, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", isFired: true)]
	[ControlDef("ActionControl", ControlType_Enum.Designer, ControlVisibilityType_Enum.Private, "{InternalName}", isFired: true)]
	[MethodDef("UserSub", MethodType_Enum.PropertyMethod, MethodVisibilityType_Enum.Friend, "'U_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", isFired: true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", isFired: true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, isFired: true, accessString: "{InternalName}_Action")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every handled name sets value and returns true; an unknown name throws instead of
		/// returning false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (string.Compare(propertyName, "Caption") == 0)
			{
				// Inserts a space where a lowercase letter is followed by an uppercase one, so
				// "SaveChanges" becomes "Save Changes"; runs of capitals such as "XMLFile" stay
				// joined, because only lowercase-to-uppercase pairs match.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");

				return true;
			}

			if (string.Compare(propertyName, "ActivityLogValue") == 0)
			{
				// Actions on the Enter event default to no activity logging; other actions take
				// the default from the part settings.
				value =
					EventType == EventTypeEnum.Enter
					? ActivityLogValue.None
					: ActivityLogSettings.DefaultActivityLogValue.GetValue(Part.Settings);

				return true;
			}

			if (string.Compare(propertyName, "ActivityLogDefaultItems") == 0)
			{
				// An action inside a grid defaults to logging the selected grid rows; elsewhere it
				// falls back to the override behavior.
				value =
					GetContainerGrid(this) == null
					? ActivityLogDefaultItems.OverrideActivityLogBehavior
					: ActivityLogDefaultItems.GridSelectedRows;

				return true;
			}

			// Text actions are checked first, so a text action inside grid columns is still hidden
			// rather than disabled.
			if (string.Compare(propertyName, "DisableType") == 0)
			{
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
				{
					value = DisableTypeEnum.Hide;

					return true;
				}

				if (Parent is GridColumnsNode)
				{
					value = DisableTypeEnum.Disable;

					return true;
				}

				value = DisableTypeEnum.Hide;

				return true;
			}

			if (string.Compare(propertyName, "ConfirmMessage") == 0)
			{
				// This branch and the next three read their defaults from the designer settings of
				// the part, which is cast to FormDesignerPart.
				WebPanelDesignerSettings settings = (Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				value = OverrideBehaviorHelper.GetConfirmMessageDefaultValue(settings);

				return true;
			}

			if (propertyName == "ErrorNoSelectLineMessage")
			{
				WebPanelDesignerSettings settings = (Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				value = OverrideBehaviorHelper.GetErrorNoSelectLineMessageDefaultValue(settings);

				return true;
			}

			if (propertyName == "ErrorSelectMoreThanOneLineMessage")
			{
				WebPanelDesignerSettings settings = (Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				value = OverrideBehaviorHelper.GetErrorSelectMoreThanOneLineMessageDefaultValue(settings);

				return true;
			}

			if (propertyName == "RowSelectionScope")
			{
				WebPanelDesignerSettings settings = (Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				value = OverrideBehaviorHelper.GetRowSelectionScopeDefaultValue(settings);

				return true;
			}

			if (string.Compare(propertyName, "Tooltip") == 0)
			{
				// Only image actions get a default derived from InternalName, split into words as
				// for Caption; other types default to an empty string.
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");

					return true;
				}

				value = string.Empty;

				return true;
			}

			if (string.Compare(propertyName, "AlternateText") == 0)
			{
				// Same rule as Tooltip: image actions get the split InternalName, other types an
				// empty string.
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");

					return true;
				}

				value = string.Empty;

				return true;
			}

			if (string.Compare(propertyName, "TransactionName") == 0)
			{
				// Defaults to the current value of the EntityName property.
				value = properties.GetPropertyValue<string>("EntityName");

				return true;
			}

			throw new WebPanelDesignerException(string.Format(WebPanelBuilder_ExceptionMessage.DEFENITION_NO_DEFAULT_VALUE, propertyName, Name));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The ActionsNode may be the parent or the grandparent; when neither matches,
			// actionsNode stays null and the UseImages and UseTooltips shortcuts below are
			// skipped.
			ActionsNode actionsNode = Parent as ActionsNode;

			if (actionsNode == null)
			{
				actionsNode = Parent.Parent as ActionsNode;
			}

			if (string.Compare(propertyName, "Caption") == 0)
			{
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
			}

			if (string.Compare(propertyName, "Image") == 0)
			{
				if (actionsNode != null && actionsNode.UseImages)
				{
					return true;
				}
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
			}

			if (string.Compare(propertyName, "DisableType") == 0)
			{
				// DisableType only matters when a condition exists, so it is hidden when the
				// condition text is empty, before any parent check.
				if (string.IsNullOrEmpty(GetConditionText(propertyBag)))
				{
					return false;
				}

				if (Parent is ColumnsNode || Parent is ActionGroupNode)
				{
					return false;
				}

				// Under an ActionsNode it is shown whatever the action type; elsewhere it is
				// hidden only for text actions.
				if (Parent is ActionsNode)
				{
					return true;
				}

				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
			}

			if (string.Compare(propertyName, "AlternateText") == 0)
			{
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
			}

			if (string.Compare(propertyName, "Tooltip") == 0)
			{
				// When the ActionsNode enables tooltips the property is always shown, even inside
				// an action group.
				if (actionsNode != null && actionsNode.UseTooltips)
				{
					return true;
				}
				return !(Parent is ActionGroupNode);
			}

			if (string.Compare(propertyName, "DisableImage") == 0)
			{
				// Uses the same three conditions as the DisableImage check in IsValid, so the
				// image is shown exactly when it is required.
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
					&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
					&& !string.IsNullOrEmpty(GetConditionText(propertyBag));
			}

			#region Activity Log

			if (string.Compare(propertyName, "ActivityLogValue") == 0)
			{
				// Hidden for Enter-event actions, matching the None default above, and when
				// activity logging is disabled in the settings.
				return EventType != EventTypeEnum.Enter && ActivityLogHelper.IsEnabled(ActivityLogHelper.GetSettings(propertyBag));
			}

			if (string.Compare(propertyName, "ActivityLogItems") == 0)
			{
				// Reads the node's ActivityLogValue property rather than the bag passed in.
				return ActivityLogHelper.IsCustomized(ActivityLogValue);
			}

			if (string.Compare(propertyName, "ActivityLogDefaultItems") == 0)
			{
				return ActivityLogHelper.IsCustomized(ActivityLogValue);
			}

			#endregion

			if (string.Compare(propertyName, "ConfirmMessage") == 0)
			{
				return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
			}

			if (string.Compare(propertyName, "GenerateConfirmNoSubroutine") == 0)
			{
				// Reads the node's Confirm property, so the subroutine option only appears for
				// conditional confirmation.
				return Confirm == ConfirmTypeEnum.Conditional;
			}

			if (string.Compare(propertyName, "RowSelection") == 0)
			{
				return IsStandaloneActionRelatedToGridOrFreestyle;
			}

			if (string.Compare(propertyName, "RowSelectionScope") == 0)
			{
				// Needs both multiple-row selection and row selection scope enabled on the root
				// web form node.
				return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple
					&& WebFormHelper.IsRowSelectionScopeEnabled(Part.RootNode as WebFormNode);
			}

			if (string.Compare(propertyName, "ErrorNoSelectLineMessage") == 0)
			{
				// The no-selection message applies to single and multiple selection alike; the
				// more-than-one message below applies only to single selection.
				return !(propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None) && IsStandaloneActionRelatedToGridOrFreestyle;
			}

			if (string.Compare(propertyName, "ErrorSelectMoreThanOneLineMessage") == 0)
			{
				return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
			}

			throw new WebPanelDesignerException(string.Format(WebPanelBuilder_ExceptionMessage.DEFENITION_PROP_IS_UNDEFINED, propertyName, Name));
		}

		/// <summary>
		/// Handles only Image, DisableImage and DisableType; any other name throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (string.Compare(propertyName, "Image") == 0)
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					// Verify that the type is image, but there is no image in combio definition 
					return value != null;
				}

				return true;
			}

			if (string.Compare(propertyName, "DisableImage") == 0)
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
					&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
					&& !string.IsNullOrEmpty(GetConditionText(propertyBag)))
				{
					// Verify that there is a picture when DisabledType=Disable 
					return value != null;
				}

				return true;
			}

			if (string.Compare(propertyName, "DisableType") == 0)
			{
				// DisableType values are accepted without checks.
				return true;
			}

			throw new WebPanelDesignerException(string.Format(WebPanelBuilder_ExceptionMessage.DEFENITION_NO_VALIDATION, propertyName));
		}

		[SuppressMessage("KnowledgeBaseRules", "DontCallPropertyGetInLoop", Justification = "No need to optimize these properties.")]
		public virtual bool IsComboAction => false;

		/// <summary>
		/// Iterator method: nothing is computed until the result is enumerated, and it yields at
		/// most one variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			EventNode containerEvent = ControlParent as EventNode;

			// Controls inside an event node yield nothing.
			if (containerEvent == null) //in Freestyle all controls generate variables.
			{
				GridNode containerGrid = ControlParent as GridNode;

				// Outside any grid, or in a grid whose controls are in format, the action gets a
				// variable of the action data type named by the generator from its root name.
				if (containerGrid == null || containerGrid.IsControlInFormat)
				{
					yield return new FormVariable(Resources.Act_DataType, Manager.Generator.GetVariableName(Manager.GetCorrectRootName(this)));
				}
			}
		}
	}
}

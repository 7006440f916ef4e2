/*
 * Supplies the property defaults, visibility rules and validation for a standalone action node in
 * the web panel designer, and declares the form variable the action needs. GetDefaultValue,
 * IsVisibleProperty and IsValid each switch on a property name and throw WebPanelDesignerException
 * for any name they do not handle, so callers must pass only the names listed in each switch.
 * Several answers depend on where the node sits: its container node, an enclosing grid, or the
 * designer settings. The class attributes declare the control, methods and variables templated on
 * {InternalName}, and GetVariables yields the matching "&{InternalName}_Action" variable.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Windows.Forms;
using System.Drawing;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Backup;
using System;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>Base abstraction for all standalone actions.</summary>
	[ControlDef("ActionControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns true for every handled name, with the default placed in value; unhandled names
		/// throw instead of returning false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case WPKBEntityPropertyNames.ACTIVITY_LOG_DEFAULT_ITEMS:
					// An action inside a grid logs no items by default, while one outside any grid
					// logs all items.
					if (this.GetContainerGrid() != null)
					{
						value = ActivityLogDefaultItems.NoItems;
						return true;
					}
					value = ActivityLogDefaultItems.AllItems;
					return true;
				case WPKBEntityPropertyNames.IMAGE:
					// The image name defaults from the internal name only for image actions; other
					// action types get an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>(WPKBEntityPropertyNames.TYPE) == ActionTypeEnum.Image)
					{
						// Inserts a space at each lowercase-to-uppercase boundary, so "SaveRecord"
						// becomes "Save Record", while "XMLExport" stays unchanged because no
						// lowercase letter precedes an uppercase one.
						value = Regex.Replace(properties.GetPropertyValue<string>(WPKBEntityPropertyNames.INTERNALNAME), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					value = string.Empty;
					return true;
                case WPKBEntityPropertyNames.CAPTION: 
				case WPKBEntityPropertyNames.TOOLTIP:
					// Caption and tooltip share the same spaced internal name whatever the action
					// type.
					value = Regex.Replace(properties.GetPropertyValue<string>(WPKBEntityPropertyNames.INTERNALNAME), "([a-z])([A-Z])", "$1 $2");
					return true;
				case WPKBEntityPropertyNames.ACTIVITY_LOG_VALUE:
					// Enter events always log the action name; other events take the value from
					// the Activity property.
					value = (this.EventType == EventTypeEnum.Enter) ? ActivityLogValue.ActionName :
						this.Activity.GetValue(properties).ActivityLogValue;
					return true;
				case WPKBEntityPropertyNames.TRANSACTION_NAME:
					value = properties.GetPropertyValue<string>(WPKBEntityPropertyNames.ENTITYNAME);
					return true;
				case WPKBEntityPropertyNames.DISABLE_TYPE:
					// Inside grid columns the default is to hide the action rather than disable
					// it.
					value = (this.ContainerNode is GridColumnsNode) ?
						DisableTypeEnum.Hide :
						DisableTypeEnum.Disable;
					return true;
				case WPKBEntityPropertyNames.ROW_SELECTION_SCOPE:
					// These three defaults come from the designer-wide settings, not from the
					// node's own properties.
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().DefaultRowSelectionScope;
					return true;
				case WPKBEntityPropertyNames.ERROR_NOSELECTLINE_MESSAGE:
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().ErrorSelectLineMessage;
					return true;
				case WPKBEntityPropertyNames.ERROR_SELECTMORETHANONELINE_MESSAGE:
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().ErrorSelectMoreThanOneLineMessage;
					return true;
				default:
					throw new WebPanelDesignerException(StandaloneActionMessages.ErrorPropertyNotFound(propertyName, this.FullName));
			}
		}
		/// <summary>
		/// Decides which properties the designer shows, mostly from other values in the same
		/// property bag, so visibility follows edits to Type, Row Selection and Confirm.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				//-Image
				case WPKBEntityPropertyNames.IMAGE:
				case WPKBEntityPropertyNames.DISABLE_IMAGE:
					// Image properties show only for image actions, and caption properties only
					// for text actions.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>(WPKBEntityPropertyNames.TYPE) == ActionTypeEnum.Image);
					//-Caption
				case WPKBEntityPropertyNames.CAPTION:
				case WPKBEntityPropertyNames.ALTERNATE_TEXT:
					return (propertyBag.GetPropertyValue<ActionTypeEnum>(WPKBEntityPropertyNames.TYPE) == ActionTypeEnum.Text);
				case WPKBEntityPropertyNames.TOOLTIP:
					return true;
				case WPKBEntityPropertyNames.DISABLE_TYPE:
					return !(this.ContainerNode is GridColumnsNode);
				case WPKBEntityPropertyNames.ROW_SELECTION_SCOPE:
				case WPKBEntityPropertyNames.ROW_SELECTION:
					// Row selection settings are hidden for actions tied to a grid or freestyle.
					return !this.IsStandaloneActionRelatedToGridOrFreestyle;
				case WPKBEntityPropertyNames.ERROR_NOSELECTLINE_MESSAGE:
					// The no-selection message shows for any row selection other than None, while
					// the more-than-one message shows only for Single.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>(WPKBEntityPropertyNames.ROW_SELECTION) != RowSelectionEnum.None);
				case WPKBEntityPropertyNames.ERROR_SELECTMORETHANONELINE_MESSAGE:
					return (propertyBag.GetPropertyValue<RowSelectionEnum>(WPKBEntityPropertyNames.ROW_SELECTION) == RowSelectionEnum.Single);
				case WPKBEntityPropertyNames.CONFIRM_MESSAGE:
					return ((ConfirmTypeEnum)propertyBag.GetPropertyValue<ConfirmTypeEnum>(
						WPKBEntityPropertyNames.CONFIRM) != ConfirmTypeEnum.None);
				case WPKBEntityPropertyNames.ACTIVITY_LOG_DEFAULT_ITEMS:
				case WPKBEntityPropertyNames.ACTIVITY_LOG_VALUE:
					ActionsNode ActionNode;
					// For an action inside a group, the actions node is the group's parent; the
					// direct cast requires that parent to be an ActionsNode.
					if (this.ContainerNode is ActionGroupNode)
					{
						ActionNode = (ActionsNode)this.ContainerNode.Parent;
					}
					else
					{
						ActionNode = this.ContainerNode as ActionsNode;
					}
					if (ActionNode != null)
					{
						return TreeHelper.HasActionLogDeclarationOnGrid(ActionNode);
					}
					// Without an actions node above, the activity log properties stay hidden.
					return false;
				case WPKBEntityPropertyNames.GENERATE_CONFIRM_NO_SUB:
					// Reads the node's Confirm member rather than the property bag passed in.
					return (Confirm == ConfirmTypeEnum.Conditional);
				case WPKBEntityPropertyNames.CONDITION:
                case WPKBEntityPropertyNames.CONDITION_LANGUAGE:
					return ConditionHelper.ShouldRuleBeVisible(this.GetConditionText(propertyBag));
				default:
					throw new WebPanelDesignerException(StandaloneActionMessages.ErrorPropertyNotFound(propertyName, this.FullName));
			}
		}
		/// <summary>
		/// Returns true unless a required value is null in the case that needs it; names other than
		/// the four listed throw.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case WPKBEntityPropertyNames.IMAGE:
				case WPKBEntityPropertyNames.DISABLE_IMAGE:
					if (propertyBag.GetPropertyValue<ActionTypeEnum>(WPKBEntityPropertyNames.TYPE) == ActionTypeEnum.Image)
					{
						return value != null;
					}
					break;
				case WPKBEntityPropertyNames.DISABLE_TYPE:
					// The disable type is required only when it is Disable and the condition rule
					// is visible.
					if (propertyBag.GetPropertyValue<DisableTypeEnum>(WPKBEntityPropertyNames.DISABLE_TYPE) == DisableTypeEnum.Disable &&
						ConditionHelper.ShouldRuleBeVisible(this.GetConditionText(propertyBag)))
					{
						return (value != null);
					}
					break;
				default:
					throw new WebPanelDesignerException(StandaloneActionMessages.ErrorUnexpectedMethodCall(propertyName));
									
			}

			return true;
		}
		
		/// <summary>
		/// Always false here; derived actions can override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly one variable, so an internal name "Save" gives "&Save_Action",
			// matching the Action variable declared on the class.
			yield return new FormVariable(string.Format("&{0}_Action", Properties[WPKBEntityPropertyNames.INTERNALNAME].Value), "disc");
		}

		#endregion
	}
}

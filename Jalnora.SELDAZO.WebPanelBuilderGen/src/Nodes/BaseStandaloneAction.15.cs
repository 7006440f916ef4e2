/*
 * Supplies a web panel designer action node's property defaults, property visibility and
 * validation rules, the form variables it declares and the body of its click event. The class
 * attributes declare the generated control, variables and methods. GetDefaultValue,
 * IsVisibleProperty and IsValid each switch on a property name and throw a
 * WebPanelDesignerException for any name they lack, so every property routed to them needs a case.
 * GetVariables yields up to two variables gated by two flags. GenerateClickEventCode returns code
 * only for a non-Enter text or image action on a layout content node that is neither an action
 * group nor an image menu action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.DesignerTypes;
using Jalnora.Common.Properties;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.AppEvents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parser;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.Common.Helpers;
using System.Collections;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.SELDAZO.ObjectDesigner.UISupport.Packages.XPropertiesEditor;
using Jalnora.Common.Helpers.Module;
using Jalnora.Core.UI;
using Jalnora.Common.Helpers.Structure.MinimalGraph;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// These templates embed {InternalName}, so the private Action variable, the click event and
	/// the U_ and E_ method names vary with each node's internal name.
	/// </summary>
	[ControlDef("ActionControl", InternalName = "{InternalName}", Visibility= ControlVisibilityType_Enum.Private,  AddToParent= true)]
	[MethodDef("ClickEvent", MethodType = MethodType_Enum.Event, Name = "&{InternalName}_Action.Click",
		Visibility = MethodVisibilityType_Enum.Private, AddToModule = true)]
	[VariableDef("Activity")]
	[VariableDef("Action", Visibility=VariableVisibilityType_Enum.Private, InternalName="{InternalName}_Action", AddToModule=true)]
	[MethodDef("ConfirmNo", MethodType=MethodType_Enum.Other,
            Name = "'U_ConfirmNo({InternalName})'",
            Visibility = MethodVisibilityType_Enum.Public, AddToModule=false)]
	[MethodDef("SetRowPosition", MethodType=MethodType_Enum.Other,
              Name="'E_SetRowPosition({InternalName})'",
              Visibility=MethodVisibilityType_Enum.Private, AddToModule=true)]
	[MethodDef("Event", MethodType=MethodType_Enum.Event,
              Name="'E_{InternalName}'",
              Visibility=MethodVisibilityType_Enum.Private, AddToModule=true)]
    [MethodDef("UserSub", MethodType = MethodType_Enum.Other,
            Name = "'U_{InternalName}'",
            Visibility = MethodVisibilityType_Enum.Public, AddToModule = false)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every handled name returns true with the value set. An unknown name throws instead of
		/// returning false, so callers never see false from this method.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Declared once and shared by the three cases that copy form-wide defaults from the
			// panel's WebPanelDesignerSettings.
			WebPanelDesignerSettings settings;
			switch (propertyName)
			{
                case "Tooltip":
					// The regex inserts a space between a lowercase and an uppercase letter, so
					// "SaveOrder" becomes "Save Order". Only Image actions get this tooltip
					// default; other types get an empty string.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;
				case "AlternateText":
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
					return true;
				case "Caption":
					// Unlike the tooltip and alternate text defaults, the caption is built for
					// every action type, and a null internal name gives an empty caption.
					value = Regex.Replace((properties.GetPropertyValue<string>("InternalName") ?? string.Empty), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = ((FormDesignerPart)this.GetObjectPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					settings = ((FormDesignerPart)this.GetObjectPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;
				case "RowSelectionScope":
					settings = ((FormDesignerPart)this.GetObjectPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
				case "ActivityLogDefaultItems":
					// An action inside a grid defaults to logging no default items, and one
					// outside any grid defaults to all of them.
					value = (this.GetContainerGrid() != null ? ActivityLogDefaultItems.None : ActivityLogDefaultItems.All);
					return true;
				case "ActivityLogValue":
					// Enter events never log. Other events inherit the ActivityLogValue set on the
					// owning KB object.
					value = this.EventType == EventTypeEnum.Enter ? ActivityLogValue.None : ActivityLogProperties.ActivityLogValue.GetValue((IPropertyBag)this.GetObjectPart().KBObject);
					return true;
				case "DisableType":
					// A Text action always defaults to Hide. Other types default to Disable only
					// inside grid columns and to Hide elsewhere.
					value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text ? DisableTypeEnum.Hide : (this.Node is GridColumnsNode ? DisableTypeEnum.Disable : DisableTypeEnum.Hide);
					return true;
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					break;
			}

			throw new WebPanelDesignerException(string.Format(Messages.ERROR_UNKNOWN_ACTION_EVENT_PROPERTY, propertyName, this.ToString()));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Resolves to the node itself or its parent when either is an ActionsNode, otherwise
			// null. Only the Image and Tooltip cases use it.
			ActionsNode actionsNode = this.Node as ActionsNode ?? this.Node.Parent as ActionsNode;
			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Image":
					// In a menu that has any images, the Image property is shown even for text
					// actions.
					if (actionsNode != null && actionsNode.HasImages())
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableType":
					// With no condition text there is nothing to disable, so the property is
					// hidden. It is also hidden for columns and groups, always shown in action
					// menus, and otherwise shown only for non-text actions.
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
						return false;
					else if (this.Node is ColumnsNode)
						return false;
					else if (this.Node is ActionGroupNode)
						return false;
					else if (this.Node is ActionsNode)
						return true;
					else return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text);
				case "DisableImage":
					// All three conditions must hold; IsValid requires a value under exactly the
					// same conditions.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
						&& !string.IsNullOrEmpty(GetConditionText(propertyBag));
				case "ErrorNoSelectLineMessage":
					// The no-selection message applies to Single and Multiple selection, but the
					// more-than-one message only to Single.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Shown only for Multiple selection on a panel whose root WebFormNode is a
					// transaction panel prompt.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
						&& (this.GetObjectPart().RootNode as WebFormNode).IsTransactionPanelPrompt;
				case "Tooltip":
                    if (actionsNode != null && actionsNode.ShowTooltip())
						return true;
                    else return !(this.Node is ActionGroupNode);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
					// Both properties follow this node's own ActivityLogValue rather than the
					// value held in the bag.
					return ActivityLogHelper.IsLogEnabled(ActivityLogValue);
                case "ActivityLogValue":
                    // Hidden for Enter events, matching the None default that GetDefaultValue
                    // gives them.
                    return (this.EventType == EventTypeEnum.Enter ? false :
                        ActivityLogHelper.IsLogActivityEnabled(ActivityLogHelper.GetDefaultItems(propertyBag)));
				default:
					break;
			}

			// Unknown names throw with the warning message text, unlike the error text used by the
			// other two switches.
			throw new WebPanelDesignerException(string.Format(Messages.WARNING_UNKNOWN_ACTION_EVENT_PROPERTY, propertyName, this.ToString()));
		}

		/// <summary>
		/// Only Image and DisableImage can be invalid, and only when they are required and the
		/// value is null.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
                case "Image":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? value != null : true;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
						&& !String.IsNullOrEmpty(GetConditionText(propertyBag)))
						return value != null;
					else
						return true;
                case "DisableType":
					return true;
				default:
					break;
			}

			throw new WebPanelDesignerException(string.Format(Messages.ERROR_UNKNOWN_ACTION_VALID_PROPERTY, propertyName));
		}

        /// <summary>
        /// Virtual, so derived actions can report themselves as combo actions.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        #region Variables

        /// <summary>
        /// Lazily yields zero, one or two variables, each found by its description in the variables
        /// part. The two flags are checked independently.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (pActionActivityVariable)
            {
                yield return new FormVariable("Activity", null, varPart.Variables.FindByDescription("Activity Form"), false, true, true);
            }
            if (pActionGenericActionVariable)
            {
                yield return new FormVariable("Action", null, varPart.Variables.FindByDescription("Generic Action"), false, true, true);
            }
        }

        #endregion

        #region Event Code

        /// <summary>
        /// The implementer attribute binds this method to the ClickEvent MethodDef declared on the
        /// class.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Enter events get no click code, and this check runs before any node type test.
            if (EventType == EventTypeEnum.Enter)
                return null;

            if (this.Node is ActionGroupNode)
                return null;

            ActionsNode menuNode;
            // Menu actions that render as images are skipped, but text menu actions still go on to
            // the layout check.
            if ((menuNode = this.Node as ActionsNode) != null)
            {
                if (menuNode.IsImageAction())
                    return null;
            }

            // Any node that is not layout content gets no click code.
            if (!(this.Node is LayoutContentNode))
                return null;

            // Text and Image produce identical code from the same generator. Any other action type
            // falls through to null.
            if (this.Type == ActionTypeEnum.Text)
            {
                return this.GenerateMainMethodContentForAction();
            }
            if (this.Type == ActionTypeEnum.Image)
            {
                return this.GenerateMainMethodContentForAction();
            }

            return null;
        }

        #endregion
	}
}

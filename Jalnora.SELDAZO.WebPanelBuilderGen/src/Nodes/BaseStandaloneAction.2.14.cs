/*
 * Describes one standalone action node in the web panel designer: it decides which of its
 * properties are valid, visible and defaulted, and emits the code for its click event. The class
 * attributes declare the variables, methods and control generated for the action, most named from
 * the node's InternalName. Property answers are worked out from the property bag's current values,
 * such as Type, DisableType, Confirm and RowSelection, and from where the node sits in the tree
 * (its parent or grandparent). Any property name a method does not handle makes it throw a
 * WebPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.ObjectDesigner.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Parts.FormDesignerPart.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a generated variable, method or control; where a template is given,
	// {InternalName} is filled with the node's internal name, so an action named Save gets the
	// variable Save_Action and the event 'E_Save'.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Activity")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventPartEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectMethod, "'U_ConfirmNo({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventPartEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Object, "'E_SetRowPosition({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ActionControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Object, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HiddenByDefault, "{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventPartEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectMethod, "'U_{InternalName}'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Object, "&{InternalName}_Action.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Object, "'E_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Object, "{InternalName}_Action", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{			
		#region INodeValidProperty Members
		// Image must be set only when Type is Image; DisableImage must be set only when Type is
		// Image, DisableType is Disable and a condition text exists. In every other case these
		// return true whatever the value.
		public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Image")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					return value != null;
				return true;
			}

			if (propertyName == "DisableImage")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
					&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
					&& !string.IsNullOrEmpty(GetConditionText(propertyBag)))
					return value != null;
				return true;
			}

			if (propertyName == "DisableType")
				return true;

			// Callers may ask only about Image, DisableImage and DisableType; any other name
			// throws.
			throw new WebPanelDesignerException(WebPanelDesignerExceptionMessages.ExceptionMessages_SUPPORTEDPROPERTY + propertyName);
		}		
		#endregion
		
		#region INodeVisibleProperty Members

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The ActionsNode is looked up on the parent first, then on the grandparent, so an
			// action nested one level down still finds it; it stays null when neither matches.
			ActionsNode actionsNode = this.Parent as ActionsNode ?? this.Parent.Parent as ActionsNode;

			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;

				case "Tooltip":
					// Inside grid actions the tooltip is always shown; elsewhere it is hidden when
					// the direct parent is an action group.
					if (actionsNode != null && actionsNode.IsInGrid())
						return true;
					return !(this.Parent is ActionGroupNode);

				case "Image":
					if (actionsNode != null && actionsNode.ShowsImages())
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "DisableType":
					// Checks run in order: with no condition text the property is hidden; column
					// and group parents hide it; an ActionsNode parent shows it; any other parent
					// shows it unless Type is Text.
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
						return false;
					if (this.Parent is ColumnsNode)
						return false;
					if (this.Parent is ActionGroupNode)
						return false;
					if (this.Parent is ActionsNode)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;

				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return false;
					return !string.IsNullOrEmpty(GetConditionText(propertyBag));

				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

				case "GenerateConfirmNoSubroutine":
					// Reads the node's own Confirm value, not the property bag passed in.
					return Confirm == ConfirmTypeEnum.Conditional;

				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					// The scope choice matters only for Multiple selection on a form with more
					// than one grid.
					return WebPanelDesignerHelpers.HasMoreThanOneGrid(Part.RootNode as WebFormNode);

				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ActivityLogValue":
					// Enter actions never show the activity log setting, matching the None default
					// given for them in GetDefaultValue.
					if (EventType == EventTypeEnum.Enter)
						return false;
					return WebPanelDesignerHelpers.IsActivityLogEnabled(WebPanelDesignerHelpers.GetObject(propertyBag));

				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return WebPanelDesignerHelpers.ActivityLogValueIncludesItems(ActivityLogValue);
			}

			throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionMessages.ExceptionMessages_VISIBLEPROPERTYNOTSUPPORTED, propertyName, Name));
		}

		#endregion

		#region INodeDefaultValue Members

		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;

			switch (propertyName)
			{
				case "Caption":
					// Splits camel case by putting a space wherever a lowercase letter is followed
					// by an uppercase one: "SaveOrder" becomes "Save Order", while "URLOpen" stays
					// unchanged because no lowercase letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				case "Tooltip":
				case "AlternateText":
					// Image actions show no caption, so the tooltip and alternate text take the
					// derived caption text; other types default to an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;

				case "DisableType":
					// Text actions default to Hide; other types default to Disable only when the
					// parent is a GridColumnsNode, and to Hide otherwise.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
						value = DisableTypeEnum.Hide;
					else if (this.Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;

				case "TransactionName":
					// The transaction name defaults to the bag's EntityName value.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "ConfirmMessage":
					// Message and scope defaults come from the part's WebPanelDesignerSettings,
					// read again on each call.
					settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultConfirmMessage;
					return true;

				case "ErrorNoSelectLineMessage":
					settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultErrorNoSelectLineMessage;
					return true;

				case "ErrorSelectMoreThanOneLineMessage":
					settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultErrorSelectMoreThanOneLineMessage;
					return true;

				case "RowSelectionScope":
					settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultRowSelectionScope;
					return true;

				case "ActivityLogValue":
					// Enter actions log nothing by default; the others take the object's default
					// activity log value.
					if (EventType == EventTypeEnum.Enter)
						value = LanviRa.Utils.ActivityLogValue.None;
					else
						value = WebPanelDesignerHelpers.DefaultActivityLogValueProperty.GetValue(Part.KBObject);
					return true;

				case "ActivityLogDefaultItems":
					// Actions found inside a container grid default to logging grid rows; the rest
					// log the object context.
					if (GetContainerGrid(this) != null)
						value = LanviRa.Utils.ActivityLogDefaultItems.GridRows;
					else
						value = LanviRa.Utils.ActivityLogDefaultItems.ObjectContext;
					return true;
			}

			// Any property without a default rule throws instead of returning false.
			throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionMessages.ExceptionMessages_DEFAULTVALUENOTSUPPORTED, propertyName, Name));
		}

		#endregion

		// Returns false here; it is virtual so a derived action can report itself as a combo
		// action.
		public virtual bool IsComboAction
		{
			get { return false; }
		}

		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Yields an empty sequence, so this node adds no variables through this method.
			yield break;
		}

		#endregion

		#region IMethodsGenerator members

		// Binds this method to the ClickEvent method declared in the class attributes.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// A null return means no click event code is generated: Enter actions and actions
			// inside a group are skipped first.
			if (EventType == EventTypeEnum.Enter || this.Parent as ActionGroupNode != null)
				return null;

			// Actions placed on a grid header also get no click event.
			if ((this.Parent as ActionsNode != null) && (((ActionsNode)(this.Parent)).IsOnGridHeader()))
				return null;

			// The parent must be a LayoutContentNode, so an action under any other parent produces
			// nothing.
			if (this.Parent as LayoutContentNode == null)
				return null;

			// Only Image and Text actions get the main method content; any other type returns
			// null.
			if (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text)
				return GenerateMainMethodContentForAction();

			return null;
		}

		#endregion
	}
}

/*
 * Supplies, for a standalone action node, the default value, visibility and validity of its
 * properties, plus the two variables it declares. The class attributes tie its variables, control
 * and methods to templates built on {InternalName}. GetDefaultValue, IsVisibleProperty and IsValid
 * each switch on the property name and throw WebPanelDesignerException for any name without a
 * case. A new property therefore needs a case in every one of these methods that will be asked
 * about it. Many answers depend on the node's parent type, the "Type" property and the condition
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Help;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.IO;
using Artech.Common.Framework.Constants;
using Artech.Common.Localization;
using Artech.Common.Controls;
using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.UI;
using Artech.Common.Helpers.LanguageEditor;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Objects.Tools;
using Jalnora.SELDAZO.Common.Helpers.Converters;
using Jalnora.SELDAZO.Common.Objects.UI;
using Jalnora.SELDAZO.Common.Objects;
using SELDAZO.Packages.Types;

using LanviRa.Utils;
using LanviRa;
using LanviRa.Utils.UI;
using LanviRa.Utils.Strings;
using LanviRa.Utils.Extensions;
using LanviRa.Utils.LanguageEditor.Helpers;
using LanviRa.Utils.LanguageEditor.IO;
using LanviRa.Utils.LanguageEditor;
using LanviRa.Utils.LanguageEditor.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.GXplorer.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Class, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Class, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.User, MethodVisibilityType_Enum.Class, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generated, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.User, MethodVisibilityType_Enum.Class, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Generated, MethodVisibilityType_Enum.Class, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Generated, MethodVisibilityType_Enum.User, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction,IMethodsGenerator,IInitialize,IBaseDesignerNode,IVariablesGenerator,INodeValidProperty
	{
		/// <summary>
		/// Returns true for every handled name, with the default in value. The Caption default
		/// splits camel case in InternalName by inserting a space between a lowercase letter and a
		/// following uppercase one. For example, "ProcessXMLFile" gives "Process XMLFile", because
		/// only "sX" matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Filled only in the cases that read designer settings.
			WebPanelDesignerSettings settings;
			switch (propertyName)
			{
				case "DisableType":
					// An Image action under a GridColumnsNode defaults to Disable. A Text action
					// anywhere, or any action outside a grid column, defaults to Hide.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && ((Node)this).Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "RowSelectionScope":
					settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultScope;
					return true;
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					settings = this.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;
				case "ActivityLogValue":
					// Enter events always default to Off. Other events take ActivityLogValue from
					// the designer settings bag.
					value = this.EventType == BaseStandaloneAction.EventTypeEnum.Enter ? ActivityLogValue.Off : ((Property<ActivityLogValue>)PropertiesDef.ActivityLogValue).GetValue((IPropertyBag)this.GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "ActivityLogDefaultItems":
					// With no containing grid there is nothing to log by default, so the default
					// is None. Inside a grid the default is ClickedTime.
					value = this.GetContainerGrid() == null ? LanviRa.Utils.ActivityLogDefaultItems.None : LanviRa.Utils.ActivityLogDefaultItems.ClickedTime;
					return true;
				case "TransactionName":
					// Copies EntityName as it is, so the default may be null when EntityName is
					// unset.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				// Tooltip and AlternateText share one rule. For Image actions the default is the
				// camel-case split of InternalName, and for any other type it is an empty string.
				case "Tooltip":
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				default:
					// Unknown names throw, so the method never returns with value unassigned.
					throw new WebPanelDesignerException(WebPanelDesignerException.MsgGetDefaultValue(propertyName, this.ToString()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Uses the parent when it is an ActionsNode, otherwise the grandparent. The result is
			// null if neither is an ActionsNode, and reading the grandparent assumes the node has
			// a parent.
			ActionsNode actionsnode = ((Node)this).Parent is ActionsNode ? (ActionsNode)((Node)this).Parent : ((Node)this).Parent.Parent as ActionsNode;
			switch (propertyName)
			{
				// DisableType is hidden when the condition text is blank or whitespace, and under
				// a ColumnsNode or ActionGroupNode. Otherwise it is shown under an ActionsNode, or
				// for any non-Text action.
				case "DisableType":
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
						return false;
					if (((Node)this).Parent is ColumnsNode || ((Node)this).Parent is ActionGroupNode)
						return false;
					return ((Node)this).Parent is ActionsNode || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "DisableImage":
					// Visible under exactly the conditions in which IsValid requires DisableImage
					// to be non-null.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") == BaseStandaloneAction.DisableTypeEnum.Disable && !string.IsNullOrEmpty(GetConditionText(propertyBag));
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "Tooltip":
					// Tooltip is hidden only inside an ActionGroupNode, unless the enclosing
					// ActionsNode has ColumnTooltip set.
					return (actionsnode != null && actionsnode.ColumnTooltip) || !(((Node)this).Parent is ActionGroupNode);
				case "RowSelectionScope":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple && NodeUtility.SupportsRowSelectionScope(this.Part.RootNode as WebFormNode);
				case "ErrorNoSelectLineMessage":
					// Any RowSelection other than the enum's zero value shows this message,
					// provided the action relates to a grid or freestyle.
					return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != 0 && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ActivityLogValue":
					// Needs a non-Enter event and activity logging enabled in the model reached
					// through the property bag.
					return this.EventType != BaseStandaloneAction.EventTypeEnum.Enter && NodeUtility.IsActivityLogEnabled(NodeUtility.GetModel(propertyBag));
				case "Image":
					return (actionsnode != null && actionsnode.ColumnImage) || (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					// Reads this node's current ActivityLogValue rather than a value from
					// propertyBag.
					return NodeUtility.IsActivityLogActivated(this.ActivityLogValue);
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				default:
					throw new WebPanelDesignerException(WebPanelDesignerException.MsgIsVisibleProperty(propertyName, this.ToString()));
			}
		}

		/// <summary>
		/// False here, and derived nodes may override it.
		/// </summary>
		public virtual bool IsComboAction => false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The activity variable comes first, named "Activity" plus the parent group's name.
			// The action variable follows, named InternalName plus "_Action". Only the second is
			// passed true as its third argument.
			List<FormVariable> list = new List<FormVariable>();
			list.Add(new FormVariable(this.GetActivityType(varPart.FormDesignerPart), "Activity" + this.ParentStandaloneActionGroup.Name, false));
			list.Add(new FormVariable(this.GetActionEventArgsType(varPart.FormDesignerPart), this.InternalName + "_Action", true));
			return list;
		}

		/// <summary>
		/// Reports whether value is acceptable for the named property, and throws for any name
		/// without a case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					return true;
				case "DisableImage":
					// DisableImage needs a non-null value only when the type is Image, DisableType
					// is Disable and the condition text is non-empty. In every other case any
					// value passes, including null.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable) || string.IsNullOrEmpty(GetConditionText(propertyBag)) || (value != null);
				case "Image":
					// Image must be non-null only for Image-type actions.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (value != null);
				default: throw new WebPanelDesignerException(WebPanelDesignerException.MsgIsInvalidValue(propertyName));
			}
		}
	}
}

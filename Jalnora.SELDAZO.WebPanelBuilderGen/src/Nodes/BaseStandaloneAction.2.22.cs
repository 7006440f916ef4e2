using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelDesigner.Common.Constants;
using Jalnora.SELDAZO.WebPanelDesigner.Common.Feature;
using Artech.Udm.Framework;
using Artech.Udm.Framework.EF;
using Artech.Udm.Framework.Language;
using SELDAZO.WebPanelDesigner.CommonNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using st = LanviRa.Resources.StringUtils;
#if NetCore
using Jalnora.SELDAZO.ObjectDesigner.UDM.EF;
using Microsoft.EntityFrameworkCore;
#endif

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDefAttribute("UserSub", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDefAttribute("Activity")]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[ControlDefAttribute("ActionControl", ControlType_Enum.HtmlGeneric, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		public virtual bool IsComboAction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		#region Public Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "AlternateText":
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;
				case "DisableType":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
					{
						value = DisableTypeEnum.Hide;
					}
					else if (Parent is GridColumnsNode)
					{
						value = DisableTypeEnum.Disable;
					}
					else
					{
						value = DisableTypeEnum.Hide;
					}
					return true;
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)ObjDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ErrorNoSelectLineMessage;
						return true;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)ObjDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ErrorSelectMoreThanOneLineMessage;
						return true;
					}
				case "RowSelectionScope":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)ObjDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.RowSelectionScope;
						return true;
					}
				case "ConfirmMessage":
					{
						WebPanelDesignerSettings settings = ((FormDesignerPart)ObjDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ConfirmMessage;
						return true;
					}
				case "ActivityLogValue":
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : ActivityLogProperties.ActivityLogValue.GetValue(ObjDesigner.KBObject);
					break;
				case "ActivityLogDefaultItems":
					if (GetContainerGrid(this) != null)
					{
						value = ActivityLogDefaultItems.Key;
					}
					else
					{
						value = ActivityLogDefaultItems.All;
					}
					break;
				default:
					throw new WebPanelDesignerException(WebPanelBuilderMessageAccessorStatic.NotPossibleReturnValueForProperty(propertyName, QualifiedName));
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ActionsNode actionsNode = (Parent as ActionsNode) ?? (Parent.Parent as ActionsNode);
			switch (propertyName)
			{
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return (ObjDesigner.RootNode as WebFormNode).IsRowSelectionScopeEnabled;
				case "Tooltip":
					if (actionsNode != null && actionsNode.ShowTooltip)
						return true;
					return !(Parent is ActionGroupNode);
				case "Image":
					if (actionsNode != null && actionsNode.ShowImage)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return false;
					return !string.IsNullOrEmpty(GetConditionValue(propertyBag));
				case "DisableType":
					if (string.IsNullOrWhiteSpace(GetConditionValue(propertyBag)))
						return false;
					if (Parent is ColumnsNode || Parent is ActionGroupNode)
						return false;
					if (Parent is ActionsNode)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
				case "GenerateConfirmNoSubroutine":
					return Confirm == ConfirmTypeEnum.Conditional;
				case "ActivityLogValue":
					if (EventType == EventTypeEnum.Enter)
						return false;
					return BaseActivityLog.IsActivityLogEnabled(BaseActivityLog.GetActivityLogSettings(propertyBag));
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return BaseActivityLog.VerifyActivityLog(ActivityLogValue);
			}
			throw new WebPanelDesignerException(WebPanelBuilderMessageAccessorStatic.NotPossibleReturnVisibilityForProperty(propertyName, QualifiedName));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					return ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (value != null));
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return true;
					if (string.IsNullOrEmpty(GetConditionValue(propertyBag)))
						return true;
					return value != null;
				case "DisableType":
					return true;
				default:
					throw new WebPanelDesignerException(WebPanelBuilderMessageAccessorStatic.NotPossibleValidateProperty(propertyName));
			}
		}

		#endregion Public Methods
	}
}

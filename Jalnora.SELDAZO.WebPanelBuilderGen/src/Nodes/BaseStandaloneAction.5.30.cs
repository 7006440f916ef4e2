/*
 * Describes, through class attributes, the events, subroutines, variable and control that a
 * standalone action node contributes, and builds the form variables it needs. Apply yields a
 * display variable whose type depends on the action's kind and parent, plus an activity variable
 * when security is enabled. A nested resolver passes value lookups on to ActivityLog for the
 * action owner.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_{InternalName}'", true)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("UserSub", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Class, MethodVisibilityType_Enum.External,"'E_SetRowPosition({InternalName})'", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
	[VariableDefAttribute("Activity")]
	[ControlDefAttribute("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.External, "{InternalName}", true)]
	abstract public partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Adapts ActivityLog to IValuesResolver; every member delegates directly, and GetValues
		/// fixes the owner to PropertiesOwner.Action.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value)
			{
				return (string)ActivityLog.GetNameFromValue(value);
			}
			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}
			public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		/// <summary>
		/// Lazily yields zero, one or two variables, and nodes under a ComboNode never get a
		/// display variable. For example, a Text action in a grid with security enabled yields a
		/// VARCHAR variable and then the activity variable.
		/// </summary>
		public override IEnumerable<FormVariable> Apply(VariablesPart variablesPart)
		{
			Variable var;

			#region Action and Activity vars
			if (!(Parent is ComboNode))
			{
				if (Type == ActionTypeEnum.Text)
				{
					var = new Variable(variablesPart) { Type = eDBType.VARCHAR };
					yield return new FormVariable(var, VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// Image actions get a BITMAP variable only inside grid columns, while any
					// non-Text action under a LayoutContentNode gets one whatever its type.
					var = new Variable(variablesPart) { Type = eDBType.BITMAP };
					yield return new FormVariable(var, VariableInternalId);
				}
			}

			if(HasSecurityEnabled)
			{
				var = new Variable(variablesPart);
				// The type is parsed from the standard activity type string against the model, and
				// the variable is registered under its name without the ampersand.
				DataType.ParseInto(variablesPart.Model, LanviRa.Utils.StandardVariables.Activity.Type, var);
				yield return new FormVariable(var, LanviRa.Utils.StandardVariables.Activity.NameNoAmp);
			}
			#endregion

		}
	}
}

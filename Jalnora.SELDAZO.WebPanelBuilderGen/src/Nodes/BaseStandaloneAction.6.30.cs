/*
 * Declares, through its attributes, the events, subroutines, control and variables a standalone
 * action contributes to a generated web panel, with names built from the node's InternalName. A
 * nested resolver supplies the values of an activity-log property. GetVariables lazily yields the
 * form variables the action needs: a display variable chosen by action type and parent node, plus
 * an Activity variable when security is enabled.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Class definitions
		#region Activity Log Items Resolver
		/// <summary>
		/// Forwards each call to ActivityLog, fixing the property owner to WebPanel when listing
		/// values.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}

			public string GetNameFromValue(object value)
			{
				return ActivityLog.GetNameFromValue(value);
			}

			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.WebPanel);
			}

		}
		#endregion

		#endregion

		#region Methods
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable;
			// Actions inside a ComboNode never get a display variable, though they can still get
			// the Activity variable below.
			if (!(Parent is ComboNode))
			{
				// Text is tested first, so a Text action under a LayoutContentNode gets VARCHAR;
				// any other type there gets BITMAP, while Image gets BITMAP elsewhere only under
				// GridColumnsNode.
				if (Type == ActionTypeEnum.Text)
				{
					variable = new Variable(variablesPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, (string)VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					variable = new Variable(variablesPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, (string)VariableInternalId);
				}
			}

			// This check runs whatever the parent, so a combo action yields either nothing or just
			// Activity.
			if (HasSecurityEnabled)
			{
				variable = new Variable(variablesPart);
				// Takes the type from the standard Activity definition, resolved against this
				// part's model.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}

		#endregion

	}
}

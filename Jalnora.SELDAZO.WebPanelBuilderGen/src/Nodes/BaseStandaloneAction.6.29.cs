/*
 * Describes, through attributes, the methods, variables and control generated for a standalone
 * action node, and supplies the form variables it needs. GetFormVariables gives a VARCHAR variable
 * to text actions, or a BITMAP variable to image actions in grid columns and to non-text actions
 * under layout content, unless the parent is a combo node. It then adds the activity variable when
 * security is enabled.
 */
#region Using directives
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Methods Definition

	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	#endregion

	#region Variables Definition

	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	#endregion

	#region Controls Definition

	[ControlDef("ActionControl", ControlType_Enum.FromType, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	#endregion
	public abstract partial class BaseStandaloneAction : NoSkipAction
	{
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
			}

			public string GetNameFromValue(object value)
			{
				return LanviRa.Utils.ActivityLog.GetNameFromValue(value);
			}

			public object GetValueFromName(string name)
			{
				return LanviRa.Utils.ActivityLog.GetValueFromName(name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Passing PropertiesOwner.Action limits the offered values to those meant for an
				// action owner.
				return LanviRa.Utils.ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		#region Variables
		/// <summary>
		///This method returns the variables name from the action EditBox
		/// </summary>
		public override string GetVariableNameFromId(string AttId)
		{
			// Delegates unchanged to the base class.
			return base.GetVariableNameFromId(AttId);
		}

		/// <summary>
		///This method returns the form variables
		/// </summary>
		/// <returns>An iterator for each of the form variables</returns>
		public override IEnumerable<FormVariable> GetFormVariables(VariablesPart variablesPart)
		{
			Variable myVar;
			// Children of a combo node get no variable of their own here; only the activity
			// variable below can still be yielded for them.
			if (!(Parent is ComboNode))
			{
				if (this.Type == ActionTypeEnum.Text)
				{
					myVar = new Variable(variablesPart);
					myVar.Type = eDBType.VARCHAR;
					yield return new FormVariable(myVar, VariableInternalId);
				}
				else if ((this.Type == ActionTypeEnum.Image && Parent is GridColumnsNode) ||
					Parent is LayoutContentNode)
				{
					myVar = new Variable(variablesPart);
					myVar.Type = eDBType.BITMAP;
					yield return new FormVariable(myVar, VariableInternalId);
				}
			}

			// This check is independent of the parent test, so a combo child with security enabled
			// still yields the activity variable.
			if (this.HasSecurityEnabled)
			{
				myVar = new Variable(variablesPart);
				// The type comes from parsing the standard Activity type definition into the
				// variable.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, myVar);
				yield return new FormVariable(myVar, StandardVariables.Activity.NameNoAmp);
			}
		}
		#endregion.
	}
}

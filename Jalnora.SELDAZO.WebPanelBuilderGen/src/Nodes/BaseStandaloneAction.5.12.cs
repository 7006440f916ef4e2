/*
 * Describes a standalone action node through attribute metadata (events, code blocks, a control
 * and variables whose names are templated on {InternalName}) and builds the form variables it
 * needs. GetVariables yields the action's own variable, chosen by parent node and action type,
 * then an Activity variable when security is enabled. The nested resolver forwards property value
 * lookups to ActivityLog.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Framework;
using Artech.GXplorer.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Methods
	// Only ClickEvent, Event and SetRowPosition are declared with canHaveSource set; UserSub and
	// ConfirmNo are private code blocks.
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "&{InternalName}_Action.Click", canHaveSource: true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_{InternalName}'", canHaveSource: true)]
	[MethodDef("UserSub", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("SetRowPosition", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.External, "'E_SetRowPosition({InternalName})'", canHaveSource: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CodeBlock, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
	#endregion
	#region Controls
	[ControlDef("ActionControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.External, "{InternalName}", true)]
	#endregion
	#region Variables
	[VariableDef("Action", VariableVisibilityType_Enum.External, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	#endregion
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Logging
		/// <summary>
		/// Each member delegates to the matching ActivityLog call, so this resolver adds no
		/// behaviour of its own.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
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
				// Passes SplitObject as the owner, which is the only argument this resolver adds.
				return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.SplitObject);
			}
		}
		#endregion
		#region IVariablesGenerator methods
		/// <summary>
		/// Yields at most two variables, in a fixed order: one named Name, then one named Activity.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables()
		{
			// Under an ActionGroupNode the variable exists only when
			// IsInsideParentType<GridColumnsNode>() is true; a Combo there gets LONGVARCHAR, a
			// Button gets VARCHAR.
			if (Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					Variable variable = new Variable(varPart);
					variable.SetPropertyValue<eDBType>(Jalnora.Genexus.Common.Properties.VARIABLE.Type, (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Combo) ? eDBType.LONGVARCHAR : eDBType.VARCHAR);
					yield return new FormVariable(variable, Name);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(varPart);
				variable.SetPropertyValue<eDBType>(Jalnora.Genexus.Common.Properties.VARIABLE.Type, eDBType.LONGVARCHAR);
				yield return new FormVariable(variable, Name);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				Variable variable = new Variable(varPart);
				variable.SetPropertyValue<eDBType>(Jalnora.Genexus.Common.Properties.VARIABLE.Type, eDBType.VARCHAR);
				yield return new FormVariable(variable, Name);
			}

			// Checked apart from the branches above, so Activity can be yielded even when no Name
			// variable was.
			if (HasSecurityEnabled)
			{
				Variable variable = new Variable(varPart);
				variable.SetPropertyValue<eDBType>(Jalnora.Genexus.Common.Properties.VARIABLE.Type, eDBType.LONGVARCHAR);
				yield return new FormVariable(variable, StandardVariables.Activity.Name);
			}
		}
		#endregion
	}
}

/*
 * Supplies the generator with the form variables an action node needs and resolves the values
 * offered for its activity-log property. GetVariables yields lazily, so nothing is created until
 * the result is enumerated. The nested resolver holds no state and passes every call to
 * ActivityLog, fixing the owner to the web panel. GetVariables yields between zero and two
 * variables, depending on the parent node, the action type and whether security is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LanviRa.Utils;

using Artech.Core.UI.Windows.Design;
using Artech.Common.Framework.Diagnostics;

using Artech.Genexus.Common.Expressions;
using Artech.Architecture.Common.Attributes;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Expressions.SDT;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.UDM.UDW;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Handlers.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelEditor.UDM.Nodes;

using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelEditor.UDM;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Handlers.Commands.Grid;

using LanviRa.Resources;

using PanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Drawing.Design;
 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// Serves as an IValuesResolver that forwards each method to the matching ActivityLog
		/// method without changing its arguments or results.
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

			/// <summary>
			/// Adds PropertiesOwner.WebPanel to the call, so the values listed are the ones
			/// ActivityLog gives for a web panel owner.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.WebPanel);
			}
		}

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
		{
			// Under a ComboNode parent, no display variable is yielded, and only the security
			// variable below can still appear.
			if (!(Parent is ComboNode))
			{
				if (Type == ActionTypeEnum.Text)
				{
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
					variable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// A LayoutContentNode parent reaches this branch for any action type except
					// Text, while a GridColumnsNode parent reaches it only for Image actions. For
					// example, a Text action inside a LayoutContentNode takes the VARCHAR branch
					// above instead.
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
					variable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
				}
			}

			// This check is independent of the parent check, so a Text action with security
			// enabled yields two variables: VARCHAR first, then the activity variable.
			if (HasSecurityEnabled)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
				// Takes its type from StandardVariables.Activity rather than setting it directly,
				// and registers the variable under that standard name instead of
				// VariableInternalId.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}

/*
 * Declares, as part of a standalone action node, the list of form variables the action needs, plus
 * a resolver that supplies activity-log choices for the action's properties. The variable list
 * depends on the node's parent, its action type and whether security is enabled. Each enumeration
 * of the list rebuilds it from the node's current state.
 */
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.Udm.Framework.Converters;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;
using Jalnora.Common.Helpers.Structure;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Properties = Jalnora.Architecture.Common.Properties.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Objects.Designer.SpecialNodes.Parameters;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.Common.Refactoring;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects.Designer.SpecialNodes;
using Jalnora.Common.Framework.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects.Designer;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Modules;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("SetRowPosition", MethodType_Enum.Grid, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Grid, MethodVisibilityType_Enum.ProtectedOverride, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Grid, MethodVisibilityType_Enum.ProtectedOverride, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
	{
		/// <summary>
		/// Every member forwards to the matching static ActivityLog call, so this resolver adds no
		/// logic of its own.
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
			/// PropertiesOwner.Action is passed so the offered values are the ones for an action
			/// owner rather than another kind of owner.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		#region Variables
		/// <summary>
		/// This is an iterator, so the branches run again and build new Variable objects each time
		/// the sequence is enumerated. It yields at most two variables: one named after the action
		/// and one for security.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Generator.Variable]
		public virtual IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> Variables
		{
			get
			{
				if (Parent is ActionGroupNode)
				{
					// When the parent is an ActionGroupNode, the later type branches are skipped.
					// A variable is produced only if the group sits somewhere under a grid column;
					// Text and Link then get long text and every other type gets VARCHAR.
					if (IsInsideParentType<GridColumnsNode>())
					{
						Variable activityVariable = new Variable(variablesPart);
						activityVariable.Type = (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Link) ? eDBType.LONGVARCHAR : eDBType.VARCHAR;
						yield return new FormVariable(activityVariable, InternalName);
					}
				}
				else if (Type == ActionTypeEnum.Text)
				{
					// Text actions outside a group always need the long-text variable, whatever
					// the parent is.
					Variable activityVariable = new Variable(variablesPart);
					activityVariable.Type = eDBType.LONGVARCHAR;
					yield return new FormVariable(activityVariable, InternalName);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// Because && binds tighter than ||, any non-Text action directly in a
					// LayoutContentNode qualifies, while Image qualifies in a grid column. For
					// example, a Link placed directly in a GridColumnsNode gets no action
					// variable.
					Variable activityVariable = new Variable(variablesPart);
					activityVariable.Type = eDBType.VARCHAR;
					yield return new FormVariable(activityVariable, InternalName);
				}
				if (HasSecurityEnabled)
				{
					// This check is independent of the branches above, so a secured action can
					// yield both variables.
					Variable activityVariable = new Variable(variablesPart);
					activityVariable.Type = eDBType.VARCHAR;
					yield return new FormVariable(activityVariable, StandardVariables.Activity.Name);
				}
			}
		}
		#endregion
	}
}

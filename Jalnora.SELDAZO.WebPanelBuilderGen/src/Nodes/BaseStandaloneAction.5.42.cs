/*
 * Declares the abstract partial BaseStandaloneAction node, whose class attributes describe the
 * members generated for each action: four methods (two events and two subroutines), one command
 * control and two variables, each named from the {InternalName} template. The nested resolver
 * answers all four IValuesResolver calls by forwarding them to ActivityLog.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Packages.Editors.UI.Services;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Command, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Supplies the activity-log value choices for this node type, so the property editor gets
		/// the same names and values that ActivityLog uses elsewhere.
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
				// The owner is fixed to StandaloneAction, so the listed values are the ones
				// ActivityLog returns for standalone actions and not for other owners.
				return ActivityLog.GetValues(properties, PropertiesOwner.StandaloneAction);
			}
		}
	}
}

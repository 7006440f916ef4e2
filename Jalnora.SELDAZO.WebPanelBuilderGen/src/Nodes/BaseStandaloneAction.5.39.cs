/*
 * Declares an abstract action node whose class attributes list the events, subs, control and
 * variables it defines, each with a name pattern built on {InternalName}. A nested values resolver
 * passes every lookup to the static ActivityLog members, and only GetValues adds an owner
 * argument, PropertiesOwner.Action.
 */
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UDM;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.GeneratorHelper;
using Artech.Common.Properties;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Helpers;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Every name pattern holds the {InternalName} token. The ClickEvent pattern
	/// &amp;{InternalName}_Action.Click uses the same {InternalName}_Action name that the Action
	/// variable declares.
	/// </summary>
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Define, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Define, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Define, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Define, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Define, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	public abstract class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		/// <summary>
		/// The resolver holds no state, and each member forwards to ActivityLog in one line, so any
		/// change to the offered values is made in ActivityLog.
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
			/// Unlike the other three members, this call passes an owner argument alongside the
			/// caller's property bag.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.Action);
			}
		}
	}
}

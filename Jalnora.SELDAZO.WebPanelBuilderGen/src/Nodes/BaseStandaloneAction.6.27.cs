/*
 * Uses attributes to declare the subs, events, variables and grid control that a standalone action
 * node generates, each named by a template filled from {InternalName}. It also nests a values
 * resolver that forwards each lookup to ActivityLog.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {

        /// <summary>
        /// Adapts the static ActivityLog helpers to IValuesResolver so a property can use them as
        /// its value list; it keeps no state of its own.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            /// <summary>
            /// This member and the two name/value lookups pass through unchanged, so their results
            /// match ActivityLog's exactly.
            /// </summary>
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
            /// Unlike the other members, this one adds the fixed owner PropertiesOwner.Transaction,
            /// so the list is always requested for Transaction, whichever object holds the given
            /// property bag.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return ActivityLog.GetValues(properties, PropertiesOwner.Transaction);
            }
        }
    }
}

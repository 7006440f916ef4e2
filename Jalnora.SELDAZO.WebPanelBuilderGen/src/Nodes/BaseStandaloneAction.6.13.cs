/*
 * Supplies one part of the abstract standalone action node: a nested values resolver whose every
 * member forwards its call straight to LanviRa.Utils.ActivityLog and returns that result
 * unchanged. The class attributes declare the node's variables, action control and methods, with
 * name templates built around {InternalName}. The resolver keeps no state, so its members can be
 * called in any order.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event",         MethodType_Enum.Class,   MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub",       MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent",    MethodType_Enum.Class,   MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        /// <summary>
        /// Which values this resolver offers is decided entirely inside ActivityLog; this class
        /// only fixes the owner kind to ask about.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : Jalnora.Common.Properties.IValuesResolver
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

            /// <summary>
            /// Unlike the other three members, this one adds an argument, PropertiesOwner.Action,
            /// so the listed values are those ActivityLog gives for an action owner; properties is
            /// passed on as received.
            /// </summary>
            public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
            {
                return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.Action);
            }
        }
    }
}

/*
 * Supplies one part of an abstract action node's generation logic. The class attributes declare
 * its variables, events, subs and control as name templates built on {InternalName}. The nested
 * resolver hands value-list lookups for the activity log setting to ActivityLog, scoped to action
 * owners. GetExtraVariables decides which form variables the node adds to the object's variables
 * part.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Form, "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Panel, "&{InternalName}_Action.Click", optional: true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Panel, "'E_{InternalName}'", optional: true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Panel, "'E_SetRowPosition({InternalName})'", optional: true)]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Panel, "{InternalName}", optional: true)]
    [MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", optional: false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator
    {
        /// <summary>
        /// Passes every call straight to ActivityLog; only GetValues adds context, fixing the owner
        /// to PropertiesOwner.Action.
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

            public ActivityLogDefaultItemsResolver()
            {
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return ActivityLog.GetValues(properties, PropertiesOwner.Action);
            }
        }

        /// <summary>
        /// Runs lazily as an iterator and yields zero, one or two variables. For example, a Text
        /// action in a grid column with security enabled yields a VARCHAR variable and then the
        /// Activity variable.
        /// </summary>
        public override IEnumerable<FormVariable> GetExtraVariables(KBObjectPart variablesPart)
        {
            // A combo parent gets no display variable here.
            if (!(Parent is ComboNode))
            {
                // Text is tested first, so any Text action gets VARCHAR. Otherwise a
                // LayoutContentNode parent gets BITMAP whatever the action type.
                if (Type == ActionTypeEnum.Text)
                {
                    Variable variable = new Variable(variablesPart);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, VariableInternalId);
                }
                else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
                {
                    Variable variable = new Variable(variablesPart);
                    variable.Type = eDBType.BITMAP;
                    yield return new FormVariable(variable, VariableInternalId);
                }
            }
            // The Activity variable does not depend on the parent or type checks above.
            if (HasSecurityEnabled)
            {
                Variable activity = new Variable(variablesPart);
                // The variable's type is parsed from the standard definition's type text. The
                // variable is registered under the name without its ampersand.
                DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, activity);
                yield return new FormVariable(activity, StandardVariables.Activity.NameNoAmp);
            }
        }
    }
}

/*
 * Declares, through attributes, the subroutines, events, control and variables tied to a
 * standalone action node, each named by a template containing {InternalName}. A nested resolver
 * supplies activity-log value choices by handing every call to ActivityLog. GetVariables yields
 * the form variables the node needs: at most one value variable, chosen by action type and parent,
 * then an Activity variable when security is enabled.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, @"{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Forwards each member unchanged to ActivityLog; only GetValues adds context, fixing the
        /// owner to StandaloneEvent.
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
                return ActivityLog.GetValues(properties, PropertiesOwner.StandaloneEvent);
            }
        }

        /// <summary>
        /// Iterator, so nothing runs until enumerated; it yields zero, one or two variables. For
        /// example, a Text action under a ComboNode with security enabled yields only the Activity
        /// variable.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Actions inside a combo get no value variable from this method.
            if (!(Parent is ComboNode))
            {
                // The bitmap test groups as (Image and grid column) or layout content, so any
                // non-Text action under a LayoutContentNode gets a BITMAP variable, while an Image
                // action under other parents gets none.
                if (Type == ActionTypeEnum.Text)
                {
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(new Variable(variablesPart)
                    {
                        Type = eDBType.VARCHAR,
                    }, VariableInternalId);
                }
                else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
                {
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(new Variable(variablesPart)
                    {
                        Type = eDBType.BITMAP,
                    }, VariableInternalId);
                }
            }

            // Checked independently of the branches above, so combo children still receive this
            // variable.
            if (HasSecurityEnabled)
            {
                Variable Actionvariable = new Variable(variablesPart);
                // The type is parsed from the standard Activity definition rather than set
                // directly, keeping it in line with StandardVariables.
                Jalnora.Genexus.Common.Types.DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, Actionvariable);
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(Actionvariable, StandardVariables.Activity.NameNoAmp);
            }
        }
    }
}

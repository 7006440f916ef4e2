/*
 * Adds to the standalone action node the form variables it gives a web panel, and a values
 * resolver for activity log items. The resolver passes each call to ActivityLog. GetFormVariables
 * is an iterator: it picks at most one control variable from the node's Type and its parent, then
 * adds an activity variable when security is enabled. The class attributes declare the control,
 * variables and methods whose names are built from InternalName.
 */
using System;
using System.Collections.Generic;

using Jalnora.Common.Properties;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Utils;

using MethodDef = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.ChildParm, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.ChildParm, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.ChildParm, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction :  NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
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
            /// Limits the listed items to those ActivityLog offers for a web panel owner.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return ActivityLog.GetValues(properties, PropertiesOwner.WebPanel);
            }
        }

        /// <summary>
        /// This is an explicit interface implementation, so callers reach it only through
        /// IVariablesGenerator; nothing in the body runs until the result is enumerated.
        /// </summary>
        IEnumerable<FormVariable> Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator.GetFormVariables(VariablesPart varPart)
        {
            // Under an action group, a control variable is made only when a GridColumnsNode is
            // somewhere above, and the branches below are skipped either way.
            if (Parent is ActionGroupNode)
            {
                if (this.IsInsideParentType<GridColumnsNode>())
                {
                    Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                    // Text and Link actions hold a character value; every other type gets a
                    // bitmap.
                    var.Type = (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Link) ? Jalnora.Genexus.Common.eDBType.CHARACTER : Jalnora.Genexus.Common.eDBType.BITMAP;
                    yield return new FormVariable(var, ControlName);
                }
            }
            else if (Type == ActionTypeEnum.Text)
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
                yield return new FormVariable(var, ControlName);
            }
            else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                var.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
                yield return new FormVariable(var, ControlName);
            }

            // This check is apart from the branches above, so one call can yield two variables:
            // the control variable and the activity variable, whose type StandardVariables sets.
            if (HasSecurityEnabled)
            {
                Jalnora.Genexus.Common.Variable activityVariable = new Jalnora.Genexus.Common.Variable(varPart);
                StandardVariables.SetVariableType(varPart.Model, StandardVariables.Activity, activityVariable);
                yield return new FormVariable(activityVariable, StandardVariables.Activity);
            }
        }
    }
}

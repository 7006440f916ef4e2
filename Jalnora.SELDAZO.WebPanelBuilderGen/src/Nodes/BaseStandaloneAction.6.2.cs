/*
 * Supplies the form variables that a standalone action needs, and a value resolver for the
 * activity-log property, for the partial abstract BaseStandaloneAction. The class attributes
 * declare templated events, methods, variables and a control keyed on the node's InternalName.
 * GeneratingVariables picks its variable types from the node's Type and its Parent. When Security
 * is set, it also adds the standard Activity variable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.ProtectedConstant, "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [ControlDef("ActionControl", ControlType_Enum.PrivateVariable, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Delegates every lookup to LanviRa.Utils.ActivityLog, so the names and values it offers
        /// come entirely from that utility.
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

            public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
            {
                // The given property bag is ignored; the list is always the one for the WebActions
                // owner.
                return LanviRa.Utils.ActivityLog.GetValues(LanviRa.Utils.PropertiesOwner.WebActions);
            }
        }

        /// <summary>
        /// Lazy iterator that yields nothing until it is enumerated, and at most two variables: an
        /// optional control variable under VariableInternalId, then the optional Activity variable.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GeneratingVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable variable;

            // Inside an action group, a variable is made only when the group is nested in grid
            // columns; otherwise this branch yields nothing.
            if (Parent is ActionGroupNode)
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    // Text and None actions get VARCHAR; any other type, such as Image, gets
                    // BITMAP.
                    variable.Type = ((Type == ActionTypeEnum.Text) || (Type == ActionTypeEnum.None)) ? eDBType.VARCHAR : eDBType.BITMAP;
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
                }
            }
            else if (Type == ActionTypeEnum.Text)
            {
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
            }
            else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
            {
                // Reached for an Image action directly under grid columns, or for any non-Text
                // action directly under layout content, because the && binds before the ||. A Text
                // action there was already caught above.
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.BITMAP;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
            }

            if (Security)
            {
                // The type comes from parsing the standard Activity type string into the variable,
                // and the name comes from NameNoAmp.
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                DataType.ParseInto(varPart.Model, LanviRa.Utils.StandardVariables.Activity.Type, variable);
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, LanviRa.Utils.StandardVariables.Activity.NameNoAmp);
            }
        }
    }
}

/*
 * Supplies the form variables an action node contributes, plus a values resolver for activity-log
 * properties. GetVariables is an iterator that first yields at most one display variable, whose
 * type depends on the parent node and the action type. Then, only when security is enabled, it
 * yields a standard Activity variable. The nested resolver forwards each call to
 * LanviRa.Utils.ActivityLog.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common;
using System.ComponentModel.Design;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.SourceBlocks;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDef("ActionControl", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.RuleStatement, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.RuleStatement, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Each member passes its arguments through to LanviRa.Utils.ActivityLog unchanged; only
        /// GetValues adds one, fixing the owner to PropertiesOwner.Node.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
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

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return LanviRa.Utils.ActivityLog.GetValues(properties, PropertiesOwner.Node);
			}
		}

        /// <summary>
        /// Nothing runs until the caller enumerates, and every enumeration builds fresh Variable
        /// objects in variablesPart.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables()
		{
			Jalnora.Genexus.Common.Variable variable;

            // Inside an action group, only actions nested somewhere under a GridColumnsNode get a
            // display variable; other grouped actions go straight to the security check.
            if (Parent is ActionGroupNode)
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    variable = new Jalnora.Genexus.Common.Variable(this.variablesPart);
                    // For example, a Text or NotDefined action in a grid group gets VARCHAR, while
                    // an Image action there gets BITMAP.
                    variable.Type = (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.NotDefined) ? eDBType.VARCHAR : eDBType.BITMAP;
                    yield return new FormVariable(variable, ControlName);
                }
            }
            else if (Type == ActionTypeEnum.Text)
            {
                variable = new Jalnora.Genexus.Common.Variable(this.variablesPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, ControlName);
            }
            else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
            {
                variable = new Jalnora.Genexus.Common.Variable(this.variablesPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, ControlName);
            }

            // Ending the sequence here means that without security the caller receives only the
            // display variable, or nothing at all.
            if (!HasSecurityEnabled)
            {
                yield break;
            }

            variable = new Jalnora.Genexus.Common.Variable(this.variablesPart);
            // This variable is named from the StandardVariables enum rather than ControlName, and
            // StandardVariablesHelper fills in its definition against the variables part's model.
            StandardVariablesHelper.DefineVariable(this.variablesPart.Model, StandardVariables.Activity.ToString(), variable);
            yield return new FormVariable(variable, StandardVariables.Activity.ToString());
        }
	}
}

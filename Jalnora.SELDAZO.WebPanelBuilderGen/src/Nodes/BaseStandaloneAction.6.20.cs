/*
 * Base node for standalone actions: its attributes declare the variables, events, subs and control
 * the action contributes, all named from a pattern containing {InternalName}. GetFormVariables
 * lazily yields the form variables, choosing the variable's type from the parent node and the
 * action type. When security is enabled, it also yields an Activity variable. A nested resolver
 * passes activity-log value lookups straight to ActivityLog.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Guids;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The Action variable pattern and the ClickEvent pattern share the "{InternalName}_Action"
	/// stem, so the click event is bound to this node's own action variable.
	/// </summary>
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.PredefinedCode_Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PredefinedCode_Public, "&{InternalName}_Action.Click", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PredefinedCode_Public, "'E_{InternalName}'", true)]
	[MethodDefAttribute("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'U_{InternalName}'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.PredefinedCode_Public, "'E_SetRowPosition({InternalName})'", true)]
	[ControlDefAttribute("ActionControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.PredefinedCode_Public, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{		
        /// <summary>
        /// Each member forwards unchanged to ActivityLog and keeps no state of its own.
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
                // The WAMAction owner is passed so the values are listed for action properties.
                return ActivityLog.GetValues(properties, PropertiesOwner.WAMAction);
            }
        }
		
		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated. It yields at most two
		/// variables: one from the exclusive if/else-if chain and one from the security check.
		/// </summary>
		public IEnumerable<FormVariable> GetFormVariables()
		{
            if (this.Parent is ActionGroupNode)
            {
                // Under an ActionGroupNode, a variable is yielded only if some ancestor is a
                // GridColumnsNode. Otherwise this branch yields nothing, and the later branches
                // are not tried.
                if (this.IsInsideParentType<GridColumnsNode>())
                {
                    Variable varAction = new Variable(this.variablesPart);
                    // Text and Button actions get VARCHAR. Any other type, such as Image, gets
                    // BITMAP.
                    varAction.Type = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP;
                    yield return new FormVariable(varAction, this.VariableInternalId);
                }
            }
            else if (this.Type == ActionTypeEnum.Text)
            {
                Variable varTextImage = new Variable(this.variablesPart);
                varTextImage.Type = eDBType.VARCHAR;
                yield return new FormVariable(varTextImage, this.VariableInternalId);
            }
            else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
            {
                Variable varOther = new Variable(this.variablesPart);
                varOther.Type = eDBType.BITMAP;
                yield return new FormVariable(varOther, this.VariableInternalId);
            }

            // This runs regardless of the branches above. The variable takes the standard Activity
            // type and name rather than VariableInternalId.
            if (this.HasSecurityEnabled)
            {
                Variable loggingActivity = new Variable(this.variablesPart);
                TypeHelper.SetType(this.variablesPart.Model, StandardVariables.Activity.Type, loggingActivity);
                yield return new FormVariable(loggingActivity, StandardVariables.Activity.Name);
            }
        }
		
    }
}

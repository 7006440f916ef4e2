/*
 * Describes, through its class attributes, the control, events and variables that a standalone
 * action adds to a generated web panel. It also yields the form variables the action needs. The
 * kind of the host node and the action type together decide whether a text or an image variable is
 * made, and security adds an Activity variable.
 */
using System.Collections.Generic;

using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   [ControlDef("ActionControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.PRIVATE, "{InternalName}", true)]
   [MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'E_SetRowPosition({InternalName})'", true)]
   [MethodDef("ClickEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.PRIVATE, "&{InternalName}_Action.Click", true)]
   [VariableDef("Activity")]
   [MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.OVERRIDABLE, "'U_{InternalName}'", false)]
   [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.OVERRIDABLE, "'U_ConfirmNo({InternalName})'", false)]
   [MethodDef("Event", MethodType_Enum.Control, MethodVisibilityType_Enum.PRIVATE, "'E_{InternalName}'", true)]
   [VariableDef("Action", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_Action", true)]
   public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IVariablesGenerator, INodeValidProperty
   {
      /// <summary>
      /// Forwards every call to ActivityLog, so activity choices offered here match the shared
      /// list.
      /// </summary>
      public class ActivityLogDefaultItemsResolver : IValuesResolver
      {
         public bool GetNonExclusiveValuesSupported() => ActivityLog.GetNonExclusiveValuesSupported();

         public string GetNameFromValue(object value) => (string)ActivityLog.GetNameFromValue(value);

         public object GetValueFromName(string name) => ActivityLog.GetValueFromName(name);

         /// <summary>
         /// Fixes the owner to WebPanel, so only values valid for web panels are returned.
         /// </summary>
         public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => ActivityLog.GetValues(properties, PropertiesOwner.WebPanel);
      }

      /// <summary>
      /// Lazy iterator yielding zero, one or two variables; each is a fresh copy of varPart with
      /// only its type changed.
      /// </summary>
      public IEnumerable<FormVariable> GetVariables(Variable varPart)
      {
         if (Node is ActionGroupNode)
         {
            // In an action group, a variable is made only under a grid columns parent; otherwise
            // this branch yields nothing.
            if (IsInsideParentType<GridColumnsNode>())
            {
               Variable actionVariable = new Variable(varPart);
               // An unset Type (0) counts as text, so it gets LONGVARCHAR; Image gets BITMAP.
               if (Type == ActionTypeEnum.Text || Type == 0)
                  actionVariable.Type = eDBType.LONGVARCHAR;
               else
                  actionVariable.Type = eDBType.BITMAP;
               yield return new FormVariable(actionVariable, InternalName);
            }
         }
         else if (Type == ActionTypeEnum.Text)
         {
            Variable actionVariable = new Variable(varPart);
            actionVariable.Type = eDBType.LONGVARCHAR;
            yield return new FormVariable(actionVariable, InternalName);
         }
         else if ((Type == ActionTypeEnum.Image && Node is GridColumnsNode) || Node is LayoutContentNode)
         {
            Variable actionVariable = new Variable(varPart);
            actionVariable.Type = eDBType.BITMAP;
            yield return new FormVariable(actionVariable, InternalName);
         }

         // Checked after the branches, so an action may yield both its own variable and this one.
         if (HasSecurityEnabled)
         {
            Variable activityVariable = new Variable(varPart);
            // Copies the model's standard Activity type; the variable takes the standard name, not
            // InternalName.
            StandardVariables.SetVariableType(varPart.Model, StandardVariables.Activity.Name, activityVariable);
            yield return new FormVariable(activityVariable, StandardVariables.Activity.Name);
         }
      }
   }
}

/*
 * Declares form variables and activity-log choices for a standalone action node in a designer that
 * generates web panel code. A nested resolver passes property value lookups to ActivityLog, scoped
 * to the owning action. The variables generator picks an optional display variable from the node's
 * parent and action type, then adds an activity variable when security is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Any, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Dialog, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Any, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Dialog, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Dialog, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]

	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]

	[ControlDef("ActionControl", ControlType_Enum.Any, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region ActivityLogDefaultItems

		/// <summary>
		/// Every member passes straight to ActivityLog, so the value list and name/value mapping
		/// for this property match ActivityLog's.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : Jalnora.Common.Properties.IValuesResolver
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

			public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
			{
				// The choices come from PropertiesOwner.Action, not from the property bag passed
				// in.
				return ActivityLog.GetValues(PropertiesOwner.Action);
			}
		}

		#endregion

		/// <summary>
		/// A lazy iterator that yields up to two variables: at most one display variable from the
		/// branches below, then the activity variable. For example, a Text action outside a group
		/// with security on yields a VARCHAR variable and then the activity variable.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable aVar;

			if (this.Parent is ActionGroupNode)
			{
				// A grouped action gets a display variable only when this check holds; otherwise
				// it gets none.
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					aVar = new Jalnora.Genexus.Common.Variable(varPart);
					// Text and Button actions get a VARCHAR variable; every other type gets a
					// BITMAP.
					aVar.Type = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP;
					yield return new FormVariable(aVar, this.VariableInternalId);
				}
			}
			else if (this.Type == ActionTypeEnum.Text)
			{
				aVar = new Jalnora.Genexus.Common.Variable(varPart);
				aVar.Type = eDBType.VARCHAR;
				yield return new FormVariable(aVar, this.VariableInternalId);
			}
			else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
			{
				aVar = new Jalnora.Genexus.Common.Variable(varPart);
				aVar.Type = eDBType.BITMAP;
				yield return new FormVariable(aVar, this.VariableInternalId);
			}

			// This check runs whichever branch above applied, including when none yielded
			// anything.
			if (this.HasSecurityEnabled)
			{
				aVar = new Jalnora.Genexus.Common.Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, aVar);
				yield return new FormVariable(aVar, StandardVariables.Activity.NameNoAmp);
			}
		}
 	}
}

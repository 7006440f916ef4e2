/*
 * Supplies the form variables that a standalone action node needs, plus a values resolver for
 * activity-log property choices. GetActionVariables is an iterator that yields at most one action
 * variable and then, if security is enabled, an activity variable. A text action gets a
 * LONGVARCHAR variable and the bitmap case gets a BITMAP variable, both keyed by
 * VariableInternalId. The nested resolver forwards every call to LanviRa.Utils.ActivityLog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Events;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using System.Drawing;
using Jalnora.SELDAZO.Common.ControlsGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.StylingHelpers;
using LanviRa.Utils;
using Artech.Common.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Name, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Name, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty, IInitialize, IBaseDesignerNode
	{
		protected IEnumerable<FormVariable> GetActionVariables(VariablesPart variablesPart)
		{
			// Children of a combo node get no action variable, but they can still receive the
			// security variable below.
			if (!(Parent is ComboNode))
			{
				if (Type == ActionTypeEnum.Text)
				{
					Variable variable = new Variable(variablesPart);
					variable.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
					yield return new FormVariable(variable, VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// The condition groups as (Image inside a grid column) or (any non-text type
					// under a layout content node), so a non-image action under LayoutContentNode
					// still gets a BITMAP variable.
					Variable variable = new Variable(variablesPart);
					variable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}

			// This check is independent of the branches above, so a secured text action yields two
			// variables: first the text one, then the activity one.
			if (HasSecurityEnabled)
			{
				Variable activityVariable = new Variable(variablesPart);
				// The standard activity variable's type text is parsed into the new variable, not
				// assigned as an enum value.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(variablesPart.Model, LanviRa.Utils.StandardVariables.Activity.Type, activityVariable);
				yield return new FormVariable(activityVariable, LanviRa.Utils.StandardVariables.Activity.NameNoAmp);
			}
		}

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
				// The fixed owner argument limits the offered values to web panel variations.
				return LanviRa.Utils.ActivityLog.GetValues(properties, PropertiesOwner.WebPanelVariations);
			}
		}

	}
}

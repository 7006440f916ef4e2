/*
 * Describes an abstract action node that other action nodes build on. The attributes on the class
 * name the subs, events, variable and invisible control it takes part in, each named through the
 * {InternalName} template. A nested resolver hands property values over to ActivityLog.
 * GetVariables yields the form variables the node needs, based on its type, its parent and whether
 * security is on.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelDesigner;
using SELDAZO.Packages.Editors.UI.Properties;
using LanviRa.Utils;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[
		MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'"),    // Action implementation.
		MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true),
		MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true),
		MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true),
		VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true),
		VariableDef("Activity"),
		ControlDef("ActionControl", ControlType_Enum.Invisible, ControlVisibilityType_Enum.Private, "{InternalName}", true),
	]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
		/// <summary>
		/// Passes every call straight to ActivityLog; GetValues always asks for values with
		/// WebPanel as the owner.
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

			public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.WebPanel);
			}
		}

		/// <summary>
		/// An iterator that yields at most two variables: one for the action and one for Activity.
		/// </summary>
		public override IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// A node under a ComboNode gets no action variable, but it can still get the Activity
			// variable.
			if (!(this.Parent is ComboNode))
			{
				if (this.Type == ActionTypeEnum.Text)
				{
					Variable variableActivity = new Variable(variablesPart);
					variableActivity.Type = eDBType.VARCHAR;
					yield return new FormVariable(variableActivity, this.VariableInternalId);
				}
				else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
				{
					Variable variableActivity = new Variable(variablesPart);
					variableActivity.Type = eDBType.BITMAP;
					yield return new FormVariable(variableActivity, this.VariableInternalId);
				}
			}

			// Does not depend on the parent, so even a combo child with security on yields the
			// Activity variable.
			if (this.HasSecurityEnabled)
			{
				Variable variableStandaloneVar = new Variable(variablesPart);
				// Parses the standard Activity type text into the new variable, so it does not set
				// a type directly.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variableStandaloneVar);
				yield return new FormVariable(variableStandaloneVar, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}

/*
 * Supplies the form variables that an action node adds to a generated web panel, plus a values
 * resolver for activity-log choices. GenericVariables is a lazy iterator that yields at most two
 * variables. The first is a display variable chosen by the parent node and the action type. The
 * second is an activity variable, added when security is enabled. The nested resolver holds no
 * state and forwards every call to ActivityLog.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
   using System.CodeDom;
	using System.Collections.Generic;
	using System.Drawing;

	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Helpers;
   using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Common.UI.Controls.Design;
	using Artech.Core.Resources;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Clases.ExportImport.Script;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Objects.Patterns;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Parts.WebForm;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Resources;
	using Jalnora.SELDAZO.Common.WebPanelHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Cross;

	using LanviRa.Utils;

	using global::Resources;

	/// <summary>
	/// Represents the base class of action nodes
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.AttributeNode, ControlVisibilityType_Enum.External, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Normal, MethodVisibilityType_Enum.External, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.AutomaticInstance, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "&{InternalName}_Action.Click", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
      /// <summary>
      /// Adapts ActivityLog's static members to IValuesResolver, with no state of its own.
      /// </summary>
      public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
            public bool GetNonExclusiveValuesSupported() => ActivityLog.GetNonExclusiveValuesSupported();
			public string GetNameFromValue(object value) => ActivityLog.GetNameFromValue(value);
			public object GetValueFromName(string name) => ActivityLog.GetValueFromName(name);
			/// <summary>
			/// Always passes PropertiesOwner.Action as the owner, whatever property bag is
			/// supplied.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) => ActivityLog.GetValues(properties, PropertiesOwner.Action);
		}

		/// <summary>
		/// A ComboNode parent skips the display variable but can still get the activity variable.
		/// Nothing is built until the caller enumerates the result.
		/// </summary>
		public IEnumerable<FormVariable> GenericVariables(VariablesPart variablesPart)
		{
			//combos don't have generic variables
			if (!(Parent is ComboNode))
			{
				// Text takes priority: a text action gets only the VARCHAR variable, even under a
				// LayoutContentNode.
				if (Type == ActionTypeEnum.Text)
				{
					var variable = new Genexus.Common.Variable(variablesPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// Reached for an image action under GridColumnsNode, or for any non-text
					// action under LayoutContentNode. For example, a non-image action in a layout
					// still gets a BITMAP variable, while an image action elsewhere gets none.
					var variable = new Genexus.Common.Variable(variablesPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}

			if (HasSecurityEnabled)
			{
				var variable = new Genexus.Common.Variable(variablesPart);
				// The type string is parsed against the model into the new variable. The variable
				// is keyed by the name without its ampersand rather than by VariableInternalId,
				// unlike the display variables.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}

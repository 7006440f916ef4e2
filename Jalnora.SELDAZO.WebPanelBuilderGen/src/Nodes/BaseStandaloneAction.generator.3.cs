/*
 * Yields the form variables an action needs. The first is a value variable under
 * VariableInternalId, VARCHAR for text actions and BITMAP for image columns or layout content. The
 * second is the standard Activity variable, added when security is enabled. Both depend only on
 * the parent node, Type and HasSecurityEnabled, so a node can yield zero, one or two variables.
 */
using System;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties.PropertyValues;
using Jalnora.SELDAZO.Common.Wrappers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties.KBProperties;
using Artech.Genexus.Common.GXContainer;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.AttributeUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Errors;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Connectors;
using Artech.Udm.Framework.Constraints;
using Artech.Udm.Framework.Descriptors;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Mixins;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Navigations;
using Artech.Udm.Framework.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Preprocessors;
using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public abstract partial class BaseStandaloneAction
	{
		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart variablesPart)
		{
			// Actions inside a combo get no value variable of their own.
			if (!(Parent is ComboNode))
			{
				if (Type == ActionTypeEnum.Text)
				{
					var variable = new Variable(variablesPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					// Because && binds tighter than ||, a LayoutContentNode parent gets a BITMAP
					// variable for any non-text type, while a GridColumnsNode parent gets one only
					// for images.
					var variable = new Variable(variablesPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}

			// This check is independent of the parent check, so even a combo child yields the
			// Activity variable when security is on.
			if (HasSecurityEnabled)
			{
				var variable = new Variable(variablesPart);
				// The variable's type is parsed from the standard Activity type string into the
				// model rather than set to a fixed eDBType.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}

		#endregion
	}
}

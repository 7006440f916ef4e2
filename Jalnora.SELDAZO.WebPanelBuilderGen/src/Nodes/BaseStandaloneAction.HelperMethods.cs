/*
 * Turns an action's Condition into display text. It can read the condition from this node or from
 * any property bag that holds a Condition entry, and the Condition property getter reads through
 * GetConditionValue with the node itself as the bag.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Drawing.Design;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Utils;

	using K2BResources = LanviRa.Resources;
	using K2BResStrings = LanviRa.Resources.Strings;

	public abstract partial class BaseStandaloneAction
	{
		public string GetConditionText()
		{
			// Returns null when no condition is set, instead of throwing.
			return Condition?.GetDescription();
		}

		/// <summary>
		/// Reads Condition from the given bag rather than from this node, so text can be built from
		/// other property values; gives null when that bag's condition is null.
		/// </summary>
		public string GetConditionText(IPropertyBag propertyBag)
		{
			return GetConditionValue(propertyBag)?.GetDescription();
		}

		private ConditionType GetConditionValue(IPropertyBag propertyBag)
		{
			// A stored null casts to null, but a stored value of another type throws
			// InvalidCastException.
			return (ConditionType)propertyBag.GetProperty("Condition");
		}
	}
}

/*
 * Decides whether an attribute's Required property applies, both for the property editor and,
 * through the static methods, for other resolvers and for the editor's icon choice. An attribute
 * is excluded only when it is a GUID primary-key member with AUTOGENERATE_GUID set, or a NUMERIC
 * primary-key member with AUTONUMBER set. Every other attribute qualifies, and so does a missing
 * one.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Udm.Framework;

namespace GarmeLin.ValriRex.Editor
{
	public class RequiredResolver : IVisibleResolver
	{
		private static readonly string[] dependencies = { "attribute" };
		public string[] GetDependencies()
        {
			return GetRequiredPropertyDependencies();
        }

		public static string[] GetRequiredPropertyDependencies()
		{
			return dependencies;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return RequiredPropertyIsVisible(properties);
		}

		public static bool RequiredPropertyIsVisible(IPropertyBag properties)
		{
			// The transaction is the parent of the pattern instance that owns the property bag.
			var trn = ResolversHelper.GetPatternElement(properties).Instance.Parent as Artech.Genexus.Common.Objects.Transaction;
			Artech.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");

			return RequiredPropertyAppliesToAttributeInTransaction(att, trn);
		}

		public static bool RequiredPropertyAppliesToAttributeInTransaction(Artech.Genexus.Common.Objects.Attribute att, Artech.Genexus.Common.Objects.Transaction t)
		{
			if (att == null)
				return true;

			if (att.Type == Artech.Genexus.Common.eDBType.GUID)
			{
				bool? autogenerate = t.Structure.Root.PrimaryKey.FirstOrDefault(tAtt => tAtt.Attribute.Key == att.Key)?.Attribute?.GetPropertyValue<bool>("AUTOGENERATE_GUID");
				return !autogenerate.GetValueOrDefault();
			}

			if (att.Type == Artech.Genexus.Common.eDBType.NUMERIC)
			{
				// Same rule for numbers, e.g. an autonumbered numeric key gives true, so Required
				// does not apply.
				bool? autonumber = t.Structure.Root.PrimaryKey.FirstOrDefault(tAtt => tAtt.Attribute.Key == att.Key)?.Attribute?.GetPropertyValue<bool>("AUTONUMBER");
				return !autonumber.GetValueOrDefault();
			}

			return true;
		}
	}
}

/*
 * Accepts every value unless built with notNull. With notNull set, null and empty strings are
 * rejected. The property bag is not consulted, and there are no dependencies.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.Resolvers
{
	class ValidValueResolver : IValidResolver
	{
		private readonly bool _NotNull;
		private readonly UniqueKeyTypeEnum _UniqueKeyTypeEnum;
		public ValidValueResolver(bool notNull, UniqueKeyTypeEnum keyType)
		{
			_NotNull = notNull;
			_UniqueKeyTypeEnum = keyType;
		}

		#region IValidResolver Members
		public bool IsValid(IPropertyBag propertyBag, object value)
		{
			if (_NotNull)
			{
				// The empty string "" fails here, but a whitespace-only " " passes, because only a
				// string of zero length counts as empty.
				if (value is String && string.IsNullOrEmpty((string)value))
					return false;

				if (value == null)
					return false;
			}
				
			return true;
		}

		public string[] GetDependencies()
		{
			return ResolverHelper.NoDependencies;
		}
		#endregion
	}
}

using System.Diagnostics.CodeAnalysis;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property to display Min value in Numeric Controls.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericControlTypeMinProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMinProperty
	{
		/// <summary>
		/// Each instance owns a resolver that looks up the bound object through the shared helper.
		/// </summary>
		public NumericControlTypeMinProperty()
		    : base(new NumericControlTypeMinResolver())
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="NumericControlTypeMinProperty"/> instance.
		/// </summary>
		public new static NumericControlTypeMinProperty Instance { get; } = new NumericControlTypeMinProperty();
	}

	/// <summary>
	/// Only overrides how the bound object is found; computing the min value stays in the base
	/// resolver.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericControlTypeMinResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMinResolver
	{
		/// <summary>
		/// <see cref="Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeResolver.GetTypedObject"/>
		/// </summary>
		protected override KBObject GetTypedObject(IPropertyBag properties)
		{
			return NumericControlTypePropertiesHelper.GetTypedObject(properties);
		}
	}
}

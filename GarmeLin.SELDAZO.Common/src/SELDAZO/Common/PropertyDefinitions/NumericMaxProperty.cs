using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Packages.Patterns.Objects;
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

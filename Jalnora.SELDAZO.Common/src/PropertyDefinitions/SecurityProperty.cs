/*
 * Defines the shared boolean Security property, off by default. It also defines a visible resolver
 * that other properties reuse so they appear only when Security is on for the same object. The
 * resolver reads the singleton and reports it as its only dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class SecurityProperty : SecurityPropertyBase
	{
		public static readonly SecurityProperty Instance = new SecurityProperty();
		private SecurityProperty() : base()
		{
            DefaultValue = false;
		}

		/// <summary>
		/// Shared by other definitions, such as the activity type and transaction name properties,
		/// to tie their visibility to this flag.
		/// </summary>
		public static readonly IVisibleResolver VisibleWhenHasSecurity = new VisibleWhenHasSecurityResolver();

		/// <summary>
		/// Must stay below Instance: static fields start in textual order, and Instance.Name would
		/// throw if Instance were still null.
		/// </summary>
		private static string[] Dependencies = new string[] { Instance.Name };
		private class VisibleWhenHasSecurityResolver : IVisibleResolver
		{
			public bool IsVisible(IPropertyBag properties)
			{
				return Instance.GetValue(properties);
			}

			public string[] GetDependencies()
			{
				return Dependencies;
			}
		}
	}
}

using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;

namespace LanviRa.Utils.PropertiesDefinition
{
	public class DefaultUxConfigurationProperty : Property<DefaultUXConfiguration>
	{
		private static readonly DefaultUxConfigurationProperty instance = new DefaultUxConfigurationProperty();

		public static DefaultUxConfigurationProperty Instance => instance;

		public static PropDefinition PropertyDefinition => Instance.Definition;

		private DefaultUxConfigurationProperty() : base("DefaultUXConfiguration") { }

		/// <summary>
		/// Returns false with a null value when no model can be resolved. Otherwise responsive
		/// models default to SELDAZOFlat and all others to SELDAZOModern.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			KBModel model = ResolverHelper.GetModel(properties);
			if (model == null)
			{
				return value != null;
			}

			bool isResponsive = WebFormDefaultsProperty.IsResponsive(model);
			value = isResponsive ? DefaultUXConfiguration.SELDAZOFlat : DefaultUXConfiguration.SELDAZOModern;
			return value != null;
		}

		/// <summary>
		/// Matches enum member names ignoring case, so renaming a member changes which stored
		/// strings parse. "SELDAZOFlatCompact" maps to SELDAZOFlat, and any other unknown or null
		/// name falls back to SELDAZOOrion.
		/// </summary>
		public static DefaultUXConfiguration FromString(string themeName)
		{
			try
			{
				return (DefaultUXConfiguration)Enum.Parse(typeof(DefaultUXConfiguration), themeName, ignoreCase: true);
			}
			catch (Exception)
			{
				if (string.Compare(themeName, "SELDAZOFlatCompact", ignoreCase: true) == 0)
				{
					return DefaultUXConfiguration.SELDAZOFlat;
				}

				return DefaultUXConfiguration.SELDAZOOrion;
			}
		}

		/// <summary>
		/// Declares "Model" as its only dependency and delegates the actual default to the shared
		/// Instance.
		/// </summary>
		private class defaultResolver : IDefaultResolver, IResolver
		{
			private readonly object _dependencies;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				return Instance.GetDefaultValue(properties, out value);
			}

			public string[] GetDependencies()
			{
				return (string[])_dependencies;
			}

			public defaultResolver()
			{
				_dependencies = new string[1] { "Model" };
			}
		}
	}
}

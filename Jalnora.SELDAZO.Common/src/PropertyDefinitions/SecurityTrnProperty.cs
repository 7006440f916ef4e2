/*
 * Defines a variant of the Security property for transactions. It is filed under SELDAZO Tools and
 * is on by default. It has its own visible resolver that shows dependent properties only while
 * this flag is true.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class SecurityTrnProperty : SecurityPropertyBase
    {
        public static readonly SecurityTrnProperty Instance = new SecurityTrnProperty();
        private SecurityTrnProperty() : base(@"item\SELDAZO Tools")
        {
            // Defaults to true, unlike SecurityProperty, so transactions are checked unless the
            // user turns this off.
            DefaultValue = true;
        }

		public static readonly IVisibleResolver VisibleWhenHasSecurity = new MyVisibleResolver();

        /// <summary>
        /// Declared after Instance because static fields start in textual order, and Instance must
        /// exist before its Name is read.
        /// </summary>
        private static string[] Dependencies = new string[] { Instance.Name };
        private class MyVisibleResolver : IVisibleResolver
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

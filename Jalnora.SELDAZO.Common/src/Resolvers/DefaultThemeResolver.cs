/*
 * Picks a default theme reference by trying each modern theme name against the current model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using static LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public class DefaultThemeResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			KBModel model = ResolverHelper.GetModel(properties);
			if (model != null)
			{
			    // The loop never stops early, so when several listed themes exist the last one
			    // found wins; if none is found the value stays null, and true is still returned.
			    foreach (string themeName in LanviRa.Utils.Constants.DefaultThemes.ModernThemes)
			    {
			        if (Theme.Get(model, themeName) is Theme theme)
			        {
			            value = new KBObjectReference(theme.Key);
			        }
			    }
			}
			return true;
		}

		private readonly string[] _dependencies = new string[] { "Theme", "Model" };

		public string[] GetDependencies() => _dependencies;
	}
}

/*
 * A singleton string setting in the intent based navigation category whose default is chosen by
 * the knowledge base language.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
	public class ParameterExtractionPromptProperty : Property<string>
	{
		#region PropertyName
		private const string PropertyName = "ParameterExtractionPrompt";
		#endregion

		#region Constructor
		private ParameterExtractionPromptProperty() : base(PropertyName)
		{
			Category = @"item\Intent based navigation";
			DefaultResolver = new LocalDefaultResolver();
		}
		#endregion

		#region Properties
		public static readonly ParameterExtractionPromptProperty Instance = new ParameterExtractionPromptProperty();
		#endregion

		#region LocalDefaultResolver
		private class LocalDefaultResolver : IDefaultResolver
		{
			#region IDefaultResolver members
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The language comes from the KB properties of the model that holds the bag.
				// English, Spanish and Portuguese each return true with the string set in their
				// case. Any other name falls through and returns false with null, so no default is
				// supplied.
				switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
				{
					case "English":
						value = "";
						return true;
					case "Spanish":
						value = "";
						return true;
					case "Portuguese":
						value = "";
						return true;
				}
				value = null;
				return false;
			}

			/// <summary>
			/// No dependencies are declared; the default rests on KB settings, not on other
			/// properties in the bag.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { };
			}
			#endregion
		}
		#endregion
	}
}

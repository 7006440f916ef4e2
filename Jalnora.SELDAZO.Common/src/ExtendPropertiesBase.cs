/*
 * Base for builders that return the property definitions for one definition key.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public abstract class ExtendPropertiesBase
	{
		public string PropertyDefinitionKey
		{
			get;
			protected set;
		}

		public abstract PropertiesDefinition ExtendProperties();

	}
}

/*
 * Abstract boolean property for enabling item addition, named "EnableAddItem" by its static
 * constructor.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableAddItemProperty : Property<bool>
    {
		static EnableAddItemProperty()
		{
			PropertyName = "EnableAddItem";
		}
	}
}

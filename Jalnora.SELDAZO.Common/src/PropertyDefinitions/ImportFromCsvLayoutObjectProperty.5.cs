/*
 * Declares an abstract object-reference property with no members of its own, so all of its
 * behaviour comes from KBObjectReferenceProperty.
 */
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportFromCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
    }


}

/*
 * Abstract property holding a reference to a KB object; it adds no members to
 * KBObjectReferenceProperty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices.Model;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
    }
}

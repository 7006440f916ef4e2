/*
 * Declares an abstract string property that is stored under the "NoResultsFoundText" name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NoResultsFoundTextProperty : Property<string>
    {
        public static readonly string PropertyName = "NoResultsFoundText";
    }
}

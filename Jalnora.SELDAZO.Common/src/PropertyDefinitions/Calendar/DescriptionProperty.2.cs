using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Free text description of the calendar pattern, held as a string.
    /// </summary>
    public abstract partial class DescriptionProperty : Property<string>
    {
    }
}

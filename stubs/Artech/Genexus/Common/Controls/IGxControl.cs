// Stand-in for the host IDE SDK: a control of an object's web form, with its design-time properties.
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Controls
{
    public interface IGxControl
    {
        PropertiesObject Properties { get; }
    }
}

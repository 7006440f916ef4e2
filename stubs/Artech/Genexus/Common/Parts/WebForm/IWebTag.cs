// Stand-in for the host IDE SDK: a control (tag) of a web form, with its properties (control type and the rest).
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Parts.WebForm
{
    public interface IWebTag
    {
        IPropertyBag Properties { get; }
    }
}

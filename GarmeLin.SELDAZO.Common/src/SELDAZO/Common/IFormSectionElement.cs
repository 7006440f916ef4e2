/*
 * An instance element for a form section that exposes its web components, attribute sections and
 * child elements as separate collections.
 */
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common
{
    public interface IFormSectionElement : IK2BInstanceElement
    {
        IBaseCollection<CommonWebComponent> IWebComponents { get; }

        IBaseCollection<CommonAttributesSection> IAttributesSections { get; }

        IBaseCollection<IK2BInstanceElement> IItems { get; }
    }
}

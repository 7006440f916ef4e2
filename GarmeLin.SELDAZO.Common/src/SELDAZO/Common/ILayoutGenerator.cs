/*
 * Renders an item in a form either as HTML or as abstract layout.
 */
using GarmeLin.SELDAZO.Common.Helpers.Form;
namespace GarmeLin.SELDAZO.Common
{
    public interface ILayoutGenerator
    {
        string ToHtml(ItemInForm itemInForm);
        string ToAbstractLayout(ItemInForm itemInForm);
    }
}

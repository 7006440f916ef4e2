/*
 * Two contracts that each turn a WebFormPart into a string, one for the web form and one for its
 * abstract form.
 */
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{    public interface IWebFormGenerator
    {
        string GetWebForm(WebFormPart webFormPart);
    }

    public interface IAbstractWebFormGenerator
    {
        string GetAbstractWebForm(WebFormPart webFormPart);
    }
}

/*
 * Contract whose single parameterless method returns a preview provider object.
 */
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface ILanviRaPreview
    {
        LanviRaPreviewProvider GetPreviewProvider();
    }
}

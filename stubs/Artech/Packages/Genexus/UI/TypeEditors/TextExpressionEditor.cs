// Stand-in for the host IDE SDK: edits an expression property as source of a part (GetPartType), in a modal text dialog.
namespace Artech.Packages.Genexus.UI.TypeEditors
{
    public abstract class TextExpressionEditor : ModalTextUITypeEditor
    {
    }
}

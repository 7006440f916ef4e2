// Stand-in for the host IDE SDK: the document outliner (the tree of the active editor's items).
namespace Artech.Architecture.UI.Framework.Services
{
    public interface IOutlinerService
    {
        /// <summary>Reads the editor's outliner items and selection again.</summary>
        void Reload(object editor);
    }
}

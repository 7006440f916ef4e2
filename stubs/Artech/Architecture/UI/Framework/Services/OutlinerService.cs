// Stand-in for the host IDE SDK: the document outliner service; it keeps the editor shown and the editor's selection resolver.
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Editors;

namespace Artech.Architecture.UI.Framework.Services
{
    public class OutlinerService : IOutlinerService
    {
        public object Editor { get; private set; }

        public IOutlinerSelectionResolver SelectionResolver { get; private set; }

        public void Reload(object editor)
        {
            Editor = editor;
            SelectionResolver = (editor as BaseEditor)?.OutlinerSelectionResolver;
        }
    }
}

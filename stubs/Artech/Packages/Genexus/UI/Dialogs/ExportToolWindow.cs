// Stand-in for the host IDE SDK: the export tool window, holding the entities to export and the export file name.
using System.Collections.Generic;
using Artech.FrameworkDE;
using Artech.Udm.Framework;

namespace Artech.Packages.Genexus.UI.Dialogs
{
    public class ExportToolWindow : AbstractToolWindow
    {
        public List<EntityKey> Entities { get; } = new List<EntityKey>();

        public bool LoadFolderChild { get; private set; }

        public string FileName { get; private set; }

        public void LoadEntities(IEnumerable<EntityKey> entities)
        {
            LoadEntities(entities, false);
        }

        public void LoadEntities(IEnumerable<EntityKey> entities, bool loadFolderChild)
        {
            Entities.AddRange(entities);
            LoadFolderChild = loadFolderChild;
        }

        public override void Reset()
        {
            Entities.Clear();
            FileName = null;
        }

        void UpdateFilename(string fileName)
        {
            FileName = fileName;
        }
    }
}

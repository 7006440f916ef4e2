// Stand-in for the host IDE SDK: arguments of the events raised before and after an import.
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Services;

namespace Artech.Architecture.Common.Services
{
    public class KMImportEventArgs : EventArgs
    {
        public KMImportEventArgs(KBModel model, IKnowledgeManagerImport import)
        {
            Model = model;
            Import = import;
        }

        public KBModel Model { get; }
        public IKnowledgeManagerImport Import { get; }
    }
}

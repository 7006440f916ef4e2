// Stand-in for the host IDE SDK: the base of an editor of an object's part; the host sets its document part and calls Initialize.
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Framework.Commands;

namespace Artech.Architecture.UI.Framework.Editors
{
    public class BaseEditor : UserControl, ICommandTarget
    {
        protected SelectionContainer m_Selection = new SelectionContainer();

        /// <summary>The part edited.</summary>
        public IGxDocumentPart DocumentPart { get; set; }

        /// <summary>The document of the part edited.</summary>
        public IGxDocument Document => DocumentPart?.Document;

        public virtual bool ReadOnly { get; set; }

        public virtual IOutlinerSelectionResolver OutlinerSelectionResolver => null;

        /// <summary>Called by the host once the document part is set.</summary>
        public virtual void Initialize() { }

        /// <summary>Writes the editor's changes into the part; the base marks the document part changed.</summary>
        public virtual void UpdateData()
        {
            if (DocumentPart != null)
                DocumentPart.Dirty = true;
        }

        /// <summary>The base editor handles no command.</summary>
        public virtual bool Exec(CommandKey cmdKey, CommandData commandData) => false;

        public virtual bool QueryState(CommandKey cmdKey, CommandData commandData, ref CommandStatus status) => false;
    }
}

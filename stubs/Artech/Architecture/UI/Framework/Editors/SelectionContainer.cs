// Stand-in for the host IDE SDK: an editor's selection (the selected objects among the selectable ones).
using System.Collections;

namespace Artech.Architecture.UI.Framework.Editors
{
    public class SelectionContainer
    {
        private static readonly ICollection s_none = new object[0];

        public ICollection SelectedObjects { get; private set; } = s_none;

        public ICollection SelectableObjects { get; private set; } = s_none;

        /// <summary>The first selected object (null when nothing is selected).</summary>
        public object SelectedObject
        {
            get
            {
                foreach (object o in SelectedObjects)
                    return o;
                return null;
            }
        }

        public void SetSelection(object selectedObject, ICollection selectableObjects) =>
            SetSelection(selectedObject == null ? s_none : new[] { selectedObject }, selectableObjects);

        public void SetSelection(ICollection selectedObjects, ICollection selectableObjects)
        {
            SelectedObjects = selectedObjects ?? s_none;
            SelectableObjects = selectableObjects ?? s_none;
        }
    }
}

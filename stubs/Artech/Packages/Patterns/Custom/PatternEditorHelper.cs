// Stand-in for the host IDE SDK: the editor helper with nothing of the pattern's own (base editor, no commands).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternEditorHelper : IPatternEditorHelper
    {
        public virtual bool ReplaceBaseEditor => false;
        public virtual IEnumerable<IPatternEditor> CreateEditors() => Enumerable.Empty<IPatternEditor>();
        public virtual IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement) => Enumerable.Empty<IPatternEditorCommand>();
        public virtual bool CustomShowElement(PatternInstanceElement element, ref string caption, ref Icon icon) => false;
        public virtual void InitializeElement(PatternInstanceElement element, KBObject sourceObject) { }
    }
}

// Stand-in for the host IDE SDK: how the instance editor shows a pattern's elements and which commands it offers on them.
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternEditorHelper
    {
        bool ReplaceBaseEditor { get; }
        IEnumerable<IPatternEditor> CreateEditors();
        IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement);
        /// <summary>True when the pattern set the element's caption or icon itself.</summary>
        bool CustomShowElement(PatternInstanceElement element, ref string caption, ref Icon icon);
        void InitializeElement(PatternInstanceElement element, KBObject sourceObject);
    }

    /// <summary>An editor a pattern adds for its instances.</summary>
    public interface IPatternEditor { }

    /// <summary>A command the instance editor offers on an element.</summary>
    public interface IPatternEditorCommand
    {
        string Text { get; }
        void Exec(Artech.Common.Framework.Commands.CommandData cmdData);
        void Query(Artech.Common.Framework.Commands.CommandData cmdData, Artech.Common.Framework.Commands.CommandStatus status);
    }
}

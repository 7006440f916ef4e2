// Stand-in for the host IDE SDK: a command offered on an element of a pattern instance.
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public abstract class PatternEditorCommand : IPatternEditorCommand
    {
        protected PatternEditorCommand(PatternInstanceElement onElement)
        {
            BaseElement = onElement;
        }

        public PatternInstanceElement BaseElement { get; }
        public abstract string Text { get; }
        /// <summary>The command's image in the menu (none unless the command gives one).</summary>
        public virtual System.Drawing.Image Image => null;
        public abstract void Exec(CommandData cmdData);

        /// <summary>The instance the command edits: the one its element belongs to.</summary>
        protected virtual PatternInstance InstanceForEditor => BaseElement.Instance as PatternInstance;

        public virtual bool IsVisible(CommandData cmdData) => true;

        /// <summary>Sets the command's state on the element; the status stays as given unless the command changes it.</summary>
        public virtual void Query(CommandData cmdData, CommandStatus status) { }
    }
}

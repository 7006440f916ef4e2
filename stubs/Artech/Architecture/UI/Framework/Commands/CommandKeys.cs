// Stand-in for the host IDE SDK: the keys of the IDE's own commands.
using System;
using Artech.Common.Framework.Commands;

namespace Artech.Architecture.UI.Framework.Commands
{
    public static class CommandKeys
    {
        private static readonly Guid s_ide = new Guid("a7e1c0de-0000-4000-a000-000000000001");

        public static class Core
        {
            public static readonly CommandKey Undo = new CommandKey(s_ide, "Undo");
            public static readonly CommandKey Redo = new CommandKey(s_ide, "Redo");
            public static readonly CommandKey Save = new CommandKey(s_ide, "Save");
            public static readonly CommandKey OpenSelectedObject = new CommandKey(s_ide, "OpenSelectedObject");
        }

        public static class TextEditor
        {
            public static readonly CommandKey CommentSelection = new CommandKey(s_ide, "CommentSelection");
            public static readonly CommandKey UncommentSelection = new CommandKey(s_ide, "UncommentSelection");
        }
    }
}

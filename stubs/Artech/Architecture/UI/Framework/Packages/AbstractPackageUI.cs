// Stand-in for the host IDE SDK: the base of a package with a user interface. It keeps what the package registers
// (editors by part type, commands, command targets, type editors) so the host can find them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Framework.Commands;

namespace Artech.Architecture.UI.Framework.Packages
{
    public abstract class AbstractPackageUI : AbstractPackage, IGxPackageUI
    {
        private readonly Dictionary<Guid, Type> m_editors = new Dictionary<Guid, Type>();
        private readonly List<CommandKey> m_commands = new List<CommandKey>();
        private readonly List<ICommandTarget> m_commandTargets = new List<ICommandTarget>();

        /// <summary>A part of that type opens in an editor of that type (a BaseEditor).</summary>
        protected void AddEditor(Guid partType, Type editorType) => m_editors[partType] = editorType;

        /// <summary>Declares a command the package offers.</summary>
        protected void AddCommand(CommandKey cmdKey) => m_commands.Add(cmdKey);

        /// <summary>Adds a target the package's commands are run by.</summary>
        protected void AddCommandTarget(ICommandTarget target) => m_commandTargets.Add(target);

        /// <summary>Properties of type TType are edited with TEditor.</summary>
        protected void AddUITypeEditor<TEditor, TType>() where TEditor : UITypeEditor =>
            TypeDescriptor.AddAttributes(typeof(TType), new EditorAttribute(typeof(TEditor), typeof(UITypeEditor)));

        public IEnumerable<CommandKey> Commands => m_commands.ToList();

        public IEnumerable<ICommandTarget> CommandTargets => m_commandTargets.ToList();

        public Type GetEditorType(Guid partType) => m_editors.TryGetValue(partType, out Type type) ? type : null;

        /// <summary>The base package has no tool windows of its own.</summary>
        public virtual IToolWindow CreateToolWindow(Guid toolWindowId) => null;

        public virtual IEnumerable<IModelTreeNode> GetPreferencesNodes() => Enumerable.Empty<IModelTreeNode>();

        /// <summary>The host's call: an editor for the part, from the package that added one for its type (null when none did).</summary>
        public static BaseEditor CreateEditor(IGxDocumentPart documentPart)
        {
            Type type = Packages.OfType<AbstractPackageUI>().Select(p => p.GetEditorType(documentPart.Part.Type)).FirstOrDefault(t => t != null);
            if (type == null)
                return null;
            var editor = (BaseEditor)Activator.CreateInstance(type);
            editor.DocumentPart = documentPart;
            editor.Initialize();
            return editor;
        }

        /// <summary>The host's call: the command a package declared under that name (null when none did).</summary>
        public static CommandKey FindCommand(string name) =>
            Packages.OfType<AbstractPackageUI>().SelectMany(p => p.m_commands).FirstOrDefault(k => k.Name == name);

        /// <summary>The host's call: runs the command in the active editor, else in the first command target that handles it.</summary>
        public static bool Exec(CommandKey cmdKey, CommandData commandData, ICommandTarget activeEditor)
        {
            if (activeEditor != null && activeEditor.Exec(cmdKey, commandData))
                return true;
            return Packages.OfType<AbstractPackageUI>().SelectMany(p => p.m_commandTargets).Any(t => t.Exec(cmdKey, commandData));
        }
    }
}

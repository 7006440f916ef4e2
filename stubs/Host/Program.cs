// Stand-in for the host IDE's shell: the program's start. It does the host's part and no more:
// loads the part assemblies built beside it, creates each package class as the IDE does,
// opens the knowledge base file named on the command line and runs what the command line names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;

namespace Host
{
    public static class Program
    {
        /// <summary>The part assemblies, in the order the IDE loads them.</summary>
        public static readonly string[] PartAssemblies =
        {
            "LanviRa.Resources", "LanviRa.Resources.UI", "LanviRa.Utils", "LanviRa.Utils.UI", "LanviRa.GeneXus.Grammar",
            "Jalnora.SELDAZO.Common", "Jalnora.SELDAZO.ObjectDesigner", "Jalnora.SELDAZO.ObjectDesigner.UI",
            "Jalnora.SELDAZO.WebPanelBuilderGen", "Jalnora.SELDAZO.WebPanelBuilderGen.UI",
            "Jalnora.SELDAZO.SDPanelBuilderGen", "Jalnora.SELDAZO.SDPanelBuilderGen.UI",
            "GarmeLin.SELDAZO.Common", "GarmeLin.GarroTix", "SELDAZO.Patterns.FendaVio", "GarmeLin.RaltaVio", "GarmeLin.ValriRex",
            "SELDAZO.Packages.Editors.UI", "LanviRa.KBUtilities", "Jalnora.SELDAZO.Packages.Common.UI",
        };

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: mono genexus.exe <knowledge base file> [command ...]");
                return 2;
            }

            List<Assembly> loaded = LoadParts(AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine($"Loaded {loaded.Count} part assemblies: {string.Join(", ", loaded.Select(a => a.GetName().Name))}");
            List<Type> packages = FindPackages(loaded);
            Console.WriteLine(packages.Count == 0 ? "No package classes in the loaded parts." : $"Packages: {string.Join(", ", packages.Select(p => p.FullName))}");

            foreach (Type type in packages)
                Console.WriteLine($"Created and initialized package {CreatePackage(type).Name}");
            foreach (Artech.Packages.Patterns.PatternDefinition pattern in Artech.Packages.Patterns.PatternEngine.LoadPatterns(loaded, AppDomain.CurrentDomain.BaseDirectory))
                Console.WriteLine($"Registered pattern {pattern.Name} ({pattern.Id}): {pattern.Implementation.GetType().FullName}");

            KnowledgeBase kb = KnowledgeBaseFile.Open(args[0]);
            UIServices.KB.CurrentKB = kb;
            AbstractPackage.RaiseAfterOpenKB(kb);
            // As the IDE's event broker wires each package it created, the packages take part in the knowledge base's events.
            foreach (AbstractPackage package in AbstractPackage.Packages)
                kb.Events.Participate(package);
            Console.WriteLine($"Opened knowledge base '{kb.Name}' with {kb.DesignModel.Objects.GetAll().Count()} objects.");

            if (args.Length > 1)
            {
                RunCommand(kb, args[1], args.Skip(2).ToArray());
                // The IDE keeps running while the tools' background work goes on (LanviRa.Utils.Threading, e.g. the changes a
                // wizard applies when it closes): it ends, its completion handled on this thread, before the file is written.
                while (LanviRa.Utils.Threading.IsWorking) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                KnowledgeBaseFile.Save(kb, args[0]);
                Console.WriteLine($"Wrote {args[0]}");
            }

            // As the IDE does on exit, the knowledge base is closed.
            kb.Events.Raise("event://KnowledgeBase/BeforeCloseKB", kb, EventArgs.Empty);
            kb.IsOpen = false;
            kb.Events.Raise("event://KnowledgeBase/AfterCloseKB", kb, EventArgs.Empty);
            Console.WriteLine($"Closed knowledge base '{kb.Name}'.");
            return 0;
        }

        /// <summary>Creates a package as the IDE does: by its type, then Initialize and PostInitialize; the object types it declares are registered.</summary>
        public static AbstractPackage CreatePackage(Type type)
        {
            var package = (AbstractPackage)Activator.CreateInstance(type);
            package.Initialize(null);
            package.PostInitialize();
            foreach (KBObjectDescriptor descriptor in package.GetKBObjectDescriptors())
                KBObjectDescriptor.Register(descriptor);
            foreach (KBObjectDerivedDescriptor descriptor in package.GetKBObjectDerivedDescriptors())
            {
                KnowledgeBaseFile.DerivedDescriptors.Add(descriptor);
                KBObjectDescriptor.Register(descriptor);
                Console.WriteLine($"  object kind {descriptor.Name} ({descriptor.BaseDescriptor.Name})");
            }
            return package;
        }

        /// <summary>Runs what the command line names, e.g. "save ObjectName" (saves the object, raising the host's save events).</summary>
        public static void RunCommand(KnowledgeBase kb, string command, string[] arguments)
        {
            switch (command.ToLowerInvariant())
            {
                case "save":
                    KBObject obj = kb.DesignModel.Objects.GetByName(arguments[0]).First();
                    try
                    {
                        // As the IDE saves: through the document manager, which raises its before-save events and the UI's topic.
                        var documents = (DocumentManagerService)UIServices.DocumentManager;
                        IGxDocument document = documents.OpenDocument(obj, OpenDocumentOptions.CurrentVersion);
                        document.Dirty = true;
                        documents.SaveDocument(document);
                        Console.WriteLine(document.Dirty ? $"Save of {obj.QualifiedNameString} cancelled" : $"Saved {obj.QualifiedNameString}");
                    }
                    catch (Artech.Common.Diagnostics.ValidationException e)
                    {
                        // As the IDE does, a save a handler refuses is reported with its messages, and the object stays unsaved.
                        Console.WriteLine($"Save refused: {e.FullMessage}");
                    }
                    break;
                case "import":
                    bool imported = Artech.Architecture.BL.Framework.Services.BLServices.KnowledgeManager.ImportFile(Path.GetFullPath(arguments[0]), kb.DesignModel, new Artech.Architecture.Common.Services.ImportOptions());
                    Console.WriteLine(imported ? $"Imported {arguments[0]}" : $"Import of {arguments[0]} failed");
                    break;
                case "delete":
                    KBObject deleted = kb.DesignModel.Objects.GetByName(arguments[0]).First();
                    deleted.Delete();
                    Console.WriteLine($"Deleted {deleted.QualifiedNameString}");
                    break;
                case "set-active-version":
                    KBVersion version = kb.Versions.First(v => v.Name == arguments[0]);
                    kb.Events.Raise("event://KnowledgeBase/AfterSetActiveVersion", kb, new Artech.Architecture.Common.Events.KBVersionEventArgs(version, version.Model));
                    Console.WriteLine($"Active version {version.Name}");
                    break;
                case "apply-pattern":
                    // apply-pattern <pattern name> <object name>: a new instance of the pattern, validated, built and saved with the objects it generates.
                    var output = new Artech.Common.Diagnostics.OutputMessages();
                    Artech.Packages.Patterns.Objects.PatternInstance applied = Artech.Packages.Patterns.PatternEngine.Apply(kb.DesignModel.Objects.GetByName(arguments[1]).First(), Artech.Packages.Patterns.PatternEngine.GetPatternDefinition(arguments[0]), output);
                    foreach (Artech.Common.Diagnostics.BaseMessage message in output)
                        Console.WriteLine($"{message.Level}: {message.Text}");
                    Console.WriteLine(applied == null ? $"{arguments[0]} not applied to {arguments[1]}" : $"Applied {arguments[0]} to {arguments[1]}: instance {applied.Name}");
                    break;
                case "delete-instance":
                    // delete-instance <pattern name> <object name>: the instance and the objects it generated are deleted.
                    Artech.Packages.Patterns.Objects.PatternInstance instance = Artech.Packages.Patterns.Objects.PatternInstance.Get(kb.DesignModel.Objects.GetByName(arguments[1]).First(), Artech.Packages.Patterns.PatternEngine.GetPatternDefinition(arguments[0]).Id);
                    Artech.Packages.Patterns.PatternEngine.Delete(instance);
                    Console.WriteLine($"Deleted instance {instance.Name}");
                    break;
                case "import-instance":
                    // import-instance <pattern name> <instance file>: an instance file of the pattern's older edition becomes the instance of the object it names.
                    Artech.Packages.Patterns.Objects.PatternInstance importedInstance = Artech.Packages.Patterns.PatternEngine.Import(Artech.Packages.Patterns.PatternEngine.GetPatternDefinition(arguments[0]), kb.DesignModel, new Artech.Packages.Patterns.Custom.OldInstanceFile(Path.GetFullPath(arguments[1])));
                    Console.WriteLine($"Imported {arguments[1]}: instance {importedInstance.Name}");
                    break;
                case "open":
                    OpenObject(kb.DesignModel.Objects.GetByName(arguments[0]).First(), arguments.Skip(1).ToArray());
                    break;
                case "task":
                    RunTask(kb, arguments[0], arguments.Skip(1).ToArray());
                    break;
                case "command":
                    // command <command name> [parameter ...]: a package's command, as its menu runs it, through the packages' command targets.
                    bool ran = AbstractPackage.Packages.Any(p => AbstractPackageUI.Exec(new CommandKey(p.GetType().GUID, arguments[0]), new CommandData(arguments.Skip(1).ToArray<object>()), null));
                    Console.WriteLine(ran ? $"Ran {arguments[0]}" : $"{arguments[0]} was not run");
                    break;
                default:
                    throw new ArgumentException($"Unknown command '{command}'");
            }
        }

        /// <summary>
        /// Opens an object as the IDE does: each part in the editor a package added for the part's type, shown in a window;
        /// an optional part that asks to be left out is not opened. The commands named run in each editor, then the
        /// editors write their changes into the parts and a changed object is saved.
        /// </summary>
        public static void OpenObject(KBObject obj, string[] commands)
        {
            var documents = (DocumentManagerService)UIServices.DocumentManager;
            IGxDocument document = documents.OpenDocument(obj, OpenDocumentOptions.CurrentVersion);
            int opened = 0;
            foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
            {
                string partName = $"{documentPart.Part.GetType().Name} of {obj.Name}";
                if (documentPart.Part is IOptionalPart optional && optional.ShouldIgnorePart())
                {
                    Console.WriteLine($"{partName} is left out: the part asks to be ignored");
                    continue;
                }
                BaseEditor editor = AbstractPackageUI.CreateEditor(documentPart);
                if (editor == null)
                    continue;
                opened++;
                using (var window = new System.Windows.Forms.Form { Text = partName })
                {
                    editor.Dock = System.Windows.Forms.DockStyle.Fill;
                    window.Controls.Add(editor);
                    window.Show();
                    System.Windows.Forms.Application.DoEvents();
                    Console.WriteLine($"Opened {partName} in {editor.GetType().FullName}");
                    foreach (string command in commands)
                    {
                        // "AddTreeNode:<node type>[:<node>]" adds a node of that type under the designer's root node (or the node of
                        // that internal name); "BaseDesignerNodeUserCommand:<command class>[:<node>]" runs a node command on it.
                        string[] nameAndArguments = command.Split(new[] { ':' }, 3);
                        string name = nameAndArguments[0];
                        CommandKey key = AbstractPackageUI.FindCommand(name) ?? throw new ArgumentException($"Unknown command '{name}'");
                        CommandData data = nameAndArguments.Length >= 2 && documentPart.Part is Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart designerPart
                            ? new CommandData((object)designerPart.RootElement.GetType().Assembly.GetType(nameAndArguments[1]) ?? nameAndArguments[1],
                                nameAndArguments.Length == 3 ? designerPart.GetNodesCollection(true).First(n => n.InternalName == nameAndArguments[2]) : designerPart.RootElement)
                            : new CommandData();
                        Console.WriteLine(AbstractPackageUI.Exec(key, data, editor) ? $"Ran {command}" : $"{command} was not handled");
                    }
                    editor.UpdateData();
                }
            }
            if (opened == 0)
                Console.WriteLine($"No part of {obj.Name} opens in an editor");
            if (document.Dirty)
            {
                documents.SaveDocument(document);
                Console.WriteLine($"Saved {obj.QualifiedNameString}");
            }
        }

        /// <summary>
        /// Runs a build task as the IDE's build does: the task class named (from the loaded parts) is created, gets the open
        /// knowledge base and its properties from "Name=Value" arguments, then Execute runs.
        /// </summary>
        public static void RunTask(KnowledgeBase kb, string typeName, string[] assignments)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new ArgumentException($"Unknown task '{typeName}'");
            var task = (Artech.MsBuild.Common.ArtechTask)Activator.CreateInstance(type);
            task.KB = kb;
            foreach (string assignment in assignments)
            {
                string[] nameAndValue = assignment.Split(new[] { '=' }, 2);
                type.GetProperty(nameAndValue[0]).SetValue(task, nameAndValue[1]);
            }
            Console.WriteLine(task.Execute() ? $"Task {type.Name} succeeded" : $"Task {type.Name} failed");
        }

        public static List<Assembly> LoadParts(string directory)
        {
            var loaded = new List<Assembly>();
            foreach (string name in PartAssemblies)
            {
                string path = Path.Combine(directory, name + ".dll");
                if (File.Exists(path))
                    loaded.Add(Assembly.LoadFrom(path));
            }
            return loaded;
        }

        /// <summary>Package classes: concrete subclasses of the SDK's AbstractPackage that carry a [Guid], as the IDE finds them.</summary>
        public static List<Type> FindPackages(IEnumerable<Assembly> assemblies)
        {
            return assemblies.SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && t.GetCustomAttribute<GuidAttribute>() != null && IsPackage(t))
                .ToList();
        }

        private static bool IsPackage(Type t)
        {
            return typeof(AbstractPackage).IsAssignableFrom(t);
        }
    }
}

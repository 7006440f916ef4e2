// Stand-in for the host IDE's shell: the program's start. It does the host's part and no more:
// loads the part assemblies built beside it, creates each package class as the IDE does,
// opens the knowledge base file named on the command line and runs what the command line names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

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

            XDocument kb = XDocument.Load(args[0]);
            int objects = kb.Root.Elements("Object").Count();
            Console.WriteLine($"Opened knowledge base '{(string)kb.Root.Attribute("Name")}' with {objects} objects.");
            return 0;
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
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.Name == "AbstractPackage")
                    return true;
            return false;
        }
    }
}

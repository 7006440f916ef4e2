// Stand-in for the host IDE SDK: the registry of patterns and the engine that applies a pattern to an object (a new
// instance made by the pattern's instance generator and checked by its validator), builds an instance (the pattern's
// build process around the generation of the objects its definition names) and deletes one (its delete process).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns
{
    public static class PatternEngine
    {
        // The IDE's own Work With Devices pattern (its settings hold the platforms: WorkWithDevices.WorkWithDevicesSettings) is always there.
        private static readonly List<PatternDefinition> s_definitions = new List<PatternDefinition> { new PatternDefinition(new Guid("15CF49B5-FC38-4899-91B5-395D02D79889"), "WorkWithDevices") };

        public static void Register(PatternDefinition definition)
        {
            s_definitions.RemoveAll(d => d.Id == definition.Id);
            s_definitions.Add(definition);
        }

        public static IEnumerable<PatternDefinition> GetPatternDefinitions() => s_definitions.ToList();

        /// <summary>
        /// As the IDE loads its patterns: each PatternImplementation class of the assemblies is created for the definition
        /// files (*.pattern.xml under the folder) that name it, registered under the definition's id and initialized.
        /// </summary>
        public static List<PatternDefinition> LoadPatterns(IEnumerable<System.Reflection.Assembly> assemblies, string directory)
        {
            List<PatternDefinition> definitions = Directory.GetFiles(directory, "*.pattern.xml", SearchOption.AllDirectories).Select(PatternDefinition.Load).ToList();
            var loaded = new List<PatternDefinition>();
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && typeof(PatternImplementation).IsAssignableFrom(t)))
                foreach (PatternDefinition definition in definitions.Where(d => d.ImplementationTypeName == type.FullName))
                {
                    definition.Implementation = (PatternImplementation)Activator.CreateInstance(type);
                    Register(definition);
                    definition.Implementation.Initialize();
                    loaded.Add(definition);
                }
            return loaded;
        }

        public static PatternDefinition GetPatternDefinition(Guid id) => s_definitions.FirstOrDefault(d => d.Id == id);

        public static PatternDefinition GetPatternDefinition(string name) => s_definitions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Applies the pattern to the object: the new instance is generated, validated, saved and built; null when the validator refuses it (its reasons in the output).</summary>
        public static PatternInstance Apply(KBObject parent, PatternDefinition definition, OutputMessages output)
        {
            var instance = new PatternInstance(parent.Model) { Name = parent.Name + "_" + definition.Name, Parent = parent };
            instance.PatternPart.Definition = definition;
            new DefaultInstanceGenerator().Generate(parent, instance); // a new instance holds the root element its definition names, which the pattern's generator fills
            try
            {
                definition.Implementation?.GetInstanceGenerator()?.Generate(parent, instance);
            }
            catch (PatternApplicationException e)
            {
                // The pattern cannot be applied to that object (as the IDE, the reason is reported).
                output.Add(new Artech.Common.Diagnostics.OutputError(e.Message));
                return null;
            }
            IPatternValidator validator = definition.Implementation?.GetInstanceValidator();
            if (validator != null && !validator.Validate(instance, output))
                return null;
            instance.Save();
            Build(instance);
            return instance;
        }

        public static void ApplyPattern(PatternInstance instance, ApplySettings settings) => Build(instance);

        /// <summary>Builds the instance: the build process's steps around the generation and saving of the objects its definition names.</summary>
        private static InstanceObjects BuildInContext(PatternInstance instance)
        {
            IPatternBuildProcess build = instance.Definition.Implementation?.GetBuildProcess() ?? new PatternBuildProcess();
            var objects = new InstanceObjects();
            if (build.ShouldBuild(instance) == false)
                return objects;
            build.BeforeStartBuild(instance);
            build.AfterImportResources(instance);
            foreach (InstanceObject instanceObject in GetInstanceObjects(instance))
            {
                build.BeforeGenerateObject(instance, instanceObject);
                // The objects built are those generated (an object whose condition does not hold is not part of the build).
                if (!instanceObject.Generate)
                    continue;
                instanceObject.GeneratedObject = GenerateObject(instanceObject);
                objects.Objects.Add(instanceObject);
            }
            build.BeforeSaveObjects(instance, objects);
            foreach (KBObject generated in objects.GeneratedObjects)
                generated.Save();
            instance.GeneratedObjects.Clear();
            instance.GeneratedObjects.AddRange(objects.GeneratedObjects);
            build.AfterSaveObjects(instance, objects);
            build.UpdateParentObject(instance.Parent, instance);
            instance.Save();
            build.AfterEndBuild(instance);
            instance.LastInstanceGeneration.Timestamp = DateTime.Now;
            return objects;
        }

        /// <summary>Deletes the instance and the objects it generated, after its delete process has updated the object it was applied to.</summary>
        public static void Delete(PatternInstance instance)
        {
            (instance.Definition.Implementation?.GetDeleteProcess() ?? new PatternDeleteProcess()).UpdateParentObject(instance.Parent, instance);
            foreach (InstanceObject instanceObject in GetInstanceObjects(instance))
                FindObject(instanceObject)?.Delete();
            instance.Delete();
        }

        /// <summary>The objects of the definition, one for each element its query selects (the root element when it has none).</summary>
        public static IEnumerable<InstanceObject> GetInstanceObjects(PatternInstance instance)
        {
            foreach (PatternObject obj in instance.Definition.Objects)
            {
                IEnumerable<PatternInstanceElement> elements = string.IsNullOrEmpty(obj.QueryExpression) ? new[] { instance.PatternPart.RootElement } : instance.PatternPart.SelectElements(obj.QueryExpression);
                foreach (PatternInstanceElement element in elements.Where(e => e != null))
                    yield return new InstanceObject(Fill(obj.Name, element), element) { Object = obj, Instance = instance, Generate = obj.Condition == null || element.Attributes.GetPropertyValue<bool>(obj.Condition) };
            }
        }

        private static KBObject FindObject(InstanceObject instanceObject)
        {
            KBObjectDescriptor descriptor = KBObjectDescriptor.Get(instanceObject.Object.Type);
            return instanceObject.Instance.Model.Objects.GetByName(instanceObject.Name).FirstOrDefault(o => o.TypeGuid == descriptor?.Id);
        }

        private static KBObject GenerateObject(InstanceObject instanceObject)
        {
            KBObject obj = FindObject(instanceObject);
            if (obj == null)
            {
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(instanceObject.Object.Type) ?? throw new PatternApplicationException($"Unknown object type '{instanceObject.Object.Type}'");
                obj = descriptor.CreateInstance(instanceObject.Instance.Model);
                obj.Name = instanceObject.Name;
                // A generated object sits under its instance (and so in the instance's module).
                obj.Parent = instanceObject.Instance;
            }
            foreach (PatternObjectPart partDefinition in instanceObject.Object.Parts.Where(p => p.Generator != null || File.Exists(p.Template)))
            {
                KBObjectPart part = obj.Parts.Cast<KBObjectPart>().FirstOrDefault(p => p.GetType().Name == partDefinition.Name + "Part");
                if (part == null)
                    continue;
                string content = partDefinition.Generator != null
                    ? ((IPatternTemplate)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(partDefinition.Generator)).First(t => t != null))).Generate(instanceObject, partDefinition.Name)
                    : Fill(File.ReadAllText(partDefinition.Template), instanceObject.Element);
                // The variables part takes the variables the content defines (a Variables element of Variable elements).
                if (part is Artech.Genexus.Common.Parts.VariablesPart variables)
                    Artech.Genexus.Common.VariableTransformation.Deserialize<object>(content, variables);
                else
                    part.SerializedContent = part.Default.Content = content;
                // The part holds what the pattern generates for it: its default, which the pattern can calculate again.
                part.IsDefault = part.Default.CanCalculate = true;
            }
            return obj;
        }

        /// <summary>The text with each {attribute} replaced by the element's value and {parent} by the instance's object's name.</summary>
        public static string Fill(string text, PatternInstanceElement element) =>
            Regex.Replace(text ?? string.Empty, @"\{(\w+)\}", m => m.Groups[1].Value == "parent" ? element.Instance?.Parent?.Name : Convert.ToString(element.Attributes.GetPropertyValue(m.Groups[1].Value), System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>Builds the instance (see BuildInContext) in a context of its own, the current one while it lasts.</summary>
        public static InstanceObjects Build(PatternInstance instance)
        {
            ApplyPatternContext outer = ApplyPatternContext.Current;
            ApplyPatternContext.Current = new ApplyPatternContext();
            try
            {
                return BuildInContext(instance);
            }
            finally
            {
                ApplyPatternContext.Current = outer;
            }
        }

        /// <summary>
        /// As the IDE imports an instance file of an older edition of a pattern: the pattern's import helper names the
        /// object the instance applies to and converts the document, whose root element becomes that object's instance
        /// (a new one when it has none), upgraded from the helper's instance version by the pattern's version adapter; the
        /// helper then completes the instance, the objects it names obsolete are deleted and the instance is saved.
        /// </summary>
        public static PatternInstance Import(PatternDefinition definition, KBModel model, OldInstanceFile file)
        {
            IPatternImportHelper helper = definition.Implementation?.GetImportHelper() ?? throw new PatternApplicationException($"The pattern '{definition.Name}' imports no instance files");
            KBObjectNameKey parentKey = helper.GetParentObject(model, Module.GetRoot(model), file) ?? throw new PatternApplicationException($"The instance file '{file.Filename}' names no object");
            KBObject parent = KBObject.Get(model, parentKey.Type, parentKey.Name) ?? throw new PatternApplicationException($"The object '{parentKey.Name}' of the instance file is not in the knowledge base");
            helper.ConvertDocument(file);
            PatternInstance instance = PatternInstance.Get(parent, definition.Id) ?? new PatternInstance(model) { Name = parent.Name + "_" + definition.Name, Parent = parent };
            // The converted document is an instance of the helper's format: stored as such, the version adapter upgrades it.
            System.Version version = (helper as PatternImportHelper)?.InstanceVersion ?? definition.Version;
            instance.PatternPart.SerializedContent = $"<Instance pattern=\"{definition.Id}\" version=\"{version}\">{file.Document.DocumentElement.OuterXml}</Instance>";
            helper.PostConvertInstance(instance, file);
            foreach (KBObjectNameKey obsolete in helper.GetObsoleteObjects(instance, file))
                KBObject.Get(model, obsolete.Type, obsolete.Name)?.Delete();
            instance.Save();
            return instance;
        }
    }
}

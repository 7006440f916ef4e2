// Stand-in for the host IDE SDK: a pattern known to the IDE: its id, name, version, the class that implements it, the
// structure of its instances and settings and the objects it generates. Read from the pattern's definition file:
// <Pattern id="Guid" name="…" version="1.0" implementation="type name">
//   <Instance><Element type="…" name="name under its parent" attr="default" attr.resolver="default resolver type" …><Element …/></Element></Instance>
//   <Settings>(the same)</Settings>
//   <Objects><Object id="…" type="WebPanel" name="WW{name}" query="//…" when="boolean attribute"><Part name="WebForm" template="file"/><Part name="Events" generator="IPatternTemplate class"/></Object></Objects>
// </Pattern>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Specification;

namespace Artech.Packages.Patterns
{
    public class PatternDefinition
    {
        public PatternDefinition(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string DefinitionFile { get; set; }
        public Version Version { get; set; } = new Version(1, 0);
        /// <summary>The full name of the pattern's PatternImplementation class.</summary>
        public string ImplementationTypeName { get; set; }
        public PatternImplementation Implementation { get; set; }
        public SpecificationType InstanceStructure { get; set; }
        public SpecificationType SettingsStructure { get; set; }
        public List<PatternObject> Objects { get; } = new List<PatternObject>();
        /// <summary>The resources (export files) the pattern ships.</summary>
        public List<Artech.Packages.Patterns.Definition.PatternResource> Resources { get; } = new List<Artech.Packages.Patterns.Definition.PatternResource>();

        public PatternObject GetPatternObject(string id) => Objects.Find(o => o.Id == id);

        public static PatternDefinition Load(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            XmlElement root = doc.DocumentElement;
            var definition = new PatternDefinition(new Guid(root.GetAttribute("id")), root.GetAttribute("name"))
            {
                DefinitionFile = file,
                ImplementationTypeName = root.GetAttribute("implementation"),
                InstanceStructure = ReadType(root.SelectSingleNode("Instance/Element") as XmlElement),
                SettingsStructure = ReadType(root.SelectSingleNode("Settings/Element") as XmlElement),
            };
            if (root.HasAttribute("version"))
                definition.Version = new Version(root.GetAttribute("version"));
            foreach (XmlElement o in root.SelectNodes("Objects/Object"))
            {
                var obj = new PatternObject { Id = o.GetAttribute("id"), Type = o.GetAttribute("type"), Name = o.GetAttribute("name"), QueryExpression = o.GetAttribute("query"), Condition = o.HasAttribute("when") ? o.GetAttribute("when") : null };
                obj.Parts.AddRange(o.SelectNodes("Part").Cast<XmlElement>().Select(p => new PatternObjectPart { Name = p.GetAttribute("name"), Template = Path.Combine(Path.GetDirectoryName(file), p.GetAttribute("template")), Generator = p.HasAttribute("generator") ? p.GetAttribute("generator") : null }));
                definition.Objects.Add(obj);
            }
            return definition;
        }

        private static SpecificationType ReadType(XmlElement e)
        {
            if (e == null)
                return null;
            var type = new SpecificationType(e.GetAttribute("type"));
            type.ElementName = e.HasAttribute("name") ? e.GetAttribute("name") : type.Name;
            foreach (XmlAttribute a in e.Attributes)
                if (a.Name.EndsWith(".resolver"))
                    type.Resolvers[a.Name.Substring(0, a.Name.Length - ".resolver".Length)] = a.Value;
                else if (a.Name != "type" && a.Name != "name")
                    type.Defaults[a.Name] = a.Value;
            // An attribute named as the element's own type or name is given by an Attribute child: <Attribute name="name" default="…"/>.
            foreach (XmlElement a in e.SelectNodes("Attribute").Cast<XmlElement>())
                type.Defaults[a.GetAttribute("name")] = a.GetAttribute("default");
            type.Children.AddRange(e.SelectNodes("Element").Cast<XmlElement>().Select(ReadType));
            return type;
        }
    }
}

// Stand-in for the host IDE SDK: the definition of a user control (from its definition folder).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Services;

namespace Artech.Genexus.Common.Services
{
    public class ControlDefinition
    {
        public ControlDefinition(string name, int controlInfoId, string definitionDirectory)
        {
            Name = name;
            ControlInfoId = controlInfoId;
            DefinitionDirectory = definitionDirectory;
        }

        public string Name { get; }
        public int ControlInfoId { get; }
        public string DefinitionDirectory { get; }

        /// <summary>The export file (relative to the definition folder) with the objects the control needs.</summary>
        public string GxResources { get; set; }

        /// <summary>The design-time render file (.xsl, .html or a picture), relative to the definition folder.</summary>
        public string DesignRender { get; set; }

        public PropertiesDefinition Properties { get; } = new PropertiesDefinition();

        public PropertiesDefinition GetPropertiesDefinition() => Properties;

        /// <summary>The objects listed in the resources export file.</summary>
        public IEnumerable<IExportItem> GetExportItems(KBModel model)
        {
            if (string.IsNullOrEmpty(GxResources))
                return new IExportItem[0];
            Artech.Architecture.BL.Framework.Services.BLServices.KnowledgeManager.ExploreExport(System.IO.Path.Combine(DefinitionDirectory, GxResources), model, ExploreExportOptions.Default,
                out IList<IExportItem> items, out _, out _, out _, out _, out _);
            return items;
        }

        public System.Xml.Xsl.XslCompiledTransform GetTransform()
        {
            var t = new System.Xml.Xsl.XslCompiledTransform();
            t.Load(System.IO.Path.Combine(DefinitionDirectory, DesignRender));
            return t;
        }

        public string RenderContent() => System.IO.File.ReadAllText(System.IO.Path.Combine(DefinitionDirectory, DesignRender));
    }
}

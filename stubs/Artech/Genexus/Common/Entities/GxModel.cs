// Stand-in for the host IDE SDK: a target model seen as a GeneXus model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Entities
{
    public class GxModel
    {
        public const string WebTargetPathProperty = "WebTargetFullPath";

        public GxModel(KBModel model)
        {
            Model = model;
        }

        public KBModel Model { get; }

        /// <summary>Where the web objects are generated: the property of that name, else the model target path's "web" folder.</summary>
        public string WebTargetFullPath => Model.GetPropertyValue(WebTargetPathProperty) as string ?? (Model.TargetPath == null ? null : System.IO.Path.Combine(Model.TargetPath, "web"));

        /// <summary>The model's generator: the first of its generators part (null when it has none).</summary>
        public GxGenerator Generator => Model.Parts.Get<Artech.Genexus.Common.ModelParts.GeneratorsPart>()?.Generators.FirstOrDefault();
    }
}

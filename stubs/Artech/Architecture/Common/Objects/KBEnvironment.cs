// Stand-in for the host IDE SDK: an environment of a knowledge base version: its design model and its target model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KBEnvironment
    {
        public KBEnvironment(KBVersion version, KBModel designModel, KBModel targetModel)
        {
            Version = version;
            DesignModel = designModel;
            TargetModel = targetModel;
        }

        public KBVersion Version { get; }
        public KBModel DesignModel { get; }
        public KBModel TargetModel { get; }
        public string Name { get; set; } = "Default";
    }
}

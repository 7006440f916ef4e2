// Stand-in for the host IDE SDK: properties of how a knowledge base is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Helpers
{
    public static class KBPropertiesHelper
    {
        public static bool IsHostedKB(KnowledgeBase kb) => kb?.Properties.GetPropertyValue<bool>("IsHostedKB") ?? false;

        public static bool IsLinkedKB(KnowledgeBase kb) => kb?.Properties.GetPropertyValue<bool>("IsLinkedKB") ?? false;
    }
}

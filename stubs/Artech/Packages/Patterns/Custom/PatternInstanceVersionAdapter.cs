// Stand-in for the host IDE SDK: the instance version adapter with no conversions of its own.
using System;
using System.Xml;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternInstanceVersionAdapter : IPatternVersionAdapter
    {
        public virtual bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion) => false;
        public virtual bool ConvertAfterRead(PatternInstance instance, XmlDocument rawData, Version fromVersion, Version toVersion) => false;

        bool IPatternVersionAdapter.ConvertAfterRead(PatternBaseData data, XmlDocument rawData, Version fromVersion, Version toVersion) => ConvertAfterRead((PatternInstance)data, rawData, fromVersion, toVersion);
    }
}

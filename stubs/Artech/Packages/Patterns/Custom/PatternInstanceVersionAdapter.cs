// Stand-in for the host IDE SDK: the instance version adapter with no conversions of its own.
using System;
using System.Xml;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternInstanceVersionAdapter : IPatternVersionAdapter
    {
        protected internal virtual bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion) => false;
        protected internal virtual bool ConvertAfterRead(PatternInstance instance, XmlDocument rawData, Version fromVersion, Version toVersion) => false;

        bool IPatternVersionAdapter.ConvertBeforeRead(PatternBaseData data, XmlDocument document, Version fromVersion, Version toVersion) => ConvertBeforeRead(data, document, fromVersion, toVersion);
        bool IPatternVersionAdapter.ConvertAfterRead(PatternBaseData data, XmlDocument rawData, Version fromVersion, Version toVersion) => ConvertAfterRead((PatternInstance)data, rawData, fromVersion, toVersion);
    }
}

// Stand-in for the host IDE SDK: the settings version adapter with no conversions of its own.
using System;
using System.Xml;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public class PatternSettingsVersionAdapter : IPatternVersionAdapter
    {
        protected virtual bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion) => false;
        bool IPatternVersionAdapter.ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion) => ConvertBeforeRead(settings, document, fromVersion, toVersion);
        public virtual bool ConvertAfterRead(PatternBaseData settings, XmlDocument rawData, Version fromVersion, Version toVersion) => false;
    }
}

// Stand-in for the host IDE SDK: converts an instance or settings object written by an older version of its pattern.
using System;
using System.Xml;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternVersionAdapter
    {
        /// <summary>Converts the stored XML before it is read; true when it changed it.</summary>
        bool ConvertBeforeRead(PatternBaseData data, XmlDocument document, Version fromVersion, Version toVersion);
        /// <summary>Converts the object after it was read from the XML; true when it changed it.</summary>
        bool ConvertAfterRead(PatternBaseData data, XmlDocument rawData, Version fromVersion, Version toVersion);
    }
}

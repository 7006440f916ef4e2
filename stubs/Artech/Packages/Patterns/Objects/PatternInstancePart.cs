// Stand-in for the host IDE SDK: the part of a pattern instance holding its element tree.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstancePart
    {
        public PatternDefinition Definition { get; set; }
        public PatternInstanceElement RootElement { get; set; }
        /// <summary>The element of the panel: the root element (made when there is none yet).</summary>
        public PatternInstanceElement PanelElement => RootElement ?? (RootElement = new PatternInstanceElement("Panel"));
        public bool Dirty { get; set; }

        public IEnumerable<PatternInstanceElement> SelectElements(string xpath) => RootElement?.SelectElements(xpath) ?? Enumerable.Empty<PatternInstanceElement>();

        public PatternInstanceElement SelectSingleElement(string xpath) => SelectElements(xpath).FirstOrDefault();
    }
}

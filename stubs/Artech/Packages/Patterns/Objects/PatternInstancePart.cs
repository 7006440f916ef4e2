// Stand-in for the host IDE SDK: the part of a pattern instance holding its element tree.
namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstancePart
    {
        public PatternDefinition Definition { get; set; }
        public PatternInstanceElement RootElement { get; set; }
        public bool Dirty { get; set; }
    }
}

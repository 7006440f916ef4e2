// Stand-in for the host IDE SDK: an index: its kind, where it comes from and its members.
namespace Artech.Genexus.Common.Parts
{
    public class Index
    {
        public string Name { get; set; }
        public IndexType IndexType { get; set; }
        public IndexSource Source { get; set; }
        public IndexStructure IndexStructure { get; } = new IndexStructure();
    }
}

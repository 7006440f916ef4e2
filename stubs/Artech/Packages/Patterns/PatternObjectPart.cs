// Stand-in for the host IDE SDK: a part (web form, variables, …) of an object a pattern generates.
namespace Artech.Packages.Patterns
{
    public class PatternObjectPart
    {
        public string Name { get; set; }
        public string Template { get; set; }
    }
}

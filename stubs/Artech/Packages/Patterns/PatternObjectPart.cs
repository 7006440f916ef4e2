// Stand-in for the host IDE SDK: a part (web form, variables, …) of an object a pattern generates: its template, a
// file beside the definition whose text (with {attribute} of the element filled in) becomes the part's content.
namespace Artech.Packages.Patterns
{
    public class PatternObjectPart
    {
        public string Name { get; set; }
        public string Template { get; set; }
    }
}

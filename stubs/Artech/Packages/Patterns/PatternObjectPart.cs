// Stand-in for the host IDE SDK: a part (web form, variables, …) of an object a pattern generates: its template, a
// file beside the definition whose text (with {attribute} of the element filled in) becomes the part's content.
namespace Artech.Packages.Patterns
{
    public class PatternObjectPart
    {
        public string Name { get; set; }
        public string Template { get; set; }
        /// <summary>The full name of the IPatternTemplate class that writes the part, when a class writes it.</summary>
        public string Generator { get; set; }
    }
}

// Stand-in for the host IDE SDK: the design-system tokens reader of the IDE (only its option name/value pair is used).
namespace Genexus.Design.Grammars
{
    public class DesignTokensListenerImpl
    {
        /// <summary>A design-system option and its chosen value.</summary>
        public class Option
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}

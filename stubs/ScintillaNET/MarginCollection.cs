// Stand-in for ScintillaNET: the margins of the editor.
namespace ScintillaNET
{
    public class MarginCollection
    {
        readonly Margin[] m_margins = { new Margin(), new Margin(), new Margin(), new Margin(), new Margin() };

        public Margin this[int index] => m_margins[index];
    }
}

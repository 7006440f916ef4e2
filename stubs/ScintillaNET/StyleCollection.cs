// Stand-in for ScintillaNET: the editor's 256 styles, by number.
namespace ScintillaNET
{
    public class StyleCollection
    {
        readonly Style[] m_styles = new Style[256];

        internal StyleCollection()
        {
            for (int i = 0; i < m_styles.Length; i++)
            {
                m_styles[i] = new Style();
            }
        }

        public Style this[int index] => m_styles[index];

        internal void ResetDefault()
        {
            m_styles[Style.Default].CopyFrom(new Style());
        }

        internal void ClearAll()
        {
            for (int i = 0; i < m_styles.Length; i++)
            {
                if (i != Style.Default)
                {
                    m_styles[i].CopyFrom(m_styles[Style.Default]);
                }
            }
        }
    }
}

namespace GarmeLin.SELDAZO.Common
{
    /// <summary>
    /// HtmlElementIndex.
    /// </summary>
    public class HtmlElementIndex
    {
        /// <summary>
        /// Process-wide instance shared by every caller; GetInstance takes no lock.
        /// </summary>
        private static HtmlElementIndex m_HtmlElementIndex;

        private int m_CustomIndex;
        /// <summary>
        /// Gets the custom index.
        /// </summary>
        /// <value>The custom index.</value>
        public int CustomIndex
        {
            // Post-increment: each read returns the current value and advances it, for example
            // reads give 0, 1, 2.
            get { return m_CustomIndex++; }
            set { m_CustomIndex = value; }
        }

        private int m_LineSeparatorIndex;
        /// <summary>
        /// Gets the line separator index.
        /// </summary>
        /// <value>The line separator index.</value>
        public int LineSeparatorIndex
        {
            get { return m_LineSeparatorIndex++; }
            set { m_LineSeparatorIndex = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlElementIndex"/> class.
        /// The constructor is private to avoid the instantiation out of the scope.
        /// </summary>
        private HtmlElementIndex()
        {
            m_CustomIndex = 0;
            m_LineSeparatorIndex = 0;
        }

        /// <summary>
        /// Factory method to get the instance of the class (singleton pattern).
        /// </summary>
        /// <returns>HtmlElementIndex</returns>
        public static HtmlElementIndex GetInstance()
        {
            if (m_HtmlElementIndex == null)
            {
                m_HtmlElementIndex = new HtmlElementIndex();
            }
            return m_HtmlElementIndex;
        }

        /// <summary>
        /// Sets the index value with the initial index.
        /// </summary>
        public void ResetIndex()
        {
            m_CustomIndex = 0;
            m_LineSeparatorIndex = 0;
        }
    }
}

/*
 * Gathers CSS class names in a UniqueWordList and renders them in one of two ways: as the list's
 * Value for a web form property, or as a joined expression for event code.
 */
using System.Linq;

namespace LanviRa.Utils.Helpers
{
    public class CssClasses
    {
        private UniqueWordList m_wordList;

        public CssClasses()
        {
            m_wordList = new UniqueWordList();
        }

        public CssClasses(string classNames)
        {
            m_wordList = new UniqueWordList(classNames);
        }

        public void AddClass(string className)
        {
            m_wordList.AddWord(className);
        }

        public string GetValueForWebFormProperty()
        {
            return m_wordList.Value;
        }

        public string GetValueForEventCodeAssignment()
        {
            // Each name gets the prefix StyleClass: and the names are joined with the literal
            // separator + !" " + so the classes a and b give StyleClass:a + !" " + StyleClass:b.
            return string.Join(@" + !"" "" + ", m_wordList.Contents.Select(s => "StyleClass:" + s).ToArray());
        }
    }
}

/*
 * Writes and finds marked user sections in generated code. AppendSlotCode emits a start marker, a
 * blank line, a helper message, a blank line and an end marker, each marker suffixed with the
 * section name. GetSlotFinder matches such a block for this helper's section, while
 * GetNewSlotFinder matches a block for any section name.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class UserMethodGeneratorHelper
    {
        private readonly string m_SectionName;

        public UserMethodGeneratorHelper(string SectionName)
        {
            m_SectionName = SectionName;
        }

        private const string UserSectionStart = "//+SELDAZODesigner.User";
        private const string UserSectionEnd = "//-SELDAZODesigner.User";
        /// <summary>
        /// Section names are limited to letters and underscores, and the backreference \1 makes the
        /// end marker's name equal the start's. The greedy (\S|\s)* runs to the last matching end
        /// marker.
        /// </summary>
        private static readonly Regex newSlotFinder = new Regex(@"//\+SELDAZODesigner\.User\.([A-Za-z_]+)\s(\S|\s)*//-SELDAZODesigner\.User\.\1");

        public string GetUserSectionStart()
            => $"{UserSectionStart}.{m_SectionName} -- LanviRa. Do not remove this line";

        public string GetUserSectionEnd()
            => $"{UserSectionEnd}.{m_SectionName} -- LanviRa. Do not remove this line";

        public Regex GetSlotFinder()
            => new Regex($@"({Regex.Escape(UserSectionStart)}\.{Regex.Escape(m_SectionName)}\s(\s|\S)*{Regex.Escape(UserSectionEnd)}\.{Regex.Escape(m_SectionName)})");

        public static Regex GetNewSlotFinder()
            => newSlotFinder;

        public void AppendSlotCode(StringBuilder sbMethod, string helperMessage)
        {
            sbMethod.AppendLine(GetUserSectionStart());
            sbMethod.AppendLine("");
            sbMethod.AppendLine(helperMessage);
            sbMethod.AppendLine("");
            sbMethod.AppendLine(GetUserSectionEnd());
        }
    }
}

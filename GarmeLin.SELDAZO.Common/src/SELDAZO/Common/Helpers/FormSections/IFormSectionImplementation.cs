/*
 * A form section that generates HTML and abstract layout and gives a layout string, plus load
 * code, variable definitions and alignment.
 */
using System.Collections.Generic;
using System.Text;

namespace GarmeLin.SELDAZO.Common.Helpers.FormSections
{
    public interface IFormSectionImplementation : ILayoutGenerator, ILayout
    {
        void LoadCode(StringBuilder sb);

        void DefineVariables(IDictionary<string, string> varDefinitions);

        string GetAlign();
    }
}

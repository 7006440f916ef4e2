// Stand-in for the host IDE SDK: the property grid library shipped with the IDE: a provider of the texts the grid suggests while a value is typed.
using System.Collections.Generic;
using System.ComponentModel;

namespace VisualHint.SmartPropertyGrid.ArtechUI
{
    public interface IAutocompleteValuesProvider
    {
        IEnumerable<string> GetAutocompleteValues(ITypeDescriptorContext context);
    }
}

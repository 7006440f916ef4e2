using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Packages.Patterns.Definition;
namespace GarmeLin.SELDAZO.Common
{
    /// <summary>
    /// Copies pattern settings onto a generated object.
    /// </summary>
    public interface ISetProperties
    {
        void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings);
    }
}

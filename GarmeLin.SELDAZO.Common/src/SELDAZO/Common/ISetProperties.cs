/*
 * Applies properties to a knowledge base object from a pattern object and the general settings.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns;
namespace GarmeLin.SELDAZO.Common
{
    public interface ISetProperties
    {
        void SetProperties(KBObject kbObject, PatternObject patternObject, SELDAZOGeneralSettings generalSettings);
    }
}

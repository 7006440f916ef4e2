/*
 * A grid column item that exposes its column name, multi-row SDT member, selected-key flag, base
 * source and attribute.
 */
using Artech.Genexus.Common.Objects;
namespace GarmeLin.SELDAZO.Common.Item
{
    public interface IGenericGridItem
    {
        string GetColumnName();

        string GetMultiRowSdtMemberName();

        bool GetIsSelectedKey();

        string GetBaseItemBasedOn();

        Attribute GetAttribute();
    }
}

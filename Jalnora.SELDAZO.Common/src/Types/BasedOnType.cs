/*
 * What an item is based on; None is 0, so an unset value reads as None.
 */
namespace Jalnora.SELDAZO.Common.Types
{
    public enum BasedOnType
    {
        None,
        Domain,
        Attribute,
        SD,
        TableAttribute,
        TransactionAttribute
    }
}

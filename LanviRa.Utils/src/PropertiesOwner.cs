/*
 * Five owner kinds, numbered by declaration order from Object = 0 to BaseTransaction = 4.
 */
namespace LanviRa.Utils
{
    public enum PropertiesOwner
    {
        Object,
        WebForm,
        Action,
        BaseGrid,
        BaseTransaction
    }
}

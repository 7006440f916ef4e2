/*
 * Options for what a value is based on: nothing, a domain or an attribute.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    public enum BasedOnType
    {
        None,
        Domain,
        Attribute
    }   
}

/*
 * Shadows the base width definition's Instance with this subclass's singleton.
 */
namespace GarmeLin.ValriRex.PropertiesDefinition
{
    public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
    {
        public new static WidthProperty Instance {get;}=new WidthProperty();
    }
}

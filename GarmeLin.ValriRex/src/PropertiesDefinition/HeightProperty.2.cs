/*
 * Hides the base height definition's Instance with this subclass's own singleton.
 */
namespace GarmeLin.ValriRex.PropertiesDefinition
{
    public class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
    {
        public new static HeightProperty Instance {get;}=new HeightProperty();
    }
}

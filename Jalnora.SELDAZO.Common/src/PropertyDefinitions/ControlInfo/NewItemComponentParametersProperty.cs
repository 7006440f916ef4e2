/*
 * Abstract ObjectParametersType property whose protected constructor, usable only by subclasses,
 * passes "NewItemParameters" and "New item parameters" to the base constructor.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
        protected NewItemComponentParametersProperty() : base("NewItemParameters", "New item parameters")
        {
        }
    }
}

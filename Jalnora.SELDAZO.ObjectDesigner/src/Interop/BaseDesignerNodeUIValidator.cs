/*
 * Hands property validation to the designer node wrapped by a BaseDesignerNodeAttributes instance,
 * but only when that node implements INodeUIValidator.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public class BaseDesignerNodeUIValidator : IUIValidator
    {
        #region IUIValidator Members

        public bool Validate(object instance, string propName, object value)
        {
            BaseDesignerNodeAttributes bdna = instance as BaseDesignerNodeAttributes;
            BaseDesignerNode bdn = bdna?.Node;
            // Any value is accepted when the instance is null, has no node, or the node does not
            // validate.
            return bdn is INodeUIValidator ? ((INodeUIValidator)bdn).Validate(propName, value) : true;
        }
        #endregion
    }
}

/*
 * Exposes a form designer position's node, property name and position type, and renders it as text
 * by joining the position string, a node name and the property name with commas.
 */
using System;
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public partial class FormDesignerPosition : KBObjectPosition
    {
        public BaseDesignerNode Node => _node;
        public string PropertyName => _propertyName;

        public PositionType PositionType => _positionType;

        public override string ToString()
        {
            string e = PositionString;
            string nodeName;
            // An empty internal name falls back to the base text, while a whitespace-only one
            // passes this check but is dropped below.
            if (String.IsNullOrEmpty(_node.InternalName))
            {
                nodeName = base.ToString();
            }
            else
            {
                nodeName = _node.InternalName;
            }

            if (!string.IsNullOrWhiteSpace(nodeName))
            {
                e += ", " + nodeName;
            }

            // For example, position "P", node "Btn" and property "Caption" give "P, Btn, Caption".
            if (!string.IsNullOrWhiteSpace(PropertyName))
            {
            
            	e = e + ", " + PropertyName;
            }
            
            return e;
        }
    }
}

/*
 * Exposes a form designer position's node, property name and position type, and builds its display
 * text from the position string, a node name and the property name.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Location;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public partial class FormDesignerPosition : KBObjectPosition
    {
        public BaseDesignerNode Node { get { return _node; } }
        public string PropertyName { get { return _propertyName; } }
        public PositionType PositionType { get { return _positionType; } }

        public override string ToString()
        {
            string strUILog = this.PositionString;
            string nodeName;
            // An empty internal name falls back to the base description, so a name still appears
            // where possible.
            if (System.String.IsNullOrEmpty(_node.InternalName))
            {
                nodeName = base.ToString();
            }
            else
            {
                nodeName = _node.InternalName;
            }
            // Blank parts are skipped, so the text never gets an empty ", " part. For example,
            // position "P", node "Grid1" and property "Caption" give "P, Grid1, Caption".
            if (!System.String.IsNullOrWhiteSpace(nodeName))
            {
                strUILog += ", " + nodeName;
            }
            if (!System.String.IsNullOrWhiteSpace(PropertyName))
            {
                strUILog += ", " + PropertyName;
            }
            return strUILog;
        }
    }
}

/*
 * Exposes the node, property name and position type of a form designer position, and builds its
 * display text from the position string, a location and the property name.
 */
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Code;
using Jalnora.SELDAZO.ObjectDesigner.Extend.Element;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Location;
using System.Xml.Serialization;
using Artech.Common.Properties;
using Artech.Common.Helpers.Color;
using Jalnora.SELDAZO.Common.Element;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public partial class FormDesignerPosition : KBObjectPosition
    {
            
        public BaseDesignerNode Node {get{return _node;}}

        public string PropertyName { get { return _propertyName; } }
        

        public PositionType PositionType { get { return _positionType; } }


        public override string ToString(){

            string description = this.PositionString;

            string locationStr = "";
            // The node's internal name serves as the location when it has one, otherwise the base
            // text does; for example "Grid" with internal name "ctl1" and property "Width" gives
            // "Grid, ctl1, Width".
            if (string.IsNullOrEmpty(_node.InternalName))
            {
                locationStr = base.ToString();
            }
            else
                locationStr = _node.InternalName;

            // Blank parts are skipped, so no empty comma-separated segments appear.
            if (!string.IsNullOrWhiteSpace(locationStr))
                description += ", " + locationStr;

            if (!string.IsNullOrWhiteSpace(this.PropertyName))
                description += ", " + PropertyName;

            return description;
        }
    }
}

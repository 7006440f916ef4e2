/*
 * Marks a location inside a form designer part, either a whole designer node or one named property
 * of that node. ToString renders the location as text for display.
 */
using System;
using Artech.Architecture.Common.Location;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class FormDesignerPosition : KBObjectPosition
    {
        private readonly PositionType  _positionType;
        private readonly BaseDesignerNode _node;
        private readonly string _propertyName;

        public FormDesignerPosition(BaseDesignerNode node)
            : base(node.FormDesignerPart)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node", "FormDesignerPosition");
            }

            _node = node;
            _positionType = PositionType.Node;
        }

        /// <summary>
        /// Chains to the node constructor and then sets the position type to Property.
        /// </summary>
        public FormDesignerPosition(BaseDesignerNode node, string propertyName)
            : this(node)
        {
            _propertyName = propertyName;
            _positionType = PositionType.Property;
        }

        public BaseDesignerNode Node
        {
            get { return _node; }
        }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        public PositionType PositionType
        {
            get { return _positionType; }
        }

        /// <summary>
        /// Joins the parts with ", ". The node's internal name is used, or the base text when that
        /// name is empty, and the property name is added only when present. For example, node
        /// "grid1" and property "Caption" give "&lt;PositionString&gt;, grid1, Caption".
        /// </summary>
        public override string ToString()
        {
            string value = PositionString;
            string name = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;
            if (!string.IsNullOrWhiteSpace(name))
            {
                value += ", " + name;
            }
            if (!string.IsNullOrWhiteSpace(PropertyName))
            {
                value += ", " + PropertyName;
            }
            return value;
        }
    }
}

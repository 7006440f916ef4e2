/*
 * Exposes a form designer position's node, property name and position type, and renders it as text
 * made of the position string followed by the node and property names.
 */
using System;
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPosition : KBObjectPosition
	{
		public BaseDesignerNode Node
		{
			get
			{
				return _node;
			}
		}

		public string PropertyName
		{
			get
			{
				return _propertyName;
			}
		}

		public PositionType PositionType
		{
			get
			{
				return _positionType;
			}
		}

		public override string ToString()
		{
			String positionString = PositionString;
			// An empty internal name falls back to the base class text; blank parts are skipped
			// rather than added as empty fields.
			String nodeName = String.IsNullOrEmpty(Node.InternalName) ? base.ToString() : Node.InternalName;
			if (!String.IsNullOrWhiteSpace(nodeName))
				positionString += ", " + nodeName;
			if (!String.IsNullOrWhiteSpace(PropertyName))
				positionString += ", " + PropertyName;
			return positionString;
		}
	}
}

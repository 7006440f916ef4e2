/*
 * Exposes read-only accessors for a designer position's node, property name and position type, and
 * formats it as text by appending whichever names are present to the base position string.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Location;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPosition : KBObjectPosition
	{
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

		public override string ToString()
		{
			string str = PositionString;
			// Uses the node's FormDesignerPart when InternalName is null or empty; a null _node
			// throws here.
			string nodeStr = (string.IsNullOrEmpty(_node.InternalName)) ? _node.FormDesignerPart : _node.InternalName;
			// Each part is joined with ", ", and blank or whitespace-only names are left out.
			if (!string.IsNullOrWhiteSpace(nodeStr))
				str += ", " + nodeStr;
			if (!string.IsNullOrWhiteSpace(PropertyName))
				str += ", " + PropertyName;
				
			return str;
		}
		
	}
}

/*
 * Exposes a designer position's node, property name and position type, and renders the position as
 * comma-joined text.
 */
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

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
            string position = this.PositionString; 
			// Uses the node's internal name as the path, or the base text when that name is null
			// or empty; _node must not be null here.
			string nodePath = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;

			if (!string.IsNullOrWhiteSpace( nodePath ))
				position += ", " + nodePath;

			// Blank parts are skipped, so an empty property name gives "position, path".
			if (!string.IsNullOrWhiteSpace(PropertyName))
				position += ", " + PropertyName;

			return position; 
		}
	}
}

/*
 * Exposes a form designer position's node, property name and position type as read-only values,
 * and builds its display text from the position string plus a name and property.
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
			string s = this.PositionString;

			string descr = null;
			// The node's internal name wins, and the base text is the fallback. For example, "P"
			// with node "Grid1" and property "Caption" gives "P, Grid1, Caption".
			if (!string.IsNullOrEmpty(_node.InternalName))
				descr = _node.InternalName;
			else
				descr = base.ToString();

			if (!string.IsNullOrWhiteSpace(descr))
			{
				s += ", " + descr;
			}

			if (!string.IsNullOrWhiteSpace(PropertyName))
			{
				s += ", " + PropertyName;
			}

			return s;
		}
	}
}

/*
 * Exposes a designer position's node, property name and position type, and formats it as readable
 * text.
 */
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
			string positionString = base.PositionString;
			string text;
			// Uses the node's internal name, or the base ToString when that is empty; e.g. "Grid1"
			// with property "Width" gives PositionString + ", Grid1, Width".
			if (string.IsNullOrEmpty(_node.InternalName))
			{
				text = base.ToString();
			}
			else
			{
				text = _node.InternalName;
			}
			// Blank parts are skipped, so no empty ", " segments appear.
			if (!string.IsNullOrWhiteSpace(text))
			{
				positionString += ", " + text;
			}
			if (!string.IsNullOrWhiteSpace(PropertyName))
			{
				positionString += ", " + PropertyName;
			}
			return positionString;
		}
	}
}

/*
 * Exposes the designer node, property name and position type that a form designer position points
 * to, and turns them into a comma-separated display string.
 */
using Artech.Architecture.Common.Location;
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
			get	{ return _propertyName; }
		}

		public PositionType PositionType
		{
			get	{ return _positionType; }
		}

		public override string ToString()
		{
			string result = PositionString;

			// Uses the base text when the node has no internal name, and appends each part only
			// when it is not blank, so the result reads like PositionString, then Grid1, then
			// Caption.
			string toStr = (!string.IsNullOrEmpty(_node.InternalName)) ? _node.InternalName : base.ToString();

			if (!string.IsNullOrWhiteSpace(toStr))
				result += ", " + toStr;

			if (!string.IsNullOrWhiteSpace(PropertyName))
				result += ", " + PropertyName;

			return result;
		}

	}
}

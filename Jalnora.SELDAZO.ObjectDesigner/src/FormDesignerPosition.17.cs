/*
 * Exposes the stored designer node, property name and position type as read-only values, and
 * builds the position's display text from the node's internal name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Location;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Log;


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
			// Null and empty names both fall back to the base position text.
			if (string.IsNullOrEmpty(_node.InternalName))
			{
				return base.ToString();
			}
			return _node.InternalName;
		}
	}
}

/*
 * Gives read-only access to a form designer position's node, property name and position type.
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
			get { return _node; }
		}
		
		public string PropertyName
		{
			get { return _propertyName; }
		}

		public PositionType PositionType
		{
			get {return _positionType; }
		}

		public override string ToString()
		{
			// A null or empty internal name falls back to the base class's text.
			if (!String.IsNullOrEmpty(_node.InternalName))
				return _node.InternalName;
			return base.ToString();
		}
	}
}

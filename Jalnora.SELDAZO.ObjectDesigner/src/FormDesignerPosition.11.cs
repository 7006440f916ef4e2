/*
 * Gives read-only access to a form designer position's node, property name and position type, and
 * builds its text from PositionString followed by the node and property names.
 */
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPosition : KBObjectPosition
	{
		public BaseDesignerNode Node
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _node;
			}
		}

		public string PropertyName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _propertyName;
			}
		}

		public PositionType PositionType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _positionType;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			string str = PositionString;
			// Uses the base class text when the node's internal name is null or empty; a
			// whitespace-only name passes here but is dropped by the check below.
			string nodeName = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;
			if (!string.IsNullOrWhiteSpace(nodeName))
			{
				str = string.Concat(str, ", ", nodeName);
			}
			if (!string.IsNullOrWhiteSpace(PropertyName))
			{
				str = string.Concat(str, ", ", PropertyName);
			}
			return str;
		}
	}
}

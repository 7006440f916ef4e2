/*
 * Exposes the designer node, property name and position type of a position inside a form designer
 * object. It builds readable text from the base position string plus the node and property names.
 */
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Runtime.CompilerServices;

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
			string text2 = PositionString;
			// Falls back to the base ToString when the node has no internal name; with
			// PositionString "X", InternalName "Grid1" and PropertyName "Caption", the result is
			// "X, Grid1, Caption".
			string text = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;
			if (!string.IsNullOrWhiteSpace(text))
			{
				text2 = text2 + ", " + text;
			}
			// The property part is appended only when it holds non-whitespace text, so a blank
			// name leaves no trailing comma.
			if (!string.IsNullOrWhiteSpace(PropertyName))
			{
				text2 = text2 + ", " + PropertyName;
			}
			return text2;
		}
	}
}

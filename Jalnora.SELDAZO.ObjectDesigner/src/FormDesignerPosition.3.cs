/*
 * Exposes a form designer position's node, property name and position type as read-only views of
 * backing fields, and builds display text by appending the node's name and the property name to
 * PositionString.
 */
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public partial class FormDesignerPosition : KBObjectPosition
	{
		public BaseDesignerNode Node
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return _node; }
		}
		public string PropertyName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return _propertyName; }
		}
		public PositionType PositionType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return _positionType; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
		{
			string str = PositionString;

            // Falls back to the base class text when InternalName is null or empty; a null _node
            // throws here.
            string name = string.IsNullOrEmpty(_node.InternalName) ? base.ToString() : _node.InternalName;

            // Only non-blank parts are appended, so with PositionString "P", name "Grid1" and no
            // property the result is "P, Grid1".
            if (!string.IsNullOrWhiteSpace(name))
            {
                str += ", " + name;
            }

            if (!string.IsNullOrWhiteSpace(this.PropertyName))
            {
                str += ", " + this.PropertyName;
            }

            return str;
		}
    }
}

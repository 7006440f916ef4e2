/*
 * Exposes a form-designer position's node, property name and position type as read-only values,
 * and renders them as a comma-separated label built from PositionString, a node name and the
 * property name.
 */
using Jalnora.Architecture.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public partial class FormDesignerPosition : KBObjectPosition
    {
        public BaseDesignerNode Node
        {
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
get
{
return this._node;
}
        }

        public string PropertyName
        {
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
get
{
return this._propertyName;
}
        }

        public PositionType PositionType
        {
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
get
{
return this._positionType;
}
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
string result = PositionString;
string nodeName;
// An empty InternalName falls back to the base class text, so a node without one still gets a
// label.
if (string.IsNullOrEmpty(_node.InternalName))
{
nodeName = base.ToString();
}
else
{
nodeName = _node.InternalName;
}
// Blank parts are skipped so no empty ", " segment appears; e.g. "Layout", "btnOk", "Caption"
// gives "Layout, btnOk, Caption".
if (!string.IsNullOrWhiteSpace(nodeName))
{
result = string.Concat(result, ", ", nodeName);
}
if (!string.IsNullOrWhiteSpace(PropertyName))
{
result = string.Concat(result, ", ", PropertyName);
}
return result;
        }
    }
}

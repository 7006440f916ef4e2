/*
 * Casts three untyped arguments to HTML element node, XML node and HTML element node and passes
 * them, with the id-removal flag, to HTMLElementNode.AddNode.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode : IVariablesGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddNode(object a, object b, object c, bool removeIdAttribute)
        {
            HTMLElementNode.AddNode((HTMLElementNode)a, (XmlNode)b, (HTMLElementNode)c, removeIdAttribute);
        }
    }
}

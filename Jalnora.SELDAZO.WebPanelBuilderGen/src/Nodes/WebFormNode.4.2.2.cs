/*
 * Static shims that cast untyped arguments and forward them: they fetch the shared output service,
 * select an output by name, show a target and write warning lines, read two layout messages, walk
 * and prune XML through ChildNodes, attribute removal and HTMLElementNode.RemoveNode, collect
 * abstract pop-over controls for a KB model and look up the preview window of a provider. A wrong
 * argument type throws InvalidCastException at the cast.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode : ILanviRaPreview
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOutput()
        {
            return CommonServices.Output;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SelectOutput(object a, object b)
        {
            ((IOutputService)a).SelectOutput((string)b);
        }
        /// <summary>
        /// Show and AddWarningLine cast to IOutputTarget, whereas SelectOutput casts to
        /// IOutputService, so a caller must supply an object of the matching interface to each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Show(object a)
        {
            ((IOutputTarget)a).Show();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LayoutWarningRuntimeColumnsManagerNotFound()
        {
            return Messages.LayoutWarningRuntimeColumnsManagerNotFound;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddWarningLine(object a, object b)
        {
            ((IOutputTarget)a).AddWarningLine((string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LayoutPELRETECErrorElementNotFound()
        {
            return Messages.LayoutPELRETECErrorElementNotFound;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ChildNodes(object a)
        {
            // The returned XmlNodeList is live, so removing children while stepping through it by
            // index shifts the remaining items.
            return ((XmlNode)a).ChildNodes;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Remove(object a, object b)
        {
            // XmlAttributeCollection.Remove returns the removed attribute, or null when the
            // attribute is not in that collection.
            return ((XmlAttributeCollection)a).Remove((XmlAttribute)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveNode(object a, object b, bool errorIfNotFound)
        {
            HTMLElementNode.RemoveNode((HTMLElementNode)a, (XmlNode)b, errorIfNotFound);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAbstractPopOverControls(object a, object b)
        {
            return PopOverHelper.GetAbstractPopOverControls((IPopOverGenerator)a, (KBModel)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object PreviewWindowOf(object a)
        {
            return LanviRaPreviewWindow.GetPreviewWindow((LanviRaPreviewProvider)a);
        }
    }
}

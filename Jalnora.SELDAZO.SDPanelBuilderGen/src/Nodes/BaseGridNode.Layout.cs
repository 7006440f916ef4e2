/*
 * Builds the grid's layout XML from GetGridContentLayout. When an AttributesNode child exists, the
 * attributes' layout is appended inside the grid element of that content, and the whole document
 * is returned. Otherwise the content layout is returned unchanged.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    public abstract partial class BaseGridNode
    {
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = GetGridContentLayout(s, layoutRoot);
            AttributesNode attributeNode = GetChildByType<AttributesNode>();
            if (attributeNode != null)
            {
                var document = new System.Xml.XmlDocument();
                document.InnerXml = layout;
                // SelectSingleNode returns the first grid element in document order. The content
                // layout is expected to contain one.
                var xmlChild = document.SelectSingleNode("//grid");
                string result = attributeNode.GetLayout(s, layoutRoot);
                xmlChild.InnerXml = xmlChild.InnerXml + result;
                return document.InnerXml;
            }
            return layout;
        }
    }
}

/*
 * Upgrades stored SD panel designer XML from older beta formats before it is read, by editing the
 * XmlDocument in place. ConvertBeforeRead compares the document's version with three version
 * thresholds and runs every conversion whose threshold the version is below, checking the
 * thresholds in ascending order. Each conversion selects elements by their full node type name. It
 * either sets properties through SDLayoutHelper.SetProperty or replaces and moves elements.
 * ConvertAfterRead makes no changes and reports none.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
    internal class SDPanelDesignerVersionAdapter : IFormDesignerVersionAdapter
    {
        /// <summary>
        /// These are the thresholds for the three upgrade steps. A document whose version is below
        /// a threshold gets that threshold's conversions.
        /// </summary>
        private static System.Version SDDesigner_Beta_2 = new System.Version("0.0.2.0");
        private static System.Version SDDesigner_Beta_2_1 = new System.Version("0.0.2.1");
        private static System.Version SDDesigner_Beta_2_2 = new System.Version("0.0.2.2");

        #region IFormDesignerVersionAdapter Members

        public bool ConvertAfterRead(FormDesignerPart formDesignerPart, XmlDocument tmpDocument, System.Version metadataVersion, System.Version currentVersion, bool importing)
        {
            // No conversion happens after reading, so false is always reported.
            return false;
        }

        public bool ConvertBeforeRead(XmlDocument document, System.Version documentVersion, System.Version currentVersion, KBModel model)
        {
            bool hasChanges = false;
            if (documentVersion < SDDesigner_Beta_2)
            {
                ConvertLayoutDetailNodes(document);
                ConvertFilterNodes(document);
                hasChanges = true;
            }
            if (documentVersion < SDDesigner_Beta_2_1)
            {
                ConvertGridNodes(document);
                hasChanges = true;
            }
            if (documentVersion < SDDesigner_Beta_2_2)
            {
                ConvertTabNodes(document);
                hasChanges = true;
            }
            return hasChanges;
        }

        /// <summary>
        /// Copies each tab's Caption attribute value into its Title property. Tabs without a
        /// Caption are skipped, and the Caption attribute itself is left in place.
        /// </summary>
        private void ConvertTabNodes(XmlDocument tmpDocument)
        {
            var xNodes = tmpDocument.SelectNodes("//Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.TabNode");
            foreach (XmlNode xNode in xNodes)
            {
                if (xNode.Attributes["Caption"] != null)
                {
                    SDLayoutHelper.SetProperty(xNode, "Title", xNode.Attributes["Caption"].Value);
                }
            }
        }

        /// <summary>
        /// Renames grid content elements to free-style section elements and grid elements to
        /// free-style grid elements, keeping their attributes and children.
        /// </summary>
        private void ConvertGridNodes(XmlDocument tmpDocument)
        {
            ChangeNodeNames(tmpDocument, "Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.GridContentNode", "Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FreeStyleSectionNode");

            ChangeNodeNames(tmpDocument, "Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.GridNode", "Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FreeStyleGridNode");
        }

        /// <summary>
        /// An XmlNode's name cannot be changed, so a new element with the new name and no namespace
        /// is built instead. It receives copies of the old element's attributes and all of its
        /// children, and then takes the old element's place under the same parent.
        /// </summary>
        private static void ChangeNodeNames(XmlDocument tmpDocument, string oldName, string newName)
        {
            var xNodes = tmpDocument.SelectNodes(string.Format("//{0}", oldName));
            foreach (XmlNode xNode in xNodes)
            {
                XmlNode xParent = xNode.ParentNode;
                XmlNode xNew = tmpDocument.CreateNode(XmlNodeType.Element, newName, string.Empty);
                foreach (XmlAttribute xAttribute in xNode.Attributes)
                {
                    // Appending a clone rather than the attribute itself leaves xNode's attribute
                    // collection untouched while it is being enumerated.
                    xNew.Attributes.Append((XmlAttribute)xAttribute.Clone());
                }

                // AppendChild moves the child out of xNode, so the loop runs over a copy of its children.
                foreach (XmlNode xChildNode in xNode.ChildNodes.Cast<XmlNode>().ToList())
                {
                    xNew.AppendChild(xChildNode);
                }
                xParent.ReplaceChild(xNew, xNode);
            }
        }

        /// <summary>
        /// Maps the old FilterRender values to the VisualizationMode property: "Native" stays
        /// "Native", "OnTop" becomes "FixedPosition" and "Overlay" becomes "OnDemand". Nodes with
        /// any other value, or with no FilterRender attribute, are left unchanged, and the
        /// FilterRender attribute is kept.
        /// </summary>
        private void ConvertFilterNodes(XmlDocument tmpDocument)
        {
            var xNodes = tmpDocument.SelectNodes("//Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode");
            foreach (XmlNode xNode in xNodes)
            {
                if (xNode.Attributes["FilterRender"] != null)
                {
                    switch (xNode.Attributes["FilterRender"].Value)
                    {
                        case "Native":
                            SDLayoutHelper.SetProperty(xNode, "VisualizationMode", "Native");
                            break;
                        case "OnTop":
                            SDLayoutHelper.SetProperty(xNode, "VisualizationMode", "FixedPosition");
                            break;
                        case "Overlay":
                            SDLayoutHelper.SetProperty(xNode, "VisualizationMode", "OnDemand");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every layout detail element and promotes its first child to a child of the
        /// detail's former parent. The BaseTrn, DataProvider and BasedOnSDT attributes of the
        /// detail are carried over to that child as properties. Any further children of the detail
        /// are dropped along with it.
        /// </summary>
        private void ConvertLayoutDetailNodes(XmlDocument tmpDocument)
        {
            // The matches are collected into a list first, so that removing nodes does not alter
            // the node list while it is being walked.
            List<XmlNode> xNodesToRemove = new List<XmlNode>();
            var xNodes = tmpDocument.SelectNodes("//Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.LayoutDetailNode");
            foreach (XmlNode xLayoutDetails in xNodes)
            {
                xNodesToRemove.Add(xLayoutDetails);
            }

            foreach (XmlNode xLayoutDetails in xNodesToRemove)
            {
                XmlNode xStructure = xLayoutDetails.ParentNode;
                // The first child is read before the detail is removed. A detail with no children
                // simply disappears.
                XmlNode xLayout = xLayoutDetails.FirstChild;
                xStructure.RemoveChild(xLayoutDetails);
                if (xLayout != null)
                {
                    // We transfer properties from old detail node into new layout node
                    if (xLayoutDetails.Attributes["BaseTrn"] != null)
                    {
                        SDLayoutHelper.SetProperty(xLayout, "BaseTrn", xLayoutDetails.Attributes["BaseTrn"].Value);
                    }
                    if (xLayoutDetails.Attributes["DataProvider"] != null)
                    {
                        SDLayoutHelper.SetProperty(xLayout, "DataProvider", xLayoutDetails.Attributes["DataProvider"].Value);
                    }
                    if (xLayoutDetails.Attributes["BasedOnSDT"] != null)
                    {
                        SDLayoutHelper.SetProperty(xLayout, "BasedOnSDT", xLayoutDetails.Attributes["BasedOnSDT"].Value);
                    }
                    // The promoted layout is appended at the end of the parent's children, not at
                    // the position the detail node used to occupy.
                    xStructure.AppendChild(xLayout);
                }
            }
        }
        #endregion
    }
}

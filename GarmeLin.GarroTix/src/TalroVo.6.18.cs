/*
 * Rewrites pattern instance XML in place for import: actions, component sections and report
 * settings, each handled by its own public method. The actual node conversions are delegated to
 * inherited helpers such as ConvertPart, ConvertParts and the reference converters, called with
 * XPath expressions over the whole document. The methods here fix the order of those calls and do
 * the structural edits the helpers do not cover. Examples are wrapping component sections in a
 * formSection, naming web components and moving report settings onto the modes element.
 */
using Artech.Genexus.Common.Objects;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using GarmeLin.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Parts;
using GarmeLin.Common.Objects;
using Artech.Common.Helpers.Dependability;
using Artech.Common.Properties;
using GarmeLin.Common.MethodDispatcher;
using Artech.Common.Exceptions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Util;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Encoders;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework.Properties.Helpers;
using Artech.Common.Framework.Language;
using Artech.Common.Framework.Language.Visitor;
using Artech.Common.Framework.Language.Model;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either of the two casings matched, are dropped first, so
			// none of the conversions below ever sees them.
			this.RemoveXmlNode(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			// Every conversion below targets //actions/action or //actions/comboAction, so an
			// action anywhere in the document is affected, not only those under one parent.
			this.ConvertPart(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			this.ConvertPart(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			this.ConvertPart(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
			// The single-attribute conversion of parameter "name" runs before the paired
			// name/value conversion on the same nodes; the two calls are kept in this order.
			this.ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			this.ConvertParts(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			this.ConvertParts(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			// combo action
			this.ConvertPart(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			this.ConvertParts(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			this.ConvertAttributeToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			this.ConvertParts(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			this.ConvertParts(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Moves the nodes found by the path into a new form section, giving the web component sections a name.
		/// </summary>
		/// <param name="currentNode">Node that holds the sections to move.</param>
		/// <param name="path">XPath of the sections, relative to the node.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// createFormSection makes sure only one formSection is built per call, and only once
			// at least one node matches; with no matches newFormSection stays null and the final
			// loop has nothing to append.
			bool createFormSection = true;
			int countFormsToTopPosition = 0;
			int countFormSBottomPosition = 0;
			XmlNode newFormSection = null;
			IBaseCollection<XmlNode> nodeToAdd = new BaseCollection<XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (createFormSection)
				{
					// The section is attached to the parent of the first matched node; with the
					// relative path "componentSection" that parent is currentNode itself.
					newFormSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					createFormSection = false;
					node.ParentNode.AppendChild(newFormSection);
				}
				// Only WebComponent sections are named; other types are collected unchanged. Each
				// matched node is read for a type attribute, and WebComponent nodes also for
				// layout.
				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);
					if (node.Attributes["layout"].Value == "Top")
					{
						// The first Top component gets a bare name and later ones get a counter
						// suffix. For example, three Top components become WebComponentTop,
						// WebComponentTop1 and WebComponentTop2, and Bottom ones are counted
						// separately.
						node.Attributes["name"].Value = "WebComponentTop" + (countFormsToTopPosition > 0 ? countFormsToTopPosition.ToString() : "");
						countFormsToTopPosition++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (countFormSBottomPosition > 0 ? countFormSBottomPosition.ToString() : "");
						countFormSBottomPosition++;
					}
				}
				// Nodes are collected first and moved afterwards, because re-parenting them inside
				// the SelectNodes loop would change the set being iterated.
				nodeToAdd.Add(node);
			}
			// After the matches are removed, the collected nodes are appended to the new section
			// in the order they were selected.
			this.RemoveXmlNode(currentNode, path);
			foreach (XmlNode formSection in nodeToAdd)
			{
				newFormSection.AppendChild(formSection);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				switch (node.GetAttribute("align"))
				{
					// Only the "<default>" value is resolved: a Bottom layout becomes Center and
					// any other layout, including none, becomes Right. Explicit alignments are
					// left as they are.
					case "<default>":
						if (node.GetAttribute("layout") == "Bottom")
							node.SetAttribute("align", "Center");
						else
							node.SetAttribute("align", "Right");
						break;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Parameters and attribute domains are converted while the nodes still sit directly
			// under their original parents, before being wrapped in formSection.
			this.ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			this.ConvertParts(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			this.ConvertParts(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

			this.ConvertPart(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			this.ConvertAttributesToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

			// The align fix runs here, before componentSection nodes are moved into formSection
			// elements by the loops below.
			this.ConvertPart(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
			this.ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// Each selection and each tab gets its own formSection, built from its direct
			// componentSection children only.
			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			// Tabs are processed after selections, with the same relative path.
			foreach (XmlElement currentNode in instanceFile.SelectNodes("//tab"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(currentNode, "componentSection");
			}

			// For a strange reason, Genexus doesn't like when we have WebComponent brother node in this situation.
			// <formSection>
			//			<componentSection type="Attributes" />
			//			<componentSection type="WebComponent" />
			// </formSection>
			this.ConvertParts(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			// Both ConvertParts calls on formSection/componentSection match only after the
			// wrapping loops above; run earlier, they would find no nodes.
			this.ConvertParts(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report copies its paperType and orientation onto the modes element that shares
			// its parent, and merges its reportAttribute entries into the sibling attributes list.
			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute xAttr = node.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute xAttrOrientation = node.OwnerDocument.CreateAttribute("orientation");
				// modes is looked up again for each attribute, and the values are read from the
				// report element itself.
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(xAttr);
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(xAttrOrientation);
				node.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = node.Attributes["paperType"].Value;
				node.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = node.Attributes["orientation"].Value;

				// When the report lists any attributes, every existing attribute first gets
				// UseIn="WorkWithAndExport". This guarantees that UseIn exists before the matching
				// loop below writes to it.
				if (node.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode nodeAttr in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute xAttrUseIn = nodeAttr.OwnerDocument.CreateAttribute("UseIn");
						nodeAttr.Attributes.Append(xAttrUseIn);
						nodeAttr.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttr in node.SelectNodes("reportAttribute"))
				{
					bool existsAttribute = false;
					// One report attribute can match several existing attributes; each match is
					// set to "All".
					foreach (XmlNode xNodeToCompare in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes that carry a noSkip attribute are compared. The report
						// name passes through ConvertAttributeName and the existing name through
						// PatternReplaceByName with currentModel, so both sides are compared in
						// the same form.
						if (xNodeToCompare.Attributes["noSkip"] != null && this.ConvertAttributeName(reportAttr.Attributes["name"].Value) == xNodeToCompare.Attributes["attribute"].Value.PatternReplaceByName(currentModel))
						{
							xNodeToCompare.Attributes["UseIn"].Value = "All";
							existsAttribute = true;
						}
					}

					// A report attribute with no match is added as a new attribute element, so it
					// appears in the list only once per report entry.
					if (!existsAttribute)
					{
						XmlElement newNode = node.OwnerDocument.CreateElement("attribute");
						node.ParentNode.SelectSingleNode("attributes").AppendChild(newNode);
						XmlAttribute xAttrName;
						xAttrName = newNode.OwnerDocument.CreateAttribute("attribute");
						xAttrName.Value = reportAttr.Attributes["name"].Value;
						XmlAttribute xAttrDescription;
						xAttrDescription = newNode.OwnerDocument.CreateAttribute("description");
						xAttrDescription.Value = reportAttr.Attributes["description"].Value;
						XmlAttribute xAttrUseIn;
						xAttrUseIn = newNode.OwnerDocument.CreateAttribute("UseIn");
						// Attributes added here are marked "Report", unlike matched ones ("All")
						// and the unmatched originals ("WorkWithAndExport").
						xAttrUseIn.Value = "Report";
						newNode.Attributes.Append(xAttrUseIn);
						newNode.Attributes.Append(xAttrName);
						newNode.Attributes.Append(xAttrDescription);

						// The conversion runs only after the new element has its attributes and
						// has been attached to the attributes list.
						ConvertPart(newNode, "attribute", ObjClass.Attribute);

					}
				}

			}
		}
	}

}

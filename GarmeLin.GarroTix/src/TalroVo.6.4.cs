/*
 * Rewrites a pattern instance XML document in place, moving its actions, component sections and
 * report settings into a newer element and attribute layout. Each public conversion runs a fixed
 * series of helper calls (RemoveNodes, ConvertReferencesToGuid, RenameAttribute, RenameElement and
 * others) on XPath selections from the document root. The order of these calls matters, because
 * later steps select by the names that earlier renames produce. Component sections are first
 * grouped into new formSection containers and are only then renamed by their type. The report
 * conversion compares attribute names against currentModel.
 */
#region

using System;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WebForm.Actions;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Services;

#endregion

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{

		public void ConvertActions(XmlDocument instanceFile)
		{
			XmlElement root = instanceFile.DocumentElement;
			// Print and Excel actions, in either capitalization, are removed first so that none of
			// the later steps processes them.
			RemoveNodes(root, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertReferencesToGuid(root, "//actions/action", "gxobject", Guid.Empty);
			ConvertImagesToReference(root, "//actions/action", "image");
			ConvertReferencesToGuid(root, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(root, "//actions/action", "disabledImage");
			ConvertReferencesToGuid(root, "//actions/action", "disabledImage", ObjClass.Image);
			// Within a parameter path the steps run in a set order: references are converted while
			// the attribute is still called name, then it becomes value, then the element is
			// renamed. The parameters container is renamed last, because the child XPaths still go
			// through "parameters".
			ConvertAttributesInContextToReference(root, "//actions/action/parameters/parameter", "name");
			RenameAttribute(root, "//actions/action/parameters/parameter", "name", "value");
			RenameElement(root, "//actions/action/parameters/parameter", "argument");
			RenameElement(root, "//actions/action/parameters", "arguments");
			ConvertReferencesToGuid(root, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// The steps below select actionInCombo, so they depend on this rename. The gxobject
			// conversion above has to run before it, while the element is still called action.
			RenameElement(root, "//actions/comboAction/action", "actionInCombo");
			RenameAttribute(root, "//actions/action", "Layout", "layout");
			RenameAttribute(root, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertAttributesInContextToReference(root, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(root, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			RenameElement(root, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			RenameElement(root, "//actions/comboAction/actionInCombo/parameters", "arguments");
			RenameAttribute(root, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Gathers every node that path matches under currentNode into one new formSection element
		/// added to the parent of the first match, and names WebComponent nodes by their layout.
		/// For example, Top, Top, Bottom gives WebComponentTop, WebComponentTop1 and
		/// WebComponentBottom. If nothing matches, no container is made and nothing changes.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The container is created lazily, on the first match, so an empty selection leaves
			// the document untouched.
			bool createContainer = true;
			int contTop = 0;
			int contBottom = 0;
			XmlNode container = null;
			IBaseCollection<XmlNode> compNodes = new BaseCollection<XmlNode>();

			foreach (XmlNode compNode in currentNode.SelectNodes(path))
			{
				if (createContainer)
				{
					container = compNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", compNode.OwnerDocument.NamespaceURI);
					createContainer = false;
					compNode.ParentNode.AppendChild(container);
				}

				// Every matched node is expected to have a type attribute, and WebComponent nodes
				// a layout attribute. Any layout other than Top counts as Bottom.
				if (compNode.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute nameAttribute = compNode.OwnerDocument.CreateAttribute("name");
					compNode.Attributes.Append(nameAttribute);
					if (compNode.Attributes["layout"].Value == "Top")
					{
						compNode.Attributes["name"].Value = "WebComponentTop" + (contTop > 0 ? contTop.ToString() : "");
						contTop++;
					}
					else
					{
						compNode.Attributes["name"].Value = "WebComponentBottom" + (contBottom > 0 ? contBottom.ToString() : "");
						contBottom++;
					}
				}

				compNodes.Add(compNode);
			}

			// The collected references outlive this removal, so the loop below re-attaches the
			// same nodes under the container. The container is named formSection, so it is not
			// matched by the path and survives.
			RemoveNodes(currentNode, path);

			foreach (XmlNode compNode in compNodes)
			{
				container.AppendChild(compNode);
			}
		}

		/// <summary>
		/// Only elements whose align is exactly "&lt;default&gt;" change. A Bottom layout gets
		/// Center, and any other layout gets the value set in the else branch. Elements without
		/// align are skipped.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element.Attributes["align"] == null)
				{
					continue;
				}
				if (element.Attributes["align"].Value != "<default>")
				{
					continue;
				}
				if (element.Attributes["layout"].Value == "Bottom")
				{
					element.Attributes["align"].Value = "Center";
				}
				else
				{
					element.Attributes["align"].Value = "Rigth";
				}
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			XmlElement root = instanceFile.DocumentElement;
			ConvertAttributesInContextToReference(root, "//componentSection/parameters/parameter", "name");
			RenameAttribute(root, "//componentSection/parameters/parameter", "name", "value");
			RenameElement(root, "//componentSection/parameters/parameter", "argument");
			RenameElement(root, "//componentSection/parameters", "arguments");
			// Domain references become GUIDs before the attribute is renamed to basedOn, because
			// the conversion looks up the old name.
			ConvertReferencesToGuid(root, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			RenameAttribute(root, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertReferencesToGuid(root, "//componentSection", "gxobject", Guid.Empty);

			ConvertComponentSectionAlignProperty(root, "//componentSection");

			// Each selection and each tab gets its own formSection.
			foreach (XmlElement element in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}

			foreach (XmlElement element in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
			}

			// These renames only match componentSections inside formSection, so sections outside
			// any selection or tab keep their old element name.
			RenameElement(root, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameElement(root, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

		/// <summary>
		/// Copies paperType and orientation from each report onto its sibling modes element, which
		/// must exist. It then reconciles the report's reportAttribute entries with the sibling
		/// attributes list.
		/// </summary>
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			//Add paper type and orientation extra properties
			foreach (XmlElement reportNode in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = reportNode.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = reportNode.OwnerDocument.CreateAttribute("orientation");
				reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				reportNode.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportNode.Attributes["paperType"].Value;
				reportNode.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportNode.Attributes["orientation"].Value;

				// When the report lists any reportAttribute, every existing attribute is first
				// marked WorkWithAndExport. The loop below upgrades the ones that match to All.
				if (reportNode.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode attributeNode in reportNode.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useIn = attributeNode.OwnerDocument.CreateAttribute("UseIn");
						attributeNode.Attributes.Append(useIn);
						attributeNode.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in reportNode.SelectNodes("reportAttribute"))
				{
					bool found = false;
					foreach (XmlNode attributeNode in reportNode.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes that have noSkip can match, and they are compared by
						// their resolved names.
						if (attributeNode.Attributes["noSkip"] == null)
						{
							continue;
						}
						if (ResolveAttributeName(reportAttribute.Attributes["name"].Value) != ReportAttributeHelper.GetAttributeName(attributeNode.Attributes["attribute"].Value, currentModel))
						{
							continue;
						}
						// UseIn was added by the loop above, since that loop runs whenever
						// reportAttribute entries exist.
						attributeNode.Attributes["UseIn"].Value = "All";
						found = true;
					}
					// A report attribute with no match is appended as a new attribute marked
					// Report only. AddProperty then turns its attribute name into an Attribute
					// reference.
					if (!found)
					{
						XmlElement newAttribute = reportNode.OwnerDocument.CreateElement("attribute");
						reportNode.ParentNode.SelectSingleNode("attributes").AppendChild(newAttribute);
						XmlAttribute nom = newAttribute.OwnerDocument.CreateAttribute("attribute");
						nom.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute desc = newAttribute.OwnerDocument.CreateAttribute("description");
						desc.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useIn = newAttribute.OwnerDocument.CreateAttribute("UseIn");
						useIn.Value = "Report";
						newAttribute.Attributes.Append(useIn);
						newAttribute.Attributes.Append(nom);
						newAttribute.Attributes.Append(desc);
						AddProperty(newAttribute, "attribute", ObjClass.Attribute);
					}
				}
			}
		}
	}
}

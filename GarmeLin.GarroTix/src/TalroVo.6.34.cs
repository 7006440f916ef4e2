/*
 * Rewrites a pattern instance XML document in place during import, turning older action, component
 * section and report markup into a newer shape. ConvertActions and ConvertComponentSection each
 * run a fixed sequence of PatternImportHelper conversions over XPath selections. Later steps
 * select elements by names that earlier steps produced, so the order of calls matters. Component
 * sections under each selection and tab are moved into a new formSection child and then renamed by
 * type. ConvertReportAttributes copies report paper settings onto the sibling modes element and
 * merges report attributes into the sibling attributes list, tagging them with UseIn values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Common;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.UI;
using Artech.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Packages.Patterns.Custom.Properties;
using Artech.Common.Exceptions;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// For every matched node whose attribute value is non-empty, the value is replaced by the
		/// string form of CreateImage run against the current model. Any exception for a node,
		/// including a missing attribute, is swallowed, so that node keeps its old value and the
		/// loop moves on.
		/// </summary>
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode node = (XmlNode)enumerator.Current;

					try
					{
						if (!node.Attributes[attribute].Value.Equals(""))
						{
							node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).ToString();
						}
					}

					catch (Exception e) { }
				}

			}

			finally
			{
				// The enumerator is disposed in the finally block if it implements IDisposable, so
				// it is released even when the loop exits early.
				IDisposable disposable = enumerator as IDisposable;

				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either letter case, are removed first, so none of the
			// later conversions touch them.
			ConvertRemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

			//Convert Images
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			// The image names must first be replaced by CreateImage results on the line above;
			// only then are they converted as ObjClass.Image references.
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);

			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			ConvertParameterNameAttributtesToModules(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			// Parameters are renamed to argument while their parent is still called parameters,
			// because the XPath here depends on that name and the next line changes it.
			ConvertElementName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			ConvertElementName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			// The gxobject conversion on the line above still selects combo entries under their
			// old action name; every combo step below selects actionInCombo and so depends on this
			// rename.
			ConvertElementName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			ConvertParameterNameAttributtesToModules(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			ConvertElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			ConvertElementName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			ConvertAttributeName(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

		/// <summary>
		/// Matching nodes are moved under one new formSection, and WebComponent nodes are named in
		/// order by layout. For example, two Top components become WebComponentTop and
		/// WebComponentTop1. If nothing matches, no formSection is created and nothing is moved.
		/// </summary>
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{

			bool move = true;
			int countTop = 0;
			int countBottom = 0;

			XmlNode formSection = null;
			List<XmlNode> webComponentList = new List<XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (move)
				{
					// The formSection is created only for the first match. It is appended to that
					// node's parent, which for a relative path is currentNode.
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					move = false;
					node.ParentNode.AppendChild(formSection);
				}

				if (node.Attributes["type"].Value == "WebComponent")
				{
					XmlAttribute webCompleNameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(webCompleNameAttribute);

					// Any layout other than Top, including Bottom, is counted on the bottom
					// sequence.
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (countTop > 0 ? countTop.ToString() : "");
						countTop++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (countBottom > 0 ? countBottom.ToString() : "");
						countBottom++;
					}
				}

				webComponentList.Add(node);
			}

			// Nodes are collected during the loop and moved only afterwards, so the selection
			// being walked is not changed mid-iteration.
			ConvertRemoveNodes(currentNode, path);

			IEnumerator<XmlNode> enumerator = webComponentList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlNode node = enumerator.Current;
				formSection.AppendChild(node);
			}

			
		}
		/// <summary>
		/// Only nodes whose align is exactly &lt;default&gt; change: Bottom layout becomes Center
		/// and any other layout becomes Rigth. Nodes with no align attribute are skipped, and other
		/// align values are left unchanged.
		/// </summary>
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement node = (XmlElement)enumerator.Current;
					if (node.Attributes["align"] == null)
					{
						continue;
					}

					if (node.GetAttribute("align").Equals("<default>")) {
						if (node.GetAttribute("layout").Equals("Bottom"))
						{
							node.SetAttribute("align", "Center");
						}
						else
						{
							node.SetAttribute("align", "Rigth");
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			ConvertParameterNameAttributtesToModules(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			ConvertElementName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			ConvertElementName(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			ConvertAttributeName(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertReferencesToGuid(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// Align is resolved before the sections are moved, while they can still be reached by
			// the //componentSection selection.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
			}

			// These renames select only formSection children, so they must run after the moves
			// above. Section types other than the three listed keep the componentSection name.
			ConvertElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			ConvertElementName(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}

		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute paperType = node.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientation = node.OwnerDocument.CreateAttribute("orientation");
				// Requires a modes sibling and paperType and orientation attributes on the report,
				// because the values are copied directly from it.
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
				node.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
				node.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = node.Attributes["paperType"].Value;
				node.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = node.Attributes["orientation"].Value;

				// When the report lists any reportAttribute, every existing attribute is first
				// marked WorkWithAndExport. This also guarantees that UseIn exists before the
				// match below overwrites it.
				if (node.SelectNodes("reportAttribute").Count > 0) {
					foreach (XmlNode attributesReport in node.ParentNode.SelectNodes("attributes/attribute")) {
						XmlAttribute useIn = attributesReport.OwnerDocument.CreateAttribute("UseIn");
						attributesReport.Attributes.Append(useIn);
						attributesReport.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				
				foreach (XmlElement reportAttributes in node.SelectNodes("reportAttribute"))
				{
					bool exists = false;
					foreach (XmlNode attributesWorkWith in node.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip are compared. Each one whose converted
						// attribute equals the report attribute's converted name becomes All, so
						// several can match.
						if (attributesWorkWith.Attributes["noSkip"] == null)
						{
							continue;
						}

						if (ConvertGXAttToGUID(reportAttributes.Attributes["name"].Value) == ConvertGXAttToGUID(attributesWorkWith.Attributes["attribute"].Value, currentModel))
						{
							attributesWorkWith.Attributes["UseIn"].Value = "All";
							exists = true;
						}
					}
					// An unmatched report attribute is appended as a new attribute with UseIn
					// Report and its reference converted to a GUID. The new element has no noSkip,
					// so later report attributes never match it, and each duplicate name adds
					// another element.
					if (!exists)
					{
						XmlElement attribute = node.OwnerDocument.CreateElement("attribute");
						node.ParentNode.SelectSingleNode("attributes").AppendChild(attribute);
						XmlAttribute AttributeAtt = node.OwnerDocument.CreateAttribute("attribute");
						AttributeAtt.Value = reportAttributes.Attributes["name"].Value;
						XmlAttribute AttributeDesc = node.OwnerDocument.CreateAttribute("description");
						AttributeDesc.Value = reportAttributes.Attributes["description"].Value;
						XmlAttribute WorkWithAtt = node.OwnerDocument.CreateAttribute("UseIn");
						WorkWithAtt.Value = "Report";
						attribute.Attributes.Append(WorkWithAtt);
						attribute.Attributes.Append(AttributeAtt);
						attribute.Attributes.Append(AttributeDesc);
						ConvertReferencesToGuid(attribute, "attribute", ObjClass.Attribute);

					}
				}

			}

		}
	}
}

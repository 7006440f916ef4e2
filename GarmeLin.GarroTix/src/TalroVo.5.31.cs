/*
 * Rewrites an XML pattern instance document in place, covering component sections, report
 * attributes and actions. ConvertComponentSection runs a fixed sequence of helper calls. It then
 * gathers each selection's and tab's componentSection children into one new formSection, naming
 * web components by layout, and finally renames the moved sections by type.
 * ConvertReportAttributes copies report settings onto the sibling modes element and merges each
 * reportAttribute into the sibling attributes list, tagging entries with a UseIn value.
 * ConvertActions drops actions named Print, print, Excel or excel and renames parameters and combo
 * actions. Most steps depend on order, because later XPath expressions name the elements and
 * attributes that earlier steps produce.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Groups the nodes that path selects under currentNode into one new formSection, appended
		/// to the parent of the first match; when nothing matches, no formSection is created and
		/// nothing moves. Every match needs a type attribute, and web components also need a layout
		/// attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool isFirstSection = true;
			int top = 0;
			int bottom = 0;
			XmlNode formSection = null;
			// Matches are collected first so they can be detached with RemoveNodes and then
			// appended to formSection in their original document order.
			BaseCollection<XmlNode> componentSectionStarters = new BaseCollection<XmlNode>();

			foreach (XmlNode componentSectionStarter in currentNode.SelectNodes(path))
			{
				if (isFirstSection)
				{
					formSection = componentSectionStarter.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", componentSectionStarter.OwnerDocument.NamespaceURI);
					isFirstSection = false;
					componentSectionStarter.ParentNode.AppendChild(formSection);
				}
				// Web components are numbered separately per layout: two Top and one Bottom become
				// WebComponentTop, WebComponentTop1 and WebComponentBottom. Any layout other than
				// Top is counted as Bottom.
				if (componentSectionStarter.Attributes["type"].Value == "WebComponent")
				{
					// Appending a fresh name attribute replaces any existing attribute of that
					// name, so the generated name always wins.
					XmlAttribute currentAttribute = componentSectionStarter.OwnerDocument.CreateAttribute("name");
					componentSectionStarter.Attributes.Append(currentAttribute);
					if (componentSectionStarter.Attributes["layout"].Value == "Top")
					{
						componentSectionStarter.Attributes["name"].Value = "WebComponentTop" + (top > 0 ? top.ToString() : "");
						top++;
					}
					else
					{
						componentSectionStarter.Attributes["name"].Value = "WebComponentBottom" + (bottom > 0 ? bottom.ToString() : "");

						bottom++;
					}
				}
				componentSectionStarters.Add(componentSectionStarter);
			}
			RemoveNodes(currentNode, path);

			foreach (XmlNode componentSectionStarter in componentSectionStarters)
			{
				formSection.AppendChild(componentSectionStarter);
			}
		}

		/// <summary>
		/// Only align values equal to &lt;default&gt; are rewritten, chosen by layout; a node
		/// without align is skipped and any other value is kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
			foreach(XmlElement componentSectionNode in documentElement.SelectNodes(xpath))
			{
				if (componentSectionNode.Attributes["align"] == null)
				{
					continue;
				}
				if (componentSectionNode.Attributes["align"].Value == "<default>")
				{
					if (componentSectionNode.Attributes["layout"].Value == "Bottom")
					{
						componentSectionNode.Attributes["align"].Value = "Center";
					}
					else
					{
						componentSectionNode.Attributes["align"].Value = "Rigth";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			// Each parameter's name is converted before it is renamed to value, and parameter
			// elements are renamed before their parameters parent, since every later path still
			// names the old element or attribute.
			ConvertAttributeToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			// The domain reference is converted while the attribute still has that name, then
			// renamed to basedOn.
			ConvertToReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);

			RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			ConvertToReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			// Align is converted while the nodes are still named componentSection; the renames at
			// the end change that name.
			ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

			// componentSection elements that are not direct children of a selection or tab are not
			// grouped and keep their name.
			foreach (XmlElement selectionNode in instanceFile.SelectNodes("//selection"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(selectionNode, "componentSection");
			}
			foreach (XmlElement tabNode in instanceFile.SelectNodes("//tab"))
			{
				CreateAttributeInFormAndWebComponentInFormFromPath(tabNode, "componentSection");
			}

			// Only sections now inside a formSection are renamed, by type; sections with any other
			// type keep the componentSection name.
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			RenameNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
		/// <summary>
		/// For each report, the parent element must hold a modes child and the report must carry
		/// paperType and orientation, which are copied onto modes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			foreach (XmlElement reportNode in instanceFile.DocumentElement.SelectNodes("//report"))
			{

				XmlAttribute paperTypeReportAttribute = reportNode.OwnerDocument.CreateAttribute("paperType");
				XmlAttribute orientationReportAttribute = reportNode.OwnerDocument.CreateAttribute("orientation");
				reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(paperTypeReportAttribute);
				reportNode.ParentNode.SelectSingleNode("modes").Attributes.Append(orientationReportAttribute);
				reportNode.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = reportNode.Attributes["paperType"].Value;
				reportNode.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = reportNode.Attributes["orientation"].Value;

				// When the report lists any reportAttribute, every existing attribute entry first
				// gets UseIn set to WorkWithAndExport; the match loop below relies on UseIn
				// already being present on those entries.
				if (reportNode.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode reportAtt in reportNode.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute useInWAEAttribute = reportAtt.OwnerDocument.CreateAttribute("UseIn");
						reportAtt.Attributes.Append(useInWAEAttribute);
						reportAtt.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}

				foreach (XmlElement reportAttribute in reportNode.SelectNodes("reportAttribute"))
				{
					bool existAttributeInAttributes = false;
					foreach (XmlNode attributeTag in reportNode.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only entries carrying noSkip are compared; a match on the name resolved
						// against currentModel upgrades UseIn to All.
						if (attributeTag.Attributes["noSkip"] == null)
						{
							continue;
						}
						if (GetAttributeName(reportAttribute.Attributes["name"].Value) == GetReferenceName(attributeTag.Attributes["attribute"].Value, currentModel))
						{
							attributeTag.Attributes["UseIn"].Value = "All";

							existAttributeInAttributes = true;
						}
					}

					// An unmatched report attribute is appended as a new entry: reportAttribute X
					// yields an attribute entry for X with its description and UseIn set to
					// Report, and that entry is then passed to ConvertToReference.
					if (!existAttributeInAttributes)
					{
						XmlElement attributeElement = reportNode.OwnerDocument.CreateElement("attribute");
						reportNode.ParentNode.SelectSingleNode("attributes").AppendChild(attributeElement);
						XmlAttribute attributeAttribute = attributeElement.OwnerDocument.CreateAttribute("attribute");
						attributeAttribute.Value = reportAttribute.Attributes["name"].Value;
						XmlAttribute descriptionAttribute = attributeElement.OwnerDocument.CreateAttribute("description");
						descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;
						XmlAttribute useInAttribute = attributeElement.OwnerDocument.CreateAttribute("UseIn");
						useInAttribute.Value = "Report";
						attributeElement.Attributes.Append(useInAttribute);
						attributeElement.Attributes.Append(attributeAttribute);
						attributeElement.Attributes.Append(descriptionAttribute);
						ConvertToReference(attributeElement, "attribute", ObjClass.Attribute);
					}

				}
			}
		}
		#region SectionNode
		/// <summary>
		/// Print and Excel actions are removed first so the conversions below never touch them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
            XmlElement ni = instanceFile.DocumentElement;

            RemoveNodes(ni, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertToReference(ni, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(ni, "//actions/action", "image");
            ConvertToReference(ni, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(ni, "//actions/action", "disabledImage");
			ConvertToReference(ni, "//actions/action", "disabledImage", ObjClass.Image);
            ConvertAttributeToReference(ni, "//actions/action/parameters/parameter", "name");
            RenameAttribute(ni, "//actions/action/parameters/parameter", "name", "value");
            RenameNode(ni, "//actions/action/parameters/parameter", "argument");
            RenameNode(ni, "//actions/action/parameters", "arguments");
            // Combo actions are converted while still named action, then renamed to actionInCombo,
            // which the remaining combo paths select. The //actions/action paths reach only direct
            // children of actions, so combo entries need their own calls.
            ConvertToReference(ni, "//actions/comboAction/action", "gxobject", Guid.Empty);
			RenameNode(ni, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(ni, "//actions/action", "Layout", "layout");
            RenameAttribute(ni, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertAttributeToReference(ni, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(ni, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameNode(ni, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameNode(ni, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(ni, "//actions/comboAction", "Layout", "layout");
        }
        #endregion
    }

}

/*
 * Rewrites an XML pattern instance document in place, converting actions, component sections and
 * reports into a newer element and attribute layout. Most steps are helper calls that each take a
 * root node, an XPath and names. Their order matters because later paths use names given by
 * earlier renames. ConvertComponentSection sets defaults and align values, then groups each
 * selection's and each tab's component sections under a new formSection and renames them by type.
 * ConvertReportAttributes copies paper settings onto the sibling modes element and merges
 * reportAttribute entries into the sibling attributes list.
 */
using System;
using System.Linq;
using System.Xml;


using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using GarmeLin.SELDAZO.Manager;
using GarmeLin.SELDAZO.ImportExportHelpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Packages.Patterns.CodeGenerator;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.Common.Collections;
using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns.Common;
using System.Runtime.CompilerServices;


namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
public  void ConvertActions(XmlDocument instanceFile)
{
	// Print and Excel actions, with either case of the first letter, are dropped first, so none of
	// the later steps touch them.
	RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
	ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
	ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
	RemoveAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
	RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
	RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
	RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
	// The gxobject default is applied while combo entries are still named action; after the next
	// rename this path no longer matches them.
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
	RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
	RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
	RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
	// These argument conversions for combo entries must follow the actionInCombo rename, since
	// their paths use the new name.
	RemoveAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
	RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
	RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
	RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
	RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
}
		[MethodImpl(MethodImplOptions.NoInlining)]
public  void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
{
	// The formSection is created lazily, only when the path matches at least one node; with no
	// matches it stays null and the second loop has nothing to append.
	bool firstOccurrence = true;
	int topOccurrence = 0;
	int bottomOccurrence = 0;
	XmlNode formSection = null;
	BaseCollection<XmlNode> newFormList = new BaseCollection<XmlNode>();
	foreach (XmlNode child in currentNode.SelectNodes(path))
	{
		if (firstOccurrence)
		{
			formSection = child.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", child.OwnerDocument.NamespaceURI);
			firstOccurrence = false;
			// The new section goes under the parent of the first match, after that parent's
			// existing children.
			child.ParentNode.AppendChild(formSection);
		}
		// Each matched node must carry a type attribute, and web components also a layout
		// attribute; if one is missing, SelectSingleNode returns null and reading Value throws.
		if (String.Compare(child.SelectSingleNode("@type").Value, "WebComponent") == 0)
		{
			XmlAttribute nameAttribute = child.OwnerDocument.CreateAttribute("name");
			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so a
			// prior name is discarded.
			child.Attributes.Append(nameAttribute);
			if (String.Compare(child.SelectSingleNode("@layout").Value, "Top") == 0)
			{
				// The first Top component gets WebComponentTop, the second WebComponentTop1 and
				// the third WebComponentTop2. Any layout other than Top is counted as bottom.
				child.SelectSingleNode("@name").Value = "WebComponentTop" + (topOccurrence > 0 ? topOccurrence.ToString() : "");
				topOccurrence++;
			}
			else
			{
				child.SelectSingleNode("@name").Value = "WebComponentBottom" + (bottomOccurrence > 0 ? bottomOccurrence.ToString() : "");
				bottomOccurrence++;
			}
		}
		// The nodes are collected first so they can be reattached after RemoveNodes detaches them
		// by the same path.
		newFormList.Add(child);
	}
	RemoveNodes(currentNode, path);
	foreach (XmlNode child in newFormList)
	{
		formSection.AppendChild(child);
	}
}
		[MethodImpl(MethodImplOptions.NoInlining)]
public  void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
{
	foreach (XmlElement infoElement in documentElement.SelectNodes(xpath))
	{
		if (infoElement.SelectSingleNode("@align") != null)
		{
			// Only an align of "<default>" is replaced. A Bottom layout gives Center, and any
			// other layout, Top included, gives the other value.
			if (String.Compare(infoElement.SelectSingleNode("@align").Value, "<default>") == 0)
			{
				if (String.Compare(infoElement.SelectSingleNode("@layout").Value, "Bottom") == 0)
				{
					infoElement.SelectSingleNode("@align").Value = "Center";
				}
				else
				{
					infoElement.SelectSingleNode("@align").Value = "Rigth";
				}
			}
		}
	}
}
		[MethodImpl(MethodImplOptions.NoInlining)]
public  void ConvertComponentSection(XmlDocument instanceFile)
{
	RemoveAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
	RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
	RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
	RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
	// The domain default is set before the attribute is renamed to basedOn, while the name still
	// matches.
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
	RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
	SetAttributeValueWithDefault(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
	// Align conversion runs before the renames below, which would stop these elements from
	// matching //componentSection.
	ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");
	// Each selection and tab gets its own formSection, holding only its direct componentSection
	// children.
	foreach (XmlElement componentSection in instanceFile.SelectNodes("//selection"))
	{
		CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
	}
	foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab"))
	{
		CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
	}
	// Types other than WebComponent, Attributes and FreeStyleGrid keep the componentSection name.
	RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
	RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
}
		[MethodImpl(MethodImplOptions.NoInlining)]
public  void ConvertReportAttributes(XmlDocument instanceFile)
{
	// Each report's parent must have a modes child, and the report must carry paperType and
	// orientation.
	foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
	{
		XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
		XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
		report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
		report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
		report.ParentNode.SelectSingleNode("modes/@paperType").Value = report.SelectSingleNode("@paperType").Value;
		report.ParentNode.SelectSingleNode("modes/@orientation").Value = report.SelectSingleNode("@orientation").Value;
		// When the report lists attributes, every attribute in the sibling list first gets UseIn
		// WorkWithAndExport.
		if (report.SelectNodes("reportAttribute").Count > 0)
		{
			foreach (XmlNode atts in report.ParentNode.SelectNodes("attributes/attribute"))
			{
				XmlAttribute useIn = atts.OwnerDocument.CreateAttribute("UseIn");
				atts.Attributes.Append(useIn);
				atts.SelectSingleNode("@UseIn").Value = "WorkWithAndExport" ;
			}
		}
		foreach (XmlElement attribute in report.SelectNodes("reportAttribute"))
		{
			bool exists = false;
			foreach (XmlNode atts in report.ParentNode.SelectNodes("attributes/attribute"))
			{
				// Only attributes with noSkip are compared. A match upgrades UseIn to All; that
				// attribute was already set above in this same case.
				if (atts.SelectSingleNode("@noSkip") != null)
				{
					if (GetReportAttributeName(attribute.SelectSingleNode("@name").Value) == CommonStringUtil.GetAttributeName(atts.SelectSingleNode("@attribute").Value, currentModel))
					{
						atts.SelectSingleNode("@UseIn").Value = "All";
						exists = true;
					}
				}
			}
			// An unmatched report attribute is appended as a new entry marked UseIn Report, with
			// its name and description copied over.
			if (!exists)
			{
				XmlElement att = report.OwnerDocument.CreateElement("attribute");
				report.ParentNode.SelectSingleNode("attributes").AppendChild(att);
				XmlAttribute name = att.OwnerDocument.CreateAttribute("attribute");

				name.Value = attribute.SelectSingleNode("@name").Value ;
				XmlAttribute description = att.OwnerDocument.CreateAttribute("description");

				description.Value = attribute.SelectSingleNode("@description").Value;
				XmlAttribute useIn = att.OwnerDocument.CreateAttribute("UseIn");
				useIn.Value = "Report";
				att.Attributes.Append(useIn);
				att.Attributes.Append(name);
				att.Attributes.Append(description);

				// The default is applied to the new element's attribute value, after all three
				// attributes are in place.
				SetAttributeValueWithDefault(att, "attribute", ObjClass.Attribute);
			}
		}
	}
}

    }
}

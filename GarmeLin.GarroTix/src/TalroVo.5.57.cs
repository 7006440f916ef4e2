/*
 * Rewrites pattern instance XML in place: each public method takes an instance document or node
 * and converts part of it, such as links, parameters, attributes, variables, order entries,
 * filters and the Print and Excel standard actions. Most steps hand XPath selections to the
 * renaming and reference helpers inherited from PatternImportHelper. Within a method the steps run
 * in a fixed order, because later selections depend on element and attribute names that earlier
 * steps still need or have already changed. PostConversionConvertLink also reads currentModel and
 * can log warnings and redirect links.
 */
using System;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Serialization;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.InstanceImporter;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.TypeEditors.Tables;
using LanviRa.Utils.Xml.File;
using LanviRa.Utils.Xml.InstanceProcessing;
using LanviRa.Utils;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts.WWForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.BL.Framework;
using LanviRa.Resources;
using Artech.Udm.Framework.Core.Instance;
using Jalnora.SELDAZO.Common.RefactorHelpers;
using Artech.Architecture.Common.Services;
using System.Linq;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils.Xml.File.Transformations;


namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Turns Print and Excel entries under actions/action into Report and Export attributes on
		/// a modes child. Every action must carry a name attribute, since its value is read without
		/// a null check.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
	XmlNode modesNode;
	bool hasPrint, hasExcel;
	string printCondition, excelCondition;

	modesNode = (isTabular) ? objectNode.SelectSingleNode("modes"): objectNode.SelectSingleNode("modes");

	// A new modes element is appended as the last child of objectNode, so AddStandardMode always
	// has a node to write on.
	if (modesNode == null)
	{
		modesNode = objectNode.OwnerDocument.CreateElement("modes");
		objectNode.AppendChild(modesNode);
	}

	// The flags and conditions start cleared, so a missing action gives Report or Export the value
	// False and no condition attribute.
	hasExcel = hasPrint = false;
	printCondition = excelCondition = string.Empty;

	// When several actions share a name, each one sets the flag and the last one with a condition
	// supplies it; a later action without a condition keeps the earlier value.
	foreach (XmlNode standardActionNode in objectNode.SelectNodes("actions/action"))
	{
		if (standardActionNode.Attributes["name"].Value == "Excel")
		{
			hasExcel = true;
			if (standardActionNode.Attributes["condition"] != null)
				excelCondition = standardActionNode.Attributes["condition"].Value;
		}

		if (standardActionNode.Attributes["name"].Value == "Print")
		{
			hasPrint = true;
			if (standardActionNode.Attributes["condition"] != null)
				printCondition = standardActionNode.Attributes["condition"].Value;
		}
	}

	AddStandardMode(modesNode, "Report", hasPrint, printCondition);
	AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
		}
		
		/// <summary>
		/// Writes the mode attribute as &lt;default&gt; when the mode is present and False when it
		/// is not, plus a mode+Condition attribute when a condition is given; for example Export
		/// with hasMode false and condition X gives Export=False and ExportCondition=X.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
	XmlAttribute modeAttribute, conditionAttribute;
	modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
	if (hasMode)
		modeAttribute.Value = "<default>";
	else
		modeAttribute.Value = "False";
	// XmlAttributeCollection.Append replaces an existing attribute of the same name, so a second
	// call for one mode leaves a single attribute holding the newer value.
	modesNode.Attributes.Append(modeAttribute);

	// An empty condition adds nothing, so an unconditional Print yields Report=<default> with no
	// ReportCondition.
	if (condition != string.Empty)
	{
		conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
		conditionAttribute.Value = condition;
		modesNode.Attributes.Append(conditionAttribute);
	}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertLink(XmlDocument instanceFile)
		{
	// The name attribute goes through RemoveAmpersand first, while it is still called name, and is
	// renamed to value afterwards.
	RemoveAmpersand(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
	RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
	// The parameter elements are renamed before their parameters parent, because the parameter
	// path goes through link/parameters and would match nothing after that rename.
	RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
	RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}
		
		/// <summary>
		/// For an unknown web panel this logs a warning, records an instance error on the link's
		/// great-grandparent node and points the link at _dummyWebPanelObject.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
	string warning;
	foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
	{
		if (currentModel.GetItem(ObjClass.WebPanel, new QualifiedName("H" + GetObjectName(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
		{
			warning = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
			LogWarning(warning);
			LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, warning);
			// Overwriting the attribute first means the RenameElementsReferringObject call below,
			// which runs for every link, receives the dummy object's name instead of the unknown
			// one.
			linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
		}

		RenameElementsReferringObject(linkElement, "webpanel", ObjClass.WebPanel);
	}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
	// Selection, view and tab parameters get the same three steps; the reference step reads
	// basedOn, so it must follow the rename of domain to basedOn.
	RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
	RemoveAmpersand(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
	RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
	RemoveAmpersand(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
	RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
	RemoveAmpersand(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
	XmlAttribute onLoadAttribute;

	RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
	// Only attribute elements whose name starts with & are passed with variable; the loop below
	// then strips that leading &, so &Code becomes Code.
	RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

	foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
	{
		if (variableNode.Attributes["name"].Value.StartsWith("&"))
			variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);

		// Variables with no value attribute or an empty one are skipped; otherwise the value is
		// copied into a new onLoadValue attribute and value itself stays in place.
		if (variableNode.Attributes["value"] == null)
			continue;

		if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
			continue;

		onLoadAttribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
		onLoadAttribute.Value = variableNode.Attributes["value"].Value;
		variableNode.Attributes.Append(onLoadAttribute);
	}
	
	// Renaming name to attribute comes after the loop, because the loop still reads name on the
	// variable elements.
	RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

	FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
	// The first two steps select orderAttribute by element name, so renaming those elements under
	// order to attribute has to come last.
	RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
	RenameElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertFilters(XmlDocument instanceFile)
		{
	XmlAttribute readOnlyAttribute;
	// Each filterAttribute needs saveState, name and Enable attributes, since all three are read
	// without null checks.
	foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
	{
		if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
			filterAttributeNode.Attributes["saveState"].Value = "True";

		if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
			filterAttributeNode.Attributes["saveState"].Value = "True";

		filterAttributeNode.Attributes["name"].Value = GetObjectName(filterAttributeNode.Attributes["name"].Value);

		// Enable is compared after ToLower, so both False and FALSE add readOnly=True; any other
		// value adds nothing.
		if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
		{
			readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
			readOnlyAttribute.Value = "True";
			filterAttributeNode.Attributes.Append(readOnlyAttribute);
		}

		ConvertFilterControlInfo(filterAttributeNode);
	}
	
	// FixVariableBasedOnProperty runs before filterAttributes is renamed to attributes, because
	// its path goes through filter/filterAttributes.
	RenameAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
	RenameElementsReferringObject(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
	FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
	RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}
		
		/// <summary>
		/// Works only on the first controlInfo child and returns at once when there is none;
		/// itemValues is renamed itemValue, and then itemValue and itemDescription are passed on as
		/// Attribute references.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 		
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
	XmlElement controlInfo;

	if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
		return;

	controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

	RenameAttribute(controlInfo, "itemValues", "itemValue");
	RenameElementsReferringObject(controlInfo, "itemValue", ObjClass.Attribute);
	RenameElementsReferringObject(controlInfo, "itemDescription", ObjClass.Attribute);
		}		
	}
}

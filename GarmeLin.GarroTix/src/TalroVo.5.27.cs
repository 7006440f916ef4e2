/*
 * Rewrites an imported pattern instance's XML in place, turning older-style markup into the shape
 * the rest of the import expects. Each public method covers one part of the tree: Print/Excel
 * actions become attributes on a modes element, and link parameters, selection/view/tab
 * parameters, attributes and variables, order attributes and filters are renamed and reshaped.
 * Most of the work goes through inherited PatternImportHelper helpers, called in a set order
 * within each method so that later XPath queries still match. PostConversionConvertLink also uses
 * the inherited currentModel and _dummyWebPanelObject to check that each linked web panel exists
 * in the model.
 */
using System;
using System.Linq;
using Artech.Common.Helpers.Structure;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.Wizard;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Strategies;
using Artech.Common.Helpers.Strategies;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Output;


namespace GarmeLin.GarroTix
{
	using Artech.Architecture.Common.Header;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Package;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Types;
	using Artech.Architecture.Common.Validations;
	using Artech.Architecture.Language.Parser;
	using Artech.Common;
	using Artech.Common.Caching;
	using Artech.Common.Caching.Services;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework.Instance;
	using Artech.Common.Framework.Selection;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.IO;
	using Artech.Common.Helpers.Reflection;
	using Artech.Common.Helpers.Security;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Helpers.Version;
	using Artech.Common.Properties;
	using Artech.Common.Services;
	using Artech.Common.Services.Errors;
	using Artech.Common.UI;
	using Artech.Common.UI.Images;
	using Artech.Common.Util;
	using Artech.Core.VersionControl;
	using Artech.Core.VersionControl.Commands;
	using Artech.Enterprise.Common;
	using Artech.Gam.Common;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CallableObjects;
	using Artech.Genexus.Common.Common;
	using Artech.Genexus.Common.Expressions;
	using Artech.Genexus.Common.Layout;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Outdated;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.Attributes;
	using Artech.Genexus.Common.Parts.CSharp;
	using Artech.Genexus.Common.Parts.DataSelector;
	using Artech.Genexus.Common.Parts.Visual;
	using Artech.Genexus.Common.Parts.Wizard;
	using Artech.Genexus.Common.Properties;
	using Artech.Genexus.Common.Rules;
	using Artech.Genexus.Common.Rules.Dynamic;
	using Artech.Genexus.Common.Services;
	using Artech.Genexus.Common.Strategies;
	using Artech.Genexus.Common.Types;
	using Artech.Genexus.Common.Visitors;
	using Artech.Packages.Patterns.Custom;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Holds no fields of its own; every method edits the XmlDocument or XmlNode it is given.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Replaces the standard Print and Excel actions with Report and Export attributes on a
		/// modes child, which is created if missing. isTabular is not read here.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool hasExportMode;
			bool hasReportMode;
			string exportCondition;
			string reportCondition;
			// The modes element is reused if present, so running this twice appends the attributes
			// again to the same element.
			modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}
			hasExportMode = false;
			hasReportMode = false;
			reportCondition = string.Empty;
			exportCondition = string.Empty;
			// Every action must have a name attribute, since its Value is read without a null
			// check. If the same action name appears more than once, the last one that has a
			// condition sets the condition.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.EqualsIgnoreCase("Excel"))
				{
					hasExportMode = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				if (actionNode.Attributes["name"].Value.EqualsIgnoreCase("Print"))
				{
					hasReportMode = true;
					if (actionNode.Attributes["condition"] == null)
					{
						// A Print action without a condition still turns the Report mode on but
						// leaves any earlier condition unchanged.
						continue;
					}
					reportCondition = actionNode.Attributes["condition"].Value;
				}
			}
			// Always writes both modes. For example, a Print action with condition "X" and no
			// Excel action gives Report="<default>" ReportCondition="X" Export="False".
			AddStandardMode(modesNode, "Report", hasReportMode, reportCondition);
			AddStandardMode(modesNode, "Export", hasExportMode, exportCondition);
		}
		/// <summary>
		/// Adds a mode attribute set to "&lt;default&gt;" when the mode is present, otherwise
		/// "False". A condition attribute named mode plus "Condition" is added only for a non-empty
		/// condition.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute standardModeAttribute;
			XmlAttribute standardModeConditionAttribute;
			standardModeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (!hasMode)
			{
				standardModeAttribute.Value = "False";
			}
			else
			{
				standardModeAttribute.Value = "<default>";
			}
			modesNode.Attributes.Append(standardModeAttribute);
			if (condition != string.Empty)
			{
				standardModeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				standardModeConditionAttribute.Value = condition;
				modesNode.Attributes.Append(standardModeConditionAttribute);
			}
		}
		/// <summary>
		/// Reshapes link parameters by removing wrapper elements keyed by name, renaming name to
		/// value, and converting parameter and then parameters to their older forms. The
		/// parameter-level calls come first because their XPath goes through the parameters
		/// elements.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			this.RemoveXmlledWrapperElements(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			this.RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			this.ConvertXmledElementsToOldFormat(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			this.ConvertXmledElementsToOldFormat(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}
		/// <summary>
		/// Runs after conversion. For each link, it looks up a WebPanel whose name is "H" plus
		/// GetMethodName of the webpanel attribute, and that attribute must exist.
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement nodeLinks in instanceFile.SelectNodes("//link"))
			{
				string s;
				KBObject kbModel = KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + GetMethodName(nodeLinks.Attributes["webpanel"].Value.ToString())));
				if (kbModel == null)
				{
					s = "Link to web panel " + nodeLinks.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(s);
					// The error is logged against the node three levels above the link element.
					LogInstanceError(nodeLinks.ParentNode.ParentNode.ParentNode, s);
					// A missing target is redirected to the name of _dummyWebPanelObject before
					// ConvertSingleAttribute processes the webpanel attribute.
					nodeLinks.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertSingleAttribute(nodeLinks, "webpanel", ObjClass.WebPanel);
			}
		}
		/// <summary>
		/// Runs the same three steps for selection, view and tab parameters. domain is renamed to
		/// basedOn first, so the Domain conversion finds the renamed property, and then wrappers
		/// keyed by name are removed.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			this.RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			this.ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RemoveXmlledWrapperElements(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			this.RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			this.ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RemoveXmlledWrapperElements(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			this.RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			this.ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RemoveXmlledWrapperElements(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}
		/// <summary>
		/// The steps here depend on each other in order. Domain references are converted, then
		/// attributes whose name starts with "&amp;" are converted to variable form, and the loop
		/// below works on variable elements under attributes.
		/// </summary>
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			XmlAttribute onLoadValue;
			RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			ConvertXmledElementsToOldFormat(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Drops one leading ampersand, so "&CustomerId" becomes "CustomerId".
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// onLoadValue is copied from value only when value exists and is not blank or
				// whitespace. A value of " " adds nothing.
				if (variableNode.Attributes["value"] == null)
				{
					continue;
				}
				if (string.IsNullOrWhiteSpace(variableNode.Attributes["value"].Value))
				{
					continue;
				}
				onLoadValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValue.Value = variableNode.Attributes["value"].Value;
				variableNode.Attributes.Append(onLoadValue);
			}
			// name becomes attribute and is resolved as an Attribute reference only after
			// variables have been handled, and FixVariableBasedOnProperty then reads the
			// variables' name and basedOn.
			RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}
		/// <summary>
		/// Renames name to attribute, resolves it as an Attribute reference, then converts
		/// orderAttribute elements under order to the older attribute form.
		/// </summary>
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			this.ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			ConvertXmledElementsToOldFormat(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute controlReadonlyNode;
			// Each filterAttribute must carry saveState, name and Enable attributes, since their
			// values are read without null checks.
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// A saveState of "<default>" is made explicit as "True".
				if (filterAttributeNode.Attributes["saveState"].Value.EqualsIgnoreCase("<default>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value.EqualsIgnoreCase("<defautl>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				// The name is replaced by GetMethodName of itself before
				// FixVariableBasedOnProperty reads it below.
				filterAttributeNode.Attributes["name"].Value = GetMethodName(filterAttributeNode.Attributes["name"].Value);
				// An Enable value of "false", in any casing, adds readOnly="True". The Enable
				// attribute itself is left as it is.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower().EqualsIgnoreCase("false"))
				{
					controlReadonlyNode = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					controlReadonlyNode.Value = "True";
					filterAttributeNode.Attributes.Append(controlReadonlyNode);
				}
				this.ConvertFilterControlInfo(filterAttributeNode);
			}
			this.RenamePropertiesInsideXmlledElements(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			this.ConvertSingleAttributeInsideXmlledElements(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// The filterAttributes container is converted last, after all per-filter edits that
			// select through its path.
			ConvertXmledElementsToOldFormat(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}
		/// <summary>
		/// Only the first controlInfo child is processed. itemValues is renamed to itemValue before
		/// both itemValue and itemDescription are resolved as Attribute references.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlElement;
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameProperty(controlElement, "itemValues", "itemValue");
				this.ConvertSingleAttribute(controlElement, "itemValue", ObjClass.Attribute);
				ConvertSingleAttribute(controlElement, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}

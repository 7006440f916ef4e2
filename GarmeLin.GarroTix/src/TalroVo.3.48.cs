/*
 * Converts pattern instance XML from an older layout to a newer one by editing the passed
 * XmlDocument or node in place. Each Convert method handles one section: standard Print and Excel
 * actions, links, selection, view and tab parameters, attributes and variables, order attributes,
 * and filters. Most of them chain inherited helpers that rename, remove, recover or add XML
 * attributes on the nodes an XPath matches, and in each Remove and Recover pair the Remove call
 * runs first. PostConversionConvertLink checks each link target against the current model and is
 * called apart from ConvertLink.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.TypeDescriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using GarmeLin.K2B.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using System.Xml;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Types;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Scans actions/action for entries named "Excel" and "Print" and records whether each
		/// appears and its condition attribute, then writes Export and Report attributes onto a
		/// modes child. When several actions share a name, the last condition found is kept, and a
		/// match without a condition keeps the earlier one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool isReportEnabled = false;
			bool isExportEnabled = false;
			string reportCondition =  String.Empty;
			string exportCondition = String.Empty;
			modesNode = XmlUtil.GetNode(objectNode, "modes");
			if (modesNode == null)
			{
				// An element can only be created through the owning document, so a missing modes
				// node is built there and appended as the object's last child.
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}
			foreach(XmlNode node in objectNode.SelectNodes("actions/action"))
			{
				if (node.Attributes["name"].InnerText == "Excel")
				{	
					isExportEnabled= true;
					if (node.Attributes["condition"] != null)
					{
						exportCondition = node.Attributes["condition"].InnerText;
					}					
				}
				if (node.Attributes["name"].InnerText == "Print")
				{
					isReportEnabled = true;
					if (node.Attributes["condition"] != null)
					{
						reportCondition = node.Attributes["condition"].InnerText;
					}					
				}
			}

			// Example: an Excel action with condition "X" and no Print action gives
			// Report="False", Export="<default>" and ExportCondition="X".
			AddStandardMode(modesNode, "Report", isReportEnabled, reportCondition);
			AddStandardMode(modesNode, "Export", isExportEnabled, exportCondition);
		}

		/// <summary>
		/// Writes an attribute named after the mode, set to "&lt;default&gt;" when enabled and
		/// "False" otherwise, plus a mode + "Condition" attribute only for a non-empty condition.
		/// XmlAttributeCollection.Append replaces an attribute of the same name, so a repeated call
		/// overwrites the earlier values.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			modeAttribute.InnerText = "<default>";			
			XmlAttribute conditionAttribute = null;

			if (!hasMode)
			{
				modeAttribute.InnerText = "False";
			}

			modesNode.Attributes.Append(modeAttribute);

			if (condition != string.Empty)
			{
				conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.InnerText = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		/// <summary>
		/// Rewrites link parameters in four steps, and the order matters: the rename on "name" runs
		/// before the call that removes "name" in favour of "value", and the argument and arguments
		/// attributes are added last.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public void ConvertLink(XmlDocument instanceFile)
		{
			RenameXmlAttributeFromNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			AddXmlAttributeToNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			AddXmlAttributeToNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// For each link, looks up a web panel named "H" plus the original name taken from the
		/// webpanel attribute. When none is found, the code logs a warning and an instance error
		/// and sets webpanel to _dummyWebPanelObject, so FixAttributeBasedOn always receives a
		/// value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach(XmlElement link in instanceFile.SelectNodes("//link"))
			{
				string error;
				if (currentModel.GetObject(Jalnora.Genexus.Common.ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + GetOriginalName(link.Attributes["webpanel"].Value).ToString()))==null)
				{
					error = "Link to web panel " + link.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(error);
					// The instance error is attached to the node three levels above the link
					// element.
					LogInstanceError(link.ParentNode.ParentNode.ParentNode, error);
					link.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				FixAttributeBasedOn(link, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// Runs the same three steps on the parameters under selection, view and tab. Each step
		/// removes domain in favour of basedOn, recovers basedOn as a domain reference, and then
		/// renames name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");			
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			RenameXmlAttributeFromNodes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");	
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);			
			RenameXmlAttributeFromNodes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			RenameXmlAttributeFromNodes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");			
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only attribute nodes whose name starts with "&" receive the variable attribute.
			AddXmlAttributeToNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			XmlAttribute onLoadValueAttribute;
			// Drops the first character of any variable name that contains "&", so "&Count"
			// becomes "Count". A non-empty value is copied into onLoadValue, and value itself
			// stays in place.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (node.Attributes["name"].InnerText.Contains("&"))
					node.Attributes["name"].InnerText = node.Attributes["name"].InnerText.Substring(1);

				if ((node.Attributes["value"] == null) || (string.IsNullOrEmpty(node.Attributes["value"].InnerText)))
				{
					continue;
				}

				onLoadValueAttribute = node.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValueAttribute.InnerText = node.Attributes["value"].InnerText;
				node.Attributes.Append(onLoadValueAttribute);
			}
			// Attribute names are handled only after variables are processed. The variable basedOn
			// fix runs last, on the names that were already stripped.
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
			
		}

		/// <summary>
		/// Moves orderAttribute name handling to attribute and recovers it as an attribute
		/// reference before adding attribute to the nodes under order.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);			
			AddXmlAttributeToNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		/// <summary>
		/// For each filterAttribute, maps saveState values "&lt;default&gt;" and "&lt;defautl&gt;"
		/// to "True" and replaces the name with its original name. A case-insensitive Enable of
		/// "false" adds readOnly="True". Control info is then converted, and only after the loop do
		/// the domain-to-basedOn steps run on all filter attributes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute newAttribute;			
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (node.Attributes["saveState"].InnerText == "<default>")
				{
					node.Attributes["saveState"].InnerText = "True";					
				}

				if (node.Attributes["saveState"].InnerText == "<defautl>")
				{
					node.Attributes["saveState"].InnerText = "True";					
				}

				node.Attributes["name"].InnerText = GetOriginalName(node.Attributes["name"].InnerText).ToString();

				if (node.Attributes["Enable"] != null && node.Attributes["Enable"].InnerText.ToLower() == "false")
				{
					newAttribute = node.OwnerDocument.CreateAttribute("readOnly");
					newAttribute.InnerText = "True";
					node.Attributes.Append(newAttribute);
				}

				// Control Info conversion
				ConvertFilterControlInfo(node);
				
			}
			RemoveXmlAttributeFromNodes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			RecoverXmlAttributeFromNodes(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);			
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			AddXmlAttributeToNodes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");

        }
		
		/// <summary>
		/// Does nothing when the filter attribute has no controlInfo child. Otherwise it removes
		/// itemValue through itemValues and resolves both itemValue and itemDescription as
		/// attribute references.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
			if (XmlUtil.GetNode(filterAttributeNode, "controlInfo") != null)
			{
				XmlElement controlInfo = (XmlElement)XmlUtil.GetNode(filterAttributeNode, "controlInfo");				
				RemoveXmlAttributeFromNodes(controlInfo, "itemValues", "itemValue");
				FixAttributeBasedOn(controlInfo, "itemValue", ObjClass.Attribute);				
				FixAttributeBasedOn(controlInfo, "itemDescription", ObjClass.Attribute);
			}
        }
        
    }	
}

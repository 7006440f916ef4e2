/*
 * Rewrites a pattern instance XML document in place during import, checking the names it holds
 * against the objects of currentModel. Blank parameter names get a two-quote literal. Variable
 * elements have their type attributes reworked by looking each referenced name up as an SDT, a
 * domain or a transaction. Selection levels and view tabs get a modes element built from their
 * Print and Excel actions. Each step edits the document it is given and returns nothing, so later
 * steps see earlier edits; ValidateDomainProperty only checks and throws, changing nothing.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Export;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            // Matches parameter elements at any depth; each one must carry a name attribute,
            // because its Value is read directly.
            foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
            {
                // Whitespace-only names count as empty too, so a name of two spaces also becomes
                // the two-character string ''.
                if (string.IsNullOrWhiteSpace(node.Attributes["name"].Value))
                    node.Attributes["name"].Value = "''";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
			// These calls come before the loop, which reads the SDT and basedOn attributes of each
			// variable directly, so every variable element must carry them once these calls are
			// done.
			ChangeAttributeName(instanceFile, "//variables/variable", "domain", "basedOn");
			ChangeAttributeName(instanceFile, "//variables/variable", "value", "onStartValue");
			ChangeAttributeName(instanceFile, "//variables/variable", "basedOn", ObjClass.Domain);
			ChangeAttributeName(instanceFile, "//variables/variable", "sdt", "SDT");
            ChangeAttributeName(instanceFile, "//variables/variable", "name");
			ChangeAttributeName(instanceFile, "//variables/variable", "SDT");

			foreach (XmlNode node in instanceFile.SelectNodes("//variables/variable"))
            {
                string sdtName = (string)node.Attributes["SDT"].Value;

                // An empty SDT name leaves the variable to the two steps after the loop.
                if (sdtName != string.Empty)
                {
                    // The first lookup that matches wins, in this order: SDT in the current
                    // module, SDT in GeneXus.Common, domain, then transaction.
                    KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
                    KBObject sdtInGAMModule = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
                    Transaction bcInSameModule = null;

                    if (sdt != null)
                    {
                        ChangeAttributeName((XmlElement)node, "SDT", ObjClass.SDT);
                        ChangeAttributeName((XmlElement)node, "sdt");
                        continue;
                    }
                    else if (sdtInGAMModule != null)
                    {
                        // The module is appended after a comma, so an SDT named Foo becomes "Foo,
                        // GeneXus.Common".
                        node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                        ChangeAttributeName((XmlElement)node, "SDT", ObjClass.SDT);
                        ChangeAttributeName((XmlElement)node, "sdt");
                        continue;
                    }
                    else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                    {
                        // The name belongs to a domain instead, so it moves to basedOn and is
                        // recorded in sdtConvertedToDomain, which the class keeps across steps.
                        node.Attributes["basedOn"].Value = sdtName;
                        ChangeAttributeName((XmlElement)node, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(sdtName);
                        continue;
                    }
                    else
                    {
						bcInSameModule = (Transaction)currentModel.Objects.Get(ObjClass.Transaction, new QualifiedName(sdtName));
                    }

                    if (bcInSameModule == null)
                    {
                        // With no transaction of that name, only the first dotted segment is
                        // looked up as an SDT, so "Foo.Item" is searched as "Foo" and the variable
                        // is retyped through sdtItem.
                        string[] value = sdtName.Split('.');
						KBObject bc = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(value[0]));
						SDT bcInGAMModule = (SDT)currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", value[0]));

						if (bc != null)
						{
							ChangeAttributeName((XmlElement)node, "SDT", "sdtItem");
							ChangeAttributeName((XmlElement)node, "sdtItem");
						}
						else if (bcInGAMModule != null)
						{
							// The full dotted name keeps its item part, so "Foo.Item" becomes
							// "Foo.Item, GeneXus.Common".
							node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
							ChangeAttributeName((XmlElement)node, "SDT", "sdtItem");
							ChangeAttributeName((XmlElement)node, "sdtItem");
						}
                        
                        // If neither SDT is found the variable stays unchanged; the check below is
                        // reached only when a transaction was found.
                        continue;
                    }

					// Only a transaction flagged as business component retypes the variable; any
					// other transaction leaves it as it was.
					if (((PropertiesObject)bcInSameModule).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						ChangeAttributeName((XmlElement)node, "SDT", "transaction");
						ChangeAttributeName((XmlElement)node, "transaction", ObjClass.Transaction);
						ChangeAttributeName((XmlElement)node, "businessComponent");
					}
                }
            }

            // Runs after the loop, so variables still without a type can be based on a model
            // attribute of the same name; trailing spaces in names are cleared last.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

		/// <summary>
		/// Acts only when the value ends with a space, and Replace then removes every space, not
		/// just the trailing ones: "Order Id " becomes "OrderId", while "Order Id" is kept. After
		/// one pass no space remains, so the loop body runs once; tabs are not touched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(System.Xml.XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes[property] != null)
				{
					while (node.Attributes[property].Value.EndsWith(" "))
					{
						node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Checks that each matched element's domain attribute, after
		/// GetRefactorObjectNameWithoutVersion, names a domain in currentModel. Elements with no
		/// domain attribute or a blank one are skipped. The first unknown domain throws
		/// ApplicationException carrying the raw value and the xpath, so later elements go
		/// unchecked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {         
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node.Attributes["domain"] == null)
                    continue;

                if (string.IsNullOrWhiteSpace(((XmlAttribute)node.Attributes["domain"]).Value))
                    continue;

                if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName((string)GetRefactorObjectNameWithoutVersion((string)((XmlAttribute)node.Attributes["domain"]).Value))) == null)
                    throw new ApplicationException("domain " + ((XmlAttribute)node.Attributes["domain"]).Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
            }
        }
        
        /// <summary>
        /// Fills a blank basedOn with the element's name, after
        /// GetRefactorObjectNameWithoutVersion, when currentModel has an attribute object of that
        /// name. Elements missing either attribute, or whose basedOn already holds text, are
        /// skipped. If no such attribute exists, the blank value stays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement docElement in rootElement.SelectNodes(xpath))
            {
                if (docElement.Attributes[nameAttribute] == null)
                    continue;

                if (docElement.Attributes[basedOnAttribute] == null)
                    continue;

                if (!string.IsNullOrWhiteSpace(((XmlAttribute)docElement.Attributes[basedOnAttribute]).Value))
                    continue;

                string attributeName = (string)GetRefactorObjectNameWithoutVersion((string)((XmlAttribute)docElement.Attributes[nameAttribute]).Value);

                if (currentModel.Objects.Get(ObjClass.Attribute, new QualifiedName(attributeName)) != null)
                {
                    ((XmlAttribute)docElement.Attributes[basedOnAttribute]).Value = attributeName;
                    ChangeAttributeName(docElement, "basedOn", ObjClass.Attribute);
                }
            }
        }

        /// <summary>
        /// Converts every selection of a top-level level and every tab of its view. Each tab must
        /// carry a type attribute, and only a type of exactly "Tabular" passes true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            XmlNodeList selectedNodes = instanceFile.SelectNodes("/instance/level/selection");

            foreach (XmlNode node in selectedNodes)
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            selectedNodes = instanceFile.SelectNodes("/instance/level/view/tabs/tab");

            foreach (XmlNode node in selectedNodes)
            {
                if (((string)node.Attributes["type"].Value) == "Tabular")
                    ConvertStandardActionPrintAndExcelToModes(node, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(node, false);
            }
        }

        /// <summary>
        /// Ensures objectNode has a modes child, appending an empty one when none exists. It then
        /// derives Report and Export modes from the Print and Excel entries among its actions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;

            if (isTabular)
            {
                modesNode = (XmlNode)objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }

            bool excel = false;
            bool print = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;

            // Action names are compared case-sensitively. If several actions share a name, the
            // last one with a condition attribute supplies the condition.
            foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
            {
                if (action.Attributes["name"].Value == "Excel")
                {
                    excel = true;
                    if (action.Attributes["condition"] != null)
                        excelCondition = action.Attributes["condition"].Value;
                }

                if (action.Attributes["name"].Value == "Print")
                {
                    print = true;
                    if (action.Attributes["condition"] != null)
                        printCondition = action.Attributes["condition"].Value;
                }
            }

            // Both modes are always passed on. For example, a Print action with condition X and no
            // Excel action gives Report with true and X, and Export with false and an empty
            // condition.
            AddStandardMode(modesNode, "Report", print, printCondition);
            AddStandardMode(modesNode, "Export", excel, excelCondition);
        }
    }
}

/*
 * Rewrites a pattern instance XML document in place so that older conventions match the form the
 * import expects, checking names against the knowledge base in currentModel. Parameter names are
 * renamed or filled in. Variable definitions first have their attributes renamed, and each SDT
 * value is then matched in turn as an SDT, a GeneXus.Common SDT, a domain, a business component
 * transaction or an SDT level. Print and Excel actions under selections and tabs are passed on
 * with a tabular flag. In ChangeVariableDefinition the attribute renames must come before every
 * step that reads the new names.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Declares no fields of its own; currentModel and sdtConvertedToDomain are inherited and
    /// shared by all the methods below.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Replace swaps every occurrence of TrnMode, so "TrnMode.Insert" becomes
        /// "K2BTrnMode.Insert". Each parameter node needs a name attribute, because its value is
        /// read with no null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parmNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (parmNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parmNode.Attributes["name"].Value = parmNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        /// <summary>
        /// An empty name becomes the two-character literal '', which is a quoted empty string
        /// rather than no text; as above, every parameter needs a name attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parmNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(parmNode.Attributes["name"].Value))
                {
                    parmNode.Attributes["name"].Value = "''";
                }
            }
        }

        /// <summary>
        /// The steps depend on order: each rename produces the attribute name that the later calls
        /// and the loop read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            //Variables change domain to basedOn
            ChangeAttributedProperty(instanceFile.DocumentElement,
                "//variables/variable", "domain", "basedOn");

            //Variables change Value to onStartValue                
            ChangeAttributedProperty(instanceFile.DocumentElement,
                "//variables/variable", "value", "onStartValue");

            // ChangeDomainName reads basedOn, so it has to run after the domain-to-basedOn rename
            // above.
            ChangeDomainName(instanceFile.DocumentElement,
                "//variables/variable", "basedOn", ObjClass.Domain);

            //Variables change sdt to SDT
            ChangeAttributedProperty(instanceFile.DocumentElement,
            "//variables/variable", "sdt", "SDT");

            NormalizePropertyValue(instanceFile.DocumentElement,
                "//variables/variable", "name");

            // This runs after the sdt-to-SDT rename, so the normalized value is the one the loop
            // below reads.
            NormalizePropertyValue(instanceFile.DocumentElement,
                "//variables/variable", "SDT");

            // Each variable takes the first branch that matches. One with an empty SDT value is
            // skipped, but every variable must carry an SDT attribute, because its value is read
            // directly.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string sdtName = node.Attributes["SDT"].Value;
                if (sdtName == string.Empty)
                    continue;

                KBObject sdtObj = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
                // This second lookup searches the GeneXus.Common module for the same name, and it
                // runs even when the first lookup succeeds.
                KBObject objConvertedFromSdtContract = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));

                if (sdtObj != null)
                {
                    ChangeREF((XmlElement)node, "SDT", ObjClass.SDT);
                    ChangeSDTDefinition((XmlElement)node, "sdt");
                }
                else if (objConvertedFromSdtContract != null)
                {
                    // The module suffix is added before ChangeREF runs, so "Address" becomes
                    // "Address, GeneXus.Common".
                    node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                    ChangeREF((XmlElement)node, "SDT", ObjClass.SDT);
                    ChangeSDTDefinition((XmlElement)node, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                {
                    // The SDT name is used as the basedOn domain, and it is recorded in
                    // sdtConvertedToDomain for later use.
                    node.Attributes["basedOn"].Value = sdtName;
                    ChangeREF((XmlElement)node, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdtName);
                }
                else
                {
                    Transaction trn = Transaction.Get(currentModel, new QualifiedName(sdtName));
                    if (trn != null)
                    {
                        // Only business component transactions are rewritten; a transaction found
                        // without this property leaves the node unchanged.
                        if (((PropertiesObject)trn).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            ChangeTransactionDefinitionName((XmlElement)node, "SDT", "transaction");
                            ChangeREF((XmlElement)node, "transaction", ObjClass.Transaction);
                            ChangeSDTDefinition((XmlElement)node, "businessComponent");
                        }
                    }
                    else
                    {
                        // A name that matches nothing else is treated as an SDT level path, and
                        // only the text before the first dot is looked up. So "Order.Lines" checks
                        // the SDT "Order"; if neither lookup finds it, the node stays as it is.
                        string[] sdtNameParts = sdtName.Split('.');
                        SDT levelSdt = SDT.Get(currentModel, new QualifiedName(sdtNameParts[0]));
                        SDT businessComponentSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtNameParts[0]));

                        if (levelSdt != null)
                        {
                            ChangeTransactionDefinitionName((XmlElement)node, "SDT", "sdtItem");
                            ChangeSDTDefinition((XmlElement)node, "sdtItem");
                        }
                        else if (businessComponentSdt != null)
                        {
                            node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                            ChangeTransactionDefinitionName((XmlElement)node, "SDT", "sdtItem");
                            ChangeSDTDefinition((XmlElement)node, "sdtItem");
                        }
                    }
                }
            }

            // This runs after the loop and only fills a basedOn that is still empty, so values set
            // by the domain branch stay in place.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement,
               "//variables/variable", "name");
        }

        /// <summary>
        /// Acts only when the value ends with a space, but Replace then removes every space in it,
        /// so "my var " becomes "myvar". Nodes without the attribute are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes[property] != null && node.Attributes[property].Value.EndsWith(" "))
                    node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
            }
        }

        /// <summary>
        /// Skips nodes whose domain attribute is missing or empty. Otherwise it resolves the value
        /// through GetDomainName and throws ApplicationException, naming the value and the xpath,
        /// at the first domain not found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node.Attributes["domain"] == null)
                    continue;

                if (string.IsNullOrEmpty(node.Attributes["domain"].Value))
                    continue;

                if (Domain.Get(currentModel, new QualifiedName(GetDomainName(node.Attributes["domain"].Value))) != null)
                    continue;

                throw new ApplicationException("domain " + node.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
            }

        }

        /// <summary>
        /// Fills an empty basedOn only when both attributes exist and the trimmed name is an
        /// attribute in the knowledge base. So name "CustomerId " becomes basedOn "CustomerId",
        /// followed by a reference change to an attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node.Attributes[nameAttribute] == null || node.Attributes[basedOnAttribute] == null)
                    continue;

                if (!string.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
                    continue;

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes[nameAttribute].Value.Trim()) == null)
                    continue;

                // Save variable name in basedOn property
                node.Attributes[basedOnAttribute].Value = node.Attributes[nameAttribute].Value.Trim();

                // Changes ref in property fixed in the previous step
                ChangeREF(node, "basedOn", ObjClass.Attribute);
            }
        }

        /// <summary>
        /// Selection nodes always pass false. Tab nodes pass true only when their type is exactly
        /// "Tabular" in a case-sensitive compare. Every tab must carry a type attribute, because
        /// its value is read with no null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Search for Print or Excel action
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
                ConvertStandardActionPrintAndExcelToModes(node, false);
            
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (node.Attributes["type"].Value.Equals("Tabular"))
                    ConvertStandardActionPrintAndExcelToModes(node, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(node, false);
            }
        }
    }
}

/*
 * Rewrites a pattern instance XML document in place while it is imported, using the inherited
 * currentModel to decide how each node is rewritten. Parameter names get renamed or filled.
 * Variable definitions are converted to the newer node names, and each variable's SDT value is
 * classified by looking it up in the model. Print and Excel actions under selection and tab nodes
 * are converted to modes. Names of SDTs that turn out to be domains are collected in the inherited
 * sdtConvertedToDomain list.
 */
using System;
using System.Xml;

using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Forms.TaskList;


namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // Expects every parameter to have a name child, or this throws
                // NullReferenceException. Replace rewrites every occurrence, so "TrnMode.Insert"
                // becomes "K2BTrnMode.Insert".
                if (parameter["name"].InnerText.StartsWith("TrnMode."))
                {
                    parameter["name"].InnerText = parameter["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // An empty name becomes the literal text of two single quotes, not an empty value.
                if (String.IsNullOrEmpty(parameter["name"].InnerText))
                    parameter["name"].InnerText = "''";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            FixModifiedProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            FixModifiedProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            SetDefaultEditorForVariable(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            FixModifiedProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            FixModifiedProperty(instanceFile.DocumentElement, "//variables/variable", "name");
            FixModifiedProperty(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // The loop reads variable["SDT"] with no null check, so it depends on the calls above
            // leaving an SDT child on every variable.
            foreach (XmlNode variable in instanceFile.SelectNodes("//variables/variable"))
            {
                string sdtName = variable["SDT"].InnerText;
                // Variables with no SDT value keep whatever the renaming steps produced.
                if (sdtName == string.Empty)
                    continue;

                //check if sdt exists
                if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.SDT, new QualifiedName(sdtName)) != null)
                {
                    FixAttributeProperty((XmlElement)variable, "SDT", ObjClass.SDT);
                    FixModifiedProperty((XmlElement)variable, "sdt");
                    continue;
                }

                if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName)) != null)
                {
                    // A module-qualified SDT is written with a suffix, so "Messages" becomes
                    // "Messages, GeneXus.Common".
                    variable["SDT"].InnerText = sdtName + ", GeneXus.Common";
                    FixAttributeProperty((XmlElement)variable, "SDT", ObjClass.SDT);
                    FixModifiedProperty((XmlElement)variable, "sdt");
                    continue;
                }

                // change <SDT> nodes naming a domain for <basedOn> nodes
                if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                {
                    variable["basedOn"].InnerText = sdtName;
                    FixAttributeProperty((XmlElement)variable, "basedOn", ObjClass.Domain);

                    // Records the name so later code can tell which SDT references were turned
                    // into domains.
                    sdtConvertedToDomain.Add(sdtName);
                    continue;
                }

                //change <SDT> nodes from business component transactions for <transaction> nodes
                Transaction transaction = (Transaction)currentModel.GetObjectByTypeAndQualifiedName(ObjClass.Transaction, new QualifiedName(sdtName));
                if (transaction != null)
                {
                    // Only business component transactions are rewritten. Other transactions are
                    // left as they are, but the continue still skips the SDT item checks.
                    if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        RenameProperty((XmlElement)variable, "SDT", "transaction");
                        FixAttributeProperty((XmlElement)variable, "transaction", ObjClass.Transaction);
                        FixModifiedProperty((XmlElement)variable, "businessComponent");
                    }
                    continue;
                }

                // change <SDT> nodes naming an sdt item for <sdtItem> nodes
                string[] sdtAndItem = sdtName.Split(new char[] { '.' });
                if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.SDT, new QualifiedName(sdtAndItem[0])) != null)
                {
                    RenameProperty((XmlElement)variable, "SDT", "sdtItem");
                    FixModifiedProperty((XmlElement)variable, "sdtItem");
                }
                else if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtAndItem[0])) != null)
                {
                    // The suffix follows the full item path, so "Messages.Message" becomes
                    // "Messages.Message, GeneXus.Common".
                    variable["SDT"].InnerText = sdtName + ", GeneXus.Common";
                    RenameProperty((XmlElement)variable, "SDT", "sdtItem");
                    FixModifiedProperty((XmlElement)variable, "sdtItem");
                }
            }
            // Runs after the loop so that only variables whose basedOn is still empty are matched
            // against attributes of the same name.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            // Removes every space anywhere in the value, not only trailing ones, so "my var "
            // becomes "myvar". Nodes without the property are skipped.
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node[property] != null)
                    if (node[property].InnerText.Contains(" "))
                        node[property].InnerText = node[property].InnerText.Replace(" ", string.Empty);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                // Nodes with a missing or empty domain pass. The first unknown domain stops the
                // whole pass with an ApplicationException naming the domain and the xpath.
                if (node["domain"]!=null && !String.IsNullOrEmpty(node["domain"].InnerText))
                    if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.Domain, new QualifiedName(NameOldDomain(node["domain"].InnerText))) == null)
                        throw new ApplicationException("domain " + node["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node[nameAttribute] != null)
                {
                    
                    if (node[basedOnAttribute] != null)
                    {                        
                        // Fills basedOn only when it is present and empty, and only when the
                        // cleaned variable name is an existing attribute. The same cleaned name is
                        // written back.
                        if (String.IsNullOrEmpty(node[basedOnAttribute].InnerText))
                        {
                            if (currentModel.GetObjectByTypeAndQualifiedName(ObjClass.Attribute, new QualifiedName(RemoveParenthesisDotColon(node[nameAttribute].InnerText))) != null)
                            {
                                node[basedOnAttribute].InnerText = RemoveParenthesisDotColon(node[nameAttribute].InnerText);
                                FixAttributeProperty(node, "basedOn", ObjClass.Attribute);
                            }
                        }
                    }
                }
            }
        }
        //change print and excel actions to modes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selection nodes are always converted with false.
            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only a tab whose type is exactly "Tabular" (a case-sensitive match) gets true.
                // Every tab must have a type child, or this throws NullReferenceException.
                if (node["type"].InnerText.Equals("Tabular"))
                    ConvertStandardActionPrintAndExcelToModes(node, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(node, false);
            }
            
        }
    }

}

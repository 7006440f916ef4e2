/*
 * Rewrites an XML pattern instance document in place so it can be imported against the current
 * knowledge base model. It does this by renaming parameter names, filling empty ones, reshaping
 * variable definitions, trimming variable names and passing selection and tab nodes to a print and
 * Excel conversion overload. Variable handling looks up SDTs, domains, transactions and attributes
 * through currentModel and records SDT names that turned out to be domains in
 * sdtConvertedToDomain. Within ChangeVariableDefinition the steps run in a fixed order, because
 * each step reads attributes that earlier steps created or renamed.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts.Layout;
using System.Resources;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Builds on PatternImportHelper, whose helpers CopyAndRenameAttribute, UpdateObjectType and
    /// SearchAndUpdateObjectType do the attribute rewriting used throughout.
    /// </summary>
    internal class TalroVo: PatternImportHelper    
    {
        #region Pattern Specific Import Methods
        /// <summary>
        /// Walks every parameter element anywhere in the document and expects each one to carry a
        /// name attribute.
        /// </summary>
        public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode current in instanceFile.SelectNodes("//parameter"))
            {
                // Only names containing "TrnMode." are changed. For example, "TrnMode.Insert"
                // becomes "SELDAZOTrnMode.Insert", and Replace rewrites every occurrence in the
                // name.
                if (current.Attributes["name"].InnerText.Contains("TrnMode."))
                {
                    current.Attributes["name"].InnerText =
                        current.Attributes["name"].InnerText.Replace("TrnMode", "SELDAZOTrnMode");


                }
            }
        }

        /// <summary>
        /// A parameter whose name attribute is empty gets the two-character literal '' (two single
        /// quotes) as its name.
        /// </summary>
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode current in instanceFile.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(current.Attributes["name"].InnerText))
                {
                    current.Attributes["name"].InnerText =
                        "''";
                }
            }
        }

        /// <summary>
        /// Runs several passes over every variables/variable element, in an order where later
        /// passes depend on the attributes written by earlier ones.
        /// </summary>
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            #region COR235 FIX2 
            // These first passes copy domain into basedOn, value into onStartValue and sdt into
            // SDT, so the lookups below read the new attribute names.
            this.CopyAndRenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            this.CopyAndRenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            this.SearchAndUpdateObjectType(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            this.CopyAndRenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            this.UpdateObjectType(instanceFile.DocumentElement, "//variables/variable", "name");
            this.UpdateObjectType(instanceFile.DocumentElement, "//variables/variable", "SDT");
            #endregion
            #region COR583 FIX
            // For each variable with a non-empty SDT name, the kinds of object are tried in order:
            // SDT, SDT in GeneXus.Common, domain, transaction, and finally the parent of a dotted
            // name. The first match wins and ends that variable's handling.
            foreach (XmlElement each in instanceFile.SelectNodes("//variables/variable"))
            {
                string sdtName = (string)each.Attributes["SDT"].Value;
                if (sdtName != "")
                {
                    KBObject sdtDoc = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
                    KBObject sdtCommonDoc = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
                    if (sdtDoc != null)
                    {
                        this.SearchAndUpdateObjectType(each, "SDT", ObjClass.SDT);
                        this.UpdateObjectType(each, "sdt");
                        continue;
                    }
                    if (sdtCommonDoc != null)
                    {
                        // A name found only in GeneXus.Common is qualified, so "Address" becomes
                        // "Address, GeneXus.Common" before the type is resolved.
                        each.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                        this.SearchAndUpdateObjectType(each, "SDT", ObjClass.SDT);
                        this.UpdateObjectType(each, "sdt");
                        continue;
                    }
                    if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                    {
                        // A name that matches a domain moves into basedOn, and the name is
                        // remembered in sdtConvertedToDomain.
                        each.Attributes["basedOn"].Value = sdtName;
                        this.SearchAndUpdateObjectType(each, "basedOn", ObjClass.Domain);
                        this.sdtConvertedToDomain.Add(sdtName);
                        continue;
                    }
                    Transaction trnDoc = Transaction.Get(currentModel, new QualifiedName(sdtName));
                    if (trnDoc != null)
                    {
                        // Only a business component transaction is rewritten as a
                        // businessComponent variable; any other transaction leaves the variable
                        // unchanged but still skips the later checks.
                        if (trnDoc.GetPropertyValue<bool>("idISBUSINESSCOMPONENT") == true)
                        {
                            this.CopyAndRenameAttribute(each, "SDT", "transaction");
                            this.SearchAndUpdateObjectType(each, "transaction", ObjClass.Transaction);
                            this.UpdateObjectType(each, "businessComponent");
                        }
                        continue;
                    }
                    // A dotted name such as "Customer.Item" is looked up by its first segment,
                    // "Customer", which marks the variable as an SDT item. The first lookup
                    // accepts an object of any class.
                    string[] sdtNameParts = sdtName.Split('.');
                    KBObject sdtParentDoc = currentModel.Objects.Get(new QualifiedName(sdtNameParts[0]));
                    SDT sdtCommonParentDoc = (SDT)currentModel.Objects.Get(new QualifiedName("GeneXus.Common", sdtNameParts[0]));
                    if (sdtParentDoc != null)
                    {
                        this.CopyAndRenameAttribute(each, "SDT", "sdtItem");
                        this.UpdateObjectType(each, "sdtItem");
                    }
                    else if (sdtCommonParentDoc != null)
                    {
                        each.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                        this.CopyAndRenameAttribute(each, "SDT", "sdtItem");
                        this.UpdateObjectType(each, "sdtItem");
                    }
                }
            }
            #endregion

            // Runs after the SDT passes, so it only fills basedOn values that are still empty.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            // Runs last, after every lookup above has already used the names.
            this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement varDoc in documentElement.SelectNodes(xpath))
            {

                // The loop repeats while the value ends with a space. Replace removes every space
                // in the value, inner ones too, so "My Var " becomes "MyVar".
                while (null != varDoc.Attributes[property] && (varDoc.Attributes[property].Value.EndsWith(" ")))
                {

                    varDoc.Attributes[property].Value = varDoc.Attributes[property].Value.Replace(" ", string.Empty);
                }



            }
        }

        /// <summary>
        /// Throws ApplicationException on the first variable whose non-empty domain, after
        /// ConvertParentObjectName, matches no object in the model. The message includes the xpath
        /// that was searched.
        /// </summary>
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement varDoc in rootElement.SelectNodes(xpath))
            {

                if ((null != varDoc.Attributes["domain"]) && !string.IsNullOrEmpty(varDoc.Attributes["domain"].Value) && (currentModel.Objects.Get(new QualifiedName((string)this.ConvertParentObjectName(varDoc.Attributes["domain"].Value))) == null))
                {
                    throw new System.ApplicationException("domain " + varDoc.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }


            }
        }

        /// <summary>
        /// Fills an empty basedOn only when an attribute with the trimmed variable name exists. For
        /// example, a variable "CustomerId " gets basedOn "CustomerId" and type Attribute.
        /// </summary>
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement varDoc in rootElement.SelectNodes(xpath))
            {

                if (null != varDoc.Attributes[nameAttribute] && null != varDoc.Attributes[basedOnAttribute] &&
                    string.IsNullOrEmpty(varDoc.Attributes[basedOnAttribute].Value))
                {
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, varDoc.Attributes[nameAttribute].Value.Trim()) != null)
                    {
                        varDoc.Attributes[basedOnAttribute].Value = varDoc.Attributes[nameAttribute].Value.Trim();
                        this.SearchAndUpdateObjectType(varDoc, "basedOn", ObjClass.Attribute);
                    }
                }

            }

        }

        /// <summary>
        /// This method converts the XML instance of the import file structure and moves the information of mode in attribute selection. 
        /// </summary>
        /// <param name="instanceFile">XmlDocument instance file</param>
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {

            foreach (XmlNode currentSelectNode in instanceFile.SelectNodes("/instance/level/selection"))
            {
                // Selection nodes always call the overload with false.
                this.ConvertStandardActionPrintAndExcelToModes(currentSelectNode, false);
            }
            foreach (XmlNode tab in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Every tab must have a type attribute. Only a tab whose type is exactly "Tabular"
                // gets true.
                if (tab.Attributes["type"].Value != "Tabular")
                {
                    this.ConvertStandardActionPrintAndExcelToModes(tab, false);
                }
                else
                {
                    this.ConvertStandardActionPrintAndExcelToModes(tab, true);
                }
            }
        }

        #endregion

    }
}

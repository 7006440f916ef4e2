/*
 * Rewrites a pattern instance XML document in place so that its parameters and variable
 * definitions take the K2B form, checking names against the knowledge base model in the inherited
 * currentModel. ChangeVariableDefinition does the main work. It first reshapes variable attributes
 * through inherited helpers. It then sorts each SDT value by a fixed lookup order. Finally it
 * fills empty basedOn values from matching attributes and strips spaces from names. Names that
 * turn out to be domains are collected in the inherited sdtConvertedToDomain list. Conversion of
 * print and Excel standard actions is handed, per selection and tab node, to an overload.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Entities;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using System;
using System.Linq;
using GarmeLin.WorkWithDevices;
using Artech.Architecture.Common.Events;
using Artech.Common.CodeModel;
using Artech.Common.Helpers;
using Artech.GXplorer.Common;
using Artech.Genexus.Common.CodeGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Relies on the inherited currentModel, sdtConvertedToDomain and the SetAttribute,
    /// RenameAttribute and SubstituteNodeFromXPath helpers, so it only works inside a
    /// PatternImportHelper that has a model loaded.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                // The dot is required, so a parameter named plainly "TrnMode" is left unchanged.
                if (!parameter.Attributes["name"].Value.Contains("TrnMode."))
                    continue;

                parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.SelectNodes("//parameter"))
            {
                if (!String.IsNullOrEmpty(parameter.Attributes["name"].Value))
                    continue;

                parameter.Attributes["name"].Value = "''";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The SDT loop below reads the SDT attribute of every variable, and the basedOn
            // attribute for domains, so these calls must run first and leave those attributes in
            // place.
            SubstituteNodeFromXPath(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

#region OnStartValue

            SubstituteNodeFromXPath(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

#endregion

            SetAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            SubstituteNodeFromXPath(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            SubstituteNodeFromXPath(instanceFile.DocumentElement, "//variables/variable", "name");
            SubstituteNodeFromXPath(instanceFile.DocumentElement, "//variables/variable", "SDT");

#region SDT

            foreach (XmlNode variable in instanceFile.SelectNodes("//variables/variable"))
            {
                // A variable with an empty SDT value keeps its current definition.
                string SDTValue = (string)variable.Attributes["SDT"].Value;

                if (String.Equals(SDTValue, String.Empty))
                {
                    continue;
                }

                // The name is looked up twice: once as given, and once inside the GeneXus.Common
                // module.
                var KBSDTObject = currentModel.GetByName(ObjClass.SDT, new QualifiedName(SDTValue));
                KBObject TempCommonGXSDT = (KBObject)(currentModel.GetByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", SDTValue)));

                // The first match wins, in this order: knowledge base SDT, GeneXus.Common SDT,
                // domain, business component transaction, then SDT item from a dotted name.
                if (KBSDTObject != null)
                {
                    SetAttribute(variable as XmlElement, "SDT", ObjClass.SDT);
                    SetAttribute(variable as XmlElement, "sdt");
                    continue;
                }

                if (TempCommonGXSDT != null)
                {
                    // The module is appended to the value, so for example "Messages" becomes
                    // "Messages, GeneXus.Common".
                    variable.Attributes["SDT"].Value = SDTValue + ", GeneXus.Common";
                    SetAttribute(variable as XmlElement, "SDT", ObjClass.SDT);
                    SetAttribute(variable as XmlElement, "sdt");
                    continue;
                }

                // If the name resolves to a domain, the variable becomes domain-based, and the
                // name is recorded in sdtConvertedToDomain for later steps.
                if (currentModel.GetByName(ObjClass.Domain, new QualifiedName(SDTValue)) != null)
                {
                    variable.Attributes["basedOn"].Value = SDTValue;
                    SetAttribute(variable as XmlElement, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(SDTValue);
                    continue;
                }

                // This lookup names no object class, so any object with this name is returned.
                Transaction TempTrn = (Transaction)(currentModel.GetByName(new QualifiedName(SDTValue)));

                if (TempTrn != null)
                {
                    // A transaction that is not a business component leaves the variable
                    // untouched, with its SDT attribute kept.
                    if (!TempTrn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        continue;

                    RenameAttribute(variable as XmlElement, "SDT", "transaction");
                    SetAttribute(variable as XmlElement, "transaction", ObjClass.Transaction);
                    SetAttribute(variable as XmlElement, "businessComponent");
                    continue;
                }

                // For "Customer.Item", words[0] is "Customer", which is then looked up as an SDT.
                // A value without a dot gives words[0] equal to the whole value, and both lookups
                // then repeat the ones that already failed above, so nothing changes.
                string[] words = SDTValue.Split('.');
                var KBSDTItemObject = currentModel.GetByName(ObjClass.SDT, new QualifiedName(words[0]));
                var CommonGXSDTObject = (KBObject)(currentModel.GetByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", words[0])));

                // Fix fully qualified SDT names
                if (KBSDTItemObject != null)
                {
                    // The full dotted value, such as "Customer.Item", is kept under the renamed
                    // sdtItem attribute.
                    RenameAttribute(variable as XmlElement, "SDT", "sdtItem");
                    SetAttribute(variable as XmlElement, "sdtItem");
                }
                else if (CommonGXSDTObject != null)
                {
                    // Becomes, for example, "Customer.Item, GeneXus.Common" before the rename.
                    variable.Attributes["SDT"].Value = SDTValue + ", GeneXus.Common";
                    RenameAttribute(variable as XmlElement, "SDT", "sdtItem");
                    SetAttribute(variable as XmlElement, "sdtItem");
                }
            }

#endregion

            // Runs after the SDT loop, so only variables still left with an empty basedOn are
            // filled from knowledge base attributes.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

#region EntityServices
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variable in documentElement.SelectNodes(xpath))
            {
                if (variable.Attributes[property] == null)
                    continue;

                while (variable.Attributes[property].Value.Contains(" "))
                {
                    variable.Attributes[property].Value = variable.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement trnNode in rootElement.SelectNodes(xpath))
            {
                if (trnNode.Attributes["domain"] == null)
                    continue;

                if (String.IsNullOrEmpty(trnNode.Attributes["domain"].Value))
                    continue;

                Domain d = (Domain)currentModel.GetByName(ObjClass.Domain, new QualifiedName(GetKBEntityName(trnNode.Attributes["domain"].Value)));
                if (d == null)
                {
                    throw new ApplicationException("domain " + trnNode.Attributes["domain"].Value + 
                        " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement trnNode in rootElement.SelectNodes(xpath))
            {
                if (trnNode.Attributes[nameAttribute] == null)
                    continue;

                if (trnNode.Attributes[basedOnAttribute] == null)
                    continue;

                if (!String.IsNullOrEmpty(trnNode.Attributes[basedOnAttribute].Value))
                    continue;

                var att = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, CommonUtil.GetValidObjectName(trnNode.Attributes[nameAttribute].Value));

                if (att == null)
                    continue;

                trnNode.Attributes[basedOnAttribute].Value = CommonUtil.GetValidObjectName(trnNode.Attributes[nameAttribute].Value);
                SetAttribute(trnNode, "basedOn", ObjClass.Attribute);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (String.Equals(node.Attributes["type"].Value, "Tabular"))
                    ConvertStandardActionPrintAndExcelToModes(node, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(node, false);
            }
        }

#endregion
    }
}

/*
 * Rewrites the XML of a pattern instance during import so that it matches the current knowledge
 * base. Event code gets whole-word renames, TrnMode parameters are renamed and empty parameter
 * names are filled in. Variable definitions are re-pointed at the SDT, domain, transaction or
 * attribute they resolve to in currentModel. ChangeVariableDefinition is the main path: it
 * validates and cleans variable properties first, then classifies each variable by its SDT text,
 * and finally calls FixVariableBasedOnProperty and DeleteWhiteSpaceAtEndOfVariable. Each method
 * except GenerateSingleEntityManager edits the XML it is given in place.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils;
using Artech.Common.Options;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Class related to import methods. It is only an extension of the class with methods used only on
    /// import parts. Both classes uses the methods defined on this class.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        #region fixing Notifications after convertion

        /// <summary>
        /// Rewrites a renamed identifier inside the event code of an action node. NoInlining keeps
        /// this method as its own frame, so it appears by name in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // Only the beginCode and endCode text of each event is rewritten. Only whole-word
            // occurrences of oldName are replaced, not parts of longer names.
            foreach (XmlElement eventOrSub in actionNode.GetKBDOMChildNodesByXPath("events/eventOrSub"))
            {
                // The lookarounds make the match whole-word. With oldName Count, "&Count + 1"
                // matches because & is not a word character, while CountAll is left as it is.
                // Because the evaluator lambda returns newName as is, a $ in it is not read as a
                // group reference, and Regex.Escape keeps oldName from being read as a pattern.
                if (eventOrSub.GetKBDOMChildNodeByXPath("beginCode") != null)
                    eventOrSub.GetKBDOMChildNodeByXPath("beginCode").KBDOMSetInnerText(Regex.Replace(eventOrSub.GetKBDOMChildNodeByXPath("beginCode").KBDOMGetInnerText(), "(?<!\\w)" + Regex.Escape(oldName) + "(?!\\w)", m => newName));
                // Same replacement as for beginCode; an eventOrSub without an endCode node is
                // skipped for this part.
                if (eventOrSub.GetKBDOMChildNodeByXPath("endCode") != null)
                    eventOrSub.GetKBDOMChildNodeByXPath("endCode").KBDOMSetInnerText(Regex.Replace(eventOrSub.GetKBDOMChildNodeByXPath("endCode").KBDOMGetInnerText(), "(?<!\\w)" + Regex.Escape(oldName) + "(?!\\w)", m => newName));
            }
        }

        #endregion

        #region Add missing nodes in components

        /// <summary>
        /// Builds an entityManager element that holds components/general and returns it; the code
        /// and description of general are both set to General.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            XmlElement entityManager = levelNode.KBDOMCreateChildElement("entityManager");
            XmlElement components = entityManager.KBDOMCreateChildElement("components");
            // components and general are appended explicitly, so the returned element already
            // carries the full subtree.
            entityManager.KBDOMAppendChild(components);
            XmlElement general = components.KBDOMCreateChildElement("general");
            components.KBDOMAppendChild(general);
            //    < general >
            //       < code />
            //       < description />
            //    </ general >
            general.KBDOMSetFirstChild(general.KBDOMCreateChildElement("code"));
            general.KBDOMSetFirstChild(general.KBDOMCreateChildElement("description"));
            // Both texts are set only after both children exist, and each child is looked up by
            // name, so the order in which they were inserted does not affect which text goes
            // where.
            general.KBDOMGetFirstChild("code").KBDOMSetInnerText( "General");
            general.KBDOMGetFirstChild("description").KBDOMSetInnerText( "General");
            return entityManager;
        }

        #endregion

        #region Workaround to Change PROPERTY in TRNMODE.FORINSERT to K2BTRNMODE.FORINSERT

        /// <summary>
        /// Every parameter anywhere in the document whose name starts with TrnMode. gets the K2B
        /// prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode pNode in instanceFile.SelectNodes("//parameter"))
            {
                if (pNode.KBDOMGetFirstChild("name").KBDOMGetInnerText().StartsWith("TrnMode."))
                {
                    // For example, TrnMode.ForInsert becomes K2BTrnMode.ForInsert. Replace changes
                    // every occurrence of TrnMode in the name, not only the prefix. The StartsWith
                    // check is case-sensitive, so trnmode.x is left as it is.
                    pNode.KBDOMGetFirstChild("name").KBDOMSetInnerText(pNode.KBDOMGetFirstChild("name").KBDOMGetInnerText().Replace("TrnMode", "K2BTrnMode"));
                }
            }

        }
        #endregion

        #region Workaround to fix empty passed parameters
        /// <summary>
        /// Every parameter anywhere in the document whose name is null or empty is given a name of
        /// two single quotes, which is an empty string literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode pNode in instanceFile.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(pNode.KBDOMGetFirstChild("name").KBDOMGetInnerText()))
                {
                    pNode.KBDOMGetFirstChild("name").KBDOMSetInnerText("''");
                }
            }
        }
        #endregion

        #region Change SDT and BVC variables to Domain in KBDOC

        /// <summary>
        /// Resolves each variable's SDT text against currentModel and rewrites the variable as an
        /// SDT, domain, business component or SDT item reference. Each branch ends with continue,
        /// so the first kind that resolves wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            //basedOn wrong value
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            // The same validation is applied to value, mapping it to onStartValue.
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            // Invalid basedOn references are cleaned against the Domain class before the loop
            // reads the variables.
            this.FixInvalidDomains(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

            //SDT wrong value
            this.ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            // SDT fixes run on both name and SDT before the loop, so the loop reads SDT text that
            // has already been fixed.
            this.FixInvalidSDTs(instanceFile.DocumentElement, "//variables/variable", "name");

            this.FixInvalidSDTs(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // Each variable is tried in this order: an SDT by the plain name, an SDT in
            // GeneXus.Common, a domain, a transaction, and finally an SDT item matched by the part
            // before the first dot.
            foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string basedOn = variable.KBDOMGetFirstChild("SDT").KBDOMGetInnerText();
                // Variables with no SDT text are left unchanged.
                if (basedOn == string.Empty)
                {
                    continue;
                }

                #region SDT

                // Both lookups run before either result is tested, and the unqualified one is
                // preferred when both exist.
                object basedOnSDTModel = this.currentModel.GetObjects(ObjClass.SDT, new QualifiedName(basedOn));
                KBObject basedOnSDTModelGeneXusCommon = (KBObject)this.currentModel.GetObjects(ObjClass.SDT, new QualifiedName("GeneXus.Common", basedOn));
                if (basedOnSDTModel != null)
                {
                    this.ChangeProperty((XmlElement)variable, "SDT", ObjClass.SDT);
                    this.ChangeProperty((XmlElement)variable, "sdt");
                    continue;
                }
                if (basedOnSDTModelGeneXusCommon != null)
                {
                    // The module is appended to the text, so X becomes "X, GeneXus.Common".
                    variable.KBDOMGetFirstChild("SDT").KBDOMSetInnerText(basedOn + ", GeneXus.Common");
                    this.ChangeProperty((XmlElement)variable, "SDT", ObjClass.SDT);
                    this.ChangeProperty((XmlElement)variable, "sdt");
                    continue;
                }

                #endregion

                #region basedOnConversion

                // A name that is not an SDT but is a domain is copied into basedOn, and the
                // variable is switched to the Domain class.
                if (this.currentModel.GetObjects(ObjClass.Domain, new QualifiedName(basedOn)) != null)
                {
                    variable.KBDOMGetFirstChild("basedOn").KBDOMSetInnerText(basedOn);
                    this.ChangeProperty((XmlElement)variable, "basedOn", ObjClass.Domain);
                    // The name is recorded in sdtConvertedToDomain, a collection that lives
                    // outside this method.
                    sdtConvertedToDomain.Add(basedOn);
                    continue;
                }

                Transaction trn = Transaction.Get(this.currentModel, new QualifiedName(basedOn));
                if (trn != null)
                {
                    // Only a transaction flagged as a business component is converted. For any
                    // other transaction the variable is left unchanged, and continue still skips
                    // the SDT item check.
                    if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        this.ChangeProperty((XmlElement)variable, "SDT", "transaction");
                        this.ChangeProperty((XmlElement)variable, "transaction", ObjClass.Transaction);
                        this.ChangeProperty((XmlElement)variable, "businessComponent");
                    }
                    continue;
                }

                #endregion

                #region SDTItem

                // Split always returns at least one element, so [0] holds the whole text when
                // there is no dot. For Order.Line it holds Order.
                string[] basedOnSplited = basedOn.Split('.');
                object basedOnModel = SDT.Get(this.currentModel, new QualifiedName(basedOnSplited[0]));
                SDT basedOnModelGeneXusCommon = (SDT)SDT.Get(this.currentModel, new QualifiedName("GeneXus.Common", basedOnSplited[0]));
                // A match on the first segment only marks the variable as an SDT item; the SDT
                // text keeps its full dotted form.
                if (basedOnModel != null)
                {
                    this.ChangeProperty((XmlElement)variable, "SDT", "sdtItem");
                    this.ChangeProperty((XmlElement)variable, "sdtItem");
                    continue;
                }
                // As with whole SDTs, the GeneXus.Common module is appended to the text when only
                // the module lookup succeeds.
                if (basedOnModelGeneXusCommon != null)
                {
                    variable.KBDOMGetFirstChild("SDT").KBDOMSetInnerText(basedOn + ", GeneXus.Common");
                    this.ChangeProperty((XmlElement)variable, "SDT", "sdtItem");
                    this.ChangeProperty((XmlElement)variable, "sdtItem");
                }

                #endregion
            }

            // Fix KBDOC changing the properties and attributes
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            // Runs after FixVariableBasedOnProperty, which trims names only for its own lookup and
            // copy and leaves the name node itself as it was.
            this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }
        #endregion

        #region Delete WhiteSpace after pname
        /// <summary>
        /// Elements that lack the given property are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement propertyElement in documentElement.SelectNodes(xpath))
            {
                if (propertyElement.KBDOMGetFirstChild(property) == null)
                {
                    continue;
                }
                if (propertyElement.KBDOMGetFirstChild(property).KBDOMGetInnerText().EndsWith(" ", StringComparison.Ordinal))
                {
                    // Replace removes every space in the value, so "my var " becomes "myvar". Only
                    // values that end in a space are changed.
                    propertyElement.KBDOMGetFirstChild(property).KBDOMSetInnerText(propertyElement.KBDOMGetFirstChild(property).KBDOMGetInnerText().Replace(" ", string.Empty));
                }
            }
        }
        #endregion

        #region validate Domain Prority
        /// <summary>
        /// Throws ApplicationException at the first element whose non-empty domain text does not
        /// resolve to a domain in currentModel. Elements with a missing or empty domain node are
        /// skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {

            foreach (XmlElement proparty in rootElement.SelectNodes(xpath))
            {
                if (proparty.KBDOMGetFirstChild("domain") == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(proparty.KBDOMGetFirstChild("domain").KBDOMGetInnerText()))
                {
                    continue;
                }
                // The text is passed through GetDomainName before the lookup, while the error
                // message quotes the raw text together with the XPath.
                if (Domain.Get(this.currentModel, new QualifiedName(this.GetDomainName(proparty.KBDOMGetFirstChild("domain").KBDOMGetInnerText()))) == null)
                {
                    throw new ApplicationException(string.Concat("domain ", proparty.KBDOMGetFirstChild("domain").KBDOMGetInnerText(), " does not exist in knowledge base. OldInstanceXPath =", xpath));
                }
            }
        }
        #endregion

        #region Fix variable basedOn property
        /// <summary>
        /// Fills an empty basedOn with the variable's name when an attribute of that name exists,
        /// then marks basedOn as referring to the Attribute class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                if (variable.KBDOMGetFirstChild(nameAttribute) == null)
                {
                    continue;
                }
                if (variable.KBDOMGetFirstChild(basedOnAttribute) == null)
                {
                    continue;
                }
                // A basedOn that already has text is never overwritten.
                if (!string.IsNullOrEmpty(variable.KBDOMGetFirstChild(basedOnAttribute).KBDOMGetInnerText()))
                {
                    continue;
                }
                // The name is trimmed for the lookup, so " Price " still matches the attribute
                // Price, and the same trimmed value is the one stored.
                if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, variable.KBDOMGetFirstChild(nameAttribute).KBDOMGetInnerText().Trim()) == null)
                {
                    continue;
                }
                variable.KBDOMGetFirstChild(basedOnAttribute).KBDOMSetInnerText(variable.KBDOMGetFirstChild(nameAttribute).KBDOMGetInnerText().Trim());
                this.ChangeProperty(variable, "basedOn", ObjClass.Attribute);
            }
        }
        #endregion
    }
}

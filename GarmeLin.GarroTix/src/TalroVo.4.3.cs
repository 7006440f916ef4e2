/*
 * Rewrites a pattern instance XML document for import into the current model. The methods share
 * two things: the `currentModel` they query for SDTs, domains, attributes and transactions, and
 * the `sdtConvertedToDomain` list, which records every SDT name that resolved to a domain instead.
 * `ChangeVariableDefinition` is the main path: it runs a fixed series of renames and taggings over
 * each `//variables/variable` node, then classifies each variable's `SDT` value by what the model
 * holds under that name. It ends with the `basedOn` and name clean-up passes. The remaining
 * methods rewrite parameter names, build an entity-manager skeleton, or send selection and tab
 * nodes to the print/excel action conversion.
 */
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Builds a detached `entityManager` element holding a single `components/general` entry
		/// whose code and description are both "General". It is created through `levelNode`'s owner
		/// document so the caller can append it there, but it is not attached to `levelNode` here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement components = entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(components);
			XmlElement general = components.OwnerDocument.CreateElement("general");
			components.AppendChild(general);
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("code"));
			general.Attributes.Append(general.OwnerDocument.CreateAttribute("description"));

			general.Attributes["code"].Value = "General";
			general.Attributes["description"].Value = "General";

			return entityManager;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Every `parameter` element anywhere in the document is scanned, and each must carry a
			// `name` attribute or `.Value` throws.
			foreach (XmlNode trnNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (trnNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// `Replace` swaps every occurrence, not just the prefix; for example
					// "TrnMode.Insert" becomes "K2BTrnMode.Insert".
					trnNode.Attributes["name"].Value = trnNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
            foreach (XmlNode parameterValue in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// Only a present but empty `name` is rewritten, to two single quotes; a missing
				// `name` attribute throws instead.
				if (string.IsNullOrEmpty(parameterValue.Attributes["name"].Value))
				{
					parameterValue.Attributes["name"].Value = "''";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
            // The later steps and the loop below address the attributes as `basedOn` and `SDT`, so
            // these renames must run first.
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            SpecifyNodeByAttributeIfNorPresent(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            DirectTag(instanceFile.DocumentElement, "//variables/variable", "name");

            DirectTag(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // Every variable must have an `SDT` attribute at this point, or `.Value` throws;
                // an empty value means there is no type to resolve.
                string sdtName = node.Attributes["SDT"].Value;
                if (sdtName == string.Empty)
                {
                    continue;
                }

                // Resolution tries, in order: an SDT by plain name, an SDT in the GeneXus.Common
                // module, a domain, a transaction, and finally an SDT named by the part before the
                // first dot. The first match wins.
                object sdtB = currentModel.GetObject(ObjClass.SDT, new QualifiedName(sdtName));
                KBObject sdtCm = (KBObject)currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));

                if (sdtB != null)
                {
                    SpecifyNodeByAttributeIfNorPresent((XmlElement)node, "SDT", ObjClass.SDT);
                    DirectTag((XmlElement)node, "sdt");
                }
                else if (sdtCm != null)
                {
                    // A module-qualified name is written back so the reference points into
                    // GeneXus.Common.
                    node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                    SpecifyNodeByAttributeIfNorPresent((XmlElement)node, "SDT", ObjClass.SDT);
                    DirectTag((XmlElement)node, "sdt");
                }
                else if (currentModel.GetObject(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                {
                    node.Attributes["basedOn"].Value = sdtName;
                    SpecifyNodeByAttributeIfNorPresent((XmlElement)node, "basedOn", ObjClass.Domain);
                    // The name is recorded in the shared list so other code can tell that this SDT
                    // became a domain.
                    sdtConvertedToDomain.Add(sdtName);
                }
                else
                {
                    Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));

                    if (transaction != null)
                    {
                        // A transaction that is not a business component leaves the node
                        // unchanged.
                        if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameAttribute((XmlElement)node, "SDT", "transaction");
                            SpecifyNodeByAttributeIfNorPresent((XmlElement)node, "transaction", ObjClass.Transaction);
                            DirectTag((XmlElement)node, "businessComponent");
                        }
                    }
                    else
                    {
                        // `Split` always returns at least one element, the whole name when there
                        // is no dot. So "Customer.Item" looks up the SDT "Customer" as the parent
                        // of an item.
                        string[] sdtSplittedByDots = sdtName.Split(new char[] { '.' });
                        object sdtParent = SDT.Get(currentModel, new QualifiedName(sdtSplittedByDots[0]));
                        SDT sdtGx = (SDT)SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtSplittedByDots[0]));

                        if (sdtParent != null)
                        {
                            RenameAttribute((XmlElement)node, "SDT", "sdtItem");
                            DirectTag((XmlElement)node, "sdtItem");
                        }
                        else if (sdtGx != null)
                        {
                            node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                            RenameAttribute((XmlElement)node, "SDT", "sdtItem");
                            DirectTag((XmlElement)node, "sdtItem");
                        }
                    }
                }
            }

            // `FixVariableBasedOnProperty` trims names itself, so its lookups do not depend on the
            // whitespace pass that follows.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attributes[property] != null)
                {
                    if (node.Attributes[property].Value.EndsWith(" "))
                    {
                        // Only values ending in a space are touched, but then every space is
                        // removed; for example "Total Amount " becomes "TotalAmount".
                        node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
                    }
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            // Nodes with a missing or empty `domain` are skipped. Any other value is passed
            // through `GetDomainName` and must resolve to a domain, or an `ApplicationException`
            // stops the whole pass.
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node.Attributes["domain"] != null)
                {
                    if (!string.IsNullOrEmpty(node.Attributes["domain"].Value))
                    {
                        if (Domain.Get(currentModel, new QualifiedName((string)GetDomainName(node.Attributes["domain"].Value))) == null)
                        {
                            throw new ApplicationException("domain " + node.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement node in rootElement.SelectNodes(xpath))
            {
                if (node.Attributes[nameAttribute] != null)
                {
                    // Only variables whose `basedOn` exists but is empty are filled in; a missing
                    // or non-empty `basedOn` is left as is.
                    if (node.Attributes[basedOnAttribute] == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
                    {
                        continue;
                    }

                    // If the model has an attribute whose name equals the trimmed variable name,
                    // the variable becomes based on that attribute.
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes[nameAttribute].Value.Trim()) != null)
                    {
                        node.Attributes[basedOnAttribute].Value = node.Attributes[nameAttribute].Value.Trim();
                        SpecifyNodeByAttributeIfNorPresent(node, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // These XPaths are absolute, so only `level` elements directly under the `/instance`
            // root are visited.
            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only tabs typed "Tabular" are converted with the flag set; each tab must have a
                // `type` attribute or this comparison throws.
                if (node.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(node, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(node, false);
                }
            }
        }
    }
}

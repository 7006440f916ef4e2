/*
 * Rewrites a pattern instance XML document in place during import so its parameters and variables
 * match the form this importer expects. Parameter names are rewritten directly. Variables get
 * their attributes normalised by helper calls, and then each variable's SDT value is checked
 * against the current model. The first match wins, in this order: SDT, SDT in GeneXus.Common,
 * domain, transaction, and SDT item. After that, an empty basedOn is filled from a model attribute
 * of the same name and spaces are stripped from names. The currentModel field and the
 * sdtConvertedToDomain collection are shared with the rest of the partial class.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Custom Import Methods

		/// <summary>
		/// Every parameter must have a name attribute, or this throws. Replace changes every
		/// occurrence of TrnMode, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
		/// </summary>
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				if (node.Attributes["name"].Value.Contains("TrnMode."))
				{
					node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		/// <summary>
		/// An empty name becomes two single quotes, the literal for an empty string. A missing name
		/// attribute throws.
		/// </summary>
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				if (string.IsNullOrEmpty(node.Attributes["name"].Value))
				{
					node.Attributes["name"].Value = "''";
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// These calls run before the loop, which reads the SDT and basedOn attribute names
			// they pass as targets.
			this.RemoveWrongTypeTagIfNeeded(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			this.RemoveWrongTypeTagIfNeeded(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			this.ChangeGxAttributeToKBObjectValue(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			this.RemoveWrongTypeTagIfNeeded(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			this.ChangeGxAttributeToKBObjectValue(instanceFile.DocumentElement, "//variables/variable", "name");
			this.ChangeGxAttributeToKBObjectValue(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (System.Xml.XmlNode node in instanceFile.SelectNodes("//variables/variable"))
			{
				// Every variable must have an SDT attribute by this point. An empty value means
				// there is nothing to resolve.
				string sdtName = node.Attributes["SDT"].Value;

				if (sdtName == string.Empty)
				{
					continue;
				}

				//SDT
				KBObject sdt = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtName));
				// The second lookup finds the same name inside the GeneXus.Common module. It is
				// only used when the unqualified lookup returns null.
				KBObject commonSdt = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", sdtName));

				if (sdt != null)
				{
					this.ChangeGxTagToKBObject((XmlElement)node, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
					this.RemoveParentElementIfOnlyContainingThis((XmlElement)node, "sdt");
					continue;
				}

				if (commonSdt != null)
				{
					// A module-qualified SDT is written as "Name, GeneXus.Common" before the tag
					// is converted.
					node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
					this.ChangeGxTagToKBObject((XmlElement)node, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
					this.RemoveParentElementIfOnlyContainingThis((XmlElement)node, "sdt");
					continue;
				}

				//Domain
				if (currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtName)) != null)
				{
					// The SDT value actually named a domain, so it is copied to basedOn. The name
					// is recorded in sdtConvertedToDomain for use by other members of the class.
					node.Attributes["basedOn"].Value = sdtName;
					this.ChangeGxTagToKBObject((XmlElement)node, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
					sdtConvertedToDomain.Add(sdtName);
					continue;
				}

				//Business Component
				Jalnora.Genexus.Common.Objects.Transaction transaction = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtName));
				if (transaction != null)
				{
					// Only business component transactions are rewritten. A plain transaction
					// still ends the checks for that variable through the continue below.
					if (((Jalnora.Common.Properties.PropertiesObject)transaction).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						// The SDT tag is first renamed to transaction and then converted to a
						// transaction object reference.
						this.ChangeGxTagToKBObject((XmlElement)node, "SDT", "transaction");
						this.ChangeGxTagToKBObject((XmlElement)node, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
						this.RemoveParentElementIfOnlyContainingThis((XmlElement)node, "businessComponent");
					}
					continue;
				}

				//SDT item
				string[] sdtNameItem = sdtName.Split(new char[] { '.' });
				Jalnora.Genexus.Common.Objects.SDT kbSdt = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtNameItem[0]));
				Jalnora.Genexus.Common.Objects.SDT commonKbSdt = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", sdtNameItem[0]));

				if (kbSdt != null)
				{
					this.ChangeGxTagToKBObject((XmlElement)node, "SDT", "sdtItem");
					this.RemoveParentElementIfOnlyContainingThis((XmlElement)node, "sdtItem");
					continue;
				}

				// If no lookup matches, the variable is left as the earlier helper calls made it.
				if (commonKbSdt != null)
				{
					node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
					this.ChangeGxTagToKBObject((XmlElement)node, "SDT", "sdtItem");
					this.RemoveParentElementIfOnlyContainingThis((XmlElement)node, "sdtItem");
				}
			}

			// This runs after classification, so basedOn values set for domains are not empty and
			// are skipped.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			//Delete white space at end of variables name
			this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement parentElement in documentElement.SelectNodes(xpath))
			{
				if (parentElement.GetAttribute(property) != null)
				{
					// GetAttribute returns an empty string, not null, for a missing attribute.
					// Replace strips every space, including inner ones, so "My Var " becomes
					// "MyVar" and the loop ends after one pass.
					while (parentElement.GetAttribute(property).EndsWith(" "))
					{
						parentElement.SetAttribute(property, parentElement.GetAttribute(property).Replace(" ", string.Empty));
					}
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			// Elements with a missing or empty domain are skipped. Any other value is resolved
			// through GetPropertyValue before the lookup, and an unknown domain aborts with
			// ApplicationException.
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element.Attributes["domain"] == null)
				{
					continue;
				}

				if (string.IsNullOrEmpty(element.Attributes["domain"].Value))
				{
					continue;
				}

				if (Jalnora.Genexus.Common.Objects.Domain.Get(this.currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName((string)base.GetPropertyValue(element.Attributes["domain"].Value))) == null)
				{
					throw new System.ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
            {
                if (variableElement.Attributes[nameAttribute] == null)
                {
                    continue;
                }

                if (variableElement.Attributes[basedOnAttribute] == null)
                {
                    continue;
                }

                // Only variables whose basedOn is present but empty are considered. A variable
                // named like a model attribute gets basedOn set to that attribute, and the tag
                // becomes an attribute reference.
                if (!string.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
                {
                    continue;
                }

                if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, KBObjectNameToInstanceFileAttributeValue(variableElement.Attributes[nameAttribute].Value)) != null)
                {
                    variableElement.Attributes[basedOnAttribute].Value = KBObjectNameToInstanceFileAttributeValue(variableElement.Attributes[nameAttribute].Value);

                    this.ChangeGxTagToKBObject(variableElement, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
                }
            }
        }

        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            //Begin selection in level
            foreach (System.Xml.XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
            {
                // Level selections are always converted with the flag false.
                this.ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            //For level views of tabular type
            foreach (System.Xml.XmlNode viewNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Every tab must have a type attribute. Only "Tabular" tabs (exact, case-sensitive
                // match) pass true; all others pass false.
                if (viewNode.Attributes["type"].Value.Equals("Tabular"))
                {
                    this.ConvertStandardActionPrintAndExcelToModes(viewNode, true);
                    continue;
                }

                this.ConvertStandardActionPrintAndExcelToModes(viewNode, false);
            }
            //For level views of grid type
            //Not needed, grid do not have actions by default
        }

		#endregion
	}
}

/*
 * Rewrites a pattern instance XML document in place so it fits the K2B pattern format. It renames
 * and fills parameter names, resolves variable types against the model in `currentModel`, checks
 * domain references, and passes selections and tabs on to the action-mode conversion. In
 * `ChangeVariableDefinition` the attribute renames run first, then the loop that reads the renamed
 * "SDT" attribute, then the basedOn fix and the space cleanup, which depend on what that loop
 * wrote.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.Custom;

	internal class TalroVo : PatternImportHelper
	{
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                // Only names with the "TrnMode." prefix change: "TrnMode.Insert" becomes
                // "K2BTrnMode.Insert". Every parameter node must have a name attribute, or reading
                // its Value throws.
                if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
            foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
            {
                // A parameter whose name is null or empty gets the literal two-quote string, so
                // the name holds an empty string value instead of nothing.
                if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
                    parameterNode.Attributes["name"].Value = "''";
            }
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			this.MoveElementParentToTheLeft(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			this.MoveElementParentToTheLeft(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			this.SetAttributeOnChildren(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			this.MoveElementParentToTheLeft(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			this.ReplaceResorcesWithSDTandBC(instanceFile.DocumentElement, "//variables/variable", "name");
			this.ReplaceResorcesWithSDTandBC(instanceFile.DocumentElement, "//variables/variable", "SDT");

			// Each non-empty SDT value is resolved in a fixed order: an SDT by plain name, then an
			// SDT in the GeneXus.Common module, then a Domain, then a business-component
			// Transaction, and last an SDT item named by the text before the first dot.
			XmlNodeList variablenodes = instanceFile.DocumentElement.SelectNodes("//variables/variable");
			foreach (XmlNode variablenode in variablenodes)
			{
				XmlElement element = (XmlElement)variablenode;
				string sdtName = element.GetAttribute("SDT");
				if (sdtName != string.Empty)
				{
					// Both SDT lookups run before the checks; the plain-name match wins if both
					// succeed.
					object obj = this.currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(sdtName));
					KBObject sdt2 = this.currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
					if (obj != null)
					{
						this.SetAttributeOnChild(element, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						this.SetAttributeOnChild(element, "sdt");
					}
					else if (sdt2 != null)
					{
						// The module is appended to the stored name, for example "Address" becomes
						// "Address, GeneXus.Common".
						element.SetAttribute("SDT", sdtName + ", GeneXus.Common");
						this.SetAttributeOnChild(element, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						this.SetAttributeOnChild(element, "sdt");
					}
					else if (this.currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(sdtName)) != null)
					{
						// Need to convert given type to Domain
						element.SetAttribute("basedOn", sdtName);
						this.SetAttributeOnChild(element, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
						// The name is recorded so later steps can tell that this SDT reference
						// became a domain.
						sdtConvertedToDomain.Add(sdtName);
					}
					else
					{
						Transaction bc = Transaction.Get(this.currentModel, new QualifiedName(sdtName));
						if (bc != null)
						{
							// A transaction that is not a business component matches here but
							// changes nothing, so its SDT attribute is kept.
							if (bc.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								this.MoveElementAttributeToOtherElement(element, "SDT", "transaction");
								this.SetAttributeOnChild(element, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
								this.SetAttributeOnChild(element, "businessComponent");
							}
						}
						else
						{
							// For "Customer.Item" only "Customer" is looked up, and a match marks
							// the variable as an item of that SDT.
							string[] parts = sdtName.Split('.');
							object sdtByName = Jalnora.Genexus.Common.Objects.SDT.Get(this.currentModel, new QualifiedName(parts[0]));
							Jalnora.Genexus.Common.Objects.SDT sdt = Jalnora.Genexus.Common.Objects.SDT.Get(this.currentModel, new QualifiedName("GeneXus.Common", parts[0]));
							if (sdtByName != null)
							{
								this.MoveElementAttributeToOtherElement(element, "SDT", "sdtItem");
								this.SetAttributeOnChild(element, "sdtItem");
							}
							else if (sdt != null)
							{
								element.SetAttribute("SDT", sdtName + ", GeneXus.Common");
								this.MoveElementAttributeToOtherElement(element, "SDT", "sdtItem");
								this.SetAttributeOnChild(element, "sdtItem");
							}
						}
					}
				}
			}

			// Runs after the loop, so variables already given a domain keep their non-empty
			// basedOn.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement variableElement in documentElement.SelectNodes(xpath))
			{
				if (variableElement.GetAttribute(property) != null)
				{
					// The replace strips every space in the value, so one pass clears the trailing
					// ones and the loop then ends.
					while (variableElement.GetAttribute(property).EndsWith(" "))
					{
						variableElement.SetAttribute(property, variableElement.GetAttribute(property).Replace(" ", string.Empty));
					}
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.HasAttribute("domain") && !string.IsNullOrEmpty(node.GetAttribute("domain")))
				{
					// The lookup stops at the first missing domain and throws an
					// ApplicationException that names the domain and the XPath.
					if (this.currentModel.Objects.Get(new QualifiedName(this.DecodeDataTypeInNode(node.GetAttribute("domain")))) == null)
					{
						throw new System.ApplicationException("domain " + node.GetAttribute("domain") +
							" does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.HasAttribute(nameAttribute))
				{
					if (node.HasAttribute(basedOnAttribute))
					{
						// if basedOn is empty and there is an attribute with the variable name, the variable is based on that attribute.
						if (string.IsNullOrEmpty(node.GetAttribute(basedOnAttribute))
							&& Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, node.GetAttribute(nameAttribute)) != null
							)
						{
							node.SetAttribute(basedOnAttribute, node.GetAttribute(nameAttribute));
							this.SetAttributeOnChild(node, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
						}
					}
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode selectionNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
			}

			foreach (XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// The flag is true only when the tab's type attribute is exactly "Tabular"; every
				// other tab and every selection passes false.
				if (tabNode.Attributes["type"].InnerXml == "Tabular")
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
				else
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
			}
		}
	}
}

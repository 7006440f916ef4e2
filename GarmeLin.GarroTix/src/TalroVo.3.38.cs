/*
 * Rewrites an XML pattern instance document in place so that its parameter names, variable
 * definitions and action nodes line up with objects looked up in currentModel. Each method selects
 * nodes by XPath and edits their attributes. ChangeVariableDefinition chains attribute renames, a
 * per-variable lookup against SDTs, domains and transactions, and then FixVariableBasedOnProperty
 * and DeleteWhiteSpaceAtEndOfVariable, so its later steps rely on the renamed attributes.
 * ValidateDomainProperty only checks and throws, leaving the document unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
		{
			IEnumerator enumerator = instanceFile.SelectNodes("//parameter").GetEnumerator();
			XmlNode xmlNode;
			while (enumerator.MoveNext())
			{
				xmlNode = (XmlNode)enumerator.Current;
				// The match needs the dot, but Replace rewrites every "TrnMode" in the name, so
				// "TrnMode.Insert" becomes "SELDAZOTrnMode.Insert".
				if (xmlNode.Attributes["name"].Value.Contains("TrnMode."))
				{
					xmlNode.Attributes["name"].Value = xmlNode.Attributes["name"].Value.Replace("TrnMode", "SELDAZOTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			IEnumerator enumerator = instanceFile.SelectNodes("//parameter").GetEnumerator();
			XmlNode xmlNode;
			while (enumerator.MoveNext())
			{
				xmlNode = (XmlNode)enumerator.Current;
				// Null or empty names are replaced by the two-character literal '' so the
				// parameter keeps a visible value.
				if (string.IsNullOrEmpty(xmlNode.Attributes["name"].Value))
				{
					xmlNode.Attributes["name"].Value = "''";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// These renames must run before the loop, which reads the "SDT" attribute produced by
			// the sdt-to-SDT rename.
			ReplaceXmlAttributeValue(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			ReplaceXmlAttributeValue(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			SetXmlAttributeOfType(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			ReplaceXmlAttributeValue(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			SetXmlAttributeOfType(instanceFile.DocumentElement, "//variables/variable", "name");
			SetXmlAttributeOfType(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string basedOn = (string)variable.Attributes["SDT"].Value;
				// A variable with no SDT reference is left as the earlier renames made it.
				if (basedOn == string.Empty)
				{
					continue;
				}

				// Both lookups run for every variable; a match on the plain name wins over the
				// GeneXus.Common one.
				KBObject sdt = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName(basedOn));
				KBObject genexusCommonSdt = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName("GeneXus.Common", basedOn));
				if (sdt != null)
				{
					SetXmlAttributeOfType((XmlElement)variable, "SDT", ObjClass.SDT);
					ChangeXmlAttribute((XmlElement)variable, "sdt");
				}
				else if (genexusCommonSdt != null)
				{
					// Qualifies the reference with its module, so "Customer" becomes "Customer,
					// GeneXus.Common".
					variable.Attributes["SDT"].Value = basedOn + ", GeneXus.Common";
					SetXmlAttributeOfType((XmlElement)variable, "SDT", ObjClass.SDT);
					ChangeXmlAttribute((XmlElement)variable, "sdt");
				}
				else if (KBObject.Get(currentModel, ObjClass.Domain, new QualifiedName(basedOn)) != null)
				{
					// The name was not an SDT but matches a domain, so it becomes the basedOn
					// value and is recorded in sdtConvertedToDomain.
					variable.Attributes["basedOn"].Value = basedOn;
					SetXmlAttributeOfType((XmlElement)variable, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(basedOn);
				}
				else
				{
					Transaction KBtransaction = Transaction.Get(currentModel, new QualifiedName(basedOn));
					if (KBtransaction != null)
					{
						// Only business-component transactions are converted; a plain transaction
						// leaves the variable unchanged.
						if (KBtransaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							ReplaceXmlAttributeValue((XmlElement)variable, "SDT", "transaction");
							SetXmlAttributeOfType((XmlElement)variable, "transaction", ObjClass.Transaction);
							ChangeXmlAttribute((XmlElement)variable, "businessComponent");
						}
					}
					else
					{
						// Treats the name as an SDT item path: for "Order.Line" the parent "Order"
						// is looked up.
						string[] nameParts = basedOn.Split(new char[] { '.' });
						SDT parentSdt = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
						SDT genexusCommonParentSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
						if (parentSdt != null)
						{
							ReplaceXmlAttributeValue((XmlElement)variable, "SDT", "sdtItem");
							ChangeXmlAttribute((XmlElement)variable, "sdtItem");
						}
						else if (genexusCommonParentSdt != null)
						{
							// The module suffix is added before the attribute is renamed to
							// sdtItem, so the qualified name carries over.
							variable.Attributes["SDT"].Value = basedOn + ", GeneXus.Common";
							ReplaceXmlAttributeValue((XmlElement)variable, "SDT", "sdtItem");
							ChangeXmlAttribute((XmlElement)variable, "sdtItem");
						}
					}
				}
			}

			// Runs after the loop so only variables whose basedOn is still empty are matched
			// against model attributes by name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			IEnumerator enumerator = documentElement.SelectNodes(xpath).GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;
				if (xmlElement.Attributes[property] != null)
				{
					if (xmlElement.Attributes[property].Value.EndsWith(" "))
					{
						// Replace strips every space, not only the trailing one, so "My Var "
						// becomes "MyVar".
						xmlElement.Attributes[property].Value = xmlElement.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			IEnumerator enumerator = rootElement.SelectNodes(xpath).GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;
				// Missing or empty domain attributes are skipped; the name is qualified through
				// GetModelQualifiedName before the lookup.
				if (xmlElement.Attributes["domain"] != null
					&& !string.IsNullOrEmpty(xmlElement.Attributes["domain"].Value)
					&& Domain.Get(currentModel, new QualifiedName(GetModelQualifiedName(xmlElement.Attributes["domain"].Value))) == null)
				{
					// Stops at the first unknown domain, and the message carries the XPath so the
					// failing instance section can be traced.
					throw new ApplicationException("domain " + xmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			IEnumerator enumerator = rootElement.SelectNodes(xpath).GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement variable = (XmlElement)enumerator.Current;
				if (variable.Attributes[nameAttribute] != null
					&& variable.Attributes[basedOnAttribute] != null
					&& string.IsNullOrEmpty(variable.Attributes[basedOnAttribute].Value))
				{
					// basedOn is filled only when a model attribute with the variable's name
					// exists; otherwise it stays empty.
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GetModelObjectName(variable.Attributes[nameAttribute].Value)) != null)
					{
						variable.Attributes[basedOnAttribute].Value = GetModelObjectName(variable.Attributes[nameAttribute].Value);
						SetXmlAttributeOfType(variable, "basedOn", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode actionsXmlNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				// Selection nodes are always converted with false as the second argument.
				ConvertStandardActionPrintAndExcelToModes(actionsXmlNode, false);
			}

			foreach (XmlNode groupXmlNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Tab nodes pass true only when their type is exactly "Tabular".
				ConvertStandardActionPrintAndExcelToModes(groupXmlNode, groupXmlNode.Attributes["type"].Value == "Tabular");
			}
		}
	}
}

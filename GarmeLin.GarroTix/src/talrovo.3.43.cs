/*
 * Rewrites a pattern instance XML document in place, mostly by renaming attributes and changing
 * attribute values on nodes chosen by XPath. Many steps look names up in base.currentModel to
 * decide how a reference should be rewritten. ChangeVariableDefinition first renames and marks the
 * attributes of every variable, then sorts each SDT reference into an SDT, a domain, a business
 * component or an SDT item, and last fills empty basedOn values and strips spaces from names.
 * Names turned into domains are added to the shared sdtConvertedToDomain collection.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Common.Framework.Xml;
using Jalnora.Architecture.Common.Mappings;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Layers;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts.Attributes;
namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
			{
				bool isTrnMode = parameterNode.SelectSingleNode("@name").Value.StartsWith("TrnMode.");
				if (isTrnMode)
				{
					// Replace changes every "TrnMode" in the name, so "TrnMode.Insert" becomes
					// "K2BTrnMode.Insert".
					parameterNode.SelectSingleNode("@name").Value = parameterNode.SelectSingleNode("@name").Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlElement item in instanceFile.SelectNodes("//parameter"))
			{
				bool flag = string.IsNullOrEmpty(item.SelectSingleNode("@name").Value);
				if (flag)
				{
					// An empty name becomes the literal two single quotes, which is an empty
					// string expression.
					item.SelectSingleNode("@name").Value = "''";
				}
			}
		}

		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			XmlElement documentElement = instanceFile.DocumentElement;
			// The domain attribute must become basedOn before the basedOn values are marked as
			// Domain references.
			base.RenameXmlAttribute(documentElement, "//variables/variable", "domain", "basedOn");
			base.RenameXmlAttribute(documentElement, "//variables/variable", "value", "onStartValue");
			base.UpdateXmlNodeWithQuestionMark(documentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			base.RenameXmlAttribute(documentElement, "//variables/variable", "sdt", "SDT");
			base.UpdateXmlNodeWithNotRelatedAlias(documentElement, "//variables/variable", "name");
			base.UpdateXmlNodeWithNotRelatedAlias(documentElement, "//variables/variable", "SDT");
			// Each non-empty SDT value is tried in a fixed order: a local SDT, an SDT in the
			// GeneXus.Common module, a domain, a transaction, and then the part before the first
			// dot as a parent SDT. The first match wins.
			foreach (XmlElement item in documentElement.SelectNodes("//variables/variable"))
			{
				string text = item.SelectSingleNode("@SDT").Value;
				if (text == string.Empty)
				{
					continue;
				}
				object sdt = base.currentModel.Get(ObjClass.SDT, new QualifiedName(text));
				KBObject commonSdt = (KBObject)base.currentModel.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", text));
				if (sdt != null)
				{
					base.UpdateXmlNodeWithQuestionMark(item, "SDT", ObjClass.SDT);
					base.UpdateXmlNodeWithNotRelatedAlias(item, "sdt");
					continue;
				}
				if (commonSdt != null)
				{
					// A Common SDT is written with its module appended, so "Address" becomes
					// "Address, GeneXus.Common".
					item.SelectSingleNode("@SDT").Value = text + ", GeneXus.Common";
					base.UpdateXmlNodeWithQuestionMark(item, "SDT", ObjClass.SDT);
					base.UpdateXmlNodeWithNotRelatedAlias(item, "sdt");
					continue;
				}
				if (base.currentModel.Get(ObjClass.Domain, new QualifiedName(text)) != null)
				{
					// The SDT name moves into basedOn, so the variable is treated as based on that
					// domain.
					item.SelectSingleNode("@basedOn").Value = text;
					base.UpdateXmlNodeWithQuestionMark(item, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(text);
					continue;
				}
				Transaction transaction = (Transaction)base.currentModel.Get(new QualifiedName(text));
				if (transaction != null)
				{
					// Only transactions with the business component property become business
					// component references; other transactions are left as they are.
					if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						base.RenameXmlAttribute(item, "SDT", "transaction");
						base.UpdateXmlNodeWithQuestionMark(item, "transaction", ObjClass.Transaction);
						base.UpdateXmlNodeWithNotRelatedAlias(item, "businessComponent");
					}
					continue;
				}
				// For "Invoice.Line", array[0] is "Invoice", and the variable is renamed to an
				// sdtItem reference if Invoice is found locally or in GeneXus.Common.
				string[] array = text.Split('.');
				object parentSdt = base.currentModel.Get(new QualifiedName(array[0]));
				SDT commonParentSdt = (SDT)base.currentModel.Get(new QualifiedName("GeneXus.Common", array[0]));
				if (parentSdt != null)
				{
					base.RenameXmlAttribute(item, "SDT", "sdtItem");
					base.UpdateXmlNodeWithNotRelatedAlias(item, "sdtItem");
				}
				else if (commonParentSdt != null)
				{
					item.SelectSingleNode("@SDT").Value = text + ", GeneXus.Common";
					base.RenameXmlAttribute(item, "SDT", "sdtItem");
					base.UpdateXmlNodeWithNotRelatedAlias(item, "sdtItem");
				}
			}
			// This runs after the loop, so basedOn values set there are not overwritten, and only
			// empty ones are filled from the variable name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement item in documentElement.SelectNodes(xpath))
			{
				// Only a value that ends in a space is changed, but Replace then removes every
				// space in it, so "My Var " becomes "MyVar".
				bool flag = item.Attributes[property] != null && item.Attributes[property].Value.EndsWith(" ");
				if (flag)
				{
					item.Attributes[property].Value = item.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement item in rootElement.SelectNodes(xpath))
			{
				bool flag2 = item.SelectSingleNode("@domain") != null;
				if (flag2 && !string.IsNullOrEmpty(item.SelectSingleNode("@domain").Value))
				{
					// The domain name is made unqualified before the lookup, and the first missing
					// domain stops the whole run with an exception.
					bool flag = base.currentModel.Get(new QualifiedName(GetCorrectUnqualifiedName(item.SelectSingleNode("@domain").Value))) == null;
					if (flag)
					{
						throw new ApplicationException("domain " + item.SelectSingleNode("@domain").Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}

		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement item in rootElement.SelectNodes(xpath))
			{
				// Variables that lack either attribute are skipped.
				bool flag = item.Attributes[nameAttribute] == null || item.Attributes[basedOnAttribute] == null;
				if (!flag)
				{
					bool flag2 = string.IsNullOrEmpty(item.Attributes[basedOnAttribute].Value);
					if (flag2)
					{
						// The variable name is used as the basedOn value only when the model holds
						// an object with that unqualified name. The value is then marked as an
						// Attribute reference.
						bool flag3 = base.currentModel.Get(new QualifiedName(GetCorrectUnqualifiedName(item.Attributes[nameAttribute].Value))) != null;
						if (flag3)
						{
							item.Attributes[basedOnAttribute].Value = GetCorrectUnqualifiedName(item.Attributes[nameAttribute].Value);
							base.UpdateXmlNodeWithQuestionMark(item, "basedOn", ObjClass.Attribute);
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
				// Tabs of type "Tabular" are passed true and every other tab is passed false. Each
				// selection under a level is also passed false.
				if (tabNode.SelectSingleNode("@type").Value != "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
					continue;
				}
				ConvertStandardActionPrintAndExcelToModes(tabNode, true);
			}
		}
	}
}

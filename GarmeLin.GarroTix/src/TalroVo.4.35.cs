/*
 * Rewrites a pattern instance XML document in place so that its parameters and variable
 * definitions resolve against objects in the current model. Each public method walks nodes chosen
 * by an XPath and edits their attributes. ChangeVariableDefinition runs the variable pipeline in a
 * fixed order, looking up SDTs, domains, transactions and attributes through currentModel, and
 * then finishes with the basedOn and whitespace passes defined further down. Unresolved domains
 * found by ValidateDomainProperty stop the import with an exception.
 */
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Ide;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Windows.Forms;
using Artech.Common.Framework.Log;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Every parameter node must carry a name attribute, or the access below throws a
			// NullReferenceException.
			foreach (XmlNode trnModeNode in instanceFile.SelectNodes("//parameter"))
			{
				if (trnModeNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// Replace changes every occurrence, not only the prefix, so "TrnMode.Insert"
					// becomes "K2BTrnMode.Insert".
					trnModeNode.Attributes["name"].Value = trnModeNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode trnMode in instanceFile.SelectNodes("//parameter"))
			{
				// An empty name becomes two single quotes, so the parameter holds an empty string
				// literal instead of nothing.
				if (String.IsNullOrEmpty(trnMode.Attributes["name"].Value))
				{
					trnMode.Attributes["name"].Value = "''";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The helper passes run before the loop, which then reads the SDT attribute on each
			// variable.
			FixVariableDomain(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			FixVariableDomain(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			FixDomain(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			FixVariableDomain(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			FixDeprecatedDomainAttributes(instanceFile.DocumentElement, "//variables/variable", "name");
			FixDeprecatedDomainAttributes(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlElement variable in instanceFile.SelectNodes("//variables/variable"))
			{
				string attbOrDomain = variable.Attributes["SDT"].Value;
				// Variables with an empty SDT keep whatever the earlier passes set.
				if (attbOrDomain == string.Empty)
				{
					continue;
				}

				Jalnora.Architecture.Common.Objects.KBObject tr = currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName(attbOrDomain));

				// The same name is also looked up in the GeneXus.Common module, so a local SDT
				// takes priority over a common one.
				Jalnora.Genexus.Common.Objects.SDT sdtDomainAttribute = (Jalnora.Genexus.Common.Objects.SDT)currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", attbOrDomain));
				if (tr != null)
				{
					FixVariable(variable, "SDT", ObjClass.SDT);
					FixVariable(variable, "sdt");
				}
				else if (sdtDomainAttribute != null)
				{
					variable.Attributes["SDT"].Value = attbOrDomain + ", GeneXus.Common";
					FixVariable(variable, "SDT", ObjClass.SDT);
					FixVariable(variable, "sdt");
				}
				else if (currentModel.GetObject(ObjClass.Domain, new Jalnora.Architecture.Common.Objects.QualifiedName(attbOrDomain)) != null)
				{
					variable.Attributes["basedOn"].Value = attbOrDomain;
					FixVariable(variable, "basedOn", ObjClass.Domain);
					// The converted name is recorded in sdtConvertedToDomain, which the rest of
					// the class can consult.
					sdtConvertedToDomain.Add(attbOrDomain);
				}
				else
				{
					Transaction trn = (Transaction)currentModel.GetObject(ObjClass.Transaction, new Jalnora.Architecture.Common.Objects.QualifiedName(attbOrDomain));
					if (trn == null)
					{
						// A dotted reference such as "Customer.Item" is resolved by its first
						// part, "Customer", and the variable is treated as an SDT item.
						string[] splitAttb = attbOrDomain.Split('.');

						Jalnora.Architecture.Common.Objects.KBObject sdt = currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName(splitAttb[0]));
						Jalnora.Genexus.Common.Objects.SDT commonSdt = (Jalnora.Genexus.Common.Objects.SDT)currentModel.GetObject(ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", splitAttb[0]));
						if (sdt != null)
						{
							FixVariable(variable, "SDT", "sdtItem");
							FixVariable(variable, "sdtItem");
						}
						else if (commonSdt != null)
						{
							variable.Attributes["SDT"].Value = attbOrDomain + ", GeneXus.Common";
							FixVariable(variable, "SDT", "sdtItem");
							FixVariable(variable, "sdtItem");
						}
					}
					else
					{
						// A transaction that is not a business component leaves the variable
						// unchanged.
						if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							FixVariable(variable, "SDT", "transaction");
							FixVariable(variable, "transaction", ObjClass.Transaction);
							FixVariable(variable, "businessComponent");
						}
					}
				}
			}

			// The basedOn pass runs after the loop, so it only fills values that are still empty.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement variable in documentElement.SelectNodes(xpath))
			{
				if (variable.Attributes[property] != null)
				{
					// Replace strips every space, not only trailing ones, so "My Var " becomes
					// "MyVar" after a single pass.
					while (variable.Attributes[property].Value.EndsWith(" "))
					{
						variable.Attributes[property].Value = variable.Attributes[property].Value.Replace(" ", string.Empty);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement prop in rootElement.SelectNodes(xpath))
			{
				// An empty domain counts as valid, and elements without a domain attribute are
				// skipped.
				if (prop.Attributes["domain"] != null && string.IsNullOrEmpty(prop.Attributes["domain"].Value))
				{
					continue;
				}

				if (prop.Attributes["domain"] != null && currentModel.GetObject(ObjClass.Domain, new Jalnora.Architecture.Common.Objects.QualifiedName(ConvertDomainNameToQualifiedName(prop.Attributes["domain"].Value))) == null)
				{
					// The message includes the XPath so the failing part of the instance can be
					// located.
					throw new ApplicationException("domain " + prop.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement prop in rootElement.SelectNodes(xpath))
			{
				// The attribute lookup uses the name with its last part trimmed, and basedOn is
				// filled only when that attribute exists in the model.
				if (prop.Attributes[nameAttribute] != null && prop.Attributes[basedOnAttribute] != null && string.IsNullOrEmpty(prop.Attributes[basedOnAttribute].Value))
				{
					if (currentModel.GetObject(ObjClass.Attribute, new Jalnora.Architecture.Common.Objects.QualifiedName(TrimlastPartOfDomainName(prop.Attributes[nameAttribute].Value))) != null)
					{
						prop.Attributes[basedOnAttribute].Value = TrimlastPartOfDomainName(prop.Attributes[nameAttribute].Value);
						FixVariable(prop, "basedOn", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
			}

			foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Every tab must have a type attribute. Only "Tabular" tabs pass true to the
				// overload, while selections and all other tab types pass false.
				if (xmlNode.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
				}
			}
		}
	}
}

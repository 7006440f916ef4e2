/*
 * Rewrites an imported pattern instance XML document in place. Parameter names are renamed, and
 * variable definitions are reshaped so that object names become keys resolved against
 * currentModel. ChangeVariableDefinition first renames attributes, then classifies each variable's
 * SDT value, and only after that runs FixVariableBasedOnProperty and
 * DeleteWhiteSpaceAtEndOfVariable. Domain fallbacks are recorded in the shared
 * sdtConvertedToDomain collection.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{ 
			foreach(XmlNode rule in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// Only names containing "TrnMode." change, and Replace rewrites every "TrnMode" in
				// the name, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (rule.Attributes["name"].Value.Contains("TrnMode.")) 
				{
					rule.Attributes["name"].Value = rule.Attributes["name"].Value.Replace("TrnMode","K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{ 
			foreach(XmlNode rule in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if ((rule.Attributes["name"].Value == "")) 
				{
					// An empty name becomes the two-character literal of two single quotes.
					rule.Attributes["name"].Value = "''";
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile) 
		{
			// The renames must come first, so that ObjectNameToKey below finds the domain name
			// under basedOn.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ObjectNameToKey(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			// The loop reads the SDT attribute's Value directly, so every variable needs these
			// attributes to be present.
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlElement xmlElement4 in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
                string strVar = xmlElement4.Attributes["SDT"].Value;
				if (strVar != string.Empty)
				{
					KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(strVar));
					// Each name is looked up both at the root and inside the GeneXus.Common
					// module; a root match wins when both exist.
					KBObject sdt2 = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", strVar));
					if (sdt != null)
					{
						ObjectNameToKey(xmlElement4, "SDT", ObjClass.SDT);
						RemoveAttribute(xmlElement4, "sdt");
					}
					else
					{
						if (sdt2 != null)
						{
							// The module is appended as "Name, GeneXus.Common" before keying, so
							// that the key resolves to the module object.
							xmlElement4.Attributes["SDT"].Value = strVar + ", GeneXus.Common";
							ObjectNameToKey(xmlElement4, "SDT", ObjClass.SDT);
							RemoveAttribute(xmlElement4, "sdt");
						}
						else
						{
							// If the name is neither kind of SDT, a domain of that name is tried
							// next, and the variable is based on it.
							if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(strVar)) != null)
							{
								xmlElement4.SetAttribute("basedOn", strVar);
								ObjectNameToKey(xmlElement4, "basedOn", ObjClass.Domain);
								sdtConvertedToDomain.Add(strVar);
							}
							else
							{
								Transaction transaction = Transaction.Get(currentModel, new QualifiedName(strVar));
								if (transaction != null)
								{
									// A transaction counts only if it is a business component;
									// other transactions leave the variable unchanged.
									if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
									{
										RenameAttribute(xmlElement4, "SDT", "transaction");
										ObjectNameToKey(xmlElement4, "transaction", ObjClass.Transaction);
										RemoveAttribute(xmlElement4, "businessComponent");
									}
								}
								else
								{
									// The value may name a collection item, for example
									// "Customers.Item", and only the first segment, "Customers",
									// is looked up.
									string[] text = strVar.Split(new char[]
									{
										'.'
									});
									SDT sdt3 = SDT.Get(currentModel, new QualifiedName(text[0]));
									SDT sdt4 = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", text[0]));
									if (sdt3 != null)
									{
										RenameAttribute(xmlElement4, "SDT", "sdtItem");
										RemoveAttribute(xmlElement4, "sdtItem");
									}
									else
									{
										if (sdt4 != null)
										{
											xmlElement4.Attributes["SDT"].Value = strVar + ", GeneXus.Common";
											RenameAttribute(xmlElement4, "SDT", "sdtItem");
											RemoveAttribute(xmlElement4, "sdtItem");
										}
									}
								}
							}
						}
					}
				}
			}
			// This runs after the loop, so a variable still lacking basedOn can fall back to an
			// attribute with the same name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach(XmlElement xmlElement in documentElement.SelectNodes(xpath))
			{
				if (xmlElement.Attributes[property] != null)
				{
                    if (xmlElement.Attributes[property].Value.EndsWith(" "))
                    {
                        // Replace strips every space, not only trailing ones, so "My Var " becomes
                        // "MyVar".
                        xmlElement.Attributes[property].Value = xmlElement.Attributes[property].Value.Replace(" ", string.Empty);
                    }
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
		 	foreach(XmlElement xmlElement in rootElement.SelectNodes(xpath))
			{
				// A missing or empty domain is skipped, and only a non-empty name that is absent
				// from the model stops the import.
				if (xmlElement.Attributes["domain"] != null)
				{
					if (!string.IsNullOrEmpty(xmlElement.Attributes["domain"].Value))
					{
						// GetDomainName transforms the stored value before the lookup, while the
						// exception message reports the raw value and the XPath.
						if (Domain.Get(currentModel, new QualifiedName(GetDomainName(xmlElement.Attributes["domain"].Value))) == null)
						{
							throw new ApplicationException("domain " + xmlElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
						}
					}
				}
			}
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement xmlElement in rootElement.SelectNodes(xpath))
			{
				if (xmlElement.Attributes[nameAttribute] != null && xmlElement.Attributes[basedOnAttribute] != null)
				{ 			
					// Only an empty basedOn is filled, so explicit values are never overwritten.
					if (string.IsNullOrEmpty(xmlElement.Attributes[basedOnAttribute].Value))
                    {
                        // The name is trimmed before the lookup, so "CustomerId " still matches
                        // attribute CustomerId, because trailing spaces are removed only later.
                        if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, xmlElement.Attributes[nameAttribute].Value.Trim()) != null)
                        {							
							xmlElement.Attributes[basedOnAttribute].Value = xmlElement.Attributes[nameAttribute].Value.Trim();
							ObjectNameToKey(xmlElement, "basedOn", ObjClass.Attribute);
						}
					}
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selection nodes are always converted with false as the flag.
			foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
			}
			foreach (XmlNode xmlNode2 in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// For tabs, the flag is true only when the type is exactly "Tabular".
				if (xmlNode2.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode2, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode2, false);
				}
			}
		}
	}
}

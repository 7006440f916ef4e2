/*
 * Rewrites an imported pattern instance XML document in place so that its parameters, variables
 * and standard actions fit the newer pattern format. Each method selects nodes by XPath and edits
 * attribute values directly, without creating or removing nodes. ChangeVariableDefinition is the
 * main path: it renames variable attributes, then resolves each variable's SDT text against
 * currentModel to decide its type, and records names that resolved to domains in
 * sdtConvertedToDomain. It finishes by calling FixVariableBasedOnProperty and
 * DeleteWhiteSpaceAtEndOfVariable, so those clean-ups see the already renamed attributes.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using Artech.Common.Diagnostics;
using Artech.Common.Framework.IO;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.WorkWithDevicesV3;
using Jalnora.SELDAZO.ObjectDesigner.WorkWithDevicesV3.Importer;

using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers.Text;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.CrossPlatform;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
		//In the old pattern, Do Nothing Action is TrnMode.Do any , in the new pattern is K2BTrnMode.do any
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// The "//parameter" XPath matches every parameter element at any depth, not only those
			// under a particular level.
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// Replace swaps every occurrence of "TrnMode" in the name, so "TrnMode.DoAny"
					// becomes "K2BTrnMode.DoAny".
					parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// An empty name is replaced by the two-character literal '' (two single quotes),
				// so the parameter carries an explicit empty-string value.
				if (String.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
				{
					parameterNode.Attributes["name"].Value = "''";
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The renames run first so that the later steps find the values under basedOn,
			// onStartValue and SDT rather than the old names.
			ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ChangeKBObject(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			ChangeAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			// The read of the SDT attribute in the loop below follows these EnsureAttribute calls
			// on name and SDT.
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string sdtPath = (string)variableNode.Attributes["SDT"].Value;

				// Variables with no SDT text are left as they are.
				if (!String.IsNullOrEmpty(sdtPath))
				{
					// Two lookups are made: one by the plain name and one under the GeneXus.Common
					// module. The plain name wins when both exist.
					object sdtBasedOnObj = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtPath));
					Jalnora.Architecture.Common.Objects.KBObject sdtGeneXusObj = (Jalnora.Architecture.Common.Objects.KBObject)currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", sdtPath));
					if (sdtBasedOnObj != null)
					{
						ChangeKBObject((XmlElement)variableNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						SetVariableType((XmlElement)variableNode, "sdt");
					}
					else if (sdtGeneXusObj != null)
					{
						// The module suffix is appended so the reference names the module object;
						// for example "Messages" becomes "Messages, GeneXus.Common".
						variableNode.Attributes["SDT"].Value = sdtPath + ", GeneXus.Common";
						ChangeKBObject((XmlElement)variableNode, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
						SetVariableType((XmlElement)variableNode, "sdt");
					}
					else
					{
						// This is reached only when neither SDT lookup matched, and it tries a
						// domain with the same name.
						object sdtBasedOnDomain = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new Jalnora.Architecture.Common.Objects.QualifiedName(sdtPath));
						if (sdtBasedOnDomain != null)
						{
							//Some SDT can be converted into a Domain when is defined in Advanced mode
							variableNode.Attributes["basedOn"].Value = sdtPath;
							ChangeKBObject((XmlElement)variableNode, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
							// The name is recorded so that later conversion steps can tell which
							// SDT references became domains.
							sdtConvertedToDomain.Add(sdtPath);
						}
						else
						{
							Transaction trn = (Transaction)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName(sdtPath));
							if (trn != null)
							{
								// Only transactions marked as business components are rewritten.
								// Other transactions keep their SDT value unchanged.
								if (trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
								{
									ModifyDefinitonNodeToFitLanviRa((XmlElement)variableNode, "SDT", "transaction");
									ChangeKBObject((XmlElement)variableNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
									SetVariableType((XmlElement)variableNode, "businessComponent");
								}
							}
							else
							{
								// An item path is reduced to its first segment for lookup; for
								// example "Customer.Item" is looked up as "Customer", while the
								// full path stays in the SDT attribute.
								string[] sdtPathParts = sdtPath.Split(new char[] { '.' });
								object sdtObjBC = currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName(sdtPathParts[0]));
								Jalnora.Genexus.Common.Objects.SDT sdtGeneXusItemObj = (Jalnora.Genexus.Common.Objects.SDT)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName("GeneXus.Common", sdtPathParts[0]));
								if (sdtObjBC != null)
								{
									ModifyDefinitonNodeToFitLanviRa((XmlElement)variableNode, "SDT", "sdtItem"); //needed to LanviRa
									SetVariableType((XmlElement)variableNode, "sdtItem");
								}
								else if (sdtGeneXusItemObj != null)
								{
									// As with whole SDTs, a match found only under GeneXus.Common
									// gets the module suffix before being marked as an sdtItem.
									variableNode.Attributes["SDT"].Value = sdtPath + ", GeneXus.Common";
									ModifyDefinitonNodeToFitLanviRa((XmlElement)variableNode, "SDT", "sdtItem"); //needed to LanviRa
									SetVariableType((XmlElement)variableNode, "sdtItem");
								}
							}
						}
					}
				}
			}

			// This runs after the SDT pass, so only variables whose basedOn is still empty are
			// filled from attributes.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement nodeElement in documentElement.SelectNodes(xpath))
			{
				// The check only triggers on a trailing space, but Replace then removes every
				// space in the value; "My Var " becomes "MyVar".
				if (nodeElement.Attributes[property] != null && nodeElement.Attributes[property].Value.EndsWith(" "))
				{
					nodeElement.Attributes[property].Value = nodeElement.Attributes[property].Value.Replace(" ", String.Empty);
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				// Missing or empty domain attributes are skipped. Only named domains are checked
				// against the model.
				if (variableElement.Attributes["domain"] != null && !String.IsNullOrEmpty(variableElement.Attributes["domain"].Value))
				{
					if (PatternsHelper.GetKBObject(currentModel, new Jalnora.Architecture.Common.Objects.QualifiedName(PatternsHelper.GetVariableBasedOnForEnableKey(this, variableElement.Attributes["domain"].Value))) == null)
					{
						// The first unknown domain throws and stops the loop, so later variables
						// are not checked. The message includes the XPath to locate the source.
						throw new System.ApplicationException("domain " + variableElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				if (variableElement.Attributes[nameAttribute] != null && variableElement.Attributes[basedOnAttribute] != null)
				{
					if (String.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
					{
						// The name is trimmed before lookup; for example a variable named
						// "CustomerId " with an empty basedOn gets basedOn "CustomerId" when the
						// model has that attribute.
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variableElement.Attributes[nameAttribute].Value.Trim()) != null)
						{
							//pega o basedon da variável
							variableElement.Attributes[basedOnAttribute].Value = variableElement.Attributes[nameAttribute].Value.Trim();
							// The literal "basedOn" is used here rather than basedOnAttribute,
							// which matches the argument ChangeVariableDefinition passes.
							ChangeKBObject(variableElement, "basedOn",  Jalnora.Genexus.Common.ObjClass.Attribute);
						}
					}
				}
			}
		}

		//when page is printer and excel export, it should to be converted according to new LanviRa
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selection nodes are always converted with the flag set to false.
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(parameterNode, false);
			}

			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// The flag is true only for tabs whose type attribute is exactly "Tabular". Every
				// other tab type gets false.
				if (parameterNode.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(parameterNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(parameterNode, false);
				}
			}

		}
    }
}

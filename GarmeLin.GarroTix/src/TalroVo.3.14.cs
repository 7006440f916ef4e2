/*
 * Rewrites an imported pattern instance XML document in place so that it matches the current
 * knowledge base, which it reads through currentModel. It builds a default entity manager element,
 * renames TrnMode parameters, replaces empty parameter names, and turns action nodes under
 * selections and tabs into modes. ChangeVariableDefinition does most of the work: it renames
 * variable child elements, then resolves each SDT name against the model as an SDT, domain,
 * business component transaction or SDT item. Afterwards it fills empty basedOn values from
 * attributes and strips spaces from names.
 */
using System;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Packages.Common;
using Artech.Architecture.Common.Objects;
using System.Runtime.CompilerServices;
using Artech.Common.Helpers.Connections;
using Artech.Architecture.Common.Collections;
using Artech.Common;
using Artech.Common.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using GarmeLin.K2B.Common;
using Artech.Packages.Common.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parsing;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Common.Util;
using Artech.Common.Parsing;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.IO;
using GarmeLin.K2B.Common.Constants;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Util.Exceptions;
using Artech.Genexus.Common.Descriptors.Abstractions;
using Jalnora.SELDAZO.Common.TypeDescriptors;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Builds entityManager &gt; components &gt; general, with code and description both set to
		/// "General". The element is created in levelNode's document but not appended anywhere, so
		/// the caller must insert the returned element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement entityManager = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsParent = (XmlElement)entityManager.OwnerDocument.CreateElement("components");
			entityManager.AppendChild(componentsParent);
			XmlElement messageContainer = (XmlElement)componentsParent.OwnerDocument.CreateElement("general");
			componentsParent.AppendChild(messageContainer);
			messageContainer.AppendChild(messageContainer.OwnerDocument.CreateElement("code"));
			messageContainer.AppendChild(messageContainer.OwnerDocument.CreateElement("description"));
			messageContainer["code"].InnerText = "General";
			messageContainer["description"].InnerText = "General";
			return (XmlElement)entityManager;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
			{
				// Only names that start with "TrnMode." are changed, but Replace rewrites every
				// occurrence, so "TrnMode.Insert" becomes "K2BTrnMode.Insert". Every parameter
				// must have a name child or this throws NullReferenceException.
				if (parameterNode["name"].InnerText.StartsWith("TrnMode."))
				{
					parameterNode["name"].InnerText = parameterNode["name"].InnerText.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.SelectNodes("//parameter"))
			{
				if (String.IsNullOrEmpty(parameterNode["name"].InnerText))
				{
					// An empty name becomes two single quotes, a quoted empty string literal.
					parameterNode["name"].InnerText = "''";
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// Elements are renamed before any key conversion, so basedOn already exists when
			// ConvertNameToKey runs on it.
			this.RenameElement(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			this.RenameElement(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			this.ConvertNameToKey(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			this.RenameElement(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			// Name and SDT are added for every variable before the loop reads
			// variableNode["SDT"].InnerText.
			this.AddElement(instanceFile.DocumentElement, "//variables/variable", "name");
			this.AddElement(instanceFile.DocumentElement, "//variables/variable", "SDT");
			foreach (XmlElement variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string variableName = variableNode["SDT"].InnerText;
				if (variableName != string.Empty)
				{
					// The name is looked up both unqualified and in the GeneXus.Common module. The
					// unqualified match is tested first, so it wins when both exist.
					KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(variableName));
					KBObject commonSdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", variableName));
					if (sdt != null)
					{
						this.ConvertNameToKey(variableNode, "SDT", ObjClass.SDT);
						this.AddElement(variableNode, "sdt");
					}
					else if (commonSdt != null)
					{
						// The module suffix is appended so that the following key conversion
						// resolves the SDT in GeneXus.Common.
						variableNode["SDT"].InnerText = variableName + ", GeneXus.Common";
						this.ConvertNameToKey(variableNode, "SDT", ObjClass.SDT);
						this.AddElement(variableNode, "sdt");
					}
					else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(variableName)) != null)
					{
						// The name matches no SDT but does match a domain, so it is moved into
						// basedOn and recorded in sdtConvertedToDomain.
						variableNode["basedOn"].InnerText = variableName;
						this.ConvertNameToKey(variableNode, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(variableName);
					}
					else
					{
						Jalnora.Genexus.Common.Objects.Transaction trx = Jalnora.Genexus.Common.Objects.Transaction.Get(currentModel, new QualifiedName(variableName));
						if (trx != null)
						{
							// Only business component transactions are converted. A transaction
							// that is not a business component leaves the SDT element unchanged.
							if (trx.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								this.RenameElement(variableNode, "SDT", "transaction");
								this.ConvertNameToKey(variableNode, "transaction", ObjClass.Transaction);
								this.AddElement(variableNode, "businessComponent");
							}
						}
						else
						{
							// A dotted name such as "Customer.Item" is looked up by its parent
							// "Customer". A name without a dot is looked up by its whole text, and
							// when no parent SDT is found either, the variable is left as it was.
							string[] sdtTxPal = variableName.Split(new Char[] { '.' });
							Jalnora.Genexus.Common.Objects.SDT parentSdt = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new QualifiedName(sdtTxPal[0]));
							Jalnora.Genexus.Common.Objects.SDT commonParentSdt = Jalnora.Genexus.Common.Objects.SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtTxPal[0]));
							if (parentSdt != null)
							{
								this.RenameElement(variableNode, "SDT", "sdtItem");
								this.AddElement(variableNode, "sdtItem");
							}
							else if (commonParentSdt != null)
							{
								variableNode["SDT"].InnerText = variableName + ", GeneXus.Common";
								this.RenameElement(variableNode, "SDT", "sdtItem");
								this.AddElement(variableNode, "sdtItem");
							}
						}
					}
				}
			}
			// This runs after the loop, so only variables whose basedOn is still empty are filled
			// from an attribute of the same name.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			this.DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element[property] != null)
				{
					if (element[property].InnerText.EndsWith(" "))
					{
						// Replace removes every space, not only trailing ones, so "My Var "
						// becomes "MyVar". Names with no trailing space are left untouched.
						element[property].InnerText = element[property].InnerText.Replace(" ", string.Empty);
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			// The first domain that is missing from the model throws ApplicationException and
			// stops the whole pass. An absent or empty domain element is skipped.
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element["domain"] != null && !String.IsNullOrEmpty(element["domain"].InnerText))
				{
					// The domain text goes through GetDestinationAttributeName before the lookup.
					// The thrown message still shows the text as it was written in the instance.
					if (Domain.Get(currentModel, new QualifiedName(this.GetDestinationAttributeName(element["domain"].InnerText))) == null)
					{
						throw new ApplicationException("domain " + element["domain"].InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element[nameAttribute] != null)
				{
					if ((element[basedOnAttribute] != null) && (String.IsNullOrEmpty(element[basedOnAttribute].InnerText)))
					{
						// The same GetObjectName result serves both as the lookup name and as the
						// new basedOn value. basedOn is then converted to an attribute key.
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, Helper.GetObjectName(element[nameAttribute].InnerText)) != null)
						{
							(element[basedOnAttribute]).InnerText = Helper.GetObjectName(element[nameAttribute].InnerText);
							this.ConvertNameToKey(element, "basedOn", ObjClass.Attribute);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Convert Level/Selection actions
			foreach (XmlNode actionNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				// This calls the overload that takes a node and a flag. Selections always pass
				// false.
				ConvertStandardActionPrintAndExcelToModes(actionNode, false);
			}
			// Convert Level/View/Tabs/Tab actions
			foreach (XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Each tab must have a type child. Only "Tabular" tabs pass true.
				if (tabNode["type"].InnerText == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
				}
			}
		}
	}
}

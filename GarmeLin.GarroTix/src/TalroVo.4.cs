using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.UserControl;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            foreach(XmlElement eventNode in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
				if(eventNode.SelectSingleNode("beginCode") != null)
				{
					eventNode.SelectSingleNode("beginCode").InnerText = eventNode.SelectSingleNode("beginCode").InnerText.Replace(oldName, newName); 
				}
				if(eventNode.SelectSingleNode("endCode") != null)
				{
					eventNode.SelectSingleNode("endCode").InnerText = eventNode.SelectSingleNode("endCode").InnerText.Replace(oldName, newName); 
				}
            }
        }

		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			XmlElement properties = (XmlElement)levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement components = (XmlElement)properties.OwnerDocument.CreateElement("components");
			properties.AppendChild(components);
			XmlElement general = (XmlElement)components.OwnerDocument.CreateElement("general");
			components.AppendChild(general);
            general.AppendChild(general.OwnerDocument.CreateElement("code"));
            general.AppendChild(general.OwnerDocument.CreateElement("description"));
            general.SelectSingleNode("code").InnerText = "General";
            general.SelectSingleNode("description").InnerText = "General";
            return properties;
		}

        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            XmlNodeList parameters = instanceFile.SelectNodes("//parameter");
            foreach(XmlNode parameterNode in parameters)
            {
                XmlElement parameterElement = (XmlElement)parameterNode;
                if(parameterElement.SelectSingleNode("name").InnerText.StartsWith("TrnMode."))
                {
                    parameterElement.SelectSingleNode("name").InnerText = parameterElement.SelectSingleNode("name").InnerText.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            XmlNodeList parameters = instanceFile.SelectNodes("//parameter");
            foreach(XmlNode parameterNode in parameters)
            {
                XmlElement parameterElement = (XmlElement)parameterNode;
                if(string.IsNullOrWhiteSpace(parameterElement.SelectSingleNode("name").InnerText))
                {
                    parameterElement.SelectSingleNode("name").InnerText = "''";
                }
            }
        }

        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            ReplaceBasedOnXmlAttrNameByxml(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            ReplaceBasedOnXmlAttrNameByxml(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ReplaceXmlAttributeByValue(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            ReplaceBasedOnXmlAttrNameByxml(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            FixReservedWords(instanceFile.DocumentElement, "//variables/variable", "name");
            FixReservedWords(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach(XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                string sdtBasedOn = variableNode.SelectSingleNode("SDT").InnerText;
                Transaction trnBasedOn;

                XmlElement variableElement = (XmlElement)variableNode;

                if(sdtBasedOn != string.Empty)
                {
                    KBObject sdtObject = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(sdtBasedOn));
                    KBObject commonSdtObject = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtBasedOn));
                    if(sdtObject != null)
                    {
                        ReplaceXmlAttributeByValue(variableElement, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                        DeleteAttributeInNode(variableElement, "sdt");
                    }
                    else if(commonSdtObject != null)
                    {
                        variableNode.SelectSingleNode("SDT").InnerText = sdtBasedOn + ", GeneXus.Common";
                        ReplaceXmlAttributeByValue(variableElement, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                        DeleteAttributeInNode(variableElement, "sdt");
                    }
                    else if(currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(sdtBasedOn)) != null)
                    {
                        variableNode.SelectSingleNode("basedOn").InnerText = sdtBasedOn;
                        ReplaceXmlAttributeByValue(variableElement, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                        sdtConvertedToDomain.Add(sdtBasedOn);
                    }
                    else 
                    {
                        trnBasedOn = Transaction.Get(currentModel, new QualifiedName(sdtBasedOn));
                        if(trnBasedOn != null)
                        {
                            if (trnBasedOn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                ReplaceChildFolderOrSdtByAnotherFolderOrSdt(variableElement, "SDT", "transaction");
                                ReplaceXmlAttributeByValue(variableElement, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
                                DeleteAttributeInNode(variableElement, "businessComponent");
                            }
                        }
                        else 
                        {
                            string[] sdtValue = sdtBasedOn.Split('.');
                            SDT testSdt = SDT.Get(currentModel, new QualifiedName(sdtValue[0]));
                            SDT testSdtItem = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtValue[0]));
                            if(testSdt != null)
                            {
                                ReplaceChildFolderOrSdtByAnotherFolderOrSdt(variableElement, "SDT", "sdtItem");
                                DeleteAttributeInNode(variableElement, "sdtItem");
                            }
                            else if(testSdtItem != null)
                            {
                                variableNode.SelectSingleNode("SDT").InnerText = sdtBasedOn + ", GeneXus.Common";
                                ReplaceChildFolderOrSdtByAnotherFolderOrSdt(variableElement, "SDT", "sdtItem");
                                DeleteAttributeInNode(variableElement, "sdtItem");
                            }
                        }                    
                    }
                }
            }

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach(XmlElement node in documentElement.SelectNodes(xpath))
            {
                if(node.SelectSingleNode(property) != null && node.SelectSingleNode(property).InnerText.EndsWith(" "))
                {
                    node.SelectSingleNode(property).InnerText = node.SelectSingleNode(property).InnerText.Replace(" ", string.Empty);
                }
            }
        }

        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach(XmlElement nodeElement in rootElement.SelectNodes(xpath))
            {
                if(nodeElement.SelectSingleNode("domain") != null && !string.IsNullOrWhiteSpace(nodeElement.SelectSingleNode("domain").InnerText))
                {
                    if(Domain.Get(currentModel, new QualifiedName(ConvertObjectName(nodeElement.SelectSingleNode("domain").InnerText))) == null)
                    {
                        throw new ApplicationException("domain " + nodeElement.SelectSingleNode("domain").InnerText + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach(XmlElement nodeElement in rootElement.SelectNodes(xpath))
            {
                if(nodeElement.SelectSingleNode(nameAttribute) != null && nodeElement.SelectSingleNode(basedOnAttribute) != null)
                {
                    if(string.IsNullOrWhiteSpace(nodeElement.SelectSingleNode(basedOnAttribute).InnerText) && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, nodeElement.SelectSingleNode(nameAttribute).InnerText.Trim()) != null)
                    {
                        nodeElement.SelectSingleNode(basedOnAttribute).InnerText = nodeElement.SelectSingleNode(nameAttribute).InnerText.Trim();
                        ReplaceXmlAttributeByValue(nodeElement, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
                    }
                }
            }
        }
	}
}

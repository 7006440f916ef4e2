/*
 * Derives object names for converting a 9.0 EntityServices configuration to the newer pattern
 * settings, and adds small XML and naming utilities. The ...FromNewSettings methods read a name
 * template from an attribute of the settings' Objects node. They fill it with a transaction or web
 * panel name after stripping the 9.0 one-letter prefix. The ...FromConfig methods read the
 * template from the old XML document instead. All methods are static and keep no state.
 */
#region

using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Helpers;
#endregion

namespace GarmeLin.GarroTix
{
    public static class GeneXus90ConversionHelper
    {
        /// <summary>
        /// Every occurrence of the placeholder is replaced; e.g. template "WW&lt;TrnName&gt;" with
        /// "TCustomer" gives "WWCustomer".
        /// </summary>
        public static string GetWorkWithNameFromNewSettings(PatternSettings newSettingsFile, string mainTransactionName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string workWithName = newObjectsElement.Attributes["WorkWith"].ToString();
            string mainTrnWithoutPrefix = Remove90TransactionPrefix(mainTransactionName);
            return workWithName.Replace("<TrnName>", mainTrnWithoutPrefix);
        }

        /// <summary>
        /// The string is parsed by the platform's reference converter, with the model as context.
        /// If the conversion does not produce a KBObjectReference, the method returns null;
        /// otherwise the object is resolved in the same model.
        /// </summary>
        public static KBObject ConvertReferenceToKBObject(KBModel currentModel, string objectReference)
        {
            KBObjectReferenceConverter converter = new KBObjectReferenceConverter();
            ITypeDescriptorContext context = new TypeDescriptorContext(null, currentModel);
            KBObjectReference objReference = converter.ConvertFrom(context, CultureInfo.InvariantCulture, new StringStorage(objectReference)) as KBObjectReference;
            if (objReference == null)
            {
                return null;
            }
            return objReference.GetKBObject(currentModel);
        }

        public static string GetEntityManagerNameFromNewSettings(PatternSettings newSettingsFile, string mainTransactionName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string entityManagerName = newObjectsElement.Attributes["EntityManager"].ToString();
            string mainTrnWithoutPrefix = Remove90TransactionPrefix(mainTransactionName);
            return entityManagerName.Replace("<TrnName>", mainTrnWithoutPrefix);
        }

        /// <summary>
        /// Export and report names start from the work-with web panel name. So this strips the H
        /// prefix rather than the T prefix, and substitutes through Strings.ReplaceKeyword instead
        /// of string.Replace.
        /// </summary>
        public static string GetExportNameFromNewSettings(PatternSettings newSettingsFile, string workWithName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string exportName = newObjectsElement.Attributes["Export"].ToString();
            string mainTrnWithoutPrefix = Remove90WebPanelPrefix(workWithName);
            return Strings.ReplaceKeyword(exportName, "<ObjectName>", mainTrnWithoutPrefix);
        }

        public static string GetReportNameFromNewSettings(PatternSettings newSettingsFile, string workWithName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string reportName = newObjectsElement.Attributes["Report"].ToString();
            string mainTrnWithoutPrefix = Remove90WebPanelPrefix(workWithName);
            return Strings.ReplaceKeyword(reportName, "<ObjectName>", mainTrnWithoutPrefix);
        }

        /// <summary>
        /// Both names lose their T prefix; e.g. template "&lt;MainTrnName&gt;&lt;TrnName&gt;" with
        /// "TInvoice" and "TInvoiceLine" gives "InvoiceInvoiceLine".
        /// </summary>
        public static string GetSubWorkWithNameFromNewSettings(PatternSettings newSettingsFile, string mainTransactionName, string relatedTransactionName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string subWorkWithName = newObjectsElement.Attributes["SubWorkWith"].ToString();
            string mainTrnWithoutPrefix = Remove90TransactionPrefix(mainTransactionName);
            string auxSubTrnWithoutPrefix = Remove90TransactionPrefix(relatedTransactionName);
            return subWorkWithName.Replace("<MainTrnName>", mainTrnWithoutPrefix).Replace("<TrnName>", auxSubTrnWithoutPrefix);
        }

        /// <summary>
        /// Uses the same two-placeholder substitution as the sub work-with name, but reads the
        /// ParalelTransactionComponent template.
        /// </summary>
        public static string GetParalelNameFromNewSettings(PatternSettings newSettingsFile, string mainTransactionName, string relatedTransactionName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string subWorkWithName = newObjectsElement.Attributes["ParalelTransactionComponent"].ToString();
            string mainTrnWithoutPrefix = Remove90TransactionPrefix(mainTransactionName);
            string auxSubTrnWithoutPrefix = Remove90TransactionPrefix(relatedTransactionName);
            return subWorkWithName.Replace("<MainTrnName>", mainTrnWithoutPrefix).Replace("<TrnName>", auxSubTrnWithoutPrefix);
        }

        public static string GetGeneralNameFromNewSettings(PatternSettings newSettingsFile, string mainTransactionName)
        {
            PatternInstanceElement newObjectsElement = GetObjectNamingNodeInNewSettings(newSettingsFile);
            string generalName = newObjectsElement.Attributes["GeneralComponent"].ToString();
            string mainTrnWithoutPrefix = Remove90TransactionPrefix(mainTransactionName);
            return generalName.Replace("<TrnName>", mainTrnWithoutPrefix);
        }

        public static PatternInstanceElement GetObjectNamingNodeInNewSettings(PatternSettings newSettingsFile)
        {
            // Throws if the part is not a PatternInstancePart; returns whatever the children lookup
            // gives when there is no "Objects" node.
            return newSettingsFile.PatternPart.RootElement.Children["Objects"];
        }



        /// <summary>
        /// Only one leading ampersand is removed: "&amp;Count" gives "Count", and "&amp;&amp;X"
        /// gives "&amp;X".
        /// </summary>
        public static string VariableName(string variable)
        {
            if (variable.StartsWith("&"))
            {
                return variable.Substring(1);
            }
            return variable;
        }

        /// <summary>
        /// The value is copied only when the source has the attribute and the destination lacks it.
        /// An existing destination value is never overwritten, and the new attribute is created in
        /// the destination's own document.
        /// </summary>
        public static void ConvertAttributeToNode(XmlNode sourceNode, XmlNode destinyNode, string attributeName)
        {
            if (sourceNode.Attributes[attributeName] != null && sourceNode.Attributes[attributeName].Value != null && destinyNode.Attributes[attributeName] == null)
            {
                XmlAttribute nodeAttr = destinyNode.OwnerDocument.CreateAttribute(attributeName);
                nodeAttr.Value = sourceNode.Attributes[attributeName].Value;
                destinyNode.Attributes.Append(nodeAttr);
            }
        }

        #region EntityServices 9.0  Configuration ObjectNaming Names
        /// <summary>
        /// This path is relative to the root element, so it matches under any root name. The
        /// sibling methods use absolute paths and need the root to be named Configuration. InnerXml
        /// keeps the escaped form, which is why the placeholder is matched as
        /// "&amp;lt;Object&amp;gt;". A missing node makes the call throw.
        /// </summary>
        public static string GetViewNameFromConfig(XmlDocument oldSettingsFile, string levelName)
        {
            // EXAMPLE: HProcDemoLevel
            return oldSettingsFile.DocumentElement.SelectSingleNode("Config/Prefixs/View").InnerXml.Replace("&lt;Object&gt;", levelName);
        }

        public static string GetSelectionNameFromConfig(XmlDocument oldSettingsFile, string levelName)
        {
            // EXAMPLE: HSelDemoLevel
            return oldSettingsFile.DocumentElement.SelectSingleNode("/Configuration/Config/Prefixs/Selection").InnerXml.Replace("&lt;Object&gt;", levelName);
        }

        public static string GetSubWorkWithNameFromConfig(XmlDocument oldSettingsFile, string levelName, string subordinatedTransactionName)
        {
            // EXAMPLE: HSubDemoLevelDemoLevelProduct
            return oldSettingsFile.DocumentElement.SelectSingleNode("/Configuration/Config/Prefixs/SubordinatedGrid").InnerXml.Replace("&lt;ParentLevelName&gt;", levelName).Replace("&lt;TrnName&gt;", subordinatedTransactionName);
        }

        /// <summary>
        /// Plain concatenation, with no template or prefix handling; "Invoice" and "Line" give
        /// "InvoiceLine".
        /// </summary>
        public static string GetParalelNameFromConfig(string transactionName, string paralelTransactionName)
        {
            return transactionName + paralelTransactionName;
        }

        public static string GetGeneralNameFromConfig(XmlDocument oldSettingsFile, string levelName)
        {
            // EXAMPLE: HTblDemoLevel
            return oldSettingsFile.DocumentElement.SelectSingleNode("/Configuration/Config/Prefixs/Tabular").InnerXml.Replace("&lt;Object&gt;", levelName);
        }

        /// <summary>
        /// Here the placeholder receives the old work-with name rather than the level name, so the
        /// result keeps that name's H prefix.
        /// </summary>
        public static string GetExcelReportNameFromConfig(XmlDocument oldSettingsFile, string oldWorkWithName)
        {
            // EXAMPLE: SPAHDemoLevelE
            return oldSettingsFile.DocumentElement.SelectSingleNode("/Configuration/Config/Prefixs/ExcelReport").InnerXml.Replace("&lt;Object&gt;", oldWorkWithName);
        }

        public static string GetReportNameFromConfig(XmlDocument oldSettingsFile, string oldWorkWithName)
        {
            // EXAMPLE: SPAHDemoLevelP
            return oldSettingsFile.DocumentElement.SelectSingleNode("/Configuration/Config/Prefixs/Report").InnerXml.Replace("&lt;Object&gt;", oldWorkWithName);
        }

        #endregion

        /// <summary>
        /// The search looks only for direct actions/action children whose name attribute equals the
        /// given name exactly.
        /// </summary>
        public static bool HasStandardReportAction(XmlNode selectionNode, string standardActionName)
        {
            return selectionNode.SelectSingleNode(string.Format("actions/action[@name =\"{0}\"]", standardActionName)) != null;
        }

        public static bool HasSDTMultirowAction(XmlNode gridNode)
        {
            return gridNode.SelectSingleNode("actions/action[@rowSelection = \"Multiple\"]") != null;
        }

        /// <summary>
        /// Only the first character is dropped. "TCustomer" gives "Customer", while "Task"
        /// (lowercase second letter) and "TX" (length 2) come back unchanged.
        /// </summary>
        public static string Remove90TransactionPrefix(string transactionName)
        {
            if (transactionName.Length > 2 && transactionName.StartsWith("T") && char.IsUpper(transactionName[1]))
                return transactionName.Substring(1);
            return transactionName;
        }

        /// <summary>
        /// Follows the same rule as the transaction prefix but with H: "HWWCustomer" gives
        /// "WWCustomer", and "Home" is unchanged.
        /// </summary>
        public static string Remove90WebPanelPrefix(string objectName)
        {
            if (objectName.Length > 2 && objectName.StartsWith("H") && char.IsUpper(objectName[1]))
                return objectName.Substring(1);
            return objectName;
        }
    }
}

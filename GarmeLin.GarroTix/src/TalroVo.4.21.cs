/*
 * Rewrites an imported pattern instance XML document in place, moving older action, link,
 * parameter, attribute, order and filter markup into the form the current pattern expects. Each
 * Convert method handles one area of the document, either editing nodes directly or handing XPath
 * selections to the inherited Fix helpers. The helpers are applied in a fixed order so that a
 * property filled in by one step is there for the next. PostConversionConvertLink then checks link
 * targets against the model held in currentModel and logs any missing web panel through the
 * inherited logging.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.UI.Impex;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Turns standard Print and Excel actions into Report and Export flags on a modes child. If
        /// several actions share a name, the last condition found is the one kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(System.Xml.XmlNode objectNode, bool isTabular)
        {
            System.Xml.XmlNode modesNode = null;
            bool hasReport = false;
            bool hasExport = false;
            string printCondition = String.Empty;
            string excelCondition = String.Empty;
            // Both branches run the same lookup, so modes is searched for directly under
            // objectNode in either case.
            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }
            // A missing modes element is created and appended, so the calls below always have a
            // node to write to.
            if(modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }
            foreach (System.Xml.XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                // Every action must carry a name attribute, or reading its Value throws
                // NullReferenceException.
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasExport = true;
                    if (actionNode.Attributes["condition"] != null)
                        excelCondition = actionNode.Attributes["condition"].Value;
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasReport = true;
                    if (actionNode.Attributes["condition"] != null)
                        printCondition = actionNode.Attributes["condition"].Value;
                }
            }
            // Both modes are written on every call, so a Report or Export attribute also appears
            // when no matching action was found.
            AddStandardMode(modesNode, "Report", hasReport, printCondition);
            AddStandardMode(modesNode, "Export", hasExport, excelCondition);

        }

        /// <summary>
        /// Writes a mode attribute and an optional condition attribute onto modesNode. For example,
        /// mode "Report", hasMode true and condition "X&gt;0" give Report="&lt;default&gt;" and
        /// ReportCondition="X&gt;0". With hasMode false and an empty condition the only result is
        /// Report="False".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(System.Xml.XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            System.Xml.XmlAttribute standardMode;
            System.Xml.XmlAttribute standardModeCondition;
            standardMode = modesNode.OwnerDocument.CreateAttribute(mode);
            if (!hasMode)
            {
                standardMode.Value = "False";
            }
            else
            {
                standardMode.Value = "<default>";
            }
            // XmlAttributeCollection.Append replaces an attribute of the same name, so calling
            // this again for the same mode overwrites the earlier value.
            modesNode.Attributes.Append(standardMode);
            if (condition != string.Empty)
            {
                standardModeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                standardModeCondition.Value = condition;
                modesNode.Attributes.Append(standardModeCondition);
            }
        }



        /// <summary>
        /// Sends each link parameter, and the parameters list, through the inherited Fix helpers,
        /// using the name, value, argument and arguments properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(System.Xml.XmlDocument instanceFile)
        {
            this.FixObjectProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            this.FixDomainProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            this.FixAttributeProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            this.FixAttributeProperty(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Checks every link against the knowledge base after conversion. The lookup name is "H"
        /// followed by the fixed webpanel name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(System.Xml.XmlDocument instanceFile)
        {
            foreach (System.Xml.XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                string warningMessage;
                // KBObject.Get returning null means the model has no web panel by that name.
                if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + this.FixObjectName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    warningMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMessage);
                    // The error is logged on the link's great-grandparent node, so each link is
                    // expected to sit at least three levels below that instance node.
                    this.LogInstanceError((XmlNode)linkNode.ParentNode.ParentNode.ParentNode, warningMessage);
                    // The link is pointed at _dummyWebPanelObject, so the FixObjectProperty call
                    // below still receives an object name.
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }
                this.FixObjectProperty(linkNode, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Applies one sequence to selection, view and tab parameters. The domain fix fills basedOn
        /// first, then basedOn is resolved as a Domain object and name as an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(System.Xml.XmlDocument instanceFile)
        {
            this.FixDomainProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            this.FixObjectProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.FixObjectProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            this.FixDomainProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            this.FixObjectProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.FixObjectProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            this.FixDomainProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            this.FixObjectProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.FixObjectProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }


        /// <summary>
        /// Converts attribute and variable entries. Variable names lose a leading "&amp;", and a
        /// non-empty value is copied into onLoadValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(System.Xml.XmlDocument instanceFile)
        {
            this.FixDomainProperty(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            this.FixObjectProperty(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            // Only attribute elements whose name starts with "&" go through the variable property
            // fix.
            this.FixAttributeProperty(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                XmlAttribute onLoad;
                // Example: name "&Count" becomes "Count". A name without "&" is left as it is.
                if (variableNode.Attributes["name"].Value.StartsWith("&")) 
                {
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                }
                // A variable with no value attribute, or an empty one, gets no onLoadValue.
                if (variableNode.Attributes["value"] == null)
                    continue;
                if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                {
                    continue;
                }
                onLoad = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                onLoad.Value = variableNode.Attributes["value"].Value;
                variableNode.Attributes.Append(onLoad);
            }
            // These steps run after the loop, so FixVariableBasedOnProperty reads variable names
            // with the "&" already removed.
            this.FixDomainProperty(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            this.FixObjectProperty(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
            this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// Converts order attributes. The name is mapped into the attribute property before that
        /// property is resolved as an Attribute object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(System.Xml.XmlDocument instanceFile)
        {
            this.FixDomainProperty(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            this.FixObjectProperty(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
            this.FixAttributeProperty(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Normalises each filterAttribute before the shared domain, basedOn and attributes fixes
        /// run. Each filterAttribute must have saveState, name and Enable attributes, or reading
        /// one of them throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(System.Xml.XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute readOnly;
                // A saveState of "<default>" becomes an explicit "True".
                if (filterAttribute.Attributes["saveState"].Value == "<default>")
                {
                    filterAttribute.Attributes["saveState"].Value = "True";
                }
                if (filterAttribute.Attributes["saveState"].Value == "<defautl>")
                {
                    filterAttribute.Attributes["saveState"].Value = "True";
                }
                filterAttribute.Attributes["name"].Value = this.FixObjectName(filterAttribute.Attributes["name"].Value);
                // The comparison ignores case, so "False" and "FALSE" also produce
                // readOnly="True". Any other Enable value adds no readOnly attribute.
                if (filterAttribute.Attributes["Enable"].Value.ToLower() == "false")
                {
                    readOnly = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
                    readOnly.Value = "True";
                    filterAttribute.Attributes.Append(readOnly);
                }
                this.ConvertFilterControlInfo(filterAttribute);
            }
            // This runs after the loop, so the domain and basedOn fixes see names already passed
            // through FixObjectName.
            this.FixDomainProperty(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            this.FixObjectProperty(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            this.FixAttributeProperty(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }


        /// <summary>
        /// Does nothing when the filter has no controlInfo child. Otherwise its itemValues,
        /// itemValue and itemDescription properties go through the inherited Fix helpers, with the
        /// last two resolved as Attribute objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(System.Xml.XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                XmlElement controlInfoNode;
                controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                this.FixAttributesProperty(controlInfoNode, "itemValues", "itemValue");
                this.FixObjectProperty(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
                this.FixObjectProperty(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
            }
        }
    }
}

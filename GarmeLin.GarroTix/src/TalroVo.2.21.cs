using System;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.AwareAttributes;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Language.Services;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Transformation;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Packages.Patterns.UI;
using System.Xml.XPath;
using Artech.Common.Collections.Typed;
using System.Linq;
using Artech.Common.External;
using Artech.Architecture.Common.Entities;
using Artech.Common.Framework.Organization;
using Artech.Common.Helpers.XML;
using Artech.Architecture.Common.Helpers.XML;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        //metodo que recibe un codigo y realiza los cambios del 2.0 a 3.0
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            // Replacements run in sequence, so order matters: "RptControlExcel" must be replaced
            // before "RptControl", or it would become "ReportExcel" instead of "Export". Each
            // Replace is a plain substring match, so identifiers that merely contain these names
            // are renamed too.
            string newCode = code.Replace("RptControlExcel", "Export");
            newCode = newCode.Replace("RptControl", "Report");
            newCode = newCode.Replace("K2BRefresh", "Refresh");
            newCode = newCode.Replace("NewControl", "Insert");
            newCode = newCode.Replace("Grid1", "Grid");
            newCode = newCode.Replace("PK2BLoadGridState", "K2BLoadGridState");
            newCode = newCode.Replace("K2BTransaccionContext", "K2BTrnContext");
            newCode = newCode.Replace("TopCompoment", "WebComponentTop");
            newCode = newCode.Replace("BottomCompoment", "WebComponentBottom");

            // The program descriptor rename applies only inside workWith nodes.
            if (parentNode.LocalName == "workWith")
            {
                newCode = newCode.Replace("K2BPgmDesc", "PgmDescriptorTextBlock");
            }

            //iteramos por las SDT convertidas a Domain
            foreach (string sdtName in sdtConvertedToDomain)
            {
                // Removing the SDT name before "()" turns a constructor like "MySdt()" into "()",
                // because these SDTs are now domains.
                newCode = newCode.Replace(String.Format("{0}()", sdtName), "()");
            }

            //realizamos el reemplazo de los atributos creados por los cambios en la transformacion.
            foreach (ObjectTransformation transformationChange in objectTransformationList)
            {
                // Transformations are applied in list order as plain substring replacements. If
                // one NewName contains a later OldName, it will be replaced again.
                newCode = newCode.Replace(transformationChange.OldName, transformationChange.NewName);
            }

            // The order conversion runs last, after all name replacements, so it sees the final
            // 3.0 names.
            newCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(newCode, ParserType.WebRule);

            return newCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionMain(XmlDocument instanceFile, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            //metodo que convierte el xml original a uno apto para la importacion
            this.PostConversionConvertLink(instanceFile);

            //metodo que convierte el codigo de user_code de 2.0 a 3.0
            this.PostConversionGlobalUserCodeUpdate(instanceFile.DocumentElement, objectTransformationList);

            //convertimos los entityManagerParmAttribute, y entityManager extendedTabs Code
            this.PostConversionConvertEntityManagerParmAttributeToVariable(instanceFile.DocumentElement);
            // This runs after the parm attribute conversion, so the SetWebComponent code it merges
            // already has its key attributes turned into variables.
            this.PostConversionConvertEntityManagerExtendedTabsCode(instanceFile.DocumentElement);
            this.PostConversionConvertPagingProperties(instanceFile.DocumentElement);
        }

        /// <summary>
        /// Toma el codigo de la sub SetWebComponent, lo incorpora en la sub LoadAllTabs del Entity Manager y elimina la sub SetWebComponent
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerExtendedTabsCode(XmlElement documentElement)
        {
            XmlElement loadAllTabs;
            XmlElement setWebComponent;
            string subPageCode;
            string newTabsCode;
            foreach (XmlElement eventsElement in documentElement.SelectNodes("//entityManager/events"))
            {
                loadAllTabs = this.GetSubCodeBySubName("LoadAllTabs", eventsElement);
                setWebComponent = this.GetSubCodeBySubName("SetWebComponent", eventsElement);
                // Both subs must exist; otherwise this events block is left untouched.
                if (loadAllTabs == null || setWebComponent == null)
                { continue; }

                // The SetWebComponent body is beginCode followed directly by endCode, with no
                // separator added between them.
                subPageCode = string.Empty;
                if (setWebComponent.Attributes["beginCode"] != null)
                { subPageCode = subPageCode + setWebComponent.Attributes["beginCode"].Value; }

                if (setWebComponent.Attributes["endCode"] != null)
                { subPageCode = subPageCode + setWebComponent.Attributes["endCode"].Value; }

                // SetWebComponent is removed only when LoadAllTabs has an endCode. Otherwise both
                // subs are kept and nothing is merged.
                if (loadAllTabs.Attributes["endCode"] != null)
                {
                    newTabsCode = this.ParseExtendedTabsCode(loadAllTabs.Attributes["endCode"].Value, subPageCode);
                    loadAllTabs.Attributes["endCode"].Value = newTabsCode;
                    eventsElement.RemoveChild(setWebComponent);
                }
            }
        }

        /// <summary>
        /// Metodo que convierte el count y page de los workWith y subworkWith, de atributos a variables
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertPagingProperties(XmlElement documentElement)
        {
            XmlNode attributesNode;
            foreach (XmlNode workWithNode in documentElement.SelectNodes("//workWith | //subWorkWith"))
            {
                attributesNode = workWithNode.SelectSingleNode("attributes");
                if (attributesNode == null)
                { continue; }

                // Both paging fields are converted for each workWith or subWorkWith that has an
                // "attributes" child; nodes without one are skipped.
                PostConversionConvertPagingProperty(workWithNode, attributesNode, "page");
                PostConversionConvertPagingProperty(workWithNode, attributesNode, "pageCount");
            }
        }

        /// <summary>
        /// Metodo que realiza la conversion en los parametros de Entity Manager para la autenticacion.
        /// Convierte los EntityManagerParmAttribute a Variables.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionConvertEntityManagerParmAttributeToVariable(XmlElement documentElement)
        {
            foreach (XmlElement eventTab in documentElement.SelectNodes("//entityManager/events/eventOrSub"))
            {
                if (eventTab.Attributes["beginCode"] != null)
                {
                    eventTab.Attributes["beginCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(eventTab.Attributes["beginCode"].Value);
                }

                if (eventTab.Attributes["endCode"] != null)
                {
                    eventTab.Attributes["endCode"].Value = this.ConvertEntityManagerParmAttributeToVariable(eventTab.Attributes["endCode"].Value);
                }
            }
        }

        /// <summary>
        /// Metodo que realiza el reemplazo de los EntityManagerParmAttribute por variables de la transaccion
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ConvertEntityManagerParmAttributeToVariable(string value)
        {
            // The loop runs once per primary key attribute of the main transaction's root level;
            // with no key attributes the code is returned unchanged.
            foreach (TransactionAttribute primaryKeyAttribute in ((TransactionLevel)_mainTransactionObject.Structure.RootNode).PrimaryKey)
            {
                // Two passes of double-space collapsing shrink runs of up to four spaces to one,
                // so the "For Each Order &X" patterns below can match. Longer runs can still leave
                // double spaces.
                value = value.Replace("  ", " ");
                value = value.Replace("  ", " ");
                // Every whole-word occurrence of the attribute name that has no "&" yet gets an "&"
                // prefix; longer names are left alone. The lines below undo
                // the prefix only after "For Each Order" in the four capitalizations listed, and
                // they also normalize those to "For Each Order".
                value = Regex.Replace(value, @"(?<![&\w])" + Regex.Escape(primaryKeyAttribute.Name) + @"(?!\w)", "&" + primaryKeyAttribute.Name);
                value = value.Replace("For Each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
                value = value.Replace("for Each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
                value = value.Replace("for each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
                value = value.Replace("For each Order &" + primaryKeyAttribute.Name, "For Each Order " + primaryKeyAttribute.Name);
            }

            return value;
        }

        /// <summary>
        /// Metodo que parsea el codigo de LoadAllTabs.
        /// El codigo es cortado por salto de linea, y antes de cada &amp;Tabs.Add( se agrega el Link al EntityManagerLink, el tipo de componente y el codigo del WebComponent
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ParseExtendedTabsCode(string loadAllTabsCode, string webComponentCode)
        {
            string[] tabsCode;
            BaseCollection<string> methodCodeArray;
            string webComponentCodePartLine;

            loadAllTabsCode = loadAllTabsCode.Replace("&TabOption", "&Tab");
            loadAllTabsCode = loadAllTabsCode.Replace("new TabOptions.TabOptionsItem()", "new()");
            // Splitting on '\n' keeps any '\r', and the join below uses '\n', so CRLF line ends
            // survive on the original lines. Inserted lines end with plain '\n'.
            tabsCode = loadAllTabsCode.Split('\n');
            methodCodeArray = new BaseCollection<string>();

            // The whole web component code is inserted as one entry, so any multi-line body goes
            // in as a block before every "&Tabs.Add(" line.
            webComponentCodePartLine = webComponentCode.Replace("&TabOption", "&Tab");
            webComponentCodePartLine = webComponentCodePartLine.Replace("Data.Object", "&Tab.WebComponent");

            for (int i = 0; i < tabsCode.Length; i++)
            {
                //add Link property
                if (tabsCode[i].Contains("&Tabs.Add("))
                {
                    methodCodeArray.Add("&Tab.Link = \"#EntityManagerLink#\"");
                    methodCodeArray.Add("&Tab.ComponentType = K2BComponentType.UserDefined");
                    methodCodeArray.Add(webComponentCodePartLine);
                }

                methodCodeArray.Add(tabsCode[i]);
            }

            return string.Join("\n", methodCodeArray);
        }

        /// <summary>
        /// Metodo que obtiene la seccion de codigo (sub) especificada por nombre
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private XmlElement GetSubCodeBySubName(string subName, XmlElement eventsNode)
        {
            XmlElement subCode;
            foreach (XmlElement eventTab in eventsNode.SelectNodes("eventOrSub"))
            {
                // Every eventOrSub is assumed to have "type" and "name" attributes; if either is
                // missing this throws. Only the first matching Sub is returned.
                if (eventTab.Attributes["type"].Value != "Sub")
                { continue; }

                if (eventTab.Attributes["name"].Value != subName)
                { continue; }

                subCode = eventTab;
                return subCode;
            }

            return null;
        }

        /// <summary>
        /// Metodo post accion, se usa para renombrar los eventos del Action Update, con la palabra reservada User, como lo exige el Core.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostActionConversionFixReservedWords(XmlNode instanceNode)
        {
            // Each reserved action name gets its own XPath query. Renamed nodes no longer match
            // the later queries, so the order of the four loops does not matter.
            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Insert\"]"))
            {
                actionNode.Attributes["name"].Value = "UserInsert";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Insert", "UserInsert");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Update\"]"))
            {
                actionNode.Attributes["name"].Value = "UserUpdate";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Update", "UserUpdate");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Delete\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDelete";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Delete", "UserDelete");
            }

            foreach (XmlNode actionNode in instanceNode.SelectNodes("//actions/action[@name=\"Display\"]"))
            {
                actionNode.Attributes["name"].Value = "UserDisplay";
                PostConversionEventFixReservedWordsConversionChanged(actionNode, "Display", "UserDisplay");
            }
        }

        //Metodo que se encarga de reemplazar los codigos con el evento de User
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
        {
            // The event code is taken from the grandparent of the action (the node holding both
            // "actions" and "events"). Its code is searched for whole words only, so longer words
            // such as "Inserted" are left alone, while the earlier renamed "Insert" control name
            // still changes. When several actions share one grandparent, the replace runs once
            // per action, and an already renamed "UserInsert" is not matched again.
            foreach (XmlElement eventsElement in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
            {
                if (eventsElement.Attributes["beginCode"] != null)
                {
                    eventsElement.Attributes["beginCode"].Value = Regex.Replace(eventsElement.Attributes["beginCode"].Value, @"\b" + Regex.Escape(oldName) + @"\b", newName);
                }

                if (eventsElement.Attributes["endCode"] == null)
                { continue; }

                eventsElement.Attributes["endCode"].Value = Regex.Replace(eventsElement.Attributes["endCode"].Value, @"\b" + Regex.Escape(oldName) + @"\b", newName);
            }
        }

        /// <summary>
        /// This builds a detached entityManager with a single "General" component, created in the
        /// owner document of levelNode; the caller must append it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
        {
            // The node is created but not appended to levelNode.
            XmlElement entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
            XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
            entityManagerNode.AppendChild(componentsNode);

            XmlElement generalComponentNode = componentsNode.OwnerDocument.CreateElement("general");
            componentsNode.AppendChild(generalComponentNode);
            generalComponentNode.Attributes.Append(generalComponentNode.OwnerDocument.CreateAttribute("code"));
            generalComponentNode.Attributes.Append(generalComponentNode.OwnerDocument.CreateAttribute("description"));
            generalComponentNode.Attributes["code"].Value = "General";
            generalComponentNode.Attributes["description"].Value = "General";

            return entityManagerNode;
        }
    }
}

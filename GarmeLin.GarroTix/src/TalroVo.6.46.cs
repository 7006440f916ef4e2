/*
 * Rewrites an older pattern instance XML in place on its XmlDocument, so that it matches a newer
 * layout. AddEntityManager inserts a default entityManager element when none exists and derives
 * its caption from the transaction node's name. UpdateTransactionNodeProperties carries the style
 * and after-navigation values from the instance node onto the transaction element.
 * ConvertLevelNode names a level's selection and view children, then hands them to
 * ConvertSelectionNode and ConvertEntityManagerNode. The level methods read shared fields
 * (currentModel, mainTransactionName, oldSettingsFile, obsoleteObjects), which must be set before
 * they are called.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CallGenerator;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Artech.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Refactoring;
using Artech.Genexus.Common.Out;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Diagnostics;
using GarmeLin.K2B.Common.Steps;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Web;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Layout;
using Artech.Packages.Patterns;
using GarmeLin.K2B.Common;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Custom;
using LanviRa.Version;
using Artech.Architecture.Language.Events;
using static System.FormattableString;
using Artech.Packages.Patterns.Dynamic;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo  : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEntityManager(XmlDocument instanceFile)
        {
            // The "//" path searches the whole document, so the element is added only when no
            // entityManager exists anywhere, and a second call adds nothing.
            if (instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "entityManager")) == null)
            {
                // The caption keeps the text after the first ':' and drops the final character, so
                // "X:Orders;" becomes "Orders". With no ':', IndexOf gives -1, so the whole name
                // is kept minus its last character. A transaction name that is missing throws
                // here.
                string caption = instanceFile.DocumentElement.SelectSingleNode(String.Format("//{0}", "transaction")).Attributes["name"].Value;
                caption = caption.Substring(caption.IndexOf(':') + 1);
                caption = caption.Remove(caption.Length - 1);

                // The new element goes under the first instance element found anywhere in the
                // document; if there is none, the AppendChild at the end throws.
                XmlNode emacro = instanceFile.DocumentElement.SelectSingleNode("//instance");

                // Builds the single "General" component, which is placed inside components under
                // the new entityManager.
                XmlNode ggeneral = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "general", "");

                XmlAttribute gg = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                // The value is stored unescaped, like the "<default>" used elsewhere in this
                // class; serializing escapes it once.
                gg.Value = "<default>";
                XmlAttribute gcode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
                gcode.Value = "General";
                XmlAttribute gdesc = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                gdesc.Value = "General";
                ggeneral.Attributes.Append(gg);
                ggeneral.Attributes.Append(gcode);
                ggeneral.Attributes.Append(gdesc);

                XmlNode eentityManager = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");

                XmlNode ccomponents = (XmlNode)instanceFile.CreateNode(XmlNodeType.Element, "components", "");
                ccomponents.AppendChild(ggeneral);

                eentityManager.AppendChild(ccomponents);

                // Caption and description both take the derived transaction caption; the other
                // attributes are fixed defaults. Attributes serialize in the order they are
                // appended below.
                XmlAttribute macro = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
                macro.Value = "<default>";
                XmlAttribute macrob = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
                macrob.Value = "True";
                XmlAttribute macroM = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
                macroM.Value = "<default>";
                XmlAttribute macroCP = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
                macroCP.Value = caption;
                XmlAttribute macroDT = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
                macroDT.Value = caption;

                eentityManager.Attributes.Append(macro);
                eentityManager.Attributes.Append(macrob);
                eentityManager.Attributes.Append(macroM);
                eentityManager.Attributes.Append(macroCP);
                eentityManager.Attributes.Append(macroDT);

                emacro.AppendChild(eentityManager);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConverParameters(XmlDocument instanceFile)
        {
            // The same fix runs over parameter elements under selection, tab and view nodes
            // anywhere in the document, always with the name and basedOn attribute names.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
        {
            // The attribute is created by the node's owner document so it can be attached to that
            // node. Appending replaces any existing attribute of the same name rather than adding
            // a duplicate.
            XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            currentNode.Attributes.Append(attribute);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string AfterNavigationValue(XmlNode instanceNode, string property)
        {
            // The comparison ignores case: "Go To View" maps to "EntityManager", and "continue in
            // transaction" maps to "Return to Caller". Any other value is returned unchanged with
            // its original casing. A missing attribute throws.
            if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
                return "EntityManager";
            else if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
                return "Return to Caller";
            return instanceNode.Attributes[property].Value;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
        {
            // Both older style values end up as "Apply ES Style". Only the "Do not update" case
            // logs a warning, because that case changes what the user chose. Other values pass
            // through untouched.
            if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
            }
            else if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
            {
                instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
            }
            this.UpdateElementWithModelObject(transactionNode, "name", "transaction");
            this.UpdateElementWithModelObject(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
            // The values are copied after the rewrite above, so the transaction element receives
            // the converted style. Swapping these steps would copy the old value.
            this.AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
            this.AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
            this.AppendAttributeWithValue(transactionNode, "afterInsert", this.AfterNavigationValue(instanceNode, "afterInsert"));
            this.AppendAttributeWithValue(transactionNode, "afterUpdate", this.AfterNavigationValue(instanceNode, "afterUpdate"));
            this.AppendAttributeWithValue(transactionNode, "afterDelete", this.AfterNavigationValue(instanceNode, "afterDelete"));
            this.UpdateInnerNodesParameters(transactionNode, "parameters");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LevelNodeIsSuborLevel(string levelName)
        {
            // The lookup tries the plain name first and then the name prefixed with "T". If both
            // fail, mainTransaction stays null and the loop below throws.
            Jalnora.Genexus.Common.Objects.Transaction mainTransaction = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
                mainTransaction = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
            
            foreach (TransactionLevel transLevel in mainTransaction.Structure.Root.Levels)
            {
                // Only top-level levels whose name equals the main transaction name are checked.
                // For example, with mainTransactionName "Order" and a level "Order" on table
                // "Order", a levelName of "Order" returns true.
                if (mainTransactionName != transLevel.Name)
                {
                    continue;
                }
                if (transLevel.AssociatedTable.Name == levelName)
                {
                    return true;
                }
            }
            return false;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Jalnora.Genexus.Common.Objects.Transaction GetTransactionObject(string mainTransactionName)
        {
            // The parameter hides the field of the same name, so the caller's value is used. For
            // "Customer", the lookup falls back to "TCustomer" and returns null if neither exists.
            Jalnora.Genexus.Common.Objects.Transaction mainTransaction = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
            if (mainTransaction == null)
            {
                mainTransaction = (Jalnora.Genexus.Common.Objects.Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
            }
            return mainTransaction;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
        {
            XmlElement selectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
            // The view child is handled as the type node. Either child may be absent, so every
            // later step checks for null.
            XmlElement typeNode = levelNode.SelectSingleNode("view") as XmlElement;
            string levelName = levelNode.Attributes["name"].Value;
            
            bool subordLevel = false;
            
            if (this.LevelNodeIsSuborLevel(levelName))
            {
                subordLevel = true;
                // The same warning is attached to each child that is present, so the user can
                // decide per node.
                string warnMsg = Invariant($"Subordinated level found:{levelName}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node");
                if (selectionNode != null)
                {
                    LogInstanceWarning(selectionNode, warnMsg);
                }
                if (typeNode != null)
                {
                    LogInstanceWarning(typeNode, warnMsg);
                }
            }

            if (typeNode != null)
            {
                // An empty name attribute is appended first so the assignments below can index
                // Attributes["name"]. Because Append replaces, any earlier name on the node is
                // discarded.
                typeNode.Attributes.Append(typeNode.OwnerDocument.CreateAttribute("name"));
            }
            if (selectionNode != null)
            {
                selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
            }

            // On the main level both children are named "<default>", and the old view web panel,
            // named through oldSettingsFile, is recorded in obsoleteObjects. Any other level gets
            // "H" prefixed to its old view or selection name, so a view named V becomes "HV".
            if (mainTransactionName == levelName)
            {
                if (typeNode != null)
                {
                    typeNode.Attributes["name"].Value = "<default>";
                    obsoleteObjects.Add(new KBObjectNameKey(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelName))));
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "<default>";
                }
            }
            else
            {
                if (typeNode != null)
                {
                    typeNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelName);
                }
                if (selectionNode != null)
                {
                    selectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelName);
                }
            }

            // Conversion runs after naming so the converted nodes already carry their new name.
            // The selection is converted before the view.
            if (selectionNode != null)
            {
                this.ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
            }

            if (typeNode != null)
            {
                // The subordinated flag computed above is passed along for the view conversion.
                this.ConvertEntityManagerNode(instanceNode, levelNode, typeNode, subordLevel, instanceName);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
        {
            this.ConvertMasterPageProperty(selectionNode);
            // Stores the original instance name on the selection in a new attribute, after the
            // master page conversion.
            XmlAttribute instanceNameTranaction = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
            instanceNameTranaction.Value = instanceName;
            selectionNode.Attributes.Append(instanceNameTranaction);
            // "false", in any case, becomes "<default>"; other values stay as they are. A missing
            // isMain attribute throws.
            if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
            {
                selectionNode.Attributes["isMain"].Value = "<default>";
            }
            // A default description is replaced by the level's description before the caption
            // check, so an empty caption below picks up the resolved description.
            if (selectionNode.Attributes["description"].Value == "<default>")
            {
                selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
            }

            // A caption starting with a quote has every single and double quote removed, including
            // inner ones, so "'Orders'" becomes "Orders". An unquoted, non-empty caption is left
            // unchanged.
            if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
            }
            else if (selectionNode.Attributes["caption"].Value == string.Empty)
            {
                selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
            }
            // The workWith parameters are updated last, after all attribute changes on the
            // selection.
            this.UpdateInnerNodesParameters(selectionNode, "workWith");
        }
    }
}

/*
 * Converts one old pattern instance file into the newer layout and merges it with any instance
 * already loaded for appending. ConvertDocument renames knowledge-base objects from the
 * transformation list and makes sure a shared dummy web panel exists. It then runs the XML passes,
 * moves each level's workWith and entityManager under the transaction node and strips view and
 * prompt nodes. Finally it imports the existing instance's elements ahead of the converted ones.
 * The other methods rewrite gxobject references in actions and rewrite event code by ordered text
 * replacement. The log is opened by CreateLog before any Log call and released as the last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Packages.Patterns;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.Common.Descriptors;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
            // The base path is cut just after the first "Templates" in the directory, so
            // "C:\Kb\Templates\Sub" becomes "C:\Kb\Templates"; a match at index 0 or no match
            // leaves the directory whole.
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);
            int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
            if (templatesIndex > 0)
            {
                instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
            }

            XmlDocument oldInstanceDocument = oldInstanceFile.OldXml;
            string instanceFileName = Path.GetFileNameWithoutExtension(oldInstanceFile.Name);

            CreateLog();
            Log("Converting instance: " + oldInstanceFile.Name);

            // FindOldSettingsFile runs first because the transformation list on the next line is
            // read from oldSettingsFile.
            FindOldSettingsFile();
            BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance, oldInstanceFile);

            foreach (ObjectTransformation objectTransformation in objectTransformationList)
            {
                // A rename happens only when the old name exists and no object of the same type
                // already has the new name, so a second run finds nothing to rename and never
                // collides. Renamed SDTs also get the collection item name NewName + "Item", e.g.
                // "Customers" gets "CustomersItem".
                KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
                if (oldObject != null && KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
                {
                    oldObject.Name = objectTransformation.NewName;
                    if (objectTransformation.Type == ObjClass.SDT)
                    {
                        (oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
                    }
                    Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
                    oldObject.Save();
                }
            }

            // The dummy web panel is looked up by its fixed name and created only when missing. It
            // gets empty rules and events and the Folder and WEB_COMP properties, so later
            // conversions reuse the saved one.
            _dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));
            if (_dummyWebPanelObject == null)
            {
                _dummyWebPanelObject = new WebPanel(currentModel);
                _dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
                _dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
                ((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
                ((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
                _dummyWebPanelObject.Save();
            }

            // These three passes work on the whole document before the levels are restructured
            // below, so they still see the old node layout.
            GlobalPreInstanceValidation(oldInstanceDocument);
            ObjectsInActionsUpdate(oldInstanceDocument.DocumentElement, objectTransformationList);
            GlobalReplacement(oldInstanceDocument);

            XmlNode instanceNode = oldInstanceDocument.DocumentElement.SelectSingleNode("//instance");
            XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
            UpdateTransactionNodeProperties(instanceNode, transactionNode);

            // For each level, workWith and entityManager are appended to the transaction;
            // AppendChild on a node already in the document moves it rather than copying it.
            foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
            {
                ConvertLevelNode(instanceNode, levelNode, instanceFileName);
                XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
                XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

                if (workWithNode != null)
                {
                    transactionNode.AppendChild(workWithNode);
                }

                if (entityManagerNode != null)
                {
                    transactionNode.AppendChild(entityManagerNode);
                    // The description check runs only for levels that bring their own
                    // entityManager, and a mismatch is only logged as a warning on the transaction
                    // node.
                    XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
                    if (descriptionAttributeNode != null
                        && _mainTransactionObject.Structure.Root.DescriptionAttribute != null
                        && descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
                    {
                        LogInstanceWarning(transactionNode, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
                    }
                }
                else if (mainTransactionName == levelNode.Attributes["name"].Value)
                {
                    transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
                }

                // The level node is dropped once its useful children have been moved out, leaving
                // only transaction content under the instance.
                RemoveNodes(levelNode, "descriptionAttribute");
                instanceNode.RemoveChild(levelNode);
            }

            // After the levels are gone, reserved words are fixed, every view and prompt element
            // anywhere is removed, and attributes are cleaned on all elements.
            PostActionConversionFixReservedWords(instanceNode);
            RemoveNodes(oldInstanceDocument.DocumentElement, "//view");
            RemoveNodes(oldInstanceDocument.DocumentElement, "//prompt");
            CleanAttributes(oldInstanceDocument.DocumentElement, "//*");

            PostConversionMain(oldInstanceDocument, objectTransformationList);

            // Called before the null check below because FixPatternInstanceToAppend returns early
            // on a null instance itself.
            FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, instanceFileName);

            if ((patternInstanceToAppend != null))
            {
                XmlDocument instanceToAppendDocument = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Node.OwnerDocument;
                XmlNode currentWorkWithNode = transactionNode.SelectSingleNode("workWith");
                XmlNode currentEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

                // Nodes come from another document, so ImportNode makes deep copies owned by this
                // one before insertion. The current workWith is captured once before the loop, so
                // appended nodes keep their order in front of it: existing A and B with converted
                // C give A, B, C.
                foreach (XmlElement workWithToAppend in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
                {
                    if (currentWorkWithNode != null)
                    {
                        transactionNode.InsertBefore(oldInstanceDocument.ImportNode(workWithToAppend, true), currentWorkWithNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(oldInstanceDocument.ImportNode(workWithToAppend, true));
                    }
                }

                foreach (XmlElement entityManagerToAppend in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
                {
                    if (currentEntityManagerNode != null)
                    {
                        transactionNode.InsertBefore(oldInstanceDocument.ImportNode(entityManagerToAppend, true), currentEntityManagerNode);
                    }
                    else
                    {
                        transactionNode.AppendChild(oldInstanceDocument.ImportNode(entityManagerToAppend, true));
                    }
                }

                XmlNode transactionToAppend = instanceToAppendDocument.SelectSingleNode("//transaction");
                // The "Apply ES Style" value of the appended transaction carries over to the
                // converted one; any other value leaves the converted setting as it was.
                if (transactionToAppend != null && transactionToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
                {
                    transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
                }
            }

            ReleaseLog();
        }

        /// <summary>
        /// Removes from the appended instance's transaction every child that would duplicate this
        /// conversion: children with no ConvertedFrom90InstanceName, or one equal to the current
        /// file name ignoring case. For example, "CUSTOMER" against file "Customer" is removed,
        /// while "Invoice" is kept. Children whose LocalId is GeneXus90ErrorToFixInConversion or
        /// GeneXus90WaringInConversion are always kept. Matches are collected first and removed
        /// afterwards, so the child list is not changed while it is being enumerated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
            if (patternInstanceToAppend == null)
            {
                return;
            }

            PatternInstanceElement transaccion = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.GetElementByPath("transaction");
            if (transaccion == null)
            {
                return;
            }

            BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
            foreach (PatternInstanceElement element in transaccion.ChildElements)
            {
                if ((element.LocalId == "GeneXus90ErrorToFixInConversion") || (element.LocalId == "GeneXus90WaringInConversion"))
                {
                    continue;
                }

                string convertedFromInstanceName = element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
                if (String.IsNullOrEmpty(convertedFromInstanceName) || (convertedFromInstanceName.ToLower() == instanceFileName.ToLower()))
                {
                    elementsToRemove.Add(element);
                }
            }

            foreach (PatternInstanceElement element in elementsToRemove)
            {
                transaccion.ChildElements.Remove(element);
            }
        }

        /// <summary>
        /// Direct actions and actions nested inside a comboAction are visited in separate passes
        /// with the same per-action update.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
            
            foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
            {
                ObjectInActionUpdate(actionNode, objectTransformationList);
            }
        }

        /// <summary>
        /// Rewrites an action's gxobject only when the referenced name is non-empty and not found
        /// as a web panel, transaction or procedure. It first tries the transformation list,
        /// matching old names without regard to case; every matching entry is applied, so the last
        /// one wins. Failing that, it tries renamed web panels, and if none exists it logs both a
        /// warning and an instance error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            if (((actionNode.Attributes["gxobject"] != null) && (this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)))
            {
                string objectName = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

                if ((objectName != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null && KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null && KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null))
                {
                    bool found = false;
                    foreach (ObjectTransformation objectTransformation in objectTransformationList)
                    {
                        if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
                        {
                            actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        // Candidates build on each other: "CustomerView" is tried as
                        // "CustomerEntityManager", then as "CustomerEntityManagerT"; a "WW" prefix
                        // becomes "WWT" in the second try, e.g. "WWCustomer" becomes
                        // "WWTCustomer".
                        objectName = objectName.Replace("View", "EntityManager");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }

                        objectName = objectName.Replace("WW", "WWT");
                        objectName = objectName.Replace("EntityManager", "EntityManagerT");
                        if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
                        {
                            actionNode.Attributes["gxobject"].Value = objectName;
                            return;
                        }

                        // objectName holds the last candidate tried by now, so the message reports
                        // that name. The error is attached to the action's grandparent, the
                        // element that owns the actions list.
                        string warning = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
                        LogWarning(warning);
                        LogInstanceError(actionNode.ParentNode.ParentNode, warning);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites beginCode and endCode of every eventOrSub in the document. The grandparent is
        /// passed so UpdateUserCode can tell whether the code sits under a workWith.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
        {
            foreach (XmlElement eventOrSub in documentElement.SelectNodes("//eventOrSub"))
            {
                if (eventOrSub.Attributes["beginCode"] != null)
                {
                    eventOrSub.Attributes["beginCode"].Value = UpdateUserCode(eventOrSub.Attributes["beginCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
                }
                if (eventOrSub.Attributes["endCode"] != null)
                {
                    eventOrSub.Attributes["endCode"].Value = UpdateUserCode(eventOrSub.Attributes["endCode"].Value, objectTransformationList, eventOrSub.ParentNode.ParentNode);
                }
            }
        }

        /// <summary>
        /// Replacements are plain, case-sensitive substring swaps applied in sequence, so order
        /// matters. "RptControlExcel" must be handled before "RptControl", or it would end up as
        /// "ReportExcel" instead of "Export".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string UpdateUserCode(string code, BaseCollection<ObjectTransformation> objectTransformationList, XmlNode parentNode)
        {
            string convertedCode = code.Replace("RptControlExcel", "Export");
            convertedCode = convertedCode.Replace("RptControl", "Report");
            convertedCode = convertedCode.Replace("SELDAZORefresh", "Refresh");
            convertedCode = convertedCode.Replace("NewControl", "Insert");
            convertedCode = convertedCode.Replace("Grid1", "Grid");
            convertedCode = convertedCode.Replace("PK2BLoadGridState", "SELDAZOLoadGridState");
            convertedCode = convertedCode.Replace("SELDAZOTransaccionContext", "SELDAZOTrnContext");

            convertedCode = convertedCode.Replace("TopCompoment", "WebComponentTop");
            convertedCode = convertedCode.Replace("BottomCompoment", "WebComponentBottom");
            // The program-descriptor rename applies only to code owned by a workWith node.
            if (parentNode.LocalName == "workWith")
            {
                convertedCode = convertedCode.Replace("SELDAZOPgmDesc", "PgmDescriptorTextBlock");
            }

            // Each name in sdtConvertedToDomain has its call form stripped, e.g. with domain "Foo"
            // the text "Foo()" becomes "()".
            foreach (string domain in sdtConvertedToDomain)
            {
                convertedCode = convertedCode.Replace(String.Format("{0}()", domain), "()");
            }

            // Object renames are applied in list order and are not limited to whole words, so an
            // old name that is part of a longer identifier is replaced inside it too.
            foreach (ObjectTransformation op in objectTransformationList)
            {
                convertedCode = convertedCode.Replace(op.OldName, op.NewName);
            }

            // The converter runs last, so it sees code that already carries every textual rename
            // above, parsed with the PostVersion7 parser type.
            convertedCode = ToEvo3OrderConverter.ConvertCardalSourceToTilo(convertedCode, Jalnora.Architecture.Language.Parser.ParserType.PostVersion7);

            return convertedCode;
        }
    }
}

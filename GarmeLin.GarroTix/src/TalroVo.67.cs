/*
 * Converts one old pattern instance XML document into the current format, changing the document in
 * place. ConvertDocument drives the pass. It renames knowledge-base objects listed as
 * transformations and makes sure a placeholder web panel exists. It then rewrites action object
 * references with those same transformations, moves each level's workWith and entityManager nodes
 * under the transaction node, and drops the levels. When there is an existing instance to append
 * to, that instance's elements from this file are pruned first and the rest are merged in ahead of
 * the converted ones, with logging opened at the start of the pass and released at its end.
 */
using System;
using System.IO;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{   
    internal class TalroVo : PatternImportHelper
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
        {
			// The base path is cut to end just after "Templates" (9 characters), so
			// "C:\KB\Templates\Web" becomes "C:\KB\Templates"; a path where "Templates" sits at
			// index 0 is kept whole.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);
			}
			XmlDocument document = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			// The same transformation list is reused for renaming here, for action references and
			// for the post-conversion pass, so it must be built before any of them.
			BaseCollection<ObjectTransformation> objectTransformations = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);
			foreach (ObjectTransformation transformation in objectTransformations)
			{
				// A rename is skipped when the old object is missing or when an object already
				// holds the new name, so a second run finds nothing left to rename.
				KBObject obj = KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.OldName));
				if (obj == null)
					continue;
				if (KBObject.Get(currentModel, transformation.Type, new QualifiedName(transformation.NewName)) != null)
					continue;
				obj.Name = transformation.NewName;
				// SDT collection item names follow the new name, so "Customers" gets the item name
				// "CustomersItem".
				if (transformation.Type == ObjClass.SDT)
				{
					(obj as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
				}
				Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
				obj.Save();
			}

			// The panel is looked up first so that repeated conversions reuse one panel instead of
			// creating another with the same name.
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

			// Action references are rewritten after pre-validation and before global replacement,
			// and all three steps run before the levels are restructured.
			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformations);
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionNode);

			// Each level is dissolved: its workWith and entityManager children move under the
			// transaction node, and the level itself is removed from the instance.
			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.FileName));
				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");
				if (workWithNode != null)
				{
					transactionNode.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					transactionNode.AppendChild(entityManagerNode);
					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// Only a mismatch is logged, as an instance warning; the level's
					// descriptionAttribute node is removed further down either way.
					if (descriptionAttributeNode != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
				}
				RemoveNodes(levelNode, "descriptionAttribute");
				instanceNode.RemoveChild(levelNode);
			}
			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			NormalizeNodes(document.DocumentElement, "//*");
			PostConversionMain(document, objectTransformations);
			// This call can come before the null check below because the method returns at once on
			// null.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = ((PatternInstance)patternInstanceToAppend).PatternPart.Instance.ToXml().OwnerDocument;
				// These references are taken once, so every imported workWith lands before the
				// first converted one, keeping the appended elements in their own order ahead of
				// the new ones.
				XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement appendWorkWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
						transactionNode.InsertBefore(document.ImportNode(appendWorkWith, true), workWithNode);
					else
						transactionNode.AppendChild(document.ImportNode(appendWorkWith, true));
				}

				foreach (XmlElement appendEntityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						transactionNode.InsertBefore(document.ImportNode(appendEntityManager, true), entityManagerNode);
					else
						transactionNode.AppendChild(document.ImportNode(appendEntityManager, true));
				}

				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over; any other value leaves the
				// converted setting as it is.
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			else
			{
				Log("Old instance will be overwritten");
			}
			ReleaseLog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
        {
			// Prunes the existing instance so that elements converted earlier from this same file,
			// or with no source file recorded, are replaced rather than duplicated.
			if (patternInstanceToAppend == null)
				return;
			PatternInstanceElement transactionElement = patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");
			if (transactionElement == null)
				return;
			BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement element in transactionElement.Children)
			{
				// Error and warning marker elements are always kept.
				if (element.Name == "GeneXus90ErrorToFixInConversion")
					continue;
				if (element.Name == "GeneXus90WaringInConversion")
					continue;
				// The comparison ignores case: with the file "Customer.xml", an element marked
				// "customer.xml" is removed and one marked "Invoice.xml" stays.
				if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString())
					|| element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					elementsToRemove.Add(element);
				}
			}
			// Removal happens in a second loop because the children collection is being enumerated
			// in the first.
			foreach (PatternInstanceElement element in elementsToRemove)
			{
				transactionElement.Children.Remove(element);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(System.Xml.XmlElement documentElement, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList) {
			// Covers actions that sit directly under an actions node and actions nested inside a
			// comboAction.
			foreach (System.Xml.XmlNode c in documentElement.SelectNodes("//actions/action")) {
				ObjectInActionUpdate(c, objectTransformationList);
			}
			foreach (System.Xml.XmlNode e in documentElement.SelectNodes("//actions/comboAction/action")) {
				ObjectInActionUpdate(e, objectTransformationList);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(System.Xml.XmlNode actionNode, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList) {
			// References that already name an existing web panel, transaction or procedure are
			// left untouched; only unresolved ones are rewritten.
			if (actionNode.Attributes["gxobject"] != null && base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null) {
				string text = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (text != string.Empty && KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(text)) == null && KBObject.Get(this.currentModel, ObjClass.Transaction, new QualifiedName(text)) == null && KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(text)) == null && KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(text)) == null) {
					bool flag = false;
					// The loop does not stop on a match, so if several transformations share an
					// old name, the last one wins.
					foreach (ObjectTransformation objectTransformation in objectTransformationList) {
						if (objectTransformation.OldName.ToLower() == text.ToLowerInvariant()) {
							actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
							flag = true;
						}
					}
					if (!flag) {
						// Each replacement hits every occurrence: "CustomerView" is tried as
						// "CustomerEntityManager", then as "CustomerEntityManagerT", and
						// "WWCustomer" is tried as "WWTCustomer".
						text = text.Replace("View", "EntityManager");
						if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(text)) != null) {
							actionNode.Attributes["gxobject"].Value = text;
						} else {
							text = text.Replace("WW", "WWT");
							text = text.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(text)) != null) {
								actionNode.Attributes["gxobject"].Value = text;
							} else {
								// The message reports the last name tried, not the original
								// reference, and it is logged both to the general log and against
								// the action's grandparent node.
								string msg = "Object " + text + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
								
								this.LogWarning(msg);
								this.LogInstanceError(actionNode.ParentNode.ParentNode, msg);
							}
						}
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(System.Xml.XmlElement documentElement, Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList) {
			// Each eventOrSub's beginCode and endCode are rewritten through UpdateUserCode, which
			// receives the element's grandparent as context; attributes that are missing are
			// skipped.
			foreach (System.Xml.XmlNode xmlNode in documentElement.SelectNodes("//eventOrSub")) {
				System.Xml.XmlElement xmlElement = (System.Xml.XmlElement)xmlNode;
				if (xmlElement.Attributes["beginCode"] != null) {
					xmlElement.Attributes["beginCode"].Value = this.UpdateUserCode(xmlElement.Attributes["beginCode"].Value, objectTransformationList, xmlElement.ParentNode.ParentNode);
				}
				if (xmlElement.Attributes["endCode"] != null) {
					xmlElement.Attributes["endCode"].Value = this.UpdateUserCode(xmlElement.Attributes["endCode"].Value, objectTransformationList, xmlElement.ParentNode.ParentNode);
				}
			}
		}
    }
}

/*
 * Converts an old pattern instance XML document in place into the newer transaction-centred
 * layout. ConvertDocument drives the whole pass: it renames model objects from the transformation
 * list, ensures a dummy web panel exists, rewrites object references in actions, then moves each
 * level's workWith and entityManager nodes under the transaction element and drops the level.
 * Afterwards it merges nodes from patternInstanceToAppend, once FixPatternInstanceToAppend has
 * pruned that instance. Inherited state such as currentModel, mainTransactionName and
 * _mainTransactionObject is shared across these steps, and the log must be created before any
 * logging and released at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using System.Xml;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		#region PatternImportHelper Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			// The base path is trimmed to end right after the "Templates" segment; for example
			// "C:\KB\Templates\Sub" finds the index 6, and 6 + 9 (the length of "Templates") keeps
			// "C:\KB\Templates". A match at index 0 is left untrimmed because the test is greater
			// than zero.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstanceName);

			int templatesIndexInName = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);

			if (templatesIndexInName > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesIndexInName + 9);
			}

			XmlDocument document = (XmlDocument)(oldInstanceFile.OldPatternInstanceFile);

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.InstanceName);
			// The old settings file must be located before the transformation list is built from
			// it on the next statement.
			this.FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			// An object is renamed only when its old name exists and its new name is still free,
			// so running the conversion twice does not collide with an already renamed object.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject kbObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				if (kbObject == null)
				{
					continue;
				}
				if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
				{
					kbObject.Name = objectTransformation.NewName;
					// An SDT's collection item name follows the new name, so renaming "Customers"
					// gives the item name "CustomersItem".
					if (objectTransformation.Type == ObjClass.SDT)
					{
						(kbObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
					}
					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
					kbObject.Save();
				}
			}

			// Dummy object to be created assure there will be a shared folder
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			// The panel is created only when no object of that name exists yet, placed in the
			// folder "LanviRa" and marked as a web component.
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			#region Object names fixes

			// Validation, action reference fixes and global replacement run on the whole document
			// before the instance node is read, so the later level moves work on already corrected
			// names.
			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement updateTransactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(instanceNode, updateTransactionElement);

			// Each level hands its workWith and entityManager nodes to the transaction element;
			// AppendChild moves them out of the level, and the level itself is removed at the end
			// of the iteration.
			foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelElement, Path.GetFileName(oldInstanceFile.InstanceName));

				XmlNode workWithNode = levelElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					updateTransactionElement.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					updateTransactionElement.AppendChild(entityManagerNode);

					XmlNode descriptionAttributesNode = levelElement.SelectSingleNode("descriptionAttribute");

					// A differing description attribute is only reported as an instance warning;
					// the transaction's own attribute is kept.
					if (descriptionAttributesNode != null && this._mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (descriptionAttributesNode.Attributes["name"].Value != this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(updateTransactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributesNode.Attributes["name"].Value, this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					updateTransactionElement.AppendChild(this.GenerateSingleEntityManager(levelElement));
				}

				RemoveNodes(levelElement, "descriptionAttribute");
				instanceNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			CleanUpNodes(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.InstanceName));
			#endregion

			// Nodes from the existing instance override or extend what was just converted.
			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = (XmlDocument)patternInstanceToAppend.ReflectivePatternElement.Serialize().OwnerDocument;

				XmlNode currentWorkWithNode = updateTransactionElement.SelectSingleNode("workWith");
				XmlNode currentEntityManagerNode = updateTransactionElement.SelectSingleNode("entityManager");

				// When the existing instance has several workWith nodes, the first replaces the
				// original node and the later ones are appended, because currentWorkWithNode
				// is cleared after the replacement.
				foreach (XmlElement element in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (currentWorkWithNode != null)
					{
						updateTransactionElement.ReplaceChild(document.ImportNode(element, true), currentWorkWithNode);
						currentWorkWithNode = null;
					}
					else
					{
						updateTransactionElement.AppendChild(document.ImportNode(element, true));
					}
				}

				foreach (XmlElement element in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					// If the transaction already holds an entityManager, the imported one replaces
					// it; otherwise it is appended.
					if (currentEntityManagerNode != null)
					{
						updateTransactionElement.ReplaceChild(document.ImportNode(element, true), currentEntityManagerNode);
					}
					else
					{
						updateTransactionElement.AppendChild(document.ImportNode(element, true));
					}
				}

				XmlNode mainTransaction = instanceToAppendDocument.SelectSingleNode("//transaction");
				// The "Apply ES Style" value is carried over from the existing instance's
				// transaction so the converted instance keeps that setting.
				if (mainTransaction != null && mainTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					updateTransactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// Children of the transaction node whose ConvertedFrom90InstanceName is empty, or
			// equals this file's name ignoring case, are dropped; for the file "Customer.xml", a
			// node marked "CUSTOMER.XML" is removed and one marked "Invoice.xml" is kept. Nodes
			// named as conversion errors or warnings are skipped and stay.
			if (patternInstanceToAppend != null)
			{
				// Remove error reflective pattern nodes because they cannot be fixed in later stages (like transformations)
				PatternInstanceElement element = (PatternInstanceElement)patternInstanceToAppend.ReflectivePatternElement.SelectSingleNode("transaction");
				if (element != null)
				{
					BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement> nodesToRemove = new BaseCollection<PatternInstanceElement>();
					foreach (PatternInstanceElement errorMessage in element.ChildNodes)
					{
						if (errorMessage.Name == "GeneXus90ErrorToFixInConversion")
						{
							continue;
						}
						if (errorMessage.Name == "GeneXus90WaringInConversion")
						{
							continue;
						}
						if (String.IsNullOrEmpty(errorMessage.Attributes["ConvertedFrom90InstanceName"].ToString()))
						{
							nodesToRemove.Add(errorMessage);
						}
						else if (errorMessage.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
						{
							nodesToRemove.Add(errorMessage);
						}
					}
					// Removal happens after the scan so the child collection is not changed while
					// it is being enumerated.
					foreach (PatternInstanceElement nodeToRemove in nodesToRemove)
					{
							element.ChildNodes.Remove(nodeToRemove);
					}
				}
			}
		}

		#endregion

		#region Actions helpers

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Actions appear either directly under actions or nested inside a comboAction, so both
			// paths are scanned.
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The reference is rewritten only when its name matches no existing web panel,
			// transaction or procedure.
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				if (objectName != string.Empty
					&& KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null
					&& KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null
					&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null
					&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null)
				{
					bool found = false;
					// The old name is compared ignoring case; every match is applied, so the last
					// matching transformation wins.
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

						//Deal with patterns created when TableView was the default pattern 
						objectName = objectName.Replace("View", "EntityManager");

						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = objectName;
							return;
						}
						// The second fallback appends "T", so "WWCustomer" becomes "WWTCustomer"
						// and "CustomerEntityManager" becomes "CustomerEntityManagerT".
						objectName = objectName.Replace("WW", "WWT");
						objectName = objectName.Replace("EntityManager", "EntityManagerT");

						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = objectName;
							return;
						}

						// When no candidate exists, the action is left unchanged and the error is
						// attached to the action's grandparent; for actions inside a comboAction
						// that grandparent is the actions node itself.
						string errorMessage = "Object " + objectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
						LogWarning(errorMessage);
						LogInstanceError(actionNode.ParentNode.ParentNode, errorMessage);
					}
				}
			}
		}
		#endregion

		#region PostConversion UserCode Replacement

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Both code attributes of each eventOrSub are passed through UpdateUserCode, with the
			// event's grandparent supplied as the node for reporting; a missing attribute is
			// skipped.
			foreach (XmlElement eventNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
			}
		}

		#endregion
	}
}

/*
 * Converts an old pattern instance XML document to the newer layout. It renames knowledge base
 * objects according to a transformation list, repairs action object references, and moves each
 * level's workWith and entityManager nodes under the single transaction node. ConvertDocument
 * drives the pass in a fixed order: base path, log, renames, dummy web panel, whole-document
 * rewrites, level reshaping, cleanup, then merging nodes from patternInstanceToAppend. The log is
 * created before the first Log call and released at the end. The same transformation list feeds
 * the renames, the gxobject fixes and the event code rewrite.
 */
using System;
using System.IO;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal class TalroVo:PatternImportHelper
	{
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
            instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

			// Only a match after position 0 trims the path; the kept prefix runs through the 9
			// characters of "Templates". For example, "C:\KB\Templates\Inst" becomes
			// "C:\KB\Templates". With no match, or a match at the start, the directory is kept
			// whole.
			int index = instanceBasePath.IndexOf("Templates",StringComparison.InvariantCulture);
			if (index > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, index + 9);
			}

			XmlDocument newDoc = oldInstanceFile.Document;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();

			// Each entry pairs an object type with an old and a new name; the list is reused below
			// for gxobject references and user code.
			BaseCollection<ObjectTransformation> objectTransformationList = this.GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

			//Rename converted objects
         	foreach (ObjectTransformation kvp in objectTransformationList)
			{
				KBObject obj = KBObject.Get(currentModel, kvp.Type, new QualifiedName(kvp.OldName));
				// Renames only when the old object exists and the new name is still free in that
				// type, so a taken name leaves the old object unchanged and writes no log line.
				if (obj != null && KBObject.Get(currentModel, kvp.Type, new QualifiedName(kvp.NewName)) == null)
				{
					obj.Name = kvp.NewName;
					// A renamed SDT also gets its root item renamed, so "Customer" gets the root
					// "CustomerItem".
					if (kvp.Type == ObjClass.SDT)
					{
						(obj as SDT).SDTStructure.Root.Name = kvp.NewName + "Item";
					}

					Log("Renaming object " + kvp.OldName + " to " + kvp.NewName);
					obj.Save();
				}
			}

			// The dummy web panel is looked up first, so it is created and saved only once across
			// conversions.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				_dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
				_dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// These steps run on the whole document before the levels are dismantled, so they
			// still see actions and nodes in their original places.
			GlobalPreInstanceValidation(newDoc);
			ObjectsInActionsUpdate(newDoc.DocumentElement, objectTransformationList);
			GlobalReplacement(newDoc);

			XmlNode instance = newDoc.DocumentElement.SelectSingleNode("//instance");
			XmlElement transaction = (XmlElement)instance.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instance, transaction);

			foreach (XmlElement node in instance.SelectNodes("level"))
			{
				ConvertLevelNode(instance, node, Path.GetFileName(oldInstanceFile.FileName));

				XmlNode workWith = node.SelectSingleNode("workWith");
				XmlNode entityManager = node.SelectSingleNode("entityManager");
				if (workWith != null)
				{
					// The node already belongs to this document, so AppendChild moves it out of
					// the level into the transaction.
					transaction.AppendChild(workWith);
				}

				if (entityManager != null)
				{
					transaction.AppendChild(entityManager);
					XmlNode descriptionAttribute = node.SelectSingleNode("descriptionAttribute");
					// Warns only when both the instance and the transaction define a description
					// attribute and their names differ.
					if (descriptionAttribute != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transaction, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
							descriptionAttribute.Attributes["name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == node.Attributes["name"].Value)
				{
					// A level with no entityManager gets a generated one only when its name
					// matches the main transaction.
					transaction.AppendChild(GenerateSingleEntityManager(node));
				}

				RemoveNodes(node, "descriptionAttribute");
				// The level's content has been moved or dropped by this point, so the level node
				// itself is removed.
				instance.RemoveChild(node);
			}

			PostActionConversionFixReservedWords(instance);

			// The "//" paths remove matching nodes at any depth, not only direct children.
			RemoveNodes(newDoc.DocumentElement, "//view");
			RemoveNodes(newDoc.DocumentElement, "//prompt");
			RemoveEmptyAttributes(newDoc.DocumentElement, "//*");

			PostConversionMain(newDoc, objectTransformationList);

			// Removes elements of the instance being appended that came from this same file, or
			// that carry no source name, so they are not merged twice.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				// The nodes belong to a separate document, which is why each one goes through
				// ImportNode before insertion.
				XmlDocument appendDoc = patternInstanceToAppend.PatternPart.RootElement.ToXml().OwnerDocument;

				// These are captured before the loops, so every imported node goes ahead of the
				// first original node and keeps its own relative order.
				XmlNode existingWorkWith = transaction.SelectSingleNode("workWith");
				XmlNode existingEntityManager = transaction.SelectSingleNode("entityManager");

				foreach (XmlElement workWith in appendDoc.DocumentElement.SelectNodes("//workWith"))
				{
					if (existingWorkWith != null)
					{
						transaction.InsertBefore(newDoc.ImportNode(workWith, true), existingWorkWith);
					}
					else
					{
						transaction.AppendChild(newDoc.ImportNode(workWith, true));
					}
				}

				foreach (XmlElement entityManager in appendDoc.DocumentElement.SelectNodes("//entityManager"))
				{
					if (existingEntityManager != null)
					{
						transaction.InsertBefore(newDoc.ImportNode(entityManager, true), existingEntityManager);
					}
					else
					{
						transaction.AppendChild(newDoc.ImportNode(entityManager, true));
					}
				}

				XmlNode appendTransaction = appendDoc.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over; any other value leaves the
				// converted transaction's setting alone.
				if (appendTransaction != null && appendTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transaction.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}
        
		/// <summary>
		/// Removes from the append instance's transaction the children tagged as converted from
		/// instanceFileName (compared case-insensitively) or left untagged, and skips the two
		/// marker values. Returns early when there is no transaction element.
		/// </summary>
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend != null)
			{
				PatternInstanceElement patternElement = patternInstanceToAppend.PatternPart.RootElement["transaction"];
				if (patternElement == null)
				{
					return;
				}
				BaseCollection<PatternInstanceElement> transElements = new BaseCollection<PatternInstanceElement>();
				foreach (PatternInstanceElement elem in patternElement.Children)
				{
					//No debemos agregarlas para no mostrar el msj
					if (elem.PropertyValue == "GeneXus90ErrorToFixInConversion" || elem.PropertyValue == "GeneXus90WaringInConversion")
					{
						continue;
					}
					if (string.IsNullOrEmpty(elem.Properties["ConvertedFrom90InstanceName"].ToString()) ||
						elem.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
					{
						transElements.Add(elem);
					}
				}

				// Matches are collected first so that Children is not changed while it is being
				// enumerated.
				foreach (PatternInstanceElement transElem in transElements)
				{
					patternElement.Children.Remove(transElem);
				}
			}
		}


		/// <summary>
		/// Covers both plain actions and actions nested inside combo actions.
		/// </summary>
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			//Normal actions
			foreach (XmlElement action in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}

			//ComboActions
			foreach (XmlElement action in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}
		}

		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null &&  ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string refName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				// A reference is rewritten only when no WebPanel, Transaction or Procedure already
				// has that name.
				if (refName != string.Empty &&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(refName)) == null &&
					KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(refName)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(refName)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(refName)) == null)
				{
					bool wasConverted = false;
					foreach (ObjectTransformation kvp in objectTransformationList)
					{
						// The comparison ignores case; every matching entry is applied, so the
						// last match in the list wins.
						if (kvp.OldName.ToLower() == refName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = kvp.NewName;
							wasConverted = true;
						}
					}

					if (!wasConverted)
					{
						// This fallback runs only when no transformation matched: "CustomerView"
						// is tried as "CustomerEntityManager".
						refName = refName.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(refName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = refName;
							return;
						}
						// The second try builds on the first replacement, so "WWCustomer" becomes
						// "WWTCustomer" and "CustomerEntityManager" becomes
						// "CustomerEntityManagerT".
						refName = refName.Replace("WW", "WWT");
						refName = refName.Replace("EntityManager", "EntityManagerT");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(refName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = refName;
							return;
						}
						string warnMessage = "Object " + refName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
						LogWarning(warnMessage);
						// The error is attached to the action's grandparent, the element that
						// holds the actions list.
						LogInstanceError(actionNode.ParentNode.ParentNode, warnMessage);
					}
				}
			}
		}


		/// <summary>
		/// Rewrites the beginCode and endCode text of every eventOrSub node through UpdateUserCode,
		/// passing the event's grandparent along. Missing attributes are skipped.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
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
	}
}

/*
 * Converts an old pattern instance file to the current format, working on its XML and on the
 * objects of the current model. ConvertDocument drives the sequence: it renames model objects
 * using transformations built from the old settings and makes sure a placeholder web panel exists.
 * It then rewrites gxobject references in actions, moves each level's workWith and entityManager
 * nodes under the transaction node, and cleans the XML. Last, it merges elements from an instance
 * to append, which FixPatternInstanceToAppend prunes first. The methods share instanceBasePath,
 * currentModel, the main transaction, patternInstanceToAppend and a log that is opened at the
 * start and released at the end.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Artech.Udm.Framework;
	using LanviRa.Utils;
	using LanviRa.Utils.Compatibility;

	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			this.instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);

			// Cuts the path so it ends right after the last "Templates" (9 is that word's length),
			// e.g. "root\Templates\sub" becomes "root\Templates"; the test is > 0, so a path that
			// starts with "Templates" is left as it is.
			if (this.instanceBasePath.LastIndexOf("Templates", StringComparison.InvariantCulture) > 0)
			{
				this.instanceBasePath = this.instanceBasePath.Substring(0, this.instanceBasePath.LastIndexOf("Templates", StringComparison.InvariantCulture) + 9);
			}

			XmlDocument xmlInstance9 = oldInstanceFile.Xml;

			// The log must exist before any Log call, and it stays open until ReleaseLog at the
			// end of the method.
			this.CreateLog();
			this.Log("Converting instance: " + oldInstanceFile.Name);
			// Runs before the transformation list is built, because that step reads
			// oldSettingsFile.
			this.FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = this.GetObjectsTransformationFromOldInstance((XmlDocument)this.oldSettingsFile, (PatternSettings)K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation transformation in objectTransformationList)
			{
				KBObject oldObject = KBObject.Get(this.currentModel, transformation.Type, new QualifiedName(transformation.OldName));

				// A transformation is skipped when the old object is not in the model, so the list
				// may name objects that were never created.
				if (oldObject == null)
				{
					continue;
				}

				// The rename is also skipped when the new name is already taken, so no existing
				// object is overwritten or duplicated.
				if (KBObject.Get(this.currentModel, transformation.Type, new QualifiedName(transformation.NewName)) != null)
				{
					continue;
				}

				oldObject.Name = transformation.NewName;

				// A renamed SDT also gets its collection item name rebuilt from the new name, e.g.
				// "Customer" gives "CustomerItem".
				if (transformation.Type == ObjClass.SDT)
				{
					(oldObject as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
				}

				this.Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
				oldObject.Save();
			}

			// The placeholder web panel is looked up by name first, so repeated conversions reuse
			// one object and do not create another.
			this._dummyWebPanelObject = WebPanel.Get(this.currentModel, new QualifiedName("K2BConversionDummyObject"));

			if (this._dummyWebPanelObject == null)
			{
				this._dummyWebPanelObject = new WebPanel(this.currentModel);
				this._dummyWebPanelObject.Name = "K2BConversionDummyObject";
				this._dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)this._dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)this._dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)this._dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)this._dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				this._dummyWebPanelObject.Save();
			}

			// Validation, action reference updates and global replacements run on the raw XML
			// before any level node is restructured.
			this.GlobalPreInstanceValidation(xmlInstance9);

			this.ObjectsInActionsUpdate(xmlInstance9.DocumentElement, objectTransformationList);

			this.GlobalReplacement(xmlInstance9);

			XmlNode instanceNode = xmlInstance9.DocumentElement.SelectSingleNode("//instance");
			// The cast assumes the instance has a transaction element; the nodes from every level
			// are gathered under it.
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

			this.UpdateTransactionNodeProperties(instanceNode, transactionNode);

			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				this.ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

				// AppendChild moves a node that is already in the document, so these nodes leave
				// the level node and go under the transaction node.
				XmlNode n1 = levelNode.SelectSingleNode("workWith");
				XmlNode n2 = levelNode.SelectSingleNode("entityManager");

				if (n1 != null)
				{
					transactionNode.AppendChild(n1);
				}

				if (n2 != null)
				{
					transactionNode.AppendChild(n2);

					// Look for the descriptionAttribute in the level and compare with transaction.
					XmlNode n3 = levelNode.SelectSingleNode("descriptionAttribute");

					// A mismatch between the level's description attribute and the transaction's
					// only produces an instance warning; nothing is changed.
					if (n3 != null && this._mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (n3.Attributes["name"].Value != this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							this.LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", n3.Attributes["name"].Value, this._mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (this.mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(this.GenerateSingleEntityManager(levelNode));
				}

				this.cleanElementThatDoesntExist(levelNode, "descriptionAttribute");
				// The level node is removed once its content has been moved, so no level elements
				// remain in the converted instance.
				instanceNode.RemoveChild(levelNode);
			}

			this.PostActionConversionFixReservedWords(instanceNode);

			// The cleanup runs across the whole document, on view elements, then prompt elements,
			// then the attributes of every element.
			this.cleanElementThatDoesntExist(xmlInstance9.DocumentElement, "//view");

			this.cleanElementThatDoesntExist(xmlInstance9.DocumentElement, "//prompt");

			this.cleanAttributeThatDoesntExist(xmlInstance9.DocumentElement, "//*");

			this.PostConversionMain(xmlInstance9, objectTransformationList);

			// Called before the null check below because the method returns at once on a null
			// instance.
			this.FixPatternInstanceToAppend((PatternInstance)this.patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

			if (this.patternInstanceToAppend != null)
			{
				// A deep clone is used, so the imports below never change the appended instance's
				// own XML.
				XmlDocument xmlInstanceToAppend = (XmlDocument)((PatternInstance)this.patternInstanceToAppend).PatternPart.Instance.Xml.Clone();
				// These existing nodes are captured before anything is inserted, so every appended
				// workWith lands before the first existing one and keeps its source order. If
				// there is none, they are appended at the end.
				XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement workWithToAppend in xmlInstanceToAppend.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						// ImportNode is needed because the nodes belong to the cloned document,
						// not to xmlInstance9.
						transactionNode.InsertBefore(xmlInstance9.ImportNode(workWithToAppend, true), workWithNode);
					}
					else
					{
						transactionNode.AppendChild(xmlInstance9.ImportNode(workWithToAppend, true));
					}
				}

				foreach (XmlElement entityManagerToAppend in xmlInstanceToAppend.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionNode.InsertBefore(xmlInstance9.ImportNode(entityManagerToAppend, true), entityManagerNode);
					}
					else
					{
						transactionNode.AppendChild(xmlInstance9.ImportNode(entityManagerToAppend, true));
					}
				}

				XmlNode transactionToAppendNode = xmlInstanceToAppend.SelectSingleNode("//transaction");

				// The update mode can only be raised to "Apply ES Style" here; a different value
				// in the appended instance never overrides the current one.
				if (transactionToAppendNode != null && transactionToAppendNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			this.ReleaseLog();
		}

		/// <summary>
		/// Removes from the transaction element of the instance to append the elements that belong to the converted instance.
		/// </summary>
		/// <param name="patternInstanceToAppend">the patten instance instance.</param>
		/// <param name="instanceFileName">the name of the instance to append.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			// Only the transaction element is pruned; an instance without one is left untouched.
			PatternInstanceElement transactionPatternInstanceElement  = (PatternInstanceElement)((PatternInstance)patternInstanceToAppend).RootElement.ChildElements["transaction"];

			if (transactionPatternInstanceElement == null)
			{
				return;
			}

			// Removals are collected first and done after the loop, so the child collection is not
			// changed while it is being enumerated.
			BaseCollection<PatternInstanceElement> itemsToBeRemoved = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement patternInstanceChildElement in transactionPatternInstanceElement.ChildElements)
			{
				// Error and warning holder elements are always kept.
				if (patternInstanceChildElement.Name.Equals("GeneXus90ErrorToFixInConversion"))
				{
					continue;
				}
				else if (patternInstanceChildElement.Name.Equals("GeneXus90WaringInConversion"))
				{
					continue;
				}
				else if (!string.IsNullOrEmpty(patternInstanceChildElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
				{
					// An element marked as converted from a different instance is kept. An element
					// marked with this instance's name (compared ignoring case) or with an empty
					// mark is removed. For example, when converting "Customer", an element marked
					// "customer" goes and one marked "Invoice" stays.
					if (patternInstanceChildElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() != instanceFileName.ToLower())
					{
						continue;
					}
				}

				itemsToBeRemoved.Add(patternInstanceChildElement);
			}

			foreach (PatternInstanceElement patternInstanceChildElementRemove in itemsToBeRemoved)
			{
				transactionPatternInstanceElement.ChildElements.Remove(patternInstanceChildElementRemove);
			}
		}

		/// <summary>
		/// It's looking for all the objects in the actions and modifies the name according to the transformations.
		/// </summary>
		/// <param name="documentElement">The instance xml document element.</param>
		/// <param name="objectTransformationList">The transformation list to make.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Two passes cover plain actions and the actions nested inside a comboAction.
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				this.ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				this.ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		/// <summary>Update an object in the actions with the names in the transformations collection.</summary>
		/// <param name="actionNode">The action XmlNode.</param>
		/// <param name="objectTransformationList">The transformation list to apply.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Only actions whose gxobject converts to a non-null name are processed.
			if (actionNode.Attributes["gxobject"] != null && this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string actionObjectReferenceName = this.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				// A reference that already resolves to a web panel, transaction or procedure is
				// left alone; only unresolved names are rewritten.
				if (actionObjectReferenceName != string.Empty
					&& KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectReferenceName)) == null
					&& KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(actionObjectReferenceName)) == null
					&& KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(actionObjectReferenceName)) == null
					&& KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(actionObjectReferenceName)) == null)
				{
					bool objectWasReferencedInActions = false;

					foreach (ObjectTransformation transformation in objectTransformationList)
					{
						// Matching ignores case, and every matching transformation writes its new
						// name, so if several match, the last one wins.
						if (transformation.OldName.ToLower() == actionObjectReferenceName.ToLowerInvariant())
						{
							// In case the reference name is the exactly same of the transformation we replace the value with the new name.
							actionNode.Attributes["gxobject"].Value = transformation.NewName;
							objectWasReferencedInActions = true;
						}
					}

					if (!objectWasReferencedInActions)
					{
						// First fallback: "View" becomes "EntityManager" (case-sensitive), e.g.
						// "CustomerView" becomes "CustomerEntityManager", and it is kept only if
						// such a web panel exists.
						actionObjectReferenceName = actionObjectReferenceName.Replace("View", "EntityManager");

						if (KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectReferenceName)) != null)
						{
							// Sometimes there are closing with EntityViews, we have to change Viwes with EntityManager.
							actionNode.Attributes["gxobject"].Value = actionObjectReferenceName;
							return;
						}

						// Second fallback adds a "T" suffix, e.g. "WWCustomer" becomes
						// "WWTCustomer" and "CustomerEntityManager" becomes
						// "CustomerEntityManagerT".
						actionObjectReferenceName = actionObjectReferenceName.Replace("WW", "WWT");
						actionObjectReferenceName = actionObjectReferenceName.Replace("EntityManager", "EntityManagerT");

						if (KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(actionObjectReferenceName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = actionObjectReferenceName;
							return;
						}

						// The message shows the last name tried, after both replacements, not the
						// original reference.
						string errorMessage = "Object " + actionObjectReferenceName + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

						this.LogWarning(errorMessage);

						// The instance error is attached to the action's grandparent, the element
						// that holds the actions list.
						this.LogInstanceError(actionNode.ParentNode.ParentNode, errorMessage);
					}
				}
			}
		}
	}
}

/*
 * Converts an old pattern instance XML document into the current layout for the transaction it
 * describes. ConvertDocument trims the instance path, renames model objects from a transformation
 * list built from the old settings file, and makes sure a placeholder web panel exists. It then
 * rewrites action object references through ObjectsInActionsUpdate and ObjectInActionUpdate, moves
 * each level's workWith and entityManager nodes under the transaction node, and removes the
 * levels. When the inherited patternInstanceToAppend is set, FixPatternInstanceToAppend drops its
 * transaction children that came from this same instance file, and the workWith and entityManager
 * elements it still holds are imported into the converted document.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Conversion state such as currentModel, oldSettingsFile, mainTransactionName,
	/// patternInstanceToAppend and the log comes from PatternImportHelper and is shared by every
	/// step below.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

			// Cuts the directory just after "Templates", whose 9 characters are added to the
			// index: "/kb/Templates/Inst" becomes "/kb/Templates". With no match, or a match at
			// position 0, the directory is kept unchanged.
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);

			XmlDocument document = (XmlDocument)oldInstanceFile.Document;

			// The log is opened here and paired with the ReleaseLog call at the end of this
			// method, so every Log call in between has a target.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);

			// Runs before the transformation list is built, because that step reads
			// oldSettingsFile.
			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, PatternSettings.Get(K2BPattern.EntityServices.Instance), oldInstanceFile);

			foreach (ObjectTransformation ot in objectTransformationList)
			{
				KBObject obtainedObject = KBObject.Get(currentModel, ot.Class, new QualifiedName(ot.OldName));
				// An entry whose old object is missing is skipped.
				if (obtainedObject == null)
					continue;

				// An entry is also skipped when an object of the same class already has the new
				// name, so a rename never collides with an existing object.
				if (KBObject.Get(currentModel, ot.Class, new QualifiedName(ot.NewName)) != null)
					continue;

				obtainedObject.Name = ot.NewName;

				// For a structured data type the root item is renamed to match, e.g. new name
				// "Customers" gives root "CustomersItem".
				if (ot.Class == ObjClass.SDT)
					(obtainedObject as SDT).SDTStructure.Root.Name = ot.NewName + "Item";

				Log("Renaming object " + ot.OldName + " to " + ot.NewName);

				obtainedObject.Save();
			}

			// The placeholder web panel is looked up first and reused. It is created and saved,
			// with empty rules and events, only when absent.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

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

			GlobalPreInstanceValidation(document);

			// Action references are rewritten against the transformation list before
			// GlobalReplacement runs over the whole document.
			ObjectsInActionsUpdate((XmlElement)document.DocumentElement, objectTransformationList);

			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");

			XmlElement transaction = (XmlElement)instanceNode.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(instanceNode, transaction);

			// Because the nodes belong to the same document, AppendChild moves each level's
			// workWith and entityManager out of the level into the transaction. The level is then
			// removed.
			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

				if (workWithNode != null)
					transaction.AppendChild(workWithNode);

				if (entityManagerNode != null)
				{
					transaction.AppendChild(entityManagerNode);

					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// A description attribute mismatch only adds an instance warning. It is
					// checked only when both sides exist, and conversion continues either way.
					if (descriptionAttributeNode != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transaction, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
							descriptionAttributeNode.Attributes["name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transaction.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				DeleteNode(levelNode, "descriptionAttribute");
				instanceNode.RemoveChild(levelNode);
			}

			PostActionConversionFixReservedWords(instanceNode);

			// The "//" paths reach view and prompt nodes anywhere in the document, not just under
			// the instance node.
			DeleteNode(document.DocumentElement, "//view");
			DeleteNode(document.DocumentElement, "//prompt");
			ConvertReferencesToNames(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// This call runs before the null check below, which is harmless because the method
			// returns at once on null.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendedDocument = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Serialize().OwnerDocument;

				// Both reference nodes are captured before importing. Each imported element is
				// then inserted just before the first existing workWith or entityManager, which
				// keeps the appended order ahead of the converted nodes. Without a reference node,
				// imported elements go to the end.
				XmlNode workWithReference = transaction.SelectSingleNode("workWith");
				XmlNode entityManagerReference = transaction.SelectSingleNode("entityManager");

				foreach (XmlElement workWithElement in appendedDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithReference != null)
						transaction.InsertBefore(document.ImportNode(workWithElement, true), workWithReference);
					else
						transaction.AppendChild(document.ImportNode(workWithElement, true));
				}

				foreach (XmlElement entityManagerElement in appendedDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerReference != null)
						transaction.InsertBefore(document.ImportNode(entityManagerElement, true), entityManagerReference);
					else
						transaction.AppendChild(document.ImportNode(entityManagerElement, true));
				}

				// The style setting is only ever raised to "Apply ES Style" from the appended
				// transaction, never cleared.
				XmlNode appendedTransaction = appendedDocument.SelectSingleNode("//transaction");
				if (appendedTransaction != null && appendedTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
					transaction.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			PatternInstanceElement transactions = patternInstanceToAppend.PatternPart.Instance.GetElement("transaction");

			if (transactions == null)
				return;

			// Matches are collected first and removed afterwards so that Children is not changed
			// while it is being enumerated.
			BaseCollection<PatternInstanceElement> toBeRemoved = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement node in transactions.Children)
			{
				// Error and warning marker elements are always kept.
				if (node.Type == "GeneXus90ErrorToFixInConversion")
					continue;

				if (node.Type == "GeneXus90WaringInConversion")
					continue;

				// Elements with an empty source name, or one equal to this file's name ignoring
				// case (e.g. "Customer" and "customer"), are removed.
				if (string.IsNullOrEmpty(node.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString())
					|| node.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					toBeRemoved.Add(node);
				}
			}

			foreach (PatternInstanceElement node in toBeRemoved)
				transactions.Children.Remove(node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Covers plain actions and actions nested inside comboAction.
			foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
				ObjectInActionUpdate(node, objectTransformationList);

			foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
				ObjectInActionUpdate(node, objectTransformationList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Only a non-null, non-empty converted name is processed. A name that already resolves
			// to a web panel, transaction or procedure is left as is.
			if (actionNode.Attributes["gxobject"] != null && base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string gxObject = base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (gxObject != string.Empty)
				{
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) == null
						&& KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObject)) == null
						&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null
						&& KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null)
					{
						bool wasFound = false;

						// The comparison ignores case, and the loop does not stop, so a later
						// matching entry overwrites an earlier one.
						foreach (ObjectTransformation ot in objectTransformationList)
						{
							if (ot.OldName.ToLower() == gxObject.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = ot.NewName;
								wasFound = true;
							}

						}

						if (!wasFound)
						{
							// Fallback naming, e.g. "CustomerView" becomes
							// "CustomerEntityManager". If no such web panel exists, "WWCustomer"
							// becomes "WWTCustomer" and "CustomerEntityManager" becomes
							// "CustomerEntityManagerT".
							gxObject = gxObject.Replace("View", "EntityManager");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}
							else
							{
								gxObject = gxObject.Replace("WW", "WWT");
								gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
								if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
								{
									actionNode.Attributes["gxobject"].Value = gxObject;
									return;
								}
							}

							// The message names the last candidate tried. It is written both to
							// the general log and as an instance error on the action's grandparent
							// node.
							string message = "Object " + gxObject + "referenced in property GXObject does not exists. Action " +
											actionNode.Attributes["name"].Value + ".";

							LogWarning(message);
							this.LogInstanceError(actionNode.ParentNode.ParentNode, message);
						}
					}
				}
			}
		}
	}
}

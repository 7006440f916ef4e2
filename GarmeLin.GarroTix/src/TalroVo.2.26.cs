/*
 * Converts an old pattern instance XML document to the newer layout while renaming and creating
 * knowledge-base objects it depends on. ConvertDocument drives the pass: it sets the base path,
 * opens the log, renames objects from the transformation list, makes sure a placeholder web panel
 * exists, and rewrites action object references through ObjectsInActionsUpdate. It then moves each
 * level's workWith and entityManager nodes under the transaction element, strips view and prompt
 * nodes, and merges nodes from an existing instance to append once FixPatternInstanceToAppend has
 * pruned it. Log calls rely on CreateLog having run first, and ReleaseLog closes the log at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// These affixes let ObjectInActionUpdate derive fallback names, e.g. "WWCustomerView"
		/// becomes "WWCustomerEntityManager", then "WWTCustomerEntityManagerT"; string.Replace
		/// changes every occurrence, not just a prefix or suffix.
		/// </summary>
		private const string VIEW_NAME_SUFFIX = "View";
		private const string EM_NAME_SUFFIX = "EntityManager";
		private const string EMT_NAME_SUFFIX = "EntityManagerT";
		private const string WW_PREFIX = "WW";
		private const string WWT_PREFIX = "WWT";

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

			// Check if it's a template tracker instance
			int templateTrackerDectectedPosition = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			// A match at index 0 is ignored; otherwise the path is cut to end at "Templates", e.g.
			// "C:\Kb\Templates\Sub" becomes "C:\Kb\Templates".
			if (templateTrackerDectectedPosition > 0)
				instanceBasePath = instanceBasePath.Substring(0, templateTrackerDectectedPosition + "Templates".Length);

			XmlDocument document = oldInstanceFile.Document;

			CreateLog();

			Log("Converting instance: " + oldInstanceFile.FileName);

			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);
			// Each rename is skipped when the old object is missing or the new name is taken, so a
			// rerun leaves already renamed objects untouched.
			foreach (ObjectTransformation ot in objectTransformationList)
			{
				KBObject oldObject = KBObject.Get(currentModel, ot.Type, new QualifiedName(ot.OldName));
				if (oldObject == null)
					continue;

				// The object is renamed only if no object with the new name exists
				if (KBObject.Get(currentModel, ot.Type, new QualifiedName(ot.NewName)) != null)
					continue;

				oldObject.Name = ot.NewName;
				// An SDT's collection item name follows its new name, e.g. "Customer" gets
				// "CustomerItem".
				if (ot.Type == ObjClass.SDT)
					(oldObject as SDT).SDTStructure.Root.CollectionItemName = ot.NewName + "Item";

				Log("Renaming object " + ot.OldName + " to " + ot.NewName);
				oldObject.Save();
			}

			// The placeholder web panel is reused when present; otherwise it is created with empty
			// rules and events and saved, and it is kept in a field.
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

			GlobalPreInstanceValidation(document);
			// Action references are rewritten against the transformation list before
			// GlobalReplacement runs on the document.
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);

			// Clean-up file
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionElement = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionElement);

			// The levels are copied into a list first because the loop removes each level from
			// instanceNode while iterating.
			foreach (XmlElement levelElement in instanceNode.SelectNodes("level").Cast<XmlElement>().ToList())
			{
				ConvertLevelNode(instanceNode, levelElement, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

				XmlNode workWith = levelElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelElement.SelectSingleNode("entityManager");

				// AppendChild moves an existing node, so workWith and entityManager leave the
				// level and survive its removal below.
				if (workWith != null)
					transactionElement.AppendChild(workWith);

				if (entityManagerNode != null)
				{
					transactionElement.AppendChild(entityManagerNode);

					XmlNode descriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");
					// A differing description attribute only logs a warning on the instance and
					// conversion continues; the check needs both attributes present.
					if (descriptionAttribute != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionElement, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					// Try to fix 9.0 version instance
					transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
				}

				RemoveNodes(levelElement, "descriptionAttribute");
				// Removing the level drops whatever was not moved under the transaction element.
				instanceNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(instanceNode);
			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");

			// Set the name of web components to match them with transactions they are used
			ReferenceCorrection(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// Elements in the instance to append that came from this file, or carry no source
			// marker, are dropped before merging.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.Element.OwnerDocument;

				XmlNode workWithNode = transactionElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionElement.SelectSingleNode("entityManager");

				// The first appended workWith replaces the existing one; workWithNode is then
				// cleared so any further ones are appended instead.
				foreach (XmlElement workWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						transactionElement.ReplaceChild(document.ImportNode(workWith, true), workWithNode);
						workWithNode = null;
					}
					else
						transactionElement.AppendChild(document.ImportNode(workWith, true));
				}

				// Each appended entityManager replaces the one found earlier, or is appended when
				// the transaction had none.
				foreach (XmlElement entityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						transactionElement.ReplaceChild(document.ImportNode(entityManager, true), entityManagerNode);
					else
						transactionElement.AppendChild(document.ImportNode(entityManager, true));
				}

				XmlNode appendTransaction = appendDocument.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over; any other value leaves the
				// transaction's setting unchanged.
				if (appendTransaction != null && appendTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// Nothing to prune when there is no instance or it has no transaction node.
			if (patternInstanceToAppend == null)
				return;

			PatternInstanceElement transactionNode = patternInstanceToAppend.PatternPart.Instance.GetNode("transaction");
			if (transactionNode == null)
				return;

			// Matches are collected first and removed after the loop so ChildNodes is not changed
			// while it is enumerated.
			BaseCollection<PatternInstanceElement> collectionToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement element in transactionNode.ChildNodes)
			{
				// Errors and warnings found during the conversion are kept
				if (element.Name == "GeneXus90ErrorToFixInConversion" || element.Name == "GeneXus90WaringInConversion")
					continue;

				// Case-insensitive match: for file "Customer" an element marked "CUSTOMER" is
				// removed, while one marked "Invoice" stays.
				if (String.IsNullOrEmpty(element.Properties["ConvertedFrom90InstanceName"].ToString()) ||
					element.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
					collectionToRemove.Add(element);
			}

			foreach (PatternInstanceElement element in collectionToRemove)
			{
				transactionNode.ChildNodes.Remove(element);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Two passes cover actions listed directly and actions nested inside a comboAction.
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Nothing changes unless the attribute exists and converts to a name; an empty name is
			// skipped below.
			if ((actionNode.Attributes["gxobject"] != null) && (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null))
			{
				String gxObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				if (gxObject != String.Empty)
				{
					// Check of object referenced in action exists check when only is possible to point to transaction, work with, procedures  or traductor
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) == null &&
						KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObject)) == null &&
						KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null &&
						KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null)
					{
						// Names compare case-insensitively and every matching entry writes the
						// attribute, so the last match in the list wins.
						bool foundObject = false;

						foreach (ObjectTransformation ot in objectTransformationList)
						{
							if (ot.OldName.ToLower() == gxObject.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = ot.NewName;
								foundObject = true;
							}
						}

						// Fallbacks are tried only when no transformation matched, and the first
						// name that exists as a web panel is written back.
						if (!foundObject)
						{
							gxObject = gxObject.Replace(TalroVo.VIEW_NAME_SUFFIX, TalroVo.EM_NAME_SUFFIX);
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}

							// Both replacements build on the EntityManager name, e.g.
							// "WWOrderEntityManager" becomes "WWTOrderEntityManagerT".
							gxObject = gxObject.Replace(TalroVo.WW_PREFIX, TalroVo.WWT_PREFIX);
							gxObject = gxObject.Replace(TalroVo.EM_NAME_SUFFIX, TalroVo.EMT_NAME_SUFFIX);
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
								return;
							}

							// The logged name is the last fallback tried; the error is attached to
							// the action's grandparent element.
							String logMessage = "Object " + gxObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(logMessage);
							LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
						}
					}
				}
			}
		}		
	}	
}

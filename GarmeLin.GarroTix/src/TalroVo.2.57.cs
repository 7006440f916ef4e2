/*
 * Converts an older pattern instance XML document to the layout the SELDAZO pattern settings
 * expect, and renames knowledge base objects listed in the old settings file. ConvertDocument runs
 * the whole sequence: it trims the base path, renames objects, ensures a dummy web panel exists,
 * and runs global validation and replacement passes. It then moves each level's workWith and
 * entityManager nodes under the transaction element, strips obsolete nodes, and merges nodes from
 * an instance to append. Action gxobject references and eventOrSub user code are rewritten against
 * the same transformation list. The log is created before any logging and released at the end.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = oldInstanceFile.BasePath;
			
			// The path is cut just after "Templates", which is nine characters long. For
			// "C:\kb\Templates\X" the index is 6, so Substring(0, 15) gives "C:\kb\Templates". A
			// match at index 0 is left untrimmed.
			int templatesSPECIFICATIONFolder = instanceBasePath.IndexOf("Templates", System.StringComparison.InvariantCulture);
			if (templatesSPECIFICATIONFolder > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesSPECIFICATIONFolder + 9);
			}			

			XmlDocument document = oldInstanceFile.GetDocument();

			// CreateLog must run before any Log call here, and ReleaseLog closes it at the end of
			// the method.
			CreateLog();

			Log("Converting instance: " + oldInstanceFile.Name);
			
			FindOldSettingsFile();

			// The transformations are read from the settings file located by FindOldSettingsFile,
			// so that call has to come first.
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((System.Xml.XmlDocument)oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject renamedObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));

				// An object is renamed only if the old name exists and the new name is still free.
				// This prevents name collisions and makes a second run skip objects that were
				// already renamed.
				if (renamedObject == null)
					continue;

				if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
					continue;

				renamedObject.Name = objectTransformation.NewName;

				// An SDT's root item follows its new name; for example, "Customer" gets the root
				// "CustomerItem".
				if (objectTransformation.Type == ObjClass.SDT)
				{
					(renamedObject as SDT).SDTStructure.Root.Name = objectTransformation.NewName + "Item";
				}

				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				renamedObject.Save();
			}

			// The dummy web panel is reused when present. Otherwise it is created once as a web
			// component with empty rules and events.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));

			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				_dummyWebPanelObject.SetProperty("Folder", "LanviRa");
				_dummyWebPanelObject.SetProperty("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// Validation, action reference updates and global replacement all run on the raw
			// document before the instance and transaction elements are read.
			GlobalPreInstanceValidation(document);

			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);

			GlobalReplacement(document);
			
			// "//instance" takes the first instance element anywhere in the document. The
			// transaction must be its direct child.
			XmlElement instanceElement = (XmlElement)document.DocumentElement.SelectSingleNode("//instance");

			XmlElement transactionElement = (XmlElement)instanceElement.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(instanceElement, transactionElement);

			// Each level is converted, and its workWith and entityManager nodes are moved under
			// the transaction. AppendChild detaches a node from its current parent, so these nodes
			// leave the level before the level is removed.
			foreach (XmlElement levelNode in instanceElement.SelectNodes("level"))
			{
				ConvertLevelNode(instanceElement, levelNode, oldInstanceFile.Name);

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					transactionElement.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					transactionElement.AppendChild(entityManagerNode);

					XmlNode descriptionAttribute = levelNode.SelectSingleNode("descriptionAttribute");

					// A mismatch between the level's description attribute and the main
					// transaction's only logs a warning; neither value is changed.
					if (descriptionAttribute != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					XmlNode newEntityManager = GenerateSingleEntityManager(levelNode);
					transactionElement.AppendChild(newEntityManager);
				}

				RemoveNodes(levelNode, "descriptionAttribute");
				instanceElement.RemoveChild(levelNode);
			}

			PostActionConversionFixReservedWords(instanceElement);

			// The view and prompt nodes are dropped everywhere, then every element is checked for
			// empty attributes.
			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			RemoveEmptyAttributes(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// This runs before the null check below; FixPatternInstanceToAppend returns on its own
			// when there is nothing to append.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, oldInstanceFile.Name); 

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendedPatternInstance = ((PatternInstance)patternInstanceToAppend).PatternPart.Instance.Node.OwnerDocument;

				XmlNode workWithNode = transactionElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionElement.SelectSingleNode("entityManager");

				// Nodes from the appended instance belong to another XmlDocument, so ImportNode
				// with deep set to true copies them into this document. A copy replaces the
				// existing workWith, or is appended when there is none.
				foreach (XmlElement nodeAppended in appendedPatternInstance.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
						transactionElement.ReplaceChild(document.ImportNode(nodeAppended, true), workWithNode);
					else
						transactionElement.AppendChild(document.ImportNode(nodeAppended, true));
				}

				foreach (XmlElement nodeAppended in appendedPatternInstance.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						transactionElement.ReplaceChild(document.ImportNode(nodeAppended, true), entityManagerNode);
					else
						transactionElement.AppendChild(document.ImportNode(nodeAppended, true));
				}

				XmlNode appendedTransactionNode = appendedPatternInstance.SelectSingleNode("//transaction");

				// The "Apply ES Style" update mode is carried over from the appended transaction.
				if (appendedTransactionNode != null && appendedTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Removes from the appended instance's transaction section each element converted from
		/// this same file (names compared case-insensitively) or lacking a source name. Conversion
		/// error and warning elements are always kept.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			PatternInstanceElement ecSection = patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");

			if (ecSection == null)
				return;

			// Matches are gathered first and removed in a second loop, so the element collection
			// is not changed while it is being enumerated.
			BaseCollection<PatternInstanceElement> c = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement e in ecSection.PatternInstanceElements)
			{
				if (e.ElementName == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				if (e.ElementName == "GeneXus90WaringInConversion")
				{
					continue;
				}
				string convertedFromInstanceName = e.Attributes["ConvertedFrom90InstanceName"].ToString();
				if (string.IsNullOrEmpty(convertedFromInstanceName) || convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
				{
					c.Add(e);
				}
			}
			foreach (PatternInstanceElement e in c)
			{
				ecSection.PatternInstanceElements.Remove(e);
			}

		}

		/// <summary>
		/// Actions are visited both directly under actions and nested inside a comboAction.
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
		/// Rewrites an action's gxobject only when the referenced name matches no existing web
		/// panel, transaction or procedure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null && base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string gxObject = base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				if (gxObject != string.Empty && KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) == null &&
					KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObject)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null)
				{
					bool objectRenamed = false;

					// Matching against old names ignores case. Every match is applied, so if
					// several entries match, the last one wins.
					foreach (ObjectTransformation objectTranformation in objectTransformationList)
					{
						if (objectTranformation.OldName.ToLower() == gxObject.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = objectTranformation.NewName;
							objectRenamed = true;
						}
					}

					if (!objectRenamed)
					{
						// The first fallback turns "CustomerView" into "CustomerEntityManager".
						// String.Replace is case-sensitive and replaces every occurrence.
						gxObject = gxObject.Replace("View", "EntityManager");

						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObject;
							return;
						}

						// The second fallback adds a T, so "WWCustomer" becomes "WWTCustomer" and
						// "XEntityManager" becomes "XEntityManagerT". It is accepted only if such
						// a web panel exists.
						gxObject = gxObject.Replace("WW", "WWT");
						gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObject;
							return;
						}

						string message = "Object " + gxObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
						LogWarning(message);
						// The error is attached to the action's grandparent, the element that
						// holds the actions list, so it appears in that part of the instance.
						LogInstanceError(actionNode.ParentNode.ParentNode, message);
						
					}
				}
			}
		}

		/// <summary>
		/// Passes the beginCode and endCode of each eventOrSub through UpdateUserCode, with the
		/// node's grandparent as context. A missing attribute is skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventOrSubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventOrSubNode.Attributes["beginCode"] != null)
				{
					eventOrSubNode.Attributes["beginCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["beginCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}

				if (eventOrSubNode.Attributes["endCode"] != null)
				{
					eventOrSubNode.Attributes["endCode"].Value = UpdateUserCode(eventOrSubNode.Attributes["endCode"].Value, objectTransformationList, eventOrSubNode.ParentNode.ParentNode);
				}
			}
		}
	}
}

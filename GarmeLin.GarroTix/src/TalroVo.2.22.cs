/*
 * Converts an old pattern instance XML document into the current instance layout and updates the
 * knowledge base while doing so. ConvertDocument drives the whole run: it renames KB objects
 * listed as transformations, makes sure a shared dummy web panel exists, rewrites action object
 * references, folds each level's workWith and entityManager nodes under the transaction node, and
 * then merges in nodes from patternInstanceToAppend. The helper methods share inherited state such
 * as currentModel, mainTransactionName, _mainTransactionObject and patternInstanceToAppend. Log
 * must be created before any logging step and is released only at the end of ConvertDocument.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#region custom references
using Artech.Common.Collections;
using Artech.Common.Util;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Export.Services;
using Artech.GXplorer.Common.Export;
using Artech.GXplorer.Common;
using Artech.GXplorer.Common.Resources;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using System.Windows.Forms;
using Artech.Packages.Patterns.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.UI.Export;
using Artech.Template.Base.Attributes;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Reflection;
using GarmeLin.WorkWithDevices;
using Artech.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns.Base;
using LanviRa.Utils.UI;
using Artech.Common.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Collections;
using LanviRa.Utils;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom.Upgrade;
using Artech.Packages.Patterns.Dependency;
using Artech.Common.Objects;
using Artech.Architecture.Common.Security;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Services;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language.Diagnostics;
using Artech.Common.IO;
using Artech.Common.Package;
using Artech.Common.Services;
using Artech.Genexus.Common.Messages;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
#endregion

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Helper for importing old instances, built on PatternImportHelper, whose fields and helpers
	/// (Log, RemoveNodes, GlobalReplacement and others) these methods use.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		#region Import 9
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument ( OldInstanceFile oldInstanceFile )
		{
			// instanceBasePath is cut to end right after "Templates", which is 9 characters long;
			// for example "C:\KB\Templates\Inst.xml" becomes "C:\KB\Templates".
			instanceBasePath = oldInstanceFile.GetPath();
			int templateIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			
			// A match at index 0 or no match (-1) leaves the full path unchanged.
			if (templateIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templateIndex + 9);
			}

			XmlDocument oldDocument = oldInstanceFile.GetXmlDocument();
			
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.GetName());
			FindOldSettingsFile();

			// The transformation list is read once and reused for renaming, action updates and the
			// post-conversion pass, so all three apply the same old-to-new name mapping.
			BaseCollection<ObjectTransformation> objectsTransformationInOldInstance = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance, oldInstanceFile);

			#region Object Renaming
			// Renaming runs before ObjectsInActionsUpdate, so an action's old name no longer
			// resolves in the KB and gets mapped through the transformation list instead.
			foreach (ObjectTransformation objectTransformation in objectsTransformationInOldInstance)
			{
				KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));

				// A rename happens only when the old object exists and no object of that type
				// already has the new name.
				if (oldObject != null && KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
				{
					oldObject.Name = objectTransformation.NewName;

					// SDT collection items follow the new name, e.g. "Customers" gets the item
					// name "CustomersItem".
					if (objectTransformation.Type == ObjClass.SDT)
					{
						(oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
					}

					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
					oldObject.Save();
				}
			}
			#endregion

			#region Dummy Object
			// The dummy web panel is looked up by name and created only when absent, so repeated
			// conversions reuse one object.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

			if (_dummyWebPanelObject == null)
			{
				// The new panel is saved with empty rules and events, placed in the LanviRa folder
				// and marked as a web component.
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}
			#endregion

			#region Global Validations
			GlobalPreInstanceValidation(oldDocument);
			#endregion

			ObjectsInActionsUpdate(oldDocument.DocumentElement, objectsTransformationInOldInstance);

			#region Global Replacements
			GlobalReplacement(oldDocument);
			#endregion

			XmlElement docElement = oldDocument.DocumentElement;	
			var instanceNode = (XmlNode) docElement.SelectSingleNode("//instance");
			var transaction = (XmlElement)instanceNode.SelectSingleNode("transaction");
			// The transaction element is updated first; it then receives the workWith and
			// entityManager nodes moved out of each level.
			UpdateTransactionNodeProperties (instanceNode, transaction);

			#region Level nodes
			foreach (XmlElement levelNODE in instanceNode.SelectNodes("level"))
			{
				// Each level is converted before its children are read, so the workWith and
				// entityManager nodes found below are the converted ones.
				ConvertLevelNode(instanceNode, levelNODE, oldInstanceFile.GetName());

				var workWithOld = (XmlNode)levelNODE.SelectSingleNode("workWith");
				var entityManagerOld = (XmlNode) levelNODE.SelectSingleNode("entityManager");

				if (workWithOld != null)
				{
					// AppendChild moves a node that is already in the document, so the node leaves
					// the level and ends up under the transaction.
					transaction.AppendChild(workWithOld);
				}

				if (entityManagerOld != null)
				{
					transaction.AppendChild(entityManagerOld);

					var descriptionAttribute = (XmlNode) levelNODE.SelectSingleNode("descriptionAttribute");

					// A warning is logged only when both description attributes exist and their
					// names differ; the conversion continues either way.
					if (descriptionAttribute != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transaction, "Description attribute in instance:{0} is different from transaction description attribute {1}" .InvariantFormat(descriptionAttribute.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNODE.Attributes["name"].Value)
				{
					// A level with no entityManager gets a generated one only if it is the main
					// transaction's level.
					transaction.AppendChild(GenerateSingleEntityManager(levelNODE));
				}

				RemoveNodes(levelNODE, "descriptionAttribute");
				// The level element is dropped after its useful children have been moved out.
				instanceNode.RemoveChild(levelNODE);
			}
			
			PostActionConversionFixReservedWords(instanceNode);
			#endregion

			RemoveNodes(docElement, "//view");
			RemoveNodes(docElement, "//prompt");
			// After view and prompt nodes are removed everywhere, CleanNodes is applied to every
			// remaining element.
			CleanNodes(docElement, "//*");

			#region Post 9 Conversion
			PostConversionMain(oldDocument, objectsTransformationInOldInstance);
			#endregion

			// The append instance is trimmed before its nodes are merged below.
			FixPatternInstanceToAppend(patternInstanceToAppend, oldInstanceFile.GetName());

			#region Instance to append
			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = patternInstanceToAppend.PatternPart.Instance.Element.OwnerDocument;

				var instanceWorkWithNode = (XmlNode) transaction.SelectSingleNode("workWith");
				var instanceEntityManager = (XmlNode) transaction.SelectSingleNode("entityManager");

				foreach (XmlElement workWith in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (instanceWorkWithNode != null)
					{
						// Only the first workWith from the append document replaces the existing
						// one; clearing the reference makes any later ones be appended.
						transaction.ReplaceChild(oldDocument.ImportNode(workWith, true), instanceWorkWithNode);
						instanceWorkWithNode = null;
					}
					else
					{
						transaction.AppendChild(oldDocument.ImportNode(workWith, true));
					}
				}

				foreach (XmlElement entityManager in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (instanceEntityManager != null)
					{
						// Same rule as for workWith: the first entityManager replaces the existing
						// node, any further ones are appended.
						transaction.ReplaceChild(oldDocument.ImportNode(entityManager, true), instanceEntityManager);
						instanceEntityManager = null;
					}
					else
					{
						transaction.AppendChild(oldDocument.ImportNode(entityManager, true));
					}
				}

				var transactionNode = (XmlNode) instanceToAppendDocument.SelectSingleNode("//transaction");

				// The "Apply ES Style" setting of the append instance's transaction is carried
				// over; any other value leaves the converted transaction's setting alone.
				if (transactionNode != null && transactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transaction.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			#endregion

			ReleaseLog();
		}
        
		#region GeneXus 9 Rollback
		/// <summary>
		/// Removes from the append instance's transaction every child that came from this same old
		/// instance file or has no recorded source instance, keeping the GeneXus 9 error and
		/// warning nodes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			var transactionNode = patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");

			if (transactionNode == null)
				return;

			// Matches are collected first and removed afterwards so the Children collection is not
			// changed while it is enumerated.
			BaseCollection<PatternInstanceElement> nodeToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement node in transactionNode.Children)
			{
				if (node.Type == "GeneXus90ErrorToFixInConversion")
					continue;

				if (node.Type == "GeneXus90WaringInConversion")
					continue;

				string convertedFromInstanceName = node.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();

				// The file name comparison ignores case, so "Customer.xml" matches "customer.xml".
				if (string.IsNullOrEmpty(convertedFromInstanceName) || convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
				{
					nodeToRemove.Add(node);
				}
			}

			foreach (PatternInstanceElement node in nodeToRemove)
			{
				transactionNode.Children.Remove(node);
			}
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Plain actions and actions inside combo actions are both updated with the same rules.
			foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}

			foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Actions without a gxobject attribute are left unchanged; a null or empty converted
			// name is skipped as well.
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					var gxobject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

					if (gxobject != string.Empty)
					{
						//Only do it when the object does not exist
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) == null	&&
							KBObject.Get (currentModel, ObjClass.Transaction, new QualifiedName(gxobject)) == null &&
							KBObject.Get (currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null &&
							KBObject.Get (currentModel, ObjClass.Procedure, new QualifiedName(gxobject)) == null)
						{
							bool referenceInTransformationList = false;
                    
							// The loop does not stop at the first match, so if several
							// transformations share an old name, the last one wins.
							foreach (ObjectTransformation objectTransformation in objectTransformationList)
							{
								if (objectTransformation.OldName.ToLower() == gxobject.ToLowerInvariant())
								{
									actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
									referenceInTransformationList = true;
								}
							}

							if (!referenceInTransformationList)
							{
								//In this point we should check if SRC have an old naming convention for Views (now must be EntityManagers)
								gxobject = gxobject.Replace("View", "EntityManager");
								if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
								{
									actionNode.Attributes["gxobject"].Value = gxobject;
								}
								else
								{
									//In newer versions of ES V1 The WW for Multi Level Masters is with T at the end (Ticket 11244276)
									gxobject = gxobject.Replace("WW", "WWT");
									gxobject = gxobject.Replace("EntityManager", "EntityManagerT");
									if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxobject)) != null)
									{
										actionNode.Attributes["gxobject"].Value = gxobject;
									}
									else
									{
										var messageText = "Object " + gxobject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
										LogWarning(messageText);
										// The error is attached to the action's grandparent node;
										// when neither renamed form exists, the attribute keeps
										// its original value.
										LogInstanceError(actionNode.ParentNode.ParentNode, messageText);
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region UpdateOldReferences
		/// <summary>
		/// Rewrites the begin and end code of every eventOrSub element with the transformation
		/// list, passing the element's grandparent to UpdateUserCode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
			{
				// Each code attribute is optional and is rewritten only if it is present.
				if (node.Attributes["beginCode"] != null)
				{
					node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
				}

				if (node.Attributes["endCode"] != null)
				{
					node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
				}
			}
		}
		#endregion
	}
}

/*
 * Saves a form designer attached to an SD panel. It generates variable and event code, lets a
 * subscriber adjust public methods, and packs the variables, events, rules and generated event XML
 * into a detail document. It then validates the object version, writes the layout, saves the
 * object and refreshes any open editor's layout part. Control names are tracked during a
 * generation run: StartCollectControls creates buffers, BeforeReturnGetControlNameFromId sorts
 * each name into same or new, and EndCollectControls turns unmatched previous names into
 * deletions. UpdateInformationOfGeneratedItems later stores the last generated variables, events
 * and controls on the root element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Model;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", @"Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = @"Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// The part must be a FormDesignerPart whose KBObject is an SDPanel. lastVariables and
		/// lastEvents are handed in and out so the caller can later persist them through
		/// UpdateInformationOfGeneratedItems.
		/// </summary>
		static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel sdp = ((FormDesignerPart)part).KBObject as SDPanel;
			BaseCollection<CodeFragment> variablesForGenerator;
			StringBuilder sb;

			// Variables are generated first because their same and deleted sets are inputs to
			// GenerateEvents below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart varPartHelper = (VariablesPart)sdp.Parts.Get<VariablesPart>();
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The event XML is built while control collection is on, and EndCollectControls fills
			// _deleteControls. Both _sameControls and _deleteControls are read by GenerateEvents,
			// so this bracket must come before that call.
			ISDRootLayoutGenerator sdGenerator = (ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement;
			string xmlEvents = sdGenerator.GenerateXmlEventsInform();
			((FormDesignerPart)part).EndCollectControls();

			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out variablesForGenerator);

			// When a handler is attached, each public MethodCode among the generated fragments is
			// passed to it, and the handler's IsNew answer is copied back onto the fragment.
			if (((FormDesignerPart)part).ed != null)
			{
				UserMethodCustomizationEventArgs ev = null;
				MethodCode mainClass;

				foreach (CodeFragment method in variablesForGenerator)
				{
					if ((mainClass = method as MethodCode) != null)
					{
						if (mainClass.MethodSpec != null && mainClass.MethodSpec.Visibility == MethodVisibilityType_Enum.Public)
						{
							ev = new UserMethodCustomizationEventArgs(mainClass.Signature, mainClass.LocalSignature, mainClass.MethodParsed, mainClass.MethodSpec);
							((FormDesignerPart)part).ed(part, ev);
							mainClass.IsNew = ev.IsNew;
						}
					}
				}
			}

			sb = new StringBuilder();
			// Fragments are concatenated in generation order with no separator; the result becomes
			// the trimmed events attribute.
			foreach (CodeFragment item in variablesForGenerator)
			{
				sb.Append(item.ToString());
			}

			string variables = VariableTransformation.ToXml<KMString>(varPartHelper);
			// Conditions are never filled here, so the conditions attribute is always written
			// empty.
			string conditions = "";

			StringBuilder xml = new StringBuilder();
			// Attribute values are escaped with XmlSafe, but xmlEvents is appended raw as child
			// content. It must already be well-formed, or the InnerXml assignment throws.
			xml.Append(@"<detail variables=""");
			xml.Append(variables.XmlSafe());
			xml.Append(@""" events=""");
			xml.Append(sb.ToString().Trim().XmlSafe());
			xml.Append(@""" conditions=""");
			xml.Append(conditions.XmlSafe());
			xml.Append(@""" rules=""");
			xml.Append((sdp.Parts.Get<VirtualRulesPart>() as VirtualRulesPart).Source.XmlSafe());
			xml.Append(@""">");
			xml.Append(xmlEvents);
			xml.Append(@"</detail>");
			XmlDocument doc = new XmlDocument();

			doc.InnerXml = xml.ToString();
			VirtualLayoutPart vLayout = sdp.Parts.Get<VirtualLayoutPart>();

			OutputMessages messages = new OutputMessages();
			// This check runs before the layout is written and saved. On failure the collection
			// buffers are cleared before the exception propagates.
			if (!((FormDesignerPart)part).KBObject.IsValidVersionToSave(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(MsgList.K2BDESIGNER_INCOMPATIBLE_VERSION(((FormDesignerPart)part).KBObject.Name), messages);
			}

			// The layout is written in SD structure format before the object itself is saved.
			SaveXml(vLayout.Source, doc, SerializationFormat.SDStructure);
			((FormDesignerPart)part).KBObject.Save();

			IDocumentManagerService documentManagerService = (IDocumentManagerService)Services.Instance.Get(typeof(IDocumentManagerService));
			IGxDocument gxDoc;

			// If the panel is open in an editor, only its VirtualLayoutPart parts are asked for a
			// fresh memento, so the editor picks up the new layout.
			if (documentManagerService.IsOpenDocument(sdp, out gxDoc))
			{
				foreach (IGxDocumentPart part2 in gxDoc.GetDocumentParts())
				{
					if (!(part2.Part is VirtualLayoutPart))
					{
						continue;
					}
					part2.GetPartMemento(true);
				}
			}
		}

		/// <summary>
		/// _lastControls here is the list EndCollectControls installed, so this is meaningful only
		/// after a collection run has finished.
		/// </summary>
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);

			RootElement.SetLastGeneratedControls(_lastControls);
		}

		/// <summary>
		/// Used on the validation failure path. It drops the per-run buffers but leaves
		/// _lastControls as EndCollectControls set it.
		/// </summary>
		void ReleaseCollectControls()
		{
			_sameControls = null;
			_newControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}
		/// <summary>
		/// Matched names were removed from _lastControls during the run, so anything left is
		/// deleted. Example: previous {A, B}, run resolves A as A2 and adds C. Then same is {A:
		/// A2}, new is {C}, deleted is {B}, and the next baseline is {A2, C}.
		/// </summary>
		void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		bool RuningFormGenerator
		{
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Renders the node tree as one line of "Name = value;" entries using a depth-first walk
		/// with an explicit stack. The root's own name is not printed, and an empty root gives an
		/// empty string.
		/// </summary>
		public string Source
		{
			get
			{
				// String with the Properties of all elements
				int depthIncrement = 3;
				StringBuilder bufferResult = new StringBuilder();
				Stack<(int, BaseDesignerNode)> ParentNodes = null;
				(int depth, BaseDesignerNode node) childNode = (0, null);
				string logicalParentPrefix, parentPrefix, currentPrefix;
				ParentNodes = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
				{
					ParentNodes.Push((0, _RootNode));
				}
				while ((ParentNodes.Count) > 0)
				{
					childNode = ParentNodes.Pop();
					if (childNode.depth > 0)
					{
						// For depth 2 this gives three spaces plus "--", so the entry reads "
						// -->Name;". Its properties are then indented by six spaces.
						logicalParentPrefix = "".PadLeft((childNode.depth - 1) * depthIncrement);
						parentPrefix = "".PadLeft(depthIncrement - 1, '-');
						bufferResult.Append($"{logicalParentPrefix}{parentPrefix}>{childNode.node.Name};");
					}
					currentPrefix = "".PadLeft(childNode.depth * depthIncrement);
					foreach (Property property in childNode.node.Properties)
					{
						// Empty properties and names in InternalProperties are skipped.
						if (!property.IsEmpty() && !InternalProperties.Contains(property.Name))
						{
							string propertyName = childNode.node.Properties.GetPropertyDescriptor(property.Name).DisplayName, propertyValue;
							propertyValue = childNode.node.Properties.Get(property.Name).ValueAsString();
							bufferResult.Append($"{currentPrefix}{propertyName} = {propertyValue};");
						}
					}
					childNode.depth++;
					// Children are pushed in reverse so they pop, and print, in their original
					// order.
					foreach (BaseDesignerNode childOfChild in childNode.node.ChildNodes.Reverse<BaseDesignerNode>())
					{
						ParentNodes.Push((childNode.depth, childOfChild));
					}
				}
				return bufferResult.ToString();
			}
		}

		/// <summary>
		/// Starts a run. The previous run's control names become the baseline that later lookups
		/// are matched against.
		/// </summary>
		void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();

			_lastControls = RootElement.LastGeneratedControls();

			_newLastControls = new List<string>();
		}
		/// <summary>
		/// Acts only during a run and only for attributes marked PropagateInsideGenerator. A known
		/// oldName is recorded as renamed and removed from the baseline so it is not later treated
		/// as deleted. Any other name counts as new, and either way the new name joins the next
		/// baseline.
		/// </summary>
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{

			if (RuningFormGenerator && controlDefAtt.PropagateInsideGenerator)
			{
				if (_lastControls.Contains(oldName))
				{
					_sameControls[oldName] = newName;
					_lastControls.Remove(oldName);
				}
				else
				{
					_newControls.Add(newName);
				}
				_newLastControls.Add(newName);
			}
		}
	}
}

/*
 * Regenerates an SD panel's pattern instance from the designer node tree, tracks which generated
 * controls are new, kept or removed, and renders the tree as text. OnSaveSDPanel generates
 * variables first, then wraps layout generation between StartCollectControls and
 * EndCollectControls. While that window is open, BeforeReturnGetControlNameFromId fills the shared
 * control collections, which event generation then reads. The assembled detail XML is deserialized
 * into the panel's pattern instance and validated. UpdateInformationOfGeneratedItems stores the
 * variable, event and control lists on the root node for the next save.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Attributes;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Language;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Architecture.UI.Framework;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart designerPart = (FormDesignerPart)part;
			SDPanel sdPanel = designerPart.KBObject as SDPanel;

			// Variables are generated before events because the same and deleted variable sets
			// feed GenerateEvents below.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.Parts.Get<VariablesPart>();
			lastEvents = ((BaseDesignerRootNode)designerPart.RootElement).LastGeneratedEvents();

			// Controls are collected only between Start and End, because
			// BeforeReturnGetControlNameFromId records nothing unless the generator flag is set.
			designerPart.StartCollectControls();
			string sLayout = ((ISDRootLayoutGenerator)designerPart.RootElement).GenerateLayout();
			designerPart.EndCollectControls();

			BaseCollection<CodeFragment> auxMethodClasses;
			VirtualEventsPart events = new VirtualEventsPart(designerPart.KBObject);
			// Reads _sameControls and _deleteControls, which the layout generation just filled, so
			// this call must come after EndCollectControls.
			Generator.Generator.GenerateEvents(part, events, sameVariables, deleteVariables, designerPart._sameControls, designerPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out auxMethodClasses);

			// When the dm handler is set, each user-visible generated method is passed to it, and
			// its returned Source replaces the method code.
			if (designerPart.dm != null)
			{
				foreach (CodeFragment codeFragment in auxMethodClasses)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						// Methods without a definition attribute cannot be classified by
						// visibility, so they are left unchanged.
						if (methodCode.MethodDefAtt == null)
							continue;
						if (methodCode.MethodDefAtt.MethodVisibilityType == MethodVisibilityType_Enum.User)
						{
							UserMethodCustomizationArgs uMethArgs = new UserMethodCustomizationArgs(methodCode.Name, methodCode.Code, methodCode.MethodNode, methodCode.MethodDefAtt);
							designerPart.dm(part, uMethArgs);
							methodCode.Code = uMethArgs.Source;
						}
					}
				}
			}

			StringBuilder strBuilderMethods = new StringBuilder();
			foreach (CodeFragment codeFragment in auxMethodClasses)
				strBuilderMethods.Append(codeFragment.ToString());

			string aux_ValuesVar = VariableTransformation.ToXml<KMString>(variablesPart);
			string aux_Conditions = "";

			StringBuilder strBuilder = new StringBuilder();
			// Variables, events, conditions and rules are attribute values, so each is escaped,
			// turning characters such as < & and quotes into entities. The layout is appended
			// unescaped as the element's child markup.
			strBuilder.Append("<detail variables=\"");
			strBuilder.Append(SecurityElement.Escape(aux_ValuesVar));
			strBuilder.Append("\" events=\"");
			strBuilder.Append(SecurityElement.Escape(strBuilderMethods.ToString().Trim()));
			strBuilder.Append("\" conditions=\"");
			strBuilder.Append(SecurityElement.Escape(aux_Conditions));
			strBuilder.Append("\" rules=\"");
			VirtualRulesPart virtualRulesPart = sdPanel.Parts.Get<VirtualRulesPart>();
			strBuilder.Append(SecurityElement.Escape(WebTransformationsHelper.RulesAsString(virtualRulesPart)));
			strBuilder.Append("\">");
			strBuilder.Append(sLayout);
			strBuilder.Append("</detail>");

			XmlDocument auxDoc = new XmlDocument();
			// Parsing here fails with an XmlException if the generated layout is not well-formed,
			// before the pattern instance is touched.
			auxDoc.LoadXml(strBuilder.ToString());
			sdPanel.PatternPart.PatternInstance.Deserialize(auxDoc.OuterXml, SerializationFormat.Xml);
			designerPart.KBObject.Refresh();

			// If the panel is open in the editor, its layout part is marked dirty so the editor
			// shows the regenerated layout as modified.
			if (UIServices.IsUIAvailable)
			{
				IGxDocument document;
				if (((IDocumentManagerService)Services.GetService<IDocumentManagerService>()).IsOpenDocument(sdPanel, out document))
				{
					foreach (IGxDocumentPart item in document.GetDocumentParts())
					{
						if (item.Part is VirtualLayoutPart)
						{
							item.IsDirty = true;
							break;
						}
					}
				}
			}

			OutputMessages messages = new OutputMessages();
			// On successful validation the method returns with the collection state intact. On
			// failure that state is cleared and the validation messages travel with the exception.
			if (designerPart.KBObject.Validate(messages))
				return;

			designerPart.ReleaseCollectControls();
			throw new ValidationException(String.Format(Properties.Resources.ErrorProcessingKBObject, designerPart.KBObject.Name), messages);
		}

		/// <summary>
		/// _lastControls here is the list that EndCollectControls built during the last layout
		/// generation, so this call belongs after a save.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode baseNode in GetNodesCollection(true))
			{
				baseNode.UpdatePropertiesUsedInGenerator();
			}

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)] private void ReleaseCollectControls()
		{
			_sameControls = null;
			_deleteControls = null;
			_newControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)] private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names still in _lastControls were not seen during layout and count as deleted. For
			// example, with last {A,B} where only B is seen, renamed to B2, deleted gets A, same
			// maps B to B2, and the new last list becomes {B2}.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// Walks the tree depth-first in pre-order with an explicit stack, emitting ';'-terminated
		/// entries without newlines. A level-1 node prints "--&gt;Name;" and its properties are
		/// indented 3 spaces. A level-2 node gets 3 spaces before "--&gt;". Default and internal
		/// properties are skipped.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int indentSize = 3;
				StringBuilder xml = new StringBuilder();
				Stack<(int Level, BaseDesignerNode Node)> pendingNodes = new Stack<(int Level, BaseDesignerNode Node)>();

				if (_RootNode != null)
					pendingNodes.Push((0, (BaseDesignerNode)_RootNode));

				while (pendingNodes.Count > 0)
				{
					(int Level, BaseDesignerNode Node) current = pendingNodes.Pop();
					if (current.Level > 0)
					{
						string nodeIndent = new string(' ', (current.Level - 1) * indentSize);
						string branch = new string('-', indentSize - 1);
						xml.Append(nodeIndent + branch + ">" + current.Node.Name + ";");
					}

					string propertyIndent = new string(' ', current.Level * indentSize);
					foreach (Property property in current.Node.PropertiesObject.Properties)
					{
						if (property.IsDefault)
							continue;
						if (InternalProperties.Contains(property.Name))
							continue;

						string propertyName = current.Node.PropertiesObject.GetPropertyDefinition(property.Name).DisplayName;
						string propertyValue = current.Node.PropertiesObject.GetPropertyValueString(property.Name);
						xml.Append(propertyIndent + propertyName + " = " + propertyValue + ";");
					}

					current.Level++;
					// Children are pushed in reverse order so they pop, and print, in their
					// original order.
					foreach (BaseDesignerNode child in current.Node.Children.Reverse())
						pendingNodes.Push((current.Level, child));
				}

				return xml.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Source is read-only, since the text cannot be parsed back into nodes.
				throw new NotSupportedException();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] private void StartCollectControls()
		{
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_newControls = new BaseCollection<string>();
			_insideWebFormGenerator = true;
			_lastControls = RootElement.LastGeneratedControls();
			// Collects every control name seen in this run, which becomes the stored list in
			// EndCollectControls.
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)] internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			// Calls outside layout generation, and controls whose visibility type is 0, are not
			// tracked.
			if (!RuningFormGenerator)
				return;
			if (controlDefAtt.ControlVisibilityType == 0)
				return;

			// A name absent from the previous run is new. Otherwise the old name is mapped to its
			// current name, which may be unchanged.
			if (!_lastControls.Contains(oldName))
				_newControls.Add(newName);
			else
				_sameControls[oldName] = newName;

			// Removing the old name leaves only unseen controls in _lastControls, which
			// EndCollectControls then treats as deleted.
			_lastControls.Remove(oldName);

			_newLastControls.Add(newName);
		}
	}
}

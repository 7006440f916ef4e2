/*
 * Rebuilds an SDPanel's pattern definition from the designer tree and also renders that tree as
 * indented text. OnSaveSDPanel generates variables, then brackets layout generation with
 * StartCollectControls and EndCollectControls. While that flag is set,
 * BeforeReturnGetControlNameFromId sorts control names into new, renamed (old to new) and leftover
 * lists, which then feed event generation. The variables, events, rules and layout are combined
 * into one detail XML element and deserialized into the panel's pattern part.
 * UpdateInformationOfGeneratedItems stores this run's variable, event and control names on the
 * root element, where StartCollectControls reads the control names back on the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.BL.Framework.ExtensionModel;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Attributes;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ObjectSources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Objects.Events;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Udm.Framework;
using LanviRa.UtilsUI;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// part is cast to FormDesignerPart at every use, and its KBObject is read as an SDPanel.
		/// lastVariables and lastEvents carry the previous run's names in and this run's names out.
		/// Every other out collection is filled by the two Generator calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods,
			out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			BaseCollection<CodeFragment> events;
			SDPanel sdPanel = ((FormDesignerPart)part).KBObject as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variblesPart = sdPanel.Variables;
			// Seeds lastEvents with the names stored by the previous save; GenerateEvents receives
			// it by ref and may replace it.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Collection is started before GetSDProperties so control names reported during layout
			// generation are classified. It is ended before GenerateEvents, which reads
			// _sameControls and _deleteControls.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GetSDProperties();
			((FormDesignerPart)part).EndCollectControls();

			// The VirtualEventsPart is built here rather than taken from the panel. The events
			// list it returns is what gets serialized below.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out events);

			// Only public methods with an attribute go to the handler. Their body is replaced with
			// whatever the handler leaves in the event args, so edits reach the serialized events.
			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (CodeFragment fragment in events)
				{
					if (fragment is MethodCode methodCode && methodCode.Attribute != null && methodCode.Attribute.Visibility == MethodVisibilityType_Enum.Public)
					{
						UserMethodCustomizationEventArgs customizationArgs = new UserMethodCustomizationEventArgs(methodCode.Name, methodCode.Body, methodCode.MethodNode, methodCode.Attribute);
						((FormDesignerPart)part).UserMethodCustomization.Invoke(part, customizationArgs);
						methodCode.Body = customizationArgs.Body;
					}
				}
			}

			// Fragments are joined one per line; the trailing newline is removed by Trim when the
			// attribute is written.
			StringBuilder strEvents = new StringBuilder();
			foreach (CodeFragment fragment in events)
			{
				strEvents.AppendLine(fragment.ToString());
			}
			string variablesXml = VariableTransformation.ToXml<KMString>(variblesPart);
			// The conditions attribute is always written empty.
			string strConditions = "";
			StringBuilder xml = new StringBuilder();

			// Attribute values go through SecurityElement.Escape so quotes, ampersands and angle
			// brackets stay valid inside the quoted attributes. The layout is appended unescaped
			// as element content, so it must be well-formed XML or LoadXml throws.
			xml.Append("<detail variables=\"");
			xml.Append(SecurityElement.Escape(variablesXml));
			xml.Append("\" events=\"");
			xml.Append(SecurityElement.Escape(strEvents.ToString().Trim()));
			xml.Append("\" conditions=\"");
			xml.Append(SecurityElement.Escape(strConditions));
			xml.Append("\" rules=\"");
			xml.Append(SecurityElement.Escape(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			xml.Append("\">");
			xml.Append(layout);
			xml.Append("</detail>");

			XmlDocument xmlResult = new XmlDocument();
			xmlResult.LoadXml(xml.ToString());
			// The parsed detail root element is what the panel's pattern part deserializes, using
			// the default format.
			sdPanel.PatternPart.PanelElement.Deserialize(xmlResult.DocumentElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Default);
			((FormDesignerPart)part).KBObject.SetDirty();

			// If the panel is open as a document, only the first VirtualLayoutPart document part
			// found is flagged dirty; the loop stops there.
			bool runedByWebForm = UIServices.DocumentManager.IsOpenDocument(sdPanel, out IGxDocument sdPanelDocument);
			if (runedByWebForm)
			{
				foreach (IGxDocumentPart sdPanelDocumentPart in sdPanelDocument.GetDocumentParts())
				{
					if (sdPanelDocumentPart.Part is VirtualLayoutPart)
					{
						sdPanelDocumentPart.SetDirty(true);
						break;
					}
				}
			}

			OutputMessages output = new OutputMessages();
			// On a failed validation the working control collections are cleared before the
			// ValidationException carries the collected messages out.
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Properties.Resources.InvalidSDPanelMessage, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}

		/// <summary>
		/// Each node in the collection refreshes its generator properties first. The root element
		/// then records the given names plus _lastControls. After EndCollectControls, _lastControls
		/// holds this run's control names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<String> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode childNode in this.GetNodesCollection(true))
			{
				childNode.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(this._lastControls);
		}

		/// <summary>
		/// Drops the working collections only; _lastControls and the generator flag are left as
		/// they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Names still left in _lastControls were not reported this run, so they become deletions.
		/// Example: last [a, b]; a reported renamed to a2 and c reported new gives same {a: a2},
		/// newLast [a2, c]; here delete becomes [b] and last becomes [a2, c].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		/// <summary>
		/// True only between StartCollectControls and EndCollectControls.
		/// </summary>
		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		/// <summary>
		/// Preorder walk with an explicit stack. The root (level 0) gets no header. A node at level
		/// L gets a header of (L-1)*3 spaces, "--&gt;" and its Node_Id, and its properties indented
		/// by L*3 spaces. Example: a level-2 node X gives "   --&gt;X;" followed by lines such as "
		/// Name = value;".
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int spaceCount = 3;
				StringBuilder strToReturn = new StringBuilder();
				(int myLevel, BaseDesignerNode baseDesignerNode) actualNode;
				Stack<(int, BaseDesignerNode)> baseDesignerNodes;
				string spaceSegment, spaceSegmentRoot;
				string myListSpace;
				string myBDName;
				string myValue;

				baseDesignerNodes = new Stack<(int, BaseDesignerNode)>();
				// With no root node the stack stays empty and the result is an empty string.
				if (_RootNode != null)
				{
					baseDesignerNodes.Push((0, (BaseDesignerNode)_RootNode));
				}
				while (baseDesignerNodes.Count > 0)
				{
					actualNode = baseDesignerNodes.Pop();
					if (actualNode.myLevel > 0)
					{
						spaceSegmentRoot = new string(' ', (actualNode.myLevel - 1) * spaceCount);
						spaceSegment = new string('-', spaceCount - 1);
						strToReturn.AppendLine($"{spaceSegmentRoot}{spaceSegment}>{actualNode.baseDesignerNode.Node_Id};");
					}
					myListSpace = new string(' ', (actualNode.myLevel * (spaceCount)));

					PropertiesObject propertiesObject = (PropertiesObject)actualNode.baseDesignerNode.CoreObject;
					foreach (Property myProperty in propertiesObject.Properties)
					{
						if (myProperty.IsDefault)
							continue;

						// Default-valued properties and names in InternalProperties are left out,
						// so only explicitly set, visible properties appear, shown by their
						// display name.
						if (!this.InternalProperties.Contains(myProperty.Name))
						{
							myBDName = propertiesObject.GetPropertyDefinition(myProperty.Name).DisplayName;
							myValue = propertiesObject.GetPropertyValueString(myProperty.Name);
							strToReturn.AppendLine($"{myListSpace}{myBDName} = {myValue};");
						}
					}

					// Children are pushed in reverse so they pop in their original order, keeping
					// document order in the output.
					actualNode.myLevel++;
					foreach (BaseDesignerNode childNode in Enumerable.Reverse<BaseDesignerNode>(actualNode.baseDesignerNode.Nodes))
					{
						baseDesignerNodes.Push((actualNode.myLevel, childNode));
					}
				}
				return strToReturn.ToString();
			}
		}

		/// <summary>
		/// Opens a collection pass. The previous run's control names are loaded into _lastControls
		/// so reported names can be matched against them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			this._insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		/// <summary>
		/// Acts only while a generator pass is running and only for controls whose type is not the
		/// enum's zero value. A name found in _lastControls is recorded as renamed and removed from
		/// that list. Any other name counts as new. Either way the new name joins _newLastControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator)
			{
				if ((int)controlDefAtt.Type != 0)
				{
					if (_lastControls.Contains(oldName))
					{
						_sameControls[oldName] = newName;
						_lastControls.Remove(oldName);
					}
					else
						_newControls.Add(newName);
					_newLastControls.Add(newName);
				}
			}
		}
	}
}

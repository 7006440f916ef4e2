/*
 * Rebuilds a mobile panel from the designer tree and exposes that tree as text. Saving diffs the
 * variables, layout controls and events against the names recorded by the previous generation. It
 * then packs the result into one XML element and loads it into the panel's pattern instance. The
 * control diff depends on call order: StartCollectControls resets the collections, layout
 * generation reports each control through BeforeReturnGetControlNameFromId, and EndCollectControls
 * marks unreported controls as deleted. Event generation then reads those collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Static and given the part as object; it casts to FormDesignerPart throughout and expects
		/// the owning object to be an SDPanel. Event generation consumes the control diff, so it
		/// must follow EndCollectControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static private void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> newVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> deleteVariables, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> sameVariables,
		                       out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> newMethods, out BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> deleteMethods, out BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			SDPanel panel = ((KBObjectPart)part).KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart variablesPart = (VariablesPart)panel.Parts.Get<VariablesPart>();

			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootNode).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// While the layout is generated, every control name it resolves is recorded through
			// BeforeReturnGetControlNameFromId, between the Start and End calls.
			string lastRootControl = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootNode).GetLastGeneratedItems();
			((FormDesignerPart)part).EndCollectControls();

			//------------
            //Events
            BaseCollection<CodeFragment> codelist;
			// Removed or kept variables and controls let the generator drop or rename the event
			// code tied to them.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codelist);
			//------------

			if (((FormDesignerPart)part).eh != null)
			{
				foreach (CodeFragment item in codelist)
				{
					if (item is Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)
					{
						Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode methodCode = item as Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;
						if (methodCode.Attribute == null)
							continue;

						// Only fragments that are MethodCode with an attribute of Private
						// visibility are passed to the customization handler.
						if (methodCode.Attribute.VisibilityType != MethodVisibilityType_Enum.Private)
							continue;

						UserMethodCustomizationEventArgs args = 
							new UserMethodCustomizationEventArgs(methodCode.ToString(), 
							                                     ((string)methodCode.Name), 
							                                     (IMethodNode)methodCode.Node,
							                                     methodCode.Attribute);
						((FormDesignerPart)part).eh(part, args);
						// The handler may replace the method body, so the fragment takes whatever
						// code it left in args.
						methodCode.StrCode = args.Code;
					}
				}
			}

			StringBuilder source = new StringBuilder();
			foreach (CodeFragment item in codelist)
			{
				source.Append(item.ToString());
			}

			string variablesXml = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(variablesPart);
			// The conditions attribute is always written empty.
			string conditions = "";

			StringBuilder sdpanelXml = new StringBuilder();
			
			// Variables, events, conditions and rules are XML-encoded into attributes, while the
			// layout XML from the root node becomes the element's child content. As an example of
			// the shape: <detail variables=".." events=".." conditions=""
			// rules="..">layout</detail>.
			sdpanelXml.Append("<detail variables=\"");
			sdpanelXml.Append(KMString.XmlEncode(variablesXml));
			sdpanelXml.Append("\" events=\"");
			sdpanelXml.Append(KMString.XmlEncode(Jalnora.SELDAZO.Common.CodeParseHelper.CodeParseHelperUtils.EncodeGenXBackslashTranslations(source.ToString())));
			sdpanelXml.Append("\" conditions=\"");
			sdpanelXml.Append(KMString.XmlEncode(conditions));
			sdpanelXml.Append("\" rules=\"");
			sdpanelXml.Append(KMString.XmlEncode(((VirtualRulesPart)panel.Parts.Get<VirtualRulesPart>()).GetClean()));
			sdpanelXml.Append("\">");
			sdpanelXml.Append(lastRootControl);
			sdpanelXml.Append("</detail>");

			XmlDocument sdpanelDocument = new XmlDocument();
			// LoadXml throws if the generated layout text is not well-formed.
			sdpanelDocument.LoadXml(sdpanelXml.ToString());

			panel.PatternPart.Instance.LoadFrom(sdpanelDocument.DocumentElement, SerializationFormat.Xml);

			SDPanel.PrepareForSave((KBObject)panel);

			IGxDocument panelDocument;
			// Only when the UI is running and the panel is open in an editor, its layout part is
			// forced to rewrite its source so that the editor shows the new pattern instance.
			if (UIServices.IsInitialized && ((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument((KBObject)panel, out panelDocument))
			{
				foreach (IGxDocumentPart dPart in panelDocument.GetDocumentParts())
				{
					if (dPart.Part is VirtualLayoutPart)
					{
						dPart.ForceRewriteSource = true;
						break;
					}
				}
			}
			
			OutputMessages messages = new OutputMessages();
			
			// On a validation failure the control collections are cleared before the exception
			// carries the messages. On success they are kept.
			if (!((KBObjectPart)part).KBObject.Validate(messages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Resources.Text_ActionGenerationFailed, panel.QualifiedName), (IOutputMessages)messages);
			}
		}

		/// <summary>
		/// Stores the names from this generation so that the next save can diff against them.
		/// _lastControls already holds the new list once EndCollectControls has run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode item in this.GetNodesCollection(true))
			{
				item.UpdatePropertiesUsedInGenerator();
			}

			this.RootElement.SetLastGeneratedVariables(lastVariables);
			this.RootElement.SetLastGeneratedEvents(lastEvents);
			this.RootElement.SetLastGeneratedControls(_lastControls);
		}
	
		/// <summary>
		/// Drops every collection that StartCollectControls created. _lastControls is kept.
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
		/// Controls still in _lastControls were never reported during layout generation, so they
		/// count as deleted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			
			_deleteControls.AddRange(_lastControls);
			
			// The names reported this run become the baseline for
			// UpdateInformationOfGeneratedItems.
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._insideWebFormGenerator;
			}
		}
		
		#region ISource Members
		/// <summary>
		/// Read-only text dump of the designer tree. Entries end with ";" and no line breaks are
		/// added.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this._RootNode != null)
				{
					int spacesPerLevel = 3;
					StringBuilder sb = new StringBuilder();

					string tabs;
					string lines;

					// use no recursion algorithm
					Stack<Tuple<int, BaseDesignerNode>> stack = new Stack<Tuple<int, BaseDesignerNode>>();

					// Depth-first walk with an explicit stack. Each entry pairs a node with its
					// depth, and the root starts at 0 without a name header.
					stack.Push(new Tuple<int, BaseDesignerNode>(0, (BaseDesignerNode)this._RootNode));
					while (stack.Count > 0)
					{
						Tuple<int, BaseDesignerNode> node = stack.Pop();

						if (node.Item1 > 0)
						{
							// Each node below the root gets a header. At depth 2 this is 3 spaces,
							// then "-->", then the node's name.
							tabs = new string(' ', (node.Item1 - 1) * spacesPerLevel);
							
							lines = new string('-', spacesPerLevel - 1);
							
							sb.Append(string.Concat(tabs, lines, ">" , (string)node.Item2.Name, ";"));
						}

						// Properties are indented one level deeper than the node's header, for
						// example 6 spaces at depth 2.
						tabs = new string(' ', node.Item1 * spacesPerLevel);

						PropertiesObject item = (PropertiesObject)node.Item2;

						foreach (Jalnora.Common.Properties.Property prop in item.Properties)
						{
							if (prop.IsEmptyValue)
								continue;

							// Properties with empty values and names listed in InternalProperties
							// are left out.
							if (this.InternalProperties.Contains((string)prop.Name))
								continue;

							string name = (string)Language.Translate(item.GetProperty(prop.Name));
							string value = (string)item.GetPropertyValue(prop.Name);

							sb.Append(string.Concat(tabs, name, " = ", value, ";"));
						}
						
						// Children are pushed in reverse order so that they pop, and print, in
						// their original order.
						foreach (BaseDesignerNode child in node.Item2.GetChildNodesCollection().Reverse<BaseDesignerNode>())
						{
							stack.Push(new Tuple<int, BaseDesignerNode>(node.Item1 + 1, child));
						}
					}
					return sb.ToString();
				}

				return string.Empty;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}
		#endregion

		/// <summary>
		/// Must run before layout generation. It loads the previous control names and sets the flag
		/// that BeforeReturnGetControlNameFromId checks.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}
		
		/// <summary>
		/// Sorts each resolved control into new or same. For example, with a previous list [A, B],
		/// a report of old name A and new name A2 maps A to A2 and removes A. The unreported B is
		/// left over and becomes deleted at EndCollectControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (this.RuningFormGenerator == false)
				return;
			
			// Controls whose definition Id is 0 are not tracked.
			if (controlDefAtt.Id == 0)
				return;

			// Because matched names are removed, a second report with the same old name is counted
			// as a new control.
			if (!_lastControls.Contains(oldName))
			{
				_newControls.Add(newName);
			}
			else
			{
				_sameControls[oldName] = newName;
				
				_lastControls.Remove(oldName);
			}

			// Every tracked name, new or renamed, joins the next baseline.
			_newLastControls.Add(newName);
		}
	}
}

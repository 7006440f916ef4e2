/*
 * Saves a designer part whose object is an SDPanel: it regenerates variables, layout and events,
 * packs them into one detail XML element, and deserializes that element into the panel's pattern
 * instance. Control names seen while the layout is generated are compared with the names from the
 * previous generation. Matches become renames in _sameControls, other names go to _newControls,
 * and unmatched old names become deletions. Event generation then reads these sets, so it must run
 * after the layout pass. Source renders the designer node tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
				out BaseCollection<FormVariable> newVariables,
				out BaseCollection<FormVariable> deleteVariables,
				out BaseCollection<FormVariable> sameVariables,
				out BaseCollection<MethodCode> newMethods,
				out BaseCollection<MethodCode> deleteMethods,
				out BaseCollection<ReplaceMethod> sameMethods,
				out List<string> lastEvents)
		{	
			// The part is assumed to belong to an SDPanel; if it does not, f is null and the later
			// member accesses throw.
			SDPanel f = ((FormDesignerPart)part).Object as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel( ((FormDesignerPart)part),out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
						
			VariablesPart GXVariablesPart = f.Variables;

			// The previous event list is read here and passed by ref into GenerateEvents, which
			// can replace it; the caller receives that updated list.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout must be generated between StartCollectControls and EndCollectControls,
			// because BeforeReturnGetControlNameFromId records control names only while that
			// window is open.
			string sDataLayout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();
			
			BaseCollection<CodeFragment> newFragments;
							
			// The renamed and deleted control sets filled during the layout pass feed in here, so
			// event code can follow control renames and removals.
			Generator.Generator.GenerateEvents(((FormDesignerPart)part), new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, (((FormDesignerPart)part)._sameControls), (((FormDesignerPart)part)._deleteControls), out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out newFragments);
			
			// The optional generator delegate gets a chance to rewrite only method fragments with
			// Internal visibility. Whatever node it leaves in args.MethodNode replaces the
			// method's node.
			var dMethod = ((FormDesignerPart)part).generator;
			if (dMethod != null)
			{
				foreach(CodeFragment fragment in newFragments)
				{
					if (!(fragment is MethodCode))
						continue;

					MethodCode method = (MethodCode)fragment;
					if (method.MethodAttr != null)
					{
						if (method.MethodAttr.VisibilityType == MethodVisibilityType_Enum.Internal)
						{
							UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.TypeName, method.Name, method.MethodNode, method.MethodAttr);
							dMethod(part, args);
							method.MethodNode = args.MethodNode;
						}
					}
				}
			}

			// All fragments are concatenated, not just methods, and form the events attribute.
			StringBuilder externalCode = new StringBuilder();
			foreach (CodeFragment item in newFragments)
				externalCode.Append(item.ToString());

			string sDataVariables = VariableTransformation.ToXml<KMString>(GXVariablesPart);
			// Conditions are always written as an empty attribute.
			string sDataConditions = "";
			
			StringBuilder SourceVars = new StringBuilder();
			// Attribute values are XML-escaped so the string parses. The layout is appended raw as
			// element content, so it must already be well-formed XML, or LoadXml throws.
			SourceVars.Append("<detail variables=\"");
			SourceVars.Append(FormatHelper.EscapeXml(sDataVariables));
			SourceVars.Append("\" events=\"");
			SourceVars.Append(FormatHelper.EscapeXml(externalCode.ToString().Trim()));
			SourceVars.Append("\" conditions=\"");
			SourceVars.Append(FormatHelper.EscapeXml(sDataConditions));
			SourceVars.Append("\" rules=\"");
			SourceVars.Append(FormatHelper.EscapeXml(f.Parts.Get<VirtualRulesPart>().Source));
			SourceVars.Append("\">");
			SourceVars.Append(sDataLayout);
			SourceVars.Append("</detail>");
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(SourceVars.ToString());
			
			f.PatternPart.PatternInstance.Deserialize(xmlDoc.DocumentElement, SerializationFormat.Normalized);

			((FormDesignerPart)part).KBObject.SetDirty();

			IGxDocument document;
			// If an editor has this panel open, only the first VirtualLayoutPart is reloaded so it
			// shows the new layout.
			if (UIServices.IsInitialized && UIServices.DocumentManager.IsOpenDocument(f, out document))
			{
				foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
				{
					if (documentPart.Part is VirtualLayoutPart)
					{
						documentPart.Reload(true);
						break;
					}
				}
			}
			
			// On success the method returns and leaves the collected control sets in place. On
			// failure it clears them and throws with the validation messages.
			OutputMessages errors = new OutputMessages();
			if (((FormDesignerPart)part).KBObject.Validate(errors))
				return;

			((FormDesignerPart)part).ReleaseCollectControls();
			throw new ValidationException(string.Format(Resources.SDPanelValidationError, ((FormDesignerPart)part).KBObject.Name), errors);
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
		/// Stores the names used in this generation on the root node, so the next save can diff
		/// against them. _lastControls here is the new list swapped in by EndCollectControls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents )
		{
			foreach (BaseDesignerNode node in this.GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			// Names from the previous generation. Entries are removed as they are matched, so
			// whatever remains at the end counts as deleted.
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			_sameControls = null;
			_deleteControls = null;
			_newControls = null;
			_newLastControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;

			// Old names that were never matched during the layout pass become deletions.
			_deleteControls.AddRange(_lastControls);
		
			// From here on, _lastControls holds this pass's names in the order they were seen.
			_lastControls = _newLastControls;			
		}

		/// <summary>
		/// Walks the tree depth-first in preorder with an explicit stack, and emits one line per
		/// item separated by ";" with no newline. With SP_DEEP 3, a depth-2 child gets the header "
		/// --&gt;Name;" and its properties are indented by 6 spaces.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int SP_DEEP = 3;
				StringBuilder sb;
				Stack<(int Deep, BaseDesignerNode Node)> nodes;

				sb = new StringBuilder();

				nodes = new Stack<(int Deep, BaseDesignerNode Node)>();

				// Root Element
				if (_RootNode != null)
				{
					nodes.Push((0, (BaseDesignerNode)_RootNode));
				}

				string tabsPrefixChild = null;
				string dashes = null;

				while (nodes.Count > 0)
				{
					(int Deep, BaseDesignerNode Node) item = nodes.Pop();

					if (item.Deep > 0)
					{
						tabsPrefixChild = new string(' ', (item.Deep - 1) * SP_DEEP);
						dashes = new string('-', SP_DEEP - 1);

						sb.Append(tabsPrefixChild + dashes + ">" + item.Node.Source + ";");	
					}

					string tabsPrefix = new string(' ', item.Deep * SP_DEEP);

					PropertiesObject properties = item.Node.Properties;
					foreach (Property property in properties.Properties)
					{
						// Only properties changed from their defaults, and not listed in
						// InternalProperties, are written.
						if (!property.IsDefault && !InternalProperties.Contains(property.Name))
						{
							string caption = properties.GetPropertyDescriptor(property.Name).DisplayName;
							string value = properties.GetPropertyValueString(property.Name);
							sb.Append(tabsPrefix + caption + " = " + value + ";");
						}
					}
					item.Deep++;

					// Children are pushed in reverse so they pop in their original order.
					foreach (BaseDesignerNode node in Enumerable.Reverse<BaseDesignerNode>(item.Node.Nodes))
					{
						nodes.Push((item.Deep, node));
					}
				}

				return sb.ToString();	
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Classifies one control name during the layout pass. With last {A,B}, renaming A to C
		/// records A→C and removes A, and a new D goes to _newControls. At EndCollectControls, B
		/// becomes deleted and the last list becomes [C,D].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (!RuningFormGenerator)
				return;

			// Nodes with ControlType 0 are not tracked as controls.
			if (controlDefAtt.ControlType == 0)
				return;
			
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

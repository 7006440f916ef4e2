/*
 * Renders a designer part's node tree as indented text. It also saves a device panel by
 * regenerating its variables, layout and events and loading them into the panel's pattern
 * instance. During a save, layout generation runs between StartCollectControls and
 * EndCollectControls. In that window, BeforeReturnGetControlNameFromId sorts each produced control
 * name against the names stored from the previous generation, yielding renamed, new and vanished
 * controls. Those sets feed event generation, and UpdateInformationOfGeneratedItems later writes
 * the refreshed name list back to the root node.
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
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		/// <summary>
		/// Get the source code of the part. 
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int indentSize = 3;
				StringBuilder sb = new StringBuilder();
				// Walks the tree depth first in pre-order, using an explicit stack of (depth,
				// node) pairs instead of recursion.
				Stack<(int, BaseDesignerNode)> pending = new Stack<(int, BaseDesignerNode)>();
				if (_RootNode != null)
					pending.Push((0, (BaseDesignerNode)_RootNode));

				while (pending.Count > 0)
				{
					(int, BaseDesignerNode) current = pending.Pop();
					// The root writes no header line. A node at depth d writes its name after
					// (d-1)*3 spaces and the marker "-->", so depth 2 gives "   -->Child;", and
					// its properties follow at d*3 spaces.
					if (current.Item1 > 0)
					{
						string parentIndent = new string(' ', (current.Item1 - 1) * indentSize);
						string marker = new string('-', indentSize - 1);
						sb.AppendLine(parentIndent + marker + ">" + current.Item2.Name + ";");
					}

					string indent = new string(' ', current.Item1 * indentSize);
					PropertiesObject properties = (PropertiesObject)current.Item2.Properties;
					foreach (Property property in properties.Properties)
					{
						// Only properties changed from their default and not listed in
						// InternalProperties are written, each as "DisplayName = value;".
						if (property.IsDefault)
							continue;
						if (InternalProperties.Contains(property.Name))
							continue;
						string caption = properties.GetPropertyDescriptor(property.Name).DisplayName;
						string value = properties.GetPropertyValueString(property.Name);
						sb.AppendLine(indent + caption + " = " + value + ";");
					}

					// Item1 is incremented on the popped copy, so children get depth+1. Pushing
					// them in reverse makes them pop, and print, in their original order.
					current.Item1++;
					foreach (BaseDesignerNode child in Enumerable.Reverse(current.Item2.Children))
					{
						pending.Push((current.Item1, child));
					}
				}

				return sb.ToString();
			}
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

		/// <summary>
		/// When generating we can detect if we are after form generator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// Loads the control names of the previous generation. Each name matched during this
			// run is removed, so whatever remains at the end counts as deleted.
			_insideWebFormGenerator = true;
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
			_sameControls = new Dictionary<string, string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			// Names never matched during the run become the deleted controls. The list is then
			// replaced by this run's names, which UpdateInformationOfGeneratedItems stores.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// _lastControls is not cleared, because it holds the list still to be persisted.
			_newControls = null;
			_deleteControls = null;
			_sameControls = null;
			_newLastControls = null;
		}

		/// <summary>
		/// Not all parameters will have values in all caller context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt,
			string newName, string oldName)
		{
			// Outside the collection window the collections may be null, so the call does nothing
			// then. Child block definitions are never tracked.
			if (!RuningFormGenerator)
				return;
			if (controlDefAtt.IdType() == DefinitionIdType.ChildBlock)
				return;

			// If the previous name reappears, it is mapped to its new name in _sameControls; any
			// other name counts as new. Example: previous {A, B} and a run yielding only A renamed
			// to A2 gives _sameControls {A: A2}, leaving B to be deleted.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			// Each node refreshes its generator-used properties, then the root stores the lists
			// that the next generation will compare against.
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
			out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods,
			out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			FormDesignerPart formPart = (FormDesignerPart)part;
			SDPanel sdPanel = formPart.KBObject as SDPanel;
			// Variables are generated first because event generation below needs the same and
			// deleted sets.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart variablesPart = sdPanel.Variables;
			lastEvents = ((BaseDesignerRootNode)formPart.RootElement).LastGeneratedEvents();

			// The layout is read inside this window so that control names recorded during its
			// generation land in the collections. EndCollectControls also fills _deleteControls
			// before GenerateEvents reads it.
			formPart.StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)formPart.RootElement).LayoutCode;
			formPart.EndCollectControls();

			BaseCollection<CodeFragment> sourceUser;
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(formPart.KBObject).Source, sameVariables, deleteVariables, formPart._sameControls, formPart._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out sourceUser);

			// When a customization delegate is set, each public method with a definition attribute
			// is passed to it, and its code is replaced by whatever Code the args hold afterwards.
			if (formPart.dm != null)
			{
				foreach (CodeFragment codeFragment in sourceUser)
				{
					MethodCode method = codeFragment as MethodCode;
					if (method == null || method.DefAttribute == null)
						continue;
					if (method.DefAttribute.Visibility != MethodVisibilityType_Enum.Public)
						continue;

					UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Code, method.MethodNode, method.DefAttribute);
					formPart.dm.Invoke(part, args);
					method.Code = args.Code;
				}
			}

			// All fragments, customized or not, are joined line by line into the events text.
			StringBuilder codeSourceUser = new StringBuilder();
			foreach (CodeFragment codeFragment in sourceUser)
			{
				codeSourceUser.AppendLine(codeFragment.ToString());
			}

			string rootSource = VariableTransformation.ToXml<KMString>(variablesPart);
			string conditions = "";

			// Attribute texts are XML-encoded because they hold free source text. The layout is
			// appended raw as the element's content, so it must already be well-formed XML or
			// LoadXml throws.
			StringBuilder sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			sb.Append(DesignerExtensions.XmlEncode(rootSource));
			sb.Append("\" events=\"");
			sb.Append(DesignerExtensions.XmlEncode(codeSourceUser.ToString().Trim()));
			sb.Append("\" conditions=\"");
			sb.Append(DesignerExtensions.XmlEncode(conditions));
			sb.Append("\" rules=\"");
			sb.Append(DesignerExtensions.XmlEncode(sdPanel.Parts.Get<VirtualRulesPart>().Source));
			sb.Append("\">");
			sb.Append(layout);
			sb.Append("</detail>");

			XmlDocument xml = new XmlDocument();
			xml.LoadXml(sb.ToString());
			sdPanel.PatternPart.Instance.ReadXml(xml.DocumentElement, SerializationFormat.InternalKMD);
			formPart.KBObject.SetDirty();

			// If the panel is open in the editor, the first layout document part found is flagged
			// to serialize its content.
			if (UIServices.Initialized && UIServices.DocumentManager.IsOpenDocument(sdPanel, out IGxDocument document))
			{
				foreach (IGxDocumentPart docPart in document.GetDocumentParts())
				{
					if (docPart.Part is VirtualLayoutPart)
					{
						docPart.SerializeContent = true;
						break;
					}
				}
			}

			// On successful validation the collection fields are kept. Otherwise they are released
			// and a ValidationException carries the messages.
			OutputMessages messages = new OutputMessages();
			if (formPart.KBObject.Validate(messages))
				return;

			formPart.ReleaseCollectControls();
			throw new ValidationException(string.Format(Resources.ObjectHasValidationErrors, formPart.KBObject.Name), messages);
		}
	}
}

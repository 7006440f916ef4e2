/*
 * Rebuilds an SD panel's pattern instance from the form designer tree. It also tracks which
 * generated controls are kept, renamed, added or dropped between runs. OnSaveSDPanel drives a
 * save: it diffs variables, brackets layout generation with StartCollectControls and
 * EndCollectControls so BeforeReturnGetControlNameFromId can sort control names, generates events,
 * then loads everything as a detail XML element. The control collection fields are shared state
 * that StartCollectControls creates and ReleaseCollectControls clears.
 * UpdateInformationOfGeneratedItems stores the resulting lists on the root node, and Source
 * renders the tree as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.BL.Framework.Model;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Services;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.UI.Framework.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Resources.Properties;
using Jalnora.SELDAZO.Common.Data.IDependencies;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Util;

using Jalnora.Genexus.Common.Entities;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Architecture.Common.Helpers;
using System.Xml;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.Forms;
using ObjectDesignerModule = Jalnora.SELDAZO.ObjectDesigner.Resources.Properties.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Drawing.Design;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Util.Converter;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Genexus.Common.Entities.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Expressions;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables,
			out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			// The owning object must be an SDPanel; its variables, rules and pattern instance are
			// read and written below.
			var panel =
				((KBObjectPart)
					part).Parent as SDPanel;
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables,
				ref lastVariables);

			BaseCollection<CodeFragment> events;
			var varsPart = (VariablesPart)
				panel.Variables;
			// The previous run's events are read before event generation so the generator can diff
			// against them; the list is passed by ref and updated there.
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// Layout generation must sit between StartCollectControls and EndCollectControls,
			// because name resolution during it reports to BeforeReturnGetControlNameFromId, which
			// records only while the flag is set.
			var layoutXml =
				((ISDRootLayoutGenerator) ((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			// Consumes _sameControls and _deleteControls, which are complete only after
			// EndCollectControls, so this call must come after it.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables,
				deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods,
				ref lastEvents, out events);

			// The hook is optional and sees only public methods that have a definition; whatever
			// it leaves in Code replaces the generated code.
			if (((FormDesignerPart)part).UserMethodCustomization != null)
			{
				foreach (var eventCode in events)
				{
					if (eventCode is MethodCode)
					{
						var methodCode = (MethodCode) eventCode;
						if (methodCode.MethodDef != null && methodCode.MethodDef.Visibility == MethodVisibilityType_Enum.Public)
						{
							var customizationArgs = new UserMethodCustomizationArgs(methodCode.FullyQualifiedName,
								methodCode.MethodSignature, methodCode.MethodNode, methodCode.MethodDef);
							((FormDesignerPart)part).UserMethodCustomization(part, customizationArgs);
							methodCode.Code = customizationArgs.Code;
						}
					}
				}
			}

			var evtBuilder = new StringBuilder();
			// Fragments are joined in order with no separator added here; only the full text is
			// trimmed below.
			foreach (var eventCode in events)
			{
				evtBuilder.Append(eventCode.ToString());
			}

			var varsAsXml = VariableTransformation.ToXml<KMString>(varsPart);
			string empty = "";

			// Attribute values go through SecurityElement.Escape so quotes, < and & cannot break
			// the attribute, e.g. a rule "a < b" becomes "a &lt; b"; the layout XML is appended
			// unescaped as element content.
			var sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			sb.Append(SecurityElement.Escape(varsAsXml));
			sb.Append("\" events=\"");
			sb.Append(SecurityElement.Escape(evtBuilder.ToString().Trim()));
			sb.Append("\" conditions=\"");
			sb.Append(SecurityElement.Escape(empty));
			sb.Append("\" rules=\"");
			sb.Append(SecurityElement.Escape(panel.Parts.Get<VirtualRulesPart>().Source));
			sb.Append("\">");
			sb.Append(layoutXml);
			sb.Append("</detail>");
			XmlDocument xdoc = new XmlDocument();
			// Malformed layout makes LoadXml throw before the pattern instance is touched.
			xdoc.LoadXml(sb.ToString());
			panel.PatternPart.Instance.LoadFrom(xdoc.DocumentElement, SerializationFormat.Full);
			((KBObjectPart)part).KBObject.SetDirty();

			IGxDocument doc;
			// The refresh happens only with a UI and an open document, and only the first layout
			// part is refreshed.
			if (UIServices.IsUIAvailable && ((IDocumentManagerService)UIServices.DocumentManager).IsOpenDocument(panel, out doc))
			{
				foreach (IGxDocumentPart docPart in doc.GetDocumentParts())
				{
					if (docPart.Part is VirtualLayoutPart)
					{
						docPart.Refresh(true);
						break;
					}
				}
			}

			OutputMessages outputMessages = new OutputMessages();
			// Validation runs after the instance is loaded, so a failure leaves the loaded data in
			// place; the collections are released and the messages travel with the exception.
			if (!((KBObjectPart)part).KBObject.Validate(outputMessages))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.ValidationDesigner, ((KBObjectPart)part).KBObject.Name), outputMessages);
			}
		}

		/// <summary>
		/// Meant to run after a save, since _lastControls then holds the names seen by the latest
		/// layout generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode node in GetNodesCollection(true))
			{
				node.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ReleaseCollectControls()
		{
			_sameControls = null;
			_newControls = null;
			_deleteControls = null;
			_newLastControls = null;
		}
		/// <summary>
		/// Matched names were removed from _lastControls during generation, so what remains are
		/// deletions. Example: previous {A,B}, A renamed to A2, C added gives same {A→A2}, new {C},
		/// delete {B}, and last becomes {A2,C}.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void EndCollectControls()
		{
			_insideWebFormGenerator = false;
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}
		bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}
		/// <summary>
		/// A read-only text dump of the tree; the setter always throws NotSupportedException.
		/// </summary>
		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				const int sp = 3;
				StringBuilder sb = new StringBuilder();
				Stack<(int, BaseDesignerNode)> s = new Stack<(int, BaseDesignerNode)>();
				(int i, BaseDesignerNode n) c;
				string spc;
				string pre2;
				string pre1;

				if (_RootNode != null)
				{
					// Iterative pre-order walk; each stack entry pairs a node with its depth.
					s.Push((0, (BaseDesignerNode)_RootNode));
					while (s.Count > 0)
					{
						c = s.Pop();

						// The root at depth 0 gets no header. Other nodes get (depth−1)×3 spaces,
						// "--" and ">", e.g. "   -->Grid1;" at depth 2. Entries end with ";" and
						// no line breaks.
						if (c.i > 0)
						{
							pre2 = new string(' ', (c.i - 1) * sp);
							pre1 = new string('-', sp - 1);
							sb.Append($"{pre2}{pre1}>{c.n.Name};");
						}

						// Properties are indented depth×3 spaces, and only non-default ones
						// outside InternalProperties are written.
						spc = new string(' ', c.i * sp);
						foreach (var prop in c.n.Properties.Properties)
						{
							if (!prop.IsDefault)
							{
								if (!InternalProperties.Contains(prop.Name))
								{
									sb.Append($"{spc}{c.n.Properties.GetPropertyDescriptor(prop.Name).DisplayName} = {c.n.Properties.GetPropertyValueString(prop.Name)};");
								}
							}
						}

						c.i = c.i + 1;
						// Children are pushed in reverse so the first child is popped first,
						// keeping document order.
						foreach (var cn in ((IEnumerable<BaseDesignerNode>)c.n.ChildNodes).Reverse())
						{
							s.Push((c.i, cn));
						}
					}
				}

				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { throw new NotSupportedException(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void StartCollectControls()
		{
			// Snapshot of the controls from the previous generation; matches are removed from it
			// as they are found.
			_lastControls = RootElement.LastGeneratedControls();
			_newLastControls = new List<string>();

			_insideWebFormGenerator = true;
			_sameControls = new Dictionary<string, string>();
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
		}
		/// <summary>
		/// Records only during layout generation and only for controls whose type is nonzero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode,
			ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator)
			{
				if (controlDefAtt.Type != 0)
				{
					// Removing the matched name means a later control with the same old name in
					// this run counts as new, unless the previous list held that name twice.
					if (_lastControls.Contains(oldName))
					{
						_sameControls[oldName] = newName;
						_lastControls.Remove(oldName);
					}
					else
						_newControls.Add(newName);
					// Every recorded name, matched or new, becomes part of the next run's previous
					// list.
					_newLastControls.Add(newName);
				}
			}
		}
	}
}

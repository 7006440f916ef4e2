/*
 * Saves an SD panel designer into its pattern instance. OnSaveSDPanel generates the variables and
 * events, renders the layout, and packs them with the panel's rules into a detail XML element that
 * is loaded into the instance. While the layout is read, the control-collection fields record
 * which controls are new, kept or removed. StartCollectControls fills these fields,
 * BeforeReturnGetControlNameFromId sorts each control name into them, and EndCollectControls
 * closes the pass, so these calls must come in that order. The Source property writes the designer
 * node tree as indented text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Validations;
using Jalnora.Architecture.BL.Framework.Services;
using Jalnora.Architecture.Language.Parser.Script;
using Jalnora.Architecture.UI.Framework.Editors;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Error;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.Udm.Framework.Language.Parser;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[Guid("0B6C8A65-E172-4196-A2B6-ABD64EBD96D6")]
	[KBObjectPartDescriptor("FormDesigner", "Jalnora.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
		#region Metodos privados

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
			// The part is cast to FormDesignerPart for every access, and host is the SD panel that
			// owns it. Its variables, rules and pattern instance are read and written below.
			SDPanel host = ((FormDesignerPart)part).KBObject as SDPanel;
			// lastVariables is passed by ref, so the generator can sort the variables against the
			// previous generation into new, same and deleted sets.
			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
			VariablesPart varPart = host.Parts.Get<VariablesPart>();

			// obtengo los eventos del "root".
			lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			// The layout is read while the collection flag is set, so control names resolved
			// during this read are sorted into the collection fields. EndCollectControls relies on
			// the lists that StartCollectControls creates.
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).Source;
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> codeFragments;
			// Event generation uses the kept and deleted variables and controls from the steps
			// above, and returns every fragment in codeFragments.
			Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables,
				((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out codeFragments);

			#region Evento Save

			// The handler eh sees only methods with public visibility. Whatever it leaves in
			// e.Body replaces the method body before serialization.
			if (((FormDesignerPart)part).eh != null)
			{
				foreach (CodeFragment codeFragment in codeFragments)
				{
					if (codeFragment is MethodCode)
					{
						MethodCode methodCode = (MethodCode)codeFragment;
						if (methodCode.MethodVisibility() != null && methodCode.MethodVisibility().Visibility == MethodVisibilityType_Enum.Public)
						{
							UserMethodCustomizationEventArgs e = new UserMethodCustomizationEventArgs(methodCode.MethodName(), methodCode.GetBody(), methodCode.MethodBlock(), methodCode.MethodVisibility());
							((FormDesignerPart)part).eh(part, e);
							methodCode.SetBody(e.Body);
						}
					}
				}
			}

			#endregion

			// The fragments are joined one per line to form the events text.
			StringBuilder builder = new StringBuilder();
			foreach (CodeFragment codeFragment in codeFragments)
			{
				builder.AppendLine(codeFragment.ToString());
			}

			string variables = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(varPart);
			string conditions = "";

			// Attribute values are escaped, but the layout is appended raw as element content, so
			// it must already be well-formed XML.
			StringBuilder sb = new StringBuilder();
			sb.Append("<detail variables=\"");
			sb.Append(variables.ToEscapedXml());
			sb.Append("\" events=\"");
			sb.Append(EvaluateSDPanelBuilderFunctions(builder.ToString()).ToEscapedXml());
			sb.Append("\" conditions=\"");
			sb.Append(conditions.ToEscapedXml());
			sb.Append("\" rules=\"");
			sb.Append(host.Parts.Get<VirtualRulesPart>().Source.ToEscapedXml());
			sb.Append("\">");
			sb.Append(layout);
			sb.Append("</detail>");

			// Setting InnerXml parses the text, so malformed content throws here, before anything
			// is loaded into the pattern instance.
			XmlDocument document = new XmlDocument();
			document.InnerXml = sb.ToString();

			LoadPatternInstance(GetInstanceRoot(GetPatternInstance(host)), document.OuterXml, SerializationFormat.Xml);

			//Actualizo los rules y los eventos del KBDoc.
			UpdateKBDocRulesAndEvents(((FormDesignerPart)part).KBObject);

			//NOTE: ESTE CODIGO SE TUVO QUE HACER PARA LA UI POR QUE AL ELIJIR UN ITEM DEL LAYOUT CREADO
			//QUE ABARCA EL TOTAL DEL SDPANEL SE CIERRAN LOS FORMULARIOS DE DICHO SDPANEL POR LO QUE NO
			//APARECEN LAS PROPIEDADES DE LOS OBJETOS CREADOS SE FORZO A QUE SE ACTUALICEN LOS FORMULARIOS
			//QUE CONFORMAN LOS TAB

			if (IsUserInterfaceAvailable() && UIServices.DocumentManager.IsOpenDocument(host, out IGxDocument gxDoc))
			{
				// Only the first open VirtualLayoutPart is flagged as changed.
				foreach (IGxDocumentPart child in gxDoc.GetDocumentParts())
				{
					if (child.Part is VirtualLayoutPart)
					{
						child.HasChanged = true;
						break;
					}
				}
			}

			OutputMessages msgs = new OutputMessages();

			// Validation runs after the instance and the KB document are updated. On failure the
			// collection lists are dropped and a ValidationException carries the messages.
			if (!IsValid(((FormDesignerPart)part).KBObject, msgs))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(ResourcesClass.GetStringResource(FormDesignerPartId.BlockedGenerationCauseInvalidSDPanel), ((FormDesignerPart)part).KBObject.Name), msgs);
			}
		}

		#region Event Case

		/// <summary>
		/// Each node refreshes the properties the generator uses. The root then stores the last
		/// variables, events and _lastControls, which EndCollectControls has set to the names seen
		/// in the latest pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{
			foreach (BaseDesignerNode child in GetNodesCollection(true))
			{
				child.UpdatePropertiesUsedInGenerator();
			}
			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReleaseCollectControls()
		{
			// Drops the collections that StartCollectControls creates for one generation pass.
			_newControls = null;
			_newLastControls = null;
			_deleteControls = null;
			_sameControls = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EndCollectControls()
		{
			// Clears the flag, so later name lookups are no longer collected.
			if (RuningFormGenerator)
			{
				_insideWebFormGenerator = false;
			}
			// Matched names were removed from _lastControls during the pass, so what remains is
			// deleted. For example, last {a, b} with a kept and c added leaves b deleted, and the
			// new last list becomes {a, c}.
			_deleteControls.AddRange(_lastControls);
			_lastControls = _newLastControls;
		}

		private bool RuningFormGenerator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _insideWebFormGenerator; }
		}

		public string Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Walks the tree depth-first with an explicit stack. Children are pushed in
				// reverse so they pop in their original order.
				int tabNumber = 3;
				StringBuilder builder = new StringBuilder();
				Stack<(int, BaseDesignerNode)> stack = new Stack<(int, BaseDesignerNode)>();
				(int, BaseDesignerNode) currentNode;
				string tab = null, tabC = null, separator = null;
				if (_RootNode != null)
				{
					stack.Push((0, (BaseDesignerNode)_RootNode));
				}

				while (stack.Count > 0)
				{
					currentNode = stack.Pop();

					// The root writes no header. A node at depth 2 gets 3 spaces, "-->", its name
					// and ";", and its properties are indented 6 spaces.
					if (currentNode.Item1 > 0)
					{
						tabC = new string(' ', (currentNode.Item1 - 1) * tabNumber);
						separator = new string('-', tabNumber - 1);
						builder.AppendLine(string.Concat(tabC, separator, ">", currentNode.Item2.Name, ";"));
					}
					tab = new string(' ', currentNode.Item1 * tabNumber);

					PropertiesObject properties = currentNode.Item2.Properties;
					foreach (Property property in properties.Properties)
					{
						// Only properties with non-default values that are not in
						// InternalProperties are written.
						if (property.IsDefault)
							continue;

						if (InternalProperties.Contains(property.Name))
							continue;

						string name = properties.GetPropertyDefinition(property.Name).Name;
						string value = properties.GetPropertyValueString(property.Name);
						builder.AppendLine(string.Concat(tab, name, " = ", value, ";"));
					}

					foreach (BaseDesignerNode child in Enumerable.Reverse<BaseDesignerNode>(currentNode.Item2.OwnedElements))
					{
						stack.Push((currentNode.Item1 + 1, child));
					}
				}
				return builder.ToString();
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartCollectControls()
		{
			// Sets the flag so that BeforeReturnGetControlNameFromId records names, and loads the
			// previous control list from the root for matching.
			_insideWebFormGenerator = true;
			_sameControls = new Dictionary<string, string>();
			_newLastControls = new List<string>();
			_lastControls = RootElement.LastGeneratedControls();
			_newControls = new BaseCollection<string>();
			_deleteControls = new BaseCollection<string>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute controlDefAtt, string newName, string oldName)
		{
			if (RuningFormGenerator)
			{
				// Controls of type None are ignored. A name found in the previous list is mapped
				// old to new and removed, so EndCollectControls will not delete it; otherwise it
				// counts as new. Either way, newName joins the next last list.
				if (controlDefAtt.Type != Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.None)
				{
					if (!_lastControls.Contains(oldName))
					{
						_newControls.Add(newName);
					}
					else
					{
						_sameControls[oldName] = newName;
						_lastControls.Remove(oldName);
					}
					_newLastControls.Add(newName);
				}
			}
		}
	}
}

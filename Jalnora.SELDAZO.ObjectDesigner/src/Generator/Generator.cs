/*
 * Pushes what a form designer's nodes produce into the parts of a knowledge-base object
 * (variables, rules, events and web form), and creates or refreshes separate objects described by
 * an IObjectGenerator. The variable step sorts generated variables into new, same and deleted
 * sets. GenerateEvents takes the same and deleted variable sets as input and uses them to rewrite
 * event code the user has kept. The ref lists lastGeneratedVariables and lastEvents hold the names
 * produced by the previous run, so the next run can find items that are no longer generated and
 * remove them. CreateNewObject finds or builds a Procedure or WebPanel, and UpdateKBObject then
 * overwrites its parts from the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Resources.UI;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	internal static class Generator
	{
		#region Variables
		/// <summary>
		/// Returns false only when variablePart is null, and then the three out collections stay
		/// empty. sameVariables gets generated variables whose InternalId matches a variable the
		/// same node generated before. deleteVariables gets earlier generated variables that are no
		/// longer produced. newVariables gets those whose name is neither an earlier generated name
		/// nor a matched one.
		/// </summary>
		private static bool UpdateVariablesPart(FormDesignerPart formDesignerPart, VariablesPart variablePart,
			out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
			ref List<string> lastGeneratedVariables)
		{
			// The out collections are assigned before the null check, so callers always receive
			// non-null collections.
			newVariables = new BaseCollection<FormVariable>();
			deleteVariables = new BaseCollection<FormVariable>();
			sameVariables = new BaseCollection<FormVariable>();
			if (variablePart == null)
				return false;
			List<FormVariable> generatedVariables = new List<FormVariable>();
			List<FormVariable> existingGeneratedVariables = new List<FormVariable>();
				// Only nodes implementing IVariablesGenerator contribute, and each node's results
				// are matched only against that node's own earlier variables.
				foreach (BaseDesignerNode node in formDesignerPart.GetNodesCollection(true))
				{
					IVariablesGenerator variableGenerator = node as IVariablesGenerator;

					if (variableGenerator != null)
					{
						List<FormVariable> nodeGeneratedVariables = new List<FormVariable>(variableGenerator.GetVariables(variablePart));

						IVariablesDefinitionGenerator variableGeneratorDef = node as IVariablesDefinitionGenerator;
						if (variableGeneratorDef is IVariablesDefinitionGenerator)
						{
							nodeGeneratedVariables.AddRange(variableGeneratorDef.GetVariables().Select(v =>
							{
								// Each definition becomes a fresh Variable bound to this part, so
								// it can later be added to the part directly.
								Variable nVar = new Variable(variablePart);
								v.ToVariable(nVar);

								return new FormVariable(nVar, v.NameNoAmp);
							}).ToList());
						}

						var existingVariables = node.GetVariablePartGeneratedVariables(variablePart);

						foreach (FormVariable genVariable in nodeGeneratedVariables)
						{
							// The final name is either the id itself or whatever the node maps the
							// id to. Matching below uses the id, not the name.
							if (genVariable.IdIsActualName)
								genVariable.Variable.Name = genVariable.InternalId;
							else
								genVariable.Variable.Name = node.GetVariableNameFromId(genVariable.InternalId);

							// Matching by InternalId lets a variable whose name changed still pair
							// with its old entry. ReplacedFormVariable keeps the old side for the
							// rename handling below and for rewriting event code.
							FormVariable existingVariable = existingVariables.Values.FirstOrDefault(x => x.InternalId == genVariable.InternalId);
							if (existingVariable != null)
							{
								genVariable.ReplacedFormVariable = existingVariable;
								sameVariables.Add(genVariable);
							}
						}

						generatedVariables.AddRange(nodeGeneratedVariables);
						existingGeneratedVariables.AddRange(existingVariables.Values);
					}
				}


			// Remove duplicated vars from lastGeneratedVariables when using the designer with more than
			// one node that has generated variables
			lastGeneratedVariables = lastGeneratedVariables.Distinct().ToList();

			List<string> generatedVariablesName = new List<string>();

			foreach (FormVariable genVariable in generatedVariables)
			{
				// A variable counts as new only if no earlier generated variable has its name.
				// Because sameVariables holds the generated objects themselves, any id-matched
				// variable is never counted as new.
				if (existingGeneratedVariables.FirstOrDefault(x => x.Variable.Name == genVariable.Variable.Name) == null &&
					sameVariables.FirstOrDefault(x => x.Variable.Name == genVariable.Variable.Name) == null)
				{
					// If the user has not change the name of the variable, we add it to the new var list
					newVariables.Add(genVariable);
				}


				// Removing the old name from lastGeneratedVariables protects it from the cleanup
				// loop at the end. For example, if the old name is CustomerId and the new name is
				// CustId, CustomerId is removed from the part and CustId is added only if that
				// name is still free.
				if (genVariable.ReplacedFormVariable != null)
				{
					lastGeneratedVariables.Remove(genVariable.ReplacedFormVariable.Variable.Name);
					if (genVariable.ReplacedFormVariable.Variable.Name != genVariable.Variable.Name)
					{
						// If the variable name has changed, we must delete the old variable
						variablePart.Remove(genVariable.ReplacedFormVariable.Variable);

						// If the variable name has changed and the new name is not yet used by any variable, then we must add it
							if (variablePart.GetVariable(genVariable.Variable.Name) == null)
						{
							variablePart.Add(genVariable.Variable);
					}
				}
					else
					{
						// The name did not change, so the existing variable's type information is
						// refreshed in place.
						UpdateVariable(variablePart, genVariable.Variable);
					}
			}
				else
				{
					// An unmatched generated variable is also taken off the old-name list so the
					// final loop does not delete it. It is then added, or updated if the user
					// already has a variable with that name.
					lastGeneratedVariables.Remove(genVariable.Variable.Name);

					if (variablePart.GetVariable(genVariable.Variable.Name) == null)
					{
						variablePart.Add(genVariable.Variable);
					}
					else
					{
						UpdateVariable(variablePart, genVariable.Variable);
					}
				}
				generatedVariablesName.Add(genVariable.Variable.Name);
			}
			// Earlier generated variables whose names are not produced now are removed from the
			// part. Ones that were the old side of a rename are not reported in deleteVariables,
			// because sameVariables already reports them.
			foreach (FormVariable item in existingGeneratedVariables)
			{
				if (generatedVariables.Find(delegate(FormVariable x) { return x.Variable.Name == item.Variable.Name; }) == null)
				{
					if (sameVariables.FirstOrDefault(x => x.ReplacedFormVariable.Variable.Name == item.Variable.Name) == null)
						deleteVariables.Add(item);

					Variable variableToRemove = variablePart.GetVariable(item.Variable.Name);
					if (variableToRemove != null)
						variablePart.Remove(variableToRemove);
					lastGeneratedVariables.Remove(item.Variable.Name);
				}
			}
			// Any name still left here came from the previous run but was not accounted for in
			// this one, so that variable is removed from the part and reported as deleted.
			foreach (string name in lastGeneratedVariables)
			{
				Variable variableToRemove = variablePart.GetVariable(name);
				if (variableToRemove != null)
				{
					AddNoDuplicate(deleteVariables, new FormVariable(variableToRemove, ""));
					variablePart.Remove(variablePart.GetVariable(name));
				}
			}
			// Duplicate names can build up here when several nodes generate the same name, which
			// is why the list is made distinct at the start of the next call.
			lastGeneratedVariables = generatedVariablesName;
			return true;
		}

		/// <summary>
		/// Adds the item only when Contains, using the collection's own equality, does not already
		/// find it.
		/// </summary>
		private static void AddNoDuplicate<T>(BaseCollection<T> collection, T item)
		{
			if (!collection.Contains(item))
			{
				collection.Add(item);
			}
		}

		/// <summary>
		/// Both based-on links are cleared first, so the variable ends up bound to at most one of
		/// them. An attribute wins over a domain. All properties are copied only when neither is
		/// set. IsCollection is copied in every case.
		/// </summary>
		private static void UpdateVariable(VariablesPart variablePart, Variable variable)
		{
			Variable realVariable = variablePart.GetVariable(variable.Name);
			if (realVariable == null)
			{
				variablePart.Add(variable);
			}
			else
			{
				realVariable.DomainBasedOn = null;
				realVariable.AttributeBasedOn = null;

				if (variable.AttributeBasedOn != null)
				{
					realVariable.AttributeBasedOn = variable.AttributeBasedOn;
				}
				else if (variable.DomainBasedOn != null)
				{
					realVariable.DomainBasedOn = variable.DomainBasedOn;
				}
				else
				{
					realVariable.CopyPropertiesFrom(variable);
				}

				realVariable.IsCollection = variable.IsCollection;
			}

		}

		
		/// <summary>
		/// For a web panel the variables part comes straight from the object's parts. It is
		/// invalidated only when the update actually ran.
		/// </summary>
		internal static void GenerateVariablesForWebPanel(FormDesignerPart formDesignerPart,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
			ref List<string> lastGeneratedVariables)
		{
			VariablesPart variablePart = formDesignerPart.KBObject.Parts.Get<VariablesPart>();
			if (UpdateVariablesPart(formDesignerPart, variablePart, out newVariables, out sameVariables, out deleteVariables,
				ref lastGeneratedVariables))
				variablePart.OnInvalidate();
		}

		/// <summary>
		/// For an SD panel the part is read through SDPanelHelper. After the update it must be
		/// marked dirty and written back with SetVariablesPart.
		/// </summary>
		internal static void GenerateVariablesForSDPanel(FormDesignerPart formDesignerPart,
			out BaseCollection<FormVariable> newVariables,
			out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables,
			ref List<string> lastGeneratedVariables)
		{
			var sdPanelHelper = new SDPanelHelper(formDesignerPart.KBObject as SDPanel);
			VariablesPart variablePart = sdPanelHelper.GetVariablesPart();
			if (UpdateVariablesPart(formDesignerPart, variablePart, out newVariables, out sameVariables, out deleteVariables,
				ref lastGeneratedVariables))
			{
				variablePart.OnInvalidate();
				variablePart.Dirty = true;
				sdPanelHelper.SetVariablesPart(variablePart);
			}
		}
		#endregion

		#region Rules
		/// <summary>
		/// Appends each non-empty rule text as its own line. For example, nodes returning "a;" and
		/// "" give "a;" plus a newline. When nothing is produced the result is null, not an empty
		/// string.
		/// </summary>
		internal static string GenerateRules(FormDesignerPart formDesignerPart)
		{
			StringBuilder rules = new StringBuilder();
			bool isGenerate = false;

			foreach (BaseDesignerNode node in formDesignerPart.GetNodesCollection(true))
			{
				if (node is IRulesGenerator)
				{
					string rule = ((IRulesGenerator)node).GetRules();
					if (!string.IsNullOrEmpty(rule))
					{
						rules.AppendLine(rule);
						isGenerate = true;
					}
				}
			}
			if (isGenerate)
				return rules.ToString();

			return null;
		}
		#endregion

		#region Events

		/// <summary>
		/// Parses the current events source into fragments and compares each IMethodsGenerator
		/// node's generated methods with the methods found there. result rebuilds the source in its
		/// original order and then appends new methods. lastEvents is replaced with the "Type:Name"
		/// keys of every generator-owned method emitted.
		/// </summary>
		internal static void GenerateEvents(FormDesignerPart formDesignerPart, string eventsPartSource, BaseCollection<FormVariable> sameVariables, BaseCollection<FormVariable> deletedVariables,
			IDictionary<string, string> sameControls, BaseCollection<string> deleteControls,
			out BaseCollection<MethodCode> newGlobalMethods, out BaseCollection<MethodCode> deleteGlobalMethods, out BaseCollection<ReplaceMethod> sameGlobalMethods,
			ref List<string> lastEvents, out BaseCollection<CodeFragment> result)
		{
			result = new BaseCollection<CodeFragment>();
			newGlobalMethods = new BaseCollection<MethodCode>();
			deleteGlobalMethods = new BaseCollection<MethodCode>();
			Dictionary<MethodCode, ReplaceMethod> finalSameGlobalMethods = new Dictionary<MethodCode, ReplaceMethod>();
			List<CodeFragment> existentEvents = CodeFragment.GetParsedEventLines(eventsPartSource);
			List<string> allMethodsFromNodes = new List<string>();
				foreach (BaseDesignerNode node in formDesignerPart.GetNodesCollection(true))
				{
					if (node is IMethodsGenerator)
					{
						// Collects the names of node methods the user may define, leaving out
						// names the root recorded as last generated. These methods are kept later
						// even when marked for deletion.
						allMethodsFromNodes.AddRange(node.GetMethodDefinitionDictionary().Values.Where(m => m.MayBeDefinedByUser).Select(m => node.GetEventNameFromId(m.InternalId)).Where(name => !formDesignerPart.RootElement.LastGeneratedEvents().Contains(name)));
						Dictionary<MethodDefAttribute, MethodCode> foundEvents = node.GetEventsPartGeneratedEvents(existentEvents);
						Dictionary<MethodDefAttribute, MethodCode> newEvents = new Dictionary<MethodDefAttribute, MethodCode>();
						// Starts as a copy of every found method, and each one generated again is
						// taken out. What is left are methods found in the source that the node no
						// longer generates.
						Dictionary<MethodDefAttribute, MethodCode> deleteEvents = new Dictionary<MethodDefAttribute, MethodCode>(foundEvents);
						Dictionary<MethodDefAttribute, ReplaceMethod> sameEvents = new Dictionary<MethodDefAttribute, ReplaceMethod>();
						foreach (KeyValuePair<MethodDefAttribute, MethodCode> evt in node.GetGeneratedMethods())
						{
							if (foundEvents.ContainsKey(evt.Key))
							{
								sameEvents.Add(evt.Key, new ReplaceMethod(foundEvents[evt.Key], evt.Value, evt.Key));
								deleteEvents.Remove(evt.Key);
							}
							else
							{
								newEvents.Add(evt.Key, evt.Value);
							}
						}
						deleteGlobalMethods.AddRange(deleteEvents.Values);
						newGlobalMethods.AddRange(newEvents.Values);

						//pasa a global los method que eran de visibilidad definida por el generador ( ej de implem : vars )
						foreach (ReplaceMethod rmethod in sameEvents.Values)
						{
							// Keyed by the parsed method object, so the pass over existentEvents
							// can look each fragment up directly.
							finalSameGlobalMethods.Add(rmethod.OldMethod, rmethod);
						}

					}
				}
			

			// A parsed method claimed by no node but listed in lastEvents was generator-owned in
			// the last run and is now orphaned, so it is deleted too. The key for Type T and Name
			// N is "T:N".
			foreach (CodeFragment evt in existentEvents)
			{
				if (evt is MethodCode)
				{
					MethodCode method = ((MethodCode)evt);
					if ((!deleteGlobalMethods.Contains(method)) && (!finalSameGlobalMethods.ContainsKey(method)))
					{
						if (lastEvents.Contains(string.Format("{0}:{1}", method.Type, method.Name)))
						{
							deleteGlobalMethods.Add(method);
						}
					}
				}
			}
			List<string> autogeneratedmethods = new List<string>();
			foreach (CodeFragment evt in existentEvents)
			{
				if (evt is MethodCode)
				{
					MethodCode method = ((MethodCode)evt);
					// A method survives if it is not deleted, or if its name is a user-definable
					// node method, which overrides deletion.
					if ((!deleteGlobalMethods.Contains(method) || allMethodsFromNodes.Contains(method.Name)))
					{
						if (finalSameGlobalMethods.ContainsKey(method))
						{
							ReplaceMethod replaceMethod = finalSameGlobalMethods[method];
							// Generator-owned methods (neither UserE nor CreateFromUserE) are
							// replaced entirely by the new code. Only the comments before and
							// after the old method are carried over.
							if (replaceMethod.MethodDefAtt.MethodVisibilityType != MethodVisibilityType_Enum.UserE &&
								replaceMethod.MethodDefAtt.MethodVisibilityType != MethodVisibilityType_Enum.CreateFromUserE)
							{
								replaceMethod.NewMethod.EndComment = method.EndComment;
								replaceMethod.NewMethod.StartComment = method.StartComment;
								result.Add(replaceMethod.NewMethod);
								autogeneratedmethods.Add(string.Format("{0}:{1}", replaceMethod.NewMethod.Type, replaceMethod.NewMethod.Name));
							}
							else if (replaceMethod.MethodDefAtt.MethodVisibilityType == MethodVisibilityType_Enum.UserE)
							{
								// UserE keeps the user's body, built into a new MethodCode. It
								// takes the generator's method name and has variable, method and
								// control renames applied.
								MethodCode newmethod = new MethodCode(method);
								UpdateMethodVariables(newmethod, deletedVariables, sameVariables);
								UpdateMethodName(newmethod, replaceMethod);
								UpdateMethodEvents(newmethod, deleteGlobalMethods, finalSameGlobalMethods);
								UpdateMethodControls(newmethod, deleteControls, sameControls);
								result.Add(newmethod);
								autogeneratedmethods.Add(string.Format("{0}:{1}", newmethod.Type, newmethod.Name));
							}
							else
							{
								// aqui user define and only define visibility
								
								//replaceMethod.NewMethod = método de global methods predefinido por el generador
								//replaceMethod.OldMethod = método confeccionado por el usuario

								replaceMethod.NewMethod.EndComment = method.EndComment;
								replaceMethod.NewMethod.StartComment = method.StartComment;
								UpdateMethodVariables(method, deletedVariables, sameVariables);
								UpdateMethodEvents(method, deleteGlobalMethods, finalSameGlobalMethods);
								UpdateMethodControls(method, deleteControls, sameControls);

								//mantiene los slot del user y los reemplaza en el método del generador:

								MatchCollection Newmatches = UserMethodGeneratorHelper.GetNewSlotFinder().Matches(replaceMethod.NewMethod.Source, 0);

								foreach (Match Newmatch in Newmatches)
								{
																		
									Regex regExp = new UserMethodGeneratorHelper(Newmatch.Groups[1].Value).GetSlotFinder();

                                    Match matchToReplace = regExp.Match(method.Source);
                                    if (matchToReplace.Success)
                                    {								
										string newString = matchToReplace.Groups[0].Value;
										replaceMethod.NewMethod.Source = regExp.Replace(replaceMethod.NewMethod.Source, newString);
									}
								}
								
								result.Add(replaceMethod.NewMethod);
								autogeneratedmethods.Add(string.Format("{0}:{1}", replaceMethod.NewMethod.Type, replaceMethod.NewMethod.Name));
							}
						}
						else
						{
							if (!lastEvents.Contains(string.Format("{0}:{1}", method.Type, method.Name)))
							{
								method.Name = Regex.Replace(method.Name, @"(\w+)", new ControlMatchEvaluator(sameControls).Evaluator, RegexOptions.IgnoreCase);
								UpdateMethodVariables(method, deletedVariables, sameVariables);
								UpdateMethodEvents(method, deleteGlobalMethods, finalSameGlobalMethods);
								UpdateMethodControls(method, deleteControls, sameControls);
								result.Add(method);
							}
						}
					}
				}
				else
				{
					// Fragments that are not methods pass through unchanged, in their original
					// position.
					result.Add(evt);
				}
			}

			// newEvents = generados por el pattern y no estaban incluidos en existing methods
			// o el el usuario eligio usar el método . Para que llegue acá , se debe cumplir que 
			// no este en ningun diccionario y de ser así , sí lo grega al resultado. ( que ya está seteado con el buscador de Codefragments )

			foreach (MethodCode evt in newGlobalMethods)
			{
				// New methods always go after all existing fragments, each followed by three blank
				// lines.
				result.Add(evt);
				result.Add(BlankLinesAndCommentCode.GetThreeBlankLines());
				autogeneratedmethods.Add(string.Format("{0}:{1}", evt.Type, evt.Name));
			}

			lastEvents = autogeneratedmethods;
			sameGlobalMethods = new BaseCollection<ReplaceMethod>(finalSameGlobalMethods.Values);
		}

		private static void UpdateMethodControls(MethodCode method, BaseCollection<string> deleteControls, IDictionary<string, string> sameControls)
		{
			// Every word token is passed to the evaluator built from sameControls,
			// case-insensitively, so renamed control names are swapped wherever they occur.
			method.Source = Regex.Replace(method.Source, @"(\w+)", new ControlMatchEvaluator(sameControls).Evaluator, RegexOptions.IgnoreCase);
		}

		private static void UpdateMethodEvents(MethodCode method, BaseCollection<MethodCode> deletedMethods, Dictionary<MethodCode, ReplaceMethod> sameGlobalMethods)
		{
			// Rewrites the quoted name after each Do call, using the evaluator built from the
			// same-methods map.
			method.Source = Regex.Replace(method.Source, @"Do[\s\t]+[\x27\x22](.+)[\x27\x22]", new MethodMatchEvaluator(sameGlobalMethods).Evaluator, RegexOptions.IgnoreCase);
		}

		private static void UpdateMethodName(MethodCode method, ReplaceMethod replaceMethod)
		{
			method.Name = replaceMethod.NewMethod.Name;
		}

		private static void UpdateMethodVariables(MethodCode method, BaseCollection<FormVariable> deletedVariables,
			BaseCollection<FormVariable> sameVariables)
		{
			// Matches & followed by an identifier and at most one non-word character. For example,
			// "&CustId)" gives group "CustId" to the evaluator built from sameVariables.
			method.Source = Regex.Replace(method.Source, @"&([a-zA-Z][a-zA-Z_0-9]*)\W?",
				new VariableMatchEvaluator(sameVariables).VariableEvaluator, RegexOptions.IgnoreCase);
		}

		#endregion

		/// <summary>
		/// Works only for web panels. A root set to Responsive uses the abstract web form
		/// generator, and other roots use IWebFormGenerator. If the needed interface is missing,
		/// the content stays as it is but is still converted, marked dirty and invalidated.
		/// Conversion messages go into a new OutputMessages that is not read afterwards.
		/// </summary>
		internal static void GenerateWebForm(FormDesignerPart formDesignerPart)
		{
			if (formDesignerPart.KBObject is WebPanel)
			{
				BaseDesignerRootNode root = formDesignerPart.RootElement;
				bool isResponsive = root is ISelectWebFormGenerator && ((ISelectWebFormGenerator)root).WebFormGenerator == WebFormGenerators_Enum.Responsive;
				WebFormPart webformPart = formDesignerPart.KBObject.Parts.Get<WebFormPart>();

				if (!isResponsive && root is IWebFormGenerator)
				{
					webformPart.EditableContent = ((IWebFormGenerator)root).GetWebForm(webformPart);
				}
				else if (isResponsive && root is IAbstractWebFormGenerator)
				{
					webformPart.EditableContent = ((IAbstractWebFormGenerator)root).GetAbstractWebForm(webformPart);
				}

				webformPart.EditableToStored(new OutputMessages());
				webformPart.Dirty = true;
				webformPart.OnInvalidate();
			}
		}

		/// <summary>
		/// Reuses an object the generator already points to. Otherwise it builds a Procedure or
		/// WebPanel from the object class. Any other class returns null and skips setup. Module,
		/// name and parent are set again in both the reuse and create cases.
		/// </summary>
		public static KBObject CreateNewObject(FormDesignerPart formDesignerPart, IObjectGenerator objectGenerator, out bool objectExists)
		{
			objectExists = false;
			KBObject generatedObject = null;
			KBObject existentObject = FormDesignerPart.GetKBOBjectFromObjectGenerator(formDesignerPart, objectGenerator);
			if (existentObject != null)
			{
				objectExists = true;
				generatedObject = existentObject;
			}
			else
			{
				objectExists = false;
				if (objectGenerator.GetObjectClass() == ObjClass.Procedure)
				{
					generatedObject = new Procedure(formDesignerPart.Model);
				}
				else if (objectGenerator.GetObjectClass() == ObjClass.WebPanel)
				{
					generatedObject = new WebPanel(formDesignerPart.Model);
				}
			}

			if (generatedObject != null)
			{
				generatedObject.Module = formDesignerPart.KBObject.Module;
				generatedObject.Name = objectGenerator.GetObjectName();
				SetParentObject(formDesignerPart, generatedObject);
			}

			return generatedObject;
		}

		public static void SetParentObject(FormDesignerPart formDesignerPart, KBObject generatedObject)
		{
			// Looks the designer's object up in the model by type and qualified name to see
			// whether it already exists there.
			if (KBObject.Get(formDesignerPart.Model, formDesignerPart.KBObject.Type, new QualifiedName(formDesignerPart.KBObject)) != null)
			{
				// The parent is assigned only when it differs, so an object whose parent is
				// already correct is not changed.
				if (generatedObject.Parent != formDesignerPart.KBObject)
				{
					generatedObject.Parent = formDesignerPart.KBObject;
				}
			}
			else
			{
				// parent is not saved yet
				formDesignerPart.AddObjectToUpdateAfterSave(generatedObject);
			}
		}

		/// <summary>
		/// Variables and rules are written first, then the parts for the object's type, then
		/// properties. GetSource fills the events part of a WebPanel or the source part of a
		/// Procedure.
		/// </summary>
		public static void UpdateKBObject(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			UpdateGeneratedObjectVariablesPart(kbObject, objectGenerator);
			UpdateGeneratedObjectRulesPart(kbObject, objectGenerator);
			if (kbObject is WebPanel)
			{
				UpdateGeneratedObjectWebFormPart(kbObject, objectGenerator);
				UpdateGeneratedObjectEventsPart(kbObject, objectGenerator);
			}

			if (kbObject is Procedure)
			{
				UpdateGeneratedObjectSourcePart(kbObject, objectGenerator);
			}
			UpdateGeneratedObjectProperties(kbObject, objectGenerator);
			// Marks the object as generated by the designer, writing the property only when it is
			// not already true.
			if (!kbObject.GetPropertyValue<bool>("SELDAZOObjectDesigner_GeneratedByDesigner"))
				kbObject.SetPropertyValue("SELDAZOObjectDesigner_GeneratedByDesigner", true);

		}

		/// <summary>
		/// A null source leaves the part untouched. An empty string still overwrites it.
		/// </summary>
		private static void UpdateGeneratedObjectSourcePart(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			string sourceTextGenerated = objectGenerator.GetSource();
			if (sourceTextGenerated != null)
			{
				ProcedurePart sourcePart = kbObject.Parts.Get<ProcedurePart>();
				sourcePart.Source = sourceTextGenerated;
				sourcePart.Dirty = true;
			}
		}

		private static void UpdateGeneratedObjectEventsPart(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			// Same null rule as the procedure source. The text becomes the web panel's events.
			string sourceTextGenerated = objectGenerator.GetSource();
			if (sourceTextGenerated != null)
			{
				EventsPart eventsPart = kbObject.Parts.Get<EventsPart>();
				eventsPart.Source = sourceTextGenerated;
				eventsPart.Dirty = true;
			}
		}

		private static void UpdateGeneratedObjectWebFormPart(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			// A null web form leaves the part as it is. Conversion messages go into a local
			// OutputMessages that is not read afterwards.
			string webFormTextGenerated = objectGenerator.GetWebForm();
			if (webFormTextGenerated != null)
			{
				WebFormPart webformPart = kbObject.Parts.Get<WebFormPart>();
				webformPart.EditableContent = webFormTextGenerated;
				OutputMessages diagnostics = new OutputMessages();
				webformPart.EditableToStored(diagnostics);
			}
		}

		private static void UpdateGeneratedObjectRulesPart(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			// A null result leaves the existing rules untouched. Any non-null text replaces them
			// and marks the part dirty.
			string rulesTextGenerated = objectGenerator.GetRules();
			if (rulesTextGenerated != null)
			{
				RulesPart rulesPart = kbObject.Parts.Get<RulesPart>();
				rulesPart.Source = rulesTextGenerated;
				rulesPart.Dirty = true;
			}
		}

		private static void UpdateGeneratedObjectVariablesPart(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			// The part is cleared completely and rebuilt from the definitions, so any variable not
			// returned by GetVariables is dropped on every update.
			VariablesPart variablesPart = kbObject.Parts.Get<VariablesPart>();
			variablesPart.Variables.Clear();
			foreach (VariableDefinition v in objectGenerator.GetVariables())
			{
				v.AddTo(variablesPart);
			}
		}

		private static void UpdateGeneratedObjectProperties(KBObject kbObject, IObjectGenerator objectGenerator)
		{
			// All property values for the generated object are set by the generator itself.
			objectGenerator.SetProperties(kbObject);
		}
	}
}

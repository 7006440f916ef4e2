/*
 * Holds a name taken from source text together with its position and the object kinds it may
 * resolve to, and resolves it to a KBObject on demand. Solve tries each allowed kind in order,
 * first in the module and then through the import resolver, unless an object was supplied at
 * construction. The nested Attribute and Variable types fix the allowed kinds. ValidateVariable
 * resolves variables against a variables part and reports failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Location;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;

namespace LanviRa.Utils
{
	public class Identifier
	{
        // QualifiedNameString is the text that appears in the source code, without the '@' prefixes.
        public readonly string QualifiedNameString;
		public readonly TokenPosition Position;
		public readonly string Name;

		/// <summary>
		/// Set only by the KBObject constructor; it makes Solve return without searching.
		/// </summary>
		bool m_isKBObjectSet = false;

		public virtual string NameId { get { return QualifiedNameString; } }

		public KBObject KBObject { get { return SolvedObject as KBObject; } }
		public object SolvedObject { get; set; }

		/// <summary>
		/// Default kinds for names built without any; Solve skips Guid.Empty, so such identifiers
		/// never resolve by search.
		/// </summary>
		static readonly List<Guid> emptyGuidCollection = new List<Guid> { Guid.Empty };

		protected List<Guid> ObjectTypes { get; set; }

		public void SetObjectType(Guid value)
		{
			ObjectTypes = new List<Guid> { value };
		}

		public void SetObjectTypes(List<Guid> value)
		{
			ObjectTypes = value;
		}

		/// <summary>
		/// Try to find a KBObject named NameId among the object types, unless the KBObject was given when constructing.
		/// </summary>
		/// <param name="module">Current module</param>
		/// <returns>true if the KBObject was found, false otherwise</returns>
		public virtual bool Solve(Module module, IReferenceResolver importResolver)
		{
			if (m_isKBObjectSet)
			{
				return SolvedObject != null;
			}
			// Kinds are tried in list order and the first hit wins, so with Attribute before
			// Domain a name that matches both resolves to the attribute.
			foreach (Guid objType in ObjectTypes.Where(x => x != Guid.Empty))
			{
				SolvedObject = KBObject.ResolveName(module, objType, NameId);
				if (SolvedObject != null)
				{
					return true;
				}
				if (importResolver != null)
				{
					SolvedObject = importResolver.GetKBObject(module.Model, module, objType, NameId);
					if (SolvedObject != null)
					{
						return true;
					}
				}
			}
			return false;
		}
		public Identifier(string qualifiedName)
		{
			// First remove any '@' in the name of the property, as those are valid to start property names
			QualifiedNameString = RemoveAtSigns(qualifiedName);
			//We take the rightest member.property. Ex.: for &var.property, property.
			int lastPointPosition = QualifiedNameString.LastIndexOf('.');
			// A name without a dot keeps the whole string as Name.
			Name = lastPointPosition < 0 ? QualifiedNameString : QualifiedNameString.Substring(lastPointPosition + 1);
		}

		string RemoveAtSigns(string qualifiedName)
		{
			// Strips one leading '@' from each dotted segment, e.g. "@a.b.@c" becomes "a.b.c"; an
			// '@' inside a segment stays.
			string[] parts = qualifiedName.Split('.');
			for (int ii = 0; ii < parts.Length; ii++)
			{
				if (parts[ii].StartsWith("@"))
				{
					parts[ii] = parts[ii].Substring(1);
				}
			}

			return string.Join(".", parts);
		}

		public static string RemoveAtSign(string unqualifiedName)
		{
			// Reads index 0, so the name must have at least one character.
			if (unqualifiedName[0] != '@')
			{
				return unqualifiedName;
			}

			return unqualifiedName.Substring(1);
		}

		public Identifier(string qualifiedName, TokenPosition position)
			: this(qualifiedName, position, emptyGuidCollection)
		{
		}

		public Identifier(string qualifiedName, TokenPosition position, Guid ptype)
			: this(qualifiedName, position, new List<Guid> { ptype })
		{
		}

		public Identifier(string qualifiedName, TokenPosition position, List<Guid> ptypes)
			: this(qualifiedName)
		{
			ObjectTypes = ptypes;
			Position = position;
		}

		public Identifier(KBObject kbObject, TokenPosition position)
			: this(kbObject.QualifiedNameString, position, kbObject.Type)
		{
			SolvedObject = kbObject;
			m_isKBObjectSet = true;
		}

		public Identifier Clone()
		{
			// The copy is always a plain Identifier that shares Position and the ObjectTypes list
			// with the source, so a subclass NameId override is not kept.
			return new Identifier(QualifiedNameString, Position, ObjectTypes) { m_isKBObjectSet = m_isKBObjectSet, SolvedObject = SolvedObject };
		}

		public override string ToString()
		{
			return QualifiedNameString;
		}

		public static void ValidateVariable(Identifier item, KBObjectPart part, bool errorsAsWarnings, VariablesPart variablesPart, OutputMessages output)
		{
			// An unsolved item is looked up in variablesPart by NameId, and the result is stored
			// on the item even when it is null. If nothing is found, one message is added at the
			// item's position.
			if (item.SolvedObject == null)
			{
				if (variablesPart != null)
				{
					item.SolvedObject = variablesPart.GetVariable(item.NameId);
				}
				if (item.SolvedObject == null)
				{
					output.Add(SELDAZOOutput.GetMessage(Message.MessageType(errorsAsWarnings), new Message(Message.AttributeDoesNotExist, item.QualifiedNameString), new SourcePosition(part, item.Position.Line, item.Position.Column)));
				}
			}
			else
			{
				// A solved item that is an Attribute not used by any table gets its own message;
				// other solved objects pass without checks.
				Artech.Genexus.Common.Objects.Attribute attribute = item.SolvedObject as Artech.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					if (!attribute.IsReferencedByTable())
					{
						output.Add(SELDAZOOutput.GetMessage(Message.MessageType(errorsAsWarnings), new Message(Message.AttributeNotInAnyTable, item.QualifiedNameString), new SourcePosition(part, item.Position.Line, item.Position.Column)));
					}
				}
			}
		}

		public class Attribute : Identifier
		{
			//Attributes: only attributes
			static readonly List<Guid> objectClasses = new List<Guid>
			{
				ObjClass.Attribute
			};

			public Attribute(string qualifiedName, TokenPosition position)
				: base(qualifiedName, position, objectClasses)
			{
			}

			public Attribute(Artech.Genexus.Common.Objects.Attribute attribute)
				: base(attribute, TokenPosition.Empty)
			{
			}
		}

		public class Variable : Identifier
		{
			/// <summary>
			/// Drops the first character of the name before solving, as ExpressionNode does for
			/// variable tokens.
			/// </summary>
			public override string NameId { get { return base.NameId.Substring(1); } }

			//Variables: attributes and domains
			static readonly List<Guid> objectClasses = new List<Guid>
			{
				ObjClass.Attribute,
				ObjClass.Domain
			};

			public Variable(string name, TokenPosition position)
				: base(name, position, objectClasses)
			{
			}
		}
	}
}

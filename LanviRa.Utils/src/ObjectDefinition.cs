/*
 * Describes a knowledge base object by its qualified name and type GUID, plus the definitions it
 * depends on, without needing the object to exist yet. All constructors chain down to the first
 * one; overloads without a type default to Procedure, and those without references use a shared
 * empty array. The model is consulted only when Get or GetExisting resolves the object. Call
 * writes a call statement into a source part using the names of Parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common;
using static LanviRa.Utils.ObjectParts.Rules;

namespace LanviRa.Utils
{
	/// <summary>
	/// Provides a way to state dependencies between KBObjects, without actually
	/// requiring that they exist already in the model.
	/// </summary>
	public class ObjectDefinition
	{
		public readonly QualifiedName QualifiedName;
		public readonly Guid TypeGuid;
		/// <summary>
		/// ObjectDefinition does not override equality, so this set drops only a second add of the
		/// same instance; two definitions with equal names are both kept.
		/// </summary>
		private HashSet<ObjectDefinition> references = new HashSet<ObjectDefinition>();
		public Utils.ObjectParts.Rules.ParameterDefinition[]? Parameters;

		public string? TypeName => PackageManager.Manager.GetKBObjectDescriptor(TypeGuid).Name;

		public string Name => QualifiedName.ObjectName;

		public string QualifiedNameStr { get => QualifiedName.ToString(); }

		public ObjectDefinition(QualifiedName qName, Guid objectType, ObjectDefinition[] references)
		{
			QualifiedName = qName;
			TypeGuid = objectType;
			foreach (var r in references)
				AddReference(r);
		}

		private static ObjectDefinition[] EmptyReferences = new ObjectDefinition[0];

		public ObjectDefinition(QualifiedName qName, Guid objectType)
			: this(qName, objectType, EmptyReferences)
		{
		}

		public ObjectDefinition(string name, Guid objectType, ObjectDefinition[] references)
			: this(new QualifiedName(name), objectType, references)
		{
		}

		public ObjectDefinition(string name, Guid objectType)
			: this(name, objectType, EmptyReferences)
		{
		}

		public ObjectDefinition(string name)
			: this(name, ObjClass.Procedure, EmptyReferences)
		{
		}

		public ObjectDefinition(string name, ObjectDefinition[] references)
			: this(name, ObjClass.Procedure, references)
		{
		}

		public KBObject? Get(KBModel model)
		{
			return KBObject.Get(model, this.TypeGuid, this.QualifiedName);
		}

		public T GetExisting<T>(KBModel model)
			where T : KBObject
		{
			var found = Get(model) as T;
			if (found == null)
			{
				// Raised both when nothing is found and when the found object is not of type T,
				// because the cast above yields null in either case.
				throw new ApplicationException(string.Format(UserMessages.StandardObjectNotFound,
					PackageManager.Manager.GetKBObjectDescriptor(typeof(T).GUID).Name, QualifiedNameStr));
			}
			return found;
		}

		public string ModuleName
		{
			get
			{
				// For a name such as A.B.Proc this gives A.B; a name without dots yields an empty
				// string.
				var parts = QualifiedNameStr.Split('.');
				return string.Join(".", parts.Take(parts.Length - 1));
			}
		}

		public IEnumerable<ObjectDefinition> References => references;

		public void AddReference(ObjectDefinition reference)
		{
			if (!references.Contains(reference))
				references.Add(reference);
		}

		public override string ToString()
		{
			return $"{QualifiedName} {TypeName}";
		}

		public void Call(ObjectParts.Source source)
		{
			var paramNames = new List<string>();
			if (Parameters != null)
			{
				foreach (var p in Parameters)
				{
					paramNames.Add(p.Name);
				}
			}
			source.Call(QualifiedName, paramNames.ToArray());
		}
	}
}

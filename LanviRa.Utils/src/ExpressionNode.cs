/*
 * Represents a parsed expression as a tree of typed tokens, where each node is an Identifier whose
 * token type decides which object kinds it may resolve to. Callers build the tree with AddChild
 * and then call Solve to resolve names across every node. After that, Validate reports unresolved
 * attributes, domains and variables, and GetReferences or GetVariables read the results. ToString
 * rebuilds source text from the tree with a layout chosen per token type, and Equals compares only
 * a node's type and text, not its children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Location;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
namespace LanviRa.Utils
{
	public class ExpressionNode : Identifier
	{
		public enum TokenType
		{
			constant,
			attribute,
			attOrDomain,
			variable,
			parenthesis,
			logicalOperator,
			notOperator,
			arithmeticOperator,
			relationalOperator,
			propertyName,
			methodName,
			keyword
		}
		TokenType m_type;
		/// <summary>
		/// Child order matters: ToString writes Children[0] before an operator and Children[1]
		/// after it, and writes method arguments in list order.
		/// </summary>
		public readonly List<ExpressionNode> Children = new List<ExpressionNode>();
		[Flags]
		public enum ToStringOptions { None = 0, AttributesAsVariables = 1 }
		public ExpressionNode(string text, TokenType tokenType): base(text)
		{
			Type = tokenType;
		}
		public ExpressionNode(string text, TokenType tokenType, TokenPosition position)
			: base(text, position)
		{
			Type = tokenType;
		}
		public ExpressionNode(Artech.Genexus.Common.Objects.Attribute att)
			: this(att, TokenPosition.Empty)
		{
		}
		public ExpressionNode(Artech.Genexus.Common.Objects.Attribute att, TokenPosition position)
			: base(att, position)
		{
			Type = TokenType.attribute;
		}
		/// <summary>
		/// Null children are dropped, so the tree never holds a null entry.
		/// </summary>
		public void AddChild(ExpressionNode wn)
		{
			if (wn == null)
				return;
			Children.Add(wn);
		}
		public bool IsAttributeToken {get { return Type == TokenType.attribute || Type == TokenType.attOrDomain;}}
		public bool IsAttributeObject { get { return IsAttributeToken && (KBObject is Artech.Genexus.Common.Objects.Attribute); } }
		/// <summary>
		/// Walks the whole tree parent first and yields only attribute-token nodes whose solved
		/// object is an Attribute; an attOrDomain node solved to a domain yields nothing.
		/// </summary>
		public IEnumerable<Artech.Genexus.Common.Objects.Attribute> Attributes
		{
			get
			{
				if (IsAttributeObject)
					yield return (Artech.Genexus.Common.Objects.Attribute)KBObject;
				foreach (ExpressionNode child in Children)
					foreach (Artech.Genexus.Common.Objects.Attribute att in child.Attributes)
						yield return att;
			}
		}
		public TokenType Type
		{
			get { return m_type; }
			// Runs in every constructor after the Identifier base and replaces whatever
			// ObjectTypes the base set, so the token type alone decides what Solve searches.
			// Attribute and variable tokens look only at attributes, attOrDomain tries attributes
			// then domains, and every other type gets Guid.Empty, which Solve skips.
			private set
			{
				if (value == TokenType.attribute)
				{
					SetObjectType(ObjClass.Attribute);
				}
				else if (value == TokenType.variable)
				{
					SetObjectType(ObjClass.Attribute);
					// Nodes built without a position have a null Position; otherwise the start
					// index moves one character forward, past the leading character that NameId
					// also drops for variables.
					if (Position != null)
					{
						Position.StartIndex++;
					}
				}
				else if (value == TokenType.attOrDomain)
				{
					ObjectTypes = new List<Guid>
					{
						ObjClass.Attribute,
						ObjClass.Domain,
					};
				}
				else
				{
					SetObjectType(Guid.Empty);
				}
				m_type = value;
			}
		}

		public override string NameId
		{
			get
			{
				// Variables are resolved by their name without its first character, e.g. text
				// "&Total" gives "Total".
				if (Type == TokenType.variable)
					return base.NameId.Substring(1);
				return base.NameId;
			}
		}

		public bool HasChildren
		{
			get
			{
				return Children.Count > 0;
			}
		}
		public string ToString(ToStringOptions Flags)
		{
			switch (Type)
			{
				case TokenType.attribute:
				case TokenType.attOrDomain:
				case TokenType.variable:
					StringBuilder sb = new StringBuilder();
					// With AttributesAsVariables an attribute node CustomerId is written
					// "&CustomerId"; variable nodes are written as they are, because
					// IsAttributeToken is false for them.
					if ((Flags & ToStringOptions.AttributesAsVariables) == ToStringOptions.AttributesAsVariables && IsAttributeToken)
						sb.Append("&");
					sb.Append(QualifiedNameString);
					foreach (ExpressionNode child in Children)
						sb.Append(child.ToString(Flags));
					return sb.ToString();
				case TokenType.parenthesis:
					// Only the first child is written, inside the parentheses.
					return "(" + Children[0].ToString(Flags) + ")";
				case TokenType.propertyName:
					return "." + QualifiedNameString;
				case TokenType.methodName:
					// A method is written as ".Name( arg1, arg2)", with the arguments separated by
					// ", ".
					sb = new StringBuilder(".");
					sb.Append(QualifiedNameString).Append("(");
					// Arguments a and b give ".Name( a, b)"; with no children the result is
					// ".Name()".
					if (HasChildren)
					{
						var enumerator = Children.GetEnumerator();
						if (enumerator.MoveNext())
						{
							sb.Append(" ");
							sb.Append(enumerator.Current.ToString(Flags));
							while (enumerator.MoveNext())
							{
								sb.Append(", ");
								sb.Append(enumerator.Current.ToString(Flags));
							}
						}
					}
					return sb.Append(")").ToString();
				case TokenType.notOperator:
					return QualifiedNameString + " " + Children[0].ToString(Flags);
				default:
					StringBuilder oper;
					// If it is a binary/unary operator we add a space to the string
					if(Type == TokenType.relationalOperator || Type == TokenType.logicalOperator || Type == TokenType.arithmeticOperator || Type == TokenType.keyword)
					{
						oper = new StringBuilder(" ");
						oper.Append(QualifiedNameString);
						oper.Append(" ");
					}
					else
					{
						oper = new StringBuilder(QualifiedNameString);
					}
				// Two children give infix form, e.g. A, "=" and B give "A = B". One child puts the
				// operator after it, and no children or more than two write the operator alone.
				if(HasChildren)
				{
						if(Children.Count == 2)
						{
							sb = new StringBuilder(Children[0].ToString(Flags));
							sb.Append(oper);
							sb.Append(Children[1].ToString(Flags));
						}
						else if(Children.Count == 1)
						{
							sb = new StringBuilder(Children[0].ToString(Flags));
							sb.Append(oper);
						}
						else
						{
							sb = oper;
						}
					}
					else
					{
						sb=oper;
					}
					return sb.ToString();
			}
		}

		public override string ToString()
		{
			return ToString(ToStringOptions.None);
		}
		public override bool Equals(object obj)
		{
			if(obj is ExpressionNode)
			{
				ExpressionNode node = (ExpressionNode)obj;
				// Children are not compared, so two nodes with the same type and text are equal
				// even when their subtrees differ; GetHashCode uses the same two fields to stay
				// consistent with this.
				return node.Type == Type && node.QualifiedNameString == QualifiedNameString;
			}
			return false;
		}

		public override int GetHashCode()
		{
			unchecked //Overflow is fine, just wrap
			{
				int hash = 13;
				hash = (hash * 7) + Type.GetHashCode();
				hash = (hash * 7) + QualifiedNameString.GetHashCode();
				return hash;
			}
		}
		public override bool Solve(Module module, IReferenceResolver importResolver)
		{
			bool solved = base.Solve(module, importResolver);
			foreach (ExpressionNode child in Children)
			{
				// The child's Solve runs before the && so every child is solved even after an
				// earlier one failed; the result is true only if all nodes resolved.
				solved = child.Solve(module, importResolver) && solved;
			}
			return solved;
		}
		public void Validate(KBObjectPart part, bool errorsAsWarnings, VariablesPart variablesPart, OutputMessages output)
		{
			ValidateExpression(this, part, errorsAsWarnings, variablesPart, output);
		}
		/// <summary>
		/// Recurses over the whole subtree. Each unresolved attribute or attribute-or-domain node
		/// adds one message at its Position, and variables go through ValidateVariable, which may
		/// also set their SolvedObject from variablesPart.
		/// </summary>
		void ValidateExpression(ExpressionNode where, KBObjectPart part, bool errorsAsWarnings, VariablesPart variablesPart, OutputMessages output)
		{
			if (where == null)
				return;
			switch (where.Type)
			{
				case TokenType.attribute:
					if (where.KBObject == null)
						output.Add(SELDAZOOutput.GetMessage(Message.MessageType(errorsAsWarnings), new Message(Message.AttributeDoesNotExist, where.QualifiedNameString), new SourcePosition(part, where.Position.Line, where.Position.Column)));
					break;
				case TokenType.attOrDomain:
					if (where.KBObject == null)
						output.Add(SELDAZOOutput.GetMessage(Message.MessageType(errorsAsWarnings), new Message(Message.AttributeOrDomainDoesNotExist, where.QualifiedNameString), new SourcePosition(part, where.Position.Line, where.Position.Column)));
					break;
				case TokenType.variable:
					ValidateVariable(where, part, errorsAsWarnings, variablesPart, output);
					break;
				default:
					break;
			}
			foreach (ExpressionNode child in where.Children)
			{
				ValidateExpression(child, part, errorsAsWarnings, variablesPart, output);
			}
		}

		public IEnumerable<EntityReference> GetReferences(Entity referer)
		{
			// Nodes yields every node, so every solved attribute, domain or variable adds a reference here.
			foreach (Identifier node in Nodes())
			{
				// Nodes whose SolvedObject is not a KBObject add nothing.
				if (node.KBObject != null)
					yield return new EntityReference(referer.Model, referer.Key, node.KBObject.Key, 1, ReferenceType.Hard);
			}
		}

		public IEnumerable<Identifier> GetVariables()
		{
			// Returns variable nodes in the same parent-first order as Nodes, whether or not they
			// are solved.
			foreach (ExpressionNode node in Nodes())
				if (node.Type == TokenType.variable)
					yield return node;
		}

		IEnumerable<ExpressionNode> Nodes()
		{
			return Nodes(this);
		}

		/// <summary>
		/// Walks the tree depth first, parent before children, and yields every node.
		/// </summary>
		IEnumerable<ExpressionNode> Nodes(ExpressionNode en)
		{
			if (en == null)
				yield break;
			else
			{
				yield return en;
				foreach (ExpressionNode node in en.Children)
				{
					foreach (ExpressionNode child in Nodes(node))
						yield return child;
				}
			}
		}
	}
}

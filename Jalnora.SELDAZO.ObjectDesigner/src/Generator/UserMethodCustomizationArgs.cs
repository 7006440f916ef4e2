/*
 * Event data that carries a user method's generated source code along with its method node and
 * definition attribute, so a handler can inspect the method and replace its code before it is
 * used.
 */
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	public class UserMethodCustomizationArgs : EventArgs
	{
		private readonly MethodDefAttribute _MethodDefAttribute;
		private readonly IMethodNode _Node;
		private string _Str_code;

		public UserMethodCustomizationArgs(string name, string str_code, IMethodNode node, MethodDefAttribute methodDefAttribute)
		{
			_Node = node;
			_MethodDefAttribute = methodDefAttribute;
			_Node = node;
			_Str_code = str_code;
		}

		public IMethodNode Node
		{
			get
			{
				return _Node;
			}
		}

		public MethodDefAttribute MethodDefAttribute
		{
			get
			{
				return _MethodDefAttribute;
			}
		}

		/// <summary>
		/// This is the only settable member, which lets a handler rewrite the code. It starts as
		/// the str_code passed to the constructor.
		/// </summary>
		public string Str_Source
		{
			get
			{
				return _Str_code;
			}
			set
			{
				_Str_code = value;
			}
		}
	}

}

using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// Describes the replacement of any existing method
    /// </summary>
    public class ReplaceMethod
	{
		private readonly MethodCode _oldMethod;
		private readonly MethodCode _newMethod;
		private readonly MethodDefAttribute _methodDefAtt;

        internal ReplaceMethod(MethodCode oldMethod, MethodCode newMethod, MethodDefAttribute methodDefAtt)
		{
			_oldMethod = oldMethod;
			_newMethod = newMethod;
			_methodDefAtt = methodDefAtt;

			// Parameters already written by the user survive replacement when the new method asks
			// to keep them; null or empty old parameters leave the new ones as they are.
			if ((_oldMethod.Parameters != null) && (_oldMethod.Parameters != string.Empty) && _newMethod.KeepUserParameters)
			{			
				_newMethod.Parameters = _oldMethod.Parameters;
			}
		}

		/// <summary>
		/// Method saved in Genexus
		/// </summary>
		internal MethodCode OldMethod { get { return _oldMethod; } }

		/// <summary>
		/// Method that will be replaced
		/// </summary>
		internal MethodCode NewMethod { get { return _newMethod; } }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public MethodDefAttribute MethodDefAtt { get { return _methodDefAtt; } }
	}
}

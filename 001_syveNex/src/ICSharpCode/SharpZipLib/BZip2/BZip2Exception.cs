/*
 * Defines a serializable exception type, derived from SharpZipBaseException, whose constructors
 * pass a message, an inner exception or serialized state straight to the base class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib.BZip2
{
	[Serializable]
	public class BZip2Exception : SharpZipBaseException
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected BZip2Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BZip2Exception()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BZip2Exception(string message)
			: base(message)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BZip2Exception(string message, Exception exception)
			: base(message, exception)
		{
		}
	}
}

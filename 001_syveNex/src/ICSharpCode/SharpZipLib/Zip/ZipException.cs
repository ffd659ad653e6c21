/*
 * Declares a serializable exception, derived from SharpZipBaseException, whose constructors each
 * pass their arguments unchanged to the matching base constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib.Zip
{
	[Serializable]
	public class ZipException : SharpZipBaseException
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected ZipException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZipException()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZipException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the caught exception as the inner exception, so its details and stack trace stay
		/// available to whoever catches this one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZipException(string message, Exception exception)
			: base(message, exception)
		{
		}
	}
}

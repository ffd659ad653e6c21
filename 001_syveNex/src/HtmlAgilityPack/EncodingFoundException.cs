/*
 * An exception whose only payload is an Encoding: the encoding passed to the constructor is stored
 * and exposed read-only through the Encoding property, so a catch block can recover it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
namespace HtmlAgilityPack
{
    internal class EncodingFoundException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal EncodingFoundException(Encoding encoding)
        {
            this._encoding = encoding;
        }
        private Encoding _encoding;
        internal Encoding Encoding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._encoding;
            }
        }
    }
}

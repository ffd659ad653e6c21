/*
 * Static forwarding helpers for the ZipFile partial class. Most take their operands typed as
 * object, cast them to a concrete stream, entry, collection, archive storage, state, encoding or
 * cipher type, and make a single call or property access on it, returning any reference result as
 * object. A few take typed values (MinOf, MaxOf, IsMethodSupported) or no argument at all
 * (GetAsciiEncoding). None of them keeps state, so they can be called in any order. Because
 * callers pass only object, a mismatch between the object passed and the cast type shows up only
 * at run time, as an InvalidCastException.
 */
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Encryption;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace ICSharpCode.SharpZipLib.Zip
{
    public partial class ZipFile : IEnumerable, IDisposable
    {
        /// <summary>
        /// Current is only meaningful after AdvanceEnumerator has returned true, so callers step
        /// with AdvanceEnumerator first and then read through this helper.
        /// </summary>
        internal static object ReadEnumeratorCurrent(object a) { return ((IEnumerator)a).Current; }

        /// <summary>
        /// Together with GetListItem and SetListItem, this lets callers walk an ArrayList by index,
        /// valid from 0 to Count - 1; the indexer throws ArgumentOutOfRangeException outside that
        /// range.
        /// </summary>
        internal static int GetListCount(object a) { return ((ArrayList)a).Count; }

        internal static object GetListItem(object a, int b) { return ((ArrayList)a)[b]; }

        internal static object GetStateObject(object a) { return ((ZipFileState)a).GetObject(); }

        internal static void SetStateOffset(object a, long b) { ((ZipFileState)a).SetOffset(b); }

        /// <summary>
        /// Returns false once the enumerator has passed its last element; after that, Current must
        /// not be read.
        /// </summary>
        internal static bool AdvanceEnumerator(object a) { return ((IEnumerator)a).MoveNext(); }

        /// <summary>
        /// Removes every key and value, but the same Hashtable instance stays in use.
        /// </summary>
        internal static void ClearTable(object a) { ((Hashtable)a).Clear(); }

        internal static object GetDirectoryInfo(object a) { return ((ZipDirectoryInfo)a).GetInfo(); }

        /// <summary>
        /// The four leading arguments are passed through unchanged, and the trailing object is cast
        /// to byte[] and handed over as the last argument of WriteEndOfCentralDirectory.
        /// </summary>
        internal static void WriteCentralDirectoryEnd(object a, long noOfEntries, long sizeEntries, long startOfCentralDirectory, object b) { ((ZipHelperStream)a).WriteEndOfCentralDirectory(noOfEntries, sizeEntries, startOfCentralDirectory, (byte[])b); }

        internal static int CountDirectoryEntries(object a) { return ((ZipDirectoryInfo)a).CountEntries(); }

        internal static void SetListItem(object a, int b, object c) { ((ArrayList)a)[b] = c; }

        /// <summary>
        /// Takes the enum directly, so no cast can fail here; it asks ZipEntry whether the method
        /// is supported.
        /// </summary>
        internal static bool IsMethodSupported(CompressionMethod method) { return ZipEntry.IsCompressionMethodSupported(method); }

        internal static object CreateFileEntry(object a, object b) { return ((IEntryFactory)a).MakeFileEntry((string)b); }

        internal static void SetUnicodeText(object a, bool value) { ((ZipEntry)a).IsUnicodeText = value; }

        internal static void SetCompressionMethod(object a, CompressionMethod value) { ((ZipEntry)a).CompressionMethod = value; }

        internal static object CreateFileEntryWithMode(object a, object b, bool useFileSystem) { return ((IEntryFactory)a).MakeFileEntry((string)b, useFileSystem); }

        internal static object CreateDirectoryEntry(object a, object b) { return ((IEntryFactory)a).MakeDirectoryEntry((string)b); }

        internal static void WriteStreamByte(object a, byte b) { ((Stream)a).WriteByte(b); }

        internal static object GetStateBuffer(object a) { return ((ZipFileState)a).GetBuffer(); }

        /// <summary>
        /// Reading Position throws NotSupportedException when the stream cannot seek.
        /// </summary>
        internal static long GetStreamPosition(object a) { return ((Stream)a).Position; }

        internal static void SetEntryOffset(object a, long value) { ((ZipEntry)a).Offset = value; }

        private static ZipStreamSource GetStateSource(object a) { return ((ZipFileState)a).GetSource(); }

        internal static void SetCompressedSize(object a, long value) { ((ZipEntry)a).CompressedSize = value; }

        internal static void SetCrc(object a, long value) { ((ZipEntry)a).Crc = value; }

        internal static void SetFlags(object a, int value) { ((ZipEntry)a).Flags = value; }

        internal static void SetIsCrypted(object a, bool value) { ((ZipEntry)a).IsCrypted = value; }

        internal static void ForceEntryZip64(object a) { ((ZipEntry)a).ForceZip64(); }

        internal static long GetEntryDosTime(object a) { return ((ZipEntry)a).DosTime; }

        internal static bool HasEntryCrc(object a) { return ((ZipEntry)a).HasCrc; }

        internal static void SetStateSize(object a, long b) { ((ZipFileState)a).SetSize(b); }

        internal static void SetStateCount(object a, long b) { ((ZipFileState)a).SetCount(b); }

        /// <summary>
        /// Hands the flags and the string to ZipConstants.ConvertToArray and returns the resulting
        /// array as object.
        /// </summary>
        internal static object ConvertFlagsToBytes(int flags, object a) { return ZipConstants.ConvertToArray(flags, (string)a); }

        internal static object GetEntryExtraData(object a) { return ((ZipEntry)a).ExtraData; }

        internal static void BeginExtraEntry(object a) { ((ZipExtraData)a).StartNewEntry(); }

        internal static void AppendExtraLong(object a, long toAdd) { ((ZipExtraData)a).AddLeLong(toAdd); }

        internal static void AppendExtraHeader(object a, int headerID) { ((ZipExtraData)a).AddNewEntry(headerID); }

        internal static bool RemoveExtraHeader(object a, int headerID) { return ((ZipExtraData)a).Delete(headerID); }

        internal static object GetExtraEntryData(object a) { return ((ZipExtraData)a).GetEntryData(); }

        internal static void SetEntryExtraData(object a, object b) { ((ZipEntry)a).ExtraData = (byte[])b; }

        /// <summary>
        /// Writes d bytes from the array, starting at index c. For a 10-byte array, c = 4 with d =
        /// 6 fits, while d = 7 throws ArgumentException because offset plus count exceeds the
        /// length.
        /// </summary>
        internal static void WriteStreamBytes(object a, object b, int c, int d) { ((Stream)a).Write((byte[])b, c, d); }

        internal static int GetExtraReadIndex(object a) { return ((ZipExtraData)a).CurrentReadIndex; }

        internal static bool IsEntryZip64Forced(object a) { return ((ZipEntry)a).IsZip64Forced(); }

        internal static bool CentralHeaderNeedsZip64(object a) { return ((ZipEntry)a).CentralHeaderRequiresZip64; }

        internal static object GetEntryComment(object a) { return ((ZipEntry)a).Comment; }

        internal static int GetEntryExternalAttributes(object a) { return ((ZipEntry)a).ExternalFileAttributes; }

        /// <summary>
        /// The ASCII encoding replaces any character above 0x7F with '?' when encoding, so
        /// non-ASCII text does not round-trip.
        /// </summary>
        internal static object GetAsciiEncoding() { return Encoding.ASCII; }

        /// <summary>
        /// GetBytes throws ArgumentNullException when the string is null.
        /// </summary>
        internal static object EncodeStringToBytes(object a, object b) { return ((Encoding)a).GetBytes((string)b); }

        internal static void DisposeArchiveStorage(object a) { ((IArchiveStorage)a).Dispose(); }

        internal static object TransformFileName(object a, object b) { return ((ICSharpCode.SharpZipLib.Core.INameTransform)a).TransformFile((string)b); }

        internal static object TransformDirectoryName(object a, object b) { return ((ICSharpCode.SharpZipLib.Core.INameTransform)a).TransformDirectory((string)b); }

        /// <summary>
        /// Plain Math.Min on two ints, for example MinOf(3, 7) returns 3.
        /// </summary>
        internal static int MinOf(int a, int b) { return Math.Min(a, b); }

        /// <summary>
        /// Moving past the end is allowed on a seekable stream, and on a stream that cannot seek
        /// the setter throws NotSupportedException.
        /// </summary>
        internal static void SetStreamPosition(object a, long b) { ((Stream)a).Position = b; }

        /// <summary>
        /// ContainsKey throws ArgumentNullException for a null key.
        /// </summary>
        internal static bool HasTableKey(object a, object b) { return ((Hashtable)a).ContainsKey(b); }

        /// <summary>
        /// The Hashtable indexer returns null for an absent key, so a null result cannot tell a
        /// missing key from a stored null; HasTableKey makes that distinction.
        /// </summary>
        internal static object GetTableValue(object a, object b) { return ((Hashtable)a)[b]; }

        internal static void SetDeflaterStreamOwner(object a, bool value) { ((DeflaterOutputStream)a).IsStreamOwner = value; }

        internal static object GetStateHeader(object a) { return ((ZipFileState)a).GetHeader(); }

        internal static object GetStateTable(object a) { return ((ZipFileState)a).GetTable(); }

        internal static object ReadEntrySource(object a, object b, object c) { return ((IDynamicDataSource)a).GetSource((ZipEntry)b, (string)c); }

        internal static void SetEntrySize(object a, long value) { ((ZipEntry)a).Size = value; }

        /// <summary>
        /// This and the other ZipFile-cast helpers below need the archive instance as their first
        /// argument and forward to its own members.
        /// </summary>
        internal static void AddStateEntry(object a, object b) { ((ZipFile)a).AddState((ZipFileState)b); }

        internal static object ResolveEntryRecord(object a, object b) { return ((ZipFile)a).ResolveEntry((ZipEntry)b); }

        internal static int WriteEntryDescriptor(object a, object b) { return ((ZipHelperStream)a).WriteDataDescriptor((ZipEntry)b); }

        internal static long GetStateOffset(object a) { return ((ZipFileState)a).GetOffset(); }

        internal static FileUpdateMode GetArchiveUpdateMode(object a) { return ((IArchiveStorage)a).UpdateMode; }

        internal static object CreateTemporaryCopy(object a, object b) { return ((IArchiveStorage)a).MakeTemporaryCopy((Stream)b); }

        internal static void SetHelperStreamOwner(object a, bool value) { ((ZipHelperStream)a).IsStreamOwner = value; }

        /// <summary>
        /// Stream.Close releases the stream's resources, so it should not be used after this call.
        /// </summary>
        internal static void CloseStream(object a) { ((Stream)a).Close(); }

        internal static object OpenArchiveForUpdate(object a, object b) { return ((IArchiveStorage)a).OpenForDirectUpdate((Stream)b); }

        internal static long FindBlockBySignature(object a, int signature, long endLocation, int minimumBlockSize, int maximumVariableData) { return ((ZipHelperStream)a).LocateBlockWithSignature(signature, endLocation, minimumBlockSize, maximumVariableData); }

        internal static void WriteLittleEndianShort(object a, int value) { ((ZipHelperStream)a).WriteLEShort(value); }

        /// <summary>
        /// A smaller length truncates the stream and a larger one extends it. The stream must
        /// support both seeking and writing, or NotSupportedException is thrown.
        /// </summary>
        internal static void SetStreamLength(object a, long b) { ((Stream)a).SetLength(b); }

        internal static object FinalizeTemporaryOutput(object a) { return ((IArchiveStorage)a).ConvertTemporaryToFinal(); }

        internal static object GetTemporaryStream(object a) { return ((IArchiveStorage)a).GetTemporaryOutput(); }

        /// <summary>
        /// Passes the stream to this class's static Create factory and returns the new archive as
        /// object.
        /// </summary>
        internal static object CreateArchiveFromStream(object a) { return Create((Stream)a); }

        internal static void SetUseZip64(object a, UseZip64 value) { ((ZipFile)a).UseZip64 = value; }

        /// <summary>
        /// Array.Clone makes a shallow copy. For a byte array this yields an independent copy of
        /// the values, so changes to the clone leave the source untouched.
        /// </summary>
        internal static object CloneArray(object a) { return ((Array)a).Clone(); }

        internal static int FindEntryIndex(object a, object b) { return ((ZipFile)a).IndexOfEntry((ZipEntry)b); }

        internal static long GetStateTotalSize(object a) { return ((ZipFileState)a).GetTotalSize(); }

        internal static void RemoveEntryAt(object a, int b) { ((ZipFile)a).RemoveEntry(b); }

        internal static long GetStateCentralSize(object a) { return ((ZipFileState)a).GetCentralSize(); }

        internal static void SetArchiveOffset(object a, long b) { ((ZipFile)a).ApplyArchiveOffset(b); }

        internal static void CloseArchive(object a) { ((ZipFile)a).Close(); }

        internal static object GetArchiveName(object a) { return ((ZipFile)a).Name; }

        /// <summary>
        /// File.Delete does nothing when the file does not exist, but it throws when the containing
        /// directory is missing.
        /// </summary>
        internal static void DeleteFile(object a) { File.Delete((string)a); }

        internal static void FlushStream(object a) { ((Stream)a).Flush(); }

        /// <summary>
        /// Returns the next byte as a value from 0 to 255, or -1 at end of stream, so callers must
        /// test for -1 before casting to byte.
        /// </summary>
        internal static int ReadStreamByte(object a) { return ((Stream)a).ReadByte(); }

        internal static object ConvertBytesToString(object a) { return ZipConstants.ConvertToString((byte[])a); }

        /// <summary>
        /// Plain Math.Max on two ints, for example MaxOf(3, 7) returns 7.
        /// </summary>
        internal static int MaxOf(int a, int b) { return Math.Max(a, b); }

        /// <summary>
        /// Forwards the stream, the array, the offset and the count to StreamUtils.ReadFully.
        /// </summary>
        internal static void ReadStreamFully(object a, object b, int offset, int count) { Core.StreamUtils.ReadFully((Stream)a, (byte[])b, offset, count); }

        /// <summary>
        /// Forwards the flags, the byte array and a count to ZipConstants.ConvertToStringExt, so
        /// only the count given is passed along, not the array length.
        /// </summary>
        internal static object ConvertBytesWithCount(int flags, object a, int count) { return ZipConstants.ConvertToStringExt(flags, (byte[])a, count); }

        internal static void SetEntryDosTime(object a, long value) { ((ZipEntry)a).DosTime = value; }

        internal static void SetEntryZipFileIndex(object a, long value) { ((ZipEntry)a).ZipFileIndex = value; }

        internal static void SetEntryExternalAttributes(object a, int value) { ((ZipEntry)a).ExternalFileAttributes = value; }

        internal static void SetCryptoCheckValue(object a, byte value) { ((ZipEntry)a).CryptoCheckValue = value; }

        internal static void ProcessEntryExtraData(object a, bool localHeader) { ((ZipEntry)a).ProcessExtraData(localHeader); }

        internal static void SetEntryComment(object a, object b) { ((ZipEntry)a).Comment = (string)b; }

        /// <summary>
        /// The first array is the key and the second the IV, both cast to byte[]; the decrypting
        /// ICryptoTransform comes back as object.
        /// </summary>
        internal static object CreateCipherDecryptor(object a, object b, object c) { return ((System.Security.Cryptography.SymmetricAlgorithm)a).CreateDecryptor((byte[])b, (byte[])c); }

        /// <summary>
        /// No cast happens here; both arguments go to TransformEntry as they are, so type checks
        /// occur inside that member.
        /// </summary>
        internal static void ApplyEntryTransform(object a, object b) { TransformEntry(a, b); }

        internal static int GetEntryAesSaltLength(object a) { return ((ZipEntry)a).AESSaltLen; }

        /// <summary>
        /// The object must be an object[]. Null elements count as empty strings and other values
        /// are turned into strings, so { "a", null, 5 } gives "a5".
        /// </summary>
        internal static object ConcatStrings(object a) { return string.Concat((object[])a); }

        internal static int GetEntryAesKeySize(object a) { return ((ZipEntry)a).AESKeySize; }

        internal static object GetAesPasswordVerifier(object a) { return ((ICSharpCode.SharpZipLib.Encryption.ZipAESTransform)a).PwdVerifier; }

        /// <summary>
        /// The encrypting counterpart of CreateCipherDecryptor, with the same key-then-IV argument
        /// order.
        /// </summary>
        internal static object CreateCipherEncryptor(object a, object b, object c) { return ((System.Security.Cryptography.SymmetricAlgorithm)a).CreateEncryptor((byte[])b, (byte[])c); }

        /// <summary>
        /// Like ApplyEntryTransform, this forwards both arguments unchanged, here to ApplyLength.
        /// </summary>
        internal static void ApplyEntryLength(object a, long b) { ApplyLength(a, b); }

        internal static byte GetCryptoCheckValue(object a) { return ((ZipEntry)a).CryptoCheckValue; }

        /// <summary>
        /// Overwrites every element of the byte array b with random bytes, so the array's length
        /// alone sets how many are produced; a zero-length array is left as it is.
        /// </summary>
        internal static void FillRandomBytes(object a, object b)
        {
            // A fresh provider is created on each call, and the using block disposes of it on
            // exit, even when GetBytes throws.
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes((byte[])b);
            }
        }
    }
}

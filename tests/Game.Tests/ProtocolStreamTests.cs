/*
 * Checks that the protocol streams read back exactly what they write. Each test writes values with
 * one stream, builds a second stream from the resulting bytes and reads the values back in the
 * same order. Byte compression is checked by restoring the original bytes. The final test checks
 * that a base64 gzip reply is unpacked into text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

// The streams that the master-server and game protocols are written with.
public class ProtocolStreamTests
{
	[Fact]
	public void BinaryStreamRoundTripsEveryFieldKind ()
	{
		var w = new BinaryStream ();
		w.WriteByte (7);
		w.WriteInt16 (-1234);
		w.WriteUInt16 (65000);
		w.WriteInt32 (-123456789);
		w.WriteInt64 (1234567890123L);
		w.WriteFloat (3.5f);
		w.WriteDouble (-2.25);
		w.WriteBoolean (true);
		w.WriteString ("héllo");
		// The empty string must come back as an empty string, not null.
		w.WriteString ("");
		w.WriteVector3 (new Vector3 (1, -2, 3));
		w.WriteQuaternion (new Quaternion (0.1f, 0.2f, 0.3f, 0.9f));

		var r = new BinaryStream (w.GetBytes ());
		Assert.Equal (7, r.ReadByte ());
		Assert.Equal (-1234, r.ReadInt16 ());
		Assert.Equal (65000, r.ReadUInt16 ());
		Assert.Equal (-123456789, r.ReadInt32 ());
		Assert.Equal (1234567890123L, r.ReadInt64 ());
		Assert.Equal (3.5f, r.ReadFloat ());
		Assert.Equal (-2.25, r.ReadDouble ());
		Assert.True (r.ReadBoolean ());
		Assert.Equal ("héllo", r.ReadString ());
		Assert.Equal ("", r.ReadString ());
		var v = r.ReadVector3 ();
		Assert.Equal ((1f, -2f, 3f), (v.x, v.y, v.z));
		var q = r.ReadQuaternion ();
		Assert.Equal ((0.1f, 0.2f, 0.3f, 0.9f), (q.x, q.y, q.z, q.w));
		// Position equal to length proves every written byte was read, with nothing left over.
		Assert.Equal (r.length, r.position);
	}

	[Fact]
	public void CompressStripsTheRepeatedByteAndDecompressRestoresIt ()
	{
		var s = new BinaryStream ();
		s.WriteByte (9);
		// The runs of spaces give Compress a repeated byte to remove.
		s.Write ("a  b      c        ");
		byte[] plain = s.GetBytes ();

		// The check on index 0 shows that the leading byte written before the text stays
		// unchanged.
		s.Compress ((byte)' ', 1);
		Assert.True (s.IsCompressed);
		Assert.True (s.length < plain.Length);
		Assert.Equal (9, s.GetBytes () [0]);

		// Decompress is called with the same arguments as Compress, so the bytes match the plain
		// copy exactly.
		s.Decompress ((byte)' ', 1);
		Assert.Equal (plain, s.GetBytes ());
	}

	[Fact]
	public void BitSerializerWritesWhatItReadsBack ()
	{
		// This writer is created with a flag, while the reader is created from bytes. The same
		// Serialize(ref) calls then either store values or fill them in.
		var w = new BitSerializer (true);
		int i = 42; float f = 1.25f; string str = "team"; bool b = true;
		Vector3 v = new Vector3 (4, 5, 6); Quaternion q = Quaternion.identity; char c = 'x'; byte by = 200;
		w.Serialize (ref i); w.Serialize (ref f); w.Serialize (ref str); w.Serialize (ref b);
		w.Serialize (ref v); w.Serialize (ref q); w.Serialize (ref c); w.Serialize (ref by);

		var r = new BitSerializer (w.GetBytes ());
		int i2 = 0; float f2 = 0; string s2 = null; bool b2 = false;
		// These start values differ from the written ones, so the assertions prove each field was
		// overwritten.
		Vector3 v2 = Vector3.zero; Quaternion q2 = new Quaternion (); char c2 = ' '; byte by2 = 0;
		r.Serialize (ref i2); r.Serialize (ref f2); r.Serialize (ref s2); r.Serialize (ref b2);
		r.Serialize (ref v2); r.Serialize (ref q2); r.Serialize (ref c2); r.Serialize (ref by2);
		Assert.Equal ((42, 1.25f, "team", true, 'x', (byte)200), (i2, f2, s2, b2, c2, by2));
		Assert.Equal (v, v2);
		Assert.Equal (q.w, q2.w);
	}

	[Fact]
	public void UnZipReadsABase64GzipReply ()
	{
		var ms = new MemoryStream ();
		// Bytes are taken only after the using block disposes the gzip stream and flushes its
		// data. ToArray still works on the closed MemoryStream.
		using (var gz = new GZipStream (ms, CompressionMode.Compress))
			gz.Write (Encoding.UTF8.GetBytes ("{\"items\":[1,2]}"));
		Assert.Equal ("{\"items\":[1,2]}", CompressUtil.UnZip (Convert.ToBase64String (ms.ToArray ())));
	}
}

/*
 * Serializes values into a growable byte buffer and reads them back, with one cursor that reads
 * and writes share. Each Write method first calls IncrementWrite, which extends length and
 * reallocates the array when needed, then copies bytes at position and advances it. Each Read
 * method decodes at position and advances it; if it runs off the array it logs a warning and
 * returns a default value. Multi-byte values use BitConverter's native byte order when
 * IsLittleEndian is true and reversed order otherwise. Compress and Decompress rewrite everything
 * after an offset in place, and both leave position at that offset.
 */
using UnityEngine;
using System;
using System.Text;

public class BinaryStream
{ 
    /// <summary>
    /// Single cursor shared by reads and writes, so reading back what was just written means moving
    /// it back first.
    /// </summary>
    public int position;
    /// <summary>
    /// Count of bytes in use, which can be smaller than the backing array; spare capacity beyond it
    /// is never part of GetBytes output.
    /// </summary>
    public int length;
	/// <summary>
	/// When true, multi-byte values are copied in BitConverter's native order; when false they are
	/// byte-reversed. It defaults to the host's order, so setting it false on a little-endian
	/// machine gives big-endian data.
	/// </summary>
	public bool IsLittleEndian;
	
	/// <summary>
	/// Set by Compress and cleared by Decompress; nothing else here changes it.
	/// </summary>
	protected bool isCompressed;

    /// <summary>
    /// Capacity of bytes, kept apart from length so IncrementWrite can tell when to reallocate.
    /// </summary>
    private int datalength;
    private byte[] bytes;
    
    /// <summary>
    /// Wraps the given array without copying it, so writes inside its length change the caller's
    /// array until a write grows the buffer.
    /// </summary>
    public BinaryStream(byte[] thedata)
    {
        init(thedata);
    }
 
    /// <summary>
    /// Starts with 500 bytes of capacity and a length of 0, ready for writing.
    /// </summary>
    public BinaryStream()
    {
        bytes = new byte[500];  
		datalength = bytes.Length;
		IsLittleEndian = BitConverter.IsLittleEndian;
    }
    
    /// <summary>
    /// Wraps the UTF-8 bytes of s, with position at 0.
    /// </summary>
    public BinaryStream(string s)
    {
        byte[] tempBytes = Encoding.UTF8.GetBytes(s);
        init(tempBytes);
    }
    
    public bool IsCompressed {
        get {
            return isCompressed;
        }
    }

    /// <summary>
    /// Adopts the array as both content and capacity; position is left as it was.
    /// </summary>
    protected void init(byte[] thedata)
    {
        bytes = thedata;
        length = bytes.Length;
		datalength = bytes.Length;
		IsLittleEndian = BitConverter.IsLittleEndian;
    }
 
    /// <summary>
    /// Makes room for i more bytes at position. A write that ends inside the used range leaves
    /// length alone; otherwise length grows by i.
    /// </summary>
    private void IncrementWrite(int i)
    {
        if(position+i <= length)
            return;
        
        length += i;
        if(length > datalength)
        {
            // Doubles the largest of 500, the new length and the old capacity; for example,
            // capacity 500 and new length 504 give 1008. Only the first datalength bytes are
            // copied over.
            byte[] tempBytes = new byte[Mathf.Max(500,length,datalength)*2];       
            for(int n=0; n<datalength; n++)
            {
                tempBytes[n] = bytes[n];
            }

            bytes = tempBytes;
			datalength = bytes.Length;
        }
		
    }
	
	/// <summary>
	/// The reverse helpers copy 2, 4 or 8 bytes from startPosition into a new array in reverse
	/// order for the non-native read path. Past the array they throw IndexOutOfRangeException,
	/// which the Read methods catch.
	/// </summary>
	private byte[] ReverseBytesFromStream2(int startPosition) {
		byte[] temp = new byte[2];
		temp[0] = bytes[startPosition+1];
        temp[1] = bytes[startPosition];
        return temp;		
	}

	private byte[] ReverseBytesFromStream4(int startPosition) {
		byte[] temp = new byte[4];
		temp[0] = bytes[startPosition+3];
        temp[1] = bytes[startPosition+2];
        temp[2] = bytes[startPosition+1];
        temp[3] = bytes[startPosition];
        return temp;		
	}
		
	private byte[] ReverseBytesFromStream8(int startPosition) {
		byte[] temp = new byte[8];
		temp[0] = bytes[startPosition+7];
        temp[1] = bytes[startPosition+6];
        temp[2] = bytes[startPosition+5];
        temp[3] = bytes[startPosition+4];
        temp[4] = bytes[startPosition+3];
        temp[5] = bytes[startPosition+2];
        temp[6] = bytes[startPosition+1];
        temp[7] = bytes[startPosition];
        return temp;		
	}
		
    //Simple, dumb compression. Not good for compressing general data, rather a simpler method meant to compress data containing
    //LOTS of a single value which should be stripped out of the stream. Strings, as a bonus, will have a reduced length if a space is
    //passed as the strip char.
    public void Compress(byte stripByte, int offset = 0) {
        // Works from a copy of everything after offset and rewrites the stream from offset on. The
        // output is a series of groups, each a flag byte followed by the kept bytes of up to eight
        // inputs. Bits 7 down to 0 mark, in order, which inputs equalled stripByte and were
        // dropped. For example, with stripByte 0x20 the input 20 41 20 gives flag 0xA0 (bits 7 and
        // 5) and then 41, two bytes in all.
        byte[] data = new byte[length - offset];
        Array.Copy(bytes, offset, data, 0, length - offset);
        length = offset;
        position = offset;

        byte flagData = 0x00;
        byte theByte;
        int shiftPos = 0;
        int encodingPosition = position;
        
        for(int i = 0; i < data.Length; i++) {
            // The first input and every eighth one after it close the previous group by storing
            // its flag into the reserved slot, then reserve a new slot with a 0x00 placeholder. On
            // the first pass the store hits offset itself, and the placeholder then overwrites it.
            if(shiftPos == 0) {
                bytes[encodingPosition] = flagData;
                encodingPosition = position;
                WriteByte(0x00);
                shiftPos = 7;
                flagData = 0x00;
            } else {
                shiftPos -= 1;
            }
                
            theByte = data[i];
            if(theByte == stripByte) {
                flagData = (byte)((1 << shiftPos) | flagData);
            } else {
                WriteByte(theByte);
            }
        }
        
        // Stores the last group's flag; the loop only does this when a further input arrives.
        // Empty input leaves length at offset.
        bytes[encodingPosition] = flagData;
        isCompressed = true;
        position = offset;
    }
    
    public void Decompress(byte stripByte, int offset = 0) {
        if(length - offset <= 0) {
            Debug.LogWarning("No data to decompress!");
            return;
        }
        byte[] data = new byte[length - offset];
        Array.Copy(bytes, offset, data, 0, length - offset);
        // Output is rebuilt at offset from the copy, so it may grow longer than the input without
        // overwriting bytes still to be decoded.
        length = offset;
        position = offset;
        
        // Reads the format Compress writes, and data[0] is the first flag. For each following
        // byte, every set bit from the current shift downward emits stripByte. The first clear bit
        // means this byte is a kept value, so it is written and that bit is used up. If the bits
        // run out first, the byte is the next group's flag.
        byte flag = data[0];
        int shift = 7;
        
        for(int i = 1; i < data.Length; i++) {
            bool bypass = false;
            while(shift >= 0) {
                if(((byte)((1 << shift) & flag)) == 0) {
                    bypass = true;
                    shift -= 1;
                    break;
                } else {
                    WriteByte(stripByte);
                }
                shift -= 1;
            }

            if(bypass) {
                WriteByte(data[i]);
            } else if(shift < 0) {
                shift = 7;
                flag = data[i];
            }
        }
        // Emits stripByte for the set bits left in the last flag, while clear trailing bits emit
        // nothing, so a short last group ends cleanly. Tracing A0 41: bit 7 gives 20, bit 6 passes
        // 41 through, then this loop turns bit 5 into 20, giving 20 41 20 again.
        while(shift >= 0) {
            if(((byte)((1 << shift) & flag)) != 0) {
                WriteByte(stripByte);
            }
            shift -= 1;
        }
        isCompressed = false;
        position = offset;
    }
    
    public byte[] GetBytes() {
        // Returns a copy of the used bytes from 0 to length, whatever position is.
        byte[] data = new byte[length];
        Array.Copy(bytes, data, length);
        return data;
    }
    
    public byte[] GetBytes(int startIndex){
        // Copies the used bytes from startIndex up to length.
        byte[] data = new byte[length - startIndex];
        Array.ConstrainedCopy(bytes, startIndex, data, 0, data.Length);
        
        return data;
    }
    
    public byte[] GetRawBytes() {
        // Returns the backing array itself, spare capacity included. Changes to it alter the
        // stream, and a later write that grows the buffer replaces it.
        return bytes;
    }
    
    private void CopyBytestoBytes(byte[] srcBytes, byte[] dstBytes, int offset) {
        Array.ConstrainedCopy(srcBytes, 0, dstBytes, offset, srcBytes.Length);
    }
    
    /// <summary>
    /// Write a byte string
    /// </summary>
    public void Write(byte[] dataBytes, int dlength)
    {
        // Copies only the first dlength bytes of dataBytes and writes no length prefix, so a
        // reader must know the size, for example through Read(int).
        IncrementWrite(dlength);
        Array.ConstrainedCopy(dataBytes, 0, bytes, position, dlength);
        position += dlength;
    }
    
    public void Write(string s)
    {
        // Writes the raw UTF-8 bytes with no prefix, and an empty string writes nothing.
        if(s == String.Empty)
            return;

        byte[] sBytes = Encoding.UTF8.GetBytes(s);
        IncrementWrite(sBytes.Length);
        CopyBytestoBytes(sBytes, bytes, position);
        position += sBytes.Length;
    }
    
    /// <summary>
    /// Write a string prefixed with a 16 bit pointer of the string size.
    /// </summary>
    public void WriteString(string s)
    {
        // An empty string becomes a lone zero prefix, which ReadString turns back into
        // String.Empty.
        if(s == String.Empty) {
            this.WriteInt16(0);
            return;
        }
        byte[] sBytes = Encoding.UTF8.GetBytes(s);
        // The prefix counts UTF-8 bytes, not characters, so "é" counts as 2. WriteInt16 reserves
        // its own space, so IncrementWrite then covers only the body.
        this.WriteInt16((short)sBytes.Length);
        IncrementWrite(sBytes.Length);
        CopyBytestoBytes(sBytes, bytes, position);
        position += sBytes.Length;

    }

    /***** Unity stuff *****/
    
    public void WriteVector3(Vector3 v)
    {
        // Writes x, y and z as three 4-byte floats, 12 bytes in all.
        IncrementWrite(12);
        byte[] xb = BitConverter.GetBytes(v.x);
        byte[] yb = BitConverter.GetBytes(v.y);
        byte[] zb = BitConverter.GetBytes(v.z);

        // When true, each float's native bytes are copied straight; otherwise each 4-byte group is
        // reversed on its own, not the whole 12 bytes.
        if(IsLittleEndian) {
            bytes[position] = xb[0];
            bytes[position+1] = xb[1];
            bytes[position+2] = xb[2];
            bytes[position+3] = xb[3];
            bytes[position+4] = yb[0];
            bytes[position+5] = yb[1];
            bytes[position+6] = yb[2];
            bytes[position+7] = yb[3];
            bytes[position+8] = zb[0];
            bytes[position+9] = zb[1];
            bytes[position+10] = zb[2];
            bytes[position+11] = zb[3];
        }
        else
        {
            bytes[position] = xb[3];
            bytes[position+1] = xb[2];
            bytes[position+2] = xb[1];
            bytes[position+3] = xb[0];
            bytes[position+4] = yb[3];
            bytes[position+5] = yb[2];
            bytes[position+6] = yb[1];
            bytes[position+7] = yb[0];
            bytes[position+8] = zb[3];
            bytes[position+9] = zb[2];
            bytes[position+10] = zb[1];
            bytes[position+11] = zb[0];
        }
                                
        position += 12;
    }

    public void WriteQuaternion(Quaternion q)
    {		
        IncrementWrite(16);
        // Components go out in the order w, x, y, z, the same order ReadQuaternion reads.
        byte[] xb = BitConverter.GetBytes(q.w);
        byte[] yb = BitConverter.GetBytes(q.x);
        byte[] zb = BitConverter.GetBytes(q.y);
        byte[] wb = BitConverter.GetBytes(q.z);
		
        if(IsLittleEndian) {
            bytes[position] = xb[0];
            bytes[position+1] = xb[1];
            bytes[position+2] = xb[2];
            bytes[position+3] = xb[3];
            bytes[position+4] = yb[0];
            bytes[position+5] = yb[1];
            bytes[position+6] = yb[2];
            bytes[position+7] = yb[3];
            bytes[position+8] = zb[0];
            bytes[position+9] = zb[1];
            bytes[position+10] = zb[2];
            bytes[position+11] = zb[3];
            bytes[position+12] = wb[0];
            bytes[position+13] = wb[1];
            bytes[position+14] = wb[2];
            bytes[position+15] = wb[3];
        }
        else 
        {
            bytes[position] = xb[3];
            bytes[position+1] = xb[2];
            bytes[position+2] = xb[1];
            bytes[position+3] = xb[0];
            bytes[position+4] = yb[3];
            bytes[position+5] = yb[2];
            bytes[position+6] = yb[1];
            bytes[position+7] = yb[0];
            bytes[position+8] = zb[3];
            bytes[position+9] = zb[2];
            bytes[position+10] = zb[1];
            bytes[position+11] = zb[0];
            bytes[position+12] = wb[3];
            bytes[position+13] = wb[2];
            bytes[position+14] = wb[1];
            bytes[position+15] = wb[0];
            
        }
        
        position += 16;
    }
    
    /**** Basic Types *****/
    public void WriteFloat(float f)
    {
        // Every basic writer reserves its size, takes BitConverter's native bytes, and stores them
        // as they are or reversed according to IsLittleEndian.
        IncrementWrite(4);
        byte[] b = BitConverter.GetBytes(f);
        
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
			bytes[position+2] = b[2];
			bytes[position+3] = b[3];
		} else {
			bytes[position] = b[3];
			bytes[position+1] = b[2];
			bytes[position+2] = b[1];
			bytes[position+3] = b[0];
		}
		
        position += 4;
    }
    
    public void WriteDouble(double d)
    {
        IncrementWrite(8);
        byte[] b = BitConverter.GetBytes(d);
		
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
			bytes[position+2] = b[2];
			bytes[position+3] = b[3];
			bytes[position+4] = b[4];
			bytes[position+5] = b[5];
			bytes[position+6] = b[6];
			bytes[position+7] = b[7];
		} else {
			bytes[position] = b[7];
			bytes[position+1] = b[6];
			bytes[position+2] = b[5];
			bytes[position+3] = b[4];
			bytes[position+4] = b[3];
			bytes[position+5] = b[2];
			bytes[position+6] = b[1];
			bytes[position+7] = b[0];
		}
        position += 8;
    }
    
    public void WriteInt16(Int16 i)
    {
        IncrementWrite(2);
        byte[] b = BitConverter.GetBytes(i);
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
		} else {
			bytes[position] = b[1];
			bytes[position+1] = b[0];			
		}
        position += 2;
    }
    
    public void WriteUInt16(UInt16 i)
    {
        IncrementWrite(2);
        byte[] b = BitConverter.GetBytes(i);
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
		} else {
			bytes[position] = b[1];
			bytes[position+1] = b[0];			
		}
        position += 2;
    }

    public void WriteInt32(Int32 i)
    {
        IncrementWrite(4);
        byte[] b = BitConverter.GetBytes(i);
        
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
			bytes[position+2] = b[2];
			bytes[position+3] = b[3];
		} else {
			bytes[position] = b[3];
			bytes[position+1] = b[2];
			bytes[position+2] = b[1];
			bytes[position+3] = b[0];			
		}
        position += 4;
    }
    
    public void WriteInt64(Int64 i)
    {
		IncrementWrite(8);
        byte[] b = BitConverter.GetBytes(i);
				
		if(IsLittleEndian) {
			bytes[position] = b[0];
			bytes[position+1] = b[1];
			bytes[position+2] = b[2];
			bytes[position+3] = b[3];
			bytes[position+4] = b[4];
			bytes[position+5] = b[5];
			bytes[position+6] = b[6];
			bytes[position+7] = b[7];
		} else {
			bytes[position] = b[7];
			bytes[position+1] = b[6];
			bytes[position+2] = b[5];
			bytes[position+3] = b[4];
			bytes[position+4] = b[3];
			bytes[position+5] = b[2];
			bytes[position+6] = b[1];
			bytes[position+7] = b[0];			
		}
        position += 8;
    }
    
    public void WriteBoolean(bool b)
    {
        IncrementWrite(1);
        // Stored as a single byte, 0x01 or 0x00.
        if(b)
            bytes[position] = 0x01;
        else
            bytes[position] = 0x00;
            
        position += 1;
    }
    
    public void WriteByte(byte b)
    {
        IncrementWrite(1);
        bytes[position] = b;
        position += 1;
    }

    /***** Read Functions *****/
    
    /// <summary>
    /// Returns the remaining bytes.
    /// </summary>
    public byte[] Read()
    {
        // Returns everything from position to length and leaves position at length, so EOF becomes
        // true. It returns an empty array when position is already there.
        if(length-position <= 0)
            return new byte[0];
        
        byte[] data = new byte[length-position];
        for(int i=position; i<length; i++)
            data[i-position] = bytes[i];
        
        position = length;
        return data;
    }

    public byte[] Read(int size)
    {
        // Has no bounds handling, so a read past the end of the array throws
        // IndexOutOfRangeException to the caller.
        byte[] data = new byte[size];
        for(int i=position; i<(position+size); i++)
            data[i-position] = bytes[i];

        position += size;
        return data;
    }
    
    public float ReadFloat()
    {
        float v;
        // Only the array bounds trigger the catch, not length. The catch moves position to the
        // capacity, which is at least length, so EOF reports true, and returns 0. The other
        // readers follow the same pattern.
        try  {
			if(IsLittleEndian)
		        v = BitConverter.ToSingle(bytes,position);
			else
				v = BitConverter.ToSingle(ReverseBytesFromStream4(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0f;
		}
        position += 4;
        return v;
    }
    
    public double ReadDouble()
    {
        double v;
        try  {
			if(IsLittleEndian)
				v = BitConverter.ToDouble(bytes,position);
			else 
				v = BitConverter.ToDouble(ReverseBytesFromStream8(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 8;
        return v;
    }
    
    public Int16 ReadInt16()
    {
        short v;
        try  {
			if(IsLittleEndian)
		        v = BitConverter.ToInt16(bytes,position);
			else
				v = BitConverter.ToInt16(ReverseBytesFromStream2(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 2;
        return v;
    }
    
    public UInt16 ReadUInt16()
    {
        UInt16 v;
        try  {
			if(IsLittleEndian)
		        v = BitConverter.ToUInt16(bytes,position);
			else
				v = BitConverter.ToUInt16(ReverseBytesFromStream2(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 2;
        return v;
    }

    public Int32 ReadInt32()
    {
        Int32 v;
        try {
			if(IsLittleEndian)
        		v = BitConverter.ToInt32(bytes,position);
			else
				v = BitConverter.ToInt32(ReverseBytesFromStream4(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 4;
        return v;
    }
    
    public Int64 ReadInt64()
    {
        Int64 v;
		try  {
			if(IsLittleEndian)
	        	v = BitConverter.ToInt64(bytes,position);
			else
				v = BitConverter.ToInt64(ReverseBytesFromStream8(position),0);
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 8;
        return v;
    }
    
    public bool ReadBoolean()
    {
        byte b;
        try {
			// Any nonzero byte reads as true.
			b = bytes[position];
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return false;
		}
        position += 1;
        return b != 0x00;
    }
    
    public byte ReadByte()
    {
        byte b;
        try {
			b = bytes[position];
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return 0;
		}
        position += 1;
        return b;
    }
    
    public Vector3 ReadVector3()
    {
        Vector3 v;
        // If any component fails, the whole vector becomes Vector3.zero, and position jumps to the
        // capacity instead of advancing by 12.
        try {
			if(IsLittleEndian) {
		        v.x = BitConverter.ToSingle(bytes,position);
				v.y = BitConverter.ToSingle(bytes,position+4);
        		v.z = BitConverter.ToSingle(bytes,position+8);
			} else {
				v.x = BitConverter.ToSingle(ReverseBytesFromStream4(position),0);
				v.y = BitConverter.ToSingle(ReverseBytesFromStream4(position+4),0);
				v.z = BitConverter.ToSingle(ReverseBytesFromStream4(position+8),0);				
			}
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return Vector3.zero;
		}
        position += 12;
        return v;
    }
    
    public Quaternion ReadQuaternion()
    {
        Quaternion v;
        // Reads components in the order w, x, y, z. On failure it returns Quaternion.identity, not
        // a zero quaternion.
        try  {
			if(IsLittleEndian) {
		        v.w = BitConverter.ToSingle(bytes,position);
				v.x = BitConverter.ToSingle(bytes,position+4);
        		v.y = BitConverter.ToSingle(bytes,position+8);
				v.z = BitConverter.ToSingle(bytes,position+12);
			} else {
				v.w = BitConverter.ToSingle(ReverseBytesFromStream4(position),0);
				v.x = BitConverter.ToSingle(ReverseBytesFromStream4(position+4),0);
				v.y = BitConverter.ToSingle(ReverseBytesFromStream4(position+8),0);
				v.z = BitConverter.ToSingle(ReverseBytesFromStream4(position+12),0);
			}
		} catch (Exception e) {
			Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
			position = bytes.Length;
			return Quaternion.identity;
		}
        position += 16;
        return v;
    }
    
    public string ReadString()
    {
        // ReadInt16 has already moved past the 2-byte prefix, so a zero size returns at once with
        // position just after it. A prefix read that fails also gives 0, and so String.Empty.
        short size = ReadInt16();
        if(size == 0)
            return String.Empty;

        string s;
        try
        {
            // GetString throws when size is negative or the range passes the end of the array;
            // both cases land in the catch.
            s = Encoding.UTF8.GetString(bytes,position,size);
        } 
        catch (Exception e) {
            Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
            position = bytes.Length;
            return String.Empty;
        }
        position += size;
        return s;
    }

    public string ReadLongString()
    {
        // Works like ReadString but with a 4-byte Int32 length prefix.
        int size = ReadInt32();
        if(size == 0)
            return String.Empty;
        
        string s;
        try
        {
            s = Encoding.UTF8.GetString(bytes,position,size);
        } 
        catch (Exception e) {
            Debug.LogWarning("Reached end of stream("+bytes.Length+"): "+e.Message);
            position = bytes.Length;
            return String.Empty;
        }
        position += size;
        return s;
    }

    public string StringValue(int start, int size) {
		// Decodes any range of the backing array without moving position; out-of-range arguments
		// throw from GetString.
		return Encoding.UTF8.GetString(bytes,start,size);
    }

    // Check for End of File
    public bool EOF() {
		// Measured against length, the count of bytes in use, not the array capacity.
		return position >= length;
    }
}

/*
 * Reads or writes ints, shorts, floats, vectors, quaternions, strings, bools, chars and bytes
 * through one Serialize(ref value) call per type, so one routine serves both sending and
 * receiving. When built on a BitStream, every call forwards to it; otherwise values go through the
 * BinaryStream base buffer. In delta mode, values tagged with an id are sent as one byte per
 * component. That byte holds the change from a per-id baseline, which writer and reader update
 * identically. Every syncTime seconds the writer's InitWriteMode starts a sync pass that sends
 * full values and resets the baselines. Reader and writer must agree on sync passes and call
 * Serialize in the same order with the same ids and precisions, or the byte layouts diverge.
 */
using UnityEngine;
using System;

/// <summary>
/// Bit serializer. Serializes ints, floats, quaternions, vector3s, and strings
/// Uses Unity 4.3 BitStreams if they exist, if not then use bitStream
/// </summary>
public class BitSerializer : BinaryStream {
	
	/// <summary>
	/// If false, then force sync if serializing too slow for id
	/// Otherwise let it happen but only send lower precision
	/// </summary>
	public bool noForceSync;
	
	/// <summary>
	/// Stream to read/write
	/// </summary>
	private BitStream bitStream;
 
	/// <summary>
	/// Is data delta compressed?
	/// </summary>
	private bool _isDeltaCompressed;
	
	/// <summary>
	/// Reading?
	/// </summary>
	private bool _isReading;
	
	/// <summary>
	/// Writing?
	/// </summary>
	private bool _isWriting;
	
	/// <summary>
	/// Is reading needed
	/// </summary>
	private bool requiresReading;
	
	/// <summary>
	/// Became true every syncTime seconds
	/// </summary>
	private bool _isSyncing;
	
	/// <summary>
	/// How often to force a sync for full data compression
	/// </summary>
	public float syncTime = 5;
	/// <summary>
	/// Time.time at which the writer next switches to a sync pass. It starts at 0, so the first
	/// write pass after start-up syncs, and a stale id sets it back to 0 to force one.
	/// </summary>
	private float nextSyncTime;
	
	#region Delta compression variables
	/// <summary>
	/// Reading timestamps for floats and ints
	/// </summary>
	private float[] lastReadTime;
 
	/// <summary>
	/// writing timestamps for floats and ints
	/// </summary>
	private float[] lastWriteTime;
	
	/// <summary>
	/// reading data for floats and ints
	/// </summary>
	private float[] lastRead;
 
	/// <summary>
	/// writing data for floats and ints
	/// </summary>
	private float[] lastWrite;
	
	/// <summary>
	/// reading data for vector3s
	/// </summary>
	private Vector3[] lastRead_v;
 
	/// <summary>
	/// writing data for vector3s
	/// </summary>
	private Vector3[] lastWrite_v;
	
	#endregion
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BitSerializer"/> class.
	/// </summary>
	/// <param name='data'>
	/// Buffer.
	/// </param>
	/// <param name='write'>
	/// True if writing (serializing)
	/// </param>
	/// <param name='deltaCompression'>
	/// True if delta compressed data. Only supported by floats, vector3s, and ints
	/// Quaternions are rotated to only xyz (axises) rather than all xyzw
	/// </param>
	public BitSerializer(byte[] data, bool write = false, bool deltaCompression = false) : base(data) {
		_isReading = !write;
		_isWriting = write;
		_isDeltaCompressed = deltaCompression;
		// Read arrays are always allocated in delta mode, but write arrays only for a writer.
		// InitWriteMode allocates the write arrays later if a reader is switched to writing.
		if (deltaCompression) {
			InitDeltaCompression(write);
		}
	}
	
	/// <summary>
	/// Empty constructor, used for internal streams
	/// </summary>
	public BitSerializer(bool write, bool deltaCompression = false) {
		_isReading = !write;
		_isWriting = write;
		_isDeltaCompressed = deltaCompression;
		if (deltaCompression) {
			InitDeltaCompression(write);
		}

	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="BitSerializer"/> class.
	/// Uses a predefined bitstream instead of instaniating one itself
	/// </summary>
	/// <param name='bitstream'>
	/// If networkview state synchronization is on this will never be null, b is uninstantiated
	/// </param>
	public BitSerializer(BitStream b) {
		// A BitStream-backed serializer never allocates delta arrays and leaves delta mode off,
		// since every Serialize overload forwards to the stream before reaching any delta branch.
		bitStream = b;
		_isReading = b.isReading;
		_isWriting = b.isWriting;
	}
	
	public bool isReading {
		get {
			return _isReading;
		} private set {
			_isReading = value;
		}
	}
	
	public bool isWriting {
		get {
			return _isWriting;
		} private set {
			_isWriting = value;
		}
	}
	
	/// <summary>
	/// isDeltaCompressed is true if data is smartly compressed
	/// Only applicable to floats, vector3s, and ints
	/// Other formats will always be encodec
	/// </summary>
	public bool isDeltaCompressed {
		get {
			return _isDeltaCompressed;
		} private set {
			_isDeltaCompressed = value;
		}
	}
	
	public bool isSyncing {
		get {
			return _isSyncing;
		} private set {
			_isSyncing = value;
		}
	}
	
	/// <summary>
	/// Loads a new buffer into an existing bitbuffer
	/// </summary>
	/// <param name='data'>
	/// </param>
	public void Load(byte[] data) {
		init(data);
	}
	
	public void Load(BitStream b) {
		bitStream = b;
		_isReading = b.isReading;
		_isWriting = b.isWriting;
		// Base buffer state is reset even though bitStream now takes every call; delta arrays and
		// sync state are left as they were.
		position = 0;
		length = 0;
		isCompressed = false;
	}
	
	/// <summary>
	/// Init delta compression serialization
	/// </summary>
	private void InitDeltaCompression(bool write) {
		// The sizes set the id limits: below 50 for ints, shorts and floats, below 30 for Vector3
		// values. Vector3 ids still index these 50-entry timestamp arrays, so an id used by both a
		// float and a Vector3 shares one timestamp.
		lastReadTime = new float[50];
		lastRead = new float[50];
		lastRead_v = new Vector3[30];
		
		if (write) {
			lastWriteTime = new float[50];
			lastWrite = new float[50];
			lastWrite_v = new Vector3[30];
		}
	}
	
	/// <summary>
	/// Inits the stream as write mode and isReadNeeded = true
	/// allowing reading to occur at the same time as writing
	/// on any received data
	/// so a client or server can update a stream based on
	/// internal data without overwriting data
	/// </summary>
	/// <param name='sync'>
	/// forces a sync to occur on next serialization
	/// </param>
	public void InitRelayMode(bool sync = false) {
		InitWriteMode(true, sync);
		// Set after InitWriteMode, which clears it. While it is set, a delta write whose id has
		// not been read for more than 1.5 s is refused, so a relay only forwards values it is
		// still receiving.
		requiresReading = true;
	}

	/// <summary>
	/// Override the current write mode and auto resets position
	/// Used to switch between serialization and deserialization
	/// W/o creating a new stream
	/// </summary>
	/// <param name='write'>
	/// </param>
	/// <param name='sync'>
	/// Override sync mode if !write
	/// </param>
	public void InitWriteMode(bool write, bool sync = false) {
		_isReading = !write;
		_isWriting = write;
		requiresReading = false;
		position = 0;
		length = 0;
		isCompressed = false;
 
		if (isDeltaCompressed) {
			//isWriting: is syncing? Sync every syncTime s
			if (write) {
				// Covers a serializer built as a reader with delta compression, which has no write
				// arrays yet.
				if (lastWrite == null) {
					lastWriteTime = new float[50];
					lastWrite = new float[50];
					lastWrite_v = new Vector3[30];
				}
				_isSyncing = false;
				// Example: with syncTime 5 and Time.time 12.3 past nextSyncTime, this pass syncs
				// and the next sync comes after 17.3.
				if (Time.time > nextSyncTime) {
					nextSyncTime = Time.time + syncTime;
					_isSyncing = true;
				}
			} else {
				//Since reading is driven by server remote clients set
				//by server
				_isSyncing = sync;
			}
		}
	}

	#region Delta compression private methods
	/// <summary>
	/// Writes the delta int, i - id
	/// </summary>
	/// <param name='i'>
	/// </param>
	/// <param name='id'>
	/// </param>
	private void WriteDeltaInt(int i, int id) {
		// The baseline moves by the clamped delta rather than to i, so it tracks exactly what
		// ReadDeltaInt will rebuild. Example: baseline 990 and i 1000 give delta 10 and byte 138.
		// A jump of 300 sends only 127, and the gap closes over later passes.
		int delta = Mathf.Clamp((int)(i - lastWrite[id]), -128, 127);
		lastWrite[id] += delta;
		WriteByte((byte)(delta + 128));
	}
 
	/// <summary>
	/// Reads the delta int, lastInt + id
	/// </summary>
	/// <returns>
	/// The delta int.
	/// </returns>
	/// <param name='id'>
	/// </param>
	private int ReadDeltaInt(int id) {
		lastRead[id] += (ReadByte() - 128);
		return (int)lastRead[id];
	}
	
	/// <summary>
	/// Writes the delta float, f - id
	/// </summary>
	/// <param name='f'>
	/// </param>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	private void WriteDeltaFloat(float f, int precision, int id) {
		// The (int) cast truncates toward zero, and the baseline then moves by the quantised step
		// the reader will add. Example with precision 10: baseline 2.0 and f 2.37 give 3.7, delta
		// 3, byte 131, and both sides end at 2.3. One pass moves at most 12.7 units.
		int delta = Mathf.Clamp((int)((f - lastWrite[id]) * precision), -128, 127);
		lastWrite[id] += delta / (float)precision;
		WriteByte((byte)(delta + 128));
	}
 
	/// <summary>
	/// Reads the delta float, lastFloat + id
	/// </summary>
	/// <returns>
	/// The delta float.
	/// </returns>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	private float ReadDeltaFloat(int precision, int id) {
		// Subtracting 128 undoes the writer's offset, so byte 131 at precision 10 adds 0.3.
		lastRead[id] += (ReadByte() - 128f) / precision;
		return lastRead[id];
	}
	
	/// <summary>
	/// Writes the delta vector3, v - id
	/// </summary>
	/// <param name='v'>
	/// </param>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	private void WriteDeltaVector3(Vector3 v, int precision, int id) {
		// Each axis is quantised and clamped on its own, so a large move on one axis does not
		// limit the others.
		int delta = Mathf.Clamp((int)((v.x - lastWrite_v[id].x) * precision), -128, 127);
		lastWrite_v[id].x += delta / (float)precision;
		WriteByte((byte)(delta + 128));
 
		delta = Mathf.Clamp((int)((v.y - lastWrite_v[id].y) * precision), -128, 127);
		lastWrite_v[id].y += delta / (float)precision;
		WriteByte((byte)(delta + 128));
 
		delta = Mathf.Clamp((int)((v.z - lastWrite_v[id].z) * precision), -128, 127);
		lastWrite_v[id].z += delta / (float)precision;
		WriteByte((byte)(delta + 128));
	}
 
	/// <summary>
	/// Reads the delta vector3, lastVector3 + id
	/// </summary>
	/// <returns>
	/// The delta vector3.
	/// </returns>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	private Vector3 ReadDeltaVector3(int precision, int id) {
		// Axes are read in x, y, z order to match WriteDeltaVector3.
		lastRead_v[id].x += (ReadByte() - 128f) / precision;
		lastRead_v[id].y += (ReadByte() - 128f) / precision;
		lastRead_v[id].z += (ReadByte() - 128f) / precision;
		return lastRead_v[id];
	}
	
	/// <summary>
	/// Writes the delta quaternion as euler angles
	/// </summary>
	/// <param name='q'>
	/// </param>
	private void WriteDeltaQuaternion(Quaternion q) {
		// This form has no baseline: each Euler angle in the 0–360 range is scaled into one byte,
		// a step of about 1.41 degrees. For example, 90 degrees writes 63 and reads back as about
		// 88.9.
		Vector3 euler = q.eulerAngles;
		WriteByte((byte)(euler.x / 360f * 255f));
		WriteByte((byte)(euler.y / 360f * 255f));
		WriteByte((byte)(euler.z / 360f * 255f));
	}
	
	/// <summary>
	/// Reads the delta quaternion.
	/// </summary>
	/// <returns>
	/// The delta quaternion.
	/// </returns>
	private Quaternion ReadDeltaQuaternion() {
		Vector3 euler;
		euler.x = (float)ReadByte() / 255 * 360;
		euler.y = (float)ReadByte() / 255 * 360;
		euler.z = (float)ReadByte() / 255 * 360;
		return Quaternion.Euler(euler);
	}
	
	#endregion
	
	/// <summary>
	/// Serialize the specified int, i and id for delta compression
	/// id must be < 50
	/// </summary>
	/// <param name='i'>
	/// </param>
	/// <param name='id'>
	/// </param>
	public bool Serialize(ref int i, int id = -1) {
		// The range check runs only on sync passes, and id -1 passes it. A false return means
		// nothing was read or written for this value.
		if (_isDeltaCompressed && _isSyncing) {
			if (id >= lastRead.Length) {
				LogMgr.LogError("Serialize id out of range: " + id);
				return false;
			}
		}
		
		// The BitStream path ignores id and all delta state.
		if (bitStream != null) {
			bitStream.Serialize(ref i);
		} else if (_isReading) {
			/* read uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				// Full four-byte read. On a sync pass with an id it also resets the baseline, so
				// later deltas build on the exact value.
				i = ReadInt32();
				if (_isSyncing && id != -1) {
					lastRead[id] = i;
					lastReadTime[id] = Time.time;
				}
			} else {
				// A single byte, valid only if the writer took the delta branch for the same id at
				// the same position.
				i = ReadDeltaInt(id);
				lastReadTime[id] = Time.time;
			}
		} else if (_isWriting) {
			
			// Relay check: a value not read for more than 1.5 s is refused without writing, and
			// the caller is told through the false return.
			if (requiresReading && _isDeltaCompressed && id != -1 && Time.time - lastReadTime[id] > 1.5f) {
				return false;
			}
			
			/* write uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				WriteInt32(i);
				if (_isSyncing && id != -1) {
					lastWrite[id] = i;
					lastWriteTime[id] = Time.time;
				}
			} else {
				//hasn't serialized in a long time, force sync
				if (!noForceSync && Time.time - lastWriteTime[id] > 1.5f) {
					// A delta after more than 1.5 s of silence for this id is refused, and
					// nextSyncTime is set to 0 so the next InitWriteMode(true) starts a sync pass.
					// With noForceSync the delta is written anyway from the old baseline, and the
					// clamping may need several passes to catch up.
					nextSyncTime = 0;
					return false;
				}
				WriteDeltaInt(i, id);
				lastWriteTime[id] = Time.time;
			}
		}
		return true;
	}
 
	/// <summary>
	/// Serialize the specified float, f with id and precision = 10
	/// See below
	/// </summary>
	public bool Serialize(ref float f, int id = -1) {
		// The default precision of 10 gives 0.1-unit steps in delta mode.
		return Serialize(ref f, 10, id);
	}
	
	/// <summary>
	/// Serialize the specified float, f, precision, and id for delta compression
	/// id must be < 50
	/// </summary>
	/// <param name='f'>
	/// </param>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	public bool Serialize(ref float f, int precision, int id) {
		if (_isDeltaCompressed && _isSyncing) {
			if (id >= lastRead.Length) {
				LogMgr.LogError("Serialize id out of range: " + id);
				return false;
			}
		}
		
		if (bitStream != null) {
			bitStream.Serialize(ref f);
		} else if (_isReading) {
			/* read uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				f = ReadFloat();
				if (_isSyncing && id != -1) {
					lastRead[id] = f;
					lastReadTime[id] = Time.time;
				}
			} else {
				// The value is quantised to 1/precision, so it can trail the writer's true value
				// by under one step, and by more while a clamped jump is still closing.
				f = ReadDeltaFloat(precision, id);
				lastReadTime[id] = Time.time;
			}
		} else if (_isWriting) {
			if (requiresReading && _isDeltaCompressed && id != -1 && Time.time - lastReadTime[id] > 1.5f) {
				return false;
			}
			
			/* write uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				WriteFloat(f);
				if (_isSyncing && id != -1) {
					lastWrite[id] = f;
					lastWriteTime[id] = Time.time;
				}
			} else {
 				//hasn't serialized in a long time, force sync
 				//tell serialize caller this fact since any further syncs will be slow
				if (!noForceSync && Time.time - lastWriteTime[id] > 1.5f) {
					nextSyncTime = 0;
					return false;
				}
				// The precision must equal the one the reader passes for this id, or the reader
				// scales the byte wrongly.
				WriteDeltaFloat(f, precision, id);
				lastWriteTime[id] = Time.time;
			}
		}
		return true;
	}

	/// <summary>
	/// Serialize the specified int16, sh, and id for delta compression
	/// id must be < 50
	/// </summary>
	/// <param name='sh'>
	/// </param>
 	/// <param name='id'>
	/// </param>
	public bool Serialize(ref short sh, int id = -1) {
		if (_isDeltaCompressed && _isSyncing) {
			if (id >= lastRead.Length) {
				LogMgr.LogError("Serialize id out of range: " + id);
				return false;
			}
		}
		
		if (bitStream != null) {
			bitStream.Serialize(ref sh);
		} else if (_isReading) {
			/* read uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				// Shorts use 2 bytes when sent in full and 1 byte as a delta. Their deltas share
				// ReadDeltaInt and the same baselines as ints.
				sh = ReadInt16();
				if (_isSyncing && id != -1) {
					lastRead[id] = sh;
					lastReadTime[id] = Time.time;
				}
			} else {
				sh = (short)ReadDeltaInt(id);
				lastReadTime[id] = Time.time;
			}
		} else if (_isWriting) {
			if (requiresReading && _isDeltaCompressed && id != -1 && Time.time - lastReadTime[id] > 1.5f) {
				return false;
			}
			
			/* write uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				WriteInt16(sh);
				if (_isSyncing && id != -1) {
					lastWrite[id] = sh;
					lastWriteTime[id] = Time.time;
				}
			} else {
				//hasn't serialized in a long time, force sync
				if (!noForceSync && Time.time - lastWriteTime[id] > 1.5f) {
					nextSyncTime = 0;
					return false;
				}
				WriteDeltaInt(sh, id);
				lastWriteTime[id] = Time.time;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Serialize the specified uint16, sh, and id for delta compression
	/// id must be < 50
	/// </summary>
	/// <param name='sh'>
	/// </param>
 	/// <param name='id'>
	/// </param>
	public bool Serialize(ref ushort sh, int id = -1) {
		if (_isDeltaCompressed && _isSyncing) {
			if (id >= lastRead.Length) {
				LogMgr.LogError("Serialize id out of range: " + id);
				return false;
			}
		}
		
		if (bitStream != null) {
			// The bits travel as a short and are cast back: 65535 goes out as -1 and returns as
			// 65535.
			short s = (short)sh;
			bitStream.Serialize(ref s);
			sh = (ushort)s;
		} else if (_isReading) {
			/* read uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				sh = ReadUInt16();
				if (_isSyncing && id != -1) {
					lastRead[id] = sh;
					lastReadTime[id] = Time.time;
				}
			} else {
				sh = (ushort)ReadDeltaInt(id);
				lastReadTime[id] = Time.time;
			}
		} else if (_isWriting) {
			if (requiresReading && _isDeltaCompressed && id != -1 && Time.time - lastReadTime[id] > 1.5f) {
				return false;
			}
			
			/* write uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				WriteUInt16(sh);
				if (_isSyncing && id != -1) {
					lastWrite[id] = sh;
					lastWriteTime[id] = Time.time;
				}
			} else {
				//hasn't serialized in a long time, force sync
				if (!noForceSync && Time.time - lastWriteTime[id] > 1.5f) {
					nextSyncTime = 0;
					return false;
				}
				WriteDeltaInt(sh, id);
				lastWriteTime[id] = Time.time;
			}
		}
		return true;
	}
 
	/// <summary>
	/// Serialize the specified string, s
	/// </summary>
	/// <param name='s'>
	/// </param>
	public void Serialize(ref string s) {
		
		//can't serialize strings using new bitstreams
		//since bitstreams only support streaming, not arrays
		if (bitStream != null) {
			// Logs an error and leaves s unchanged.
			LogMgr.LogError("String serialization not supported for legacy networking!");
		} else if (_isReading) {
			s = ReadString();
		} else if (_isWriting) {
			WriteString(s);
		}
	}
	
	/// <summary>
	/// Serialize the specified bool, b
	/// </summary>
	/// <param name='b'>
	/// </param>
	public void Serialize(ref bool b) {
		if (bitStream != null) {
			bitStream.Serialize(ref b);
		} else if (_isReading) {
			b = ReadBoolean();
		} else if (_isWriting) {
			WriteBoolean(b);
		}
	}
 
	/// <summary>
	/// Serialize the specified vector3, v with id and default precision
	/// See below
	/// </summary>
	public bool Serialize(ref Vector3 v, int id = -1) {
		return Serialize(ref v, 10, id);
	}
	
	/// <summary>
	/// Serialize the specified vector3, v, precision and id for delta compression
	/// id must be < 30
	/// </summary>
	/// <param name='v'>
	/// </param>
	/// <param name='precision'>
	/// </param>
	/// <param name='id'>
	/// </param>
	public bool Serialize(ref Vector3 v, int precision, int id) {
		if (_isDeltaCompressed && _isSyncing) {
			// The check uses the 30-entry Vector3 baselines rather than the 50-entry float ones.
			if (id >= lastRead_v.Length) {
				LogMgr.LogError("Serialize id out of range: " + id);
				return false;
			}
		}
		
		if (bitStream != null) {
			bitStream.Serialize(ref v);
		} else if (_isReading) {
			/* read uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				v = ReadVector3();
				if (_isSyncing && id != -1) {
					lastRead_v[id] = v;
					lastReadTime[id] = Time.time;
				}
			} else {
				v = ReadDeltaVector3(precision, id);
				lastReadTime[id] = Time.time;
			}
		} else if (_isWriting) {
			if (requiresReading && _isDeltaCompressed && id != -1 && Time.time - lastReadTime[id] > 1.5f) {
				return false;
			}
			
			/* write uncompressed new if
			 * !delta compressed
			 * OR
			 * is sync point
			 * OR
			 * unsynced serialization, no custom id
			 */
			if (!_isDeltaCompressed || _isSyncing || id == -1) {
				WriteVector3(v);
				if (_isSyncing && id != -1) {
					lastWrite_v[id] = v;
					lastWriteTime[id] = Time.time;
				}
			} else {
				//hasn't serialized in a long time, force sync
				if (!noForceSync && Time.time - lastWriteTime[id] > 1.5f) {
					nextSyncTime = 0;
					return false;
				}
				WriteDeltaVector3(v, precision, id);
				lastWriteTime[id] = Time.time;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Serialize the specified quaternion, q
	/// </summary>
	/// <param name='q'>
	/// </param>
	public void Serialize(ref Quaternion q) {
		if (bitStream != null) {
			bitStream.Serialize(ref q);
		} else if (_isReading) {
			// Quaternions have no id or baseline. Delta mode only swaps the full form for the
			// three-byte Euler form, still chosen by the sync flag.
			if (!_isDeltaCompressed || _isSyncing) {
				q = ReadQuaternion();	
			} else {
				q = ReadDeltaQuaternion();
			}
		} else if (_isWriting) {
			if (!_isDeltaCompressed || _isSyncing) {
				WriteQuaternion(q);
			} else {
				WriteDeltaQuaternion(q);
			}
		}
	}
	
	/// <summary>
	/// Serialize the specified character, c
	/// </summary>
	/// <param name='c'>
	/// </param>
	public void Serialize(ref char c) {
		if (bitStream != null) {
			bitStream.Serialize(ref c);
		} else if (_isReading) {
			// One byte per char, so only the low 8 bits survive: 'é' (233) round-trips, but code
			// points above 255 do not.
			c = (char)ReadByte();
		} else if (_isWriting) {
			WriteByte((byte)c);
		}
	}
 
	/// <summary>
	/// Serialize the specified byte, b
	/// </summary>
	/// <param name='b'>
	/// </param>
	public void Serialize(ref byte b) {
		if (bitStream != null) {
			// Bytes cross the BitStream as chars and are cast back.
			char c = (char)b;
			bitStream.Serialize(ref c);
			b = (byte)c;
		} else if (_isReading) {
			b = ReadByte();
		} else if (_isWriting) {
			WriteByte(b);
		}
	}
}

/*
 * Saves primitive fields of C# objects to one file through reflection and loads them back. On an
 * OUT stream each Marshall call appends a presence byte, a 4-byte FNV-1a hash of the class name,
 * field type codes and field names, then the field values. Finish pads the bytes, prepends a hash
 * of the whole stream, optionally encodes them with MarshallEncrypt and writes the file. On an IN
 * stream the constructor reads, decodes and checks the file, and Unmarshall calls consume it
 * through one shared read offset, so they must follow the Marshall order, types and options
 * exactly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelreDor {

//! Marshall Strream type for binary serialization
//! MarshallFile provides an interface to binary serialize a C# object and save it to disk.
//! The class requires a save file path and operates in two different stream modes, IN and OUT and
//! a stream is committed to save after ending the streaming session.  There is basic signature
//! validation of each class and a checksum of the whole stream, providing tamper resistance.
public class MarshallFile {
		/// <summary>
		/// Set true only when the constructor reaches its end. Any early return (missing file,
		/// wrong key length, file shorter than 8 bytes, hash mismatch outside recovery) leaves it
		/// false, which Valid reports.
		/// </summary>
		bool                m_bValid;
		
		/// <summary>
		/// Stays open only on OUT streams, between construction and Finish or Destroy. An IN stream
		/// reads the whole file in the constructor and closes it at once.
		/// </summary>
		FileStream          m_oFile;
		/// <summary>
		/// Left at its default, STREAM_IN, when the constructor returns early, so an instance that
		/// failed to construct still refuses Marshall calls.
		/// </summary>
		StreamType          m_eStreamType;
		
		/// <summary>
		/// Holds the whole stream. On IN it is the decoded file including its leading 4-byte hash.
		/// On OUT it holds only the appended records until Finish pads them and inserts the hash at
		/// the front.
		/// </summary>
		List <Byte>         m_oData = new List<Byte>();  //!< Stream data
		/// <summary>
		/// Only Read advances it and nothing moves it back, so each stored value can be consumed
		/// once per instance.
		/// </summary>
		int                 m_nReadOffset = 4; //!< Current stream read position. first four bytes always checksum
	
		/// <summary>
		/// Null when no key was given, in which case bytes are written and read without any
		/// encoding step.
		/// </summary>
		MarshallEncrypt     m_oEncoder;

		/// <summary>
		/// Fixed once in the constructor. IN allows only Unmarshall; OUT allows only Marshall and
		/// makes Finish write the file.
		/// </summary>
		public enum StreamType {
			STREAM_IN,
			STREAM_OUT
	    }

    //! Construct an instance of MarshallFile which acts as a container
    //! for serialized data.
    //! \param sFileName Filepath (relative or absolute) to the serialize file
    //! \param eStreamType Stream operation type
    //! \param oEncryptKey Key used to encrypt and decrypt serialized data before saving
    //! and loading from file.
    //! \param p_isRecovery Skip hash validation when recovering data
		public MarshallFile(String sFileName, StreamType eStreamType, Byte[] oEncryptKey, Boolean p_isRecovery) {
			// A missing input file does not throw: the instance just stays invalid with empty
			// data.
			if(eStreamType == StreamType.STREAM_IN && !File.Exists(sFileName)) {
				DebugPrint(sFileName + " does not exist.  Skipping load.");
                Debug.Log(sFileName + " does not exist.  Skipping load.");
				return;	
			}

			// A key of any length other than 16 stops construction before any file is touched. A
			// null key is accepted and means no encoding.
			if(oEncryptKey != null && oEncryptKey.Length != 16) {
				DebugPrint("Encryption Key must be 16 bytes");
				return;
			}

			if(oEncryptKey != null) {
				m_oEncoder = new MarshallEncrypt(oEncryptKey);
			}
			// FileMode.Create truncates an existing file right away, so on an OUT stream the
			// previous contents are emptied here, not at Finish. If Destroy is called instead of
			// Finish, the file is left empty.
			m_oFile = File.Open(sFileName, eStreamType == StreamType.STREAM_IN ? FileMode.Open : FileMode.Create);

			if(eStreamType == StreamType.STREAM_IN) {
				if(m_oFile == null) {
                    Debug.Log("Marshal file " + sFileName + " failed to open");
					DebugPrint("Marshal file " + sFileName + " failed to open");
					return;
				}

				if(m_oFile.Length < 8) {  // At least meta data and string length should be here
                    Debug.Log("Marshal file " + sFileName + " is corrupt or empty");
					DebugPrint("Marshal file " + sFileName + " is corrupt or empty");
					return;
				}

				byte[] oByteBuffer = new byte[m_oFile.Length];
				// The whole file goes into one buffer and the handle is closed, so every later
				// read works on memory only.
				m_oFile.Read(oByteBuffer, 0, oByteBuffer.Length);
				m_oFile.Close();
				m_oFile = null;

				if(m_oEncoder != null) {
					// Decoding must come before the hash check, because Finish computed the stored
					// hash before encoding.
					m_oEncoder.DecodeBytes(oByteBuffer);
				}

				m_oData.AddRange(oByteBuffer);

				// The hash covers every byte after the first four, padding included. This matches
				// what Finish hashed just before it inserted the hash at the front.
				byte[] oGenHash = FNV_Hash(m_oData.GetRange(4, m_oData.Count - 4).ToArray());
				byte[] oSavedHash = m_oData.GetRange(0, 4).ToArray();

				// Validate buffer contents to ensure it hasn't been mangled by invalid serialization or tampering
				for(int i = 0; i < 4; ++i) {
					// With p_isRecovery true a mismatch is ignored and construction completes as
					// valid. Without it, any differing byte returns early with m_bValid false even
					// though m_oData is already filled.
					if(oGenHash[i] != oSavedHash[i] && p_isRecovery ==false) {
						DebugPrint("Hash Mismatch!");
                        Debug.Log("Hash Mismatch!");
						return;
					}
				}
			}

			m_eStreamType = eStreamType;
			m_bValid = true;
		}

		/// <summary>
		/// Reports whether construction completed; callers can test it before calling Marshall or
		/// Unmarshall.
		/// </summary>
		public bool Valid {
			get { 
				return m_bValid;
			}
		}
	
		/// <summary>
		/// Forwards to ELREBEXDebug.vLog; most failure paths log both through this and through
		/// Unity's Debug.Log.
		/// </summary>
		void DebugPrint(String sStr) {
			ELREBEXDebug.vLog(sStr);
		}

		/// <summary>
		/// 32-bit FNV-1a. Start from the offset basis, then for each byte XOR it in and multiply by
		/// the FNV prime, wrapping at 32 bits in the default unchecked context. An empty chunk
		/// returns the offset basis. The 4 result bytes come out in the machine's byte order, and
		/// both the writer and the reader compare them byte by byte.
		/// </summary>
		byte [] FNV_Hash(byte [] oChunk) {
			UInt32 hash = 2166136261;
			for (int i = 0; i < oChunk.Length; ++i) {
				hash = hash ^ oChunk[i];
				hash = hash * 16777619;
			}
			return BitConverter.GetBytes(hash);
		}

		//! Close the stream to the savedata file and ensure that unwritten changes are committed to file
		public void Finish() {
			// Only an OUT stream whose file opened writes anything; on an IN stream this just
			// reaches Destroy. A second call writes nothing, because Destroy nulls m_oFile.
			if(m_oFile != null && m_eStreamType == StreamType.STREAM_OUT) {
				// Pad the buffer with additional bytes to meet the encyrption block size requirement
				int nDataLength = m_oData.Count;
				// True when the length is not a multiple of 4. Example: 10 bytes gives 10 % 4 = 2,
				// so 2 bytes are added for 12. For 12 bytes, 4 - 0 = 4, so padding is skipped.
				// With the 4-byte hash added, the file length stays a multiple of 4.
				if(4 - nDataLength % 4 != 4) {
					// The pad values are arbitrary. Unmarshall never reads them, and the stream
					// hash simply covers whatever was appended.
					System.Random oRandom = new System.Random();
					int nPadBytes = 4 - nDataLength % 4;
					while(nPadBytes-- != 0) {
						m_oData.Add((byte)oRandom.Next(0, 255));
					}
				}

				// Hashing after padding makes the stored hash equal to the constructor's check
				// over everything past the first four bytes.
				byte[] oGenHash = FNV_Hash(m_oData.ToArray());
				// Inserting at index 0 shifts all data by 4, giving the layout the reader expects
				// with m_nReadOffset starting at 4.
				m_oData.InsertRange(0, oGenHash);
				byte [] oByteBuffer = m_oData.ToArray();
				if(m_oEncoder != null) {
					// What gets written is the array's content after EncodeBytes returns, while
					// m_oData itself keeps the unencoded bytes.
					m_oEncoder.EncodeBytes(oByteBuffer);
				}
				m_oFile.Write(oByteBuffer, 0, oByteBuffer.Length);
				m_oFile.Flush();
			}

			Destroy();
		}

		/// <summary>
		/// Closes the file without writing anything, so on an OUT stream the file keeps only what
		/// Finish already wrote, or nothing. Calling it again does nothing, since m_oFile is then
		/// null.
		/// </summary>
		public void Destroy() {
			if(m_oFile != null) {
				m_oFile.Close();
				m_oFile = null;
			}
		}

		/// <summary>
		/// Appends raw bytes with no length prefix, so the reader must know each value's size in
		/// advance.
		/// </summary>
		void Append(Byte[] oByteArray) {
			m_oData.AddRange(oByteArray);
		}

		/// <summary>
		/// Writes a 4-byte length (the UTF-8 byte count, not the character count) followed by the
		/// bytes. A null string is stored as empty and reads back as "", not null. Example: "héllo"
		/// has 5 characters but 6 UTF-8 bytes, so 4 + 6 = 10 bytes are appended.
		/// </summary>
		private void AppendString(string p_Str) {
			if(p_Str == null)
			{
				p_Str = String.Empty;
			}
			UTF8Encoding utf8Encoding = new UTF8Encoding();
			byte[] byteStr = utf8Encoding.GetBytes(p_Str);
			int numByteStr = byteStr.Length;
			byte[] byteNumByteStr = BitConverter.GetBytes(numByteStr);
			m_oData.AddRange(byteNumByteStr);
			m_oData.AddRange(byteStr);
		}
	
		/// <summary>
		/// Returns a copy of the next nSize bytes and advances the shared offset. On overrun it
		/// returns null, leaves the offset unchanged, and every caller treats this as failure.
		/// Example: with 10 bytes of data and the offset at 8, Read(4) fails because 8 + 4 &gt; 10,
		/// while Read(2) succeeds and moves the offset to 10.
		/// </summary>
		byte [] Read(int nSize) {
			if(m_nReadOffset + nSize > m_oData.Count) {
				DebugPrint("Read exceeds buffer bounds");
				return null;
			}
			
			byte [] oByteBuffer      = m_oData.GetRange(m_nReadOffset, nSize).ToArray();
			
			m_nReadOffset           += nSize;
			return oByteBuffer;
		}

		/// <summary>
		/// Reverse of AppendString: a 4-byte length, then that many UTF-8 bytes. If the length is
		/// read but the body runs past the data, null is returned and the offset has already moved
		/// past the length.
		/// </summary>
		String ReadString() {
			byte[] lengthBytes = Read(4);
			
			if(lengthBytes == null) { return null; }
			int numStrBytes = BitConverter.ToInt32(lengthBytes, 0);
			

			byte[] strBytes = Read (numStrBytes);
			if(strBytes == null) { return null; }
			
			return System.Text.Encoding.UTF8.GetString (strBytes);
		}
	
		/// <summary>
		/// Maps a field type to the one-character code used in the class signature. It also decides
		/// which fields are handled at all: any type returning '0', such as DateTime, Decimal,
		/// lists or nested objects, is skipped by both Marshall and Unmarshall. The twelve
		/// primitives and strings, and one-dimensional arrays of them, each get a distinct code.
		/// </summary>
		char GetTypeSignature(Type type) {
			switch(Type.GetTypeCode(type)) {
				case TypeCode.Boolean: {
					return 'z';
				}
				case TypeCode.Byte: {
					return 'b';
				}
				case TypeCode.Char: {
					return 'c';
				}
				case TypeCode.Double: {
					return 'r';
				}
				case TypeCode.Int16: {
					return 'w';
				}
				case TypeCode.Int32: {
					return 'i';
				}
				case TypeCode.Int64: {
					return 'l';
				}
				case TypeCode.SByte: {
					return 'B';
				}
				case TypeCode.Single: {
					return 'f';
				}
				case TypeCode.UInt16: {
					return 'W';
				}
				case TypeCode.UInt32: {
					return 'I';
				}
				case TypeCode.UInt64: {
					return 'L';
				}
				case TypeCode.String: {
					return 'S';
				}
				// Arrays report TypeCode.Object, so they are matched by exact type, and any other
				// array or object type falls through to '0'.
				case TypeCode.Object: {
					if(type == typeof(Boolean[])) {
						return '1';
					} else if(type == typeof(Byte[])) {
						return '2';
					} else if(type == typeof(Char[])) {
						return '3';
					} else if(type == typeof(Double[])) {
						return '4';
					} else if(type == typeof(Int16[])) {
						return '5';
					} else if(type == typeof(Int32[])) {
						return '6';
					} else if(type == typeof(Int64[])) {
						return '7';
					} else if(type == typeof(SByte[])) {
						return '8';
					} else if(type == typeof(Single[])) {
						return '9';
					} else if(type == typeof(UInt16[])) {
						return 'A';
					} else if(type == typeof(UInt32[])) {
						return 'C';
					} else if(type == typeof(UInt64[])) {
						return 'D';
					} else if(type == typeof(String[])) {
						return 'E';
					}
					break;
				}
			}
		
			return '0';
		}

		/// <summary>
		/// Writes one record for obj: a presence byte, then, when it has fields to write, a 4-byte
		/// signature hash and each field's value in the order GetFields returned them. Returns
		/// false only for an IN stream or a null object. A null object still writes a 0 byte, so
		/// the reader's matching Unmarshall stays aligned.
		/// </summary>
		public Boolean Marshall(System.Object obj, Boolean statics, String[] excludeFields) {
			// One-byte presence flag: 0 for a null object or one with no marshallable fields, 1
			// when a signature and values follow.
			byte [] oNullObjPlaceholder = new byte[1];
			oNullObjPlaceholder[0] = 0;
			if(m_eStreamType == StreamType.STREAM_IN) {
				DebugPrint("Cannot Marshall data on an IN stream");
				return false;
			}

			if(obj == null) {
				DebugPrint("Object passed to Marshall is null");
				Append(oNullObjPlaceholder);
				return false;
			}

			Type type = obj.GetType();
			// FlattenHierarchy affects only static members. Private fields declared in base
			// classes are not returned by GetFields on the derived type, so they are not saved.
			BindingFlags flags =   BindingFlags.Instance
								  | BindingFlags.Static
								  | BindingFlags.FlattenHierarchy
								  | BindingFlags.Public
								  | BindingFlags.NonPublic
								  ;

			List<FieldInfo> oFinalFields = new List<FieldInfo>();

			String sSignature       = type.Name + ":";
			String sFieldNames      = String.Empty;

			// Field selection must match Unmarshall exactly. Constants are dropped, statics are
			// kept only when requested, unsupported types are dropped, and then names in
			// excludeFields are dropped. Passing a different statics flag or exclusion list on
			// load changes the signature hash.
			foreach(FieldInfo oField in type.GetFields(flags)) {
				// If is literal or statics aren't marshalled
				if(oField.IsLiteral || (oField.IsStatic && !statics)) {
					continue;
				}

				char cTypeSignature = GetTypeSignature(oField.FieldType);
				if(cTypeSignature != '0') {
					if(excludeFields != null && excludeFields.Contains(oField.Name)) {
						continue;
					}

					sSignature  += cTypeSignature;
					sFieldNames += oField.Name;
					oFinalFields.Add(oField);
				}
			}

			if(oFinalFields.Count == 0) {
				DebugPrint("No fields to marshall in class " + type.Name);
				Append(oNullObjPlaceholder);
				return true;
			}

			// Class fields exists, release null sentinel
			oNullObjPlaceholder[0] = 1;
			Append(oNullObjPlaceholder);

			// Build type signature and field list for hashing
			sSignature += ":" + sFieldNames;
			// Each UTF-16 char is cast to a byte, keeping only its low 8 bits. Example: a class
			// Foo with an int a and a string b gives "Foo:iS:ab", 9 bytes, which are hashed down
			// to 4.
			byte [] oType = new byte[sSignature.Length];
			for(int i = 0; i < sSignature.Length; ++i) {
				oType[i] = (byte) sSignature[i];
			}

			oType        = FNV_Hash(oType); // Hash the signature data
			Append(oType); // Store hash to validate this class before allowing Unmarshall to do its job

			foreach(FieldInfo oField in oFinalFields) {
				String    sFieldName   = oField.Name;
				// Static fields are read with a null target, instance fields from obj.
				System.Object oValue   = oField.GetValue(oField.IsStatic ? null : obj);

				String sOutput = sFieldName + ": ";

				byte [] oByteValue = null;


				// Each value is written in the machine's byte order at a fixed size: bool 1,
				// char/short/ushort 2, int/uint/float 4, long/ulong/double 8. Byte and SByte are
				// widened to Int32 and take 4 bytes, which the reader mirrors. Strings and arrays
				// append directly, so oByteValue stays null for them.
				switch(Type.GetTypeCode(oField.FieldType)) {
					case TypeCode.Boolean: { sOutput += "BO: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Boolean)oValue); break;}
					case TypeCode.Byte:    { sOutput += "UB: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Int32)(Byte)oValue); break; }
					case TypeCode.Char:    { sOutput += "CH: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Char)oValue); break; }
					case TypeCode.Double:  { sOutput += "DO: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Double)oValue); break; }
					case TypeCode.Int16:   { sOutput += "SS: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Int16)oValue); break; }
					case TypeCode.Int32:   { sOutput += "SI: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Int32)oValue); break; }
					case TypeCode.Int64:   { sOutput += "SL: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Int64)oValue); break; }
					case TypeCode.SByte:   { sOutput += "SB: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Int32)(SByte)oValue); break; }
					case TypeCode.Single:  { sOutput += "SN: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((Single)oValue); break; }
					case TypeCode.UInt16:  { sOutput += "US: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((UInt16)oValue); break; }
					case TypeCode.UInt32:  { sOutput += "UI: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((UInt32)oValue); break; }
					case TypeCode.UInt64:  { sOutput += "UL: " + oValue.ToString(); oByteValue = BitConverter.GetBytes((UInt64)oValue); break; }
					// A null string field is written as an empty string.
					case TypeCode.String:  { sOutput += "SZ: " + (String)oValue;    AppendString((String)oValue); break; }
					case TypeCode.Object:  {
						// Only the exact array types accepted by GetTypeSignature get past the
						// field filter, so one of these branches matches every Object-coded field.
						if(oField.FieldType == typeof(Boolean[])) {
							vMarshallArray<Boolean>(oValue, TypeCode.Boolean);
						} else if(oField.FieldType == typeof(Byte[])) {
							vMarshallArray<Byte>(oValue, TypeCode.Byte);
						} else if(oField.FieldType == typeof(Char[])) {
							vMarshallArray<Char>(oValue, TypeCode.Char);
						} else if(oField.FieldType == typeof(Double[])) {
							vMarshallArray<Double>(oValue, TypeCode.Double);
						} else if(oField.FieldType == typeof(Int16[])) {
							vMarshallArray<Int16>(oValue, TypeCode.Int16);
						} else if(oField.FieldType == typeof(Int32[])) {
							vMarshallArray<Int32>(oValue, TypeCode.Int32);
						} else if(oField.FieldType == typeof(Int64[])) {
							vMarshallArray<Int64>(oValue, TypeCode.Int64);
						} else if(oField.FieldType == typeof(SByte[])) {
							vMarshallArray<SByte>(oValue, TypeCode.SByte);
						} else if(oField.FieldType == typeof(Single[])) {
							vMarshallArray<Single>(oValue, TypeCode.Single);
						} else if(oField.FieldType == typeof(UInt16[])) {
							vMarshallArray<UInt16>(oValue, TypeCode.UInt16);
						} else if(oField.FieldType == typeof(UInt32[])) {
							vMarshallArray<UInt32>(oValue, TypeCode.UInt32);
						} else if(oField.FieldType == typeof(UInt64[])) {
							vMarshallArray<UInt64>(oValue, TypeCode.UInt64);
						} else if(oField.FieldType == typeof(String[])) {
							vMarshallArray<String>(oValue, TypeCode.String);
						}
						break;
					}
				}

				if(oByteValue != null) { Append(oByteValue); }
			}

			return true;
		}

		/// <summary>
		/// Writes an array as a 4-byte element count followed by each element, encoded the same way
		/// as a scalar field. A null array is written as count 0, the same as an empty one.
		/// Example: Int16[] {1, 2} becomes 4 + 2 + 2 = 8 bytes, and a Byte[] of 3 becomes 4 + 3 × 4
		/// = 16.
		/// </summary>
		public void vMarshallArray<T>(System.Object oValue, TypeCode eTypeCode) {
			if(oValue == null) {
				Append(BitConverter.GetBytes(0));
				return;
			}
			// The branch is chosen by eTypeCode rather than T, and Marshall always passes matching
			// pairs.
			if(eTypeCode == TypeCode.String) {
				String [] oList = (String[]) oValue;
				byte [] oByteBuffer = BitConverter.GetBytes(oList.Length);
				Append(oByteBuffer);
				foreach(String sStr in oList) {
					AppendString(sStr);
				}
			}
			else {
				T [] oList = (T[])oValue;
				
				byte [] oByteBuffer = BitConverter.GetBytes(oList.Length);
				Append(oByteBuffer);
				
				foreach(T oVar in oList) {
					oByteBuffer = paoBitConverterGetBytes(oVar, eTypeCode);
					Append(oByteBuffer);
				}
			}
		}

		/// <summary>
		/// Scalar encoder for array elements. It must stay identical to the per-field encodings in
		/// Marshall so that Unmarshall's fixed sizes fit both. It returns null for type codes
		/// outside the twelve primitives, and string arrays are handled before it is reached.
		/// </summary>
		public Byte[] paoBitConverterGetBytes(System.Object oValue, TypeCode eTypeCode) {
			switch(eTypeCode) {
				case TypeCode.Boolean: { return BitConverter.GetBytes((Boolean)oValue); }
				case TypeCode.Byte:    { return BitConverter.GetBytes((Int32)(Byte)oValue); }
				case TypeCode.Char:    { return BitConverter.GetBytes((Char)oValue); }
				case TypeCode.Double:  { return BitConverter.GetBytes((Double)oValue); }
				case TypeCode.Int16:   { return BitConverter.GetBytes((Int16)oValue); }
				case TypeCode.Int32:   { return BitConverter.GetBytes((Int32)oValue); }
				case TypeCode.Int64:   { return BitConverter.GetBytes((Int64)oValue); }
				case TypeCode.SByte:   { return BitConverter.GetBytes((Int32)(SByte)oValue); }
				case TypeCode.Single:  { return BitConverter.GetBytes((Single)oValue); }
				case TypeCode.UInt16:  { return BitConverter.GetBytes((UInt16)oValue); }
				case TypeCode.UInt32:  { return BitConverter.GetBytes((UInt32)oValue); }
				case TypeCode.UInt64:  { return BitConverter.GetBytes((UInt64)oValue); }
			}

			return null;
		}

		/// <summary>
		/// Reads one record written by Marshall into obj's fields, using the same field selection.
		/// Returns false on an OUT stream, an exhausted stream, a signature mismatch outside
		/// recovery, or any short read. Fields set before a failure keep their new values. A record
		/// whose presence byte is 0 yields true only if obj is null or has no fields to read.
		/// </summary>
		public Boolean Unmarshall(System.Object obj, Boolean statics, String[] excludeFields, Boolean p_isRecovery) {
			if(m_eStreamType == StreamType.STREAM_OUT) {
				Debug.Log("Cannot Unmarshall data on an OUT stream");
				DebugPrint("Cannot Unmarshall data on an OUT stream");
				return false;
			}

			// The presence byte is consumed first, even when obj is null, so a null record written
			// for a null object is skipped in step.
			byte [] oNullObjPlaceholder  = Read(1);
			if(oNullObjPlaceholder == null) {
				Debug.Log ("Save data file is empty");
				DebugPrint("Save data file is empty");
				return false;
			}

			// Any byte value other than 1 counts as no data.
			Boolean bNonNullMarshallClass =	oNullObjPlaceholder[0] == 1;
			
			if(obj == null) {
				Debug.Log("Object passed to Marshall is null");
				DebugPrint("Object passed to Marshall is null");
				return !bNonNullMarshallClass;
			}

			Type type = obj.GetType();
			BindingFlags flags = BindingFlags.Instance
								| BindingFlags.Static
								| BindingFlags.FlattenHierarchy
								| BindingFlags.Public
								| BindingFlags.NonPublic
								;


			List<FieldInfo> oFinalFields = new List<FieldInfo>();

			String sSignature       = type.Name + ":";
			String sFieldNames      = String.Empty;
			// This must select fields exactly as Marshall does, since both the signature and the
			// sequence of reads depend on it.
			foreach(FieldInfo oField in type.GetFields(flags)) {
				if(oField.IsLiteral || (oField.IsStatic && !statics)) {
					continue;
				}

				char cTypeSignature = GetTypeSignature(oField.FieldType);
				if(cTypeSignature != '0') {
					if(excludeFields != null && excludeFields.Contains(oField.Name)) {
						continue;
					}

					sSignature  += cTypeSignature;
					sFieldNames += oField.Name;
					oFinalFields.Add(oField);
				}
			}
			Debug.Log ("Field names: " + sFieldNames);

			// The class has no marshallable fields, so only the null sentinel was stored.
			if(oFinalFields.Count == 0) {
				DebugPrint("No fields to demarshall in class " + type.Name);
				Debug.Log("No fields to demarshall in class " + type.Name);
				// No signature is read here, because Marshall writes none for a class without
				// fields.
				return !bNonNullMarshallClass;
			}

			sSignature += ":" + sFieldNames;
			// Rebuilds the same signature string and low-byte hash as Marshall, to compare with
			// the 4 stored bytes that follow the presence byte.
			byte [] oGenType = new byte[sSignature.Length];
			for(int i = 0; i < sSignature.Length; ++i) {
				oGenType[i] = (byte) sSignature[i];
			}

			oGenType     = FNV_Hash(oGenType); // Hash the signature data
			byte [] oSavedType   = Read(4);
			if(oSavedType == null) { return false; }

			// Validate buffer contents to ensure it hasn't been mangled by invalid serialization or tampering
			for(int i = 0; i < 4; ++i) {
				// In recovery mode a differing signature is ignored, and values are read according
				// to the current field layout.
				if(oSavedType[i] != oGenType[i] && p_isRecovery == false) {
					DebugPrint("Signature Mismatch reading class: " + type.Name);
					Debug.Log ("Signature Mismatch reading class: " + type.Name);
					Debug.Log ("Signature A: " + BitConverter.ToString(oSavedType));
					Debug.Log ("Signature B: " + BitConverter.ToString(oGenType));
					return false;
				}
			}

			// Normal extraction code for class
			foreach(FieldInfo oField in oFinalFields) {
				byte [] oByteBuffer = null;
				// Static fields are set with a null target.
				System.Object wObj  = oField.IsStatic ? null : obj;
				// Sizes read here must equal those Marshall wrote for each type. In recovery mode
				// each value is still read and logged so the offset advances, but it is dropped
				// unless a merge rule below applies.
				switch(Type.GetTypeCode(oField.FieldType)) {
					case TypeCode.Boolean: {
						oByteBuffer = Read(1);
						if(oByteBuffer == null) { Debug.Log("Reading a null bool"); return false; }
						Boolean bReadBool     = BitConverter.ToBoolean(oByteBuffer, 0);
						Debug.Log ("Boolean Field: " + oField.Name + " Value: " + bReadBool.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, bReadBool);
						}
						break;
					}
					case TypeCode.Byte:    {
						oByteBuffer = Read(4);
						if(oByteBuffer == null) { Debug.Log("Reading a null byte"); return false; }
						// Byte was stored widened to 4 bytes, and the cast keeps its low 8 bits;
						// SByte below works the same way.
						byte bReadByte      = (Byte) BitConverter.ToInt32(oByteBuffer, 0);
						Debug.Log ("Byte Field: " + oField.Name + " Value: " + bReadByte.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, bReadByte);
						}
						break;
					}
					case TypeCode.Char:    {
						oByteBuffer = Read(2);
						if(oByteBuffer == null) { Debug.Log("Reading a null char"); return false; }
						Char cReadChar      = BitConverter.ToChar(oByteBuffer, 0);
						Debug.Log ("Char Field: " + oField.Name + " Value: " + cReadChar.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, cReadChar);
						}
						break;
					}
					case TypeCode.Double:  {
						oByteBuffer = Read(8);
						if(oByteBuffer == null) { Debug.Log("Reading a null double"); return false; }
						Double dReadDouble  = BitConverter.ToDouble(oByteBuffer, 0);
						Debug.Log ("Double Field: " + oField.Name + " Value: " + dReadDouble.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, dReadDouble);
						}
						break;
					}
					case TypeCode.Int16:   {
						oByteBuffer = Read(2);
						if(oByteBuffer == null) { Debug.Log("Reading a null Int16 or short"); return false; }
						Int16 s16ReadInt16  = BitConverter.ToInt16(oByteBuffer, 0);
						Debug.Log ("Short Field: " + oField.Name + " Value: " + s16ReadInt16.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, s16ReadInt16);
						}
						break;
					}
					case TypeCode.Int32:   {
						oByteBuffer = Read(4);
						if(oByteBuffer == null) { Debug.Log("Reading a null Int32"); return false; }
						Int32 s32ReadInt32  = BitConverter.ToInt32(oByteBuffer, 0);
						Debug.Log ("Integer Field: " + oField.Name + " Value: " + s32ReadInt32.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, s32ReadInt32);
						} else {

							// Recovery merge for Int32 fields. m_Coins and m_RankManagerPoints add
							// the saved value to the field's current value. m_RankManagerRank
							// takes the saved value only when it exceeds
							// PersistentData.m_RankManagerRank. Other Int32 fields are left
							// unchanged. Example: current coins 50 and saved 30 give 80.
							int s32CurrentInt32 =  Convert.ToInt32(oField.GetValue(wObj));
							if((oField.Name == "m_Coins")||(oField.Name == "m_RankManagerPoints")) {
								oField.SetValue (wObj, s32ReadInt32 + s32CurrentInt32);
							}
							else if((oField.Name == "m_RankManagerRank") && (s32ReadInt32 > PersistentData.m_RankManagerRank)) {
								oField.SetValue (wObj, s32ReadInt32);
							}
						}
						break;
					}
					case TypeCode.Int64:   {
						oByteBuffer = Read(8);
						if(oByteBuffer == null) { Debug.Log("Reading a null int64 or long"); return false; }
						Int64 s64ReadInt64  = BitConverter.ToInt64(oByteBuffer, 0);
						Debug.Log ("Long Field: " + oField.Name + " Value: " + s64ReadInt64.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, s64ReadInt64);
						}
						break;
					}
					case TypeCode.SByte:   {
						oByteBuffer = Read(4);
						if(oByteBuffer == null) { Debug.Log("Reading a null sbyte"); return false; }
						SByte sReadSByte    = (SByte) BitConverter.ToInt32(oByteBuffer, 0);
						Debug.Log ("SByte Field: " + oField.Name + " Value: " + sReadSByte.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, sReadSByte);
						}
						break;
					}
					case TypeCode.Single:  {
						oByteBuffer = Read(4);
						if(oByteBuffer == null) { Debug.Log("Reading a null float"); return false; }
						Single fReadFloat   = BitConverter.ToSingle(oByteBuffer, 0);
						Debug.Log ("Float Field: " + oField.Name + " Value: " + fReadFloat.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, fReadFloat);
						}
						break;
					}
					case TypeCode.UInt16:  {
						oByteBuffer = Read(2);
						if(oByteBuffer == null) { Debug.Log("Reading a null unsigned short"); return false; }
						UInt16 u16ReadUInt16 = BitConverter.ToUInt16(oByteBuffer, 0);
						Debug.Log ("UShort Field: " + oField.Name + " Value: " + u16ReadUInt16.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, u16ReadUInt16);
						}
						break; 
					}
					case TypeCode.UInt32:  {
						oByteBuffer = Read(4);
						if(oByteBuffer == null) { Debug.Log("Reading a null unsigned int"); return false; }
						UInt32 u32ReadUInt32 = BitConverter.ToUInt32(oByteBuffer, 0);
						Debug.Log ("UInt Field: " + oField.Name + " Value: " + u32ReadUInt32.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, u32ReadUInt32);
						}
						break; 
					}
					case TypeCode.UInt64:  {
						oByteBuffer = Read(8);
						if(oByteBuffer == null) { Debug.Log("Reading a null unsigned long"); return false; }
						UInt64 l64ReadUInt64 = BitConverter.ToUInt64(oByteBuffer, 0);
						Debug.Log ("Unsigned Long Field: " + oField.Name + " Value: " + l64ReadUInt64.ToString ());
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, l64ReadUInt64);
						}
						break; 
					}
					case TypeCode.String:  {
						String sReadStr  = ReadString();
						if(sReadStr == null) { Debug.Log("Reading a null string. " + oField.Name); return false; }
						Debug.Log ("String Field: " + oField.Name + " Value: " + sReadStr);
						if(p_isRecovery ==false) {
							oField.SetValue (wObj, sReadStr);
						}
						break; 
					}
					case TypeCode.Object:  {
						// The size passed for each array type matches its element encoding. It is
						// 1 for bool; 2 for char, short and ushort; 4 for the widened byte and
						// sbyte and for int, uint and float; and 8 for the 64-bit types. Strings
						// pass 0 because each one carries its own length.
						if(oField.FieldType == typeof(Boolean[])) {
							if(!bUnMarshallArray<Boolean>(oField, wObj, 1, p_isRecovery)) { return false; }

							Debug.Log ("Bool Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Byte[])) {

							if(!bUnMarshallArray<Byte>(oField, wObj, 4, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Byte Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Char[])) {
							if(!bUnMarshallArray<Char>(oField, wObj, 2, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Char Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Double[])) {
							if(!bUnMarshallArray<Double>(oField, wObj, 8, p_isRecovery)) {
								return false;
							}
							Debug.Log ("Double Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Int16[])) {
							if(!bUnMarshallArray<Int16>(oField, wObj, 2, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Short Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Int32[])) {
							if(!bUnMarshallArray<Int32>(oField, wObj, 4, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Integer Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Int64[])) {
							if(!bUnMarshallArray<Int64>(oField, wObj, 8, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Long Array: " + oField.Name);
						} else if(oField.FieldType == typeof(SByte[])) {
							if(!bUnMarshallArray<SByte>(oField, wObj, 4, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Sbyte Array: " + oField.Name);
						} else if(oField.FieldType == typeof(Single[])) {
							if(!bUnMarshallArray<Single>(oField, wObj, 4, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Float Array: " + oField.Name);
						} else if(oField.FieldType == typeof(UInt16[])) {
							if(!bUnMarshallArray<UInt16>(oField, wObj, 2, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Unsigned Short Array: " + oField.Name);
						} else if(oField.FieldType == typeof(UInt32[])) {
							if(!bUnMarshallArray<UInt32>(oField, wObj, 4, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Unsigned Integer Array: " + oField.Name);
						} else if(oField.FieldType == typeof(UInt64[])) {
							if(!bUnMarshallArray<UInt64>(oField, wObj, 8, p_isRecovery)) {
								return false;
							}

							Debug.Log ("Unsigned Long Array: " + oField.Name);
						} else if(oField.FieldType == typeof(String[])) {
							if(!bUnMarshallArray<String>(oField, wObj, 0, p_isRecovery)) {
								return false;
							}

							Debug.Log ("String Array: " + oField.Name);
						}
						break;
					} // Array object case
				} // Switch case
			} // For loop
			return true;
		}
		
		/// <summary>
		/// Reads a 4-byte count, then that many elements of nSizeOfType bytes each, into a new
		/// array of the matching type. A false return means the data ran out, in which case the
		/// field has not been assigned.
		/// </summary>
		public Boolean bUnMarshallArray<T>(FieldInfo oFieldInfo, System.Object wObj, int nSizeOfType, Boolean p_isRecovery) {
			byte [] oByteBuffer = Read(4);
			if(oByteBuffer == null) { Debug.Log("Null field: " + oFieldInfo.Name); return false; }

			int nElements = BitConverter.ToInt32(oByteBuffer, 0);

			Type oType    = typeof(T);

			// String arrays are assigned directly with exactly the saved number of elements.
			if(oType == typeof(String)) {
				String[] sStrArray = new String[nElements];
				for(int i = 0; i < nElements; ++i) {
					sStrArray[i] = ReadString();
				}
				oFieldInfo.SetValue(wObj, sStrArray);
				return true;
			}
			
			// The current value is read only to size the new array.
			System.Object oRetrievedValue = oFieldInfo.GetValue(wObj); 
			// When T is one of the twelve primitives, only the array matching T is allocated and
			// the rest stay null. The loop below tests them in turn to find it. Its length is the
			// larger of the saved count and the current array's length, so elements beyond the
			// saved count are default values, not copied. Example: saved 3 and current length 5
			// give a 5-element array with indexes 3 and 4 at zero.
			Boolean  [] oBoolArray  = oType == typeof(Boolean)  ? new bool  [Mathf.Max(nElements, oRetrievedValue != null ? ((Boolean[]) oRetrievedValue).Length : 0)] : null;
			Byte     [] oByteArray  = oType == typeof(Byte)     ? new byte  [Mathf.Max(nElements, oRetrievedValue != null ? ((Byte[])    oRetrievedValue).Length : 0)] : null;
			Char     [] oCharArray  = oType == typeof(Char)     ? new char  [Mathf.Max(nElements, oRetrievedValue != null ? ((Char[])    oRetrievedValue).Length : 0)] : null;
			Double   [] oDoubleArray= oType == typeof(Double)   ? new double[Mathf.Max(nElements, oRetrievedValue != null ? ((Double[])  oRetrievedValue).Length : 0)] : null;
			Int16    [] oShortArray = oType == typeof(Int16)    ? new short [Mathf.Max(nElements, oRetrievedValue != null ? ((Int16[])   oRetrievedValue).Length : 0)] : null;
			Int32    [] oInt32Array = oType == typeof(Int32)    ? new int   [Mathf.Max(nElements, oRetrievedValue != null ? ((Int32[])   oRetrievedValue).Length : 0)] : null;
			Int64    [] oInt64Array = oType == typeof(Int64)    ? new long  [Mathf.Max(nElements, oRetrievedValue != null ? ((Int64[])   oRetrievedValue).Length : 0)] : null;
			SByte    [] oSByteArray = oType == typeof(SByte)    ? new sbyte [Mathf.Max(nElements, oRetrievedValue != null ? ((SByte[])   oRetrievedValue).Length : 0)] : null;
			Single   [] oSingleArray= oType == typeof(Single)   ? new float [Mathf.Max(nElements, oRetrievedValue != null ? ((Single[])  oRetrievedValue).Length : 0)] : null;
			UInt16   [] oUShortArray= oType == typeof(UInt16)   ? new ushort[Mathf.Max(nElements, oRetrievedValue != null ? ((UInt16[])  oRetrievedValue).Length : 0)] : null;
			UInt32   [] oUInt32Array= oType == typeof(UInt32)   ? new uint  [Mathf.Max(nElements, oRetrievedValue != null ? ((UInt32[])  oRetrievedValue).Length : 0)] : null;
			UInt64   [] oUInt64Array= oType == typeof(UInt64)   ? new ulong [Mathf.Max(nElements, oRetrievedValue != null ? ((UInt64[])  oRetrievedValue).Length : 0)] : null;
			
			// Each iteration reads one element, and a short read returns false before the field is
			// touched.
			for(int i = 0; i < nElements; ++i) {
				oByteBuffer = Read(nSizeOfType);
				if(oByteBuffer == null) { Debug.Log("Null field: " + oFieldInfo.Name); return false; }

				
				if(oBoolArray != null) {
					oBoolArray[i] = BitConverter.ToBoolean (oByteBuffer, 0);
					continue;
				}

				if(oByteArray != null) {
					// Byte and SByte elements were widened to 4 bytes on write, so they are read
					// as Int32 and narrowed.
					oByteArray[i] = (Byte) BitConverter.ToInt32(oByteBuffer, 0);
					continue;
				}

				if(oCharArray != null) {
					oCharArray[i] = BitConverter.ToChar (oByteBuffer, 0);
					continue;
				}

				if(oDoubleArray != null) {
					oDoubleArray[i] = BitConverter.ToDouble(oByteBuffer, 0);
					continue;
				}

				if(oShortArray != null) {
					oShortArray[i] = BitConverter.ToInt16(oByteBuffer, 0);
					continue;
				}

				if(oInt32Array != null) {
					oInt32Array[i] = BitConverter.ToInt32(oByteBuffer, 0);
					continue;
				}

				if(oInt64Array != null) { 
					oInt64Array[i] = BitConverter.ToInt64(oByteBuffer, 0);
					continue;
				}

				if(oSByteArray != null) {
					oSByteArray[i] = (SByte) BitConverter.ToInt32(oByteBuffer, 0);
					continue;
				}

				if(oSingleArray != null) {
					oSingleArray[i] = BitConverter.ToSingle(oByteBuffer, 0);
					continue;
				}

				if(oUShortArray != null) {
					oUShortArray[i] = BitConverter.ToUInt16(oByteBuffer, 0);
					continue;
				}

				if(oUInt32Array != null) {
					oUInt32Array[i] = BitConverter.ToUInt32(oByteBuffer, 0);
					continue;
				}

				if(oUInt64Array != null) {
					oUInt64Array[i] = BitConverter.ToUInt64(oByteBuffer, 0);
					continue;
				}
			}
			// A normal load replaces the field with the newly built array.
			if(p_isRecovery ==false) {
				if(oBoolArray != null) {
					oFieldInfo.SetValue(wObj, oBoolArray);
				} else if(oByteArray != null) {
					oFieldInfo.SetValue(wObj, oByteArray);
				} else if(oCharArray != null) {
					oFieldInfo.SetValue(wObj, oCharArray);
				} else if(oDoubleArray != null) {
					oFieldInfo.SetValue(wObj, oDoubleArray);
				} else if(oShortArray != null) {
					oFieldInfo.SetValue(wObj, oShortArray);
				} else if(oInt32Array != null) {
					oFieldInfo.SetValue(wObj, oInt32Array);
				} else if(oInt64Array != null) {
					oFieldInfo.SetValue(wObj, oInt64Array);
				} else if(oSByteArray != null) {
					oFieldInfo.SetValue(wObj, oSByteArray);
				} else if(oSingleArray != null) {
					oFieldInfo.SetValue(wObj, oSingleArray);
				} else if(oUShortArray != null) {
					oFieldInfo.SetValue(wObj, oUShortArray);
				} else if(oUInt32Array != null) {
					oFieldInfo.SetValue(wObj, oUInt32Array);
				} else if(oUInt64Array != null) {
					oFieldInfo.SetValue(wObj, oUInt64Array);
				}
			} else if(oBoolArray != null) {
				// Recovery merge for bool arrays. Only the three unlock arrays are merged, and
				// only by setting PersistentData entries to true where the saved value is true, so
				// nothing already unlocked is turned off. Other bool arrays are discarded. The
				// PersistentData arrays must be at least as long as the saved count.
				if((oFieldInfo.Name == "m_HatsUnlocked") || (oFieldInfo.Name == "m_SkinsUnlocked")|| (oFieldInfo.Name == "m_ClothesUnlocked")) {
					for(int i = 0; i < nElements; ++i) {
						if(oBoolArray[i]) {
							switch(oFieldInfo.Name) {
							case "m_HatsUnlocked":
								Debug.Log ("Unlocked some hats");
								PersistentData.m_HatsUnlocked[i] = true;
								break;
							case "m_SkinsUnlocked":                            
								Debug.Log ("Unlocked some skin");
								PersistentData.m_SkinsUnlocked[i] = true;
								break;
							case "m_ClothesUnlocked":
								Debug.Log ("Unlocked some clothes");
								PersistentData.m_ClothesUnlocked[i] = true;
								break;
							}
						}
					}	
				}
			}  else if(oInt32Array != null) {
				// Recovery merge for Int32 arrays. The saved counts are added element by element
				// into PersistentData, for m_CharmCurseCount and m_UpgradeLevelsAcquired only.
				// Example: current {2, 0} plus saved {1, 3} gives {3, 3}.
				if(oFieldInfo.Name == "m_CharmCurseCount") {
					for(int i = 0; i < nElements; ++i) { PersistentData.m_CharmCurseCount[i] += oInt32Array[i]; }
				}
				if(oFieldInfo.Name == "m_UpgradeLevelsAcquired") {
					for(int i = 0; i < nElements; ++i) { PersistentData.m_UpgradeLevelsAcquired[i] += oInt32Array[i]; }
				}									
			} else if(oSingleArray != null) {
				// Recovery merge for float arrays. m_StatsBest keeps the element-wise maximum of
				// the saved and current values, and m_StatsTotal adds saved to current. Other
				// float arrays are discarded.
				if(oFieldInfo.Name == "m_StatsBest") {
					for(int i = 0; i < nElements; ++i) { 
						if(oSingleArray[i] > PersistentData.m_StatsBest[i]) {
							PersistentData.m_StatsBest[i] = oSingleArray[i];
						}
					}
				}
				if(oFieldInfo.Name == "m_StatsTotal") {
					for(int i = 0; i < nElements; ++i) {  PersistentData.m_StatsTotal[i] += oSingleArray[i];}
				}	
			
			}
			// Also returns true in recovery mode when no merge rule applied and the values were
			// only read past.
			return true;
		}

	} // MarshallFile class

} // TelreDor Namespace

/*
 * Wraps a fixed-size byte buffer and reads or writes numbers and UTF-16 strings at given byte
 * offsets through BitConverter. The typed Get and Set pair dispatches on a System.Type to the same
 * accessors, and Data exposes the live buffer to callers.
 */
using System;
using System.Text;

namespace com.bratanix
{
    public class SelfMarshalledStruct
    {
        /// <summary>
        /// Sized once by the constructor; every accessor works on this array in place.
        /// </summary>
        protected byte[] data;

        public SelfMarshalledStruct(int size)
        {
            data = new byte[size];
        }


        public char GetChar(int offset)
        {
            // Reads two bytes in BitConverter's byte order; an offset that leaves fewer than two
            // bytes throws.
            return System.BitConverter.ToChar(data, offset);
        }
        public void SetChar(int offset, char val)
        {
            // Each setter turns the value into bytes and copies exactly its size. For example,
            // SetInt32(4, v) overwrites bytes 4 to 7 and nothing else.
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, sizeof(char));
        }
        public int GetInt32(int offset)
        {
            return System.BitConverter.ToInt32(data, offset);
        }
        public void SetInt32(int offset, int val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, sizeof(int));
        }
        public uint GetUInt32(int offset)
        {
            return System.BitConverter.ToUInt32(data, offset);
        }
        public void SetUInt32(int offset, uint val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, sizeof(uint));
        }
        public Int16 GetInt16(int offset)
        {
            return System.BitConverter.ToInt16(data, offset);
        }
        public void SetInt16(int offset, Int16 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, sizeof(Int16));
        }
        public UInt16 GetUInt16(int offset)
        {
            return System.BitConverter.ToUInt16(data, offset);
        }
        public void SetUInt16(int offset, UInt16 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, sizeof(UInt16));
        }
        public string GetStringUni(int offset, int len)
        {
            // Here len counts bytes, not characters, and trailing NUL characters of a fixed-width
            // field are trimmed. For example, 8 bytes holding 'AB' and two NULs give 'AB'.
            return System.Text.Encoding.Unicode.GetString(
                this.data, offset, len).TrimEnd(new char[] { '\0' });
        }
        public void SetStringUni(string str, int offset, int len)
        {
            // Here len counts characters: at most len characters are written, two bytes each, with
            // no terminating NUL, so leftover bytes of a longer earlier value stay in place.
            System.Text.Encoding.Unicode.GetBytes(
                str, 0, Math.Min(str.Length, len),
                this.data, offset);
        }
        public byte this[int offset]
        {
            get
            {
                // Raw single-byte access; offsets outside the array throw.
                return data[offset];
            }
            set
            {
                data[offset] = value;
            }
        }

        // Type-safe accessor
        public object Get(System.Type t, int offset)
        {
            // Matched types are read through the typed getters; any other type, including string
            // and char, gives null.
            if (t.IsPrimitive)
            {
                if (t.BaseType == typeof(Int32) || t == typeof(Int32))
                {
                    return GetInt32(offset);
                }
                if (t.BaseType == typeof(Int16) || t == typeof(Int16))
                {
                    return GetInt16(offset);
                }
                if (t.BaseType == typeof(UInt32) || t == typeof(UInt32))
                {
                    return GetUInt32(offset);
                }
                if (t.BaseType == typeof(UInt16) || t == typeof(UInt16))
                {
                    return GetUInt16(offset);
                }
                if (t.BaseType == typeof(byte) || t == typeof(byte))
                {
                    return this[offset];
                }
            }
            return null;
        }
        public void Set(System.Type t, int offset, object Val)
        {
            if (t.IsPrimitive)
            {
                if (t.BaseType == typeof(Int32) || t == typeof(Int32))
                {
                    SetInt32(offset, (System.Int32)Val);
                }
                else if (t.BaseType == typeof(Int16) || t == typeof(Int16))
                {
                    SetInt16(offset, (System.Int16)Val);
                }
                else if (t.BaseType == typeof(UInt32) || t == typeof(UInt32))
                {
                    SetUInt32(offset, (System.UInt32)Val);
                }
                else if (t.BaseType == typeof(UInt16) || t == typeof(UInt16))
                {
                    SetUInt16(offset, (System.UInt16)Val);
                }
                else if (t.BaseType == typeof(byte) || t == typeof(byte))
                {
                    this[offset] = (byte)Val;
                }
            }
            else if (t == typeof(string))
            {
                // The whole string is written, so there must be room for two bytes per character
                // from offset onward.
                SetStringUni((string)Val, offset, ((string)Val).Length);
            }
        }


        // Derived classes must be able to access their binary data
        public byte[] Data
        {
            get
            {
                // This is the same array, not a copy, so writes through it are seen by the
                // accessors.
                return data;
            }
        }
    } // class SelfMarshalledStruct
}

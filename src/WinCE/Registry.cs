/*
 * Opens or creates one registry key under a predefined root at construction, then reads, writes or
 * deletes values through coredll. GetValue converts strings and DWORDs to .NET types and returns
 * any other data as bytes. SetValue picks the stored type from the value's .NET type and creates
 * the key if it was not open. Dispose closes the handle; a later SetValue creates the key again.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WinCE
{
	/// <summary>
	/// A registry key, over coredll's Reg* calls.
	/// </summary>
	public class Registry : IDisposable
	{
		public enum RootKey : uint
		{
			/// <summary>
			/// Predefined root handles, cast to IntPtr and passed as the parent key.
			/// </summary>
			HKEY_CLASSES_ROOT = 0x80000000,
			HKEY_CURRENT_USER = 0x80000001,
			HKEY_LOCAL_MACHINE = 0x80000002,
		}

		const int REG_SZ = 1;
		const int REG_BINARY = 3;
		const int REG_DWORD = 4;

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int options, int sam, out IntPtr result);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int RegCreateKeyEx(IntPtr hKey, string subKey, int reserved, string cls, int options, int sam, IntPtr security, out IntPtr result, out int disposition);
		[DllImport("coredll.dll")]
		static extern int RegCloseKey(IntPtr hKey);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int RegQueryValueEx(IntPtr hKey, string name, IntPtr reserved, out int type, byte[] data, ref int size);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int RegSetValueEx(IntPtr hKey, string name, int reserved, int type, byte[] data, int size);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		static extern int RegDeleteKey(IntPtr hKey, string subKey);

		RootKey m_root;
		string m_path;
		IntPtr m_key;

		public Registry(RootKey root, string path) : this(root, path, false)
		{
		}

		public Registry(RootKey root, string path, bool create)
		{
			m_root = root;
			m_path = path;
			int disposition;
			// GetValue and SetValue treat a zero m_key as a key that is not open.
			if (create)
				RegCreateKeyEx((IntPtr)(uint)root, path, 0, null, 0, 0, IntPtr.Zero, out m_key, out disposition);
			else
				RegOpenKeyEx((IntPtr)(uint)root, path, 0, 0, out m_key);
		}

		/// <summary>
		/// A string, an int (DWORD) or the bytes of any other value; null when there is none.
		/// </summary>
		public object GetValue(string name)
		{
			if (m_key == IntPtr.Zero)
				return null;
			int type, size = 0;
			// The first call passes no buffer to learn the value's size in bytes, and the second
			// call reads it. A missing value or any failure gives null.
			if (RegQueryValueEx(m_key, name, IntPtr.Zero, out type, null, ref size) != 0)
				return null;
			byte[] data = new byte[size];
			if (RegQueryValueEx(m_key, name, IntPtr.Zero, out type, data, ref size) != 0)
				return null;
			switch (type)
			{
				case REG_SZ:
					// UTF-16 bytes with trailing nulls removed: "ab" stored as 6 bytes becomes
					// "ab".
					return Encoding.Unicode.GetString(data, 0, size).TrimEnd('\0');
				case REG_DWORD:
					// A DWORD is four little-endian bytes.
					return BitConverter.ToInt32(data, 0);
			}
			return data;
		}

		public void SetValue(string name, object value)
		{
			// Writing to a key that is not open creates it from the saved root and path.
			if (m_key == IntPtr.Zero)
				RegCreateKeyEx((IntPtr)(uint)m_root, m_path, 0, null, 0, 0, IntPtr.Zero, out m_key, out int disposition);
			byte[] data;
			int type;
			if (value is int)
			{
				data = BitConverter.GetBytes((int)value);
				type = REG_DWORD;
			}
			else if (value is byte[])
			{
				data = (byte[])value;
				type = REG_BINARY;
			}
			else
			{
				// Anything other than int or byte[] is stored as its string form plus a
				// terminating null, so 3L becomes "3" in four bytes and null becomes an empty
				// string.
				data = Encoding.Unicode.GetBytes(value + "\0");
				type = REG_SZ;
			}
			RegSetValueEx(m_key, name, 0, type, data, data.Length);
		}

		public void Delete()
		{
			// The open handle is closed before the key is removed by path.
			Dispose();
			RegDeleteKey((IntPtr)(uint)m_root, m_path);
		}

		public void Dispose()
		{
			if (m_key != IntPtr.Zero)
				RegCloseKey(m_key);
			// Clearing the handle makes repeated Dispose calls do nothing.
			m_key = IntPtr.Zero;
		}
	}
}

/*
 * Derives a five-digit key from a user id and provides a reversible character shift. The
 * properties use that shift to turn stored literals back into text.
 */
using System;

namespace HacksAndHelpers
{
	/// <summary>
	/// Summary description for KeyBuilder.
	/// </summary>
	public class KeyBuilder
	{
		public KeyBuilder()
		{}

		public string CalculateKey(string userid)
		{
			if (userid.Length > 10)
			{
				// Ids longer than ten characters keep their first five and last five, so
				// "abcdefghijkl" becomes "abcdehijkl".
				userid = userid.Substring(0, 5) + userid.Substring(userid.Length-5, 5);
			}
			int i = 0;
			for (int c = 0; c < userid.Length; c++)
			{
				char ch = userid[c];
				int Val = Convert.ToInt32(ch);
				int a,b,d;
				if (c == 0)
					a = 1;
				else
					a = 0;

				if (c == 1)
					b = 1;
				else
					b = 0;

				if (c == 2)
					d = 1;
				else
					d = 0;

				// Only positions 0, 1 and 2 add a fixed bonus. For "AB": 65535+0 plus 303+66 gives
				// 65904, mod 65536 gives 368, and adding 100000 gives the key "00368".
				int A = (Val*(Val-65));
				i += (a * 65535) + (b * 303) + (d * 727) + A;
			}             

			i = i % 65536;
			// This keeps at least five digits, so the Substring never fails and leading zeros
			// survive; an empty id yields "00000".
			i = i + 100000;

			string str = Convert.ToString(i);
			return str.Substring(str.Length - 5, 5);
		}

		private string Reverse(string s)
		{
			string str = "";
			for (int i = 0; i < s.Length; i++)
			{
				str = str + s.Substring(s.Length - i - 1, 1);
			}
			return str;
		}
  
		public string Encrypt(string s)
		{
			s = Reverse(s);
			string str = "";
			for (int i=0; i <s.Length; i++ )
			{
				char c = (char)s[i];
				int iVal = Convert.ToInt32(c);
				// Parity survives the +10/+20 step, so Decrypt can undo it after adding the index
				// back. "ab" reverses to "ba", which becomes 108 and 116, giving "lt".
				if (iVal % 2 == 0)
					iVal = iVal + 10;
				else
					iVal = iVal + 20;

				iVal = iVal - i;

				str = str + Convert.ToChar(iVal);
			}
			return str;
		}

		public string Decrypt(string s)
		{
			string str = "";
			for (int i=0; i < s.Length; i++ )
			{
				char c = (char)s[i];
				int iVal = Convert.ToInt32(c);
				iVal = iVal + i;

				if (iVal % 2 == 0)
					iVal = iVal - 10;
				else
					iVal = iVal - 20;

				str = str + Convert.ToChar(iVal);
			}
			
			return Reverse(str);
		}


		public string Dir
		{
			get
			{
				return Decrypt(@"");
			}
		}

		public string App
		{
			get
			{
				return Decrypt(@"zyS");
			}
		}

		public string AppName
		{
			get
			{
				return Decrypt("y\u0081w5xphqqmkL");
			}
		}

		public string Data
		{
			get
			{
				return Decrypt(@"u}sK");
			}
		}
  
	}
}

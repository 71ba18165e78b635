/*
 * Loads the voicemail DTMF key sequences from voicemail.txt beside the executing assembly and
 * exposes each one as a read-only string property. The constructor reads lines in a fixed order
 * and keeps the text after the first colon of each value line. Any failure replaces every value
 * with built-in defaults.
 */
using System;
using System.IO;
using System.Reflection;

namespace TellyPlugin
{
	public class VMDriver
	{
		string m_listen;
		string m_record;
		string m_greetings;
		string m_personalOptions;
		string m_startOver;
		string m_pause;
		string m_resume;
		string m_moveForwardInMessage;
		string m_moveBackwardsInMessage;
		string m_skipMessage;
		string m_saveMessage;
		string m_deleteMessage;
		string m_replyToMessage ;
		string m_callSender ;
		
		/// <summary>
		/// Takes the part between the first and second colon, trimmed; e.g. "Listen : 1" gives "1".
		/// A line with no colon or end of file throws, which the constructor catches.
		/// </summary>
		private  string ReadValue(StreamReader sr)
		{
			string s=sr.ReadLine();
			string[] split=s.Split(':');
			return split[1].Trim();
		}
		private void SkipLines(StreamReader sr,int count)
		{
			for (int i=0;i<count;i++)
				sr.ReadLine();
		}
	
		public VMDriver()
		{
			string path=System.IO.Path.GetDirectoryName(
				System.Reflection.Assembly.GetExecutingAssembly().Location);
			string s=System.IO.Path.Combine(
				path,
				"voicemail.txt");
	
			StreamReader sr=null;
			try
			{
				sr=new StreamReader(s);

				// 12 lines are discarded before the four main-menu values, then 3 more before the
				// ten message-playback values; the file layout must match these counts.
				SkipLines(sr,8);
				sr.ReadLine();
				SkipLines(sr,3);

				m_listen=ReadValue(sr);
				m_record=ReadValue(sr);
				m_greetings=ReadValue(sr);
				m_personalOptions=ReadValue(sr);

				SkipLines(sr,3);

				m_startOver = ReadValue(sr);
				m_pause = ReadValue(sr);
				m_resume = ReadValue(sr);
				m_moveForwardInMessage=ReadValue(sr);
				m_moveBackwardsInMessage=ReadValue(sr);
				m_skipMessage=ReadValue(sr);
				m_saveMessage=ReadValue(sr);
				m_deleteMessage=ReadValue(sr);
				m_replyToMessage=ReadValue(sr);
				m_callSender=ReadValue(sr);		

				sr.Close();
			}
			catch
			{
				if (sr!=null)
					sr.Close();
				m_listen="1";
				m_record="2";
				m_greetings="3";
				m_personalOptions="4";

				m_startOver= "1 1";
				m_pause= "2";
				m_resume="2";
				m_moveForwardInMessage	="3";		 
				m_moveBackwardsInMessage = "1";		
				m_skipMessage = "#";		 
				m_saveMessage = "9";		 
				m_deleteMessage = "7";		 
				m_replyToMessage = "8";		
				m_callSender= "8,8";		
			}
		}
		public string Listen
		{
			get{return m_listen;}
		}
		public string Record
		{
			get{return m_record;}
		}
		public string Greetings
		{
			get{return m_greetings;}
		}
		public string PersonalOptions 
		{
			get{return m_personalOptions ;}
		}
		public string StartOver
		{
			get{return m_startOver;}
		}
		public string Pause
		{
			get{return m_pause;}
		}
		public string Resume 
		{
			get{return m_resume;}
		}
		public string MoveForwardInMessage 
		{
			get{return m_moveForwardInMessage;}
		}
		public string MoveBackwardsInMessage 
		{
			get{return m_moveBackwardsInMessage;}
		}
		public string SkipMessage 
		{
			get{return m_skipMessage;}
		}
		public string SaveMessage 
		{
			get{return m_saveMessage;}
		}
		public string DeleteMessage 
		{
			get{return m_deleteMessage;}
		}
		public string ReplyToMessage
		{
			get{return m_replyToMessage;}
		}

		public string CallSender 
		{
			get{return m_callSender;}
		}

	}
}

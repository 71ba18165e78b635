using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using WinCE;
using HacksAndHelpers;

namespace TellyPlugin
{
	/// <summary>
	/// Summary description for Registration.
	/// </summary>
	public class Registration
	{
		/// <summary>
		/// Trial length in days. DaysLeft returns exactly this on the first run, which is what
		/// FirstDay checks.
		/// </summary>
		private const int TrialPeriod = 31;
		private KeyBuilder m_keyBuilder;

		public Registration()
		{
			m_keyBuilder	=	new KeyBuilder();
		}
		private string keyfile
		{
			get
			{
				// find out the directory of the executing assembly
				string dir = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
				// The key file lives beside the executing assembly.
				return Path.Combine( dir, "Pelroren Telly.dll" );
			}
		}

		public bool IsFullyRegistered
		{
			get
			{
				// The screen counts as registered only when the file's first line equals the key
				// computed from the current owner name. Changing the owner name makes a stored key
				// stop matching.
				string filename = keyfile;
				// get the file name where the key will be stored
				// does the key file even exist?
				if( !File.Exists( filename ) )
				{
					return false;
				}
				// open the key file for reading
				StreamReader sr = new StreamReader( filename );
				// read out the key
				string key = sr.ReadLine();
				sr.Close();
				// check the key
				if( m_keyBuilder.CalculateKey( OwnerName ) == key )
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A wrong key is dropped silently. A right one replaces the key file.
		/// </summary>
		public void TryKey( string key )
		{
			// check if this is the correct key
			if( m_keyBuilder.CalculateKey( OwnerName ) == key )
			{
				// store it
				StreamWriter sw = new StreamWriter( keyfile );
				sw.WriteLine( key );
				sw.Flush();
				sw.Close();
			}
		}

		public bool FirstDay
		{
			get
			{
				if( this.NumberOfDaysLeft == Registration.TrialPeriod )
				{
					return true;
				}
				return false;
			}
		}

		public int NumberOfDaysLeft
		{
			get
			{
				return DaysLeft();
			}
		}

		public void Cleanup()
		{
			// Deletes the key DaysLeft reads, so the next DaysLeft call records a new first-run
			// date.
			Registry reg = new Registry( Registry.RootKey.HKEY_LOCAL_MACHINE, @"\" + m_keyBuilder.Dir );
			reg.Delete();
		}

		public string OwnerName
		{
			get
			{
				Registry reg = new Registry( Registry.RootKey.HKEY_CURRENT_USER, @"ControlPanel\Owner" );
				// Owner is stored as UTF-16 bytes padded with NULs. A missing value gives an empty
				// name.
				byte[] owner = (byte[])reg.GetValue("Owner");
				if( owner == null )
				{
					return "";
				}
				System.Text.UnicodeEncoding encoding = new System.Text.UnicodeEncoding();
				string ownerString = encoding.GetString( owner, 0, owner.Length );
				ownerString = ownerString.TrimEnd( new char[] {'\0'} );

				  return ownerString;
			}
		}
		private int DaysLeft()
		{
			// registry key
			Registry reg = new Registry( Registry.RootKey.HKEY_LOCAL_MACHINE, @"\" + m_keyBuilder.Dir, true );
			// first check if this key is set to our app name
			if( (string)reg.GetValue( m_keyBuilder.App ) == m_keyBuilder.AppName )
			{
				// we have been run before
				// read out the date of our first run
				int date = (int)reg.GetValue( m_keyBuilder.Data );
				// what time is it now?
				DateTime now = DateTime.Now;
				// parse the date from the registry
				int year	= date / 10000;
				// Each field is stored as its complement: year Y as 10000 - Y, month M as 100 - M,
				// day D as 100 - D. For example, month 3 is stored as 97, and 100 - 97 gives back
				// 3.
				int month	= (date % 10000) / 100;
				int day		= date % 100;
				// decode
				year = 10000 - year;
				month = 100 - month;
				day = 100 - day;
	
				// fill in the structure
				DateTime origin = new DateTime( year, month, day );
				// and find out how many days have passed since we got run for the first time
				TimeSpan difference = now - origin;
				// thats how many days are left :-)
				int daysLeft = Registration.TrialPeriod - difference.Days;
				// not less than 0
				if( daysLeft < 0 )
				{
					daysLeft = 0;
				}
				return daysLeft;
			}
			// we have not been run on this machine before
			// store our first pass date in the registry
			reg.SetValue( m_keyBuilder.App, m_keyBuilder.AppName );

			// and store the date in the registry
			DateTime today = DateTime.Now;
			// encode year, month, day in an integer:
			// year	: year * 10000
			// month	: month * 100
			// day		: day
			int todayYear = (10000 - today.Year) % 10000;
			int todayMonth = (100 - today.Month) % 100;
			int todayDay = (100 - today.Day) % 100;
			reg.SetValue( m_keyBuilder.Data, todayYear * 10000 + todayMonth * 100 + todayDay );
			// since this is our first run return the total trial period
			return Registration.TrialPeriod;
		}
	}
}

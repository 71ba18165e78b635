using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Reflection;

namespace JalbeVan
{
	/// <summary>
	/// Queues and plays sound files on a background loop.
	/// </summary>
	public class PelrorenPagesSoundThread
	{
		/// <summary>
		/// Death asks SpinInLoop to leave its loop and Dead is set by the loop once it has left.
		/// Every public entry point does nothing once either is set.
		/// </summary>
		public enum ThreadStates { PreInit=-1, DoNothing=0, PlayingQueue=1, Death=2, Dead=3 };
		public ThreadStates m_ThreadState;

		private bool m_BeQuiet = false;
		public Queue m_wavesToPlay;
		public bool IsAlive;

		/// <summary>
		/// Gate for the loop thread. It is reset while idle so WaitOne blocks, and set whenever a
		/// wave is queued or shutdown is requested. It starts signalled so the first pass can leave
		/// PreInit.
		/// </summary>
		ManualResetEvent m_semaphore;

		public PelrorenPagesSoundThread ()
		{
			IsAlive = false;
			m_wavesToPlay = new Queue();
			m_ThreadState = ThreadStates.PreInit;
			m_semaphore = new ManualResetEvent(true);
		}

		public bool BeQuiet
		{
			set { m_BeQuiet = value; }
			get { return m_BeQuiet; }
		}

		/// <summary>
		/// Write-only: true blocks the loop at its next WaitOne, false releases it.
		/// </summary>
		public bool Pause
		{
			set
			{
				if(value)
					m_semaphore.Reset();
				else
					m_semaphore.Set();
			}
		}

		/// <summary>
		/// Plays synchronously on the calling thread, so the loop does not take the next wave until
		/// this one ends.
		/// </summary>
		void PlayWave(string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			// IF the configuration said we can play sounds.
			if(!m_BeQuiet)
				Helpers.PlaySound(wavefn,IntPtr.Zero,Helpers.PlaySoundFlags.SND_SYNC);
		}

		public void AddWaveFullFilename(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)		// the loop takes them off on its own thread
			{
				m_wavesToPlay.Enqueue(wavefn);
				// State and gate change under the same lock as the loop's empty-queue check, so a
				// wave queued during that check is never left unplayed with the loop paused.
				m_ThreadState = ThreadStates.PlayingQueue;
				Pause = false;
			}
		}

		/// <summary>
		/// wavefn is relative to the res folder beside the executing assembly.
		/// </summary>
		public void AddWave(bool silent, string wavefn)
		{
			string spth = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			spth = Path.Combine(spth, "res\\" + wavefn);
			AddWaveFullFilename(silent, spth); // <-- Give disk, dir, fn for sounds at once.
		}

		// bool noise: ignored!
		public void PlayWaveAndWait(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			string spth = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			spth = Path.Combine(spth, "res\\" + wavefn);
			
			// Drops queued waves and parks the loop, then plays on the caller's thread, so the
			// caller waits for the sound.
			ClearWaves();
			PlayWave(spth);
		}

		/// <summary>
		/// wavefn is queued exactly as given, with no res folder prefix.
		/// </summary>
		public void AddSysWave(bool silent, string wavefn)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)		// the loop takes them off on its own thread
			{
				m_wavesToPlay.Enqueue(wavefn);
				m_ThreadState = ThreadStates.PlayingQueue;
				Pause = false;
			}
		}

		public void ClearWaves()
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			lock(m_wavesToPlay)
			{
				m_wavesToPlay.Clear();
				m_ThreadState = ThreadStates.DoNothing;
				Pause = true;
			}
		}

		/// <summary>
		/// Returns only once SpinInLoop has set Dead. The gate is reopened on every pass so a
		/// parked loop wakes and sees Death.
		/// </summary>
		public void DieDieDie()
		{
			Pause = false;
			if(m_ThreadState == ThreadStates.Dead)
				return;
			m_wavesToPlay.Clear();
			m_ThreadState = ThreadStates.Death;
			do
			{
				Pause = false;
				Thread.Sleep(5);
				// The loop can write DoNothing after Death was set, when it finishes a wave, so
				// Death is forced back.
				if(m_ThreadState != ThreadStates.Death && m_ThreadState != ThreadStates.Dead)
					m_ThreadState = ThreadStates.Death;
			} while(m_ThreadState != ThreadStates.Dead);
		}

		public void SpinInLoop()
		{
			while(m_ThreadState != ThreadStates.Death)
			{
				m_semaphore.WaitOne();
				switch(m_ThreadState)
				{
					// First pass: marks the thread alive and parks it until work arrives.
					case ThreadStates.PreInit:
						m_ThreadState = ThreadStates.DoNothing;
						IsAlive = true;
						Pause = true;
						break;
					case ThreadStates.PlayingQueue:
						// Dequeue under the lock but play outside it, so callers are not held for
						// the length of a sound.
						string wave = null;
						lock(m_wavesToPlay)		// cleared meanwhile: nothing to play
						{
							if(m_wavesToPlay.Count > 0)
								wave = (string)m_wavesToPlay.Dequeue();
						}
						if(wave != null)
							PlayWave(wave);
						lock(m_wavesToPlay)		// a wave queued while this one played is played next
						{
							if(m_wavesToPlay.Count == 0)
							{
								m_ThreadState = ThreadStates.DoNothing;
								Pause = true;
							}
						}
						break;
					default:
						break;
				}
			}
			m_ThreadState = ThreadStates.Dead;
			// We've died.
		}

		public bool SayLetter(bool silent, char Letter, Language langauge)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return false;

			if(Char.IsLetter(Letter))
			{
				// The case of the letter is kept in the file name, e.g. 'B' gives Folder +
				// "B.wav".
				AddWave(silent, langauge.Folder + Convert.ToString(Letter) + ".wav");
				return true;
			}
			switch(Letter)
			{
				case ' ':
				case '_':
				case '-':
					AddWave(silent, "silent.wav");
					return false; // Blanks can be clipped.
				default:
					// don't say anything.
					return false;
			}
		}

		/// If MaxLength is negative, trim the queue.
		/// Otherwise, clear the queue.
		private void MassageQueue(int MaxLen)
		{
			// MaxLen >= 0 clears everything and parks the loop. -N keeps the N oldest queued
			// waves, e.g. -3 with 5 queued keeps the first 3.
			if(MaxLen >= 0)
			{
				ClearWaves();
				return;
			}
			MaxLen = -MaxLen;
			lock(m_wavesToPlay)
			{
				int len = m_wavesToPlay.Count;
				if(len > MaxLen)
				{
					len = MaxLen;
					// Queue has no truncate, so the kept head is copied out and back.
					Queue tq = new Queue();
					for(int i =0; i < len; i++)
						tq.Enqueue(m_wavesToPlay.Dequeue());
					m_wavesToPlay.Clear();
					while(tq.Count > 0)
						m_wavesToPlay.Enqueue(tq.Dequeue());
				}
			}
			
		}

		public void SayString(bool silent, SayHintArgs sha)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			int i;
			int len = sha.Symbols.Count;

			// Never walk off the write end of the queue.
			MassageQueue(sha.MaxSymbolsToSay);
			// Zero or negative says every symbol; only a positive value caps the count.
			if(sha.MaxSymbolsToSay > 0 && len > sha.MaxSymbolsToSay)
				len = sha.MaxSymbolsToSay;

			for(i = 0; i < len; i++)
			{
				// A failing entry is skipped so the remaining symbols are still queued.
				try
				{
					Symbol Sym = (Symbol) sha.Symbols[i];
					if(Sym != null)
						this.AddWave(silent, Sym.Wave);
					else
						AddWave(silent, "silent.wav");
				}
				catch
				{
				}
			}
			return;
		}

		public void SayName(bool silent, string Name, int MaxLen, Language langauge)
		{
			// Dont play sounds for delayed shutdowns.
			if(m_ThreadState == ThreadStates.Death || m_ThreadState == ThreadStates.Dead)
				return;

			int i;
			int len = Name.Length;

			// Never walk off the write end of the queue.
			MassageQueue(MaxLen);
			if(MaxLen != 0 && len > Math.Abs(MaxLen))		// negative: the queue is trimmed, the name is cut all the same
				len = Math.Abs(MaxLen);

			// len grows for each character that gave no letter sound, so MaxLen counts letters
			// only: "ab cd" with MaxLen 3 says a, b, silence, c.
			for(i = 0; i < len; i++)
			{
				if (!SayLetter(silent, Name[i], langauge) && len < Name.Length)
					len++; // If the last render wasn't really a character, step back.
			}
			return;
		}
	} // End class PelrorenPagesSoundThread
}

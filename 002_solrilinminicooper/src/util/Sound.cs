/*
 * Plays sounds, system beeps and LED-driven vibration through coredll. Ten slots, indexed 0 to 9,
 * can each hold a file path, sound bytes read from an embedded resource, or both. Playback prefers
 * the path and falls back to the bytes, and a separate alert sound is held only as bytes. Every
 * PlaySound call uses SND_ASYNC, so it returns at once. The slot arrays and alert bytes are static
 * and reset by each constructor call, so creating another Sound clears what was registered
 * earlier. vibrate runs the LED on, sleep and off sequence on its own thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Threading;

namespace solrilin.minicooper.util
{
    public class Sound
    {
        /// <summary>
        /// Bits are ORed together: SND_ASYNC | SND_MEMORY is 0x0005, and SND_ASYNC | SND_FILENAME
        /// is 0x20001.
        /// </summary>
        private enum Flags
        {
            SND_SYNC = 0x0000,  /* play synchronously (default) */
            SND_ASYNC = 0x0001,  /* play asynchronously */
            SND_NODEFAULT = 0x0002,  /* silence (!default) if sound not found */
            SND_MEMORY = 0x0004,  /* pszSound points to a memory file */
            SND_LOOP = 0x0008,  /* loop the sound until next sndPlaySound */
            SND_NOSTOP = 0x0010,  /* don't stop any currently playing sound */
            SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy */
            SND_ALIAS = 0x00010000, /* name is a registry alias */
            SND_ALIAS_ID = 0x00110000, /* alias is a predefined id */
            SND_FILENAME = 0x00020000, /* name is file name */
            SND_RESOURCE = 0x00040004  /* name is resource name or atom */
        }

        // STANDARD SOUNDS //

        [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        private extern static int WCE_PlaySound(string szSound, IntPtr hMod, int flags);

        // Overload to the original WCE_PlaySound.
        [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        private extern static int WCE_PlaySoundBytes(byte[] szSound, IntPtr hMod, int flags);

        // BEEP SOUNDS //
        
        // P/Invoke for MessageBeep
        [DllImport("CoreDll.DLL")]
        private extern static void MessageBeep(int flags);

        /// <summary>
        /// Each value is passed as is to MessageBeep, which picks the matching system sound.
        /// </summary>
        public enum BeepAlert
        {
            Hand = 0x00000010,  /* MB_ICONHAND */
            Question = 0x00000020,  /* MB_ICONQUESTION */
            Exclamation = 0x00000030,  /* MB_ICONEXCLAMATION */
            Asterisk = 0x00000040,  /* MB_ICONASTERISK */
        }

        private static string[] _fileNames;
        private static byte[] _alertBytes;
        private static byte[][] _soundBytes;
        /// <summary>
        /// Supplies the LED count and carries the vibration duration from vibrate to the thread.
        /// </summary>
        private LedControl _ledControl = null;
        /// <summary>
        /// Holds the most recently started vibration thread; each vibrate call replaces it.
        /// </summary>
        private Thread _playThread = null;

        public Sound()
        {
            _ledControl = new LedControl();
            _fileNames = new string[10];
            _soundBytes = new byte[10][];
            _alertBytes = null;
        }

        public void addSoundFile(string fileName, int index)
        {
            // Indexes outside 0 to 9 are ignored silently, and the path is not checked for
            // existence.
            if (index >= 0 && index < 10)
            {
                _fileNames[index] = fileName;
            }
        }

        public bool addSoundBytes(string path, int index)
        {
            // path must be the full manifest resource name; an unknown name yields a null stream
            // and false.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
            {
                // The index is checked only after the resource is opened, so a bad index also
                // returns false.
                if (stream != null && index >= 0 && index < 10)
                {
                    _soundBytes[index] = new byte[stream.Length];
                    if (_soundBytes[index] != null)
                    {
                        stream.Read(_soundBytes[index], 0, (int)stream.Length);
                        // Asynchronous playback reads the bytes after PlaySound returns, so they
                        // must not move.
                        GCHandle.Alloc(_soundBytes[index], GCHandleType.Pinned);

                        return true;
                    }
                }
            }
            return false;
        }

        public bool addAlertBytes(string path)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
            {
                if (stream != null)
                {
                    _alertBytes = new byte[stream.Length];
                    if (_alertBytes != null)
                    {
                        stream.Read(_alertBytes, 0, (int)stream.Length);
                        GCHandle.Alloc(_alertBytes, GCHandleType.Pinned);

                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsVibrateSupported
        {
            get { return _ledControl.LedCount > 0; }
        }

        public void alert()
        {
            // Does nothing until addAlertBytes has loaded a non-empty resource.
            if (_alertBytes != null && _alertBytes.Length > 0)
            {
                WCE_PlaySoundBytes(_alertBytes, IntPtr.Zero, (int)Flags.SND_ASYNC | (int)Flags.SND_MEMORY);
            }
        }

        public void play()
        {
            // Plays the SoundType.SUCCESS slot; a file name set there takes precedence over loaded
            // bytes.
            if (_fileNames[(int)SoundType.SUCCESS] != null)
            {
                WCE_PlaySound(_fileNames[(int)SoundType.SUCCESS],
                    IntPtr.Zero,
                    (int)Flags.SND_ASYNC | (int)Flags.SND_FILENAME);
            }
            else if (_soundBytes[(int)SoundType.SUCCESS] != null)
            {
                WCE_PlaySoundBytes(_soundBytes[(int)SoundType.SUCCESS], IntPtr.Zero, (int)Flags.SND_ASYNC | (int)Flags.SND_MEMORY);
            }
        }

        public void play(int index)
        {
            if (index >= 0 && index < 10)
            {
                // Empty paths and empty buffers are skipped, and an index out of range plays
                // nothing.
                if (_fileNames[index] != null && _fileNames[index].Length > 0)
                {
                    WCE_PlaySound(_fileNames[index],
                        IntPtr.Zero,
                        (int)Flags.SND_ASYNC | (int)Flags.SND_FILENAME);
                }
                else if (_soundBytes[index] != null && _soundBytes[index].Length > 0)
                {
                    WCE_PlaySoundBytes(_soundBytes[index], IntPtr.Zero, (int)Flags.SND_ASYNC | (int)Flags.SND_MEMORY);
                }
            }
        }

        public void vibrate(int duration)
        {
            if (_ledControl.LedCount > 0)
            {
                // Stored on the LED controller so that vibrateThread reads it. It is passed to
                // Thread.Sleep, so it counts milliseconds.
                _ledControl.Duration = duration;

                // Each call starts a new thread, so the caller is not blocked during the sleep.
                _playThread = new Thread(new ThreadStart(this.vibrateThread));
                _playThread.Start();
            }
        }

        public void vibrateThread()
        {
            // Turns on every LED index from 0 to LedCount minus 1, then turns them off again after
            // the sleep.
            for (uint i = 0; i < _ledControl.LedCount; i++)
            {
                _ledControl.SetLedStatus(i, LedControl.LedState.On);
            }

            Thread.Sleep(_ledControl.Duration);

            for (uint i = 0; i < _ledControl.LedCount; i++)
            {
                _ledControl.SetLedStatus(i, LedControl.LedState.Off);
            }
        }

        public void play(BeepAlert alert)
        {
            // Example: BeepAlert.Question passes 0x20 to MessageBeep.
            MessageBeep((int)alert);
        }
    }

}

/*
 * A plain holder for a key, a name and five integer settings, filled by its constructor and kept
 * in public fields that any code can change later.
 */
using System.IO.Compression;
using System.Management;
using System.Media;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace TypeFlow
{
    class Profile
    {
        public string Key; 
        public string Name; 
        public int Wpm; 
        public int Variation; 
        public int WordPause; 
        public int SentencePause; 
        public int StartDelay;
        /// <summary>
        /// Arguments are taken by position, with word, sentence and delay going to WordPause,
        /// SentencePause and StartDelay; nothing is range-checked, so null strings or negative
        /// numbers are stored as given.
        /// </summary>
        public Profile(string key, string name, int wpm, int variation, int word, int sentence, int delay)
        {
            Key = key; 
            Name = name; 
            Wpm = wpm; 
            Variation = variation;
            WordPause = word; 
            SentencePause = sentence; 
            StartDelay = delay;
        }
    }
}

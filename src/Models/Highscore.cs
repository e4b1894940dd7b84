/*
 * Keeps a list of player and score pairs, stored as XML in highscore.xml in the working directory.
 * The constructor loads the file. If that throws an IOException, for example because the file is
 * missing, it writes the current empty list, which creates the file. Each Add appends one entry
 * and rewrites the whole file. GetHighscore returns every stored entry, ordered by score from
 * highest to lowest.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using FarseerPhysics.HelloWorld.Models;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerPhysics.HelloWorld.Models
{
    [System.Serializable]
    public struct PlayerScorePair
    {
        /// <summary>
        /// Calling this() first zero-initialises the struct, so its auto-properties can be assigned
        /// here.
        /// </summary>
        public PlayerScorePair(string player, int score) : this()
        {
            Player = player;
            Score = score;
        }

        public string Player { get; set; }

        public int Score { get; set; }
    }

    public class Highscore
    {
        private const string highscoreFile = "highscore.xml";
        private List<PlayerScorePair> highscoreEntries = new List<PlayerScorePair>();

        public Highscore()
        {
            try
            {
                LoadHighscore();
            }
            catch (IOException)
            {
                SaveHighscore();
            }
        }

        private void LoadHighscore()
        {
            var serializer = new XmlSerializer(typeof(List<PlayerScorePair>));

            using (var streamReader = File.OpenRead(highscoreFile))
            {
                // AddRange appends to the existing list rather than replacing it. The constructor
                // calls this once, on an empty list.
                highscoreEntries.AddRange(serializer.Deserialize(streamReader) as List<PlayerScorePair>);
            }
        }

        private void SaveHighscore()
        {
            var serializer = new XmlSerializer(typeof(List<PlayerScorePair>));
            // File.Create truncates any existing file, so the saved file holds exactly the current
            // list.
            using (var streamWriter = File.Create(highscoreFile))
            {
                serializer.Serialize(streamWriter, highscoreEntries);
            }
        }

        public void Add(string playerName, int score)
        {
            highscoreEntries.Add(new PlayerScorePair(playerName, score));
            SaveHighscore();
        }

        public IEnumerable<PlayerScorePair> GetHighscore()
        {
            // The ordering is lazy and stable, so it reflects the list at enumeration time and
            // equal scores keep the order they were added in.
            return highscoreEntries.OrderByDescending(x => x.Score);
        }
    }
}

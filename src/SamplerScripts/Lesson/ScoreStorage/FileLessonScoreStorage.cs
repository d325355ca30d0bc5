/*
 * Persists two string-keyed maps of lesson scores, best and last, as binary files under Unity's
 * persistent data path. Each file holds a 32-bit entry count followed by string/float pairs
 * written with BinaryWriter, and reading follows the same layout. Writing first clamps every score
 * into the lesson score range. When the file is missing or an I/O or format error occurs, reading
 * returns an empty map instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SamplerScripts.Lesson.ScoreStorage
{
    public class FileLessonScoreStorage : LessonScoreStorage
    {
        /// <summary>
        /// One file per map; both paths are computed once during static initialization.
        /// </summary>
        private static readonly string BestScoreDataPath = Application.persistentDataPath + "/lesson-best-score";
        private static readonly string LastScoreDataPath = Application.persistentDataPath + "/lesson-last-score";

        #region API impl
        public Dictionary<string, float> ReadBestScores()
        {
            return ReadScores(BestScoreDataPath);
        }

        public void WriteBestScores(Dictionary<string, float> scores)
        {
            WriteScores(BestScoreDataPath, scores);
        }

        public Dictionary<string, float> ReadLastScores()
        {
            return ReadScores(LastScoreDataPath);
        }

        public void WriteLastScores(Dictionary<string, float> scores)
        {
            WriteScores(LastScoreDataPath, scores);
        }
        #endregion
        
        private static Dictionary<string, float> ReadScores(string dataPath)
        {
            if (!File.Exists(dataPath))
            {
                return new Dictionary<string, float>();
            }

            using (var file = File.OpenRead(dataPath))
            using (var reader = new BinaryReader(file))
            {
                var scores = new Dictionary<string, float>();
                // A failure partway through discards the entries already read and returns an empty
                // map rather than a partial one.
                try
                {
                    var count = reader.ReadInt32();
                    for (var i = 0; i < count; i++)
                    {
                        var key = reader.ReadString();
                        // Indexer assignment lets a repeated key keep its last value instead of
                        // throwing.
                        scores[key] = reader.ReadSingle();
                    }
                }
                catch (IOException)
                {
                    return new Dictionary<string, float>();
                }
                catch (FormatException)
                {
                    return new Dictionary<string, float>();
                }

                return scores;
            }
        }

        private static void WriteScores(string dataPath, Dictionary<string, float> scores)
        {
            var scoresWithIntegrity = AssureScoresIntegrity(scores);
            
            // File.Create truncates any existing file, so the whole map is rewritten on every
            // save.
            using (var file = File.Create(dataPath))
            using (var writer = new BinaryWriter(file))
            {
                writer.Write(scoresWithIntegrity.Count);
                foreach (var entry in scoresWithIntegrity)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value);
                }
            }
        }

        /// <summary>
        /// Returns a copy with out-of-range scores clamped to
        /// Lessons.MinScorePossible..MaxScorePossible, leaving the caller's dictionary unchanged.
        /// If the maximum were 100, a score of 120 would be written as 100.
        /// </summary>
        private static Dictionary<string, float> AssureScoresIntegrity(Dictionary<string, float> scores)
        {
            var result = new Dictionary<string, float>(scores);
            // Iterates the input while editing the copy, because changing a dictionary during
            // enumeration throws.
            foreach (var entry in scores)
            {
                var score = scores[entry.Key];
                if (score < Lessons.MinScorePossible)
                {
                    result[entry.Key] = Lessons.MinScorePossible;
                    continue;
                }

                if (score > Lessons.MaxScorePossible)
                {
                    result[entry.Key] = Lessons.MaxScorePossible;
                    continue;
                }
            }

            return result;
        }
    }
}

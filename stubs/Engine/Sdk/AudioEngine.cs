// Stand-in for the native BRAROTIA audio engine (BRAROTIA.Audio: AudioEngineFactory,
// MusicGamingAudioEngine, Player, SamplerConfiguration; BRAROTIA.Audio.Internal.Android.Mgae:
// SamplerUnit, SamplingSynthUnit, ExtractorRequest/Job). There is no sound device: the engine
// resolves and checks the files and keeps the time. Internal names ("SamplesBRAROTIA/kick",
// "AllMusic/pack") are bundled files under AssetDatabase.Root whose path without its extension
// matches the name, ignoring case; external names are files on disk. A load answers at the next
// frame (Engine.Schedule) with LoadingStatus.Ok, or Failed when a file is missing (the files
// found still load). A sound lasts as long as its file says: its RIFF header's data size divided
// by its byte rate; a file that is not RIFF lasts 1 second. Starting a sample prints
// "Audio: play <id> (<file>)" and raises SampleStarted at once; SampleStopped follows at the first
// frame at which the engine's clock (Time.time) has passed the sample's length, or at once on
// Stop, which prints "Audio: stop <id>" when the sample was playing; a restart raises
// SampleStopped then SampleStarted. Player 0 plays the pack music the same
// way (prints, ends after its length); Pause keeps the position for the next Play, Stop rewinds.
// SetAudioRendering(false) mutes (printed once, sounds still run and raise their events) and true
// unmutes; Destroy stops everything without events and unloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRAROTIA.Audio.Internal.Android.Mgae;
using UnityEngine;

namespace BRAROTIA.Audio
{
    /// <summary>The scene's component that creates the app's audio engine.</summary>
    public class AudioEngineFactory : MonoBehaviour
    {
        /// <summary>
        /// Creates an engine with playerCount music players. The other two numbers (the app
        /// passes 30 and -1) change nothing here.
        /// </summary>
        public MusicGamingAudioEngine CreateForApp(int playerCount, int option2, int option3)
        {
            return new MusicGamingAudioEngine(playerCount);
        }
    }

    public class MusicGamingAudioEngine : AudioEngine
    {
        private readonly SamplerUnit m_Sampler;
        private readonly Players m_Players;
        private readonly SamplingSynthUnit m_Synth = new SamplingSynthUnit();
        private bool m_TickScheduled;

        internal MusicGamingAudioEngine(int playerCount)
        {
            m_Sampler = new SamplerUnit(this);
            m_Players = new Players(this, playerCount);
        }

        internal bool Muted { get; private set; }
        internal bool Destroyed { get; private set; }

        public MultiPlayerUnit GetMultiPlayerUnit()
        {
            return m_Players;
        }

        public SamplerUnit GetSamplerUnit()
        {
            return m_Sampler;
        }

        public SamplingSynthUnit GetSamplingSynthUnit()
        {
            return m_Synth;
        }

        public void SetAudioRendering(bool enable)
        {
            if (Destroyed || Muted == !enable) return;
            Muted = !enable;
            Debug.Log(enable ? "Audio: rendering on" : "Audio: rendering off (muted)");
        }

        public void Destroy()
        {
            if (Destroyed) return;
            Destroyed = true;
            m_Sampler.Unload();
            m_Players.Unload();
        }

        /// <summary>Checks the end times at the start of each frame while something plays.</summary>
        internal void NeedTick()
        {
            if (m_TickScheduled) return;
            m_TickScheduled = true;
            Engine.Schedule(Tick);
        }

        private void Tick()
        {
            m_TickScheduled = false;
            if (Destroyed) return;
            bool playing = m_Sampler.Tick(Time.time);
            playing |= m_Players.Tick(Time.time);
            if (playing) NeedTick();
        }

        private sealed class Players : MultiPlayerUnit
        {
            private readonly Player[] m_Players;

            public Players(MusicGamingAudioEngine engine, int count)
            {
                m_Players = Enumerable.Range(0, Math.Max(count, 0)).Select(i => new Player(engine, i)).ToArray();
            }

            public Player GetPlayer(int index)
            {
                if (index < 0 || index >= m_Players.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), index, "The engine has " + m_Players.Length + " player(s)");
                }

                return m_Players[index];
            }

            public bool Tick(float now)
            {
                bool playing = false;
                foreach (Player player in m_Players) playing |= player.Tick(now);
                return playing;
            }

            public void Unload()
            {
                foreach (Player player in m_Players) player.Unload();
            }
        }
    }

    /// <summary>The sounds a sampler load asks for: sample id → internal name or disk path.</summary>
    public class SamplerConfiguration
    {
        internal readonly List<(string Id, string Name, bool Internal)> m_Entries = new List<(string, string, bool)>();

        public void AddInternal(string id, string name)
        {
            m_Entries.Add((id, name, true));
        }

        public void AddExternal(string id, string path)
        {
            m_Entries.Add((id, path, false));
        }
    }

    /// <summary>One music player: loads one sound, plays, pauses and stops it.</summary>
    public class Player
    {
        private readonly MusicGamingAudioEngine m_Engine;
        private readonly int m_Index;
        private AudioFile m_File;
        private int m_Generation;
        private bool m_Playing;
        private float m_Position;
        private float m_StartedAt;

        internal Player(MusicGamingAudioEngine engine, int index)
        {
            m_Engine = engine;
            m_Index = index;
        }

        public void LoadExternal(string path, Action<LoadingStatus> completion)
        {
            Load(path, false, completion);
        }

        public void LoadInternal(string name, Action<LoadingStatus> completion)
        {
            Load(name, true, completion);
        }

        public void Play()
        {
            if (m_Engine.Destroyed || m_Playing) return;
            if (m_File == null)
            {
                Debug.LogWarning("Audio: player " + m_Index + " has no music loaded");
                return;
            }

            if (m_Position >= m_File.Length) m_Position = 0;
            m_Playing = true;
            m_StartedAt = Time.time - m_Position;
            Debug.Log("Audio: music " + m_File.Shown + (m_Engine.Muted ? " [muted]" : ""));
            m_Engine.NeedTick();
        }

        public void Pause()
        {
            if (!m_Playing) return;
            m_Position = Time.time - m_StartedAt;
            m_Playing = false;
            Debug.Log("Audio: music paused");
        }

        public void Stop()
        {
            m_Position = 0;
            if (!m_Playing) return;
            m_Playing = false;
            Debug.Log("Audio: music stopped");
        }

        private void Load(string name, bool isInternal, Action<LoadingStatus> completion)
        {
            if (m_Playing)
            {
                m_Playing = false;
                Debug.Log("Audio: music stopped");
            }

            m_File = null;
            m_Position = 0;
            int generation = ++m_Generation;
            AudioFile file = m_Engine.Destroyed ? null : AudioFile.Find(name, isInternal);
            if (file == null && !m_Engine.Destroyed) Debug.LogWarning("Audio: no music file for " + name);
            Engine.Schedule(() =>
            {
                if (generation == m_Generation && !m_Engine.Destroyed) m_File = file;
                completion?.Invoke(file != null ? LoadingStatus.Ok : LoadingStatus.Failed);
            });
        }

        internal bool Tick(float now)
        {
            if (!m_Playing) return false;
            if (now - m_StartedAt < m_File.Length - AudioFile.Epsilon) return true;
            m_Playing = false;
            m_Position = 0;
            Debug.Log("Audio: music ended");
            return false;
        }

        internal void Unload()
        {
            m_Playing = false;
            m_Position = 0;
            m_File = null;
            m_Generation++;
        }
    }

    /// <summary>A resolved sound file and its length in seconds.</summary>
    internal sealed class AudioFile
    {
        /// <summary>Tolerance for the clock's float sums (60 frames of 1/60 s may not add up to 1 exactly).</summary>
        internal const float Epsilon = 1e-4f;

        private AudioFile(string path, string shown)
        {
            Path = path;
            Shown = shown;
            Length = ReadLength(path);
        }

        public string Path { get; }

        /// <summary>How the file is printed: relative to the bundled assets, or its disk path.</summary>
        public string Shown { get; }

        public float Length { get; }

        /// <summary>The file for an internal name or an external path; null when there is none.</summary>
        public static AudioFile Find(string name, bool isInternal)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!isInternal) return File.Exists(name) ? new AudioFile(name, name) : null;
            string root = AssetDatabase.Root;
            string folder = root;
            string[] parts = name.Replace('\\', '/').Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(folder)) return null;
                folder = Directory.GetDirectories(folder)
                    .FirstOrDefault(d => string.Equals(System.IO.Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (folder == null) return null;
            }

            if (!Directory.Exists(folder)) return null;
            string last = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string file = files.FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase))
                          ?? files.FirstOrDefault(f => string.Equals(System.IO.Path.GetFileName(f), last, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : new AudioFile(file, System.IO.Path.GetRelativePath(root, file).Replace('\\', '/'));
        }

        /// <summary>Data size / byte rate from a RIFF WAVE header; 1 second when the file is not RIFF.</summary>
        private static float ReadLength(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    Stream stream = reader.BaseStream;
                    if (stream.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") return 1f;
                    reader.ReadUInt32();
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") return 1f;
                    uint byteRate = 0;
                    while (stream.Length - stream.Position >= 8)
                    {
                        string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        uint size = reader.ReadUInt32();
                        if (id == "fmt " && size >= 12)
                        {
                            long next = stream.Position + size;
                            reader.ReadBytes(8);
                            byteRate = reader.ReadUInt32();
                            stream.Position = next + (size & 1);
                        }
                        else if (id == "data")
                        {
                            return byteRate == 0 ? 1f : (float) ((double) size / byteRate);
                        }
                        else
                        {
                            stream.Position += size + (size & 1);
                        }
                    }

                    return 1f;
                }
            }
            catch (IOException)
            {
                return 1f;
            }
        }
    }
}

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    /// <summary>The sampler: loads a set of samples by id and starts and stops them.</summary>
    public class SamplerUnit
    {
        private readonly MusicGamingAudioEngine m_Engine;
        private Dictionary<string, AudioFile> m_Loaded = new Dictionary<string, AudioFile>();

        /// <summary>Playing sample ids with the clock time at which they end, in start order.</summary>
        private readonly List<KeyValuePair<string, float>> m_Playing = new List<KeyValuePair<string, float>>();

        private int m_Generation;

        internal SamplerUnit(MusicGamingAudioEngine engine)
        {
            m_Engine = engine;
        }

        public event Action<string> SampleStarted;
        public event Action<string> SampleStopped;

        /// <summary>
        /// Stops and unloads the current samples at once; the new set is playable when the
        /// completion runs, at the next frame. A later Load replaces an earlier one still pending.
        /// </summary>
        public void Load(SamplerConfiguration configuration, Action<LoadingStatus> completion)
        {
            StopAll(true);
            m_Loaded = new Dictionary<string, AudioFile>();
            int generation = ++m_Generation;
            var loaded = new Dictionary<string, AudioFile>();
            bool failed = m_Engine.Destroyed;
            if (!m_Engine.Destroyed)
            {
                foreach ((string id, string name, bool isInternal) in configuration.m_Entries)
                {
                    AudioFile file = AudioFile.Find(name, isInternal);
                    if (file == null)
                    {
                        failed = true;
                        Debug.LogWarning("Audio: no file for sample " + id + " (" + name + ")");
                    }
                    else
                    {
                        loaded[id] = file;
                    }
                }
            }

            Engine.Schedule(() =>
            {
                if (generation == m_Generation && !m_Engine.Destroyed) m_Loaded = loaded;
                completion?.Invoke(failed ? LoadingStatus.Failed : LoadingStatus.Ok);
            });
        }

        public void Start(string sampleId)
        {
            if (m_Engine.Destroyed) return;
            if (sampleId == null || !m_Loaded.TryGetValue(sampleId, out AudioFile file))
            {
                Debug.LogWarning("Audio: sample " + sampleId + " is not loaded");
                return;
            }

            if (RemovePlaying(sampleId)) SampleStopped?.Invoke(sampleId);
            m_Playing.Add(new KeyValuePair<string, float>(sampleId, Time.time + file.Length));
            Debug.Log("Audio: play " + sampleId + " (" + file.Shown + ")" + (m_Engine.Muted ? " [muted]" : ""));
            m_Engine.NeedTick();
            SampleStarted?.Invoke(sampleId);
        }

        public void Stop(string sampleId)
        {
            if (sampleId == null || !RemovePlaying(sampleId)) return;
            Debug.Log("Audio: stop " + sampleId);
            SampleStopped?.Invoke(sampleId);
        }

        /// <summary>Raises SampleStopped for the samples that have ended; tells whether any still plays.</summary>
        internal bool Tick(float now)
        {
            foreach (KeyValuePair<string, float> ended in m_Playing.Where(p => now >= p.Value - AudioFile.Epsilon).ToList())
            {
                // A handler of an earlier stop may have stopped or restarted this one.
                if (!m_Playing.Contains(ended)) continue;
                m_Playing.Remove(ended);
                SampleStopped?.Invoke(ended.Key);
            }

            return m_Playing.Count > 0;
        }

        internal void Unload()
        {
            StopAll(false);
            m_Loaded = new Dictionary<string, AudioFile>();
            m_Generation++;
        }

        private void StopAll(bool raise)
        {
            List<string> ids = m_Playing.Select(p => p.Key).ToList();
            m_Playing.Clear();
            if (!raise) return;
            foreach (string id in ids) SampleStopped?.Invoke(id);
        }

        private bool RemovePlaying(string sampleId)
        {
            return m_Playing.RemoveAll(p => p.Key == sampleId) > 0;
        }
    }

    /// <summary>The engine's sampling synthesizer: the app never uses it.</summary>
    public class SamplingSynthUnit
    {
        internal SamplingSynthUnit()
        {
        }
    }

    /// <summary>A request of the project's Extractor interface: nothing in the app makes one.</summary>
    public class ExtractorRequest
    {
    }

    /// <summary>A job of the project's Extractor interface: nothing in the app makes one.</summary>
    public class ExtractorJob
    {
    }
}

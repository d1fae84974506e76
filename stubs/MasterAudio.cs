// Stand-in for Master Audio (DarkTonic.MasterAudio): plays nothing, but keeps what would play (sounds,
// the playlist and the clips triggered on it) so that a run can read it.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly List<string> sounds = new List<string>();
        public static string playlist;
        public static int clipsTriggered;

        public static void PlaySound(string soundName) => sounds.Add(soundName);
        public static void StopAllOfSound(string soundName) => sounds.RemoveAll(s => s == soundName);
        public static void StopMixer() => sounds.Clear();
        public static void StopAllPlaylists() => playlist = null;

        // A playlist that is already playing goes on; another one starts from its first clip.
        public static void ChangePlaylistByName(string playlistName, bool start)
        {
            if (playlist == playlistName) return;
            playlist = playlistName;
            clipsTriggered = 0;
        }

        public static void TriggerRandomPlaylistClip() => clipsTriggered++;

        internal static void Clear()
        {
            sounds.Clear();
            playlist = null;
            clipsTriggered = 0;
            PersistentAudioSettings.MusicVolume = 1;
        }
    }

    public static class PersistentAudioSettings
    {
        public static float MusicVolume { get; set; } = 1;
    }
}

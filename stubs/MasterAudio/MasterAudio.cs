// Stand-in for DarkTonic.MasterAudio (the Master Audio plugin; no sound here): keeps and prints what
// plays, which sounds are still playing and on which transform, and honours MuteEverything.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        private static MasterAudio _instance;
        private static bool _muted;
        private static readonly List<KeyValuePair<string, Transform>> playing = new List<KeyValuePair<string, Transform>>();

        // Host-side log: names of the sounds played since the last Host.Reset, in order.
        public static readonly List<string> Played = new List<string>();

        static MasterAudio()
        {
            Host.OnReset += () => { _muted = false; playing.Clear(); Played.Clear(); };
        }

        public static MasterAudio Instance => _instance;

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// volumePercentage is ignored in this stub; Master Audio plays the sound at that share of
        /// its volume.
        /// </summary>
        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f)
        {
            return Play(sType, null);
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f)
        {
            return Play(sType, sourceTrans);
        }

        private static bool Play(string sType, Transform source)
        {
            if (_muted)
            {
                return false;
            }
            // An entry leaves only through a Stop call or a Host reset; in Master Audio a sound
            // also ends when its clip does.
            playing.Add(new KeyValuePair<string, Transform>(sType, source));
            Played.Add(sType);
            Debug.Log("[MasterAudio] play " + sType);
            return true;
        }

        public static void StopAllOfSound(string sType)
        {
            Stop(p => p.Key == sType);
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
            Stop(p => sourceTrans is not null && ReferenceEquals(p.Value, sourceTrans));
        }

        private static void Stop(System.Predicate<KeyValuePair<string, Transform>> match)
        {
            foreach (var p in playing.FindAll(match))
            {
                Debug.Log("[MasterAudio] stop " + p.Key);
            }
            playing.RemoveAll(match);
        }

        public static void MuteEverything()
        {
            if (!_muted)
            {
                _muted = true;
                Debug.Log("[MasterAudio] muted");
            }
        }

        public static void UnmuteEverything()
        {
            if (_muted)
            {
                _muted = false;
                Debug.Log("[MasterAudio] playing again");
            }
        }
    }
}

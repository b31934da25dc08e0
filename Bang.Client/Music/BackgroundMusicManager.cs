/*
 * Plays background music continuously in a shuffled order, surviving scene changes as a single
 * persistent instance. Awake builds a shuffled copy of the clip list. Every frame, if the audio
 * source has stopped, the next clip is taken from the front of that list and removed. When the
 * list runs out it is reshuffled, so each clip plays once per round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Bang.Client.Music
{
    internal class BackgroundMusicManager : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;
        
        [SerializeField]
        private AudioClip[] backgroundMusicClips;

        public static BackgroundMusicManager Singleton { get; private set; }
        // Playlist of remaining songs that are not played of the current playlist.
        private List<AudioClip> _playlist = new List<AudioClip>();

        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            // Registration happens before the playlist is built, so a duplicate is destroyed
            // without shuffling anything.
            Singleton = this;
            DontDestroyOnLoad(this);
            PrepareRandomPlaylist();
        }

        private void Update()
        {
            // Also fires on the first frame and after any stop, so any silence immediately
            // advances to the next clip.
            if (!audioSource.isPlaying)
            {
                ChangeSong();
            }
        }

        /// <summary>
        /// Prepares orders of songs in the playlist (may repeat same order).
        /// </summary>
        private void PrepareRandomPlaylist()
        {
            // Each clip gets a random integer key in [0, clip count). Ties keep their original
            // relative order because OrderBy is stable. With 3 clips, keys come from 0 to 2, so
            // two clips often share a key.
            _playlist = backgroundMusicClips
                .ToList() // to make shallow copy
                .OrderBy(_ => Random.Range(0, backgroundMusicClips.Length))
                .ToList();
        }

        private void ChangeSong()
        {
            if (_playlist.Count == 0)
            {
                PrepareRandomPlaylist();
            }
            // The clip is assigned and started before it is removed from the front, so the list
            // always holds the songs still to play in this round.
            audioSource.clip = _playlist[0];
            audioSource.Play();
            _playlist.RemoveAt(0);
        }
    }
}

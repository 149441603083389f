/*
 * Plays background music through the XNA MediaPlayer from instruction strings of the form
 * volume|loop flag|songs, optionally with a fourth intro-track part. PlayMusic builds such a
 * string from a song name, and PlayMusicFromInstruction resolves it into a song list and a
 * shuffled play order. Update must run every frame: it advances the cross-fade, recomputes the
 * volume and starts the next song whenever the player has stopped or a fade-out has just finished.
 * Every request after the first starts a fade, so the switch happens at the fade's silent
 * midpoint. If audio setup fails in the constructor, the playback and volume methods return early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid;

namespace ProjectFluid
{
    public class MusicManager
    {
        #region enums
        /// <summary>
        /// Keys into fixedPlaylists; a song entry equal to one of these names expands to that whole
        /// list. NONE is the empty string and maps to an empty list, so the instruction "1|n|"
        /// leaves nothing to play and Update stops the player.
        /// </summary>
        private const string NONE = "";
        private const string LIGHT = "light";
        private const string DARK = "dark";
        private const string MENU = "menu";
        private const string END = "end";
        private const string CREDITS = "credits";
        #endregion

        #region consts
        /// <summary>
        /// Fade length measured in accumulated time. The first half fades out at normal speed and
        /// the second half fades back in six times faster, so the fade-in takes about 2.5 / 6 ≈
        /// 0.42 s of real time.
        /// </summary>
        private const float FADE_TIME = 5f;
        private const float fadeInSpeedupMulti = 6.0f;
        /// <summary>
        /// Assigned only in the constructor: true once all songs have loaded without an
        /// InvalidOperationException.
        /// </summary>
        private readonly bool canHaveSongs = false;
        /// <summary>
        /// Used to build the content names dark1..dark9 and light1..light8.
        /// </summary>
        private const int darkTrackCount = 9;
        private const int lightTrackCount = 8;

        private const float HALF_FADE_TIME = FADE_TIME / 2f;
        #endregion

        #region vars
        /// <summary>
        /// Set by PlayMusicFromInstruction and cleared by updateFadeFactor once the full fade time
        /// has elapsed.
        /// </summary>
        private volatile bool fading = false;
        /// <summary>
        /// Raised once when the fade crosses its silent midpoint; Update consumes it to start the
        /// next song.
        /// </summary>
        private volatile bool fadeOutComplete = false;
        /// <summary>
        /// True while the first entry of currentPlaylist is an intro that must play first and then
        /// be removed.
        /// </summary>
        private volatile bool introSongOfPlaylist = false;
        private volatile bool loop = false;
        private bool firstSong = true;//to skip fading for the first track
        /// <summary>
        /// Last value written to MediaPlayer.Volume, used to skip redundant writes.
        /// </summary>
        private float lastVolume = 1;
        private float baseVolume = 1f;

        /// <summary>
        /// Instruction string of the active playlist, compared against new requests so the same
        /// music is not restarted.
        /// </summary>
        private volatile string currentlyPlayingInstructions = "";
        private volatile List<Song> currentPlaylist = new List<Song>(); //needs to be volatile because it is loaded in an async method

        #endregion

        /// <summary>
        /// Shuffled permutation of playlist indices, walked by getIndexToPlay through
        /// currentPlayListOrderIndex.
        /// </summary>
        private int[] currentPlayListOrder = null;
        private int currentPlayListOrderIndex = 0;
        private ProjFluidLogger Logger;
        private readonly Dictionary<string, List<Song>> fixedPlaylists = new Dictionary<string, List<Song>>();

        /// <summary>
        /// Change of pauseFadeFactor per UpdateVolume call; at 0.005 it takes 150 calls to sink
        /// from 1 to the 0.25 floor while paused.
        /// </summary>
        float steps = 0.005f;

        /// <summary>
        /// Sinks toward 0.25 while the game is paused and climbs back to 1 otherwise.
        /// </summary>
        float pauseFadeFactor = 1.0f;

        #region volume regulation
        /// <summary>
        /// volume that is set onto mediaplayer, updated during game logic update
        /// </summary>
        float globalVol = 0;

        /// <summary>
        /// accumulated delta between fadings, reset and starts on fades
        /// </summary>
        float accumDelta = 0.0f;
        /// <summary>
        /// Previous accumDelta, kept to detect the single update in which the fade crosses its
        /// midpoint.
        /// </summary>
        float accumDeltaPrev = 0.0f;

        /// <summary>
        /// multiplied with global volume if fading is needed, live value, never below 0, either raises to 1 on upwards fade or drops to 0
        /// </summary>
        volatile float fadeFactor = 1.0f;
        #endregion



        public MusicManager(ProjFluidLogger _Logger)
        {
            Logger = _Logger;
            try
            {
                // Shuffle and repeat are off because Update picks each next song from this class's
                // own play order.
                MediaPlayer.IsShuffled = false;
                MediaPlayer.IsRepeating = false;
                MediaPlayer.Volume = 1.0f;
                this.lastVolume = 1f;
                // Songs load before canHaveSongs is set, so a failing audio device leaves music
                // disabled. Only InvalidOperationException is caught; any other exception escapes
                // the constructor.
                loadAllSongs();
                canHaveSongs = true;
            }
            catch (InvalidOperationException)
            {
                canHaveSongs = false;
                Logger.LogWarning("musicmanager", "ctor", "failed to create audio resources, is no audio device enabled? Disabling music altogether.");
            }
        }

        private void loadAllSongs()
        {
            fixedPlaylists.Add(NONE, new List<Song>());
            fixedPlaylists.Add(MENU, new List<Song> { GameManager.GameContentManager.Load<Song>("music\\menutheme") });
            fixedPlaylists.Add(CREDITS, new List<Song> { GameManager.GameContentManager.Load<Song>("music\\credits") });
            fixedPlaylists.Add(END, new List<Song> { GameManager.GameContentManager.Load<Song>("music\\end_end") });
            List<Song> l = new List<Song>();
            for (int i = 1; i <= darkTrackCount; i++)
            {
                Song song = GameManager.GameContentManager.Load<Song>("music\\dark" + i);
                l.Add(song);
            }
            // Shuffled once at load time; playback order is randomized again through
            // currentPlayListOrder.
            Shuffle<Song>(l);
            fixedPlaylists.Add(DARK, l);

            l = new List<Song>();
            for (int i = 1; i <= lightTrackCount; i++)
            {
                Song song = GameManager.GameContentManager.Load<Song>("music\\light" + i);
                l.Add(song);
            }
            Shuffle<Song>(l);
            fixedPlaylists.Add(LIGHT, l);
        }

        /// <summary>
        /// for checking if a setup supports music
        /// </summary>
        /// <returns>true if there was no exception in the init phase</returns>
        public bool CanHaveMusic()
        {
            return canHaveSongs;
        }

        /// <summary>
        /// In-place Fisher–Yates shuffle: n walks down from the end, and each slot swaps with a
        /// random slot in 0..n, since Next(n + 1) excludes its bound. Lists of 0 or 1 elements are
        /// left unchanged. The type parameter is named Song but accepts any element type.
        /// </summary>
        public static void Shuffle<Song>(IList<Song> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = GameManager.rand.Next(n + 1);
                Song value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }


        /// <summary>
        /// plays ONE song and not endless, overrides a playlist
        /// </summary>
        /// <param name="songNameOrInstruction"></param>
        /// <param name="volume"></param>
        /// <param name="loopSong"></param>
        public void PlayMusic(string songNameOrInstruction, float volume = 1f, bool loopSong = false)
        {
            if (!CanHaveMusic())
            {
                return;
            };
            // A null name is ignored; so is an empty name that is not an instruction, through the
            // length check below.
            if (songNameOrInstruction == null)
            {
                return;
            }

            // Any string containing '|' is passed on as a complete instruction, so the volume and
            // loop arguments are ignored in that case.
            if (isInstructionString(songNameOrInstruction))
            {
                PlayMusicFromInstruction(songNameOrInstruction);
            }
            else
            {
                if (songNameOrInstruction.Length > 0)
                {
                    // Builds "volume|l or n|name"; "R" keeps the float exact when it is parsed
                    // back.
                    string volStr = volume.ToString("R");
                    string loopStr = loopSong ? "l" : "n";
                    string instruction = volStr + "|" + loopStr + "|" + songNameOrInstruction;
                    PlayMusicFromInstruction(instruction);
                }
            }
        }

        private bool isInstructionString(string possibleInstruction)
        {
            return possibleInstruction.Contains('|');
        }


        /// <summary>
        /// Plays custom music strings or fixed playlists
        /// </summary>
        /// <param name="songInstructions">[float volume]|[l|n]|[introTrack|]songfile1;songfile2;xyz.song OR fixedListIdentifier (e.g. light, dark, menu,...)
        /// On intructions without intro track, the trackcount is 3, if the intro is preset it is 4</param>
        public void PlayMusicFromInstruction(string songInstructions, bool enforceRestart = false)
        {
            if (!CanHaveMusic())
            {
                return;
            };
            if (songInstructions == null)
            {
                return;
            }
            // Returns early when the same song list is already playing, unless enforceRestart is
            // set, so changing only the volume or the loop flag has no effect here.
            if (sameInstructionsIgnoringIntro(songInstructions, currentlyPlayingInstructions) && !enforceRestart)
            {
                return;
            }

            try
            {
                // The very first request starts without a fade. Later requests start a cross-fade,
                // so the old song fades out before Update switches to the new list.
                if (!firstSong)
                {
                    fading = true;
                }
                firstSong = false;

                String[] s = songInstructions.Split('|');
                // Three parts are volume, loop flag and songs; a fourth names an intro track. For
                // example "0.8|n|dark;menu" yields the nine dark songs followed by the menu theme
                // at volume 0.8.
                if (s.Length == 3 || s.Length == 4)
                {
                    List<Song> songList = new List<Song>();

                    baseVolume = Convert.ToSingle(s[0]);
                    UpdateVolume();
                    loop = (s[1] == "l");
                    // The intro goes in at index 0, so Update plays it first and then removes it.
                    if (s.Length == 4 && !string.IsNullOrWhiteSpace(s[3]))
                    {
                        songList.Add(GameManager.GameContentManager.Load<Song>("music\\" + s[3]));
                        introSongOfPlaylist = true;
                    }

                    // Each ;-separated entry is either a fixed playlist name or a song file under
                    // music. A song that fails to load is logged and skipped, and the rest of the
                    // list is kept.
                    String[] songlist = s[2].Split(';');
                    for (int i = 0; i < songlist.Length; i++)
                    {
                        try
                        {
                            //fixed playlist
                            if (fixedPlaylists.ContainsKey(songlist[i]))
                            {
                                songList.AddRange(fixedPlaylists[songlist[i]]);
                            }
                            else//filename
                            {
                                songList.Add(GameManager.GameContentManager.Load<Song>("music\\" + songlist[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            GameManager.Logger.LogWarning(ToString(), "ShuffleSongQueue(1)", "Cannot load song: " + songlist[i] + " (" + e.Message + ")");
                        }
                    }
                    // With four parts the intro is left out of the order length, because Update
                    // removes it from the list after playing it, and the remaining count then
                    // matches the order.
                    if (s.Length == 4)
                    {
                        createPlayListOrder(songList.Count - 1);
                    }
                    else
                    {
                        createPlayListOrder(songList.Count);
                    }
                    // The new list replaces the old one at once, but playback only moves to it
                    // when Update sees the player stopped or the fade-out completed.
                    currentPlaylist = songList;
                    currentlyPlayingInstructions = songInstructions;
                }
                else
                {
                    GameManager.Logger.LogError(ToString(), "ShuffleSongQueue(1)", "Wrong instruction count");
                }
            }
            catch (Exception ex)
            {
                GameManager.Logger.LogException(ToString(), "ShuffleSongQueue(1)", ex);
            }
        }

        /// <summary>
        /// Takes effect at once, because UpdateVolume recomputes and writes the combined volume.
        /// </summary>
        public void SetBaseVolume(float vol)
        {
            this.baseVolume = vol;
            UpdateVolume();
        }

        /// <summary>
        /// any vol and loop settings are ignored for this
        /// </summary>
        /// <param name="songInstructions"></param>
        /// <param name="currentlyPlayingInstructions"></param>
        /// <returns></returns>
        private bool sameInstructionsIgnoringIntro(string songInstructions, string currentlyPlayingInstructions)
        {
            // Only the song-list part is compared, so "1|n|dark" and "0.5|l|dark" count as the
            // same music. A request with an intro never matches anything but an identical string.
            if (songInstructions == currentlyPlayingInstructions)
            {
                return true;
            }
            String[] first = songInstructions.Split('|');
            //if intro track, then do not skip
            if (first.Length == 4)
            {
                return false;
            }

            String[] second = currentlyPlayingInstructions.Split('|');
            if (first.Length >= 3 && second.Length >= 3)
            {
                return first[2] == second[2];
            }
            else
            {
                return false;
            }
        }

        public void Update(float deltaSecs)
        {
            if (!CanHaveMusic())
            {
                return;
            };

            // The fade advances before the volume is recomputed, so this frame's fadeFactor is
            // used.
            updateFadeFactor(deltaSecs);
            UpdateVolume();

            // The next song starts when the player is no longer playing, which includes the end of
            // a song, or at the silent midpoint of a cross-fade.
            if (MediaPlayer.State != MediaState.Playing || fadeOutComplete)
            {
                if (fadeOutComplete)
                {
                    fadeOutComplete = false;
                }
                List<Song> queue = currentPlaylist;
                // An intro plays once and is then removed, so later picks choose only among the
                // regular songs.
                if (queue.Count > 0 && introSongOfPlaylist)
                {
                    introSongOfPlaylist = false;

                    MediaPlayer.Play(queue[0]);
                    Debug.Assert(MediaPlayer.State == MediaState.Playing);
                    GameManager.Logger.LogInformation("now playing: " + queue[0].Name);
                    queue.RemoveAt(0);
                }
                else if (queue.Count > 0)
                {
                    int index = getIndexToPlay(queue.Count);
                    MediaPlayer.Play(queue[index]);
                    Debug.Assert(MediaPlayer.State == MediaState.Playing);
                    GameManager.Logger.LogInformation("now playing: " + queue[index].Name);
                }
                else if (MediaPlayer.State == MediaState.Playing)
                {
                    // An empty playlist, such as the NONE list, silences the player.
                    MediaPlayer.Stop();
                }
            }
        }

        /// <summary>
        /// returns random index or index in randomized module element queue
        /// </summary>
        /// <param name="lengthOfQueue"></param>
        /// <returns></returns>
        private int getIndexToPlay(int lengthOfQueue)
        {
            int[] indexOrder = currentPlayListOrder;
            // If the queue length no longer matches the order array, a uniformly random index is
            // used instead.
            if (lengthOfQueue != currentPlayListOrder.Length)
            {
                return QUARAREN.Helper.Random.Next(0, lengthOfQueue);
            }
            int retVal = indexOrder[currentPlayListOrderIndex];

            // After the last entry the index wraps to 0 and the order is reshuffled. With order
            // [2,0,1], calls return 2, 0 and 1, then follow a new permutation that again ends with
            // 1.
            currentPlayListOrderIndex++;
            if (currentPlayListOrderIndex >= indexOrder.Length)
            {
                currentPlayListOrderIndex = 0;
                shuffle();
            }
            // An order entry past the end of the current queue falls back to a random index.
            if (retVal < lengthOfQueue)
            {
                return retVal;
            }
            else
            {
                return QUARAREN.Helper.Random.Next(0, lengthOfQueue);
            }
        }


        /// <summary>
        /// is called each time MediaPlayer.Play() is called, does not use its own internal volume variable, use fields instead
        /// </summary>

        private void UpdateVolume()
        {
            if (!CanHaveMusic())
            {
                return;
            };
            // globalVol is refreshed only outside the pause state, so it keeps its last value
            // while paused.
            if (GameManager.CurrentGameState != GameState.INGAME_PAUSED)
            {
                globalVol = GameManager.GlobalVolumeAudioFactor;
                pauseFadeFactor = Math.Min(1.0f, pauseFadeFactor + steps);
            }
            else
            {
                pauseFadeFactor = Math.Max(0.25f, pauseFadeFactor - steps);
            }



            // The volume is the product of all factors; for example base 0.8, damage 1, global 1,
            // fade 0.5, pause 1 and music setting 0.5 give 0.2.
            float newVolume = baseVolume * GameManager.DamageMusicVolumeFactor * globalVol * fadeFactor * pauseFadeFactor * GameManager.GameSettingsTbl.MusicVolume;
            // Writes only on a real change, so MediaPlayer.Volume is not set every frame.
            if (Math.Abs(newVolume - lastVolume) > 0.000001f)
            {
                MediaPlayer.Volume = newVolume;
                lastVolume = newVolume;
            }
        }

        /// <summary>
        /// value needs to change in update because MediaPlayer.InternalState maybe flickers into Paused triggering multiple updates
        /// </summary>
        /// <param name="deltaSecs"></param>
        private void updateFadeFactor(float deltaSecs)
        {
            if (fading)
            {
                accumDeltaPrev = accumDelta;
                // Before the midpoint, time accumulates at real speed; after it, six times faster.
                accumDelta += (accumDelta > HALF_FADE_TIME) ? (deltaSecs * fadeInSpeedupMulti) : (deltaSecs);
                // fadeFactor forms a V over accumDelta: 1 at 0, 0 at 2.5 and back to 1 at 5. For
                // example, both 1.25 and 3.75 give 0.5.
                float value = Math.Abs(accumDelta - HALF_FADE_TIME) / HALF_FADE_TIME;
                fadeFactor = Math.Max(0.0f, Math.Min(1.0f, value));

                // True on exactly one update, the one whose step crosses the midpoint.
                if (accumDelta > HALF_FADE_TIME && accumDeltaPrev <= HALF_FADE_TIME)
                {
                    fadeOutComplete = true;
                }
                // Once past the full fade time everything resets, ready for the next fade.
                if (accumDelta > FADE_TIME)
                {
                    fading = false;
                    accumDelta = 0;
                    accumDeltaPrev = 0;
                    fadeFactor = 1;
                }
            }
        }

        /// <summary>
        /// needs to be stopped on game end
        /// </summary>
        public void StopMusic()
        {
            if (!CanHaveMusic())
            {
                return;
            };
        }

        /// <summary>
        /// Forwards to PlayMusic; the loop flag comes before the volume here, unlike in PlayMusic.
        /// </summary>
        internal void StartSong(string songName, bool loop, float volume = 1.0f)
        {
            PlayMusic(songName, volume, loop);
        }

        /// <summary>
        /// A plain name without '|' becomes an instruction such as "1|n|dark".
        /// </summary>
        internal void ShuffleSongQueue(string musicList)
        {
            PlayMusic(musicList, 1.0f, false);
        }

        /// <summary>
        /// Builds the identity order 0..length-1, shuffles it and restarts at its first entry.
        /// </summary>
        private void createPlayListOrder(int length)
        {
            currentPlayListOrder = new int[length];
            for (int i = 0; i < length; i++)
            {
                currentPlayListOrder[i] = i;
            }
            shuffle();
            currentPlayListOrderIndex = 0;
        }

        private void shuffle()
        {
            // With fewer than two entries there is nothing to reorder.
            if (currentPlayListOrder.Length < 2)
            {
                return;
            }

            // The song that just played sits in the last slot and stays at the end, so it is
            // not repeated right away.
            for (int i = 0; i < currentPlayListOrder.Length - 1; i++)
            {
                int tmp = currentPlayListOrder[i];
                // The upper bound is exclusive, so the last slot stays fixed while the other
                // entries are shuffled.
                int swapIndex = QUARAREN.Helper.Random.Next(i, currentPlayListOrder.Length - 1);
                currentPlayListOrder[i] = currentPlayListOrder[swapIndex];
                currentPlayListOrder[swapIndex] = tmp;
            }
        }
    }
}

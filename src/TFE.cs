/*
 * Holds the game-wide static state (current player, gameplay object, settings and a login flag),
 * starts and loads games, and checks or buys the "unlock" product. Dictionary loads a per-language
 * word database as a byte stream, either from Resources or through a Downloader, and opens it on a
 * thread-pool task. A background filler loop then keeps per-length queues of validated words, and
 * GetWord draws from these before it generates a word directly. Words receives keyboard characters
 * and routes them to the on-screen words, with one shared character index across every word being
 * retyped. Before runs ahead of the first scene load and After runs after it.
 */
using System;
using Cysharp.Threading.Tasks;
using WelraNo.Extensions;
using WelraNo.Settings;
using SRF;
using SRF.Components;
using UnityEngine;
using System.Linq;
using WelraNo;
using WelraNo.Backend;
using WelraNo.Purchasing;
using Newtonsoft.Json;
using LiteDB;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UniRx;
using System.Collections;
using System.Text.RegularExpressions;

public static partial class TFE
    {
        public static GamePlay gamePlay = new GamePlay();
        /// <summary>
        /// Set to true by both NewGame and LoadGame; nothing shown here sets it back to false.
        /// </summary>
        public static bool loggedIn = false;
        /// <summary>
        /// Replaced by NewGame and LoadGame. Dictionary.Anagram reads its Mode from thread-pool
        /// threads.
        /// </summary>
        public static Player player = new Player();
        /// <summary>
        /// Eight colours, parsed once when the type initialises. readonly fixes only the array
        /// reference, so its elements can still be replaced.
        /// </summary>
        public readonly static Color[] powerUpsColors = new Color[]{ WelraNoExtensions.HexToColor ("A1C2FFFF", true), WelraNoExtensions.HexToColor ("00FFF2FF", true), WelraNoExtensions.HexToColor ("19FF00FF", true), WelraNoExtensions.HexToColor ("F9FF00FF", true), 
                                                                     WelraNoExtensions.HexToColor ("FFAA00FF", true), WelraNoExtensions.HexToColor ("FF6700FF", true), WelraNoExtensions.HexToColor ("FF0000FF", true), WelraNoExtensions.HexToColor ("D300FFFF", true)};

        public static Settings settings = new Settings();
        public static string TFEDictionaryUI = "Typing Fingers UI";
        /// <summary>
        /// The same product id is used by Purchase and Purchased, so both refer to one product.
        /// </summary>
        private static readonly string unlockId = "unlock";
        
        /// <summary>
        /// The name is registered with PlayerManager before the new Player is built. Difficulty and
        /// Mode are then set on that fresh instance.
        /// </summary>
        public static void NewGame(string name, Difficulty difficulty, Mode mode)
        {
            Debug.Log("TFE | Creating new game : "+name);

            PlayerManager.AddPlayer(name);
            player = new Player();
            player.Difficulty = difficulty;
            player.Mode = mode;

            Debug.Log("TFE | Game created : " + player.Name);

            loggedIn = true;
        }

        /// <summary>
        /// Selects the stored player and then builds a new Player. Unlike NewGame, it leaves
        /// Difficulty and Mode at whatever the new Player holds.
        /// </summary>
        public static void LoadGame(string name)
        {
            PlayerManager.SelectPlayer(name);
            player = new Player();
            loggedIn = true;
        }

        /// <summary>
        /// Clamps the level into the hullColors range so that a high level reuses the last colour.
        /// For example, with five colours, Seven (value 6) clamps to index 4, and any negative cast
        /// value maps to index 0.
        /// </summary>
        public static Color ToColor(this PowerUpLevel level)
        {
            return Settings<TFESettings>.instance.hullColors[Mathf.Clamp((int)level, 0, Settings<TFESettings>.instance.hullColors.Count-1)];
        }

        /// <summary>
        /// Runs before the first scene loads. Dictionary.Init hooks language changes and starts the
        /// first load, and Words.Init hooks keyboard input.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Before()
        {
            Dictionary.Init();
            Words.Init();
        }

        /// <summary>
        /// Unity calls AfterSceneLoad methods after the BeforeSceneLoad ones, so this runs after
        /// Before.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void After()
        {
            Settings.Init();
        }

        /// <summary>
        /// Hands the callbacks to Store unchanged, so both results arrive through them.
        /// </summary>
        public static void Purchase(Action<string, string> onPurchased, Action<string, string> onFailed)
        {
            Store.PurchaseProduct(unlockId, onPurchased, onFailed);
        }

        public static bool Purchased()
        {
            return Store.Purchased(unlockId);
        }

        public static partial class Dictionary
        {
            /// <summary>
            /// Volatile because the thread-pool task that opens the database writes it, while the
            /// filler loop reads it on another thread.
            /// </summary>
            private static volatile bool _initialized = false;
            
            public static bool initialized
            {
                get { return _initialized; }
            }

            /// <summary>
            /// Set on a thread-pool task and cleared on the main thread when the language changes.
            /// </summary>
            private static volatile LiteRepository dbRep;
            /// <summary>
            /// The language that the loaded or loading database belongs to. LoadDictionary compares
            /// it with Lang.selectedLanguage to skip a reload of the same language.
            /// </summary>
            private static Lang.LanguageCode selectedLanguage = Lang.LanguageCode.Unassigned;
            private static Downloader dbDownloader = null;
            /// <summary>
            /// Keeps the bytes that the LiteRepository reads from.
            /// </summary>
            private static MemoryStream dbStream = null;
            
            /// <summary>
            /// Holds one queue per word length, with keys 1 to 20. The filler loop tops up lengths
            /// 1 through 19 to 20 words each.
            /// </summary>
            private static ConcurrentDictionary<int, ConcurrentQueue<string>> cache = new ConcurrentDictionary<int, ConcurrentQueue<string>>()
            {
                [1] = new ConcurrentQueue<string>(),[2] = new ConcurrentQueue<string>(),[3] = new ConcurrentQueue<string>(),[4] = new ConcurrentQueue<string>(),[5] = new ConcurrentQueue<string>(),
                [6] = new ConcurrentQueue<string>(),[7] = new ConcurrentQueue<string>(),[8] = new ConcurrentQueue<string>(),[9] = new ConcurrentQueue<string>(),[10] = new ConcurrentQueue<string>(),
                [11] = new ConcurrentQueue<string>(),[12] = new ConcurrentQueue<string>(),[13] = new ConcurrentQueue<string>(),[14] = new ConcurrentQueue<string>(),[15] = new ConcurrentQueue<string>(),
                [16] = new ConcurrentQueue<string>(),[17] = new ConcurrentQueue<string>(),[18] = new ConcurrentQueue<string>(),[19] = new ConcurrentQueue<string>(),[20] = new ConcurrentQueue<string>()
            };

            /// <summary>
            /// Counts the filler tasks started; only the latest keeps running.
            /// </summary>
            private static volatile int threads = 0;
            /// <summary>
            /// The charset the cached words were built from, null for dictionary words ("" while a
            /// dictionary loads). The filler empties the cache when the charset changes, and GetWord
            /// takes no cached word of another one.
            /// </summary>
            private static volatile string cacheAnagram = null;
            /// <summary>
            /// Seeded from the clock ticks, truncated to int.
            /// </summary>
            private readonly static System.Random random = new System.Random((int)System.DateTime.Now.Ticks);
            
            /// <summary>
            /// Inside Dictionary, this property hides the outer TFE.settings field, so every use of
            /// settings here reads TFEDictionarySettings.
            /// </summary>
            private static TFEDictionarySettings settings
            {
                get { return Settings<TFEDictionarySettings>.instance; }
            }

            /// <summary>
            /// Joins the base url with the lower-case language code and ".bytes". For example, EN
            /// gives settings.url + "en.bytes".
            /// </summary>
            private static string dbDownaloderUrl
            {
                get { return settings.url + Lang.selectedLanguage.ToString().ToLower() + ".bytes";}
            }

            private static string dbFileName
            {
                get { return Lang.selectedLanguage.ToString().ToLower() + ".bytes";}
            }

            /// <summary>
            /// Has no extension, because Unity Resources paths omit it.
            /// </summary>
            private static string dbResourcesPath
            {
                get { return settings.resourcesPath + Lang.selectedLanguage.ToString().ToLower();}
            }
            
            /// <summary>
            /// Runs from Before. It loads at once only when no language has been loaded yet, and
            /// later loads follow Lang.OnLanguageChange.
            /// </summary>
            internal static void Init()
            {
                if (TFEDebugSettings.debug)
                {
                    Debug.Log("TFE | DB : Init()");
                }
                
                Lang.OnLanguageChange += InitSelectedLanguage;
                
                if (selectedLanguage == Lang.LanguageCode.Unassigned)
                {
                    InitSelectedLanguage();
                }
            }

            /// <summary>
            /// Runs the load as a coroutine through MainThreadDispatcher, because the Resources
            /// calls and frame yields in LoadDictionary need the main thread.
            /// </summary>
            private static void InitSelectedLanguage()
            {
                MainThreadDispatcher.StartCoroutine(LoadDictionary());
            }
            
            
            private static IEnumerator LoadDictionary()
            {
                // With no language chosen, or a repeat event for the language already held,
                // nothing is reset or reloaded.
                if (Lang.selectedLanguage == Lang.LanguageCode.Unassigned) yield break;
                if (selectedLanguage == Lang.selectedLanguage) yield break;
                
                // Clears the ready flag and the old database first. The cache loop then stops
                // drawing words from the previous language while the new one loads, and GetWord
                // takes no cached word until the loop has emptied the cache on the new one.
                _initialized = false;
                cacheAnagram = "";

                dbStream = null;
                dbRep = null;

                // Recorded before loading finishes, so a second event for the same language during
                // the load returns at the check above.
                selectedLanguage = Lang.selectedLanguage;

                // When Resources yields no asset, the code falls through to the downloader below.
                if (settings.useResources)
                {
                    if(TFEDebugSettings.debug) Debug.Log("TFE | Resources : Loading : "+dbResourcesPath);
                
                    var request = Resources.LoadAsync<TextAsset>(dbResourcesPath);
                    // Polls once per frame until the async load completes.
                    while (request.isDone == false)
                    {
                        yield return null;
                    }

                    if (request.asset)
                    {
                        InitDictionary((request.asset as TextAsset).bytes);
                        yield break;
                    }   
                }

                // A new Downloader is created for each load. InitDictionary is the callback that
                // gets the bytes, taken from disc or from the download.
                dbDownloader = new Downloader ("TFE_DICTIONARY");

                dbDownloader.LoadBytesFromDiscOrDownload (	
                    dbFileName, 
                    dbDownaloderUrl, 
                    InitDictionary, 
                    null, 
                    null, 
                    true, 
                    settings.forceDownload, 
                    true
                    );
            }

            /// <summary>
            /// Empty or null bytes only log an error. _initialized then stays false, so the filler
            /// loop started for this language never fills the cache.
            /// </summary>
            private static void InitDictionary(byte[] bytes)
            {
                if (bytes == null || bytes.Length == 0)
                {
                    Debug.LogError("TFE | InitDictionary() : bytes null!!!");
                    return;
                }

                if ( TFEDebugSettings.debug)
                {
                    Debug.Log("TFE | InitDictionary() : " + bytes.Length);
                }
                
                dbStream = new MemoryStream(bytes);
                dbStream.Position = 0;
                
                // This starts a new filler task each time a dictionary loads, and the one before
                // ends after its pass. The task waits on _initialized, which only becomes true once
                // the LiteRepository below is opened.
                InitDicionaryCache();
                
                // Opening the repository runs on a thread-pool task so that parsing the stream
                // does not block the main thread.
                Task.Run(() =>
                {
                    try
                    {
                        dbRep = new LiteRepository(dbStream);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex.Message);
                        dbRep = null;
                    }

                    // _initialized becomes true only once a repository exists. The filler loop
                    // waits on this flag.
                    if(dbRep != null)
                    {
                        _initialized = true;
                        if (TFEDebugSettings.debug) Debug.Log("TFE | DB : Initialized - " + selectedLanguage);
                    }
                    else
                    {
                        Debug.LogError("TFE | DB : Not Initialized - " + selectedLanguage);
                    }
                });
            }
            
            /// <summary>
            /// Each call takes a new token from Interlocked.Increment, and the loop runs only while
            /// its token equals threads. Example: the first load's loop holds 1; a language switch
            /// starts a loop with 2, and loop 1 exits at its next check.
            /// </summary>
            public static void InitDicionaryCache()
            {
                if (TFEDebugSettings.debug) Debug.Log("TFE | DB : Initialing Cache");
                
                var thread = Interlocked.Increment(ref threads);
                Task.Run(async () =>
                {
                    while (thread == threads)
                    {
                        if (_initialized)
                        {
                            // Recomputed on each pass, so a change of mode or charset empties the
                            // queues on the next pass.
                            var anagram = Anagram();
                            if (anagram != cacheAnagram)
                            {
                                // The queues are emptied before the new charset is published, so
                                // GetWord only takes words whose charset matches cacheAnagram.
                                foreach (var queue in cache.Values) queue.Clear();
                                cacheAnagram = anagram;
                            }
                            // Each pass adds at most one word per length. Lengths already holding
                            // 20 words are skipped, so a full cache leaves the pass idle.
                            for (int i = 1; i < 20; i++)
                            {
                                if (cache.ContainsKey(i))
                                {
                                    if (cache[i] != null && cache[i].Count < 20)
                                    {
                                        var s = GetWordInternal(i, anagram);
                                        if (Validator.Validate(s))
                                        {
                                            cache[i].Enqueue(s);
                                        }
                                        else
                                        {
                                            // Stepping i back makes the loop retry the same length
                                            // after Validator rejects a word.
                                            i--;
                                        }
                                    }
                                }
                            }
                        }
                
                        // Sleeps the pool thread for 50 ms between passes. The lambda has no
                        // await, so the whole loop runs on that one thread.
                        Thread.Sleep(50);
                    }
                });
            }

            /// <summary>
            /// Returns null outside EDU mode, which marks dictionary words. In EDU mode it returns
            /// the current charset string.
            /// </summary>
            private static string Anagram()
            {
                if (player.Mode != Mode.EDU) return null;
                return TFELanguageSettings.GetCharset().GetCharset();
            }

            /// <summary>
            /// First tries a cached word of the same charset. On a cache miss it keeps generating until Validator
            /// accepts one, which runs on a thread-pool thread through UniTask.Run.
            /// </summary>
            public static UniTask<string> GetWord(int length)
            {
                // Read on the calling thread before the task starts, so the word and the cache
                // check both use the same charset.
                var anagram = Anagram();
                
                return UniTask.Run(() =>
                {
                    // A cached word is used only when the cache was built from the same charset.
                    string s = anagram == cacheAnagram ? GetWordCached(length) : null;

                    if (String.IsNullOrEmpty(s))
                    {
                        do
                        {
                            s = GetWordInternal(length, anagram);
                        } while (!Validator.Validate(s));
                    }

                    return s;
                });
            }

            /// <summary>
            /// Returns null when the length has no queue (outside 1 to 20) or when its queue is
            /// empty. GetWord then generates a word.
            /// </summary>
            private static string GetWordCached(int length)
            {
                string s;
                
                if (cache.ContainsKey(length))
                {
                    if (cache[length].TryDequeue(out s))
                    {
                        if (TFEDebugSettings.debug) Debug.Log("TFE | Cached word : " + s);
                        return s;
                    }
                }

                return null;
            }

            /// <summary>
            /// Picks each character uniformly from anagram, with repeats allowed. For example,
            /// length 3 over "ab" can give "aba". A non-positive length or an empty charset returns
            /// the fixed placeholder instead.
            /// </summary>
            private static string GetRandomCharWord(int length, string anagram)
            {
                if (length <= 0 || String.IsNullOrEmpty(anagram))
                {
                    return "??????";
                }

                string result = "";
                    
                for (int i = 0; i < length; i++)
                {
                    // Both the filler task and GetWord can call this method, so the shared
                    // System.Random is locked while it is used.
                    lock (random) result += anagram[random.Next(0, anagram.Length)];
                }

                return result;
            }
            
            /// <summary>
            /// Only English has a pattern. For every other language, GetValidator returns null and
            /// Validate accepts any word.
            /// </summary>
            private static class Validator
            {
                public static bool Validate(string s)
                {
                    var validator = GetValidator();
                    if (validator == null) return true;
                    return validator.IsMatch(s);
                }
                
                private static Regex GetValidator()
                {
                    if (Lang.selectedLanguage == Lang.LanguageCode.EN)
                    {
                        return en;
                    }

                    return null;
                }

                /// <summary>
                /// Matches whole strings made only of ASCII letters, digits and spaces. The empty
                /// string also matches.
                /// </summary>
                private static Regex en = new Regex("^[a-zA-Z0-9 ]*$", RegexOptions.Compiled);
            }
        }

        public static class Words
        {
            /// <summary>
            /// The number of characters matched so far, shared by every word currently in Rewrite
            /// state.
            /// </summary>
            private static int charIndex = 0;
            
            /// <summary>
            /// Null entries and entries marked removed are pruned at the start of OnChar.
            /// </summary>
            public static List<TFEGPWord> words = new List<TFEGPWord>();

            /// <summary>
            /// Invoked for each word that receives the character while it is in Rewrite state.
            /// </summary>
            public static Action<TFEGPWord> OnWordFocused;

            internal static void Init()
            {
                if (TFEDebugSettings.debug) Debug.Log("TFE_Input.OnCharacter += OnChar");
                
                KeyboardBehaviour.OnCharacter += OnChar;
            }
            
            /// <summary>
            /// Resets each word but leaves the list and charIndex unchanged.
            /// </summary>
            public static void Reset()
            {
                foreach (var w in words)
                {
                    w.Reset();
                }
            }
            
            /// <summary>
            /// Handles one keypress. It prunes dead words, starts or continues retyping the words
            /// that match, and then moves charIndex forward, resets it on a completed word, or
            /// keeps it on a miss. Each keypress that gets this far plays one of the SM.PlayFX
            /// sounds.
            /// </summary>
            private static void OnChar(char c)
            {
                if(SRSingleton<TFEGP>.Instance.paused) return;
                
                if (TFEDebugSettings.debug) Debug.Log("OnChar: " + words.Count);
                
                bool correctCharacter = false;
                bool completeWord = false;
                bool anyRewrite = false;

                // Iterates backwards so that RemoveAt does not skip the entry after each removed
                // one.
                for (int i = words.Count - 1; i >= 0; i--)
                {
                    if (words[i] == null || words[i].removed)
                    {
                        words.RemoveAt(i);
                        continue;
                    }

                    if (words[i].state == WordState.Rewrite)
                    {
                        anyRewrite = true;
                    }
                }

                // When no word is mid-retype, matching starts again from the first character.
                if (words.Count == 0 || anyRewrite == false)
                {
                    charIndex = 0;
                }

                c = Settings<TFESettings>.instance.toUpperCase ? c.ToString().ToUpper()[0] : c;

                // If any word is paused, the character is dropped without a sound and charIndex
                // stays as it is.
                foreach (TFEGPWord word in words)
                {
                    if (word.paused) return;
                }

                foreach (TFEGPWord word in words)
                {
                    if (string.IsNullOrEmpty(word.word)) continue;

                    // A word enters Rewrite only at charIndex 0, while Active, and when its first
                    // letter matches. For example, typing 'c' with "cat" and "cow" both Active
                    // puts both into Rewrite.
                    if (charIndex == 0 && word.state == WordState.Active && word.word[0] == c)
                    {
                        word.state = WordState.Rewrite;
                    }

                    if (word.state == WordState.Rewrite)
                    {
                        word.OnChar(c);
                        OnWordFocused?.Invoke(word);

                        // A word whose own charIndex moved past the shared one has accepted this
                        // character.
                        if (word.charIndex > charIndex) correctCharacter = true;
                        if (word.state == WordState.Done) completeWord = true;
                    }
                }

                // Completing one word sends every other word in Rewrite back to Active and
                // restarts at index 0.
                if (completeWord)
                {
                    charIndex = 0;

                    foreach (TFEGPWord word in words)
                    {
                        if (word.state == WordState.Rewrite) word.state = WordState.Active;
                    }
                    
                    SM.PlayFX(UnityEngine.Random.value > 0.5f ? "KEY_1" : "KEY_2");
                }
                else if (correctCharacter)
                {
                    // Words that did not advance fall back to Active. Example: "cat" and "cow" are
                    // both at 1; typing 'a' moves cat to 2 and charIndex to 2, so cow, still at 1,
                    // becomes Active.
                    charIndex++;

                    foreach (TFEGPWord word in words)
                    {
                        if (word.charIndex < charIndex && word.state == WordState.Rewrite)
                        {
                            word.state = WordState.Active;
                        }
                    }
                    
                    SM.PlayFX(UnityEngine.Random.value > 0.5f ? "KEY_1" : "KEY_2");
                }
                else
                {
                    // No word advanced, so charIndex is kept and the words stay in Rewrite for the
                    // next key.
                    SM.PlayFX("KEY_WRONG");
                }
            }
        }

    public enum CrystalSize
    {
        /// <summary>
        /// Starts at 1, so default(CrystalSize) is 0, which is not a named member.
        /// </summary>
        Small = 1,
        Medium = 2,
        Big = 3
    }

    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
    }

    public enum EnemyDestroyableType
    {
        Ship,
        Projectile,
        Asteroid,
        Capsule
    }

    public enum EnemyFormation
    {
        Triangle,
        Grid,
        V,
        Wedge,
        Echelon,
        Row,
        Circle
    }

    public enum EnemyMovement
    {
        Seek,
        SeekOscillation,
        ForwardSuicide,
        Wander,
        Forward,
        ForwardThenHorizontal,
        ForwardThenWavingHorizontal,
        Boss
    }

    public enum EnemyProjectile
    {
        Bullet,
        Rocket,
        Mine
    }

    public enum EnemySkin
    {
        Green,
        Blue,
        Red,
        Gold,
        Black
    }

    public enum EnemyState
    {
        Inactive,
        Active,
        Intercepting,
        Destroyed
    }

    public enum EnemySubType
    {
        Fighter,
        FlyingTurret,
        BattleShip,
        Carrier,
        Frigate,
        Boss,
        Drone,
        Mothership
    }

    public enum EnemyTurretType
    {
        Random,
        Shield,
        Cannon,
        Launcher,
        Silencer
    }

    public enum EnemyType
    {
        Droid,
        UFO,
    }

    public interface IPowerUp
    {
        void Init();
        void SetPowerUpEffects(PowerUpTypes powerUpType);
    }

    public static class Medails
    {
        public enum Medail
        {
            Bronze,
            Silver,
            Gold,
            /// <summary>
            /// A sentinel far above the real medals.
            /// </summary>
            Undefined = int.MaxValue,
        }
    }

    public enum Mode
    {
        EDU, ARC
    }

    /// <summary>
    /// Each value is tied to its PowerUpTypes value, so casts between the two enums keep their
    /// meaning. For example, (PowerUpTypes)PowerUpColletable.Laser is PowerUpTypes.Laser (6).
    /// </summary>
    public enum PowerUpColletable
    {
        AtomBomb = PowerUpTypes.AtomBomb,
        Laser = PowerUpTypes.Laser,
        TimeStop = PowerUpTypes.TimeStop
    }

    public enum PowerUpLevel
    {
        /// <summary>
        /// Zero-based, so One is 0. ToColor uses this value directly as an index into hullColors.
        /// </summary>
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven
    }

    public enum PowerUpTypes
    {
        AADefend,
        AntiRadar,
        AtomBomb,
        Cannon,
        HQComputer,
        Hull,
        Laser,
        Shield,
        TimeStop
    }

    public enum Universe
    {
        Droids,
        UFOs,
    }

    public enum WordState
    {
        /// <summary>
        /// Protected is first, so it is the default value of a new WordState.
        /// </summary>
        Protected,
        Active,
        Rewrite,
        Done
    }

    public enum Zones
    {
        One,
        Two,
        Three,
        /// <summary>
        /// A sentinel above the numbered zones.
        /// </summary>
        Undefined = Int32.MaxValue
    }
    }

extern alias game;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using LiteDB;
using UniRx;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    public class WordsTests : EngineTest
    {
        static readonly ConcurrentDictionary<int, ConcurrentQueue<string>> Cache = (ConcurrentDictionary<int, ConcurrentQueue<string>>)typeof(Game.Dictionary).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        // Asks as a word on screen does: the answer comes back on the main thread, in a frame.
        static string Word(int length)
        {
            string word = null;
            Game.Dictionary.GetWord(length).ToObservable().Subscribe(s => word = s);
            for (int i = 0; i < 500 && word == null; i++) { Frames(1); Thread.Sleep(5); }
            return word;
        }

        [Fact]
        public void ArcadeDrawsDictionaryWordsOfEachLengthAndTheCacheFills()
        {
            BootTests.BootGame();
            Game.player.Mode = Game.Mode.ARC;
            Game.Dictionary.InitDicionaryCache(); // an earlier test's filler may have ended on its player
            // Its first pass empties the cache of an earlier test's mode.
            Until(() => typeof(Game.Dictionary).GetField("cacheAnagram", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null, 9000, 10);

            for (int i = 0; i < 9000 && Enumerable.Range(1, 19).Any(n => Cache[n].Count < 20); i++) Thread.Sleep(10);
            Thread.Sleep(300); // the filler before the one started above may end its pass a word past 20
            var filled = Enumerable.Range(1, 19).Select(n => Cache[n].Count).ToArray();
            Assert.All(filled, count => Assert.True(count >= 20));
            Thread.Sleep(300);
            Assert.Equal(filled, Enumerable.Range(1, 19).Select(n => Cache[n].Count)); // and then stop

            var bytes = System.IO.File.ReadAllBytes(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources/TFE/Dictionaries/en.bytes"));
            using (var db = new LiteRepository(new System.IO.MemoryStream(bytes)))
            {
                foreach (int n in new[] { 1, 7, 20 })
                {
                    string word = Word(n);
                    Assert.Equal(n, word.Length);
                    Assert.True(db.Query<BsonDocument>("words").Where("$.Text = @0", word).Exists(), word);
                }
            }
        }

        // After a switch to EDU, a length the cache holds arcade words for and a length it does not cache both
        // give words of the mission's charset.
        [Fact]
        public void EduBuildsWordsFromTheMissionsCharset()
        {
            BootTests.BootGame();
            Game.player.Mode = Game.Mode.ARC;
            Game.Dictionary.InitDicionaryCache();
            Until(() => Cache[5].Count >= 20, 9000, 10);
            Game.player.Mode = Game.Mode.EDU;
            Game.player.Universe = Game.Universe.Droids;
            Game.player.Mission = 2;

            Assert.Matches(new Regex("^[fjdksl]{5}$"), Word(5));
            Assert.Matches(new Regex("^[fjdksl]{20}$"), Word(20));
        }
    }
}

/*
 * Tests the Downloader's disc-or-download path with a FileStandInServer serving a temporary folder
 * that holds a copy of the English dictionary. The constructor creates that folder and server for
 * each test, and Dispose removes both. The server's download count shows whether a disc copy was
 * used instead of the server. The disc copy lives under DataPath, named with the TFE_DICTIONARY_
 * prefix before the file id.
 */
extern alias game;
using System;
using System.IO;
using System.Reflection;
using StandIns;
using UnityEngine;
using WelraNo.Backend;
using Xunit;

namespace TFE.Tests
{
    public class DictionaryDownloadTests : EngineTest
    {
        /// <summary>
        /// A fresh folder name for each test instance, so tests never share served files.
        /// </summary>
        readonly string served = Path.Combine(Path.GetTempPath(), "tfe-served-" + Guid.NewGuid().ToString("N"));
        readonly FileStandInServer server;
        readonly byte[] dictionary = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/TFE/Dictionaries/en.bytes"));

        public DictionaryDownloadTests()
        {
            Directory.CreateDirectory(served);
            File.WriteAllBytes(Path.Combine(served, "en.bytes"), dictionary);
            server = new FileStandInServer(served);
        }

        public override void Dispose()
        {
            server.Dispose();
            Directory.Delete(served, true);
            base.Dispose();
        }

        byte[] Load(string serverSideHash = null)
        {
            byte[] result = null;
            string saved = null;
            new Downloader("TFE_DICTIONARY").LoadBytesFromDiscOrDownload("en.bytes", server.url + "en.bytes", b => result = b, null, serverSideHash, saved: p => saved = p);
            // Waits for the saved callback, then returns whatever the bytes callback gave by then.
            Until(() => saved != null, 5000, 2);
            return result;
        }

        [Fact]
        public void TheDictionaryMissingFromResourcesIsDownloadedSavedAndReadFromDiscNextTime()
        {
            string copy = Path.Combine(DataPath, "TFE_DICTIONARY_en.bytes");
            // Two starts: the first must download and the second read the copy, so the count stays
            // at 1 across both.
            for (int start = 0; start < 2; start++)
            {
                // The program starts afresh (no language loaded yet), its dictionary missing from Resources.
                EngineHost.Reset();
                TFEDictionarySettings.instance.url = server.url;
                TFEDictionarySettings.instance.resourcesPath = "Missing/";
                // Resets the private static selected language so the boot loads a language again,
                // as on a fresh start.
                typeof(game::TFE.Dictionary).GetField("selectedLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Lang.LanguageCode.Unassigned);
                EngineHost.Boot(typeof(TFEDictionarySettings).Assembly, null);
                // Not yet initialized straight after Boot: the loading finishes only in later
                // frames.
                Assert.False(game::TFE.Dictionary.initialized);
                // The bytes go to the dictionary first, to the disc copy after.
                Until(() => game::TFE.Dictionary.initialized && File.Exists(copy) && File.ReadAllBytes(copy).AsSpan().SequenceEqual(dictionary), 5000, 2);
                Assert.Equal(1, server.downloads);
            }
        }

        [Fact]
        public void AWrongMD5DeletesTheDiscCopyAndDownloadsAgain()
        {
            string copy = Path.Combine(DataPath, "TFE_DICTIONARY_en.bytes");
            // Three junk bytes make a disc copy whose MD5 cannot match the server's.
            File.WriteAllBytes(copy, new byte[] { 1, 2, 3 });
            string md5 = new System.Net.Http.HttpClient().GetStringAsync(server.url + "en.bytes.md5").Result;
            Assert.Equal(dictionary, Load(md5));
            Assert.Equal(1, server.downloads);
            Assert.Equal(dictionary, File.ReadAllBytes(copy));
        }

        [Fact]
        public void AnEmptyFileIdOrUrlGivesNoBytesAndAsksNoServer()
        {
            var downloader = new Downloader("TFE_DICTIONARY");
            foreach (var (fileId, url) in new[] { ("", server.url + "en.bytes"), ("en.bytes", null) })
            {
                // result starts non-null so that the Assert.Null below proves the callback ran
                // with null.
                byte[] result = { 0 };
                float progress = 0;
                // Both inputs end at once: null returned, progress reported as 1 and no request
                // made.
                Assert.Null(downloader.LoadBytesFromDiscOrDownload(fileId, url, b => result = b, p => progress = p));
                Assert.Null(result);
                Assert.Equal(1f, progress);
            }
            Assert.Equal(0, server.downloads);
        }

        [Fact]
        public void AFailedDownloadGivesNoBytes()
        {
            // de.bytes is not in the served folder, so the download fails; the starting { 0 } lets
            // Until tell a null from the callback apart from no call at all.
            byte[] result = { 0 };
            new Downloader("TFE_DICTIONARY").LoadBytesFromDiscOrDownload("de.bytes", server.url + "de.bytes", b => result = b);
            Until(() => result == null, 5000, 2);
        }
    }
}

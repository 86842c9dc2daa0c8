using System.Threading;
using LiteDB;

public static partial class TFE
{
    public static partial class Dictionary
    {
        /// <summary>
        /// EDU builds the word from the mission's charset. ARC waits for the database and draws a
        /// random word of that length from its words collection; a length it has no word for gives
        /// an empty string.
        /// </summary>
        private static string GetWordInternal(int length, string anagram)
        {
            if (anagram != null) return GetRandomCharWord(length, anagram);

            LiteRepository rep;
            while (!_initialized || (rep = dbRep) == null)
            {
                Thread.Sleep(50);
            }

            var count = rep.Query<TFEGPWord.Word>("words").Where("LENGTH($.Text) = @0", length).Count();
            if (count == 0) return "";

            int skip;
            lock (random) skip = random.Next(count);
            var word = rep.Query<TFEGPWord.Word>("words").Where("LENGTH($.Text) = @0", length).Skip(skip).FirstOrDefault();
            return word.Text;
        }
    }
}

/*
 * Opens or creates the database file my.db, then times each step with a stopwatch and prints the
 * elapsed time. It counts the words collection, ensures an index on Text, and prints every word
 * whose Text starts with "Te" by ordinal comparison.
 */
using System;
using LiteDB;
using System.Diagnostics;
using UnityEngine;
using System.Threading.Tasks;

public class LiteDBTest : MonoBehaviour
{
    private async void Start()
    {
        await Test();
    }

    /// <summary>
    /// Contains no await, so the whole body runs synchronously inside Start.
    /// </summary>
    private async Task Test()
    {
        Stopwatch stw = new Stopwatch();
        stw.Start();
        using (var db = new LiteDatabase(@"my.db"))
        {
            print(stw.Elapsed);
            var col = db.GetCollection<Word>("words", BsonAutoId.ObjectId);
            print(col.Count());
            print(stw.Elapsed);
            col.EnsureIndex(x => x.Text);
            print(stw.Elapsed);
            var words = col.Find(x => x.Text.StartsWith("Te", StringComparison.Ordinal));
            print(stw.Elapsed);
            foreach (var word in words)
            {
                print(word.Text);
            }
        }

    }

    class Word
    {
        public string Text { get; set; }
    }

}

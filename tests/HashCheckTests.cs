/*
 * Tests the CRC-32 stream hash and the file hash check that a player runs at start. Check points
 * the checker's static file list at a temporary game folder and runs the load-time initializers.
 * It then polls the collected log for the report line, because the report may be logged later from
 * another thread. Tests in the assembly run one at a time, so the shared log and current directory
 * serve one test at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using FilesHashes;
using UnityEngine;
using Xunit;

public class HashCheckTests : EngineTest
{
    [Fact]
    public void Crc32GivesTheCheckValueThroughTheBlockLoopAndItsTail()
    {
        // Known CRC-32 results for two ASCII inputs, written as eight lowercase hex digits.
        Assert.Equal("cbf43926", new MemoryStream(Encoding.ASCII.GetBytes("123456789")).GetHash<Crc32>());
        Assert.Equal("414fa339", new MemoryStream(Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog")).GetHash<Crc32>());
    }

    [Fact]
    public void TheStartCheckReportsChangedAndMissingFiles()
    {
        var dir = Path.Combine(Home, "game");
        Directory.CreateDirectory(Path.Combine(dir, "Data"));
        File.WriteAllText(Path.Combine(dir, "Data", "level1"), "123456789");
        File.WriteAllText(Path.Combine(dir, "Data", "level2"), "changed");
        // Each line is a path under Data, then a colon, then the expected hash. level1 matches its
        // content, level2's content differs and level3 has no file, so the report names level2 and
        // "level3 (missing)" with the /Data prefix and leaves out level1.
        File.WriteAllLines(Path.Combine(dir, "Data", "hashes.txt"), new[] { "/level1:cbf43926", "/level2:cbf43926", "/level3:00000000" });
        var report = Check(dir);
        Assert.StartsWith("Mismatched hashes:", report);
        Assert.Contains("/Data/level2", report);
        Assert.Contains("/Data/level3 (missing)", report);
        Assert.DoesNotContain("level1", report);

        // With only the matching entry left, the report is the ok line.
        File.WriteAllLines(Path.Combine(dir, "Data", "hashes.txt"), new[] { "/level1:cbf43926" });
        Assert.Equal("Hashes are ok!", Check(dir));
    }

    /// <summary>
    /// A player started in that folder.
    /// </summary>
    private string Check(string dir)
    {
        var cwd = Environment.CurrentDirectory;
        // The current directory is the game folder only while the list is rebuilt, and it is
        // restored before the check runs.
        Environment.CurrentDirectory = dir;
        // The file list is read when the checker is first touched; a later start reads it anew.
        var files = (List<string>)typeof(HashChecker).GetField("m_Files", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        files.Clear();
        files.AddRange(dir.Files());
        Environment.CurrentDirectory = cwd;
        Logs.Clear();
        // The checker starts as on a player launch, and its report reaches the log afterwards;
        // this is why the log is read under its lock and polled.
        Host.RunInitializeOnLoadMethods();
        // Up to 500 polls 10 ms apart, about five seconds; if no report line arrives, null is
        // returned and the caller's assertions fail.
        for (int i = 0; i < 500; i++)
        {
            lock (Logs)
            {
                var report = Logs.Find(l => l.StartsWith("Hashes are ok!") || l.StartsWith("Mismatched hashes:"));
                if (report != null) return report;
            }
            Thread.Sleep(10);
        }
        return null;
    }
}

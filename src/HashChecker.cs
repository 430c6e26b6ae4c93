/*
 * On load, a background thread reads expected hashes from every hashes.txt under the working
 * directory, hashes each listed file found there and logs mismatched or missing paths. The file
 * list is built once at class initialization, and all shared collections are cleared after
 * logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FilesHashes;
using UnityEngine;

public class HashChecker
{
	private static readonly Dictionary<string, string> m_BuildHashes = new Dictionary<string, string>();
	private static readonly string m_CurrentDir = Directory.GetCurrentDirectory();
	private static readonly List<string> m_Files = m_CurrentDir.Files().ToList();
	private static readonly List<string> m_ChangedFiles = new List<string>();
	private static Thread m_Thread;
	
	[RuntimeInitializeOnLoadMethod]
	static void Initialize()
	{
		m_Thread = new Thread(ThreadBody);
		m_Thread.Start();
	}

	static void CheckComplete()
	{
		if (m_ChangedFiles.Any())
		{
			Debug.Log("Mismatched hashes: " + m_ChangedFiles.Aggregate(string.Empty,
				(s, s1) => s + Environment.NewLine + s1));
		}
		else
		{
			Debug.Log("Hashes are ok!");
		}

		m_BuildHashes.Clear();
		m_Files.Clear();
		m_ChangedFiles.Clear();
		m_Thread = null;
	}

	static void ThreadBody()
	{
		m_Files
			.Where(f => f.EndsWith("hashes.txt"))
			.Modify(f =>
			{
				// With working directory C:\Game, a hashes.txt in C:\Game\Data listing /a.bin:h
				// gives the key /Data/a.bin; a duplicate key or a line without a colon throws and
				// ends the thread before logging.
				var relativePath = Path.GetDirectoryName(f).Replace(m_CurrentDir, string.Empty).Replace("\\", "/");
				File.ReadAllLines(f).Modify(l =>
				{
					var kv = l.Split(':');
					m_BuildHashes.Add(relativePath + kv[0], kv[1]);
				});
			});

		var checkedFiles = new List<string>();
		
		m_Files
		.Modify(f =>
		{
			var relativePath = f.Replace(m_CurrentDir, string.Empty).Replace("\\", "/");
			
			if (m_BuildHashes.ContainsKey(relativePath))
			{
				checkedFiles.Add(relativePath);
				// A null hash never equals the stored text, so an unreadable file counts as
				// changed.
				if (!m_BuildHashes[relativePath].Equals(f.GetHash<Crc32>()))
				{
					m_ChangedFiles.Add(relativePath);
				}
			}
		});

		// Expected entries that match no file on disk are reported with a (missing) suffix.
		m_ChangedFiles.AddRange(m_BuildHashes
		.Where(kv => !checkedFiles.Contains(kv.Key))
		.Select(kv => kv.Key + " (missing)"));

		CheckComplete();
	}
}

/*
 * Keeps a newest-first history of at most 50 roll lines, each stamped with DateTime ticks. The
 * history is stored in history.dat under persistentDataPath as "ticks:text" lines, loaded once
 * when Instance is first read, and rewritten whole after each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Logging
{
    private static Logging inst;

    private List<KeyValuePair<long, string>> lines;

    public Logging()
    {
        lines = new List<KeyValuePair<long, string>>();
        if (File.Exists(FileName))
        {
            var inputLines = File.ReadAllLines(FileName);
            foreach (var line in inputLines)
            {
                // Splits at the first colon only, so the text may itself contain colons; a
                // malformed tick value makes Int64.Parse throw.
                var split = line.Split(new char[] { ':' }, 2);
                lines.Add(new KeyValuePair<long, string>(Int64.Parse(split[0]), split[1]));
            }
        }
        Debug.Log(FileName);
    }


    public static Logging Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new Logging();
            }

            return inst;
        }
    }

    private string FileName
    {
        get
        {
            return (Path.Combine(Application.persistentDataPath, "history.dat"));
        }
    }

    private void Save()
    {
        File.WriteAllLines(FileName, lines.Select(o => o.Key + ":" + o.Value).ToArray());
    }

    public List<string[]> GetLines()
    {
        // Each entry becomes [date as "dd.MM.yy H:mm", text].
        return lines.Select(o => new string[] { new DateTime(o.Key).ToString("dd.MM.yy H:mm"), o.Value }).ToList();
    }

    public void AddLine(string line)
    {
        lines.Insert(0, new KeyValuePair<long, string>(DateTime.Now.Ticks, line));
        // Once the list reaches 51 entries, the oldest one at index 50 is dropped.
        if (lines.Count > 50)
        {
            lines.RemoveAt(50);
        }
        Save();
    }

    public void Clear()
    {
        lines.Clear();
        Save();
    }

}

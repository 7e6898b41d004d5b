/*
 * Keeps per-level counters of up presses, down presses and failures in a static dictionary keyed
 * by level number. Any Log call creates the entry on first use. WriteFile dumps every entry as
 * label and value lines. The counters are never reset, so each write includes all levels logged
 * since start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class DataLog {
		private class LevelLog{
		public int upButtonCount;
		public int downButtonCount;
		public int failCount;
		public LevelLog(){
		}
	}

	private static Dictionary<int, LevelLog> levelDic = new Dictionary<int, LevelLog>();

	public static void LogUpButton(int levelNum){
		LevelLog lvlog;
		if (!levelDic.TryGetValue(levelNum, out lvlog)){
			lvlog = new LevelLog();
			levelDic.Add(levelNum, lvlog);
		}
		lvlog.upButtonCount ++;
	}

	public static void LogDownButton(int levelNum){
				LevelLog lvlog;
		if (!levelDic.TryGetValue(levelNum, out lvlog)){
			lvlog = new LevelLog();
			levelDic.Add(levelNum, lvlog);
		}
		lvlog.downButtonCount ++;
	}

	public static void LogFail(int levelNum){
				LevelLog lvlog;
		if (!levelDic.TryGetValue(levelNum, out lvlog)){
			lvlog = new LevelLog();
			levelDic.Add(levelNum, lvlog);
		}
		lvlog.failCount ++;
	}

	/// <summary>
	/// Only ensures an entry exists, so a won level appears in the file even with all counts at
	/// zero.
	/// </summary>
	public static void LogWin(int levelNum){
				LevelLog lvlog;
		if (!levelDic.TryGetValue(levelNum, out lvlog)){
			lvlog = new LevelLog();
			levelDic.Add(levelNum, lvlog);
		}
	}

	/// <summary>
	/// Overwrites the file at path and writes levels in dictionary enumeration order.
	/// </summary>
	public static void WriteFile(string path){
		StreamWriter sw = new StreamWriter(path);
		foreach (int num in levelDic.Keys){
			LevelLog lvlog = levelDic[num];
			sw.WriteLine("Level "+num);
			sw.WriteLine("Up Button Count:");
			sw.WriteLine(lvlog.upButtonCount);
			sw.WriteLine("Down Button Count:");
			sw.WriteLine(lvlog.downButtonCount);
			sw.WriteLine("Fail Count:");
			sw.WriteLine(lvlog.failCount);
		}
		sw.Flush();
		sw.Close();
	}
}

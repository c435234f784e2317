// Stand-in for the studio framework's save-file manager (not its code): one binary file per registered name in the save folder, a version first, then the owner's data.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FrimaEngine
{
	public class ProfileManager
	{
		private class Entry
		{
			public Action<BinaryReader, int> m_OnLoad;
			public Action<BinaryWriter> m_OnSave;
			public Action m_OnReset;
			public int m_Version;
		}

		private static ProfileManager s_Instance;
		private readonly Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

		static ProfileManager()
		{
			EngineHost.OnReset += () => s_Instance = null;
		}

		public static ProfileManager InstanceQuick
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new ProfileManager();
				}
				return s_Instance;
			}
		}

		/// <summary>The file that holds the data saved under that name.</summary>
		public string GetFilePath(string aName)
		{
			return Path.Combine(Application.persistentDataPath, aName + ".sav");
		}

		/// <summary>Registers (or replaces) how the data of that name is read, written and reset.</summary>
		public void Register(string aName, Action<BinaryReader, int> aOnLoad, Action<BinaryWriter> aOnSave, Action aOnReset, int aVersion)
		{
			m_Entries[aName] = new Entry { m_OnLoad = aOnLoad, m_OnSave = aOnSave, m_OnReset = aOnReset, m_Version = aVersion };
		}

		/// <summary>Reads the file into its owner; false, with the owner reset, when the file is missing, of another
		/// version or unreadable.</summary>
		public bool LoadDataFromFile(string aName)
		{
			Entry lEntry = Find(aName);
			if (lEntry == null)
			{
				return false;
			}
			string lPath = GetFilePath(aName);
			try
			{
				if (File.Exists(lPath))
				{
					using (BinaryReader lReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(lPath))))
					{
						int lVersion = lReader.ReadInt32();
						if (lVersion == lEntry.m_Version)
						{
							lEntry.m_OnLoad(lReader, lVersion);
							return true;
						}
						Debug.Log("ProfileManager: " + aName + " is version " + lVersion + ", not " + lEntry.m_Version + "; reset");
					}
				}
			}
			catch (Exception lException)
			{
				Debug.LogWarning("ProfileManager: " + aName + " is unreadable (" + lException.Message + "); reset");
			}
			lEntry.m_OnReset();
			return false;
		}

		/// <summary>Writes the version and the owner's data in memory, then replaces the file.</summary>
		public void SaveDataToFile(string aName)
		{
			Entry lEntry = Find(aName);
			if (lEntry == null)
			{
				return;
			}
			MemoryStream lStream = new MemoryStream();
			using (BinaryWriter lWriter = new BinaryWriter(lStream))
			{
				lWriter.Write(lEntry.m_Version);
				lEntry.m_OnSave(lWriter);
			}
			string lPath = GetFilePath(aName);
			Directory.CreateDirectory(Path.GetDirectoryName(lPath));
			File.WriteAllBytes(lPath + ".tmp", lStream.ToArray());
			File.Move(lPath + ".tmp", lPath, true);
		}

		/// <summary>Resets the owner's data and saves it.</summary>
		public void ResetDataFile(string aName)
		{
			Entry lEntry = Find(aName);
			if (lEntry != null)
			{
				lEntry.m_OnReset();
				SaveDataToFile(aName);
			}
		}

		private Entry Find(string aName)
		{
			Entry lEntry;
			if (aName != null && m_Entries.TryGetValue(aName, out lEntry))
			{
				return lEntry;
			}
			Debug.LogError("ProfileManager: nothing registered as " + aName);
			return null;
		}
	}
}

// Stand-in for Steamworks.NET SteamRemoteStorage: Steam Cloud files kept in the folder SteamCloud under Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		static string folder
		{
			get { return Path.Combine(Application.persistentDataPath, "SteamCloud"); }
		}

		static string path(string name)
		{
			return Path.Combine(folder, name);
		}

		/// <summary>
		/// Writes straight to a local file with no quota or sync; an IO error throws here, where
		/// Steam's FileWrite returns false instead.
		/// </summary>
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			Directory.CreateDirectory(folder);
			using (FileStream f = File.Create(path(pchFile)))
				f.Write(pvData, 0, cubData);
			return true;
		}

		// Copies up to cubDataToRead bytes of the file into pvData; returns how many (0 when it is missing).
		public static int FileRead(string pchFile, byte[] pubDataToRead, int cubDataToRead)
		{
			if (!FileExists(pchFile))
				return 0;
			byte[] data = File.ReadAllBytes(path(pchFile));
			int n = System.Math.Min(data.Length, cubDataToRead);
			System.Array.Copy(data, pubDataToRead, n);
			return n;
		}

		public static bool FileExists(string pchFile)
		{
			return File.Exists(path(pchFile));
		}

		public static bool FileDelete(string pchFile)
		{
			if (!FileExists(pchFile))
				return false;
			File.Delete(path(pchFile));
			return true;
		}

		public static int GetFileSize(string pchFile)
		{
			return FileExists(pchFile) ? (int)new FileInfo(path(pchFile)).Length : 0;
		}

		public static int GetFileCount()
		{
			return Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
		}

		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			FileInfo f = new FileInfo(Directory.GetFiles(folder)[iFile]);
			pnFileSizeInBytes = (int)f.Length;
			return f.Name;
		}
	}
}

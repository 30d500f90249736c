using System;
using System.IO;
using Steamworks;

/// <summary>
/// The byte/file layer. Persistent files live in GM.dataPath under their own name. "Dual" files
/// are written both there and to Steam Cloud; a user's own files are named "{identifier}_{key}".
/// </summary>
public static class FileIO
{
	static string Local(string name)
	{
		return string.Format("{0}/{1}", GM.dataPath, name);
	}

	static string UserFile(User u, string key)
	{
		return string.Format("{0}_{1}", u.identifier, key);
	}

	static void WriteDual(string name, byte[] bytes)
	{
		Directory.CreateDirectory(GM.dataPath);
		File.WriteAllBytes(Local(name), bytes);
		SteamRemoteStorage.FileWrite(name, bytes, bytes.Length);
	}

	static byte[] ReadCloud(string name)
	{
		if (!SteamRemoteStorage.FileExists(name))
			return null;
		byte[] data = new byte[SteamRemoteStorage.GetFileSize(name)];
		SteamRemoteStorage.FileRead(name, data, data.Length);
		return data;
	}

	public static void SaveBytesPersistent_User(User u, string name, byte[] bytes)
	{
		if (bytes == null)
			return;
		Directory.CreateDirectory(GM.dataPath);
		File.WriteAllBytes(Local(name), bytes);
	}

	public static void SaveBytesDualLoaction_User(User u, string key, byte[] bytes)
	{
		WriteDual(UserFile(u, key), bytes);
	}

	/// <summary>
	/// Adventure data is shared between users, so its file keeps its own name ("{id}.bytes").
	/// </summary>
	public static void SaveAdventureDataDualLoaction_User(User u, string fileName, byte[] bytes)
	{
		WriteDual(fileName, bytes);
	}

	/// <summary>
	/// Hands back the uncompressed text of the user's file, or null when neither copy holds the
	/// token (missing or damaged).
	/// </summary>
	public static void LoadBytesFromCloud_Validate_User(User u, string key, string token, Action<string> callback)
	{
		string name = UserFile(u, key);
		string text = ZipHelper.UncompressString(ReadCloud(name));
		if (!text.Contains(token))
			text = ZipHelper.UncompressString(LoadBytesFromPersistent(name));
		callback(text.Contains(token) ? text : null);
	}

	/// <summary>
	/// Reads the adventure's data file ("{id}.bytes"), the cloud copy first; the callback gets null
	/// when it is missing.
	/// </summary>
	public static void LoadBytesFromCloudIntoAdventure_User(User u, Adventure a, Action<Adventure, byte[]> callback)
	{
		string name = string.Format("{0}.bytes", a.id);
		callback(a, ReadCloud(name) ?? LoadBytesFromPersistent(name));
	}

	public static void CheckAdventureDataExists_User(User u, string id, Action<string, bool> callback)
	{
		string name = string.Format("{0}.bytes", id);
		callback(id, File.Exists(Local(name)) || SteamRemoteStorage.FileExists(name));
	}

	public static void CheckAdventureIconExists_User(User u, string id, Action<string, bool> callback)
	{
		callback(id, File.Exists(Local(string.Format("m_{0}.png", id))));
	}

	public static byte[] LoadBytesFromPersistent(string name)
	{
		string path = Local(name);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public static void LoadBytesFromPersistent(string name, Action<byte[]> callback)
	{
		callback(LoadBytesFromPersistent(name));
	}

	public static bool CopyBytes(string source, string dest, bool overwrite)
	{
		if (!File.Exists(source) || (!overwrite && File.Exists(dest)))
			return false;
		File.Copy(source, dest, overwrite);
		return true;
	}

	/// <summary>
	/// Deletes the local copy only; the cloud copy is cleared through SteamManager.ClearSteamCloud.
	/// </summary>
	public static void DeleteFile(string name)
	{
		string path = Local(name);
		if (File.Exists(path))
			File.Delete(path);
	}
}

using System;
using System.IO;

// The jobs' data folders, copied as the README copies them.
public static class Play
{
	// A data folder a user could have, copied from start/jobs/NAME as the README copies it; gives the copy.
	public static string Data(string name)
	{
		string dir = AppContext.BaseDirectory, data = Host.NewWorld();
		while (!Directory.Exists(Path.Combine(dir, "start", "jobs"))) dir = Path.GetDirectoryName(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "start", "jobs", name))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
		return data;
	}
}

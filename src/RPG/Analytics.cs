/*
 * Records timed event streams of single playthroughs and keeps them per user as compressed JSON.
 * Playthrough.AddKey appends Playbits holding player, tenths of a second since spawn, event key
 * and tile id, and it merges repeated location events. Playthrough.Save passes itself to
 * AnalyticsManager.analytics. AddPlaythrough groups playthroughs by adventure id and indexes their
 * tile ids per key for the heat map. Load reads the user's file and rebuilds both maps through
 * AddPlaythrough.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Serialization;

namespace RPG
{
	public class Analytics
	{
		/// <summary>
		/// Keyed by adventure id (Playthrough.aid).
		/// </summary>
		public Dictionary<string, List<Playthrough>> playthroughs = new Dictionary<string, List<Playthrough>>();
		/// <summary>
		/// Tile ids per event key in the order they were added, duplicates kept. Bits with no tile
		/// add -1.
		/// </summary>
		public Dictionary<Key, List<int>> heatMapData = new Dictionary<Key, List<int>>();

		public Analytics ()
		{
		}

		public void ClearData()
		{
			playthroughs.Clear ();
			heatMapData.Clear ();
		}

		/// <summary>
		/// No duplicate check is made: adding the same playthrough twice counts its bits twice in
		/// heatMapData.
		/// </summary>
		public void AddPlaythrough(Playthrough p, bool save = false)
		{
			if (!playthroughs.ContainsKey (p.aid)) 
			{
				playthroughs.Add (p.aid, new List<Playthrough> ());
			}
			playthroughs [p.aid].Add (p);

			foreach (Playbit bit in p.bits) 
			{
				Key key = (Key)bit.k;
				if(!heatMapData.ContainsKey(key))
				{
					heatMapData.Add(key, new List<int>());
				}
				heatMapData[key].Add(bit.tid);
			}

			if (save) 
			{
				Save ();
			}
		}

		/// <summary>
		/// Sorts the stored list in place, newest first by tick count, so later readers see that
		/// order too. An unknown id gives null.
		/// </summary>
		public Playthrough GetNewestPlaythrough(string id)
		{
			if (playthroughs.ContainsKey (id)) 
			{
				playthroughs[id].Sort(delegate(Playthrough x, Playthrough y) {
					return y.datenum.CompareTo(x.datenum);
				});
				return playthroughs[id][0];
			}
			return null;
		}

		public void Load()
		{
			uTools.Log ("ANALYTICS Loading", "0088ff");
			string path = string.Format ("{0}_Analytics.bytes", UserManager.master.identifier);
			byte[] bytes = FileIO.LoadBytesFromPersistent (path);

			if (bytes != null) 
			{
				string content = ZipHelper.UncompressString (bytes);

				// Save writes a list of lists, one per adventure id, and each list is read; a flat
				// list is read as one.
				bool nested = content.Contains ("[[{\"date\":");

				// A null file does nothing. Content without "date" is logged as broken and leaves
				// the data untouched.
				if (content.Contains("date")) 
				{
					JsonReaderSettings settings = new JsonReaderSettings();
					settings.AddTypeConverter(new IntKeyDictionaryConverter());

					JsonReader jsonReader = new JsonReader(content, settings);
					List<Playthrough> data = new List<Playthrough>();
					if (nested)
						foreach (List<Playthrough> list in (List<List<Playthrough>>)jsonReader.Deserialize (typeof(List<List<Playthrough>>))) data.AddRange(list);
					else
						data.AddRange((IList<Playthrough>)jsonReader.Deserialize (typeof(List<Playthrough>)));


					int count = data.Count;


					// Only playthroughs is cleared here. heatMapData keeps its entries and the
					// loaded bits are added to them.
					if(count > 0)
					{
						uTools.Log ("ANALYTICS Loaded " + count + " Playthroughs", "0088ff");
			
						playthroughs.Clear();
						foreach(Playthrough p in data)
						{
							AddPlaythrough(p);
						}
					}
				} 
				else 
				{
					Debug.LogError("Analytics Data broken!");
				}
			}
		}

		public void Save()
		{
			string path = string.Format ("{0}_Analytics.bytes", UserManager.master.identifier);
			
			StringBuilder sb = new StringBuilder();

			// Writes a list of lists, one per adventure id; Load joins them back.
			new JsonWriter (sb).Write (playthroughs.Values);
			byte[] bytes = ZipHelper.CompressString (sb.ToString());

			FileIO.SaveBytesPersistent_User (UserManager.master, path, bytes);

			// Values.Count is the number of adventure ids, not of single playthroughs.
			uTools.Log (string.Format ("ANALYTICS Saved {0} playthroughs", playthroughs.Values.Count), "#0088FF");
		}
	}

	public class Playthrough
	{
		public string date;
		public long datenum;

		public int pid;
		public string aid;
		public List<Playbit> bits;

		[JsonIgnore]
		public int stime;
		[JsonIgnore]
		private Playbit lastBit;

		public Playthrough()
		{
			// date is for display. datenum ticks are what GetNewestPlaythrough sorts by.
			date = DateTime.Now.ToString ();
			datenum = DateTime.Now.Ticks;
			bits = new List<Playbit> ();

			if (AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null) 
			{
				pid = GM.theCharacter.index;
				aid = AdventureManager.inst.currentAdventure.id;
				Debug.Log (string.Format("<color=\"#0088FF\">Playthough Started @ {0}</color>", date));
			}
		}

		/// <summary>
		/// Times are whole tenths of a second. Example: Spawn at Time.time 12.34 sets stime to 123,
		/// and an event at 15.0 gets t = 150 - 123 = 27. Before any Spawn, stime is 0.
		/// </summary>
		public void AddKey(int playerid, Key item, Tile tile = null)
		{
			if (item == Key.Spawn) 
			{
				stime = Convert.ToInt32((decimal)Time.time * 10m);
			}

			if(lastBit != null)
			{
				// A repeated Location on the same tile is dropped.
				if(item == Key.Location && tile != null && tile._ID == lastBit.tid)
				{
					return;
				}
				// A non-location event on the tile of the last Location bit rewrites that bit's
				// key instead of adding one. Example: Location then another key, both on tile 7,
				// leaves one bit with the second key and tid 7. The last list element is the
				// lastBit object.
				if(item != Key.Location && lastBit.k == (int)Key.Location)
				{
					if(tile != null && tile._ID == lastBit.tid)
					{
						bits[bits.Count - 1].k = (int)item;
						return;
					}
				}
			}

			Playbit bit = new Playbit
			{
				p = playerid,
				t = Convert.ToInt32((decimal)Time.time * 10m) - stime,
				k = (int) item
			};
			
			if(tile != null)
			{
				bit.tid = tile._ID;
			}
			else
			{
				bit.tid = -1;
			}

			lastBit = bit;
			bits.Add (bit);
		}

		/// <summary>
		/// Counts every bit of player num, whatever its event key.
		/// </summary>
		public int GetNumberSteps(int num = 0)
		{
			int val = 0;
			foreach (Playbit bit in bits) 
			{
				if(bit.p == num)
				{
					val++;
				}
			}
			return val;
		}

		public void Display()
		{
			Debug.Log ("<color=\"#0088FF\">Playthough</color>");
		}

		public string GetJSON()
		{
			StringBuilder sb = new StringBuilder();
			new JsonWriter (sb).Write (this);
			return sb.ToString();
		}

		/// <summary>
		/// Goes through the shared Analytics, which rewrites the user's whole file.
		/// </summary>
		public void Save()
		{
			Display ();
			AnalyticsManager.analytics.AddPlaythrough (this, true);
		}
	}

	public class Playbit
	{
		public int p;
		public int t;
		public int k;
		public int tid;

		[JsonIgnore]
		public AnalyticsPopup popup;
	}

}

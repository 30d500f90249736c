using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the current playthrough and, in the editor, shows the newest saved playthrough of the
/// adventure as markers on its tiles that the cursor keys step through.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	public static AnalyticsManager inst;
	public static RPG.Analytics analytics;

	public Material[] analyticsPathMaterials;
	public AnalyticsPopup popupPrefab;

	public RPG.Playthrough playthrough;
	public bool showingLatestAnalyticsInLevel;

	private List<RPG.Playbit> shownBits = new List<RPG.Playbit>();
	private int currentBit;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
	}

	void Start()
	{
		if (analytics == null)
		{
			analytics = new RPG.Analytics();
			analytics.Load();
		}
	}

	public void AddKey(int playerid, RPG.Key item, Tile tile)
	{
		if (playthrough != null)
			playthrough.AddKey(playerid, item, tile);
	}

	public void ShowAnalyticsForLevel()
	{
		CloseView(false);
		playthrough = analytics.GetNewestPlaythrough(AdventureManager.inst.currentAdventure.id);
		if (playthrough == null)
			return;
		foreach (RPG.Playbit bit in playthrough.bits)
		{
			if (bit.tid < 0 || bit.tid >= MeshBuilder.inst._tiles.Count || MeshBuilder.inst._tiles[bit.tid] == null)
				continue;
			bit.popup = (AnalyticsPopup)Instantiate(popupPrefab, MeshBuilder.inst._tiles[bit.tid]._centerTop, Quaternion.identity);
			bit.popup.SetLabel(bit.k, bit.p);
			shownBits.Add(bit);
		}
		showingLatestAnalyticsInLevel = true;
		currentBit = 0;
		if (shownBits.Count > 0)
			shownBits[0].popup.SetCurrent(true);
	}

	/// <summary>
	/// Right/up steps to the next event of the shown playthrough, left/down to the previous one.
	/// </summary>
	public void AdjustPlaythrough(TileNavigation nav)
	{
		if (shownBits.Count == 0)
			return;
		int step = (nav == TileNavigation.Right || nav == TileNavigation.Up) ? 1 : -1;
		currentBit = Mathf.Clamp(currentBit + step, 0, shownBits.Count - 1);
		shownBits[currentBit].popup.SetCurrent(true);
	}

	/// <summary>
	/// Removes the markers; clearPlaythrough also drops the playthrough held.
	/// </summary>
	public void CloseView(bool clearPlaythrough = false)
	{
		foreach (RPG.Playbit bit in shownBits)
		{
			if (bit.popup != null)
				bit.popup.Kill();
			bit.popup = null;
		}
		shownBits.Clear();
		showingLatestAnalyticsInLevel = false;
		if (clearPlaythrough)
			playthrough = null;
	}
}

/// <summary>
/// Keeps running counts of chests and traps placed in the level editor and turns the current level
/// into a difficulty score, a difficulty label and the `diff` value of
/// `AdventureManager.inst.currentAdventure`. It also fills the stats, position, info and points
/// labels. `UpdateRatio` first calls `SetTileCost_Base`, which writes enemy and trap costs onto
/// tiles and returns their totals. `CheckLevelForExploit` then measures chest and checkpoint ratios
/// against those totals, and `DoTileCount` adds negative costs for sparsely connected tiles before
/// the total is banded. `Toggle`, `UpdateInfo` and `Clearinfo` slide panels with Go tweens, and the
/// `onComplete` callbacks deactivate them once the slide ends. The per-tile cost fields are also
/// read by the debug particle display.
/// </summary>
public class UIEditorStats : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Assigned in `Awake`, so the last instance to wake wins; several methods below go through it
    /// rather than through `this`.
    /// </summary>
    public static UIEditorStats inst;
    public UILabel adventureLabel;
    public UILabel editModeLabel;
    public UILabel statsLabel;
    public UILabel posLabel;
    public UILabel infoLabel;
    public UILabel pointsLabel;
    public UnityEngine.Transform _transform;
    public UnityEngine.GameObject infoPanel;
    public UnityEngine.Vector3 posOpen = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 posClose = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 infoPanelOpenPos = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 infoPanelClosePos = UnityEngine.Vector3.zero;
    /// <summary>
    /// Holds the state last passed to `Toggle`; `SetPanelVisibility` reads it when a tween ends, so
    /// a later toggle decides what an earlier tween's callback does.
    /// </summary>
    private bool open;
    [InspectorNoteAttribute("Ratio Panel", "ff")]
    public bool noteRatio;
    public int trapCount;
    public int chestCount;
    public int chestCountPotions;
    public int chestCountLoot;
    /// <summary>
    /// The suffixes 0 to 3 are the neighbour counts of Level tiles; the p fields are fractions of
    /// all tiles, and the cost fields are the non-positive scores derived from them.
    /// </summary>
    public int tileCount0;
    public int tileCount1;
    public int tileCount2;
    public int tileCount3;
    public float tileCount0p;
    public float tileCount1p;
    public float tileCount2p;
    public float tileCount3p;
    public int tileCount0cost;
    public int tileCount1cost;
    public int tileCount2cost;
    public int tileCount3cost;
    public UILabel difficultyNames;
    public UILabel difficultyTally;
    public UILabel difficulty;
    public UIWidget difficultyBack;
    public UnityEngine.ParticleSystem diffParticles;
    public UnityEngine.Color ratioEasy = new UnityEngine.Color(0.0f, 0.5f, 0.0f, 0.75f);
    public UnityEngine.Color ratioMedium = new UnityEngine.Color(0.5f, 0.5f, 0.0f, 0.75f);
    public UnityEngine.Color ratioHard = new UnityEngine.Color(0.5f, 0.0f, 0.0f, 0.75f);
    public UnityEngine.Color ratioExtreme = new UnityEngine.Color(0.5f, 0.0f, 0.0f, 0.75f);
    public UnityEngine.Color ratioBad = new UnityEngine.Color(0.5f, 0.0f, 0.0f, 0.75f);
    /// <summary>
    /// These three are cached by `UpdateRatio` and read by `CheckLevelForExploit`; the spawner cost
    /// is doubled only when it is totalled.
    /// </summary>
    private float enemySpawnerCost;
    private float enemyCost;
    private float trapCost;
    /// <summary>
    /// Cleared and re-evaluated on each `CheckLevelForExploit` run, so it only reflects the latest
    /// score.
    /// </summary>
    public bool isExploit;
    /// <summary>
    /// Holds a time rather than a count: `DoTileCount` skips recounting until `Time.time` passes
    /// it, unless forced.
    /// </summary>
    private float lastTileCount;

    public UIEditorStats()
    {
    }

    private void Awake()
    {
        // Set before the GM check so `inst` exists even in scenes without GM.
        UIEditorStats.inst = this;
        if ((UnityEngine.Object)GM.inst == (UnityEngine.Object)null)
            return;
        // Starts closed, which also slides the info panel away.
        this.Toggle(false);
        // Scores on wake only outside `_DragonLair` and when no adventure is waiting to load;
        // `UpdateRatio` repeats these checks itself.
        if (!(UnityEngine.Application.loadedLevelName != "_DragonLair") || !string.IsNullOrEmpty(GM.inst.adventureToLoad))
            return;
        this.UpdateRatio(false);
    }

    /// <summary>
    /// The amount is added as given, so a negative value removes chests; types other than Gold and
    /// Potions only change the overall count.
    /// </summary>
    public void SetChestValue(ChestType type, int amount)
    {
        // Every chest type adds to chestCount. Only Gold (loot) and Potions chests also add to
        // their own sub-counts.
        this.chestCount += amount;
        if (type == ChestType.Gold)
            this.chestCountLoot += amount;
        else if (type == ChestType.Potions)
            this.chestCountPotions += amount;
        // Each change rescores immediately, subject to `UpdateRatio`'s own guards.
        this.UpdateRatio(false);
    }

    public void SetTrapValue(int amount)
    {
        this.trapCount += amount;
        this.UpdateRatio(false);
    }

    /// <summary>
    /// Does not rescore, so the labels keep their previous totals until the next `UpdateRatio`.
    /// </summary>
    public void ResetCounts()
    {
        this.chestCount = 0;
        this.chestCountLoot = 0;
        this.chestCountPotions = 0;
        this.trapCount = 0;
    }

    public void ClearRatio()
    {
        // Shows a grey neutral state with zeroed tallies and leaves `currentAdventure.diff`
        // unchanged.
        this.difficultyBack.color = new UnityEngine.Color(0.15f, 0.15f, 0.15f, 0.5f);
        this.difficulty.text = "N/A";
        this.difficultyNames.text = "[ffffff]0 [aaaaaa]ENEMIES\n[ffffff]0 [aaaaaa]ENEMY SPAWNERS\n[ffffff]0 [aaaaaa]TRAPS\n[ffffff]0 [aaaaaa]CHECKPOINTS\n[ffffff]0 [aaaaaa]POTION CHESTS\n[ffc000]ITEM TOTAL\n[ffffff]0 [aaaaaa]SOLITARY TILES\n[ffffff]0 [aaaaaa]TWIN TILES\n[ffffff]0 [aaaaaa]TRIPLE TILES\n[ffffff]0 [aaaaaa]QUAD TILES\n[ffc000]FINAL TOTAL";
        this.difficultyTally.text = "[cccccc]-0\n-0\n-0\n+0\n+0\n[ffffff]0\n[cccccc]0\n0\n0\n0\n[ffffff]0";
    }

    public void UpdateRatio(bool force = false)
    {
        // Scores only in the editor with nothing pending load, while not quitting or loading,
        // outside `_DragonLair` and not online; otherwise the labels and `diff` keep their last
        // values.
        if (GM.inst.state != GameState.Editor || !string.IsNullOrEmpty(GM.inst.adventureToLoad) || (GM.isQuitting || AdventureManager.inst.isLoading) || (UnityEngine.Application.loadedLevelName == "_DragonLair" || NM.inst.isOnlineGame))
            return;
        // These counts are only displayed; the score uses the cost values instead.
        float enemyMarkerCount = (float)EnemyMarker.numberEnemies;
        float spawnerCount = (float)EnemySpawner.spawners.Count;
        this.enemySpawnerCost = EnemySpawner.GetCombinedDifficultyOfSpawners();
        this.enemyCost = 0.0f;
        this.trapCost = 0.0f;
        // Must run before `CheckLevelForExploit`, because the exploit ratios divide by the enemy
        // and spawner costs computed here.
        this.SetTileCost_Base(out this.enemyCost, out this.trapCost);
        this.CheckLevelForExploit();
        int checkpointCount = PropManager.inst.CheckpointCount();
        // Checkpoints add 15 and potion chests add 6; enemy cost, twice the spawner cost and trap
        // cost are subtracted. Example: 2 checkpoints, 3 potion chests, enemy 40, spawners 10,
        // traps 6 gives 30 + 18 - 40 - 20 - 6 = -18.
        float itemTotal = (float)((double)checkpointCount * 15.0 + (double)this.chestCountPotions * 6.0) - this.enemyCost - this.enemySpawnerCost * 2f - this.trapCost;
        // Inside the 0.5 s throttle this leaves the previous tile costs in place, so `force` is
        // needed for a fresh count.
        this.DoTileCount(force);
        // Each tile cost is zero or negative, so the tile terms can only pull the total down.
        int tileCostTotal = this.tileCount0cost + this.tileCount1cost + this.tileCount2cost + this.tileCount3cost;
        this.difficultyNames.text = string.Format("[ffffff]{0} [aaaaaa]ENEMIES\n[ffffff]{1} [aaaaaa]ENEMY SPAWNERS\n[ffffff]{2} [aaaaaa]TRAPS\n[ffffff]{3} [aaaaaa]CHECKPOINTS\n[ffffff]{4} [aaaaaa]LOOT CHESTS\n[ffffff]{5} [aaaaaa]POTION CHESTS\n[ffc000]ITEM TOTAL\n[ffffff]{6} [aaaaaa]SOLITARY TILES\n[ffffff]{7} [aaaaaa]TWIN TILES\n[ffffff]{8} [aaaaaa]TRIPLE TILES\n[ffffff]{9} [aaaaaa]QUAD TILES\n[ffc000]FINAL TOTAL", (object)enemyMarkerCount, (object)spawnerCount, (object)this.trapCount, (object)checkpointCount, (object)this.chestCountLoot, (object)this.chestCountPotions, (object)this.tileCount0, (object)this.tileCount1, (object)this.tileCount2, (object)this.tileCount3);
        // The tally lines must stay aligned with difficultyNames. The loot chest line shows only
        // "-" because loot chests add nothing to itemTotal.
        this.difficultyTally.text = string.Format("[cccccc]-{0}\n-{1}\n-{2}\n+{3}\n-\n+{4}\n[ffffff]{5}\n[cccccc]{6}\n{7}\n{8}\n{9}\n[ffffff]{10}", (object)this.enemyCost, (object)(this.enemySpawnerCost * 2f), (object)this.trapCost, (object)(checkpointCount * 15), (object)(this.chestCountPotions * 6), (object)itemTotal, (object)this.tileCount0cost, (object)this.tileCount1cost, (object)this.tileCount2cost, (object)this.tileCount3cost, (object)(itemTotal + (float)tileCostTotal));
        // Example: an item total of -18 plus tile costs of -30 gives -48, which falls in the
        // MEDIUM band with `diff` 1.
        float finalTotal = itemTotal + (float)tileCostTotal;
        // Only an exact zero counts as N/A, which includes a level with nothing placed; every
        // other value falls into one of the bands below.
        if ((double)finalTotal == 0.0)
        {
            AdventureManager.inst.currentAdventure.diff = -1;
            this.difficultyBack.color = new UnityEngine.Color(0.15f, 0.15f, 0.15f, 0.8f);
            this.difficulty.text = "N/A";
        }
        else if ((double)finalTotal < -500.0)
        {
            this.difficultyBack.color = this.ratioBad;
            this.difficulty.text = "UNBALANCED";
            AdventureManager.inst.currentAdventure.diff = -1;
        }
        else if ((double)finalTotal < -175.0)
        {
            this.difficultyBack.color = this.ratioExtreme;
            this.difficulty.text = "EXTREME";
            AdventureManager.inst.currentAdventure.diff = 3;
        }
        else if ((double)finalTotal < -75.0)
        {
            this.difficultyBack.color = this.ratioHard;
            this.difficulty.text = "HARD";
            AdventureManager.inst.currentAdventure.diff = 2;
        }
        else if ((double)finalTotal < 0.0)
        {
            this.difficultyBack.color = this.ratioMedium;
            this.difficulty.text = "MEDIUM";
            AdventureManager.inst.currentAdventure.diff = 1;
        }
        else if ((double)finalTotal < 50.0)
        {
            this.difficultyBack.color = this.ratioEasy;
            this.difficulty.text = "EASY";
            AdventureManager.inst.currentAdventure.diff = 0;
        }
        else
        {
            this.difficultyBack.color = this.ratioBad;
            this.difficulty.text = "UNBALANCED";
            AdventureManager.inst.currentAdventure.diff = -1;
        }
    }

    /// <summary>
    /// Scores the same labels with other weights: checkpoints 20, potion chests 5, loot chests 3,
    /// traps 3 per trap by count and spawners doubled. It skips the loading, `_DragonLair` and
    /// online guards and does not call `SetTileCost_Base` or the exploit check.
    /// </summary>
    public void UpdateRatioOld(bool force = false)
    {
        if (GM.inst.state != GameState.Editor || !string.IsNullOrEmpty(GM.inst.adventureToLoad) || GM.isQuitting)
            return;
        // Fixed at zero here, so the enemy tally line reads -0 and enemies affect this score only
        // through spawners.
        float baseEnemyCost = 0.0f;
        float enemyMarkerCount = (float)EnemyMarker.numberEnemies;
        float spawnerCount = (float)EnemySpawner.spawners.Count;
        float combinedDifficultyOfSpawners = EnemySpawner.GetCombinedDifficultyOfSpawners();
        int checkpointCount = PropManager.inst.CheckpointCount();
        // Example: 1 checkpoint, 2 potion chests, 4 loot chests, spawner difficulty 5 and 3 traps
        // give 20 + 10 + 12 - 0 - 10 - 9 = 23.
        float itemTotal = (float)((double)checkpointCount * 20.0 + (double)this.chestCountPotions * 5.0 + (double)this.chestCountLoot * 3.0) - baseEnemyCost * 2f - combinedDifficultyOfSpawners * 2f - (float)this.trapCount * 3f;
        this.DoTileCount(force);
        int tileCostTotal = this.tileCount0cost + this.tileCount1cost + this.tileCount2cost + this.tileCount3cost;
        this.difficultyNames.text = string.Format("[ffffff]{0} [aaaaaa]ENEMIES\n[ffffff]{1} [aaaaaa]ENEMY SPAWNERS\n[ffffff]{2} [aaaaaa]TRAPS\n[ffffff]{3} [aaaaaa]CHECKPOINTS\n[ffffff]{4} [aaaaaa]POTION CHESTS\n[ffffff]{5} [aaaaaa]LOOT CHESTS\n[ffc000]ITEM TOTAL\n[ffffff]{6} [aaaaaa]SOLITARY TILES\n[ffffff]{7} [aaaaaa]TWIN TILES\n[ffffff]{8} [aaaaaa]TRIPLE TILES\n[ffffff]{9} [aaaaaa]QUAD TILES\n[ffc000]FINAL TOTAL", (object)enemyMarkerCount, (object)spawnerCount, (object)this.trapCount, (object)checkpointCount, (object)this.chestCountPotions, (object)this.chestCountLoot, (object)this.tileCount0, (object)this.tileCount1, (object)this.tileCount2, (object)this.tileCount3);
        this.difficultyTally.text = string.Format("[cccccc]-{0}\n-{1}\n-{2}\n+{3}\n+{4}\n+{5}\n[ffffff]{6}\n[cccccc]{7}\n{8}\n{9}\n{10}\n[ffffff]{11}", (object)(baseEnemyCost * 2f), (object)(combinedDifficultyOfSpawners * 2f), (object)(this.trapCount * 3), (object)(checkpointCount * 20), (object)(this.chestCountPotions * 5), (object)(this.chestCountLoot * 3), (object)itemTotal, (object)this.tileCount0cost, (object)this.tileCount1cost, (object)this.tileCount2cost, (object)this.tileCount3cost, (object)(itemTotal + (float)tileCostTotal));
        float finalTotal = itemTotal + (float)tileCostTotal;
        if ((double)finalTotal == 0.0)
        {
            AdventureManager.inst.currentAdventure.diff = -1;
            this.difficultyBack.color = new UnityEngine.Color(0.15f, 0.15f, 0.15f, 0.5f);
            this.difficulty.text = "N/A";
        }
        else if ((double)finalTotal < -200.0)
        {
            this.difficultyBack.color = this.ratioBad;
            this.difficulty.text = "UNBALANCED";
            AdventureManager.inst.currentAdventure.diff = -1;
        }
        else if ((double)finalTotal < -110.0)
        {
            this.difficultyBack.color = this.ratioExtreme;
            this.difficulty.text = "EXTREME";
            AdventureManager.inst.currentAdventure.diff = 3;
        }
        else if ((double)finalTotal < -60.0)
        {
            this.difficultyBack.color = this.ratioHard;
            this.difficulty.text = "HARD";
            AdventureManager.inst.currentAdventure.diff = 2;
        }
        else if ((double)finalTotal < -10.0)
        {
            this.difficultyBack.color = this.ratioMedium;
            this.difficulty.text = "MEDIUM";
            AdventureManager.inst.currentAdventure.diff = 1;
        }
        else if ((double)finalTotal < 20.0)
        {
            this.difficultyBack.color = this.ratioEasy;
            this.difficulty.text = "EASY";
            AdventureManager.inst.currentAdventure.diff = 0;
        }
        else
        {
            this.difficultyBack.color = this.ratioBad;
            this.difficulty.text = "UNBALANCED";
            AdventureManager.inst.currentAdventure.diff = -1;
        }
    }

    private void DoTileCount(bool force = false)
    {
        // `&&` binds tighter than `||`, so the time check applies only when not forced. An absent
        // MeshBuilder or an empty tile list always returns early and keeps the old counts.
        if ((UnityEngine.Object)MeshBuilder.inst == (UnityEngine.Object)null || MeshBuilder.inst._tiles == null || MeshBuilder.inst._tiles.Count == 0 || (double)this.lastTileCount >= (double)UnityEngine.Time.time && !force)
            return;
        // Recounts at most every 0.5 s of game time unless forced.
        this.lastTileCount = UnityEngine.Time.time + 0.5f;
        this.tileCount0 = 0;
        this.tileCount1 = 0;
        this.tileCount2 = 0;
        this.tileCount3 = 0;
        for (int index = 0; index < MeshBuilder.inst._tiles.Count; ++index)
        {
            Tile tile = MeshBuilder.inst._tiles[index];
            // Only Level tiles are bucketed, and tiles with more than 3 neighbours go uncounted,
            // yet the fractions below divide by all tiles.
            if (tile._Type == TileType.Level)
            {
                int neighbourCount = tile.GetNeighbourCount();
                if (neighbourCount == 0)
                    ++this.tileCount0;
                else if (neighbourCount == 1)
                    ++this.tileCount1;
                else if (neighbourCount == 2)
                    ++this.tileCount2;
                else if (neighbourCount == 3)
                    ++this.tileCount3;
            }
        }
        // Never zero here, because the guard returned on an empty list.
        float tileListCount = (float)MeshBuilder.inst._tiles.Count;
        this.tileCount0p = (float)this.tileCount0 / tileListCount;
        this.tileCount1p = (float)this.tileCount1 / tileListCount;
        this.tileCount2p = (float)this.tileCount2 / tileListCount;
        this.tileCount3p = (float)this.tileCount3 / tileListCount;
        // Each fraction is clamped to [0, 0.5] and doubled, so half or more of the tiles earns the
        // full weight. Example: 10 solitary tiles out of 100 gives 0.1 × 2 × -200 = -40; the int
        // cast truncates toward zero.
        this.tileCount0cost = (int)(-200f * (UnityEngine.Mathf.Clamp(this.tileCount0p, 0.0f, 0.5f) * 2f));
        this.tileCount1cost = (int)(-100f * (UnityEngine.Mathf.Clamp(this.tileCount1p, 0.0f, 0.5f) * 2f));
        this.tileCount2cost = (int)(-50f * (UnityEngine.Mathf.Clamp(this.tileCount2p, 0.0f, 0.5f) * 2f));
        this.tileCount3cost = (int)(-25f * (UnityEngine.Mathf.Clamp(this.tileCount3p, 0.0f, 0.5f) * 2f));
    }

    /// <summary>
    /// Tests the rules in order, and the first one that matches sets `isExploit` and writes its
    /// message when `FileIOPublish` exists.
    /// </summary>
    private void CheckLevelForExploit()
    {
        int chestCountLoot = UIEditorStats.inst.chestCountLoot;
        int chestCountPotions = UIEditorStats.inst.chestCountPotions;
        int checkpointCount = PropManager.inst.CheckpointCount();
        // Counts markers per enemy name, though only the number of distinct names is used.
        System.Collections.Generic.Dictionary<string, int> enemyCountByName = new System.Collections.Generic.Dictionary<string, int>();
        bool hasRandomEnemy = false;
        for (int index = 0; index < EnemyManager.inst.enemyMarkers.Count; ++index)
        {
            string enemyName = EnemyManager.inst.enemyMarkers[index].enemyName;
            if (!enemyCountByName.ContainsKey(enemyName))
                enemyCountByName.Add(enemyName, 1);
            else
                ++enemyCountByName[enemyName];
            // `Contains` is case-sensitive, so only the upper-case `RANDOM` matches.
            if (enemyName.Contains("RANDOM"))
                hasRandomEnemy = true;
        }
        this.isExploit = false;
        // Divides by the absolute combined enemy cost. With a cost of zero, float division gives
        // Infinity for any loot chest, which is flagged, and NaN for none, which is not. Example:
        // 2 loot chests against a cost of 15 gives 0.133 > 0.1.
        if ((float)chestCountLoot / UnityEngine.Mathf.Abs(this.enemyCost + this.enemySpawnerCost) > 0.1f)
        {
            this.isExploit = true;
            if ((UnityEngine.Object)FileIOPublish.inst != (UnityEngine.Object)null)
                FileIOPublish.inst.exploitMessage.text = "YOUR LOOT CHEST TO ENEMY RATIO IS TOO HIGH ";
        }
        else if (enemyCountByName.Count == 1 && !hasRandomEnemy)
        {
            this.isExploit = true;
            if ((UnityEngine.Object)FileIOPublish.inst != (UnityEngine.Object)null)
                FileIOPublish.inst.exploitMessage.text = "YOU NEED TO HAVE MORE THAN 1 ENEMY TYPE";
        }
        else if ((float)checkpointCount / UnityEngine.Mathf.Abs(this.enemyCost + this.enemySpawnerCost) > 0.025f)
        {
            this.isExploit = true;
            if ((UnityEngine.Object)FileIOPublish.inst != (UnityEngine.Object)null)
                FileIOPublish.inst.exploitMessage.text = "YOUR CHECKPOINT TO ENEMY RATIO IS TOO HIGH";
        }
        else if ((float)chestCountPotions / UnityEngine.Mathf.Abs(this.enemyCost + this.enemySpawnerCost) > 0.15f)
        {
            if ((UnityEngine.Object)FileIOPublish.inst != (UnityEngine.Object)null)
                FileIOPublish.inst.exploitMessage.text = "YOUR POTIONS CHEST TO ENEMY RATIO IS TOO HIGH";
            this.isExploit = true;
        }
        else
        {
            // With 97 or fewer potion chests no rule matched, and `isExploit` stays false from the
            // reset above.
            if (chestCountPotions <= 97)
                return;
            if ((UnityEngine.Object)FileIOPublish.inst != (UnityEngine.Object)null)
                FileIOPublish.inst.exploitMessage.text = "YOU HAVE TOO MANY POTION CHESTS";
            this.isExploit = true;
        }
    }

    public void UpdateStats(string stats)
    {
        // Shows NO whenever `tilesInBuffer` is zero or less, even when props are buffered;
        // otherwise it shows tiles plus props.
        string clipboardLine = string.Format("[aaaaaa]{0} [66FF77]ITEMS IN CLIPBOARD", LevelTools.tilesInBuffer <= 0 ? (object)"NO" : (object)(LevelTools.tilesInBuffer + LevelTools.propsInBuffer).ToString());
        string paintLine = string.Empty;
        // Without an entry for the current mesh ID, the paint line is empty and the label ends
        // with a trailing newline.
        if (MeshBuilder.inst.tileCount.ContainsKey(LevelManager.inst.currentMeshID))
        {
            int paintTileCount = MeshBuilder.inst.tileCount[LevelManager.inst.currentMeshID];
            paintLine = string.Format("[6699FF]CURRENT PAINT\nTILES [aaaaaa]{0} [6699FF]OF [aaaaaa]{1} [6699FF]MAX", (object)paintTileCount, (object)LevelManager.inst.GetTileCap());
        }
        // `stats` is placed directly before the clipboard line, so callers end it with a newline.
        this.statsLabel.text = string.Format("{0}{1}\n{2}", (object)stats, (object)clipboardLine, (object)paintLine);
    }

    public void UpdateStats()
    {
        UIEditorStats.inst.UpdateStats(string.Format("[ffffff]STATS\n[999999]{0} TOTAL TILES\n[999999]{1} SELECTED TILES\n", (object)MeshBuilder.inst._tiles.Count, (object)LevelManager.inst._selectedtiles.Count));
    }

    public void UpdateInfo(string info)
    {
        // Only the first call after hiding activates the panel and slides it in; later calls just
        // replace the text.
        if (!this.infoPanel.activeSelf)
        {
            this.infoPanel.SetActive(true);
            Go.to((UnityEngine.Object)this.infoPanel.transform, 0.5f, new GoTweenConfig().localPosition(this.infoPanelOpenPos, false));
        }
        this.infoLabel.text = string.Format("[ffffff]INFO\n[999999]{0}", (object)info);
    }

    public void UpdatePos()
    {
        // The `0` format rounds each coordinate to a whole number; x and z are shown as the
        // ground-plane position.
        this.posLabel.text = string.Format("[ffffff]POSITION\n[aaaaaa]({0:0},{1:0})", (object)LevelManager.inst.indicator.position.x, (object)LevelManager.inst.indicator.position.z);
    }

    public void UpdatePoints()
    {
        this.pointsLabel.text = string.Format("{0}/{1}", LevelManager.inst.currentLevelPoints, LevelManager.MAXLEVELPOINTS);
    }

    public void Toggle(bool state)
    {
        // Must be stored before the tween starts, because the `onComplete` callback reads it.
        this.open = state;
        // When opening, the panel is activated first so the slide-in is visible; when closing,
        // deactivation waits for the tween to finish.
        if (state)
            this.SetPanelVisibility((AbstractGoTween)null);
        Go.to((UnityEngine.Object)this._transform, 0.5f, new GoTweenConfig().localPosition(!state ? this.posClose : this.posOpen, false).onComplete(new System.Action<AbstractGoTween>(this.SetPanelVisibility)));
        if (state)
            return;
        // Closing also slides the info panel out.
        this.Clearinfo();
    }

    public void SetPanelVisibility(AbstractGoTween tween)
    {
        // Follows `open` rather than the finished tween, so the latest `Toggle` call decides the
        // result.
        if (this.open)
            this._transform.gameObject.SetActive(true);
        else
            this._transform.gameObject.SetActive(false);
    }

    public void Clearinfo()
    {
        // Slides the info panel away and deactivates it only when the slide ends, which lets
        // `UpdateInfo` reopen it later.
        Go.to((UnityEngine.Object)this.infoPanel.transform, 0.5f, new GoTweenConfig().localPosition(this.infoPanelClosePos, false).onComplete(new System.Action<AbstractGoTween>(this.SetInfoPanelVisibility)));
    }

    public void SetInfoPanelVisibility(AbstractGoTween tween)
    {
        this.infoPanel.SetActive(false);
    }

    public void SetTool()
    {
        // Does nothing without a LevelManager, unlike `SetCurrentTool`, which dereferences it
        // directly.
        if (!((UnityEngine.Object)LevelManager.inst != (UnityEngine.Object)null))
            return;
        this.SetTool(LevelManager.inst.currentEditMode, LevelManager.inst.currentEditSubMode);
    }

    public void SetCurrentTool()
    {
        this.SetTool(LevelManager.inst.currentEditMode, LevelManager.inst.currentEditSubMode);
    }

    public void SetTool(EditModes toolMode, EditSubModes toolSubMode)
    {
        // Test, load, save and publish modes hide the panel; every other mode shows it and picks a
        // hint.
        switch (toolMode)
        {
            case EditModes.Test:
            case EditModes.LoadSave:
            case EditModes.LoadLevel:
            case EditModes.SaveLevel:
            case EditModes.PublishLevel:
                this.Toggle(false);
                break;
            default:
                this.Toggle(true);
                // Sub-mode hints take priority over mode hints, and when neither matches, the info
                // panel is closed.
                bool hintShown = false;
                switch (toolSubMode)
                {
                    case EditSubModes.MarkerPlayer:
                        UIEditorStats.inst.UpdateInfo("CLICK ON A FREE TILE TO MOVE THE PLAYER SPAWN MARKER\n\nREQUIRES A 3x3 CLEAR FLAT TILE AREA");
                        hintShown = true;
                        break;
                    case EditSubModes.MarkerEnd:
                        UIEditorStats.inst.UpdateInfo("CLICK ON A FREE TILE TO MOVE THE ADVENTURE FINISH MARKER\n\nREQUIRES A 3x3 CLEAR FLAT TILE AREA");
                        hintShown = true;
                        break;
                    case EditSubModes.Enemies:
                        UIEditorStats.inst.UpdateInfo("CLICK ON A FREE TILE TO PLACE AN ENEMY MARKER\n\nCHOOSE ENEMIES FROM THE PALETTE");
                        hintShown = true;
                        break;
                }
                if (!hintShown)
                {
                    switch (toolMode)
                    {
                        case EditModes.TimeOfDay:
                            UIEditorStats.inst.UpdateInfo("SET THE TME OF DAY FOR THE ADVENTURE TO BE PLAYED IN");
                            hintShown = true;
                            break;
                        case EditModes.EnvFX:
                            UIEditorStats.inst.UpdateInfo("SELECT WHICH ENVIRONMENTAL EFFECT WILL BE ON IN THIS ADVENTURE\n\nUSE THE SLIDER TO SET THE INTENSITY");
                            hintShown = true;
                            break;
                    }
                }
                if (hintShown)
                    break;
                UIEditorStats.inst.Clearinfo();
                break;
        }
    }

    public void SetTileCost_Base(out float eCost, out float tCost)
    {
        // Clears every tile first, so tiles whose markers or traps were removed stop contributing.
        for (int index = 0; index < MeshBuilder.inst._tiles.Count; ++index)
        {
            Tile tile = MeshBuilder.inst._tiles[index];
            tile._diffCostBase_Enemy = 0.0f;
            tile._diffCostExtra_Enemy = 0.0f;
            tile._diffCostBase_Trap = 0.0f;
            tile._diffCostExtra_Trap = 0.0f;
        }
        for (int index = 0; index < EnemyManager.inst.enemyMarkers.Count; ++index)
        {
            EnemyMarker enemyMarker = EnemyManager.inst.enemyMarkers[index];
            if ((UnityEngine.Object)enemyMarker.tile != (UnityEngine.Object)null)
            {
                // The base cost is -clamp(p + round(p × d × 0.2), 1, 100). Example: p = 10 and d =
                // 3 gives 10 + 6 = 16, so -16. Without enemy data, -p is used unclamped. A later
                // marker on the same tile overwrites an earlier one.
                if (enemyMarker.enemyData != null)
                    enemyMarker.tile._diffCostBase_Enemy = -UnityEngine.Mathf.Clamp(enemyMarker.difficultyPoints + UnityEngine.Mathf.Round(enemyMarker.difficultyPoints * enemyMarker.enemyData.difficulty * 0.2f), 1f, 100f);
                else
                    enemyMarker.tile._diffCostBase_Enemy = -enemyMarker.difficultyPoints;
            }
        }
        float enemyCostSum = 0.0f;
        for (int index = 0; index < EnemyManager.inst.enemyMarkers.Count; ++index)
        {
            Tile tile = EnemyManager.inst.enemyMarkers[index].tile;
            if ((UnityEngine.Object)tile != (UnityEngine.Object)null)
            {
                float neighbourBaseSum = 0.0f;
                // Checks 8 neighbour slots; adjacent enemies add half of their base cost, so
                // clustered enemies cost more.
                for (int index1 = 0; index1 < 8; ++index1)
                {
                    if ((UnityEngine.Object)tile._neighbours[index1] != (UnityEngine.Object)null)
                        neighbourBaseSum += tile._neighbours[index1]._diffCostBase_Enemy;
                }
                tile._diffCostExtra_Enemy = neighbourBaseSum * 0.5f;
                // Example: a -16 tile next to a -10 tile gets an extra of -5, adding 21, while the
                // neighbour adds 10 + 8 = 18.
                enemyCostSum += UnityEngine.Mathf.Abs(tile._diffCostBase_Enemy + tile._diffCostExtra_Enemy);
            }
        }
        System.Collections.Generic.List<Tile> trapTiles = new System.Collections.Generic.List<Tile>();
        for (int index = 0; index < PropManager.inst._props.Count; ++index)
        {
            if (PropManager.inst._props[index].type == PropType.TRAP)
            {
                Tile tile = PropManager.inst._props[index].tile;
                if ((UnityEngine.Object)tile != (UnityEngine.Object)null)
                {
                    // Traps whose `tileSize` contains `TRAP DOOR` cost 2 and all other traps cost
                    // 3; the tile is kept for the neighbour pass below.
                    if (PropManager.inst._props[index].tileSize.Contains("TRAP DOOR"))
                        tile._diffCostBase_Trap = -2f;
                    else
                        tile._diffCostBase_Trap = -3f;
                    trapTiles.Add(tile);
                }
            }
        }
        // Rounded only after summing, so the fractional half-costs from neighbours are kept until
        // the end.
        eCost = UnityEngine.Mathf.Round(enemyCostSum);
        float trapCostSum = 0.0f;
        for (int index = 0; index < trapTiles.Count; ++index)
        {
            Tile tile = trapTiles[index];
            if ((UnityEngine.Object)tile != (UnityEngine.Object)null)
            {
                float neighbourBaseSum = 0.0f;
                for (int index1 = 0; index1 < 8; ++index1)
                {
                    if ((UnityEngine.Object)tile._neighbours[index1] != (UnityEngine.Object)null)
                        neighbourBaseSum += tile._neighbours[index1]._diffCostBase_Trap;
                }
                tile._diffCostExtra_Trap = neighbourBaseSum * 0.5f;
                // Example: two adjacent -3 traps each give 3 + 1.5 = 4.5, so the trap cost is 9.
                trapCostSum += UnityEngine.Mathf.Abs(tile._diffCostBase_Trap + tile._diffCostExtra_Trap);
            }
        }
        tCost = UnityEngine.Mathf.Round(trapCostSum);
        trapTiles.Clear();
    }

    /// <summary>
    /// Shows each tile's cost as particles, one per rounded point of the absolute combined enemy
    /// and trap cost, 2 units above the tile. It reads the values from the last `SetTileCost_Base`
    /// run.
    /// </summary>
    [UnityEngine.ContextMenu("ShowTileCosts")]
    public void ShowDiffPasrticles()
    {
        if ((UnityEngine.Object)this.diffParticles == (UnityEngine.Object)null)
        {
            // Creates the particle host at the origin on first use; later runs reuse it and clear
            // the old particles.
            UnityEngine.GameObject particleObject = new UnityEngine.GameObject();
            particleObject.transform.position = UnityEngine.Vector3.zero;
            this.diffParticles = particleObject.AddComponent<UnityEngine.ParticleSystem>();
        }
        else
            this.diffParticles.Clear();
        UnityEngine.Color color = new UnityEngine.Color(1f, 0.0f, 0.0f, 0.025f);
        for (int index1 = 0; index1 < MeshBuilder.inst._tiles.Count; ++index1)
        {
            Tile tile = MeshBuilder.inst._tiles[index1];
            int particleCount = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Abs(tile._diffCostBase_Enemy + tile._diffCostExtra_Enemy + tile._diffCostBase_Trap + tile._diffCostExtra_Trap));
            if (particleCount > 0)
            {
                while (particleCount-- > 0)
                    this.diffParticles.Emit(tile._centerTop + UnityEngine.Vector3.up * 2f, UnityEngine.Vector3.zero, 4f, 10f, (UnityEngine.Color32)color);
            }
        }
    }

    public void ClearDiffParticles()
    {
        // Does nothing when no particle system was ever created.
        if (!((UnityEngine.Object)this.diffParticles != (UnityEngine.Object)null))
            return;
        this.diffParticles.Clear();
    }
}

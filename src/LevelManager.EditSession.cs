/*
 * Switches the level editor between edit modes and sub-modes, sets up the panels, toolbars and
 * terrain mesh that go with each, and runs the moves into play-testing and network level loading.
 * SetCurrentEditMode is the hub. Its mode block runs only when the top-level mode really changes,
 * while its sub-mode handling runs on every call. LoadNetworkGameSession and LoadDragonLair both
 * go through it into Test before calling PlayLevel. CycleSculptHeight and the three height
 * handlers share currentSculptHeight, sculptHeight and the sculptInfoOption indicators.
 * BuildSidesSB fills the shared vertsNew, uvNew, normalsNew and tri buffers, which
 * calculateMeshTangents then reads, so tangents must be computed right after those buffers are
 * filled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks;

public partial class LevelManager : MonoBehaviour {
	
	public delegate void EnteredEditMode();
	
	public delegate void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources);
	public delegate void CheckEvents(int id);
	public delegate void InitialiseEvents();
	public delegate void PostInitialiseEvents();
	public delegate void ResetEvents();
	
	/// <summary>
	/// Cleanup for the old mode (prop preview, EditLevel when leaving Test, hiding the campaign or
	/// moderator panel) must run before currentEditMode is overwritten, because those checks read
	/// the old value. Passing setPanel as false leaves the editor menu as it is; both loaders below
	/// do this.
	/// </summary>
	public void SetCurrentEditMode(EditModes mode, EditSubModes smode, bool setPanel = true)
	{
		if (currentEditMode != mode)
		{
			if (PropManager.inst.spawnedPropPreview != null)
				Destroy(PropManager.inst.spawnedPropPreview.gameObject);
			
			if (currentEditMode == EditModes.Test && mode != EditModes.Test)
				EditLevel();

			if (currentEditMode == EditModes.CampaignMain)
			{
				UIManager.inst.campaignManager.SetActive(false);
				UIManager.inst.editorStatusPanel.Toggle(true);
			}
			else if (currentEditMode == EditModes.ModeratorTools)
			{
				UIManager.inst.moderatorTools.SetActive(false);
				UIManager.inst.editorStatusPanel.Toggle(true);
			}

			currentEditMode = mode;

			if (currentEditMode == EditModes.Markers)
				PreScanTheLevel();
			else if (currentEditMode == EditModes.Test)
			{
				// A local test starts only when no adventure is queued in adventureToLoad and the
				// game is offline. Otherwise this branch only hides the controller display and
				// leaves play to the caller.
				if (string.IsNullOrEmpty(GM.inst.adventureToLoad) && !NM.inst.isOnlineGame)
				{
					if (DragonController.inst == null)
						GamepadManager.inst.ProcessBackToLayer(IC.inst.masterID, 0);
					
					TestLevel();
				}
				UIControllerDisplay.inst(0).HideDisplay();
			}
			else if (currentEditMode == EditModes.SaveLevel)
			{
				if (!AdventureManager.inst.adventureTools.isGrabbingInEditor)
					GamepadManager.inst.SetUIContainer(UIManager.inst.saveAdventurePanel);
				else
					GM.inst.ShowMessage("YOU CAN'T SAVE THIS ADVENTURE!", 0, 2f);
			}
			else if (currentEditMode == EditModes.PublishLevel)
			{
				if (!AdventureManager.inst.adventureTools.isGrabbingInEditor)
					GamepadManager.inst.SetUIContainer(UIManager.inst.publishAdventurePanel);
				else
					GM.inst.ShowMessage("YOU CAN'T PUBLISH THIS ADVENTURE!", 0, 2f);
			}
			else if (currentEditMode == EditModes.CampaignMain)
			{
				UIManager.inst.campaignManager.SetActive(true);
				UIManager.inst.editorStatusPanel.Toggle(false);
			}
			else if (currentEditMode == EditModes.ModeratorTools)
			{
				UIManager.inst.moderatorTools.SetActive(true);
				UIManager.inst.editorStatusPanel.Toggle(false);
			}
			
			if (mode == EditModes.Quests)
				UIEditorErrorPanel.inst.AddError("COMING SOON!");
		}
		
		// Leaving the playthrough analytics sub-mode closes its view; selecting the same sub-mode
		// again keeps it open.
		if (currentEditSubMode == EditSubModes.AnalyticsPlaythrough && currentEditSubMode != smode)
		{
			AnalyticsManager.inst.CloseView(false);
		}
		
		// Each liquid sub-mode saves the current mesh in lastMeshID before switching, so plain
		// Sculpt can restore it. Going from one liquid straight to another keeps the saved
		// non-liquid mesh as the one to restore.
		if (smode == EditSubModes.SculptWater)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.waterMeshID;
		}
		else if (smode == EditSubModes.SculptDarkWater)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.darkWaterMeshID;
		}
		else if (smode == EditSubModes.SculptSwamp)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.swampMeshID;
		}
		else if (smode == EditSubModes.SculptLava)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.lavaMeshID;
		}
		else if (smode == EditSubModes.SculptToxic)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.toxicMeshID;
		}
		else if (smode == EditSubModes.SculptMud)
		{
			if (!CurrentMeshIsLiquid()) lastMeshID = currentMeshID;
			currentMeshID = MeshBuilder.inst.mudMeshID;
		}
		else if (smode == EditSubModes.Sculpt)
		{
			// Worked example: with mesh 3 active, choosing SculptLava saves lastMeshID = 3, and
			// choosing Sculpt afterwards sets currentMeshID back to 3.
			if (currentMeshID != lastMeshID)
				currentMeshID = lastMeshID;
		}
		else if (smode == EditSubModes.PropInteractiveConnection)
		{
			// do nothing here
		}
		currentEditSubMode = smode;

		if (smode == EditSubModes.Sculpt)
		{
			// The comparisons are exact, so exactly one indicator lights for 1, 0.5 or 0.25, and
			// none lights for any other value.
			NGUITools.SetActive(sculptInfoOption[0], currentSculptHeight == 1);
            NGUITools.SetActive(sculptInfoOption[1], currentSculptHeight == 0.5f);
            NGUITools.SetActive(sculptInfoOption[2], currentSculptHeight == 0.25f);
			
			NGUITools.SetActive(sculptControllerInfo, GM.theCharacter.inputMode == InputMode.Controller);
			NGUITools.SetActive(sculptMouseInfo, GM.theCharacter.inputMode == InputMode.Mouse);

			TweenAlpha.Begin(sculptInfoPanel.cachedGameObject, 0.25f, 1.0f);
		}
		else if (sculptInfoPanel != null)
		{
			TweenAlpha.Begin(sculptInfoPanel.cachedGameObject, 0.15f, 0.0f);
		}
		
		UIManager.inst.SetEditorStatus(string.Empty);

		if (currentEditSubMode == EditSubModes.AnalyticsPlaythrough)
		{
			if (AdventureManager.inst.currentAdventure != null && AnalyticsManager.analytics != null)
			{
				if (AnalyticsManager.analytics.playthroughs.ContainsKey(AdventureManager.inst.currentAdventure.id))
				{
					AnalyticsManager.inst.ShowAnalyticsForLevel();
				}
				else
				{
					UIEditorErrorPanel.inst.AddError("NO PLAYTHROUGH DATA LOADED");
					// Without playthrough data the method returns here, after currentEditSubMode
					// is already set. The menu, toolbar, selection and stats updates below are
					// then skipped.
					return;
				}
			}
			else
				Debug.LogError("cur: " + (AdventureManager.inst.currentAdventure != null) + "anal: " + (AnalyticsManager.analytics != null));
		}

		// Any sub-mode other than None or FileIO closes the editor menu, unless setPanel is false.
		if (setPanel && currentEditSubMode != EditSubModes.None && currentEditSubMode != EditSubModes.FileIO)
			ToggleEditorMenu(false);
		
		if (currentEditSubMode == EditSubModes.Enemies)
		{
			UIToolbar.SetCurrent(ToolbarType.Enemy, true);
			OnSelectedNewTile();
		}
		
		if (currentEditSubMode == EditSubModes.Sculpt || currentEditSubMode == EditSubModes.Paint)
		{
			UIToolbar.SetCurrent(ToolbarType.Paint, true);
			OnSelectedNewTile();
		}

		// Decal, prop, spawner and effect sub-modes share the Prop toolbar and call
		// RemoveAllSelected before refreshing the tile.
		if (currentEditSubMode == EditSubModes.Decals
			|| currentEditSubMode == EditSubModes.PropStatic || currentEditSubMode == EditSubModes.PropLoot
			|| currentEditSubMode == EditSubModes.PropInteractive || currentEditSubMode == EditSubModes.PropDestructible
			|| currentEditSubMode == EditSubModes.PropBridge || currentEditSubMode == EditSubModes.PropSteps
			|| currentEditSubMode == EditSubModes.Spawners || currentEditSubMode == EditSubModes.Effects)
		{
			UIToolbar.SetCurrent(ToolbarType.Prop, true);
			RemoveAllSelected();
			OnSelectedNewTile();
		}
		else if (Prop.currentProp != null)
			Prop.currentProp.SetSelected(false);
		
		if (currentEditSubMode == EditSubModes.MarkerEnd)
		{
			OnSelectedNewTile();
		}
		
		if (currentEditSubMode == EditSubModes.Traps)
		{
			UIToolbar.SetCurrent(ToolbarType.Trap, true);
			RemoveAllSelected();
		}
		else if (Prop.currentProp != null)
			Prop.currentProp.SetSelected(false);
		
		if (currentEditSubMode == EditSubModes.PropSteps)
		{
			OnSelectedNewTile();
		}

		if (currentEditSubMode != EditSubModes.None)
		{
			UpdateEditorControllerDisplay(true);
			// In Props mode, the prop on oldTile becomes current and selected again, which undoes
			// the deselection above.
			if (oldTile != null)
				if (oldTile.AttachedProp != null && currentEditMode == EditModes.Props)
				{
					Prop.currentProp = oldTile.AttachedProp;
					Prop.currentProp.SetSelected(true);
				}
		}
		
		// The stats panel may not exist, hence the null check; when present it is refreshed after
		// every switch.
		if (UIEditorStats.inst != null)
		{
			UIEditorStats.inst.UpdateStats();
			UIEditorStats.inst.SetTool(currentEditMode, currentEditSubMode);
		}
	}

	/// <summary>
	/// True when currentMeshID matches any of MeshBuilder's six liquid mesh IDs.
	/// </summary>
	private bool CurrentMeshIsLiquid()
	{
		MeshBuilder mb = MeshBuilder.inst;
		return currentMeshID == mb.waterMeshID || currentMeshID == mb.darkWaterMeshID
			|| currentMeshID == mb.swampMeshID || currentMeshID == mb.lavaMeshID
			|| currentMeshID == mb.toxicMeshID || currentMeshID == mb.mudMeshID;
	}

	/// <summary>
	/// Cycles 1 → 0.5 → 0.25 → 1 and sets justCycledHeight. Any other starting value leaves
	/// currentSculptHeight unchanged.
	/// </summary>
	public void CycleSculptHeight()
	{
		justCycledHeight = true;

		if (currentSculptHeight == 1)
        {
            currentSculptHeight = 0.5f;
        }
        else if (currentSculptHeight == 0.5f)
        {
            currentSculptHeight = 0.25f;
        }
        else if (currentSculptHeight == 0.25f)
        {
            currentSculptHeight = 1;
        }
		
		// sculptHeight never drops below 0.5, so quarter mode still sculpts with 0.5: max(0.5,
		// 0.25) = 0.5.
		sculptHeight = Mathf.Max(0.5f, currentSculptHeight);
		
		NGUITools.SetActive(sculptInfoOption[0], currentSculptHeight == 1);
        NGUITools.SetActive(sculptInfoOption[1], currentSculptHeight == 0.5f);
        NGUITools.SetActive(sculptInfoOption[2], currentSculptHeight == 0.25f);
		
		// The preview's Y scale is ten times sculptHeight: 1 gives 10, while 0.5 and 0.25 both
		// give 5.
		indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, sculptHeight * 10, indicatorPreviewT.localScale.z);
	}

    /// <summary>
    /// The direct height setters each write both height fields and refresh the indicators and
    /// preview scale, but do not set justCycledHeight.
    /// </summary>
    public void OnSculptHeightFull()
    {
        currentSculptHeight = sculptHeight = 1;
		
        NGUITools.SetActive(sculptInfoOption[0], currentSculptHeight == 1);
        NGUITools.SetActive(sculptInfoOption[1], currentSculptHeight == 0.5f);
        NGUITools.SetActive(sculptInfoOption[2], currentSculptHeight == 0.25f);
		
		indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, sculptHeight * 10, indicatorPreviewT.localScale.z);
    }

    public void OnSculptHeightHalf()
    {
        currentSculptHeight = sculptHeight = 0.5f;
		
        NGUITools.SetActive(sculptInfoOption[0], currentSculptHeight == 1);
        NGUITools.SetActive(sculptInfoOption[1], currentSculptHeight == 0.5f);
        NGUITools.SetActive(sculptInfoOption[2], currentSculptHeight == 0.25f);
		
		indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, sculptHeight * 10, indicatorPreviewT.localScale.z);
    }

    /// <summary>
    /// Quarter keeps sculptHeight at 0.5, matching the clamp in CycleSculptHeight.
    /// </summary>
    public void OnSculptHeightQuarter()
	{
        currentSculptHeight = 0.25f;
		sculptHeight = 0.5f;
		
        NGUITools.SetActive(sculptInfoOption[0], currentSculptHeight == 1);
        NGUITools.SetActive(sculptInfoOption[1], currentSculptHeight == 0.5f);
        NGUITools.SetActive(sculptInfoOption[2], currentSculptHeight == 0.25f);
		
		indicatorPreviewT.localScale = new Vector3(indicatorPreviewT.localScale.x, sculptHeight * 10, indicatorPreviewT.localScale.z);
    }

    /// <summary>
    /// Coroutine that hides the map with fog of war, kills all enemies, loads the adventure, then
    /// enters Test and starts play. The host, or an offline player, loads adventureToLoad by name
    /// as a campaign or map. An online non-host loads the adventure object in network_Adventure. If
    /// neither case holds, nothing is loaded here.
    /// </summary>
    private IEnumerator LoadNetworkGameSession(bool goOnline)
    {
        CameraManager.inst.SwitchFOW(true, 0);
		UIToolbar.SetVisibility(false);
		EnemyManager.inst.KillAllEnemies();
		
		GM.inst.ShowMessage("LOADING LEVEL...", 0, 0.0f);
        // Waits 0.1 s after showing the message before going on.
        yield return new WaitForSeconds(0.1f);
		
		if (!NM.inst.isOnlineGame || PhotonNetwork.isMasterClient)
		{
			if (GM.inst.adventureIsCampaign)
				AdventureManager.inst.LoadAdventure(GM.inst.adventureToLoad, AdventureType.Campaign);
			else
				AdventureManager.inst.LoadAdventure(GM.inst.adventureToLoad, AdventureType.Map);
		}
		else if (NM.inst.isOnline && !PhotonNetwork.isMasterClient && AdventureManager.inst.network_Adventure != null)
		{
			uTools.Log("Non host loading network adventure " + AdventureManager.inst.network_Adventure.name, Color.green);
			AdventureManager.inst.LoadAdventure(AdventureManager.inst.network_Adventure);
		}
		
        // Polls once per frame until loading ends; currentAdventure is read straight after, so the
        // load must have set it.
        while (AdventureManager.inst.isLoading)
        {
            yield return null;
        }
		
		// A musicid of -1 or lower picks a random theme instead of a fixed one.
		if (AdventureManager.inst.currentAdventure.musicid > -1)
			MusicManager.inst.SwitchTheme(AdventureManager.inst.currentAdventure.musicid);
		else
			MusicManager.inst.PickRandomTheme();
		
		GM.inst.ShowMessage("LOADING CHARACTER...", 0, 0.0f);
        yield return new WaitForSeconds(0.1f);

        // Enters Test without touching the menu. Whether TestLevel also runs depends on the
        // adventureToLoad and online checks in SetCurrentEditMode, while PlayLevel below always
        // runs.
        SetCurrentEditMode(EditModes.Test, EditSubModes.None, false);

        UIEditorStats.inst.Toggle(false);
        if (oldTile != null)
            oldTile.ShowSelected(false);

        PlayLevel();
    }

	/// <summary>
	/// Enters Test without loading an adventure, switches to the dragon theme at intensity 0, then
	/// starts play.
	/// </summary>
	public void LoadDragonLair()
	{
		Debug.LogError("LAIR!");
		SetCurrentEditMode(EditModes.Test, EditSubModes.None, false);
		
		MusicManager.inst.SwitchThemeDragon();
		MusicManager.inst.SwitchIntensity(0, 0);
		
        if (oldTile != null)
            oldTile.ShowSelected(false);

        PlayLevel();
	}

    /// <summary>
    /// Opens the help page in the Steam overlay; both help handlers open the same page.
    /// </summary>
    public void ToggleHelp()
    {
		SteamFriends.ActivateGameOverlayToWebPage("http://help.example/help_ack.php");
    }

    public void ToggleHelp_Design()
    {
		SteamFriends.ActivateGameOverlayToWebPage("http://help.example/help_ack.php");
    }

	/// <summary>
	/// Each quad adds four vertices, p1 to p4, and two triangles, (v1,v2,v3) and (v3,v4,v1), so n
	/// quads give 4n vertices and 6n indices. The vertex indices are written back into the quad's
	/// v1 to v4. For example, the second quad (c = 1) gets vertices 4 to 7 and indices 4,5,6,6,7,4.
	/// </summary>
	public void BuildSidesSB()
    {
		Quad quad = null;
		int i = 0;
		
		// An empty sideQuadsSB gives zero-length arrays and an empty mesh.
		int numVertices = sideQuadsSB.Count * 4;
		vertsNew = new Vector3[numVertices];
		uvNew = new Vector2[numVertices];
        normalsNew = new Vector3[numVertices];
		Color32[] colors = new Color32[numVertices];
		tri = new List<int>();
		
		for (int c = 0; c < sideQuadsSB.Count; c++) 
		{
			quad = sideQuadsSB[c];
			
			vertsNew[i] = quad.p1;
			
			tri.Add(i);
			
			int p1 = quad.v1 = i; 
			uvNew[i] = quad.uv1;
			normalsNew[i] = quad.normal;
			colors[i] = quad.col1;
			
			i++;
			
			vertsNew[i] = quad.p2;
			
			tri.Add(i);
			
			quad.v2 = i; 
			uvNew[i] = quad.uv2;
			normalsNew[i] = quad.normal;
			colors[i] = quad.col2;
			
			i++;
			
			vertsNew[i] = quad.p3;
			
			tri.Add(i);
			
			int p2 = quad.v3 = i; 
			uvNew[i] = quad.uv3;
			normalsNew[i] = quad.normal;
			colors[i] = quad.col3;
			
			i++;
			
			tri.Add(p2);
			
			vertsNew[i] = quad.p4;
			
			tri.Add(i);
			
			quad.v4 = i; 
			uvNew[i] = quad.uv4;
			normalsNew[i] = quad.normal;
			colors[i] = quad.col4;
			
			i++;
			
			tri.Add(p1);
		}
		
		// The mesh is written only when levelSidesSB and its mesh both exist, but meshReady is set
		// either way.
		if (levelSidesSB != null)
            if (levelSidesSB.mesh != null)
            {
                // Clearing first and setting vertices before triangles keeps every triangle index
                // inside the current vertex array.
                levelSidesSB.mesh.Clear();
                levelSidesSB.mesh.vertices = vertsNew;
                levelSidesSB.mesh.triangles = tri.ToArray();
                levelSidesSB.mesh.uv = uvNew;
                levelSidesSB.mesh.normals = normalsNew;
				levelSidesSB.mesh.colors32 = colors;
				calculateMeshTangents(levelSidesSB.mesh);
            }
		meshReady = true;
    }
	
	/// <summary>
	/// Reads the shared buffers filled by BuildSidesSB rather than the mesh's own arrays, and
	/// writes only tangents to the mesh. Each triangle's UV-space tangent (sdir) and bitangent
	/// (tdir) are added to all three of its vertices. Each vertex sum is then made perpendicular to
	/// the normal.
	/// </summary>
	private void calculateMeshTangents (Mesh mesh)
	{
	    //speed up math by copying the mesh arrays
	    int[] triangles = tri.ToArray();
	    Vector3[] vertices = vertsNew;
	    Vector2[] uv = uvNew;
	    Vector3[] normals = normalsNew;

	    //variable definitions
	    int triangleCount = triangles.Length;
	    int vertexCount = vertices.Length;

	    Vector3[] tan1 = new Vector3[vertexCount];
	    Vector3[] tan2 = new Vector3[vertexCount];

	    Vector4[] tangents = new Vector4[vertexCount];

	    for (long a = 0; a < triangleCount; a += 3)
	    {
	        long i1 = triangles[a + 0];
	        long i2 = triangles[a + 1];
	        long i3 = triangles[a + 2];

	        Vector3 v1 = vertices[i1];
	        Vector3 v2 = vertices[i2];
	        Vector3 v3 = vertices[i3];

	        Vector2 w1 = uv[i1];
	        Vector2 w2 = uv[i2];
	        Vector2 w3 = uv[i3];

	        float x1 = v2.x - v1.x;
	        float x2 = v3.x - v1.x;
	        float y1 = v2.y - v1.y;
	        float y2 = v3.y - v1.y;
	        float z1 = v2.z - v1.z;
	        float z2 = v3.z - v1.z;

	        float s1 = w2.x - w1.x;
	        float s2 = w3.x - w1.x;
	        float t1 = w2.y - w1.y;
	        float t2 = w3.y - w1.y;

	        // r is the reciprocal of the UV determinant. For UVs (0,0), (1,0) and (0,1): s1 = 1,
	        // t1 = 0, s2 = 0, t2 = 1, so the determinant is 1 and r = 1.
	        float r = 1.0f / (s1 * t2 - s2 * t1);

	        Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
	        Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

	        tan1[i1] += sdir;
	        tan1[i2] += sdir;
	        tan1[i3] += sdir;

	        tan2[i1] += tdir;
	        tan2[i2] += tdir;
	        tan2[i3] += tdir;
	    }

	    for (long a = 0; a < vertexCount; a++)
	    {
	        Vector3 n = normals[a];
	        Vector3 t = tan1[a];

	        // Normalizes n and turns t into a unit vector perpendicular to it, which gives the xyz
	        // of the tangent.
	        Vector3.OrthoNormalize(ref n, ref t);
	        tangents[a].x = t.x;
	        tangents[a].y = t.y;
	        tangents[a].z = t.z;

	        // w is -1 when cross(n, t) points against the summed bitangent, which marks mirrored
	        // UVs, and 1 otherwise.
	        tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
	    }

	    mesh.tangents = tangents;
	}
}

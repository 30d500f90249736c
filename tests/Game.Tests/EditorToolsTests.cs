using System.Reflection;
using UnityEngine;
using Xunit;

// The terrain editor's drag fill and eyedropper (job 22), through the sculpt handler.
public class EditorToolsTests
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	static Collider Ground()
	{
		GameObject g = new GameObject("Ground", typeof(BoxCollider));
		g.tag = "Ground";
		return g.GetComponent<Collider>();
	}

	static void Sculpt(LevelManager lm, Collider over, Vector3 at)
	{
		lm.rayHitCollider = over;
		lm.indicator.position = at;
		typeof(LevelManager).GetMethod("Input_Sculpt", Any).Invoke(lm, new object[] { at });
	}

	// Job 22, drag fill: the select button pressed on the ground and released two tiles across and
	// one up fills the dragged 3x2 rectangle with ground tiles.
	[Fact]
	public void Dragging_over_the_ground_fills_the_rectangle_with_tiles()
	{
		LevelManager lm = EditorTests.EnterEditor();
		Collider ground = Ground();
		lm.currentEditSubMode = EditSubModes.Sculpt;
		Input.SetMouseButton(0, true);
		Sculpt(lm, ground, new Vector3(0f, 0f, 0f));
		Engine.RunFrames(3);
		Input.SetMouseButton(0, false);
		Sculpt(lm, ground, new Vector3(2f, 0f, 1f));
		Engine.RunFrames(3);
		Assert.Equal(6, MeshBuilder.inst._tiles.Count);
		for (int x = 0; x <= 2; x++)
			for (int z = 0; z <= 1; z++)
				Assert.Contains(MeshBuilder.inst._tiles, t => t._centerBottom == new Vector3(x, 0f, z) && t._Type == TileType.Level);
		Assert.Equal(6, lm.currentLevelPoints);
	}

	// Job 22, eyedropper: with the paint palette showing, I over a tile of the second paint makes
	// that paint the current one.
	[Fact]
	public void The_eyedropper_picks_the_clicked_tiles_paint()
	{
		LevelManager lm = EditorTests.EnterEditor();
		lm.currentEditSubMode = EditSubModes.Sculpt;
		lm.currentMeshID = 1;
		Input.SetMouseButton(0, true); Engine.RunFrame();
		Input.SetMouseButton(0, false);
		Sculpt(lm, Ground(), new Vector3(1f, 0f, 1f));
		Engine.RunFrame();
		Tile tile = MeshBuilder.inst._tiles[0];
		Assert.Equal(1, tile._meshID);
		// The editor scene's paint palette with its tab buttons.
		GameObject g = new GameObject("UIToolbarPaint");
		g.SetActive(false);
		UIToolbarPaint bar = g.AddComponent<UIToolbarPaint>();
		bar.type = ToolbarType.Paint;
		Engine.FillSerializedFields(bar);
		for (int i = 0; i < 2; i++)
		{
			UITabItem tab = new GameObject("Tab" + i).AddComponent<UITabItem>();
			Engine.FillSerializedFields(tab);
			bar.tabsList.Add(tab);
		}
		g.SetActive(true);
		Engine.RunFrame();
		UIToolbar.SetCurrent(ToolbarType.Paint);
		MeshMaterial paint = ThemeManager.inst.currentTheme.meshMaterials[1];
		paint.material = (Material)Resources.Load("Editor/Stone", typeof(Material));
		lm.currentMeshID = lm.lastMeshID = 0;
		typeof(LevelManager).GetField("oldTile", Any).SetValue(lm, tile);
		Input.SetKey(KeyCode.I, true);
		Sculpt(lm, tile.GetComponent<Collider>(), tile._centerTop);
		Input.SetKey(KeyCode.I, false);
		Engine.RunFrame();
		Assert.Equal(1, lm.currentMeshID);
		Assert.Equal(1, lm.lastMeshID);
		Assert.Same(paint.material, bar.cubePreview.sharedMaterial);
		Assert.Equal(paint.category.ToString().ToUpper(), bar.cachedTabItem.tabName);
	}
}

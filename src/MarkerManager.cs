/*
 * Places editor markers on tiles. A preview copy follows the hovered tile, and its neighbours are
 * checked to tint it with a valid or invalid material. DetachHelper turns the preview into a
 * placed marker on its tile. Marker prefabs are loaded from Resources under "Markers/<type>" and
 * cached by type. _markers lists the placed markers that get mode notifications and bulk
 * destruction. CacheMaterials must run on a new preview before any tinting, so that
 * RestoreMaterials can put the original materials back.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarkerManager : MonoBehaviour
{
	public List<Marker> _markers = new List<Marker>();
	/// <summary>
	/// Maps a type to its loaded prefab; only successful loads are cached, so a missing type is
	/// looked up again on each call.
	/// </summary>
	private Dictionary<string, Marker> _markerObjects = new Dictionary<string, Marker>();

	public static MarkerManager inst = null;

	public Material _previewMaterial;
	public Material _invalidMaterial;
	public bool helperOk = false;
    /// <summary>
    /// A placement needs a full ring of 8 neighbour tiles.
    /// </summary>
    private int expectedTiles = 8;

    public Marker spawnedMarkerPreview;
	/// <summary>
	/// The preview's original materials, keyed by renderer.
	/// </summary>
	private Dictionary<Renderer,Material> _tempMaterials = new Dictionary<Renderer, Material>();

	public void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// A preview is created only when none exists, with its type chosen by the edit sub mode. Each
	/// call then moves it onto the tile and rechecks whether placement there is valid.
	/// </summary>
	public void UpdateHelper( Tile tile )
	{
		bool shouldCreateObject = false;

		if (spawnedMarkerPreview == null)
			shouldCreateObject = true;

		if ( shouldCreateObject && tile != null )
		{
			if ( spawnedMarkerPreview != null )
				Destroy( spawnedMarkerPreview.gameObject );

			Marker marker = null;
            string markertype = string.Empty;

            if (LevelManager.inst.currentEditSubMode == EditSubModes.MarkerEnd)
			{
				markertype = "PlayerExit";
			}

            marker = GetMarkerObject(markertype);

			if ( marker != null )
			{
				spawnedMarkerPreview = Instantiate( marker, tile._centerTop, marker.transform.rotation ) as Marker;
				spawnedMarkerPreview.type = markertype;
				spawnedMarkerPreview.transform.parent = transform;

				CacheMaterials( spawnedMarkerPreview );
			}
		}

		if (tile != null && spawnedMarkerPreview != null )
		{
			spawnedMarkerPreview.transform.position = tile._centerTop;

			// Check the area around me, must be the expected number of tiles
			// must all be the same height, unblocked and open
			int tilecount = 0;
			bool isOK = true;

			// A tile with 7 neighbours fails even when all of them are flat and open.
			for ( int i = 0; i < tile._neighbours.Length; i++ )
			{
				if ( tile._neighbours[i] != null )
				{
					tilecount++;

					// A neighbour fails if a prop blocks it, if its top height differs (exact
					// float comparison), or if it is not open.
					if ( tile._neighbours[i]._blockedByProp || tile._neighbours[i]._centerTop.y != tile._centerTop.y || !tile._neighbours[i].IsOpen )
						isOK = false;

				}
			}

			if ( ( tilecount != expectedTiles ) )
			{
				isOK = false;
                Debug.Log("Bad tile no. Found " + tilecount + ", expected " + expectedTiles);
			}

			helperOk = isOK;

			spawnedMarkerPreview.gameObject.SetActive( true );

			UpdatePreviewMaterials( spawnedMarkerPreview, helperOk );
		}
		else
		{
			// Without a tile the preview is hidden and placement is reported invalid.
			helperOk = false;
			if (spawnedMarkerPreview != null)
				spawnedMarkerPreview.gameObject.SetActive( false );
		}

		// if gui appears, we should hide the preview object.
		if ( LevelManager.inst.uiOpen && spawnedMarkerPreview != null )
		{
			// An open UI only hides the preview; helperOk keeps the value just computed.
			spawnedMarkerPreview.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Hands the preview to the tile and restores its materials before clearing the field.
	/// RestoreMaterials does nothing once spawnedMarkerPreview is null, so this order matters. The
	/// next UpdateHelper call creates a fresh preview.
	/// </summary>
	public Marker DetachHelper( Tile targetTile )
	{
		if (spawnedMarkerPreview == null)
			return null;

		Marker g = spawnedMarkerPreview;

		_markers.Add( g );
		targetTile.AttachMarker( g );
		RestoreMaterials( g );

		spawnedMarkerPreview = null;

		return g;
	}

	public void CacheMaterials( Marker go )
	{
		// The cache only ever describes the current preview.
		_tempMaterials.Clear();
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
		if ( renderers.Length > 0 )
		{
			foreach ( Renderer r in renderers )
			{
				// Objects named "Selected" are left out, so they are never tinted or restored.
				if ( !_tempMaterials.ContainsKey( r ) && r.gameObject.name != "Selected" )
				{
					_tempMaterials.Add( r, r.material );
				}
			}
		}
	}

	public void RestoreMaterials( Marker marker )
	{
		if (spawnedMarkerPreview == null)
			return;

		if ( _tempMaterials.Count > 0 )
		{
			foreach ( Renderer r in _tempMaterials.Keys )
			{
				if ( r != null )
					r.material = _tempMaterials[r];
			}
		}
	}

	public void UpdatePreviewMaterials( Marker marker, bool ok )
	{
		if ( spawnedMarkerPreview == null )
			return;

		if ( _tempMaterials.Count > 0 )
		{
			foreach ( Renderer r in _tempMaterials.Keys )
			{
				if ( !ok )
				{
					// Every cached renderer gets the same material: the invalid one or the preview
					// one.
					r.material = _invalidMaterial;
				}
				else
				{
					r.material = _previewMaterial;
				}
			}
		}
	}

	public void NotifyMarkersGameModeStart()
	{
		for ( int i = 0; i < _markers.Count; i++ )
		{
			// Markers with no handler for the message ignore it.
			_markers[i].SendMessage( "OnEnterGameplay", SendMessageOptions.DontRequireReceiver );
		}
	}

	public void NotifyMarkersCraftModeStart()
	{
		for ( int i = 0; i < _markers.Count; i++ )
		{
			_markers[i].SendMessage( "OnEnterCraft", SendMessageOptions.DontRequireReceiver );
		}
	}

	// Add marker (mouse release from toolbar item, load, or vrhead2 edit mode switch)
	public Marker AddMarker( string type, Tile targetTile, bool isNewMarker = true )
	{
		Marker o = GetMarkerObject( type );
		if (o != null)
		{
			Marker g = (Marker)Instantiate(o, targetTile._centerTop, Quaternion.identity);
			if (g != null)
			{
				_markers.Add(g);
				g.type = type;
				g.transform.position = targetTile._centerTop;
                targetTile.AttachMarker(g, isNewMarker);
				g.transform.parent = transform;

				if (type == "PlayerSpawn")
				{
					if (LevelManager.inst != null)
					{
						LevelManager.inst.markerPlayerSpawn = targetTile;
					}
					else
					{
						g.ToggleVisual(false);
					}
				}
			}

            return g;
		}
		else
		{
			if ( GM.inst.state != GameState.Menu )
            {
                if(DragonController.inst && type == "PlayerSpawn")
                {
                    PropManager.inst.AddProp("PlayerSpawn", "HIDDEN", targetTile, false, true);
                }
                else
                {
                    Debug.LogError("Failed to fetch prop of type: " + type);
                }
            }
		}

		return null;
	}

	public Marker GetMarkerObject(string type)
	{
		if ( _markerObjects.ContainsKey( type ) )
		{
			return _markerObjects[type];
		}

        Marker go = (Marker)Resources.Load(string.Format("Markers/{0}",type), typeof(Marker));

		if ( go != null )
        {

			_markerObjects.Add( type, go );
		}

		return go;
	}

	public void DestroyMarker( Marker marker )
	{
		if ( _markers.Contains( marker ) )
		{
			_markers.Remove( marker );
		}

		// The object is destroyed whether or not it was registered.
		Destroy( marker.gameObject );
	}

	public void DestroyAllMarkers()
	{
		// Destroys every tracked marker, then empties the list; the preview is not in it and is
		// kept.
		foreach ( Marker marker in _markers )
		{
			Destroy( marker.gameObject );
		}

		_markers.Clear();
	}
}

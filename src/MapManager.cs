/*
 * Loads the player's saved map progress, turns it into a list of MapEntry tiles, grows a ring of
 * empty tiles around each used tile, and then builds the scene markers over several frames. Start
 * calls Load, and the cloud callback Load_Complete either restores the saved list or falls back to
 * a single home tile through GenerateMap_Simple. Both paths run ExpandMap and then the BuildeMap
 * coroutine. BuildeMap waits for CampaignManager, reconciles the adventure lists, places land for
 * used tiles and water or empty buttons around completed, home and campaign tiles, centres the
 * land on home, computes bounds, saves if the map grew and raises the completed-adventure stat.
 * SwapToEmpty, SwapToLand and SetCurrentMarker then change markers at runtime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using System.Xml.Serialization;
using System;

public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Every tile in save order; Save writes this whole list.
	/// </summary>
	public List<MapEntry> _map = new List<MapEntry>();
    /// <summary>
    /// Neighbour entries already handled by the water/button pass, so each one gets at most one
    /// object.
    /// </summary>
    private List<MapEntry> _buttons = new List<MapEntry>();
	public List<Transform> POI = new List<Transform>();

	public static MapManager inst;
	public Light mapLight;
	public Transform mapLightTransform;
	public GameObject mapInfoGO;
	public UIMapInfo mapInfo;
	public Texture2D mapHeightmap;
	public Texture2D homeIcon;
	public Transform _rootLand;
	public Transform _rootWater;
	public Transform prefabLand;
	public Transform prefabWater;
	public Transform prefabEmpty;
	public Texture2D bustedMapImage;

    /// <summary>
    /// World units per grid step, so tile (2,-1) sits at (18,0,-9).
    /// </summary>
    private const float multi = 9;

    /// <summary>
    /// Land markers created in BuildeMap; the water pass and the bounds pass read them.
    /// </summary>
    private List<MapMarker> spawnedMarkers = new List<MapMarker>();
	public Bounds mapBounds = new Bounds();
    public Vector3 homePosition;
	public MapMarker currentMarker;

    private int landCounter = 0;
    private int waterCounter = 0;

    /// <summary>
    /// Set when ExpandMap adds tiles; BuildeMap then saves the grown map.
    /// </summary>
    private bool mapExpaneded = false;

    public bool hideInfoUI;
    private bool mapLoaded;
    private int callCount;
    
    void OnEnable()
	{
        // Static access point, set again at the end of BuildeMap.
        inst = this;
	}

	void OnDisable()
	{
	}

	void Start()
	{
        Load();
    }

    

	string GetNewID( int x, int y )
	{
        return x + "_" + y;
	}

	public void SetLightPosition()
	{
		// Places the light 12 units above the current marker, and only when all three references
		// exist.
		if ( currentMarker != null && mapLightTransform != null && currentMarker._transform != null )
			mapLightTransform.position = new Vector3( currentMarker._transform.position.x, currentMarker._transform.position.y + 12, currentMarker._transform.position.z );
	}

	/// <summary>
	/// Throws away the current list and starts over with a home tile at (0,0), type 0. ExpandMap
	/// then adds its 8 neighbours before the build.
	/// </summary>
	private void GenerateMap_Simple()
	{
		_map.Clear();

		MapEntry home = new MapEntry();
		home.a = string.Empty;
		home.px = 0;
		home.py = 0;
		home.t = 0;

		_map.Add( home );

		// write all maps to map
		ExpandMap();

		StartCoroutine( BuildeMap() );
	}
    public MapMarker homeMarker;

    /// <summary>
    /// Each call grows the map by one ring. For each tile that is home or has an adventure id, it
    /// checks the 8 surrounding cells in the same order as GetNeighbours and creates a type 1 entry
    /// with an empty id for any cell not yet in _map. New entries are appended only after the loop,
    /// so tiles created in this call are not expanded. For example, a map holding only home at
    /// (0,0) gains 8 tiles.
    /// </summary>
    void ExpandMap()
    {
        MapEntry temp = null;
        MapEntry south = null;

        List<MapEntry> newentities = new List<MapEntry>();
        for (int i = 0; i < _map.Count; i++)
        {
            temp = _map[i];
            // Empty tiles (no id and not home) are skipped, so the map only grows around used
            // tiles.
            if (string.IsNullOrEmpty(temp.a) && temp.t != 0)
            {
                continue;
            }
            south = _map.Find(p => p.px == temp.px && p.py == temp.py + 1);

            if (south == null)
            {
                // Checking the pending list as well stops a duplicate when two used tiles share a
                // neighbour cell.
                south = newentities.Find(p => p.px == temp.px && p.py == temp.py + 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px;
                    south.py = temp.py + 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }
            }

            south = _map.Find(p => p.px == temp.px + 1 && p.py == temp.py + 1);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px + 1 && p.py == temp.py + 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px + 1;
                    south.py = temp.py + 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }
            }

            south = _map.Find(p => p.px == temp.px + 1 && p.py == temp.py);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px + 1 && p.py == temp.py);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px + 1;
                    south.py = temp.py;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }
            }

            south = _map.Find(p => p.px == temp.px + 1 && p.py == temp.py - 1);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px + 1 && p.py == temp.py - 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px + 1;
                    south.py = temp.py - 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }
            }


            south = _map.Find(p => p.px == temp.px && p.py == temp.py - 1);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px && p.py == temp.py - 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px;
                    south.py = temp.py - 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }

            }

            south = _map.Find(p => p.px == temp.px - 1 && p.py == temp.py - 1);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px - 1 && p.py == temp.py - 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px - 1;
                    south.py = temp.py - 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }

            }

            south = _map.Find(p => p.px == temp.px - 1 && p.py == temp.py);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px - 1 && p.py == temp.py);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px - 1;
                    south.py = temp.py;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }

            }

            south = _map.Find(p => p.px == temp.px - 1 && p.py == temp.py + 1);

            if (south == null)
            {
                south = newentities.Find(p => p.px == temp.px - 1 && p.py == temp.py + 1);

                if (south == null)
                {
                    south = new MapEntry();
                    south.px = temp.px - 1;
                    south.py = temp.py + 1;
                    south.t = 1;
                    south.a = string.Empty;

                    newentities.Add(south);
                }

            }
        }

        if (newentities.Count > 0)
        {
            // Makes BuildeMap save at its end.
            mapExpaneded = true;
            Debug.LogError("Expanding MAP with " + newentities.Count + " extra tiles");
            foreach (MapEntry toadd in newentities)
            {
                _map.Add(toadd);
            }

            newentities = null;
        }
    }

	/// <summary>
	/// Runs as a coroutine and yields between passes. Land is built first, because the second pass
	/// needs each land tile's neighbours and markers.
	/// </summary>
	IEnumerator BuildeMap()
	{
		// wait till campaign manager is ready
		while ( !CampaignManager.ready )
			yield return null;

        Vector3 pos;

        int completed = 0;
        // Home is the first entry with type 0. Its scaled position is later subtracted from the
        // land root so that home ends up at the root's origin.
        MapEntry homeTile = _map.Find(x => x.t == 0);
        pos = Vector3.zero;
        if (homeTile != null)
            homePosition = new Vector3(homeTile.px * multi, 0, homeTile.py * multi);
        else
        {
            // Without a home the map is regenerated and this coroutine ends, leaving the build of
            // the new single-tile map to the coroutine that GenerateMap_Simple starts.
            yield return null;
            Debug.LogError("No home found, rebuilding map!");
            GenerateMap_Simple();
            yield break;
        }

        // Any map adventure that is also in the local list gets the current user as its creator,
        // except for two fixed ids and one fixed creator id.
        if (AdventureManager.inst.adventuresLocal.Count > 0)
        {
            Adventure temp = null;
            for (int i = 0; i < AdventureManager.inst.adventuresMap.Count; i++)
            {
                temp = AdventureManager.inst.adventuresLocal.Find(p => p.id == AdventureManager.inst.adventuresMap[i].id);
                if (temp != null && temp.id != "d7e455c85cdb6937-22f1d8965f3f5c08" && temp.id != "7e61c7e9c4e49328-25ce3b17ce40c3e2" && temp.creatorid != "SOLLERIO")
                {
                    AdventureManager.inst.adventuresMap[i].creatorid = UserManager.master.identifier;
                }
            }
        }

        // Campaign adventures are removed from the shipping, map and deleted lists, and any tile
        // carrying a campaign's id is removed from _map before tiles are built.
        if (AdventureManager.inst.adventuresCampaign.Count > 0)
        {
            Adventure temp = null;
            for (int i = 0; i < AdventureManager.inst.adventuresCampaign.Count; i++)
            {
                temp = AdventureManager.inst.adventuresCampaign[i];
                if (temp != null)
                {
                    AdventureManager.inst.adventuresShipping.RemoveAll(p => p.id == temp.id);
                    AdventureManager.inst.adventuresMap.RemoveAll(p => p.id == temp.id);
                    AdventureManager.inst.adventuresDeleted.RemoveAll(p => p.id == temp.id);
                    _map.RemoveAll(p => p.a == temp.id);

                }
            }
        }

        pos = Vector3.zero;
		MapMarker m = null;
        MapEntry me;
        Transform land;
		MapEntry n;
		Transform water;
		Transform button;
		bool campaignError = false;

		// First pass: only home and tiles with an id get a land prefab. GetNeighbours links each
		// one to the tiles around it for the second pass.
		for ( int i = 0; i < _map.Count; i++ )
		{
			me = _map[i];
            pos = new Vector3(me.px * multi, 0, me.py * multi);
			if ( me != null )
			{
                if (me.a.Length > 0 || me.t == 0)
                {
					GetNeighbours( me );

					// build the map tile
					land = (Transform)Instantiate( prefabLand, pos, Quaternion.identity );
					land.gameObject.SetActive( true );
					land.parent = _rootLand;
					land.localPosition = pos;
					land.name = me.GetID();
					m = land.GetComponent<MapMarker>();
					if ( m != null )
					{
						m.entry = me;
						me.marker = m;

						if ( me == homeTile )
						{
							// The home tile's marker becomes both the current marker and
							// homeMarker.
							currentMarker = m;
                            homeMarker = m;
						}

						spawnedMarkers.Add( m );

						if ( me.t == 0 )
						{
							m.PopulateImageHome( homeIcon );

						}
						else
						{
							if ( me.isUsed() )
							{
								// populate with adventure data
								if ( me.camp )
								{
									// Campaign tiles are matched by id against the online
									// campaigns; a missing one is only logged, and the tile stays
									// unpopulated.
									Campaign c = CampaignManager.inst.onlineCampaigns.Find( p => p.id == me.a );
									if ( c != null )
										m.populateCampaignData( c );
									else uTools.Log( "campaign not found: " + me.a, Color.red );
								}
								else
								{
									Adventure a = AdventureManager.inst.adventuresMap.Find( p => p.id == me.a );
									if ( a != null )
									{
										// Only adventures found in adventuresMap with complete > 0
										// are counted; the total is compared with the global stat
										// at the end.
										if ( a.complete > 0 ) completed++;

										if ( a.rating == null )
										{
											// A missing rating is filled from the ratings list by
											// adventure id before the marker shows it.
											a.rating = AdventureManager.inst.ratings.Find( p => p.id == a.id );
										}

										m.populateData( a );
									}
									else
									{
										uTools.Log( "adventure not found: " + me.a, Color.red );
									}
								}
							}
							else
							{
								me.camp = false;
							}
						}
					}
					m = null;
				}
			}
			else
			{
				uTools.Log( "Missing reference to map entry " + i );
			}
		}

		// Lets a frame pass between the land pass and the water pass.
		yield return null;

		MapMarker mme = null;
            
        // Second pass: only markers with a completed adventure, the home tile or a campaign get
        // surroundings. A neighbour without a marker gets water if its type is 2, or an empty
        // button if its type is 1 and it has no id. It is added to _buttons either way, so it is
        // not visited twice.
        for (int i = 0; i < spawnedMarkers.Count; i++)
		{
			mme = spawnedMarkers[i];
            if ((mme._adventure != null && mme._adventure.complete > 0) || (mme.entry.t == 0 || mme._campaign != null))
			{
				// build surrounding water
				for ( int b = 0; b < mme.entry.neighbours.Length; b++ )
				{
					n = mme.entry.neighbours[b];
					if ( n == null || _buttons.Contains( n ) || (n != null && n.marker != null) )
						continue;
					
					// Gives the neighbour its own links and ids, so they are filled in when the
					// map is saved.
					GetNeighbours( n );
                    pos = new Vector3(n.px * multi, 0, n.py * multi);

                    if ( n.t == 2 )
					{
						water = (Transform)Instantiate( prefabWater, pos, Quaternion.identity );
						water.gameObject.SetActive( true );
						water.parent = _rootWater;
						water.localPosition = pos;
						water.name = n.GetID();

						m = water.GetComponent<MapMarker>();
						if ( m != null )
						{
							if ( m._collider != null )
							{
								mapBounds.Encapsulate( m._collider.bounds );
							}

							m.entry = n;
							n.marker = m;

							if ( n == homeTile )
							{
								currentMarker = m;
							}
						}
					}
					else if ( n.t == 1 && n.a.Length == 0 )
					{
						button = (Transform)Instantiate( prefabEmpty, pos, Quaternion.identity );
						button.gameObject.SetActive( true );
						button.parent = _rootLand;
						button.localPosition = pos;
						button.name = n.GetID();
						m = button.GetComponent<MapMarker>();
						if ( m != null )
						{
							if ( m._collider != null )
							{
								mapBounds.Encapsulate( m._collider.bounds );
							}

							m.entry = n;
							n.marker = m;

							if ( n == homeTile )
							{
								currentMarker = m;
							}
						}
					}

                    _buttons.Add( n );
				}
			}
		}

		// move the land to where teh home tile is
        _rootLand.position -= homePosition;

        _rootWater.position = transform.position; // will be at (0,0,0)

		// update world bounds
		for ( int i = 0; i < spawnedMarkers.Count; i++ )
		{
			if ( i == 0 )
            { 
				mapBounds = new Bounds( spawnedMarkers[i]._collider.bounds.center, Vector3.zero );
			}

			mapBounds.Encapsulate( spawnedMarkers[i]._collider.bounds );
		}

		// The bounds grow by 5 in size on each axis, so each face moves out by 2.5.
		mapBounds.Expand( 5 );

		inst = this;

        // close this object
        gameObject.SetActive(false);

        if (mapExpaneded || campaignError)
        {
            Debug.LogError("Map Expanded! Saving...");
            Save();
        }

        // confurm my stats are legit
        if (completed > UserManager.master.s.globalStats.adventuresComplete)
        {
            Debug.Log(string.Format("I have completed {0} adventures on my map, which is less than my stat of {1} - fixing...", completed, UserManager.master.s.globalStats.adventuresComplete));
            UserManager.master.s.globalStats.adventuresComplete = completed;
            UserManager.master.s.globalStats.SyncStats();
            if (!UserManager.master.Awarded("TRAVELLED") && UserManager.master.s.globalStats.adventuresComplete >= 50)
            {
                UserManager.master.Award("TRAVELLED");
            }
            if (!UserManager.master.Awarded("MTRTRAVELLER") && UserManager.master.s.globalStats.adventuresComplete >= 500)
            {
                UserManager.master.Award("MTRTRAVELLER");
            }
        }

        Debug.LogError("World Map Built Successfully");
        mapLoaded = true;
    }

    

	/// <summary>
	/// Index 0 is (x, y+1), then the cells go clockwise through (x+1,y+1), (x+1,y), (x+1,y-1),
	/// (x,y-1), (x-1,y-1), (x-1,y), ending at 7 with (x-1,y+1). n keeps the matching ids, or null
	/// where no tile exists, and n is the part that gets saved. Each lookup scans the whole list.
	/// </summary>
	public void GetNeighbours( MapEntry me )
    {
		me.neighbours = new MapEntry[8];
		me.neighbours[0] = _map.Find( p => p.px == me.px && p.py == me.py + 1 );
		me.neighbours[1] = _map.Find( p => p.px == me.px + 1 && p.py == me.py + 1 );
		me.neighbours[2] = _map.Find( p => p.px == me.px + 1 && p.py == me.py );
		me.neighbours[3] = _map.Find( p => p.px == me.px + 1 && p.py == me.py - 1 );
		me.neighbours[4] = _map.Find( p => p.px == me.px && p.py == me.py - 1 );
		me.neighbours[5] = _map.Find( p => p.px == me.px - 1 && p.py == me.py - 1 );
		me.neighbours[6] = _map.Find( p => p.px == me.px - 1 && p.py == me.py );
		me.neighbours[7] = _map.Find( p => p.px == me.px - 1 && p.py == me.py + 1 );

		me.n = new string[8];
		for ( int i = 0; i < me.n.Length; i++ )
		{
			if ( me.neighbours[i] != null )
				me.n[i] = me.neighbours[i].GetID();
			else
				me.n[i] = null;
		}
	}

	/// <summary>
	/// Puts an empty-tile object at pos with y set to 0, binds it to the entry, makes it current
	/// with its image hidden and hover shown, and destroys the old object at once. The entry's data
	/// is not changed.
	/// </summary>
	public void SwapToEmpty( Vector3 pos, MapEntry entity, GameObject toDestroy )
    {
		pos.y = 0;

		Transform b = (Transform)Instantiate( prefabEmpty, pos, Quaternion.identity );
		b.gameObject.SetActive( true );
		b.parent = _rootLand;
		b.localPosition = pos;
		b.name = entity.GetID();
		MapMarker m = b.GetComponent<MapMarker>();
		if ( m != null )
		{
			// copy entry info
			m.entry = entity;
			entity.marker = m;
			currentMarker = m;

			m.imageRenderer.enabled = false;

			m.OnHover( true );
		}

		Destroy( toDestroy );
	}

	/// <summary>
	/// Replaces a marker with a land tile bound to the same entry and filled with campaign data.
	/// The old object is destroyed after 0.1 s and loses its entry. Returns the new marker, or null
	/// if the land prefab has no MapMarker.
	/// </summary>
	public MapMarker SwapToLand( Vector3 pos, MapMarker marker, Campaign c )
    {
		pos.y = 0;

		GameObject toDestroy = marker.gameObject;

		Transform t = (Transform)Instantiate( prefabLand, pos, Quaternion.identity );
		t.gameObject.SetActive( true );
		t.parent = _rootLand;
		t.localPosition = pos;
		t.name = marker.entry.GetID();

		Destroy( toDestroy, 0.1f );

		MapMarker m = t.GetComponent<MapMarker>();
		if ( m != null )
		{
			m.entry = marker.entry;
			m.entry.marker = m;
			m.populateCampaignData( c );

			m.OnHover( true );

			currentMarker = m;
			marker.entry = null;

			return m;
		}
		else Debug.LogError( "** FAILED TO GET MAP MARKER COMPONENT ON MAP TILE " + t.name );

		return null;
	}

	/// <summary>
	/// The request is asynchronous, and mapLoaded stays false until BuildeMap finishes.
	/// </summary>
	public void Load()
	{
        mapLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User( UserManager.master, "Progress.bytes", "px", new Action<string>( Load_Complete ) );
    }

    public void Load_Complete(string data)
    {
        // Null or empty data, or a list with no entries, falls back to a new single-tile map.
        if (!string.IsNullOrEmpty(data))
        {
            JsonReaderSettings settings = new JsonReaderSettings();
            settings.AddTypeConverter(new Pathfinding.Serialization.IntKeyDictionaryConverter());

            IList<MapEntry> loaded = (IList<MapEntry>)new JsonReader(data, settings).Deserialize(typeof(List<MapEntry>));
            if (loaded.Count > 0)
            {
                _map = new List<MapEntry>(loaded);


                foreach (MapEntry mapee in _map)
                {
                    // Tiles with no adventure cannot be campaigns; both flags are cleared, and a
                    // missing id becomes empty, as the map's other readers expect.
                    if (string.IsNullOrEmpty(mapee.a) || mapee.a.Length == 0)
                    {
                        mapee.a = string.Empty;
                        mapee.camp = false;
                        mapee.c = false;
                    }
                }

                ExpandMap();

                StartCoroutine(BuildeMap());
            }
            else
            {
                GenerateMap_Simple();
            }
        }
        else
        {
            Debug.LogError("Map Data broken!");
            GenerateMap_Simple();

        }
    }

    /// <summary>
    /// Serializes the whole _map as JSON, compresses it and writes it under the file name that Load
    /// reads. Runtime links are JsonIgnore fields, so only grid data and neighbour ids are stored.
    /// </summary>
    public void Save()
    {
        StringBuilder sb = new StringBuilder();
        new JsonWriter( sb ).Write( _map );

		byte[] zippedData = ZipHelper.CompressString( sb.ToString() );
		FileIO.SaveBytesDualLoaction_User( UserManager.master, "Progress.bytes", zippedData );

		Debug.Log( string.Format("<color=\"#0088FF\">MAP Saved {0} entries</color>", _map.Count) );
	}

	/// <summary>
	/// Turns hover off on the old marker and on for the new one; either may be null.
	/// </summary>
	public void SetCurrentMarker( MapMarker newMarker )
    {
		if ( currentMarker != null )
			currentMarker.OnHover( false );

		currentMarker = newMarker;

		if ( currentMarker != null )
			currentMarker.OnHover( true );
	}

}

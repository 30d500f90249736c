/*
 * Fills a 30×30 grid in stages that must run in order. PlaceRooms stamps walled rooms into cells
 * and roomCells, then the rooms are sorted by centre so Corridor can chain each room to the next.
 * EdgeCorridors walls in the corridors, and PlaceContents marks the spawn, exit, boss, enemies and
 * chests. BuildData then turns every non-Abyss cell into a TileData, numbered in grid order, and
 * takes the enemy types and the chest prop from those EnemyManager and PropManager have loaded.
 * The grids and room list are fields shared by all stages and rebuilt by each GenerateDungeon
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a random dungeon as a new Adventure: rooms walled in and joined by corridors through
/// doors, the player spawn in the first room, the exit and a boss in the last, enemies and chests
/// in the rooms between. Floors are one unit high, walls and corridor edges taller.
/// </summary>
[System.Serializable]
public class DungeonGenerator
{
	/// <summary>
	/// Grid side in cells; BuildData shifts tiles by size / 2 (15) so the grid is centred on the
	/// origin.
	/// </summary>
	const int size = 30;
	const int roomAttempts = 60;
	const int maxRooms = 8;
	const float floorHeight = 1f;
	const float wallHeight = 2.5f;

	CellType[,] cells;
	CellRoomType[,] roomCells;
	CellPropType[,] propCells;
	List<Area> rooms;

	struct Area
	{
		public int x, z, w, h;
		/// <summary>
		/// Integer halves: a room at x 5 of width 4 has its centre cell at 7, and with widths of at
		/// least 3 the centre is never the corner cell (x, z).
		/// </summary>
		public int cx { get { return x + w / 2; } }
		public int cz { get { return z + h / 2; } }
	}

	public Adventure GenerateDungeon()
	{
		propCells = new CellPropType[size, size];
		rooms = new List<Area>();

		// A dungeon needs two rooms at least: one to start in, one to leave from.
		while (rooms.Count < 2)
		{
			// Each retry starts from empty grids, since a failed pass may already have stamped one
			// room.
			cells = new CellType[size, size];
			roomCells = new CellRoomType[size, size];
			rooms.Clear();
			PlaceRooms();
		}
		// Sorted by centre x, then z, so the first room is the leftmost (spawn) and the last the
		// rightmost (exit and boss).
		rooms.Sort((a, b) => a.cx != b.cx ? a.cx.CompareTo(b.cx) : a.cz.CompareTo(b.cz));
		for (int i = 1; i < rooms.Count; i++)
		{
			Corridor(rooms[i - 1], rooms[i]);
		}
		EdgeCorridors();
		PlaceContents();

		Adventure a = new Adventure();
		a.id = Pathfinding.Util.Guid.NewGuid().ToString();
		a.name = "PROCEDURAL DUNGEON";
		a.description = string.Format("A DUNGEON OF {0} ROOMS", rooms.Count);
		a.isDungeon = true;
		a.gameversion = GM.version;
		if (UserManager.master != null)
		{
			a.creatorid = UserManager.master.identifier;
		}
		a.data = BuildData();
		a.data.id = a.id;
		return a;
	}

	void PlaceRooms()
	{
		for (int i = 0; i < roomAttempts && rooms.Count < maxRooms; i++)
		{
			// Widths and heights run from 3 to 6, as the upper bound is exclusive; x then lies in
			// 2 to size - w - 3, so the wall at x + w is at most cell 27.
			Area r = new Area { w = Random.Range(3, 7), h = Random.Range(3, 7) };
			// One cell for the wall, one more so walls never touch the map border.
			r.x = Random.Range(2, size - r.w - 2);
			r.z = Random.Range(2, size - r.h - 2);
			// The room needs all Abyss from two cells outside it, so its wall ring keeps at least
			// one empty cell from any earlier room's wall.
			bool free = true;
			for (int x = r.x - 2; x < r.x + r.w + 2 && free; x++)
			{
				for (int z = r.z - 2; z < r.z + r.h + 2 && free; z++)
				{
					free = cells[x, z] == CellType.Abyss;
				}
			}
			if (!free)
			{
				continue;
			}
			// Stamps the room and its one-cell wall ring; border cells inside the room are marked
			// Edge, the rest Floor.
			for (int x = r.x - 1; x <= r.x + r.w; x++)
			{
				for (int z = r.z - 1; z <= r.z + r.h; z++)
				{
					bool inside = x >= r.x && x < r.x + r.w && z >= r.z && z < r.z + r.h;
					bool edge = x == r.x || z == r.z || x == r.x + r.w - 1 || z == r.z + r.h - 1;
					cells[x, z] = inside ? CellType.Room : CellType.Wall;
					roomCells[x, z] = !inside ? CellRoomType.Wall : edge ? CellRoomType.Edge : CellRoomType.Floor;
				}
			}
			rooms.Add(r);
		}
	}

	/// <summary>
	/// An L-shaped corridor between the two room centres; where it crosses a wall it makes a door.
	/// </summary>
	void Corridor(Area from, Area to)
	{
		int x = from.cx, z = from.cz;
		// With xFirst the path runs along x, then z; otherwise z first, giving an L either way.
		bool xFirst = Random.value < 0.5f;
		while (x != to.cx || z != to.cz)
		{
			if ((xFirst && x != to.cx) || z == to.cz)
			{
				x += x < to.cx ? 1 : -1;
			}
			else
			{
				z += z < to.cz ? 1 : -1;
			}
			// Room cells are left as they are, so a corridor crossing a third room joins it
			// through doors in its walls.
			if (cells[x, z] == CellType.Wall)
			{
				cells[x, z] = CellType.Door;
				roomCells[x, z] = CellRoomType.Door;
			}
			else if (cells[x, z] == CellType.Abyss || cells[x, z] == CellType.PathEdge)
			{
				cells[x, z] = CellType.Path;
			}
		}
	}

	/// <summary>
	/// Every empty cell beside a corridor or door becomes a corridor edge, so corridors are walled.
	/// </summary>
	void EdgeCorridors()
	{
		// Starts at 1 and stops one short of the border so neighbour lookups stay inside the grid.
		for (int x = 1; x < size - 1; x++)
		{
			for (int z = 1; z < size - 1; z++)
			{
				if (cells[x, z] != CellType.Path && cells[x, z] != CellType.Door)
				{
					continue;
				}
				for (int i = 0; i < 8; i++)
				{
					int nx = x + (int)TileHelper.offsets[i].x, nz = z + (int)TileHelper.offsets[i].z;
					if (cells[nx, nz] == CellType.Abyss)
					{
						cells[nx, nz] = CellType.PathEdge;
					}
				}
			}
		}
	}

	void PlaceContents()
	{
		Area first = rooms[0], last = rooms[rooms.Count - 1];
		roomCells[first.cx, first.cz] = CellRoomType.Spawn;
		cells[last.cx, last.cz] = CellType.Exit;
		// The boss takes the room's lowest corner, which never coincides with the exit at its
		// centre.
		propCells[last.x, last.z] = CellPropType.Boss;
		// Middle rooms only: with just two rooms the boss is the only enemy and there is no chest.
		for (int i = 1; i < rooms.Count - 1; i++)
		{
			Area r = rooms[i];
			// One to three tries; a try that lands on a taken cell is dropped, so a room may get
			// fewer enemies.
			int enemies = Random.Range(1, 4);
			for (int e = 0; e < enemies; e++)
			{
				int x = Random.Range(r.x, r.x + r.w), z = Random.Range(r.z, r.z + r.h);
				if (propCells[x, z] == CellPropType.None && roomCells[x, z] != CellRoomType.Spawn)
				{
					propCells[x, z] = CellPropType.Enemy;
				}
			}
			// Chests stand against the room's edge.
			if (Random.value < 0.6f)
			{
				// The far corner is always an Edge cell; a chest goes there with chance 0.6.
				int x = r.x + r.w - 1, z = r.z + r.h - 1;
				if (propCells[x, z] == CellPropType.None && roomCells[x, z] == CellRoomType.Edge)
				{
					propCells[x, z] = CellPropType.Chest;
				}
			}
		}
	}

	AdventureData BuildData()
	{
		AdventureData data = new AdventureData();
		// Holds each tile's index in order, -1 for Abyss, so neighbour IDs can be read straight
		// from the grid.
		int[,] ids = new int[size, size];
		List<Vector2> order = new List<Vector2>();
		for (int x = 0; x < size; x++)
		{
			for (int z = 0; z < size; z++)
			{
				ids[x, z] = -1;
				if (cells[x, z] != CellType.Abyss)
				{
					ids[x, z] = order.Count;
					order.Add(new Vector2(x, z));
				}
			}
		}

		List<EnemyMarker> enemies = new List<EnemyMarker>();
		foreach (List<EnemyMarker> list in EnemyManager.inst._allEnemies.Values)
		{
			enemies.AddRange(list);
		}
		// The boss is the loaded marker with the highest requiredPoints, the first one on a tie.
		EnemyMarker boss = null;
		foreach (EnemyMarker e in enemies)
		{
			if (boss == null || e.requiredPoints > boss.requiredPoints)
			{
				boss = e;
			}
		}
		Prop chest = null;
		foreach (List<Prop> list in PropManager.inst._allPropObjects.Values)
		{
			foreach (Prop p in list)
			{
				if (chest == null && p != null && p.attachedChest != null)
				{
					chest = p;
				}
			}
		}

		foreach (Vector2 v in order)
		{
			int x = (int)v.x, z = (int)v.y;
			bool wall = IsWall(x, z);
			TileData td = new TileData();
			td.id = ids[x, z];
			td.t = (int)TileType.Level;
			td.h = wall ? wallHeight : floorHeight;
			td.cB = new Vector3(x - size / 2, 0f, z - size / 2);
			td.cT = td.cB + new Vector3(0f, td.h, 0f);
			int low = 0;
			for (int i = 0; i < 8; i++)
			{
				int nx = x + (int)TileHelper.offsets[i].x, nz = z + (int)TileHelper.offsets[i].z;
				td.nIDs[i] = nx >= 0 && nz >= 0 && nx < size && nz < size ? ids[nx, nz] : -1;
				// A neighbour counts when it is not lower by more than half a unit: a floor (1)
				// beside a wall (2.5) gives +1.5 and counts; a wall beside a floor gives -1.5 and
				// does not.
				if (td.nIDs[i] > -1 && (IsWall(nx, nz) ? wallHeight : floorHeight) - td.h >= -0.5f)
				{
					low++;
				}
			}
			// True only when all eight neighbours exist and count.
			td.bj = low == 8;
			data.tiledata.Add(td);

			if (roomCells[x, z] == CellRoomType.Spawn)
			{
				data.propdata.Add(Hidden("PlayerSpawn", td));
			}
			else if (cells[x, z] == CellType.Exit)
			{
				data.propdata.Add(Hidden("PlayerExit", td));
			}
			else if (propCells[x, z] == CellPropType.Chest && chest != null)
			{
				PropData pd = new PropData();
				pd.a = chest.name;
				pd.t = (int)chest.type;
				pd.tID = td.id;
				pd.p = td.cT;
				data.propdata.Add(pd);
			}
			else if (propCells[x, z] != CellPropType.None && enemies.Count > 0)
			{
				// With no chest prop loaded, a Chest cell also reaches this branch and gets a
				// random enemy.
				EnemyMarker e = propCells[x, z] == CellPropType.Boss ? boss : enemies[Random.Range(0, enemies.Count)];
				EnemyMarkerData em = new EnemyMarkerData();
				em.id = data.enemyMarkerData.Count;
				em.t = (int)e.enemyType;
				em.n = e.name;
				em.tID = td.id;
				em.p = td.cT;
				data.enemyMarkerData.Add(em);
			}
		}
		return data;
	}

	bool IsWall(int x, int z)
	{
		// Corridor edges take the wall height, so corridors are walled; doors stay at floor
		// height.
		return cells[x, z] == CellType.Wall || cells[x, z] == CellType.PathEdge;
	}

	static PropData Hidden(string name, TileData td)
	{
		PropData pd = new PropData();
		pd.a = name;
		pd.t = (int)PropType.HIDDEN;
		pd.tID = td.id;
		pd.p = td.cT;
		return pd;
	}
}

// Stand-in for the Unity engine (UnityEngine.LayerMask): the layer table of the project.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's layers. Tile 9, EnemyUnit 11 and UIGM 27 agree
		// with the masks written as numbers in the code (512, 1 << 11, 1 << 27); 14 holds the characters (1 << 14).
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Destruct", "Tile", "Items", "EnemyUnit", "DragonDamage", "PlayerWeapon", "", "PlayerProximity",
			"MapOnly", "Player1Only", "Player2Only", "", "", "", "", "",
			"", "", "", "UIGM", "", "", "", ""
		};

		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int i) { return new LayerMask { value = i }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return System.Array.IndexOf(names, layerName);
		}
	}
}

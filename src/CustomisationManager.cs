using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// The cosmetic items (skins, heads, hair): the built-in ones set on the component, plus the
/// master user's own workshop items, which are saved as a meta list ("WorkshopItems.bytes") and
/// one file per item ("WS_{id}.bytes"), with the mesh and textures read from the files they
/// were made from.
/// </summary>
public class CustomisationManager : MonoBehaviour
{
	public static CustomisationManager inst;

	public Shader[] defaultShaders;
	public Shader skinToneShader;
	public Texture2D[] headMasks;
	public List<CustomisationItem> items = new List<CustomisationItem>();

	public List<SerialisedWorkshopMeta> userWorkshopItemsMeta = new List<SerialisedWorkshopMeta>();
	public bool ready;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
	}

	public CustomisationItem GetItem(string id)
	{
		return items.Find(p => p.id == id);
	}

	public List<CustomisationItem> GetItemsByType(CustomisationItemType t, Classes c, Gender g)
	{
		return items.FindAll(p => p.type == t && p.forclass == c && p.forgender == g);
	}

	/// <summary>
	/// The item as sent to the other players: its settings, compressed JSON.
	/// </summary>
	public byte[] GetSerialisedItem(CustomisationItem item)
	{
		SerialisedWorkshopItem sw = new SerialisedWorkshopItem();
		sw.SerialiseFrom(item);
		sw.authorname = item.authorname;
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(sw);
		return ZipHelper.CompressString(sb.ToString());
	}

	/// <summary>
	/// As GetSerialisedItem, with the character's own offset and scale as the item's defaults.
	/// </summary>
	public byte[] GetSerialisedItemXtra(CustomisationItem item, SerialisedItemDetails details)
	{
		float y = item.posYoffset;
		float scale = item.scaleMultiplier;
		item.posYoffset = details.offset;
		item.scaleMultiplier = details.scale;
		byte[] bytes = GetSerialisedItem(item);
		item.posYoffset = y;
		item.scaleMultiplier = scale;
		return bytes;
	}

	/// <summary>
	/// Rebuilds an item another player sent; its art comes from the same item here, else from its files.
	/// </summary>
	public CustomisationItem DesipherItemBytes(byte[] bytes)
	{
		string json = ZipHelper.UncompressString(bytes);
		if (!json.Contains("itemName"))
			return null;
		SerialisedWorkshopItem sw = (SerialisedWorkshopItem)new JsonReader(json).Deserialize(typeof(SerialisedWorkshopItem));
		CustomisationItem item = new CustomisationItem();
		sw.DeserialiseTo(item);
		CustomisationItem local = GetItem(item.id);
		if (local != null)
		{
			item.isDefault = local.isDefault;
			item.isWorkshop = local.isWorkshop;
			item.texture = local.texture;
			item.textureA = local.textureA;
			item.skinMask = local.skinMask;
			item.icon = local.icon;
			item.mesh = local.mesh;
		}
		else
		{
			LoadItemFiles(item);
		}
		return item;
	}

	void LoadItemFiles(CustomisationItem item)
	{
		if (File.Exists(item.meshFN))
			item.mesh = new DAE_Solbetia().LoadDAE(File.ReadAllText(item.meshFN));
		if (File.Exists(item.textFN))
		{
			item.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			item.texture.LoadImage(File.ReadAllBytes(item.textFN));
		}
		if (item.texture != null && File.Exists(item.textAFN))
		{
			item.textureA = new Texture2D(1, 1);
			item.textureA.LoadImage(File.ReadAllBytes(item.textAFN));
			if (item.textureA.width == item.texture.width && item.textureA.height == item.texture.height)
			{
				// The alpha image's red channel becomes the texture's alpha, as the item editor does.
				Color32[] cols = item.texture.GetPixels32();
				Color32[] alpha = item.textureA.GetPixels32();
				for (int i = 0; i < cols.Length; i++)
					cols[i].a = alpha[i].r;
				item.texture.SetPixels32(cols);
				item.texture.Apply(false);
			}
		}
	}

	/// <summary>
	/// Adds the user's workshop items to the items (replacing older copies of the same id).
	/// </summary>
	public void LoadItems_WS()
	{
		if (userWorkshopItemsMeta.Count == 0)
			LoadUserWorkshopItems();
		for (int i = 0; i < userWorkshopItemsMeta.Count; i++)
		{
			CustomisationItem item = new CustomisationItem();
			LoadUserWorkshopItem_Individual(userWorkshopItemsMeta[i]).DeserialiseTo(item);
			LoadItemFiles(item);
			if (item.mesh == null && item.texture == null)
				continue;
			items.RemoveAll(p => p.id == item.id);
			items.Add(item);
		}
	}

	public void LoadUserWorkshopItems()
	{
		ready = false;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "WorkshopItems.bytes", "itemName", data => {
			if (data != null)
				userWorkshopItemsMeta = (List<SerialisedWorkshopMeta>)new JsonReader(data).Deserialize(typeof(List<SerialisedWorkshopMeta>));
		});
		ready = true;
	}

	/// <summary>
	/// Gives new entries their id, then saves the list.
	/// </summary>
	public void SaveUserWorkshopItemsMeta()
	{
		foreach (SerialisedWorkshopMeta m in userWorkshopItemsMeta)
		{
			if (string.IsNullOrEmpty(m.id))
				m.id = Pathfinding.Util.Guid.NewGuid().ToString();
		}
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(userWorkshopItemsMeta);
		FileIO.SaveBytesDualLoaction_User(UserManager.master, "WorkshopItems.bytes", ZipHelper.CompressString(sb.ToString()));
	}

	/// <summary>
	/// The item's saved data; a new entry gets a fresh item with the entry's id and name.
	/// </summary>
	public SerialisedWorkshopItem LoadUserWorkshopItem_Individual(SerialisedWorkshopMeta meta)
	{
		SerialisedWorkshopItem item = null;
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, string.Format("WS_{0}.bytes", meta.id), "itemName", data => {
			if (data != null)
				item = (SerialisedWorkshopItem)new JsonReader(data).Deserialize(typeof(SerialisedWorkshopItem));
		});
		if (item == null)
			item = new SerialisedWorkshopItem { id = meta.id, itemName = meta.itemName };
		return item;
	}

	/// <summary>
	/// Saves the item and brings its list entry up to date (name, version, state, game version).
	/// </summary>
	public void SaveUserWorkshopItem_Individual(SerialisedWorkshopItem item)
	{
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(item);
		FileIO.SaveBytesDualLoaction_User(UserManager.master, string.Format("WS_{0}.bytes", item.id), ZipHelper.CompressString(sb.ToString()));
		SerialisedWorkshopMeta meta = userWorkshopItemsMeta.Find(p => p.id == item.id);
		if (meta != null)
		{
			meta.itemName = item.itemName;
			meta.v = item.v;
			meta.s = item.s;
			meta.gv = GM.version;
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// A backpack or stash: the items it holds, up to capacity.
/// </summary>
public class Container
{
	public int capacity;
	public List<Item> items = new List<Item>();

	Container()
	{
	}

	public Container(int capacity)
	{
		this.capacity = capacity;
	}

	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public int contains
	{
		get { return items.Count; }
	}

	/// <summary>
	/// Adds the item if there is room; false when the container is full.
	/// </summary>
	public bool AddItemToContainer(Item item)
	{
		if (item == null || items.Count >= capacity)
		{
			return false;
		}
		items.Add(item);
		return true;
	}

	public void RemoveItem(Item item)
	{
		items.Remove(item);
	}

	public int GetItemsForSlot(EquipmentSlot slot)
	{
		return GetAllItemsForSlot(slot).Count;
	}

	public List<Item> GetAllItemsForSlot(EquipmentSlot slot)
	{
		return items.FindAll(p => p != null && p.equipmentSlot == slot);
	}
}

/*
 * Runs an inventory panel that registers itself as the static instance in Awake. HideInventory
 * slides the panel to closePos over 0.2 seconds, clears the owner's menu flag and releases the
 * gamepad's UI container. SetPreview fills the first card with the item already equipped in the
 * same slot, or an empty card, and fills the second card with the previewed item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIInventoryPanel : MonoBehaviour 
{
	public static UIInventoryPanel inst = null;

	public UIInventoryIcon inventoryPrefab;
	public UIGrid grid;

	public UIContainer uiContainer;

	public CharController owner;

	public UIInventoryCard[] displayCards;

	public UIControllerKeys emptyKeys;
	public GameObject emptyObject;

	public int currentIcon;
	public UILabel containerSizeLabel;

	private List<GameObject> spawnedObjects = new List<GameObject>();
	private List<UIInventoryIcon> spawnedIcons = new List<UIInventoryIcon>();

	public Vector3 closePos = Vector3.zero;

	void Awake()
	{
		inst = this;
	}
	
	public void Populate(Container container, CharController by)
	{
	}
	
	public void OnB()
	{
		HideInventory();
	}

	public void HideInventory()
	{
		this.transform.localPositionTo(0.2f, closePos, false);
		
		owner.inMenu = false;

		GamepadManager.inst.SetUIContainer(owner.rpgCharacter.controllerID, null,true, false, true);
	}

	public void SetPreview(Item item)
	{
	
		Item c = owner.rpgCharacter.GetEquippedItem(item.equipmentSlot);
		if (c != null)
		{
			displayCards[0].Populate(c, null, null);
		}
		else
		{
			displayCards[0].PopulateEmpty();
		}

		displayCards[1].Populate(item, null, null);
	}

	/// <summary>
	/// Spawned icons are activated and the grid is repositioned only after two frames have ended.
	/// </summary>
	IEnumerator DelayReposition()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		foreach (GameObject go in spawnedObjects)
		{
			go.SetActive(true);
		}
		grid.Reposition();
	}
}

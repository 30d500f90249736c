/*
 * Dresses a preview character model from a Character's equipment and customisation choices.
 * EquipMannequin builds a name-to-bone lookup on first use, stores the character, then rebuilds
 * the weapons (when asked), helmet, chest, shoulders, gloves and boots. After that it applies
 * skin, head and hair materials and sets hair visibility. Rigid items are spawned and parented
 * under root transforms, while skinned items have their mesh and material copied onto the
 * mannequin's own renderers, with bones remapped by name. Spawned objects are kept in fields so
 * the next equip can destroy them and UpdateHiddenItems can toggle them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharMannequin : MonoBehaviour {

	public Character cachedChar;

	public Transform[] characterBones;	//this list will be used to find mapped bones when new equipment is swapped on

	public Transform rightWeaponRoot;
	public Transform leftWeaponRoot;

	public Transform headBone;

	public SkinnedMeshRenderer chestRenderer;
	public Transform chestRoot;
	public Transform hipsRoot;
	public Transform midRoot;

	public Transform leftShoulderRoot;
	public Transform rightShoulderRoot;

	public SkinnedMeshRenderer glovesRenderer;
	public SkinnedMeshRenderer bootsRenderer;
	

	public SkinnedMeshRenderer visualBody;
	public SkinnedMeshRenderer sleevesRenderer;
	

	public Renderer currentHeadR;
	public MeshFilter currentHeadM;
	public Renderer currentHairR;
	public MeshFilter currentHairM;
	
	public Animator _animator;

	private ItemVisual visibleRightWeapon;
	private ItemVisual visibleLeftWeapon;
	public ItemVisual visibleHelmet;

	private ItemVisual visibleChestPiece;
	private GameObject visibleHips;
	private GameObject visibleMid;

	private ItemVisual visibleLeftShoulder;
	private GameObject visibleRightShoulder;

	public Transform _transform;

	private bool isSetup = false;
	/// <summary>
	/// Maps bone name to transform. It stays empty until SetupMannequin runs, and AssignSkinMesh
	/// maps bones only through it.
	/// </summary>
	private Dictionary<string,Transform> boneDictionary = new Dictionary<string, Transform>();

     
     public enum HideType {
       HideAll,
       HideBasedOnCharacter
     }

	/// <summary>
	/// Builds a Resources path from the enum names of class and gender. The as cast yields null
	/// when no CharMannequin is found there.
	/// </summary>
	public static CharMannequin GetPrefab(Classes charClass, Gender gender) {
		return Resources.Load(string.Format("Mannequins/Mannequin_{0}_{1}", charClass, gender), typeof(CharMannequin)) as CharMannequin;
	}

	private void SetupMannequin() {
		boneDictionary = new Dictionary<string, Transform>();
		// Null entries are skipped. When names repeat, the earliest array entry wins because later
		// ones fail the ContainsKey check.
		for (int i=0; i<characterBones.Length; i++) {
			if (characterBones[i] != null && !boneDictionary.ContainsKey(characterBones[i].name)) {
				boneDictionary.Add(characterBones[i].name, characterBones[i] );
			}
		}

		_transform = transform;
		isSetup = true;
	}

	public void EquipMannequin(Character character, bool withWeapons=false) {
			// Setup is lazy, so the bone lookup exists before any skinned item is remapped below.
			if (!isSetup) SetupMannequin();
		cachedChar = character;
		if (cachedChar == null) { Debug.LogError("cachedChar is null!"); return; }

			if (withWeapons) {
		EquipRightWeapon();
		// Uses the same active-slot choice as EquipRightWeapon: primaryWeapon picks RightHand,
		// otherwise RightHandAlt.
		Item rightItem = character.GetEquippedItem(character.primaryWeapon ? EquipmentSlot.RightHand : EquipmentSlot.RightHandAlt);
		// The left hand is filled only when the right hand is empty or holds a one-handed item.
		if (rightItem == null || !rightItem.isTwoHanded)
			EquipLeftHand();
		// The pose follows the right-hand item type; with no right item the animator keeps its
		// current controller.
		if (rightItem != null) SetPose(rightItem.itemType);
			}
		// EquipHead must run before UpdateCustomisation, which offsets and rescales visibleHelmet.
		// It must also run before ApplyPostProcessing, which reads visibleHelmet to decide whether
		// hair shows.
		EquipHead();
		EquipChest();
		EquipShoulders();
		EquipGloves();
		EquipBoots();

		UpdateCustomisation();
		ApplyPostProcessing();
	}

	private void EquipRightWeapon() {
		Item itemToEquip = null;
		if (cachedChar.primaryWeapon)
			itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.RightHand);
		else
			itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.RightHandAlt);

		// The paired opposite object is destroyed explicitly because it may have been reparented
		// to the left root below, so it would not go with its parent.
		if (visibleRightWeapon != null && visibleRightWeapon.gameObject != null) {
			if (visibleRightWeapon.oppositeObject != null)
				Destroy(visibleRightWeapon.oppositeObject.gameObject);

			Destroy(visibleRightWeapon.gameObject);
			
		}

		if (itemToEquip != null) {
			
			rightWeaponRoot.gameObject.SetActive(true);
			ItemVisual itemVisual = itemToEquip.CreateWorldItemVisual(rightWeaponRoot.position);
			Transform vT = itemVisual.transform;
			vT.parent = rightWeaponRoot;
			// Per-visual overrides replace the zero local offset and rotation when the visual
			// defines them.
			vT.localPosition = itemVisual.overridePosition ? itemVisual.positionOverride : Vector3.zero;
			vT.localEulerAngles = itemVisual.overrideRotation ? itemVisual.rotationOverride : Vector3.zero;
			vT.gameObject.SetLayer(LayerMask.NameToLayer("UIGM"));
			// Shows the player-side variant and hides the enemy-side one. enemyNull must be set
			// whenever playerNull is.
			if (itemVisual.playerNull != null) {
				itemVisual.playerNull.SetActive(true);
				itemVisual.enemyNull.SetActive(false);
			}
				visibleRightWeapon = itemVisual;

			// Daggers and short swords come as a pair: the opposite object goes to the left root
			// at zero offset, and the pickup object is hidden.
			if (itemVisual.itemType == ItemType.Daggers || itemVisual.itemType == ItemType.ShortSwords) {
				visibleRightWeapon.pickupNull.SetActive(false);
				Transform vT2 = visibleRightWeapon.oppositeObject.transform;
				vT2.parent = leftWeaponRoot;
				vT2.localPosition = Vector3.zero;
				vT2.localEulerAngles = Vector3.zero;
			}
			

			if (visibleRightWeapon != null) visibleRightWeapon.gameObject.SetActive(true);
		}

		else {
			Debug.LogError("Error loading weapon");
		}
	}

	private void EquipLeftHand() {

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.LeftHand);

		if (visibleLeftWeapon != null) Destroy(visibleLeftWeapon.gameObject);

		if (itemToEquip != null) {

			leftWeaponRoot.gameObject.SetActive(true);
			ItemVisual itemVisual = itemToEquip.CreateWorldItemVisual(leftWeaponRoot.position);
			Transform vT = itemVisual.transform;
			vT.parent = leftWeaponRoot;
			vT.localPosition = Vector3.zero;
			vT.localEulerAngles = Vector3.zero;
			vT.gameObject.SetLayer(LayerMask.NameToLayer("UIGM"));
			if (itemVisual.playerNull != null) {
				itemVisual.playerNull.SetActive(true);
				itemVisual.enemyNull.SetActive(false);
			}

			visibleLeftWeapon = itemVisual;

			if (visibleLeftWeapon != null) visibleLeftWeapon.gameObject.SetActive(true);
		}
	}

	private void EquipHead() {

		// Returns before touching anything when hidden[3] is set, so the previous helmet visual is
		// left as it was.
		if (cachedChar.hidden[3]) {
			return;
		}

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.Helmet);

		// Cleared at once, so an unequipped helmet's hair shows in this same call.
		if (visibleHelmet != null) { Destroy(visibleHelmet.gameObject); visibleHelmet = null; }

		if (itemToEquip != null) {

			ItemVisual itemVisual = itemToEquip.CreateWorldItemVisual(headBone.position);
			Transform vT = itemVisual.transform;
			// Parented to the head mesh rather than headBone, so it follows the head offset and
			// scale that UpdateCustomisation applies.
			vT.parent = currentHeadM.transform;
			vT.localPosition = Vector3.zero;
			vT.localEulerAngles = Vector3.zero;
			vT.localScale = Vector3.one;
			vT.gameObject.SetLayer(LayerMask.NameToLayer("UIGM"));
			if (itemVisual.playerNull != null) {
				itemVisual.playerNull.SetActive(true);
				itemVisual.enemyNull.SetActive(false);
			}
			visibleHelmet = itemVisual;
		}
	}

	private void EquipChest() {

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.Chest);
		
					
		if (itemToEquip != null) {
			
			if (visibleChestPiece != null) Destroy(visibleChestPiece.gameObject);

			if (visibleHips != null) Destroy(visibleHips);
			if (visibleMid != null) Destroy(visibleMid);

			// Disabled first so the rigid-object path leaves the mannequin's own chest mesh
			// hidden; the skinned path re-enables it.
			chestRenderer.enabled = false;

			ItemVisual itemVisual = itemToEquip.CreateWorldItemVisual(chestRoot.position);

			SkinnedMeshRenderer sourceRenderer = itemVisual.GetSkinnedMesh(cachedChar.charClass, cachedChar.charGender);	//we've got either a skinned mesh OR a full item we need to deal with!

			// A null skinned mesh for this class and gender means the visual is a rigid object to
			// hang under chestRoot.
			if (sourceRenderer == null) {
				Transform vT = itemVisual.transform;
				vT.parent = chestRoot;
				vT.localPosition = Vector3.zero;
				vT.localEulerAngles = Vector3.zero;
				vT.localScale = Vector3.one * 2.54f;
				vT.gameObject.SetLayer( LayerMask.NameToLayer("UIGM"));
				if (itemVisual.playerNull != null) {
					itemVisual.playerNull.SetActive(true);
					itemVisual.enemyNull.SetActive(false);
				}
				visibleChestPiece = itemVisual;

				// Optional hips and mid pieces ride on the same visual and are moved to their own
				// roots so they follow those bones. They are tracked separately so the next equip
				// can destroy them.
				if (itemVisual.hipsObject != null) {
					itemVisual.hipsObject.transform.parent = hipsRoot;
					itemVisual.hipsObject.transform.localPosition = Vector3.zero;
					itemVisual.hipsObject.transform.localEulerAngles = Vector3.zero;
					itemVisual.hipsObject.transform.localScale = Vector3.one * 2.54f;
					itemVisual.hipsObject.SetActive(true);
		itemVisual.hipsObject.SetLayer(LayerMask.NameToLayer("UIGM"));
					visibleHips = itemVisual.hipsObject;
				}

				if (itemVisual.midObject != null) {
					itemVisual.midObject.transform.parent = midRoot;
					itemVisual.midObject.transform.localPosition = Vector3.zero;
					itemVisual.midObject.transform.localEulerAngles = Vector3.zero;
					itemVisual.midObject.transform.localScale = Vector3.one * 2.54f;
					itemVisual.midObject.SetActive(true);
		itemVisual.midObject.SetLayer(LayerMask.NameToLayer("UIGM"));
					visibleMid = itemVisual.midObject;
				}

			}

			else {
				AssignSkinMesh(chestRenderer, sourceRenderer, itemVisual.replacementMaterial);
				chestRenderer.enabled = true;
				
				// Only the mesh, bones and material were needed, so the spawned carrier object is
				// destroyed.
				Destroy(itemVisual.gameObject);
			}
		}
	}

	private void EquipShoulders() {

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.Shoulders);
		
		// The right shoulder is tracked separately because it was reparented away from the left
		// visual and would survive its destruction.
		if (visibleLeftShoulder != null) Destroy(visibleLeftShoulder.gameObject);
		if (visibleRightShoulder != null) Destroy(visibleRightShoulder);

		if (itemToEquip != null) {

			// A shoulder item is one visual on the left root; its oppositeObject, if any, becomes
			// the right shoulder.
			ItemVisual itemVisual = itemToEquip.CreateWorldItemVisual(leftShoulderRoot.position);
			Transform vT = itemVisual.transform;
			vT.parent = leftShoulderRoot;
			vT.localPosition = Vector3.zero;
			vT.localEulerAngles = Vector3.zero;
			vT.localScale = Vector3.one * 2.54f;		//for the weird skinned meshes
								vT.gameObject.SetLayer(LayerMask.NameToLayer("UIGM"));
			visibleLeftShoulder = itemVisual;

			if (itemVisual.oppositeObject != null) {
				GameObject vT2 = itemVisual.oppositeObject;
				vT2.transform.parent = rightShoulderRoot;
				vT2.transform.localPosition = Vector3.zero;
				vT2.transform.localEulerAngles = Vector3.zero;
				vT2.transform.localScale = Vector3.one * 2.54f;	
				vT2.SetActive(true);
				vT2.SetLayer(LayerMask.NameToLayer("UIGM"));
				visibleRightShoulder = vT2.gameObject;
			}

		}
	}
 

	private void EquipGloves() {

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.Gloves);
		
		// Sleeves show only when the gloves slot is empty.
		if (sleevesRenderer != null) sleevesRenderer.enabled = itemToEquip == null;
		if (itemToEquip != null) {
			ItemVisual itemVisual = Item.GetItemVisual(itemToEquip.itemVisual);

			if (itemVisual != null) {
			// AssignSkinMesh reads the source bones without a null check, so GetSkinnedMesh must
			// return a renderer for this class and gender.
			AssignSkinMesh(glovesRenderer, itemVisual.GetSkinnedMesh(cachedChar.charClass, cachedChar.charGender), itemVisual.replacementMaterial);
			}
		}
	}

	private void EquipBoots() {

		Item itemToEquip = cachedChar.GetEquippedItem(EquipmentSlot.Boots);
		
		if (itemToEquip != null) {
			ItemVisual itemVisual = Item.GetItemVisual(itemToEquip.itemVisual);
			
			if (itemVisual != null) {
				AssignSkinMesh(bootsRenderer, itemVisual.GetSkinnedMesh(cachedChar.charClass, cachedChar.charGender), itemVisual.replacementMaterial);
			}
		}
	}

	private void ApplyPostProcessing() {
		// Hair is shown exactly when there is no helmet visual.
		currentHairR.enabled = visibleHelmet == null;
	}

	public void SetPose(ItemType weapon)
	{
		if (MenuManager.inst != null) {
			_animator.runtimeAnimatorController = MenuManager.inst.GetControllerForItemType(weapon);
		}

		// Plays the idle state on layer 0, starting at half its normalized length.
		_animator.Play("Base Layer.Idle_NoEvents", 0, 0.5f);
	}

	public void UpdateCustomisation() {
		cachedChar.GetDefaultVisualItems();
		CustomisationItem item = CustomisationManager.inst.GetItem(cachedChar._skinid);
		if (item != null) {
			// Tone-adjustable skins use the shared skin-tone shader, with the character's tone in
			// _SkinColor. Other skins use the shader indexed by defaultShader.
			if (item.canAdjustTone) {
				visualBody.material.shader = CustomisationManager.inst.skinToneShader;
				visualBody.material.mainTexture = item.texture;
				visualBody.material.color = item.defaultColor;
				if (visualBody.material.HasProperty("_SkinColor")) visualBody.material.SetColor("_SkinColor", cachedChar.skinTone);
				if (visualBody.material.HasProperty("_AlphaMask")) visualBody.material.SetTexture("_AlphaMask", item.skinMask);
				if (sleevesRenderer != null) {
					sleevesRenderer.material.shader = CustomisationManager.inst.skinToneShader;
					sleevesRenderer.material.mainTexture = item.texture;
					sleevesRenderer.material.color = item.defaultColor;
					if (sleevesRenderer.material.HasProperty("_SkinColor")) sleevesRenderer.material.SetColor("_SkinColor", cachedChar.skinTone);
				}
				// Also pushes the tone into the customisation colour picker, so
				// UICustomiseCharacter.inst must exist on this path.
				UICustomiseCharacter.inst.colorPicker.SetColor(cachedChar.skinTone);
			}
			else {
				visualBody.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
				visualBody.material.mainTexture = item.texture;
				visualBody.material.color = item.defaultColor;
				// SelfIllum reuses the main texture as the illumination map.
				if (item.defaultShader == CustomShader.SelfIllum) visualBody.material.SetTexture("_Illum", item.texture);
				if (sleevesRenderer != null) {
					sleevesRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
					sleevesRenderer.material.mainTexture = item.texture;
					sleevesRenderer.material.color = item.defaultColor;
					if (item.defaultShader == CustomShader.SelfIllum) sleevesRenderer.material.SetTexture("_Illum", item.texture);
				}
			}
		}
		item = CustomisationManager.inst.GetItem(cachedChar._headid);
		if (item != null) {
			
			// Saved per-item adjustments take priority; without them, cItem is filled from the
			// item's own defaults.
			SerialisedItemDetails cItem = cachedChar.LoadCustomDetails(item.id);
			if (cItem == null) {
				cItem = new SerialisedItemDetails();
				cItem.SerialiseFrom(item);
			}
			if (item.canAdjustTone) {
				currentHeadR.material.shader = CustomisationManager.inst.skinToneShader;
				currentHeadR.material.mainTexture = item.texture;
				currentHeadR.material.color = item.defaultColor;
				if (currentHeadR.material.HasProperty("_SkinColor")) currentHeadR.material.SetColor("_SkinColor", cachedChar.skinTone);
				// Only positive mask indexes pick from headMasks; an index of 0 leaves the current
				// _AlphaMask as it is.
				if (item.hMask > 0 && currentHeadR.material.HasProperty("_AlphaMask")) currentHeadR.material.SetTexture("_AlphaMask", CustomisationManager.inst.headMasks[item.hMask]);
			}
			else {
				currentHeadR.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
				currentHeadR.material.mainTexture = item.texture;
				currentHeadR.material.color = item.defaultColor;
				// Heads without tone clear _AlphaMask so a mask left by an earlier tone head does
				// not linger.
				if (currentHeadR.material.HasProperty("_AlphaMask")) currentHeadR.material.SetTexture("_AlphaMask", null);
				if (item.defaultShader == CustomShader.SelfIllum) currentHeadR.material.SetTexture("_Illum", item.texture);
			}
			currentHeadM.mesh = item.mesh;
			// The offset is scaled by 0.15 on y and scale is added to a 2.54 base. For example,
			// offset 2 and scale 0.1 give y 0.3 and a uniform scale of 2.64.
			currentHeadM.transform.localPosition = new Vector3(0f,cItem.offset * 0.15f,0f);
			currentHeadM.transform.localScale = new Vector3(cItem.scale + 2.54f, cItem.scale + 2.54f, cItem.scale + 2.54f);
			
			if (visibleHelmet != null) {
				// Helmet adjustments replace the zero offset and unit scale set in EquipHead. For
				// example, offsetH 1 and scaleH 0.2 give y 0.15 and a scale of 1.2.
				visibleHelmet.transform.localPosition = new Vector3(0f,cItem.offsetH * 0.15f,0f);
				visibleHelmet.transform.localScale = new Vector3(1f + cItem.scaleH, 1f + cItem.scaleH, 1f + cItem.scaleH);
			}
		}
		item = CustomisationManager.inst.GetItem(cachedChar._hairid);
		if (item != null) {
			SerialisedItemDetails cItem = cachedChar.LoadCustomDetails(item.id);
			if (cItem == null) {
				cItem = new SerialisedItemDetails();
				cItem.SerialiseFrom(item);
			}
			currentHairR.material.shader = CustomisationManager.inst.defaultShaders[(int)item.defaultShader];
			currentHairR.material.mainTexture = item.texture;
			currentHairR.material.color = item.defaultColor;
			if (item.defaultShader == CustomShader.SelfIllum) currentHairR.material.SetTexture("_Illum", item.texture);
			currentHairM.mesh = item.mesh;
			currentHairM.transform.localPosition = new Vector3(0f,cItem.offset * 0.15f,0f);
			currentHairM.transform.localScale = new Vector3(cItem.scale + 2.54f, cItem.scale + 2.54f, cItem.scale + 2.54f);
		}

		item = null;
	}

	private void AssignSkinMesh(SkinnedMeshRenderer targetRenderer, SkinnedMeshRenderer sourceRenderer, Material newMaterial) {
		// The new bone array keeps the source's order, because the mesh's bone weights index into
		// it by position.
		Transform[] newBones = new Transform[sourceRenderer.bones.Length];

		for (int i=0; i<sourceRenderer.bones.Length; i++) {
			string boneName = sourceRenderer.bones[i].gameObject.name;
			// Pelvis is looked up as Hips so assets using the older bone name still bind.
			if (boneName == "Pelvis") {
				boneName = "Hips";
				Debug.LogWarning("Object is using old bones: " + sourceRenderer.transform.root.gameObject.name); //warn that old bones are being used!
			}
			if (boneDictionary.ContainsKey(boneName)) {
				newBones[i] = boneDictionary[boneName];
			}
			else {
				// An unmapped name leaves that slot null in newBones, and the mesh is still
				// assigned.
				Debug.LogError("COULD NOT MAP BONE " + boneName);	//not the end of the world, but worth logging
			}
		}
		
		targetRenderer.sharedMesh = sourceRenderer.sharedMesh;
		// The renderer keeps its current material when newMaterial is null.
		if (newMaterial != null) targetRenderer.material = newMaterial;
		targetRenderer.bones = newBones;
	}

	/// <summary>
	/// HideAll forces each present piece hidden, while HideBasedOnCharacter uses each slot's
	/// IsHidden.
	/// </summary>
	public void UpdateHiddenItems(HideType hideType) {
		if (visibleHelmet == null) currentHairR.enabled = true;
		else {
			bool hideMe = cachedChar.IsHidden(EquipmentSlot.Helmet);
			if (hideType == HideType.HideAll) hideMe = true;
			
			visibleHelmet.gameObject.SetActive(!hideMe);
			// Hair is enabled when the helmet is hidden, and disabled when it shows.
			currentHairR.enabled = hideMe;
		}
		if (visibleLeftShoulder != null) {
			bool hideMe = cachedChar.IsHidden(EquipmentSlot.Shoulders);
			if (hideType == HideType.HideAll) hideMe = true;
			
			visibleLeftShoulder.gameObject.SetActive(!hideMe);
			if (visibleRightShoulder != null) 
				visibleRightShoulder.gameObject.SetActive(!hideMe);

		}
		if (cachedChar.HasEquippedItem(EquipmentSlot.Chest)) {
			bool hideMe = cachedChar.IsHidden(EquipmentSlot.Chest);
			if (hideType == HideType.HideAll) hideMe = true;
			
			// A chest sharedMesh means the skinned path was used; otherwise the rigid chest, hips
			// and mid pieces are toggled.
			if (chestRenderer.sharedMesh != null) {
				chestRenderer.enabled = !hideMe;
			} else {
				if (visibleChestPiece != null) visibleChestPiece.gameObject.SetActive(!hideMe);
				if (visibleHips != null) visibleHips.SetActive(!hideMe);
				if (visibleMid != null) visibleMid.SetActive(!hideMe);
			}
		}
		if (cachedChar.HasEquippedItem(EquipmentSlot.Gloves)) {
			bool hideMe = cachedChar.IsHidden(EquipmentSlot.Gloves);
			if (hideType == HideType.HideAll) hideMe = true;
			
			glovesRenderer.enabled = !hideMe;
			// Sleeves are the inverse of gloves: they show when gloves are hidden or absent.
			if (sleevesRenderer != null) sleevesRenderer.enabled = hideMe;
		}
		else if (sleevesRenderer != null) sleevesRenderer.enabled = true;
		
		if (cachedChar.HasEquippedItem(EquipmentSlot.Boots)) {
			bool hideMe = cachedChar.IsHidden(EquipmentSlot.Boots);
			if (hideType == HideType.HideAll) hideMe = true;
			
			bootsRenderer.enabled = !hideMe;
		}
	}
}

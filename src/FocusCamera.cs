/*
 * Zooms each player's camera toward this object while that player stands near it, and swaps the
 * listed renderers to a glow material while anyone is close. OnTriggerEnter stores the player in a
 * slot indexed by camera ID and wakes Update. Update measures each stored player, sets that
 * camera's zoom, and drops players who have moved away. It goes back to sleep once nobody is in
 * range. For the dragon menu type it also sets DayNightManager's inDragon flag.
 */
using UnityEngine;

public class FocusCamera : MonoBehaviour
{
	private SphereCollider _trigger;

	private Transform _transform;

	private Collider _cachedCollider;

	[InspectorNoteAttribute("Special Item Stuff", "")]
	public bool noteSpecialStuff = false;

	public bool isGlowing;

	public Material materialNormal;

	public Material materialGlow;

	public InteractiveObject.InteractiveObjectType objectType = InteractiveObject.InteractiveObjectType.Other;

	public Renderer[] renderers;

	/// <summary>
	/// One slot per camera ID, so only IDs 0 and 1 are tracked.
	/// </summary>
	private CharController[] _cachedPlayers = new CharController[2];

	private float distance = -1f;

	private float percetange = -1f;

	private bool isAwake;

	private void Awake()
	{
		_trigger = GetComponent<SphereCollider>();
		// Caps the trigger radius at 2 units.
		_trigger.radius = Mathf.Min(2f, _trigger.radius);
		_transform = base.transform;
	}

	private void Update()
	{
		if (!isAwake)
		{
			return;
		}
		// In an online game, only the master client handles the four menu object types.
		if (NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient && (objectType == InteractiveObject.InteractiveObjectType.MenuAdventure || objectType == InteractiveObject.InteractiveObjectType.MenuEditor || objectType == InteractiveObject.InteractiveObjectType.MenuDragon || objectType == InteractiveObject.InteractiveObjectType.MenuDungeon))
		{
			return;
		}
		if (_cachedPlayers.Length > 0)
		{
			int playersInRange = 0;
			for (int i = 0; i < _cachedPlayers.Length; i++)
			{
				if ((Object)_cachedPlayers[i] != (Object)null)
				{
					distance = Vector3.Distance(_transform.position, _cachedPlayers[i]._transform.position);
					// Allows 0.65 units beyond the trigger radius. Example with radius 2: distance
					// 1 gives 0.5, distance 0.4 gives 0.2, clamped to 0.3, and distance 2.5 gives
					// 1.25, clamped to 1.
					if (distance < _trigger.radius + 0.65f)
					{
						percetange = Mathf.Clamp(distance / _trigger.radius, 0.3f, 1f);
						// The enter sound plays only on the transition into the dragon state, not
						// every frame.
						CameraManager.inst.SetFocusZoom(percetange, i);
						if (objectType == InteractiveObject.InteractiveObjectType.MenuDragon)
						{
							if (!DayNightManager.inst.inDragon)
							{
								SoundManager.inst.PlayDragonSFXat(DragonSFX.EnterPortal, _transform.position);
							}
							DayNightManager.inst.inDragon = true;
						}
						playersInRange++;
					}
					else
					{
						// Out of range: the zoom goes back to 1 and the slot is cleared, so the
						// player must enter the trigger again to be tracked.
						CameraManager.inst.SetFocusZoom(1f, i);
						_cachedPlayers[i] = null;
						if (objectType == InteractiveObject.InteractiveObjectType.MenuDragon)
						{
							DayNightManager.inst.inDragon = false;
						}
					}
				}
			}
			if (renderers != null && renderers.Length > 0)
			{
				if (playersInRange > 0)
				{
					if (!isGlowing)
					{
						for (int j = 0; j < renderers.Length; j++)
						{
							renderers[j].material = materialGlow;
						}
						isGlowing = true;
					}
				}
				else if (isGlowing)
				{
					for (int k = 0; k < renderers.Length; k++)
					{
						renderers[k].material = materialNormal;
					}
					isGlowing = false;
				}
			}
			isAwake = playersInRange > 0;
		}
	}

	private void OnTriggerEnter(Collider trigger)
	{
		if (!((Object)_trigger == (Object)null) && trigger.CompareTag("Player"))
		{
			CharController player = trigger.GetComponent<CharController>();
			// The camera ID must be a valid slot index, 0 or 1.
			if ((Object)player != (Object)null && player.rpgCharacter.cameraID >= 0 && player.rpgCharacter.cameraID < _cachedPlayers.Length)
			{
				_cachedPlayers[player.rpgCharacter.cameraID] = player;
				isAwake = true;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Edge-of-screen marker for a player outside a view. The id picks its slot in the static inst
/// array: a split-screen player's camera id, or a remote player's place in GM.theCharacters.
/// </summary>
public class UIPlayerArrow : MonoBehaviour
{
	public static UIPlayerArrow[] inst = new UIPlayerArrow[4];

	public int id;
	public UISprite arrow;
	public Transform pointer;
	public UISprite icon;

	// Head icon of each character class, indexed by CharClass.
	public string[] classSprites;

	void Awake()
	{
		UIPlayerArrow.inst[this.id] = this;
	}

	/// <summary>
	/// Split screen: marks the player of view cameraID in the other view.
	/// </summary>
	public void DoUpdate_Local(int cameraID, Vector3 worldPos)
	{
		int view = (cameraID == 0 && CameraManager.inst.theCameras.Count > 1) ? 1 : 0;
		this.Place(CameraManager.inst.theCameras[view], worldPos);
	}

	/// <summary>
	/// Online: marks a remote player in the local view, with its class icon greyed while dead.
	/// </summary>
	public void DoUpdate(Vector3 worldPos, int charClass, bool isDead)
	{
		if (charClass >= 0 && charClass < this.classSprites.Length)
		{
			this.icon.spriteName = this.classSprites[charClass];
		}
		this.icon.color = isDead ? Color.grey : Color.white;
		this.Place(CameraManager.inst.theCameras[Mathf.Max(GM.theCharacter.cameraID, 0)], worldPos);
	}

	public void Shutdown()
	{
		NGUITools.SetActive(this.arrow.cachedGameObject, false);
	}

	/// <summary>
	/// On screen the marker hides; off screen it sits on the view's edge, turned towards the
	/// player. A point behind the camera is mirrored so the marker points the right way.
	/// </summary>
	void Place(Camera cam, Vector3 worldPos)
	{
		Vector3 v = cam.WorldToViewportPoint(worldPos);
		bool off = v.z < 0f || v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f;
		NGUITools.SetActive(this.arrow.cachedGameObject, off);
		if (!off || UICamera.mainCamera == null)
		{
			return;
		}
		Vector2 d = new Vector2(v.x - 0.5f, v.y - 0.5f);
		if (v.z < 0f)
		{
			d = -d;
		}
		// Scales the direction so its larger component reaches 0.45, just inside the edge.
		d *= 0.45f / Mathf.Max(Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)), 0.0001f);
		Rect r = cam.pixelRect;
		Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(r.x + (0.5f + d.x) * r.width, r.y + (0.5f + d.y) * r.height, 0f));
		pos.z = 0f;
		this.arrow.cachedTransform.position = pos;
		this.pointer.localEulerAngles = new Vector3(0f, 0f, (float)System.Math.Atan2(d.y, d.x) * 57.29578f);
	}
}

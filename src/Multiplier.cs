/*
 * Shows a floating number or label that faces one player's camera, rises over two seconds while
 * fading to clear, then hides its text and returns itself to the pool. SetLabel, SetValue and
 * InitialiseMove each choose the camera, layer and end position, then pass that position to DoIt.
 */
using UnityEngine;
using System.Collections;

public class Multiplier : MonoBehaviour 
{
	public TextMesh textMesh;
 	public bool amMultiplier;
 	public Transform _transform; 

	public void SetLabel(string text, int cam = 0)
	{
 		// An out-of-range camera index falls back to camera 0.
 		if(cam < 0 || cam >= CameraManager.inst.actualCamera.Count)
		{
 			cam = 0;
		}
		
		textMesh.characterSize = 0.075f;
		Vector3 finalPosition = _transform.position;  
		float finalYPos;
		finalPosition.y += 0.5f;
		// Camera 0 uses the layer taken from EnemyManager; any other camera uses Player2Only, so
		// only that player's camera draws the label.
		gameObject.layer = (cam == 0 ? EnemyManager.inst.player1Mask : LayerMask.NameToLayer("Player2Only"));		
 		_transform.LookAt(CameraManager.inst.actualCamera[cam]);
		textMesh.color = Color.yellow;
		textMesh.text = text;
		finalYPos = 2.0f;
		finalPosition.y +=  finalYPos;
		StartCoroutine(DoIt(finalPosition));
	}
	
	public void InitialiseMove(int cam, float distanceMultiplier = 1.0f)
	{
		Vector3 finalPosition = _transform.position;  
		if(cam < 0 || cam >= CameraManager.inst.actualCamera.Count)
		{
 			cam = 0;
		}
 		_transform.LookAt(CameraManager.inst.actualCamera[cam]);
		finalPosition.y +=  (2.0f * distanceMultiplier); 
 		
 		// Unlike the other two entry points, this sets the layer on the text object itself and
 		// reactivates it.
 		if(cam == 0)
		{
 			textMesh.gameObject.layer = LayerMask.NameToLayer("Player1Only");
		}
		else
		{
 			textMesh.gameObject.layer = LayerMask.NameToLayer("Player2Only");
		}
		
 		textMesh.gameObject.SetActive(true);
		StartCoroutine(DoIt(finalPosition));
	}

	public void SetValue(int val, int cam = 0)
	{
		if(cam < 0 || cam >= CameraManager.inst.actualCamera.Count)
		{
			cam = 0;
		}

		Vector3 finalPosition = _transform.position;  
		float finalYPos;
		finalPosition.y += 0.5f;
		_transform.LookAt(CameraManager.inst.actualCamera[cam]);
		gameObject.layer = (cam == 0 ? EnemyManager.inst.player1Mask : LayerMask.NameToLayer("Player2Only"));
		if(amMultiplier)
		{
			textMesh.color = Color.yellow;
			textMesh.text = string.Format("{0}x", val);
			
			finalYPos = 2.0f; 
			finalPosition.y += finalYPos;
		}
		else
		{
			textMesh.color = Color.white;
			textMesh.text = string.Format("{0}", val);
			
			// Plain values rise higher as they grow: a val of 5 gives 2 + 2 = 4, plus the earlier
			// 0.5, for 4.5 units up.
			finalYPos = 2.0f + (val * 0.4f); 
			finalPosition.y += finalYPos;
		}
		StartCoroutine(DoIt(finalPosition));
	}
	
	IEnumerator DoIt(Vector3 pos)
	{
		Go.to(_transform, 2.0f, new GoTweenConfig().position(pos, false).setEaseType(GoEaseType.SineIn));
		Go.to(textMesh, 2.0f, new GoTweenConfig().colorProp("color", Color.clear, false));
  		yield return new WaitForSeconds(2.0f);
 		textMesh.gameObject.SetActive(false);
		PoolManager.inst.PutNumber(this);
	}
}

/*
 * Places camera-shake points on tiles, keeps them in a static registry and switches their model
 * and name label with the mode changes. ShakeCamera picks a strength and duration from
 * currentMagnitude and applies it to each character's camera. A radius of -1 shakes every camera
 * fully; a set radius scales the shake down with distance. While selected, the radius is drawn as
 * a circle on the ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogicCameraShake : MonoBehaviour
{
    public static LogicCameraShake currentCameraShake = null;
    public static List<LogicCameraShake> cameraShakes = new List<LogicCameraShake>();
    
    public Tile _tile;
    public Transform _transform;
    
    public GameObject visualRoot;
    public EventReceiver_LogicCameraShake receiver;
    
    public string customName = string.Empty;
    /// <summary>
    /// -1 means no radius: every character is shaken at full strength.
    /// </summary>
    public float currentRadius = -1;
    public Color radiusColour = Color.red;
    public CameraShakeMagnitude currentMagnitude = CameraShakeMagnitude.Medium;
	
    public Transform card = null;
    private float nextUpdate = 0.0f;
    
    private UIEditorNameDisplay editorNameDisplay;

    public Vectrosity.VectorLine shakeRadius;
    
    public List<float> availableRadius;
    public List<CameraShakeMagnitude> availableMagnitudes;
    
    public static LogicCameraShake currentShake = null;

    /// <summary>
    /// Prefab clone at the tile's top centre, two-way link with the tile and registry entry; a
    /// missing tile or level manager logs an error and returns null.
    /// </summary>
    public static LogicCameraShake AddCameraShake(Tile t)
    {
        if(t == null || LevelManager.inst == null)
        {
            Debug.LogError("ERROR PLACING CAMERA SHAKE");
            return null;
        }
        
        LogicCameraShake newCameraShake = Instantiate(LevelManager.inst._logicCameraShake, t._centerTop, Quaternion.identity) as LogicCameraShake;
        if(newCameraShake != null)
        {
			newCameraShake._tile = t;
			t._logicCameraShake = newCameraShake;
			cameraShakes.Add(newCameraShake);
			
		}
		
		return newCameraShake;
	}		
		
	/// <summary>
	/// Unlinks, unregisters and destroys; null does nothing.
	/// </summary>
	public static void RemoveCameraShake(LogicCameraShake cs)
	{
        if(cs != null)
        {
            if(cs._tile != null)
            {
                cs._tile._logicCameraShake = null;
            }
            
            if(cameraShakes.Contains(cs))
            {
                cameraShakes.Remove(cs);
            }
            
            Destroy(cs.gameObject);
        }
	}
    
    public static void NotifyBlocksCraftModeStart()
    {
        for(int i = 0; i < cameraShakes.Count; i++)
        {
            if(cameraShakes[i] != null)
            {
                cameraShakes[i].OnEnterCraft();
            }
        }
    }
    
    public static void NotifyBlocksGameModeStart()
    {
        for(int i = 0; i < cameraShakes.Count; i++)
        {
            if(cameraShakes[i] != null)
            {
                cameraShakes[i].OnEnterGameplay();
            }
        }
    }
    
    /// <summary>
    /// The registry is cleared at once although Destroy runs later in the frame.
    /// </summary>
    public static void DestroyAllCameraShakes()
    {
        for(int i = 0; i < cameraShakes.Count; i++)
        {
            if(cameraShakes[i] != null)
            {
                Destroy(cameraShakes[i].gameObject);
            }
        }
        
        cameraShakes.Clear();
    }
    
    // Use this for initialization
    void Start()
    {
		if(GM.inst.state == GameState.Editor)
		{
			ShowNameDisplay();
		}
    }

    // Update is called once per frame
    void Update()
    {
        if(GM.inst.state != GameState.Editor) return;
		
		if(card != null)
		{
			// Yaw-only billboard: temp keeps x and z at zero.
			card.LookAt(CameraManager.inst.actualCamera[0].position);
			temp.y = card.localEulerAngles.y;
			card.localEulerAngles = temp;
		}
    }
    
    public void OnEnterCraft()
    {
        if(visualRoot != null)
        {
            visualRoot.SetActive(true);
        }
        
        ShowNameDisplay();
    }
    
    public void OnEnterGameplay()
    {
        if(visualRoot != null)
        {
            visualRoot.SetActive(false);
        }
        
        HideNameDisplay();
    }
    
    Vector3 temp = Vector3.zero;
    
    void ShowNameDisplay()
	{
		if(editorNameDisplay == null)
		{
			editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
			editorNameDisplay.nameLabel.text = customName;
		}
		
		if(editorNameDisplay != null)
		{
			if(string.IsNullOrEmpty(customName))
			{
				editorNameDisplay.Toggle(false);
			}
			else
			{
				editorNameDisplay.Toggle(true);
			}
		}
	}
	
	void HideNameDisplay()
	{
		if(editorNameDisplay != null)
		{
			editorNameDisplay.Toggle(false);
		}
	}
    
    /// <summary>
    /// Deselecting stops the circle and drops the reference, so the next selection builds a new
    /// line.
    /// </summary>
    public void SetSelected(bool state)
    {
        if(state)
        {
            RefreshRadiusLine();
        }
        else
        {
            if(shakeRadius != null)
            {
                shakeRadius.StopDrawing3DAuto();
            }
            
            shakeRadius = null;
        }
    }
    
    /// <summary>
    /// Unlike the other logic objects, a missing label is created here through ShowNameDisplay.
    /// </summary>
    public void SetCustomName(string n)
    {
		customName = n;
		if(editorNameDisplay != null)
		{
			editorNameDisplay.nameLabel.text = customName;
			editorNameDisplay.Toggle(true);
		}
		else
		{
            ShowNameDisplay();
        }
    }
    
    /// <summary>
    /// The label lives outside this object, so it is destroyed here along with it.
    /// </summary>
    void OnDestroy()
    {
        if(editorNameDisplay != null)
		{
			Destroy(editorNameDisplay._gameObject);
		}
    }
    
    public void ShakeCamera()
    {
        // Defaults are the Medium values; only Small and Large override them.
        float mag = 0.2f;
        float time = 0.6f;
        switch(currentMagnitude)
        {
            case CameraShakeMagnitude.Small:
            {
                mag = 0.1f;
                time = 0.3f;
                break;
            }
            case CameraShakeMagnitude.Large:
            {
                mag = 0.3f;
                time = 1f;
                break;
            }
        }
        
        // With a radius the shake falls off linearly: at distance 2 inside radius 8 the factor is
        // 0.75, so Medium gives magnitude 0.15 over 0.45 seconds. Characters at or beyond the
        // radius are not shaken.
        for(int i = 0; i < LevelManager.inst._characters.Count; i++)
        {
            if(currentRadius == -1f)
            {
                CameraManager.inst.ShakeCamera(LevelManager.inst._characters[i].rpgCharacter.cameraID, 0f, mag, time);
            }
            else
            {
                float dist = Vector3.Distance(_transform.position, LevelManager.inst._characters[i]._transform.position);
                if(dist < currentRadius)
                {
                    CameraManager.inst.ShakeCamera(LevelManager.inst._characters[i].rpgCharacter.cameraID, 0f, mag * (1f - (dist/currentRadius)), time * (1f - (dist/currentRadius)));
                }
            }
        }
    }
    
    /// <summary>
    /// The previous circle is always stopped; with radius -1 none is drawn, so clearing the radius
    /// also clears the circle.
    /// </summary>
    public void RefreshRadiusLine()
	{
	    if(shakeRadius != null)
	    {
	        shakeRadius.StopDrawing3DAuto();
	    }
	    
		if(currentRadius != -1)
		{
            // 25 segments around the circle on a discrete line need two points each, so 50
            // points.
            Vector3[] points = new Vector3[50];
            shakeRadius = new Vectrosity.VectorLine("Radius",
                                                   points,
                                                   radiusColour,
                                                   null,
                                                   2f,
                                                   Vectrosity.LineType.Discrete);

            // Circle around this object's position, lying flat with its normal up, with radius
            // currentRadius and 25 segments.
            shakeRadius.MakeCircle(transform.position, Vector3.up, currentRadius, 25, 0);
            shakeRadius.Draw3DAuto();
        }
	}
}

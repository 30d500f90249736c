/*
 * Holds a reference to the report dialog in ui; its Update has an empty body.
 */
using UnityEngine;

public class UIReportSetButtonState : MonoBehaviour 
{	
	public UIReportAdventure ui;
	
	void Update()
	{

	}
}

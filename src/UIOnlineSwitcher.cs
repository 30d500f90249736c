/*
 * Holds the references for the online/local session switcher; HostLocally saves the typed address
 * as the user's last LAN address, and only when the input field reports it valid.
 */
using UnityEngine;

public class UIOnlineSwitcher : MonoBehaviour 
{
	public UIContainer _container;
	public UIControllerKeys buttonOnline;
	public UIControllerKeys buttonLocal;
	public UIControllerKeys shareSession;
	public GameObject buttonOnlineCheckmark;
	public GameObject buttonLocalCheckmark;
	
	public GameObject rootOnline;
	public GameObject rootLocal;
	
	public UIControllerKeys[] firstButtonOnline;
	public UIControllerKeys[] firstButtonLocal;
	
	public UIInputData ipAddress;
	
	public void HostLocally()
	{
		if(ipAddress.isValid)
			UserManager.master.s.lastLAN = ipAddress.uiInput.value;
	}
}

/*
 * An empty component, plus a record of a name and three transform vectors.
 */
using UnityEngine;

public class Thumbnail_Prop_Maker : MonoBehaviour
{



}

public class ThumbnailSettings
{
	public  string propname;
	public Vector3 pos;
	public Vector3 rot;
	public Vector3 scl;
}

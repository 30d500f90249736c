/*
 * Represents one row of a file-import list: Setup places and labels it and stores its path and
 * type, a click passes the path to the add-custom-item loader for that type, and B closes the list
 * and returns focus to that type's first key.
 */
using UnityEngine;

public class UIFileImport : MonoBehaviour
{
    public Transform _transform;
    public UILabel filename;
    public string filepath = string.Empty;
    public UIControllerKeys key;
    /// <summary>
    /// 0 is a texture, 1 a mesh, 2 a texture alpha, judging by which loader OnClick calls; -1 until
    /// Setup, matching no branch.
    /// </summary>
    private int fileType = -1;

    public void Setup(int id, string fname, string path, int type)
    {
        // Rows stack downward 35 units apart, so id 2 sits at y = -70.
        _transform.localPosition = new Vector3(0, id * -35);
        filename.text = fname;
        filepath = path;
        fileType = type;
        name = string.Format("file {0}", id);
    }

    public void OnClick()
    {
        if (fileType == 0)
        {
            UIAddCustomItem.inst.OnLoadTexture(filepath);
        }
        else if (fileType == 1)
        {
            UIAddCustomItem.inst.OnLoadMesh(filepath);
        }
        else if (fileType == 2)
        {
            UIAddCustomItem.inst.OnLoadTextureAlpha(filepath);
        }
    }

    public void OnB()
    {
        UIAddCustomItem.inst.CloseFileImport();
        IC.inst.ConsumeClick(GM.theCharacter.controllerID);

        if (fileType == 0)
        {
            UIAddCustomItem.inst.container.SetCurrentControl(UIAddCustomItem.inst.rgbKeys[0]);
        }
        else if (fileType == 1)
        {
            UIAddCustomItem.inst.container.SetCurrentControl(UIAddCustomItem.inst.meshKeys[0]);
        }
        else if (fileType == 2)
        {
            UIAddCustomItem.inst.container.SetCurrentControl(UIAddCustomItem.inst.alphaKeys[0]);
        }
    }

    public void Close()
    {

    }
}

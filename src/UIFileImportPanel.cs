/*
 * Lists the files of an upload folder beside the game's data folder as a scrollable,
 * controller-navigable list of UIFileImport rows. Populate reads .png files for types 0 and 2 and
 * .dae files for type 1. It reuses existing rows and clones the first row for any extra files. It
 * then focuses the first row and shows the panel, or shows a message and reopens the workshop root
 * when the folder or its files are missing. Close re-enables the add-item collider that Populate
 * turned off, then hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFileImportPanel : MonoBehaviour
{
    [InspectorNote("FileIO Details")]
    public bool noteFileDetails = false;
    public GameObject fileImportRoot;
    public GameObject fileImportPanelRoot;
    public UIScrollView fileImportPanel;
    public List<UIFileImport> fileItems = new List<UIFileImport>();

    public void Populate(int type)
    {
        var uploadPath = string.Format("{0}/../FightTheDragon_Workshop/Upload/", Application.dataPath);
        string[] files = null;
        if (System.IO.Directory.Exists(uploadPath))
        {
            if (type == 0 || type == 2)
            {
                files = System.IO.Directory.GetFiles(uploadPath, "*.png");
            }
            else if (type == 1)
            {
                files = System.IO.Directory.GetFiles(uploadPath, "*.dae");
            }

            int itemsPopulated = 0;

            if (files.Length > 0)
            {
                // The add-item screen's collider stays off while the list is open, until Close
                // turns it back on.
                UIAddCustomItem.inst.theCollider.enabled = false;
                for (int i = 0; i < files.Length; i++)
                {
                    if (i < fileItems.Count)
                    {
                        fileItems[i].Setup(i, System.IO.Path.GetFileName(files[i]), files[i], type);
                    }
                    else
                    {
                        // Row 0 is the template, so fileItems must hold at least one row. Each
                        // clone is chained below the previous last row; for example, with 3 rows
                        // and 5 files, rows 3 and 4 are cloned and linked 2→3→4.
                        GameObject go = NGUITools.AddChild(fileImportPanelRoot, fileItems[0].gameObject);
                        UIFileImport newItem = go.GetComponent<UIFileImport>();

                        newItem.key.selectOnUp = fileItems[fileItems.Count - 1].key;
                        newItem.key.selectOnDown = null;
                        fileItems[fileItems.Count - 1].key.selectOnDown = newItem.key;

                        fileItems.Add(newItem);
                        newItem.Setup(i, System.IO.Path.GetFileName(files[i]), files[i], type);
                    }
                    itemsPopulated++;
                }

                if (itemsPopulated < fileItems.Count)
                {
                    for (int i = itemsPopulated; i < fileItems.Count; i++)
                    {
                        fileItems[i].Close();
                    }
                }

                fileItems[0].key.parentContainer.SetCurrentControl(fileItems[0].key);
                NGUITools.SetActive(fileImportRoot, true);

                fileImportPanel.UpdateScrollbars();
                fileImportPanel.verticalScrollBar.value = 0;
            }
            else
            {
                GM.inst.ShowMessage("NO FILES IN YOUR UPLOAD FOLDER!", 0, 3.0f);
                UIAddCustomItem.inst.workshopRoot.SetActive(true);
            }
        }
        else
        {
            GM.inst.ShowMessage("MISSING UPLOAD FOLDER", 0, 3.0f);
            UIAddCustomItem.inst.workshopRoot.SetActive(true);
        }
    }

    public void Close()
    {
        UIAddCustomItem.inst.theCollider.enabled = true;
        NGUITools.SetActive(fileImportRoot, false);
    }
}

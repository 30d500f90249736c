/*
 * Shows one adventure or campaign as a tile on an overhead map and handles clicks and hover on it.
 * populateData or populateCampaignData fills the tile from a record, requests its icon image
 * through CoroutineHandler and picks the tile material, and SetBlocked then overrides that
 * material for reported records. OnClick and OnHover first return early while search, gallery, a
 * context menu or a camera tween is active, then hand the tile to MenuManager or MapManager.
 * OnHoverNow raises or lowers the tile with a tween, swaps the hover material and drives the
 * shared map info panel. Markers share state through MapManager.inst.currentMarker,
 * MapManager.inst.hideInfoUI and MenuManager.inst.mapSpinners.
 */
using UnityEngine;

public class MapMarker : MonoBehaviour {

    public Transform _transform;
    public GameObject _loadingIcon;
    [HideInInspector] public bool playable = true;
    [HideInInspector] public MapEntry entry;
    /// <summary>
    /// Read by OnClick: it gates the Ctrl context menu and is passed to the gallery on right click.
    /// </summary>
    [HideInInspector] public bool isEmpty;
    [HideInInspector] public Renderer imageRenderer;
    [HideInInspector] public Renderer tileRenderer;
    [HideInInspector] public Collider _collider;
    [HideInInspector] public Material materialOpen;
    [HideInInspector] public Material materialHover;
    [HideInInspector] public Material materialBlocked;
    [HideInInspector] public Material materialComplete;
    [HideInInspector] public Material materialCompleteHover;
    [HideInInspector] public Material materialCampaign;
    [HideInInspector] public Material materialCampaignHover;
    [HideInInspector] public Material materialCampaignComplete;
    [HideInInspector] public Material materialCampaignCompleteHover;

    [HideInInspector] public Transform iconNew;
    [HideInInspector] public GameObject iconOwn;
    [HideInInspector] public GameObject iconFav;
    [HideInInspector] public Transform iconReward;
    [HideInInspector] public GameObject mapCube;
    Renderer mapRenderer;
    /// <summary>
    /// Set by either populate method; OnHoverNow fills the info panel only once this is true.
    /// </summary>
    [HideInInspector] public bool hasData;
    [HideInInspector] public Adventure _adventure;
    [HideInInspector] public Campaign _campaign;
    /// <summary>
    /// While true, OnHoverNow leaves the tile material alone, so the blocked material stays visible
    /// through hover.
    /// </summary>
    [HideInInspector] public bool blocked = false;

    /// <summary>
    /// If mapCube is still unassigned when Awake runs, the cube is neither hidden nor offset here.
    /// </summary>
    void Awake() {
        _transform = transform;
        if(mapCube != null) {
            mapCube.SetActive(false);
            mapRenderer = mapCube.GetComponent<Renderer>();
            // Reading .material gives this renderer its own material copy, so each marker keeps
            // its own offset. For localPosition.x = 18 the U offset is (18 - 9) / 9 * 0.25 = 0.25;
            // x = 9 gives 0 and x = 0 gives -0.25.
            mapRenderer.material.SetTextureOffset("_MainTex", new Vector2((_transform.localPosition.x - 9f)/9f * 0.25f, (_transform.localPosition.z - 9f)/9f * 0.25f));
        }
    }

    /// <summary>
    /// Needs tileRenderer, the icon objects and UserManager.master to be assigned. The image
    /// request returns later, so its callback can still change the material after this method
    /// finishes.
    /// </summary>
    public void populateData(Adventure a) {
        _adventure = a;
        playable = a.playableFromChange;

        PopulateImage(_adventure.id);
        iconOwn.SetActive(_adventure.creatorid == UserManager.master.identifier);
        iconFav.SetActive(UserManager.master.s.favouriteAdventures.Contains(_adventure.id));

        // This overwrites the open material that PopulateImage sets when imageRenderer is null.
        if(_adventure.complete > 0) {
            tileRenderer.material = materialComplete;
        } else {
            tileRenderer.material = materialOpen;
        }

        hasData = true;

        if(_adventure.isNew) {
            MenuManager.inst.mapSpinners.Add(iconNew);
            iconNew.gameObject.SetActive(true);
        } else {
            iconNew.gameObject.SetActive(false);
        }

        if(a.rewards) {
            iconReward.gameObject.SetActive(true);
            MenuManager.inst.mapSpinners.Add(iconReward);
        } else {
            iconReward.gameObject.SetActive(false);
        }

        // A reported value of -1 leaves the tile unblocked; 0 or above blocks it. SetBlocked runs
        // last so the blocked material wins over the completion material.
        SetBlocked(_adventure.reported > -1);

    }

    public void populateCampaignData(Campaign c) {
        if(c != null) {
            _campaign = c;
            // Campaign currently doesn't store progress!
            if(_campaign.progress == null) {
                _campaign.LoadProgress();
            }

            // Safe || hack for best advture index
            if(_campaign.progress.adventureBest < 0) {
                // This raises a negative best index to at least 0, or to adventureIndex if that is
                // larger. For example, best -1 with index 3 becomes 3, and best -1 with index -2
                // becomes 0.
                _campaign.progress.adventureBest = Mathf.Max(_campaign.progress.adventureBest, 0, _campaign.progress.adventureIndex);
            }

            // adventureIconIndex must be a valid index into adventures, or this lookup throws.
            string advToUse = _campaign.adventures[_campaign.progress.adventureIconIndex];

            PopulateImage(advToUse);
            iconOwn.SetActive(_campaign.creatorid == UserManager.master.identifier);
            iconFav.SetActive(false);

            if(_campaign.progress.complete) {
                tileRenderer.material = materialCampaignComplete;
            } else {
                tileRenderer.material = materialCampaign;
            }

            hasData = true;

            if(_campaign.isNew) {
                MenuManager.inst.mapSpinners.Add(iconNew);
                iconNew.gameObject.SetActive(true);
            } else {
                iconNew.gameObject.SetActive(false);
            }

            SetBlocked(_campaign.reported > -1);
            // Campaign tiles never show the reward icon.
            iconReward.gameObject.SetActive(false);
        } else {
            // A null campaign only logs, and the marker keeps whatever it showed before.
            Debug.LogError("TRYING TO ASSIGN NULL CAMPAIGN TO MAP MARKER!!!!");
        }
    }

    /// <summary>
    /// Unblocking does not restore a material; the tile keeps the blocked material until a hover or
    /// a repopulation sets one.
    /// </summary>
    public void SetBlocked(bool block) {
        blocked = block;
        if(blocked) {
            tileRenderer.material = materialBlocked;
        }
    }

    public void PopulateImage(string id) {
        if(imageRenderer != null) {
            // PopulateImage_Complete is passed as the callback that receives the downloaded bytes.
            CoroutineHandler.GrabAdventureIcon(id, PopulateImage_Complete);
        } else {
            tileRenderer.material = materialOpen;
        }
    }

    /// <summary>
    /// On failure the tile falls back to the open material, even for complete or campaign tiles.
    /// </summary>
    public void PopulateImage_Complete(byte[] data, bool success) {
        if(success && data != null && imageRenderer != null) {
            // The 1x1 size is only a placeholder, because LoadImage replaces the size with the
            // decoded image's dimensions.
            Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            tex.name = "MAPIMAGE " ;
            tex.LoadImage(data);
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.Apply();
            imageRenderer.enabled = true;
            imageRenderer.material.mainTexture = tex;
            Vector3 scale = Vector3.one;
            // Scale is the pixel size divided by 100 and clamped to 0.4..1. A 64-pixel side gives
            // 0.64, 200 gives 1, and 20 gives 0.4.
            scale.x = Mathf.Clamp(tex.width / 100f, 0.4f, 1f);
            scale.z = Mathf.Clamp(tex.height / 100f, 0.4f, 1f);
            imageRenderer.transform.localScale = scale;
            // The image quad is turned 180 degrees about Y.
            imageRenderer.transform.localEulerAngles = new Vector3(0,180, 0);
        } else {
            if(imageRenderer != null) {
                imageRenderer.enabled = false;
            }
            if(tileRenderer != null) {
                tileRenderer.material = materialOpen;
            }
            Debug.LogError("NO DATA");
        }
    }

    /// <summary>
    /// Applies a texture that is already loaded, using the same size clamp as
    /// PopulateImage_Complete but without the rotation.
    /// </summary>
    public void PopulateImageHome(Texture2D tex) {
        if(imageRenderer != null) {
            imageRenderer.enabled = true;
            imageRenderer.material.mainTexture = tex;
            Vector3 scale = Vector3.one;
            scale.x = Mathf.Clamp(tex.width / 100f, 0.4f, 1f);
            scale.z = Mathf.Clamp(tex.height / 100f, 0.4f, 1f);
            imageRenderer.transform.localScale = scale;
        } else {
            tileRenderer.material = materialOpen;
        }
    }

    public void OnClick() {
        // Do nothing if search is open. 
        if(UIAdvancedSearch.inst.open || UIGalleryAdventure.inst.open) {
            return;
        }
        // Clicks count only in overhead camera mode and never while the camera is tweening.
        if(!CameraManager.inst.overHeadMode) return;
        if(CameraManager.inst.IsTweening) return;
        if(MenuManager.inst.showingContextMenu) {
            // Click outside will hide it.
            return;
        }

        if(GM.theCharacter.inputMode == InputMode.Mouse) {
            // The context menu check uses the currently hovered marker's entry, not this marker's
            // entry. It opens only for a t of 1, a touch ID of -1 (NGUI's left mouse button) and a
            // tile that is not empty.
            if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
                if(MapManager.inst.currentMarker == null || MapManager.inst.currentMarker.entry == null) {
                    return;
                }
                if(MapManager.inst.currentMarker.entry.t == 1 && UICamera.currentTouchID == -1 && !isEmpty) {
                    MenuManager.inst.OnShowContextMenu(this);
                } else {
                    Debug.Log("*** e?" + isEmpty + " t?" + MapManager.inst.currentMarker.entry.t + " id?" + UICamera.currentTouchID);
                    return;
                }
            } else if(blocked && !MenuManager.inst.isMovingAdventure) {
                return;
            } else if(UICamera.currentTouchID == -1) {
                MenuManager.inst.OnSelectedMapTile(this);
            } else if(UICamera.currentTouchID == -2 && !blocked) {
                // Gallery views an adventure before you can play.
                MenuManager.inst.OnGalleryMapTile(this, isEmpty);
            } else {
                // Other buttons return before the info panel is hidden below.
                return;
            }
        } else if(GM.theCharacter.inputMode == InputMode.Kinect) {
            // Kinect input always selects the tile and skips the blocked check.
            MenuManager.inst.OnSelectedMapTile(this);
        }

        // OnShowContextMenu can set this flag, so the info panel stays up only when a context menu
        // was opened.
        if(!MenuManager.inst.showingContextMenu) {
            MapManager.inst.mapInfoGO.SetActive(false);
        }
    }

    public void SpinLoadingIcon() {
        if(_loadingIcon != null) {
            _loadingIcon.SetActive(true);
        }
    }

    public void OnHover(bool state) {
        // Do nothing if search is open. 
        if(UIAdvancedSearch.inst.open || UIGalleryAdventure.inst.open) {
            return;
        }

        if(!CameraManager.inst.overHeadMode) {
            return;
        }

        if(MenuManager.inst.showingContextMenu) {
            // No hover when context menu.
            return;
        }

        // A running move timer or a marker that is the source of a move suppresses hover, so a
        // move does not also trigger hover effects.
        if(MenuManager.inst.moveTimer > 0f) {
            // Do not hover if moving, or move could have happened!
            return;
        }

        if(MenuManager.inst.markerFromMove == this) {
            // Ignore last move marker, maybe move this to highlight.
            return;
        }

        // Just go do the thing!
        OnHoverNow(state);        
    }

    /// <summary>
    /// Actually handle hover, contoller and kinect.
    /// </summary>
    /// <param name="state"></param>
    public void OnHoverNow(bool state) {
        // Both flags stay false when entry.t is negative, so no info panel appears for that case.
        bool showInfo = false;
        bool showAdInfo = false;
        if(state) {
            // Change current marker
            if(GM.theCharacter.inputMode != InputMode.Kinect) {
                if(MapManager.inst.currentMarker != null) {
                    // The previous marker is un-hovered through OnHover. Its early returns can
                    // skip this, which leaves that tile raised.
                    MapManager.inst.currentMarker.OnHover(false);
                }
                MapManager.inst.currentMarker = this;
                MenuManager.inst.UpdateControllerHelp();
            }

            if(mapCube != null) {
                mapCube.SetActive(true);
                // Any running tween on this transform is killed first, so a rise and a fall never
                // fight over the position.
                Go.killAllTweensWithTarget(_transform);
                Go.to(_transform, 0.2f, new GoTweenConfig().localPosition(new Vector3(_transform.localPosition.x, 2.5f, _transform.localPosition.z)).setEaseType(GoEaseType.QuadOut));
                // With a cube present, entry must be non-null. A t above 0 with a non-empty a
                // gives full info, a t above 0 with an empty a gives the generic info, and a t of
                // 0 gives none.
                if(entry.t > 0 && entry.a.Length > 0) {
                    showInfo = true;
                    showAdInfo = false;
                    // Hovering a tile that has info clears hideInfoUI, which re-enables the panel
                    // for later hovers.
                    MapManager.inst.hideInfoUI = false;
                } else if(entry.t > 0) {
                    showInfo = false;
                    showAdInfo = true;
                    MapManager.inst.hideInfoUI = false;
                } else if(entry.t == 0) {
                    showInfo = false;
                    showAdInfo = false;
                }
            } else {
                showInfo = false;
                showAdInfo = true;
                MapManager.inst.hideInfoUI = false;
            }
        } else {
            // With a mouse, the current marker is cleared only when the pointer has not moved onto
            // UI.
            if(GM.theCharacter.inputMode == InputMode.Mouse && !UICamera.isOverUI) {
                MapManager.inst.currentMarker = null;
                MenuManager.inst.UpdateControllerHelp();
            }
            if(mapCube != null) {
                // Markers involved in a move stay raised. The others drop back to y 0, and
                // HideCube runs when the drop finishes.
                if(MenuManager.inst.markerToMove != this && MenuManager.inst.markerFromMove != this) {
                    Go.killAllTweensWithTarget(_transform);
                    Go.to(_transform, 0.2f, new GoTweenConfig().localPosition(new Vector3(_transform.localPosition.x, 0f, _transform.localPosition.z)).setEaseType(GoEaseType.QuadOut).onComplete(HideCube));
                }
            }
        }

        // Change color base on hovered over, some adventures are completed!
        if(!blocked) {
            if(_campaign != null) {
                if(_campaign.progress.complete) {
                    tileRenderer.material = state ? materialCampaignCompleteHover : materialCampaignComplete;
                } else {
                    tileRenderer.material = state ? materialCampaignHover : materialCampaign;
                }
            } else if(_adventure != null && _adventure.complete > 0) {
                tileRenderer.material = state ? materialCompleteHover : materialComplete;
            } else {
                tileRenderer.material = state ? materialHover : materialOpen;
            }
        }

        // Hide it, make it easier to read map.
        if(MapManager.inst.hideInfoUI && MapManager.inst.mapInfoGO.activeSelf) {
            MapManager.inst.mapInfoGO.SetActive(false);
        }
        // Do not trigger info overlay when hide UI is true (in map gallery, for example)
        else if(!MapManager.inst.hideInfoUI) {
            if(showInfo || showAdInfo) {
                if(!MapManager.inst.mapInfoGO.activeSelf) {
                    MapManager.inst.mapInfoGO.SetActive(true);
                }
            } else {
                if(MapManager.inst.mapInfoGO.activeSelf) {
                    MapManager.inst.mapInfoGO.SetActive(false);
                }
            }

            if(MapManager.inst.mapInfoGO.activeSelf) {
                // Full info needs hasData. The campaign takes priority over the adventure when
                // both have been set.
                if(showInfo && hasData) {
                    if(_campaign != null) {
                        MapManager.inst.mapInfo.Populate(_campaign);
                    } else {
                        MapManager.inst.mapInfo.Populate(_adventure);
                    }
                } else if(showAdInfo) {
                    MapManager.inst.mapInfo.Info();
                }
            }
        }
    }

    /// <summary>
    /// Runs as the lower tween's completion callback and hides the cube.
    /// </summary>
    public void HideCube(AbstractGoTween tween) {
        mapCube.SetActive(false);
    }
}

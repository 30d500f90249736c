using UnityEngine;
using System.Collections;

public class UIAddCustomItem : MonoBehaviour
{
    public static UIAddCustomItem inst;

    public GameObject root;
    public GameObject blocker;
    public UIContainer container;

    public GameObject workshopRoot;
    public GameObject[] mouseRoots;

    public MeshFilter theMeshFilter;
    public Renderer theMeshRenderer;
    public Transform theTransform;
    public Collider theCollider;
    public Transform[] meshTransform;
    public MeshFilter[] meshFilter;
    public Renderer[] meshRenderer;

    public Mesh[] classBodyMeshesMale;
    public Mesh[] classBodyMeshesFemale;

    public Mesh defaultHead;
    public Mesh defaultHair;

    public Material defaultTransMaterial;

    [InspectorNote("Item Details")]
    public bool noteItemDetails;

    // types
    public UIControllerKeys[] itemType;
    public GameObject[] itemTypeCheckmarks;
    public GameObject itemTypeBlocker;

    // class
    public UIControllerKeys[] itemClass;
    public GameObject[] itemClassCheckmarks;
    public GameObject itemClassBlocker;

    // gender
    public UIControllerKeys[] itemGender;
    public GameObject[] itemGenderCheckmarks;
    public GameObject itemGenderBlocker;

    // description
    public UIControllerKeys itemDescriptionKey;
    public UIInputData itemDesciption;
    public UIControllerKeys itemNameKey;
    public UIInputData itemName;

    // shader
    public UIControllerKeys[] itemShader;
    public GameObject[] itemShaderCheckmarks;
    public UIColorPicker itemColorPicker;

    [InspectorNote("Import Details")]
    public bool noteImportDetails;

    public UILabel textureName;
    public UIControllerKeys textureCancel;
    public UILabel textureNameAlpha;

    /// <summary>
    /// import [ RGB, MESH]
    /// Cancel [ RGB, MESH ]
    /// </summary>
    public UIControllerKeys[] rgbKeys;
    public UIControllerKeys[] meshKeys;
    public GameObject textureAlphBlocker;
    public UIControllerKeys[] alphaKeys;

    public UILabel info;
    public UILabel meshName;
    public UIControllerKeys meshCancel;
    public GameObject textureBlocker;

    [InspectorNote("Adjustment Details")]
    public bool noteAdjustmentDetails;

    public UISlider scaleValue;
    public UILabel scaleLabel;
    public UISlider offsetValue;
    public UILabel offsetLabel;
    public GameObject adjustmentBlocker;
    public UIControllerKeys[] adjustmentKeys;

    [InspectorNote("Misc")]
    public bool noteMisc;

    public Transform[] rotateTransforms;

    public GameObject meshImportBlocker;
    public UIControllerKeys submitButton;
    public UILabel submitButtonText;

    public UIFileImportPanel fileImportPanel;

    public CustomisationItem newItem;

    Texture2D cachedRGB;
    Texture2D cachedAlpha;

    string cachedRGBFile = string.Empty;
    string errorMessage = string.Empty;

    Vector3 theDefaultMeshPos = new Vector3( 0f, 0.75f, 0f );
    Vector3 defaultMeshPos = new Vector3(0f, 1.104942f, 0f);

    #region thumbCamera
    [InspectorNote("Thumbnail")]
    public bool noteThumbnail;

    public GameObject thumbCam;
    public RenderTexture thumbRT;
    #endregion

    [HideInInspector]
    public float blockBackTime;

    public bool firstCheck = true;

    void Awake()
    {
        inst = this;
    }

    public void Toggle( bool state )
    {
        if ( state )
        {
            GamepadManager.inst.SetUIContainer( GM.theCharacter.controllerID, container, false, false, false);
            ResetItem();

            workshopRoot.SetActive( true );

            for (int i = 0; i < mouseRoots.Length; i++)
            {
                mouseRoots[i].SetActive( GM.theCharacter.inputMode != InputMode.Controller );
            }

            root.SetActive( true );
        }
        else
        {
            StartCoroutine( DelayContainer() );

            workshopRoot.SetActive( false );
        }
    }

    System.Collections.IEnumerator DelayContainer()
    {
        yield return new WaitForSeconds( 0.15f );

        GamepadManager.inst.SetUIContainer( GM.theCharacter.controllerID, UICustomiseCharacter.inst.container, false, false, false );

        root.SetActive( false );
    }

    void ResetItem()
    {
        newItem = new CustomisationItem();
        UIWorkshopManager.inst.current.DeserialiseTo( newItem );

        if ( newItem.type == 0 )
        {
            newItem.type = CustomisationItemType.BodySkin;
            newItem.defaultColor = Color.white;
        }

        if (UIWorkshopManager.inst.current.publishedFileID > 0)
        {
            submitButtonText.text = "UPDATE WORKSHOP FILE";
            info.text = string.Format( "Steam WS ID {0}", UIWorkshopManager.inst.current.publishedFileID );
        }
        else
        {
            submitButtonText.text = "PACKAGE & SUBMIT TO WORKSHOP";
            info.text = "NOT PUBLISHED YET";
        }

        UpdateTypeCheckmarks();
        UpdateClassCheckmarks();
        UpdateGenderCheckmarks();
        UpdateShaderCheckmarks();

        itemColorPicker.SetColor( newItem.defaultColor );


        cachedRGB = null;
        cachedAlpha = null;
        cachedRGBFile = string.Empty;

        firstCheck = true;
        SetDefaults();

        itemName.uiInput.value = newItem.itemName.ToUpper();
        itemDesciption.uiInput.value = newItem.description.ToUpper();
    }
    
    void SetDefaults()
    {
        // do a single check for WS files existing for this item
        if (firstCheck)
        {
#if UNITY_PS4
#else
            firstCheck = false;
            SteamManager.inst.CheckWSFilexists();
#endif
        }

        if ( newItem.type == CustomisationItemType.BodySkin )
        {
            theTransform.localScale = new Vector3( 0.5f, 0.5f, 0.5f );
            theTransform.localEulerAngles = new Vector3( 0, 180, 0 );

            // mesh
            if ( newItem.forclass > 0 )
            {
                if ( newItem.forgender == 0 )
                {
                    theMeshFilter.mesh = classBodyMeshesMale[ (int)newItem.forclass - 1];
                }
                else if ( newItem.forgender == Gender.FEMALE  )
                {
                    theMeshFilter.mesh = classBodyMeshesFemale[(int)newItem.forclass - 1];
                }
            }

        }
        else
        {
            theMeshFilter.mesh = null;
            theTransform.localScale = new Vector3( 2.54f, 2.54f, 2.54f );
            theTransform.localEulerAngles = new Vector3(0, 180, 0);
        }

        theTransform.localPosition = theDefaultMeshPos;

        theMeshRenderer.material.mainTexture = null;
        theMeshRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)newItem.defaultShader];
        theMeshRenderer.material.color = newItem.defaultColor;

        // character meshes

        if (newItem.forclass > 0)
        {
            if (newItem.forgender == 0)
            {
                meshFilter[0].mesh = classBodyMeshesMale[(int)newItem.forclass - 1];
            }
            else if (newItem.forgender == Gender.FEMALE)
            {
                meshFilter[0].mesh = classBodyMeshesFemale[(int)newItem.forclass - 1];
            }
        }

        meshRenderer[0].material = defaultTransMaterial;
        meshTransform[0].localScale = new Vector3( 0.4f, 0.4f, 0.4f );
        meshTransform[0].localEulerAngles = new Vector3( 0, 180, 0 );

        meshFilter[1].mesh = defaultHead;
        meshTransform[1].localEulerAngles = new Vector3(0, 180, 0);
        meshTransform[1].localScale = Vector3.one;
        meshTransform[1].localPosition = defaultMeshPos;
        meshRenderer[1].material = defaultTransMaterial;

        meshFilter[2].mesh = defaultHair;
        meshTransform[2].localEulerAngles = new Vector3(0, 180, 0);
        meshTransform[2].localScale = Vector3.one;
        meshTransform[2].localPosition = defaultMeshPos;
        meshRenderer[2].material = defaultTransMaterial;

        ToggleAlphaBlocker(true);
        ToggleAdjustmentBlocker(true);

        if (newItem.type != CustomisationItemType.BodySkin)
        {
            if ( string.IsNullOrEmpty( newItem.meshFN ))
            {
                meshName.text = "MESH FILENAME";
            }
            else
            {
                OnLoadMesh( newItem.meshFN );
            }
        }

        if (string.IsNullOrEmpty( newItem.textFN ) )
        {
            textureName.text = "RGB TEXTURE FILENAME";
        }
        else
        {
            OnLoadTexture( newItem.textFN );
        }

        if ( string.IsNullOrEmpty( newItem.textAFN ) )
        {
            textureNameAlpha.text = "ALPHA TEXTURE FILENAME";
        }
        else
        {
            OnLoadTextureAlpha( newItem.textAFN );
        }

        scaleValue.value = newItem.scaleMultiplier + 0.5f;
        offsetValue.value = newItem.posYoffset + 0.5f;
        AdjustScale();
        AdjustOffset();

        SetItemRotation( 0 );

        submitButton.SetDisabled( true );

        if ( UIWorkshopManager.inst.current.s == 1 )
        {
            ToggleTypeBlocker( true );
            ToggleGenderBlocker( true );
            ToggleClassBlocker( true );
        }
        else
        {
            ToggleTypeBlocker( false );
            ToggleGenderBlocker( false );
            ToggleClassBlocker( false );
        }
    }

    void Update()
    {
        if ( !workshopRoot.activeInHierarchy )
            return;

        // Check for error

        bool ok = true;

        if ( newItem.texture == null )
        {
            ok = false;
        }

        if ( (newItem.type == CustomisationItemType.Hair || newItem.type == CustomisationItemType.Head) )
        {
            if ( newItem.mesh == null )
            {
                ok = false;
            }
        }

        if ( !itemName.isValid || !itemDesciption.isValid )
            ok = false;

        // type, class, gender
        if ( newItem.type == 0 )
            ok = false;

        if ( newItem.type == CustomisationItemType.BodySkin )
        {
            if ( (int)newItem.forclass < 1 ||
                (int)newItem.forgender < 0 )
                ok = false;
        }

        if ( newItem.type == CustomisationItemType.BodySkin && 
            (int)newItem.forclass > 0 &&
            (int)newItem.forgender > -1 )
        {
            textureBlocker.SetActive( false );
        }
        else if ( newItem.type != CustomisationItemType.BodySkin )
        {
            textureBlocker.SetActive( false );
        }
        else
        {
            textureBlocker.SetActive( true );
        }

        submitButton.SetDisabled( !ok );
    }

    void ToggleAlphaBlocker( bool state )
    {
        NGUITools.SetActive( textureAlphBlocker, state );
        for (int i = 0; i < alphaKeys.Length; i++)
        {
            alphaKeys[i].SetDisabled(state);
        }
    }

    void ToggleMeshBlocker( bool state )
    {
        NGUITools.SetActive( meshImportBlocker, state );
        for (int i = 0; i < meshKeys.Length; i++)
        {
            meshKeys[i].SetDisabled( state );
        }
    }

    void ToggleTypeBlocker(bool state)
    {
        NGUITools.SetActive( itemTypeBlocker, state );
        for ( int i = 0; i < itemType.Length; i++ )
        {
            itemType[i].SetDisabled( state );
        }
    }

    void ToggleGenderBlocker(bool state)
    {
        NGUITools.SetActive(itemGenderBlocker, state);
        for ( int i = 0; i < itemGender.Length; i++ )
        {
            itemGender[i].SetDisabled(state);
        }
    }

    void ToggleClassBlocker(bool state)
    {
        NGUITools.SetActive(itemClassBlocker, state);
        for ( int i = 0; i < itemClass.Length; i++ )
        {
            itemClass[i].SetDisabled(state);
        }
    }

    void ToggleAdjustmentBlocker(bool state)
    {
        NGUITools.SetActive(adjustmentBlocker, state);
        for (int i = 0; i < adjustmentKeys.Length; i++)
        {
            adjustmentKeys[i].SetDisabled( state );
        }
    }

    // types
    void UpdateTypeCheckmarks()
    {
        NGUITools.SetActive( itemTypeCheckmarks[0], newItem.type == CustomisationItemType.BodySkin );
        NGUITools.SetActive( itemTypeCheckmarks[1], newItem.type == CustomisationItemType.Head );
        NGUITools.SetActive( itemTypeCheckmarks[2], newItem.type == CustomisationItemType.Hair );

        if ( UIWorkshopManager.inst.current.s != 1 )
        {
            ToggleClassBlocker( newItem.type != CustomisationItemType.BodySkin );
            ToggleGenderBlocker( newItem.type != CustomisationItemType.BodySkin );
        }

        ToggleMeshBlocker( newItem.type == CustomisationItemType.BodySkin );
    }

    void UpdateGenderCheckmarks()
    {
        NGUITools.SetActive( itemGenderCheckmarks[0], newItem.forgender == Gender.MALE );
        NGUITools.SetActive(itemGenderCheckmarks[1], newItem.forgender == Gender.FEMALE);
    }

    void UpdateClassCheckmarks()
    {
        NGUITools.SetActive( itemClassCheckmarks[0], newItem.forclass == Classes.Fighter );
        NGUITools.SetActive(itemClassCheckmarks[1], newItem.forclass == Classes.FireLord);
        NGUITools.SetActive(itemClassCheckmarks[2], newItem.forclass == Classes.IceWizard);
        NGUITools.SetActive(itemClassCheckmarks[3], newItem.forclass == Classes.Rogue );
    }

    void UpdateShaderCheckmarks()
    {
        NGUITools.SetActive( itemShaderCheckmarks[0], newItem.defaultShader == CustomShader.Diffuse );
        NGUITools.SetActive(itemShaderCheckmarks[1], newItem.defaultShader == CustomShader.SelfIllum);
        NGUITools.SetActive(itemShaderCheckmarks[2], newItem.defaultShader == CustomShader.Transparent);
    }

    public void OnClickedAddMesh()
    {
        workshopRoot.SetActive( false );

        fileImportPanel.Populate(1);
    }

    public void OnLoadMesh( string filename )
    {
#if !UNITY_PS4
        if ( System.IO.File.Exists( filename ) )
        {
            string file = System.IO.File.ReadAllText( filename );

            newItem.meshFN = filename;

            DAE_Solbetia dae = new DAE_Solbetia();
            Mesh m = dae.LoadDAE( file );

            if ( m != null )
            {
                // check triangle count
                if (m.triangles.Length < 1503)
                {
                    meshName.text = System.IO.Path.GetFileName( filename ).ToUpper();
                    meshName.color = Color.white;
                    meshFilter[(int)newItem.type - 1].mesh = m;
                    meshFilter[(int)newItem.type - 1].transform.localEulerAngles = new Vector3(0, 180, 0);
                    theMeshFilter.mesh = m;
                    theTransform.localScale = new Vector3(2.54f, 2.54f, 2.54f);
                    ToggleAdjustmentBlocker(false);

                    newItem.mesh = m;
                }
                else
                {
                    meshName.text = "MESH HAS TOO MANY TRIANGLES";
                    meshName.color = Color.red;
                }
            }
            else
            {
                meshName.text = "INVALID MESH";
                meshName.color = Color.red;
            }


            container.SetCurrentControl( meshKeys[0] );
        }
        else
        {
            meshName.text = string.Format("[ff0000]MISSING: {0}", System.IO.Path.GetFileName(filename).ToUpper());
            meshName.color = Color.red;
        }
#endif
        fileImportPanel.Close();

        workshopRoot.SetActive( true );
    }

    public void OnClickedCancelMesh()
    {
        if ( newItem.type == CustomisationItemType.Head )
        {
            meshFilter[1].mesh = defaultHead;
            meshTransform[1].localEulerAngles = new Vector3( 0, 180, 0 );
        }
        else if ( newItem.type == CustomisationItemType.Hair )
        {
            meshTransform[2].localEulerAngles = new Vector3(0, 180, 0);
            meshFilter[2].mesh = defaultHair;
        }
        newItem.meshFN = string.Empty;
        newItem.mesh = null;
        theMeshFilter.mesh = null;
        meshName.text = "MESH FILENAME";

        ToggleAdjustmentBlocker( true );
    }

    public void OnClickedAddTexture()
    {
        workshopRoot.SetActive(false);

        fileImportPanel.Populate( 0 );
    }

    public void OnB()
    {
        if ( fileImportPanel.fileImportRoot.activeInHierarchy )
            return;

        if ( Time.time > blockBackTime )
        {
            OnClickedClose();
        }
    }

    public void OnLoadTexture( string filename )
    {
#if !UNITY_PS4
        if ( System.IO.File.Exists( filename ) )
        {
            cachedRGBFile = filename;

            byte[] raw = System.IO.File.ReadAllBytes( filename );

            Debug.Log( "Len: " + raw.Length );

            // assign whats loaded
            cachedRGB = new Texture2D(1, 1, TextureFormat.ARGB32, false);

            cachedRGB.LoadImage(raw);

            if ( cachedRGB.width == 512 && cachedRGB.height == 512 )
            {
                // got the texture in already
                newItem.texture = new Texture2D( 1, 1, TextureFormat.ARGB32, false );

                newItem.texture.LoadImage(raw);

                newItem.textFN = filename;

                textureName.text = System.IO.Path.GetFileName(filename).ToUpper();
                textureName.color = Color.white;

                theMeshRenderer.material.mainTexture = newItem.texture;
                meshRenderer[ (int)newItem.type - 1 ].material = theMeshRenderer.material;

                if (newItem.defaultShader == CustomShader.Transparent)
                {
                    newItem.defaultColor.a = 1f;
                    theMeshRenderer.material.color = newItem.defaultColor;
                }
                else
                {
                    newItem.defaultColor.a = 0f;
                    theMeshRenderer.material.color = newItem.defaultColor;
                }

            }
            else
            {
                textureName.text = "INVALID TESTURE SIZE";
                textureName.color = Color.red;
            }

            container.SetCurrentControl( rgbKeys[0] );
        }
        else
        {
            textureName.text = string.Format("[ff0000]MISSING: {0}", System.IO.Path.GetFileName(filename).ToUpper());
        }
#endif
        fileImportPanel.Close();

        workshopRoot.SetActive( true );
    }

    public void OnClickedCancelTexture()
    {
        textureName.text = "RGB TEXTURE FILENAME";

        meshRenderer[(int)newItem.type - 1].material = defaultTransMaterial;

        theMeshRenderer.material.mainTexture = null;

        cachedRGB = null;

        newItem.texture = null;

        newItem.textFN = string.Empty;
    }

    public void OnClickedAddTextureAlpha()
    {
        workshopRoot.SetActive( false );

        fileImportPanel.Populate( 2 );
    }

    public void OnLoadTextureAlpha( string filename )
    {
        StartCoroutine( OnLoadTextureAlpha_Now( filename ) );
    }

    System.Collections.IEnumerator OnLoadTextureAlpha_Now( string filename )
    {
#if !UNITY_PS4

        // gotta have the rgb image loaded...
        if ( newItem.texture != null && System.IO.File.Exists( filename ) )
        {
            byte[] raw = System.IO.File.ReadAllBytes(filename);
            textureNameAlpha.text = System.IO.Path.GetFileName(filename).ToUpper();
            Debug.Log("Len: " + raw.Length);

            cachedAlpha = new Texture2D(1, 1);

            cachedAlpha.LoadImage(raw);

            newItem.textAFN = filename; 
            newItem.textureA = new Texture2D(1, 1);
            newItem.textureA.LoadImage(raw);

            // dirty fix.......
            yield return null;
            yield return null;

            if ( newItem.texture.width == cachedAlpha.width && newItem.texture.height == cachedAlpha.height )
            {
                Color32[] cols = newItem.texture.GetPixels32();
                Color32[] alpha = cachedAlpha.GetPixels32();

                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i].a = alpha[i].r;
                }

                newItem.texture.SetPixels32(cols);
                newItem.texture.Apply( false );
                yield return null;

                theMeshRenderer.material.mainTexture = newItem.texture;
                meshRenderer[(int)newItem.type - 1].material = theMeshRenderer.material;

                if ( newItem.defaultShader == CustomShader.SelfIllum )
                {
                    theMeshRenderer.material.SetTexture("_Illum", newItem.texture);
                    newItem.defaultColor.a = 0;
                    theMeshRenderer.material.color = newItem.defaultColor;
                }
                else if ( newItem.defaultShader == CustomShader.Transparent )
                {
                    newItem.defaultColor.a = 1;
                    theMeshRenderer.material.color = newItem.defaultColor;
                }
                Debug.Log( "Set new texture" );
            }
            else
            {
                errorMessage = string.Format( "RGB & ALPHA IMAGES MUST BE THE SAME SIZE!  RGB {0}x{1}  ALPHA {2}x{3}", newItem.texture.width, newItem.texture.height, cachedAlpha.width, cachedAlpha.height);
            }


        }
        else if ( newItem.texture != null )
        {
            textureNameAlpha.text = string.Format("[ff0000]MISSING: {0}", System.IO.Path.GetFileName(filename).ToUpper());
        }
        else
        {
            errorMessage = "YOU NEED TO LOAD AN RGB IMAGE FIRST!";
        }

        if ( !string.IsNullOrEmpty( errorMessage ) )
        {
            Debug.LogError( errorMessage );
        }
#endif
        fileImportPanel.Close();
        container.SetCurrentControl( alphaKeys[0] );

        workshopRoot.SetActive(true);
    }

    public void OnClickedCancelTextureAlpha()
    {
        textureNameAlpha.text = "ALPHA TEXTURE FILENAME";

        cachedAlpha = null;
        newItem.textureA = null;
        newItem.textAFN = string.Empty;

        // incase they cleared it, and need to reload the RGB image for texture
        if ( !string.IsNullOrEmpty( cachedRGBFile ) )
        {
            OnLoadTexture( cachedRGBFile );
        }
    }

    public void OnChangedColor()
    {
        newItem.defaultColor = itemColorPicker.sliderColor;
        theMeshRenderer.material.color = newItem.defaultColor;
    }

    public void CloseFileImport()
    {
        blockBackTime = Time.time + 0.5f;

        workshopRoot.SetActive( true );

        fileImportPanel.Close();
    }

    public void OnClickedClose()
    {
        workshopRoot.SetActive( false );

        UIAlertBox.inst.Populate("ARE YOU SURE? ALL UNSAVED CHANGES WILL BE LOST!",
            "CANCEL",
            "QUIT" ,
            ConfirmedClose, "IMPORTANT!",  true, 0 );
    }

    public void ConfirmedClose( bool state )
    {
        if ( state )
        {
            Toggle( false );
        }
        else
        {
            workshopRoot.SetActive( true );
        }
    }

    public void OnClickedType_Skin()
    {
        newItem.type = CustomisationItemType.BodySkin;

        SetDefaults();

        UpdateTypeCheckmarks();
    }

    public void OnClickedType_Head()
    {
        newItem.type = CustomisationItemType.Head;
        SetDefaults();
        UpdateTypeCheckmarks();
    }

    public void OnClickedType_Hair()
    {
        newItem.type = CustomisationItemType.Hair;
        SetDefaults();
        UpdateTypeCheckmarks();
    }

    public void OnClickedClass_FI()
    {
        newItem.forclass = Classes.Fighter;
        SetDefaults();
        UpdateClassCheckmarks();
    }

    public void OnClickedClass_FL()
    {
        newItem.forclass = Classes.FireLord;
        SetDefaults();
        UpdateClassCheckmarks();
    }

    public void OnClickedClass_IW()
    {
        newItem.forclass = Classes.IceWizard;
        SetDefaults();
        UpdateClassCheckmarks();
    }

    public void OnClickedClass_BR()
    {
        newItem.forclass = Classes.Rogue;
        SetDefaults();
        UpdateClassCheckmarks();
    }

    public void OnClickedGender_M()
    {
        newItem.forgender = Gender.MALE;
        SetDefaults();
        UpdateGenderCheckmarks();
    }

    public void OnClickedGender_F()
    {
        newItem.forgender = Gender.FEMALE;

        SetDefaults();
        UpdateGenderCheckmarks();
    }

    public void OnClickedShader_D()
    {
        newItem.defaultShader = CustomShader.Diffuse;
        newItem.defaultColor.a = 0f;
        theMeshRenderer.material.color = newItem.defaultColor;
        theMeshRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)newItem.defaultShader];
        meshRenderer[(int)newItem.type - 1].material = theMeshRenderer.material;
        UpdateShaderCheckmarks();

        ToggleAlphaBlocker(true);
    }

    public void OnClickedShader_S()
    {
        newItem.defaultShader = CustomShader.SelfIllum;
        newItem.defaultColor.a = 0f;
        theMeshRenderer.material.color = newItem.defaultColor;
        theMeshRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)newItem.defaultShader];
        theMeshRenderer.material.SetTexture("_Illum", theMeshRenderer.material.mainTexture );
        meshRenderer[(int)newItem.type - 1].material = theMeshRenderer.material;
        UpdateShaderCheckmarks();

        ToggleAlphaBlocker( newItem.texture == null);
    }

    public void OnClickedShader_T()
    {
        newItem.defaultShader = CustomShader.Transparent;
        newItem.defaultColor.a = 1f;
        theMeshRenderer.material.color = newItem.defaultColor;
        theMeshRenderer.material.shader = CustomisationManager.inst.defaultShaders[(int)newItem.defaultShader];
        meshRenderer[(int)newItem.type - 1].material = theMeshRenderer.material;
        UpdateShaderCheckmarks();

        ToggleAlphaBlocker(newItem.texture == null);
    }

    public void AdjustOffset()
    {
        if ( newItem.type == CustomisationItemType.BodySkin )
            return;

        float val = offsetValue.value - 0.5f;
        offsetLabel.text = string.Format( "{0:0.0}", val );

        newItem.posYoffset = val;

        theTransform.localPosition = theDefaultMeshPos + new Vector3( 0, val * 0.15f, 0 );
        if ( (int)newItem.type > -1 )
            meshTransform[ (int)newItem.type - 1].localPosition = defaultMeshPos  + new Vector3(0, val * 0.15f, 0);
    }

    public void AdjustScale()
    {
        if ( newItem.type == CustomisationItemType.BodySkin )
            return;
        float val = scaleValue.value - 0.5f;
        scaleLabel.text = string.Format("{0:0.0}", val);

        newItem.scaleMultiplier = val;

        float defaultval = 2.54f + val;
        float defaultmesh = 1f + val;

        theTransform.localScale = new Vector3( defaultval, defaultval, defaultval );
        if ( (int)newItem.type > -1 )
            meshTransform[(int)newItem.type - 1].localScale = new Vector3(defaultmesh, defaultmesh, defaultmesh);

    }

    public void SetItemRotation( float angle )
    {
        for (int i = 0; i < rotateTransforms.Length; i++)
        {
            rotateTransforms[i].localEulerAngles = new Vector3( 0, angle, 0 );
        }
    }

    public void SetItemRotationDelta( float delta )
    {
        for (int i = 0; i < rotateTransforms.Length; i++)
        {
            Vector3 angle = rotateTransforms[i].localEulerAngles;
            angle.y += delta;
            rotateTransforms[i].localEulerAngles = angle;
        }
    }
    public void PublishItem()
    {
        rotateTransforms[0].gameObject.SetActive( false );
        rotateTransforms[1].gameObject.SetActive( false );

        // are you sure, etc..
        UIAlertBox.inst.Populate( "ARE YOU SURE YOU WANT TO PUBLISH THIS ITEM? ONCE PUBLISHED YOU WONT BE ABLE TO CHANGE THE TYPE, CLASS OR GENDER AGAIN!", "NO", 
            "YES, DO IT!",
            OnConfirmPublish, "IMPORTANT!", true, 0
        );
    }

    public void OnConfirmPublish( bool confirm )
    {
        Debug.LogError( "Confirm? " + confirm );

        if ( confirm )
        {
            StartCoroutine( PublishItem_Now() );
        }
        else
        {
            rotateTransforms[0].gameObject.SetActive( true );
            rotateTransforms[1].gameObject.SetActive( true );
        }
    }

    IEnumerator PublishItem_Now()
    {
        GamepadManager.inst.blockBack = true;
        blocker.SetActive( true );
        rotateTransforms[0].gameObject.SetActive( true );

        UIWorkshopManager.inst.current.authorname = UserManager.master.s.playername;
        UIWorkshopManager.inst.current.userid = UserManager.master.identifier;

        UIWorkshopManager.inst.current.v++;

        // update the current texture
        newItem.texture = cachedRGB;
        newItem.textureA = cachedAlpha;


        newItem.itemName = itemName.uiInput.value.ToUpper();
        newItem.description = itemDesciption.uiInput.value.ToUpper();

        // reset rotations
        SetItemRotation( 0 );

        rotateTransforms[1].gameObject.SetActive( false );

        thumbCam.SetActive( true );
        yield return null;

        newItem.icon = new Texture2D(256, 256, TextureFormat.RGB24, false);
        yield return null;

        RenderTexture.active = thumbRT;
        newItem.icon.ReadPixels(new Rect(0, 0, 256, 256), 0, 0, false);

        yield return null;
        newItem.icon.Apply(false);

        workshopRoot.SetActive( false );

        UIProgressIndicator.inst.Show( "STEAM WORKSHOP UPLOAD", "GETTING READY...", 0f);

        blocker.SetActive( false );

        UIWorkshopManager.inst.UpdateWSData();

        SteamManager.inst.Workshop_Publish_ISteamUGC();

        thumbCam.SetActive( false );

        while (SteamManager.inst.workshopUploading)
        {
            yield return null;
        }

        UIProgressIndicator.inst.Close();

        if ( SteamManager.inst.LastPublishSuccess )
        {
            // incase its new, we store off the WS_ID so can refer to this at a later date
            UIWorkshopManager.inst.UpdateWSData();

            UIWorkshopManager.inst.current.s = 1;
            GM.inst.ShowMessage( "SUCCESSFULLY UPLOADED YOUR WORKSHOP ITEM! CONGRATULATIONS!", 0, 3f, false );

            yield return new WaitForSeconds( 3f );

            rotateTransforms[1].gameObject.SetActive( true );
            workshopRoot.SetActive( true );
            Toggle( false );
        }
        else
        {
            GM.inst.ShowMessage("UPLOADING WORKSHOP ITEM FAILED! MAYBE TRY AGAIN?", 0, 4f, false);

            yield return new WaitForSeconds( 4f);

            rotateTransforms[1].gameObject.SetActive( true );
            workshopRoot.SetActive(true);
        }
    }
}

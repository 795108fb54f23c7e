/*
 * Switches a set of shared materials between their recorded look and a semi-transparent shader.
 * Init gathers the distinct non-null shared materials from renderers under the given objects. It
 * records each material's shader and color at the same index. SetTransparency swaps between the
 * two looks and does nothing until Init has filled materials. Level preload, restart and finish
 * restore the recorded look and drop the list. A lift camera trigger forces the recorded look
 * back.
 */
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Gameplay;
using UnityEngine;

public class ObjectTransparencyController : MonoBehaviour
{
    public Material[] materials;
    public Shader[]   defaultShaders;
    public Color[]    defaultColors;

    public Shader defaultTransparentShader;
    public Color  defaultColorTransparent;

    private readonly string colorPropertyName = "_Color";

    private bool currentTransparencyState;
    private bool cachedTransparencyState;

    /// <summary>
    /// Renderers using this material never turn transparent. Instead crateToIgnore is hidden while
    /// the others are transparent and shown again on restore.
    /// </summary>
    public Material materialToIgnore;
    public PortCustoms.CrateAnimation crateToIgnore;

    #region Unity Built-In Methods

    /// <summary>
    /// GameManager.Instance is dereferenced without a check, so the manager must exist before this
    /// Awake runs.
    /// </summary>
    void Awake()
    {
        GameManager.Instance.LevelPreload += HandleGameRestart;
        GameManager.Instance.GameRestart += HandleGameRestart;
        GameManager.Instance.GameFinished += HandleGameRestart;
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelPreload -= HandleGameRestart;
            GameManager.Instance.GameRestart -= HandleGameRestart;
            GameManager.Instance.GameFinished -= HandleGameRestart;
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }

        if (LiftCameraController.Instance != null)
        {
            LiftCameraController.Instance.LiftCamTriggered -= LiftCameraController_Instance_LiftCamTriggered;
        }

        // The materials are shared, so without this restore every renderer using them would keep
        // the transparent look.
        SetTransparency(false);
    }
    #endregion

    #region Event Handlers

    private void HandleLevelLoaded()
    {
        if (LiftCameraController.Instance != null)
        {
            LiftCameraController.Instance.LiftCamTriggered += LiftCameraController_Instance_LiftCamTriggered;
        }
    }

    private void LiftCameraController_Instance_LiftCamTriggered()
    {
        if (currentTransparencyState == true)
        {
            // This remembers that transparency was on before the lift camera forced the recorded
            // look back.
            cachedTransparencyState = true;
            SetTransparency(false);
        }
    }

    private void HandleGameRestart()
    {
        SetTransparency(false);
        // The restore must run before the list is cleared. Afterwards SetTransparency is a no-op
        // until Init runs again.
        materials = null;
    }

    #endregion
 
    #region Public methods
    public void Init(GameObject[] materialObjects)
    {
        currentTransparencyState = false;

        defaultTransparentShader = Shader.Find("Transparent/Diffuse");
        // The transparent color is black at 30% alpha.
        defaultColorTransparent = new Color(0f, 0f, 0f, 0.3f);

        List<Material> materialList = new List<Material>();

        for (int i = 0; i < materialObjects.Length; i++)
        {
            Renderer[] rendArray = materialObjects[i].GetComponentsInChildren<Renderer>();

            for(int j = 0; j < rendArray.Length; j++)
            {
                // Sharing one list removes duplicates across all renderers, so each material is
                // recorded and changed once.
                AddMaterialsToList(rendArray[j].sharedMaterials, ref materialList);
            }
        }
        materials = materialList.ToArray();

        defaultShaders = new Shader[materials.Length];
        defaultColors = new Color[materials.Length];

        for (int i = 0; i < materials.Length; i++)
        {
            defaultShaders[i] = Shader.Find(materials[i].shader.name);

            // Materials without _Color keep a default Color entry, so the indexes still line up.
            if (materials[i].HasProperty(colorPropertyName))
            {
                defaultColors[i] = materials[i].color;
            }
        }
    }
    #endregion
 
    #region Private methods
    /// <summary>
    /// Materials are kept in first-seen order, and nulls and materials already in the list are
    /// skipped.
    /// </summary>
    private void AddMaterialsToList(Material[] materials, ref List<Material> materialList)
    {
        for (int x = 0; x < materials.Length; x++)
        {
            if (!materialList.Contains(materials[x]) && materials[x] != null)
            {
                materialList.Add(materials[x]);
            }
        }
    }

    public void SetTransparency(bool transparencyState)
    {
        // A repeated state or an uninitialised controller changes nothing. Example: calling true
        // twice swaps shaders only once.
        if (currentTransparencyState != transparencyState && materials != null)
        {
            currentTransparencyState = transparencyState;

            // While the lift camera is active, a true request takes the restore branch, yet the
            // state is still recorded as true.
            if (transparencyState == true && !LiftCameraController.IsActive)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i] != null)
                    {
                        if (materials[i] != materialToIgnore)
                        {
                            materials[i].shader = defaultTransparentShader;
                            materials[i].color = defaultColorTransparent;
                        }
                        else if(crateToIgnore != null)
                        {
                            crateToIgnore.DecideIfToShowUp(false);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i] != null)
                    {
                        if (materials[i] != materialToIgnore)
                        {
                            // This relies on defaultShaders and defaultColors being index-aligned
                            // with materials, as Init builds them.
                            materials[i].shader = defaultShaders[i];
                            materials[i].color = defaultColors[i];
                            Util.setBackStandardShaderRenderQueue(materials[i]);
                        }
                        else if (crateToIgnore != null)
                        {
                            crateToIgnore.DecideIfToShowUp(true);
                        }
                    }
                }
            }
        }
    }
    #endregion
}

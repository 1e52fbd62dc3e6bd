/*
 * Drives an in-game debug panel: UI buttons, toggles, sliders, dropdowns and input fields call its
 * public methods, which mostly forward to NoxCommandList, flip static showDebug flags, or edit
 * GlobalSave and GameSave values. Start fills the dropdowns and the item checklist from item,
 * level, room, insanity and objective data. It also syncs a few controls to saved state and, when
 * the saved overlay flag is 1, tags the animatronics with detection-range meshes. Debug visuals
 * such as collider meshes, detection ranges and the Oswald light are built as tagged objects, so
 * the matching Hide or Remove method can find and destroy them later.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using TMPro;
using UnityEngine.UI;

public class GUIConsoleCommands : MonoBehaviour
{
    /// <summary>
    /// Meshes looked up by the lowercase keys "box" and "sphere"; entries must be stored under
    /// those exact lowercase keys, or ShowColliders and InstantiateDetectionRange add no visual
    /// mesh.
    /// </summary>
    [SerializeField] private SerializableDictionary<string, Mesh> MeshFilterDB = new();
    [SerializeField] private Material debugMaterial;
    [SerializeField] private Material debugMaterial2;
    /// <summary>
    /// Panel shown and hidden by ShowHidingDebugInfo; its resulting active state is copied into
    /// HidingLocationManager.isDebugMode.
    /// </summary>
    [SerializeField] private GameObject HidingDebugInfo;
    [SerializeField] private TextMeshProUGUI godModeStatusTMP;
    [SerializeField] private Slider brightnessSlider;
    [SerializeField] private Toggle shouldSaveToggle;
    [SerializeField] private Toggle shouldClearSaveDataToggle;
    [SerializeField] private Toggle unlockEndGameToggle;
    /// <summary>
    /// Null-conditional calls in UnlockEndgame let this be left unassigned; the save value still
    /// changes without it.
    /// </summary>
    [SerializeField] private EndGameConsoleEvents endGameEvents;
    /// <summary>
    /// Option text of the selected entry is passed as the level name to LoadNightInfoData.
    /// </summary>
    [SerializeField] private TMP_Dropdown allLevelsDropdown = null;
    [SerializeField] private TMP_Dropdown roomDropdown = null;
    [SerializeField] private Slider speedSlider = null;
    /// <summary>
    /// Filled from the InsanityLevels enum names, so an option's index doubles as the enum value in
    /// SetInsanityLevel.
    /// </summary>
    [SerializeField] private TMP_Dropdown insanityLevelsDropdown = null;
    [SerializeField] private TMP_Dropdown allItems = null;
    [SerializeField] private TMP_Dropdown objectiveDropdown = null;
    [SerializeField] private Toggle freddyDebugValuesToggle = null;
    [SerializeField] private TMP_InputField freddyPeekChanceInputField = null;
    [SerializeField] private TMP_InputField freddyPeekDurationInputField = null;
    [SerializeField] private TMP_InputField freddyMaxCooldownInputField = null;
    [SerializeField] private TMP_InputField freddyMinCooldownInputField = null;
    [SerializeField] private TMP_Dropdown endingDropdown = null;
    [SerializeField] private TMP_Dropdown minigamesDropdown = null;
    /// <summary>
    /// Parent that receives one toggle row per item; each row's GameObject name is the item ID used
    /// as the save key.
    /// </summary>
    [SerializeField] private Transform itemChecklist = null;
    /// <summary>
    /// Template cloned once per item under itemChecklist by GetAllItemsChecklist.
    /// </summary>
    [SerializeField] private GameObject itemToggleGameObject = null;


    #region Defining variables
    /// <summary>
    /// Tracks the last state sent by AllLightsOnOffToggle; starts false, so the first toggle sends
    /// "off".
    /// </summary>
    bool allLightsOff;
    /// <summary>
    /// Same role as allLightsOff but for the current room only, used by LightsOnOffToggle.
    /// </summary>
    bool lightsOff;

    /// <summary>
    /// Looked up lazily in OnEnable; ShowHint does nothing while it stays null.
    /// </summary>
    HintTracker hintTracker;
    #endregion
    /// <summary>
    /// GlobalSave int key: 1 means skip the splash screen, any other value or an absent key means
    /// show it.
    /// </summary>
    public const string SKIP_SPLASH_KEY = "SKIP_SPLASH_KEY";
    /// <summary>
    /// GlobalSave int key flipped between 0 and 1 by ToggleFastTransition.
    /// </summary>
    public const string FAST_TRANSITION_KEY = "FAST_TRANSITION_KEY";

    private void Start()
    {
        // Same overlay check and detection-range setup as ToggleDebugOverlay, so the overlay shows
        // at start when it was left on.
        if (GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 1)
        {
            // Each animatronic is checked first, so only those present in the current GameManager
            // get a range mesh.
            if (SingletonMB<GameManager>.Instance?.SpringBonnie)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.SpringBonnie?.gameObject,
                    QADetectTag.QAAnimatronicType.SpringBonnie, debugMaterial);
            }

            if (SingletonMB<GameManager>.Instance?.ChicaController)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.ChicaController?.GetChica?.gameObject,
                    QADetectTag.QAAnimatronicType.Chica, debugMaterial2);
            }

            if (SingletonMB<GameManager>.Instance?.PurpleBonnie)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.PurpleBonnie?.gameObject,
                    QADetectTag.QAAnimatronicType.PurpleBonnie, debugMaterial2);
            }
        }

        // SetIsOnWithoutNotify syncs the toggle to saved stars without firing its onValueChanged
        // listeners, so startup does not call UnlockEndgame and rewrite the save.
        unlockEndGameToggle.SetIsOnWithoutNotify(GlobalSave.Current.GetInt("MaxStarsObtained", 0) > 0);

        // The dropdowns are filled here once; GetAllRooms only waits and fills later, once
        // location data exists.
        InitializeObjectiveDropdownValues();
        GetAllItems();
        GetAllLevels();
        GetAllRooms();
        GetAllInsanityLevels();
        SetSpeedSliderFixedValue();
        UpdateFreddyStats();
        GetAllItemsChecklist();
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so on the first enable the checklist rows are not
        // built yet; each later re-enable syncs every row to the owned amounts in GameSave.
        EvaluateItemChecklist();

        if(hintTracker == null)
        {
            hintTracker = FindAnyObjectByType<HintTracker>();
        }
    }

    private void Update()
    {
        // Refreshed every frame, so the label follows god mode however it was changed, not only
        // through ToggleGodmode.
        godModeStatusTMP.text = GameManager.IsGodeMode.ToString();
    }

    public void GetAllLevels()
    {
        if (allLevelsDropdown != null)
        {
            // Options are cleared first, so calling this again replaces the list instead of
            // appending duplicates.
            allLevelsDropdown.ClearOptions();
            allLevelsDropdown.AddOptions(SingletonSO<LevelInfoCollectionScript>.Instance.GetPrefixList);
        }
    }

    public void GetAllItems()
    {
        if (allItems != null)
        {
            allItems.ClearOptions();

            // Each database entry becomes one option showing its ID as text and its Icon as the
            // image.
            var list = SingletonSO<ItemIconDatabase>.Instance.SpriteDatabase.ToList();
            TMP_Dropdown.OptionDataList _datalist = new TMP_Dropdown.OptionDataList();

            for (int i = 0; i < list.Count; i++)
            {
                TMP_Dropdown.OptionData _dataitem = new TMP_Dropdown.OptionData(list[i].ID, list[i].Icon);
                _datalist.options.Add(_dataitem);
            }

            // Assigning options replaces the dropdown's whole list at once, after the earlier
            // clear.
            allItems.options = _datalist.options;

        }
    }

    private void SetSpeedSliderFixedValue()
    {
        // Limits the slider to 1..2; OnChangeSpeedSliderValue copies its value straight into
        // GameManager.DevPlayerSpeed.
        speedSlider.maxValue = 2;
        speedSlider.minValue = 1;
    }

    public void OnChangeSpeedSliderValue()
    {
        GameManager.DevPlayerSpeed = speedSlider.value;
    }

    public void LoadSelectedLevel()
    {
        // The selected option's text is the lookup key, so the dropdown must hold the names
        // GetAllLevels put there.
        NightInfoDataScript _NightInfoData = SingletonSO<LevelInfoCollectionScript>.Instance.LoadNightInfoData(allLevelsDropdown.options[allLevelsDropdown.value].text);

        // GetTime is split at spaces and its first two parts are passed separately; a time string
        // "A B" sends "A" and "B", and a string without a space makes index 1 throw.
        if (_NightInfoData != null && _NightInfoData != null)
            NoxCommandList.Load(_NightInfoData.GetLocationShort(), _NightInfoData.GetTime().Split(' ')[0],
                _NightInfoData.GetTime().Split(' ')[1], shouldSaveToggle.isOn, shouldClearSaveDataToggle.isOn);
    }

    public void GetAllRooms()
    {
        // Filling is deferred behind the WaitUntil condition, so the dropdown is not touched
        // before LocationManager and its pathfinding data exist.
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance != null &&
                                               SingletonMB<LocationManager>.Instance.CurrentPathfindingData != null), () =>
                          {
                              roomDropdown.ClearOptions();
                              // The room names come from the current location's pathfinding data,
                              // so the list matches the scene loaded when the condition first
                              // held.
                              roomDropdown.AddOptions(SingletonMB<LocationManager>.Instance.CurrentPathfindingData.GetRoomNames.ToList());
                          });
        
    }

    public void LoadSelectedRoom()
    {
        // Passes the selected room's name text, which must match a name GetRoomNames supplied.
        NoxCommandList.GoToRoom(roomDropdown.options[roomDropdown.value].text);
    }

    public void AddOswaldMagicVision()
    {
        if (SingletonMB<GameManager>.Instance == null)
            return;

        // A light is created only when no QAOswaldLightTag object exists in the GameManager's
        // scene, so repeated calls do not stack lights.
        if (SingletonMB<GameManager>.Instance.gameObject.scene.FindObjectsWithInterface(typeof(QAOswaldLightTag))
                .Count() < 1)
        {
            // A LightHolder object with a Light2D and the tag component is cloned at Oswald's
            // position and parented under the GameManager.
            var _instantiatedOsw = GameObject.Instantiate(
                    new GameObject("LightHolder", typeof(Light2D), typeof(QAOswaldLightTag)),
                    SingletonMB<GameManager>.Instance.Oswald.Position, Quaternion.identity,
                    SingletonMB<GameManager>.Instance.transform)
                .GetComponent<Light2D>();
            // Dim, small light: intensity 0.25, outer radius 2, falloff 0.75.
            _instantiatedOsw.intensity = 0.25f;
            _instantiatedOsw.pointLightOuterRadius = 2;
            _instantiatedOsw.falloffIntensity = 0.75f;
            // The sorting layers a Light2D lights are held in a non-public field, so they are
            // written by reflection from the LayerDatabase's Oswald layers; this step is skipped
            // without a LayerDatabase.
            if (SingletonSO<LayerDatabase>.Instance)
                _instantiatedOsw.GetType()
                    .GetField("m_ApplyToSortingLayers",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(_instantiatedOsw, SingletonSO<LayerDatabase>.Instance.GetOswaldLightLayers);
        }
    }

    public void RemoveOswaldMagicVision()
    {
        if (SingletonMB<GameManager>.Instance == null)
            return;

        // Finds every tagged light in the GameManager's scene, so lights added by several calls
        // are all removed.
        var _instantiatedOsw = SingletonMB<GameManager>.Instance.gameObject.scene
            .FindObjectsWithInterface(typeof(QAOswaldLightTag)).Select(c => c as QAOswaldLightTag).ToArray();
        for (int i = 0; i < _instantiatedOsw.Length; i++)
        {
            // Destroys the whole GameObject, which removes the Light2D together with its tag.
            if (_instantiatedOsw[i] != null)
                Destroy(_instantiatedOsw[i].gameObject);
        }
    }

    public void ShowColliders()
    {
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<LocationManager>.Instance.VisibleRoom == null)
            return;

        // All colliders in the visible room's scene are gathered, not only those inside the room
        // object.
        var _colliders = SingletonMB<LocationManager>.Instance.VisibleRoom.gameObject.scene
            .FindObjectsWithInterface(typeof(Collider)).Select(c => c as Collider);

        // Template object carrying MeshFilter and MeshRenderer; each drawn collider gets its own
        // clone of it.
        GameObject _shape = new GameObject("Shape", typeof(MeshFilter));

        MeshRenderer _renderer = _shape.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        _renderer.material = this.debugMaterial;
        // Drawn on the "Actor | Object" sorting layer at order 0 with the first debug material.
        _renderer.sortingLayerName = "Actor | Object";
        _renderer.sortingOrder = 0;

        

        foreach (var col in _colliders)
        {
            // Skips colliders already tagged, so a second ShowColliders does not add a second
            // mesh; also skips names starting with "wallfront" and the name "floor", both compared
            // in lowercase.
            if (col.HasComponent<QAShowColliderTag>() == false && !col.name.ToLower().StartsWith("WallFront".ToLower()) && !(col.name.ToLower() == "Floor".ToLower()))
            {
                // The tag is added before the shape check, so colliders other than box or sphere
                // get a tag but no mesh.
                QAShowColliderTag qASCT = col.gameObject.AddComponent<QAShowColliderTag>();
                
                if (col is BoxCollider box && MeshFilterDB.TryGetValue("Box".ToLower(), out Mesh boxMesh))
                {
                    qASCT.instantiated_mesh = Instantiate(_shape, Vector3.zero, Quaternion.identity, qASCT.transform);
                    // The clone sits at the collider's center and is scaled by its size; a box
                    // with center (0, 0.5, 0) and size (2, 1, 1) gets its mesh at local (0, 0.5,
                    // 0), scaled (2, 1, 1).
                    qASCT.instantiated_mesh.transform.localPosition = box.center;
                    qASCT.instantiated_mesh.transform.localScale = box.size;

                    qASCT.instantiated_mesh.GetComponent<MeshFilter>().mesh = boxMesh;
                }
                else if (col is SphereCollider sphere && MeshFilterDB.TryGetValue("Sphere".ToLower(), out Mesh sphereMesh))
                {
                    qASCT.instantiated_mesh = Instantiate(_shape, Vector3.zero, Quaternion.identity, qASCT.transform);
                    qASCT.instantiated_mesh.transform.localPosition = sphere.center;
                    // All three axes take the radius, so a radius of 0.5 gives a local scale of
                    // (0.5, 0.5, 0.5).
                    qASCT.instantiated_mesh.transform.localScale = Vector3.one * sphere.radius;
                    
                    qASCT.instantiated_mesh.GetComponent<MeshFilter>().mesh = sphereMesh;
                }
                
            }
        }

        _shape = null;
    }

    public void HideColliders()
    {
        if (SingletonMB<GameManager>.Instance == null || SingletonMB<LocationManager>.Instance.VisibleRoom == null)
            return;

        var _gcObjects = SingletonMB<LocationManager>.Instance.VisibleRoom.gameObject.scene
            .FindObjectsWithInterface(typeof(QAShowColliderTag)).Select(c => c as QAShowColliderTag).ToArray();

        for (int i = 0; i < _gcObjects.Length; i++)
        {
            // The child mesh is destroyed first, then the tag component, so ShowColliders can tag
            // the collider again later.
            if (_gcObjects[i] != null && _gcObjects[i].instantiated_mesh != null)
                Destroy(_gcObjects[i].instantiated_mesh);
            if (_gcObjects[i] != null)
                Destroy(_gcObjects[i]);
        }
        
    }

    public void OnPlayerSpeedChange(float val)
    {
        GameManager.DevPlayerSpeed = val;
    }

    public void ToggleGodmode()
    {
        NoxCommandList.OswaldGodMode();
    }

    public void ToggleSpeedMode()
    {
        NoxCommandList.DoExtraSpeed();
    }

    public void ToggleEasyMode()
    {
       // Flips the stored value: 1 becomes 0, and 0 or any other value becomes 1.
       GlobalSave.Current.SetInt("FNAF/Dev/EasyMode", GlobalSave.Current.GetInt("FNAF/Dev/EasyMode", 0) == 1 ? 0 : 1);
    }

    public void ToggleSceneAndVersionDisplay()
    {
        // Inactive objects are included in the search, so a hidden display can be found and shown
        // again.
        var versionDisplay = FindObjectOfType<DevToolsCurrentVersionDisplay>(true).gameObject;
        var sceneDisplay = FindObjectOfType<DevToolsCurrentSceneDisplay>(true).gameObject;

        // Each display is flipped on its own, so if only one was active they stay out of step.
        versionDisplay.SetActive(!versionDisplay.activeSelf);
        sceneDisplay.SetActive(!sceneDisplay.activeSelf);
    }

    public void GeneratorTrip()
    {
        SingletonMB<GeneratorSystem>.Instance?.Trip();
    }

    public void GeneratorFix()
    {
        SingletonMB<GeneratorSystem>.Instance?.DoGeneratorPowered();
    }

    public void WinGame()
    {
        // An empty argument ends the game as a win; "-l" in LoseGame ends it as a loss.
        NoxCommandList.GameEnd("");
    }

    public void LoseGame()
    {
        NoxCommandList.GameEnd("-l");
    }

    public void AllLightsOn()
    {
        NoxCommandList.ToggleLight("on");
    }

    public void AllLightsOff()
    {
        NoxCommandList.ToggleLight("off");
    }

    public void AllLightsOnOffToggle()
    {
        allLightsOff = !allLightsOff;
        // Sends the new state, so successive calls alternate off, on, off.
        NoxCommandList.ToggleLight(allLightsOff ? "off" : "on");
    }

    public void LightsOnOffToggle()
    {
        lightsOff = !lightsOff;
        // Alternates off, on, off for the current room, independent of the all-lights state.
        NoxCommandList.ToggleLightCurrent(lightsOff ? "off" : "on");
    }

    public void CurrentRoomLightsOn()
    {
        NoxCommandList.ToggleLightCurrent("on");
    }

    public void CurrentRoomLightsOff()
    {
        NoxCommandList.ToggleLightCurrent("off");
    }

    public void AddBattery(float f)
    {
        // The battery amount is sent as text, formatted by float.ToString.
        NoxCommandList.AddBattery(f.ToString());
    }
    
    public void GoToTitle()
    {
        NoxCommandList.LoadScene("ScreenTitle");
    }

    public void WinMiniGame()
    {
        NoxCommandList.EditMinigame("");
    }

    public void ResetJumpscares()
    {
        NoxCommandList.ReadyScareOnce();
    }

    public void SetDifficulty(int i)
    {
        NoxCommandList.SetDifficulty(i);
    }

    public void SetBrightness()
    {
        NoxCommandList.SetBrightness(brightnessSlider.value);
    }

    public void UnlockEndgame(bool isOn)
    {
        // Turning on keeps an existing nonzero star count and sets 3 only when it was 0; turning
        // off resets it to 0.
        if (isOn)
        {
            if (GlobalSave.Current.GetInt("MaxStarsObtained", 0) == 0)
                GlobalSave.Current.SetInt("MaxStarsObtained", 3);

            endGameEvents?.OnEnableEvent();
        }
        else
        {
            GlobalSave.Current.SetInt("MaxStarsObtained", 0);
            endGameEvents?.OnDisableEvent();
        }

        // The changed star count is written out whichever way the toggle went.
        GameLoader.TrySaveGlobalSave();
    }

    public void ShowHidingDebugInfo()
    {
        // Flips the panel first, then reads its resulting active state, so the flag always matches
        // what the panel shows.
        HidingDebugInfo.SetActive(!HidingDebugInfo.activeInHierarchy);
        HidingLocationManager.isDebugMode = HidingDebugInfo.activeInHierarchy;
    }

    public void SetBonnieInactive()
    {
        NoxCommandList.SetBonnieInactive();
    }

    public void SetBonnieActive()
    {
        NoxCommandList.SetBonnieActive();
    }

    public void TriggerChase()
    {
        NoxCommandList.TriggerChase();
    }

    public void TriggerLure()
    {
        NoxCommandList.TriggerLure();
    }

    public void DebugSave()
    {
        // DebugSave and DebugLoad pass the same "20" argument.
        NoxCommandList.DebugSave("20");
    }

    public void DebugLoad()
    {
        NoxCommandList.DebugLoad("20");
    }

    public void ToggleSplashScreen()
    {
        // Any stored value other than 1, including an absent key read as 0, is treated as off and
        // set to 1.
        if (GlobalSave.Current.GetInt(SKIP_SPLASH_KEY, 0) == 1)
        {
            GlobalSave.Current.SetInt(SKIP_SPLASH_KEY, 0);
        }
        else
        {
            GlobalSave.Current.SetInt(SKIP_SPLASH_KEY, 1);
        }
    }

    public void ToggleFastTransition()
    {
        if (GlobalSave.Current.GetInt(FAST_TRANSITION_KEY, 0) == 1)
        {
            GlobalSave.Current.SetInt(FAST_TRANSITION_KEY, 0);
        }
        else
        {
            GlobalSave.Current.SetInt(FAST_TRANSITION_KEY, 1);
        }
    }

    #region Systems Debugging
    public void ToggleHeartrateDebug()
    {
        HeartRateSystem.showDebug = !HeartRateSystem.showDebug;
        
    }

    public void ToggleInsanityDebug()
    {
        BaseInsanitySystem.showDebug = !BaseInsanitySystem.showDebug;
    }

    public void ToggleNoiseDebug()
    {
        NoiseSystem.showDebug = !NoiseSystem.showDebug;
    }

    public void ToggleBatteryDebug()
    {
        BatterySystem.showDebug = !BatterySystem.showDebug;
    }
    
    public void ToggleGeneratorDebug() {
        GeneratorSystem.showDebug = !GeneratorSystem.showDebug;
    }

    public void ToggleAchievementDebug()
    {
        AchievementManager.showDebug = !AchievementManager.showDebug;
    }

    public void ToggleBreathingDebug()
    {
        // The flag is flipped before the event fires, so listeners already see the new state.
        BreathingSystem.showDebug = !BreathingSystem.showDebug;

        if (BreathingSystem.showDebug)
        {
            BreathingSystem.OnActivateDebug?.Invoke();
        }
        else
        {
            BreathingSystem.OnDeactivateDebug?.Invoke();
        }
    }

    public void ToggleDebugOverlay()
    {
        // The saved overlay flag is read after DebugOverlay runs, so the ranges are added or
        // removed to match whatever state that command left.
        NoxCommandList.DebugOverlay();

        if (GlobalSave.Current.GetInt("FNAFSettings/Debugging/Overlay", 0) == 1)
        {
            if (SingletonMB<GameManager>.Instance?.SpringBonnie)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.SpringBonnie?.gameObject,
                    QADetectTag.QAAnimatronicType.SpringBonnie, debugMaterial);
            }

            if (SingletonMB<GameManager>.Instance?.ChicaController)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.ChicaController?.GetChica?.gameObject,
                    QADetectTag.QAAnimatronicType.Chica, debugMaterial2);
            }

            if (SingletonMB<GameManager>.Instance?.PurpleBonnie)
            {
                InstantiateDetectionRange(SingletonMB<GameManager>.Instance.PurpleBonnie?.gameObject,
                    QADetectTag.QAAnimatronicType.PurpleBonnie, debugMaterial2);
            }
        }
        else
        {
            // Removes every QADetectTag and its mesh, including any added by Start.
            RemoveDetectionRange();
        }
    }

    public void ToggleDeveloperConsole()
    {
        Debug.developerConsoleVisible = !Debug.developerConsoleVisible;
    }
    #endregion

    #region Animatronics
    public void GetAllInsanityLevels()
    {
        if (insanityLevelsDropdown != null)
        {
            insanityLevelsDropdown.ClearOptions();
            // Enum.GetNames returns names in declaration order, so option i matches the i-th
            // declared InsanityLevels value.
            insanityLevelsDropdown.AddOptions(System.Enum.GetNames(typeof(InsanityLevels)).ToList());
        }
    }

    public void SetInsanityLevel()
    {
        // The dropdown index is cast straight to InsanityLevels, which gives the right level only
        // while the enum values run 0, 1, 2 in declaration order.
        SingletonMB<BaseInsanitySystem>.Instance.SetInsanityLevel((InsanityLevels)insanityLevelsDropdown.value);
    }

    /// <summary>
    /// Tags the target with a QADetectTag carrying the animatronic type and a child sphere mesh at
    /// its origin; this overload leaves the mesh at its own scale.
    /// </summary>
    public void InstantiateDetectionRange(GameObject targetAnimatronic, QADetectTag.QAAnimatronicType animatronicType, Material material)
    {
        GameObject _shape = new GameObject("Shape", typeof(MeshFilter));

        MeshRenderer _renderer = _shape.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        _renderer.material = material;
        _renderer.sortingLayerName = "Actor | Object";
        _renderer.sortingOrder = 0;

        // Without a "sphere" entry in MeshFilterDB, no tag is added and the target is left
        // unchanged.
        if (MeshFilterDB.TryGetValue("Sphere".ToLower(), out Mesh sphereMesh))
        {
            QADetectTag qADT = targetAnimatronic.AddComponent<QADetectTag>();
            qADT.animatronicType = animatronicType;
            qADT.instantiated_mesh = Instantiate(_shape, Vector3.zero, Quaternion.identity, qADT.transform);
            qADT.instantiated_mesh.transform.localPosition = Vector3.zero;

            qADT.instantiated_mesh.GetComponent<MeshFilter>().mesh = sphereMesh;
        }
    }

    /// <summary>
    /// Like the other overload but with no animatronic type; the sphere is scaled evenly by range,
    /// so range 3 gives a local scale of (3, 3, 3).
    /// </summary>
    public void InstantiateDetectionRange(GameObject targetAnimatronic, float range, Material material)
    {
        GameObject _shape = new GameObject("Shape", typeof(MeshFilter));

        MeshRenderer _renderer = _shape.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        _renderer.material = material;
        _renderer.sortingLayerName = "Actor | Object";
        _renderer.sortingOrder = 0;

        if (MeshFilterDB.TryGetValue("Sphere".ToLower(), out Mesh sphereMesh))
        {
            QADetectTag qADT = targetAnimatronic.AddComponent<QADetectTag>();
            qADT.instantiated_mesh = Instantiate(_shape, Vector3.zero, Quaternion.identity, qADT.transform);
            qADT.instantiated_mesh.transform.localPosition = Vector3.zero;
            qADT.instantiated_mesh.transform.localScale = Vector3.one * range;

            qADT.instantiated_mesh.GetComponent<MeshFilter>().mesh = sphereMesh;
        }
    }

    public void RemoveDetectionRange()
    {
        // The true argument includes inactive objects, so tags on disabled animatronics are
        // removed too.
        var _qAdetectionTags = FindObjectsOfType<QADetectTag>(true);

        for(int i = 0;  i < _qAdetectionTags.Length; i++)
        {
            if (_qAdetectionTags[i] != null)
            {
                if(_qAdetectionTags[i].instantiated_mesh != null)
                Destroy(_qAdetectionTags[i].instantiated_mesh);

                // The mesh is destroyed before the tag, since the tag holds the only reference
                // used here to find it.
                Destroy(_qAdetectionTags[i]);
            }
        }
    }
    #endregion

    public void AddItem(TMP_Dropdown Dropdown)
    {
        // Adds one of the selected item, using the option text as the item key.
        GameSave.Current.AddOwnedAmount(Dropdown.options[Dropdown.value].text, 1, Dropdown.options[Dropdown.value].text);
    }

    public void RemoveItem(TMP_Dropdown Dropdown)
    {
        // Sets the selected item's owned value to -1 rather than subtracting from it.
        GameSave.Current.SetOwnedItem(Dropdown.options[Dropdown.value].text, -1, Dropdown.options[Dropdown.value].text);
    }

    public void RemoveAllItems()
    {
        // Keys are copied to a list first, so the loop stays valid even if SetOwnedItem alters the
        // owned-items collection.
        var ownedItemsNames = GameSave.Current.GetOwnedItems().Keys.ToList();

        foreach (var itemName in ownedItemsNames)
        {
            GameSave.Current.SetOwnedItem(itemName, -1);
        }
    }

    public void InitializeObjectiveDropdownValues()
    {
        // Without a JumpState instance or container, the dropdown is left as it is.
        var _stateContainer = JumpState.Instance?.GetContainer();

        if (_stateContainer == null)
        {
            return;
        }

        foreach (var state in _stateContainer.stateList)
        {
            foreach (var questData in state.questDataList)
            {
                // One option per quest identifier across all states, appended to any options
                // already present.
                objectiveDropdown.options.Add(
                    new TMP_Dropdown.OptionData(){text = questData.identifier}
                );
            }
        }

        // Selects the first option so the caption shows a valid identifier.
        objectiveDropdown.value = 0;
    }

    public void OnPressedGoObjectiveDropdown()
    {
        // Uses the caption text, which shows the currently selected identifier, then jumps to it.
        JumpState.Instance?.SetObjectiveIdentifier(objectiveDropdown.captionText.text);
        JumpState.Instance?.Jump();
    }

    private void UpdateFreddyStats()
    {
        var _freddyDebugValues = SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior;
        if (_freddyDebugValues == null)
        {
            return;
        }
        // SetIsOnWithoutNotify syncs the toggle without calling SetFreddyUseDebugValues.
        freddyDebugValuesToggle.SetIsOnWithoutNotify(_freddyDebugValues.UseDebugValues);
        freddyPeekChanceInputField.text = _freddyDebugValues.PeekChance.ToString();
        freddyPeekDurationInputField.text = _freddyDebugValues.PeekDuration.ToString();
        freddyMaxCooldownInputField.text = _freddyDebugValues.PeekMaxInterval.ToString();
        freddyMinCooldownInputField.text = _freddyDebugValues.PeekMinInterval.ToString();
    }

    public void SetFreddyUseDebugValues(bool value)
    {
        // Marks the first-entry event complete and calls TryRun before changing the values, in
        // that order.
        GameSave.Current.EventsCompleted.Add("OnEntryFirstTime");
        SingletonMB<FreddyController>.Instance.TryRun();
        SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior.UseDebugValues = value;
        var _freddyDebugValues = SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior;
        if (_freddyDebugValues == null)
        {
            return;
        }
        // Values are re-initialized after UseDebugValues changes, and the fields are refreshed to
        // show the result.
        _freddyDebugValues.InitializeValues();
        freddyPeekChanceInputField.text = _freddyDebugValues.PeekChance.ToString();
        freddyPeekDurationInputField.text = _freddyDebugValues.PeekDuration.ToString();
        freddyMaxCooldownInputField.text = _freddyDebugValues.PeekMaxInterval.ToString();
        freddyMinCooldownInputField.text = _freddyDebugValues.PeekMinInterval.ToString();
    }

    public void SetFreddyPeekChance(string value)
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold a whole number;
        // the same holds for the three setters below.
        SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior.PeekChance = int.Parse(value);
    }
    
    public void SetFreddyPeekDuration(string value)
    {
        SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior.PeekDuration = int.Parse(value);
    }
    
    public void SetFreddyPeekMaxCooldown(string value)
    {
        SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior.PeekMaxInterval = int.Parse(value);
    }

    public void SetFreddyPeekMinCooldown(string value)
    {
        SingletonMB<GameManager>.Instance.FreddyController.FreddyBlockBehavior.PeekMinInterval = int.Parse(value);
    }

    /// <summary>
    /// Resets every ending-related item and event, then adds back those the selected ending needs,
    /// and loads the ending cutscene scene.
    /// </summary>
    public void LoadEnding()
    {
        // Clears both items to 0 and removes the secret, repair, arcade and Night5 ending events,
        // so each load starts from the same state.
        void CleanEnding()
        {
            GameSave.Current.SetOwnedItem("Hidden Dad Item", 0);
            GameSave.Current.SetOwnedItem("Strange Photo", 0);
            GameSave.Current.EventsCompleted.Remove("AcquireStrangePhoto");
            GameSave.Current.EventsCompleted.Remove("Secret/PartyCleanup");
            GameSave.Current.EventsCompleted.Remove("Secret/RebuildThem");
            GameSave.Current.EventsCompleted.Remove("Secret/GuardDuty");
            GameSave.Current.EventsCompleted.Remove("Secret/LeadThem");
            GameSave.Current.EventsCompleted.Remove("SaveThemRepair");
            GameSave.Current.EventsCompleted.Remove("HatGameRepair");
            GameSave.Current.EventsCompleted.Remove("9SlicedPuzzleRepair");
            GameSave.Current.EventsCompleted.Remove("HeftinGameRepair");
            GameSave.Current.EventsCompleted.Remove("FroggerMachineRepair");
            GameSave.Current.EventsCompleted.Remove("SkeeBallMachineRepair");
            GameSave.Current.EventsCompleted.Remove("GalagaMachineRepair");
            GameSave.Current.EventsCompleted.Remove("AsteroidsMachineRepair");
            GameSave.Current.EventsCompleted.Remove("Arcade/SaveThem MiniGame");
            GameSave.Current.EventsCompleted.Remove("Arcade/HatGame");
            GameSave.Current.EventsCompleted.Remove("Arcade/SlideyPiecePuzzle");
            GameSave.Current.EventsCompleted.Remove("Arcade/Helpules MiniGame");
            GameSave.Current.EventsCompleted.Remove("Arcade/RoadCrossing");
            GameSave.Current.EventsCompleted.Remove("Arcade/SkeeBall");
            GameSave.Current.EventsCompleted.Remove("Arcade/SpaceShooter");
            GameSave.Current.EventsCompleted.Remove("Arcade/CometShooter");
            
            GameSave.Current.EventsCompleted.Remove("Night5/SurviveEnding");
            GameSave.Current.EventsCompleted.Remove("Night5/BadEnding");
            GameSave.Current.EventsCompleted.Remove("Night5/NeutralEnding");
            GameSave.Current.EventsCompleted.Remove("Night5/GoodEnding");
            GameSave.Current.EventsCompleted.Remove("Night5/TrueEnding");
        }
        CleanEnding();
        // Points the tracked quest at the Night5 quest and sets its current step to 5 before the
        // scene loads.
        GameSave.Current.TrackingQuest = "Pizzeria/PIZ_Night5";
        QuestManager.TrackingQuest.CurrentStep = 5;
        var _endingListText = endingDropdown.options[endingDropdown.value].text;
        
        // "True Ending" restores the items and every cleared event except Secret/GuardDuty and the
        // Night5 events.
        if (_endingListText == "True Ending")
        {
            GameSave.Current.SetOwnedItem("Hidden Dad Item", 5);
            GameSave.Current.SetOwnedItem("Strange Photo", 1);
            GameSave.Current.EventsCompleted.Add("AcquireStrangePhoto");
            GameSave.Current.EventsCompleted.Add("Secret/PartyCleanup");
            GameSave.Current.EventsCompleted.Add("Secret/RebuildThem");
            GameSave.Current.EventsCompleted.Add("Secret/LeadThem");
            GameSave.Current.EventsCompleted.Add("SaveThemRepair");
            GameSave.Current.EventsCompleted.Add("HatGameRepair");
            GameSave.Current.EventsCompleted.Add("9SlicedPuzzleRepair");
            GameSave.Current.EventsCompleted.Add("HeftinGameRepair");
            GameSave.Current.EventsCompleted.Add("FroggerMachineRepair");
            GameSave.Current.EventsCompleted.Add("SkeeBallMachineRepair");
            GameSave.Current.EventsCompleted.Add("GalagaMachineRepair");
            GameSave.Current.EventsCompleted.Add("AsteroidsMachineRepair");
            GameSave.Current.EventsCompleted.Add("Arcade/SaveThem MiniGame");
            GameSave.Current.EventsCompleted.Add("Arcade/HatGame");
            GameSave.Current.EventsCompleted.Add("Arcade/SlideyPiecePuzzle");
            GameSave.Current.EventsCompleted.Add("Arcade/Helpules MiniGame");
            GameSave.Current.EventsCompleted.Add("Arcade/RoadCrossing");
            GameSave.Current.EventsCompleted.Add("Arcade/SkeeBall");
            GameSave.Current.EventsCompleted.Add("Arcade/SpaceShooter");
            GameSave.Current.EventsCompleted.Add("Arcade/CometShooter");
        } 
        else if (_endingListText == "Good Ending")
        {
            GameSave.Current.SetOwnedItem("Hidden Dad Item", 5);
            GameSave.Current.SetOwnedItem("Strange Photo", 1);
            GameSave.Current.EventsCompleted.Add("AcquireStrangePhoto");
        }
        
        // Traverse type is set to None before the cutscene scene is loaded.
        SingletonMB<LocationManager>.Instance.traverseType = LocationManager.TraverseType.None;
        NoxCommandList.LoadScene("Cine_PIZ_Night5_04_OswaldSavesDad");
    }

    public void ToggleEndingDebug()
    {
        EndGameCheckerOverlay.showDebug = !EndGameCheckerOverlay.showDebug;
    }

    public void LoadSelectedMinigame()
    {
        // The selected option's text is used as the scene name.
        NoxCommandList.LoadScene(minigamesDropdown.options[minigamesDropdown.value].text);
    }

    public void GoToPreviousRoom()
    {
        // Loads whatever scene name SceneFader holds as the previous one.
        NoxCommandList.LoadScene(SceneFader.PreviousSceneName);
    }
    
    public void ShowHint()
    {
        if(hintTracker != null)
        {
            hintTracker.DebugShowHint();
        }
    }

    public void GetAllItemsChecklist()
    {
        // Builds one toggle per database item, the same list GetAllItems shows, and appends to
        // existing rows on each call.
        var list = SingletonSO<ItemIconDatabase>.Instance.SpriteDatabase.ToList();

        for (int i = 0; i < list.Count; i++)
        {
            var g = Instantiate(itemToggleGameObject, itemChecklist);
            // Both the row's name and its label become the item ID; CheckItemChecklist and
            // EvaluateItemChecklist read the name as the save key.
            g.name = g.GetComponentInChildren<Text>().text = list[i].ID;
            g.SetActive(true);
        }
    }

    public void CheckItemChecklist(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // Phone, Ladder and Sketchbook gain one each time they are checked; every other item
            // is set to 99.
            if(string.Equals(toggle.name, "Phone") || string.Equals(toggle.name, "Ladder") || string.Equals(toggle.name, "Sketchbook"))
            {
                GameSave.Current.AddOwnedAmount(toggle.name, 1, toggle.name);
            }
            else
            {
                GameSave.Current.SetOwnedItem(toggle.name, 99, toggle.name);
            }
        }
        else
        {
            // Unchecking sets any item to 0, the Phone, Ladder and Sketchbook included.
            GameSave.Current.SetOwnedItem(toggle.name, 0, toggle.name);
        }
    }

    public void EvaluateItemChecklist()
    {
        var checklist = itemChecklist.GetComponentsInChildren<Toggle>();

        for (int i = 0; i < checklist.Length; i++)
        {
            // A row is shown checked when its owned amount is above 0, so a -1 from RemoveItem
            // shows as unchecked.
            if(GameSave.Current.GetOwnedAmount(checklist[i].name) > 0)
            {
                // SetIsOnWithoutNotify updates the row without calling CheckItemChecklist, so
                // syncing does not change the save.
                checklist[i].SetIsOnWithoutNotify(true);
            }
            else
            {
                checklist[i].SetIsOnWithoutNotify(false);
            }
        }
    }

    public void HidingMiniGameStart(GameObject hidingMiniGame)
    {
        HidingMinigame.ForceStartMiniGame(hidingMiniGame);
    }
}

/*
 * Builds and maintains the 3D models that show one unit on the map. Create instantiates each model
 * from Resources or from a cached mod import, then derives the state the other methods share from
 * the main model at index 0 and its children: turret and barrel lists, per-renderer material
 * copies, gun, cargo and damage points, and a plate. Renderers switch between shared materials
 * loaded from Memory under "type name_child name" keys and the component's own copies. The copies
 * carry fade alpha and skin textures, so Fade, SetAlpha and SetSkin move renderers onto them and
 * later return them to the shared ones. Clear and TurnToWreck give up the models, and
 * ChangeViewMode rescales them by focus state and scaling setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class UnitModels : UnitVisualStyle 
{
    /// <summary>
    /// Instantiated models in creation order; index 0 is the main model that turrets, barrels, the
    /// air shadow, wreck rotation and cargo scale are all read from.
    /// </summary>
    public List<GameObject> modelId = new List<GameObject>();
    /// <summary>
    /// Assigned only for air units whose main model has a direct child named "shadow".
    /// </summary>
    public AirShadow shadow;
    /// <summary>
        /// ControlPoints[0] = position
        /// Additional are combinations of turrets and guns
        /// </summary>
        public Transform[][] controlPoints;
    /// <summary>
    /// Children named "d" plus an integer, ordered by that integer; left null when no model has
    /// any, which the damage methods check for.
    /// </summary>
    public Transform[] damagePoints;
    /// <summary>
    /// Children named "c" plus an integer; slot i receives the miniature of the unit's i-th cargo
    /// entry.
    /// </summary>
    public Transform[] cargoPoints;
    /// <summary>
    /// Per-instance material copies, index-aligned with children; fade alpha and skin textures are
    /// written here and never into the shared materials.
    /// </summary>
    public Material[] materials;
    /// <summary>
    /// Transforms carrying a MeshRenderer or SkinnedMeshRenderer, in the same order as materials.
    /// </summary>
    public Transform[] children;
    public List<Transform> turrets = new List<Transform>();
    public List<Transform> barrels = new List<Transform>();
	public float moveTime;
	/// <summary>
	/// True once SetSkin has put the skin shader on the copies; while true, UseStoredMaterials
	/// keeps that shader instead of restoring the shared one. StoreMaterials and ClearSkin reset
	/// it.
	/// </summary>
	private bool skinWasSet;
    /// <summary>
    /// Set by Create per unit kind: air 2 and 2, uClass id 0 gets 1 and 4, all others 1 and 1.
    /// </summary>
    public float speedBonus = 1f;
    public float rotateBonus = 1f;

    /// <summary>
    /// Saves the visuals component which holds all non-generic methods.
    /// Storing these methods here allows easier customisation later on the path without affecting other classes.
    /// </summary>
    public override void Init(Unit unit, GameObject gameObject)
    {
        // Must run before Create, since every later step reads unit and transform.
        this.unit = unit;
        this.gameObject = gameObject;
        transform = gameObject.transform;
    }

    // UNITS ============================

    /// <summary>
    /// Creates the unit's model components. Mirrors plate section in UnitPlate
    /// </summary>
    public override void Create()
    {
        // Order matters: every following step reads modelId, UpdateCargo needs the cargoPoints
        // filled by GetControlPoints, and SetSkin writes into the materials array built by
        // StoreMaterials.
        CreateModels();
        StoreTurrets();
        StoreMaterials();
        GetControlPoints();
        CreatePlate();
        UpdateCargo();
        // Any non-zero classic facings setting, or a class with fixed facing, snaps the models
        // straight to finalRotation.
        if (Settings.classicUnitFacings != 0 || unit.state.unitType.uClass.fixedFacing)
        {
            SetToFinalRotation();
        }

        if (unit.state.unitType.category.IsCategory(App.categories.air))
        {
            speedBonus = 2f;
            rotateBonus = 2f;
        }
        else if (unit.state.unitType.uClass.id == 0)
        {
            speedBonus = 1f;
            rotateBonus = 4f;
        }
        else
        {
            speedBonus = 1f;
            rotateBonus = 1f;
        }
        // StoreMaterials has just reset skinWasSet, so an existing skin is applied again onto the
        // fresh material copies.
        if (unit.skin != null)
        {
            SetSkin(unit.skin);
        }

        SetGlow(Settings.unitGlow);
    }

    /// <summary>
    /// Clears and destroys exiting unit models.
    /// </summary>
    public override void Clear()
    {
        // Each glow component is told to Die before its model is destroyed.
        foreach (GameObject id in modelId)
        {
            if (id.GetComponent<HighlightedObject>() != null)
            {
                id.GetComponent<HighlightedObject>().Die();
            }
        }

        for (int i = 0; i < modelId.Count; i++) 
        {
            UnityEngine.Object.Destroy(modelId[i]);
        }

        modelId.Clear();
        turrets.Clear();
        barrels.Clear();

        controlPoints = null;
        damagePoints = null;
        cargoPoints = null;
        turrets.Clear();

        // SetToRotation may have turned the root itself for formation types, so the root is reset
        // to zero rotation before new models are built.
        gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        if (plate != null) 
        { 
            // The plate is a child of the root, not of a model, so it is destroyed on its own.
            UnityEngine.Object.Destroy(plate.gameObject);
        }
    }

    public void TurnToWreck()
    {
        // The models are moved under a new Wreck object rather than destroyed, keeping their
        // rotation and this component's material copies. Once modelId is cleared, a later Clear no
        // longer touches them.
        GameObject newob = new GameObject("Wreck");
        Wreck wreck = newob.AddComponent<Wreck>();
        wreck.hex = unit.state.prevHex;
        wreck.unitType = unit.unitTypeOnDeath;
        wreck.rotation = modelId[0].transform.rotation;
        wreck.materials = materials;

        foreach (GameObject go in modelId)
        {
            if (go.GetComponent<HighlightedObject>() != null)
            {
                go.GetComponent<HighlightedObject>().Die();
            }
            go.transform.parent = newob.transform;
            wreck.modelId.Add(go);
        }

        this.modelId.Clear();
        App.map.wreckManager.ScaleWrecks();
        GeneralUI.gameUI.UpdateUnitVisualsOnHex(unit.state.prevHex);
    }

    private void CreateModels()
    {
        // i advances only when a model is added, and the same i indexes both the type's model list
        // and modelId.
        int i = 0;

        foreach (string model in unit.state.unitType.model)
        {
            if(model != null)
            {
                modelId.Add(CreateModel(unit.state.unitType.model[i]));
                modelId[i].transform.parent = transform;
                i++;
            }
        }

        // Handle position by chassis + positional offset
        if (unit.state.unitType.category.IsCategory(App.categories.air))
        {
            // Air models are raised, pulled back and tilted 15 degrees about world X;
            // SetToRotation reapplies the same tilt after each rotation.
            modelId[0].transform.position += new Vector3(0f, 0.6f, -0.25f); // special air bump
            modelId[0].transform.Rotate(new Vector3(15f, 0f, 0f), Space.World);
            Transform shadowTransform = modelId[0].transform.Find("shadow");

            if (shadowTransform != null)
            {
                shadow = shadowTransform.GetComponent<AirShadow>();
                shadow.Init();

                shadowTransform.gameObject.layer = 11;
            }

            modelId[0].layer = 11;
        }
        else
        {
            // Each model's Vector2 offset maps x to world x and y to world z; for example (0.2,
            // -0.1) moves the model 0.2 along x and 0.1 toward negative z.
            for (int j = 0; j < modelId.Count; j++)
            {
                modelId[j].transform.position += new Vector3(unit.state.unitType.positionOffset[j].x, 0f, unit.state.unitType.positionOffset[j].y);
            }

            if (App.scenarioController.ready && App.map.modes.IsWorldMode()) // we are in a scenario and in WorldMode. Important to ensure the models rest on the terrain, but also not to run for non-existant terrains etc.
            {
                AdjustHeightToTerrain();
            }
        }
    }

    public override void AdjustHeightToTerrain()
    {
        // Only types with more than one model are snapped; each model keeps its x and z and takes
        // the terrain height there as its y.
        if (unit.state.unitType.model.Count > 1) // allows for humanoid
        {
            for (int j = 0; j < modelId.Count; j++)
            {
                modelId[j].transform.position = new Vector3(modelId[j].transform.position.x, Map.GetTerrainHeight(modelId[j].transform.position), modelId[j].transform.position.z);
            }
        }
    }

    /// <summary>
    /// Transform.Find with a plain name searches direct children only, so turrets and barrels must
    /// sit directly under the main model, apart from the "barrel" looked up under a single
    /// "turret".
    /// </summary>
    private void StoreTurrets()
    {
        turrets.Clear();
        barrels.Clear();
        Transform turret;

        // Accommodates 2-part models with a single "turret" as well as multiple turrets on other units
        Transform turretTransform = modelId[0].transform.Find("turret");
        if (turretTransform != null)
        {
            turrets.Add(turretTransform);
            Transform barrelTransform = turrets[0].transform.Find("barrel");
            if (barrelTransform != null)
            {
                barrels.Add(barrelTransform);
            }
        }
        else // default, Multi turrets
        {
            // Numbered turrets are gathered until the first missing index; with turret0, turret1
            // and turret3 present, only the first two are stored. Rear turrets follow in the same
            // way.
            int idx = 0;

            for (; ; idx++)
            {
                turretTransform = modelId[0].transform.Find("turret" + idx);
                if (turretTransform != null)
                {
                    turrets.Add(turretTransform);
                }
                else
                {
                    break;
                }
            }

            idx = 0;
            for (; ; idx++)
            {
                turretTransform = modelId[0].transform.Find("turretRear" + idx);

                if (turretTransform != null)
                {
                    turrets.Add(turretTransform);
                }
                else
                {
                    break;
                }
            }
        }

        // A "barrel" placed directly under the main model is added in both cases.
        turret = modelId[0].transform.Find("barrel");

        if (turret != null)
        {
            barrels.Add(turret);
        }
    }

    /// <summary>
    /// Stores original texture, then applies background texture.
    /// </summary>
    public void StoreMaterials()
    {
        // Inactive children are included, so renderers that are hidden now still get materials.
        List<Transform> kids = new List<Transform>();

        foreach (GameObject ob in modelId)
        {
            Transform[] unitChildren = ob.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in unitChildren)
            {
                if (child.GetComponent<Renderer>() != null)
                {
                    // The exact type comparison leaves out every other Renderer kind.
                    if (child.GetComponent<Renderer>().GetType() == typeof(MeshRenderer) || child.GetComponent<Renderer>().GetType() == typeof(SkinnedMeshRenderer))
                    {
                        kids.Add(child);

                        // With a mod loaded and no material yet cached under this key, a mod .tga
                        // named after the renderer's current main texture replaces that texture on
                        // the cached material, so every unit of the type shares it.
                        if (App.mod != null && Memory.LoadUnitMaterial(unit.state.unitType.name + "_" + child.gameObject.name) == null)
                        {
                            if (System.IO.File.Exists(App.mod.folder + "Units/Textures/" + child.GetComponent<Renderer>().material.mainTexture.name + ".tga"))
                            {
                                Material tempMat = Memory.LoadUnitMaterial(child.GetComponent<Renderer>().material, unit.state.unitType.name + "_" + child.gameObject.name, unit.state.unitType.category);
                                tempMat.mainTexture = LoadAsset.ModLoadTexture("Units/Textures/" + child.GetComponent<Renderer>().material.mainTexture.name + ".tga", true, false);
                            }
                        }
                    }
                }
            }
        }

        materials = new Material[kids.Count];
        children = new Transform[kids.Count];

        int i = 0;
        foreach (Transform child in kids)
        {
            // this version of using memory instantiates the material, allowing for component content to be saved in the material instance later
            Material mat = UnityEngine.Object.Instantiate<Material>(Memory.LoadUnitMaterial(child.GetComponent<Renderer>().material, unit.state.unitType.name + "_" + child.gameObject.name, unit.state.unitType.category));
            // The copies use the map's transparency shader; Fade and SetAlpha then change only
            // their colour alpha.
            mat.shader = App.map.unitTransparencyShader;
            materials[i] = mat;
            children[i] = child;
            i++;
        }

        // A fresh set of copies carries no skin yet, so skinWasSet is cleared before the shared
        // materials go back on.
        skinWasSet = false;
        UseGlobalMaterials();
    }

    public void UseStoredMaterials(bool currenctlyFading)
    {
        // When not fading, with no skin and the hex visible to the player's alliance, each copy
        // takes the shared material's shader back while keeping its own colour and textures.
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i] != null)
            {
                children[i].GetComponent<Renderer>().sharedMaterial = materials[i];

                if (!currenctlyFading && !skinWasSet && unit.state.hex.state.IsVisible(App.game.scenario.playerAlliance))
                {
                    children[i].GetComponent<Renderer>().sharedMaterial.shader = Memory.LoadUnitMaterial(GetLastLivingUnitTpe().name + "_" + children[i].gameObject.name).shader;
                }
            }
        }

        // Glow components hold material references, so they are rebuilt after every swap.
        foreach (GameObject ob in modelId)
        {
            HighlightedObject glow = ob.GetComponent<HighlightedObject>();

            if (glow != null)
            {
                glow.ReinitMaterials();
            }
        }
    }

    public void UseGlobalMaterials()
    {
        // A skinned unit keeps its own copies, because the skin textures exist only there.
        if(unit.skin != null)
        {
            UseStoredMaterials(false);
        }
        else
        {
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] != null)
                {
                    // Keys use the last living type, so a dead unit is drawn with its
                    // unitTypeOnDeath materials.
                    children[i].GetComponent<Renderer>().sharedMaterial = Memory.LoadUnitMaterial(GetLastLivingUnitTpe().name + "_" + children[i].gameObject.name);
                }
            }

            foreach (GameObject ob in modelId)
            {
                HighlightedObject glow = ob.GetComponent<HighlightedObject>();

                if (glow != null)
                {
                    glow.ReinitMaterials();
                }
            }
        }
    }

    public UnitType GetLastLivingUnitTpe()
    {
        if (unit.IsAlive())
        {
            return unit.state.unitType;
        }
        else
        {
            return unit.unitTypeOnDeath;
        }
    }

    /// <summary>
    /// METHOD iterates through all the model's children to get all turrets and weapon control points.
    /// </summary>
    private void GetControlPoints()
    {
        // Guns are collected per model, while cargo and damage points are pooled across all
        // models. A name counts when its first letter is the prefix and the rest parses as an
        // integer: "w2" gives key 2, "wing" is ignored, and a repeated key keeps the first part
        // found.
        List<Dictionary<int, Transform>> guns = new List<Dictionary<int, Transform>>();
        Dictionary<int, Transform> cargo = new Dictionary<int, Transform>();
        Dictionary<int, Transform> damage = new Dictionary<int, Transform>();

        int a = 0; // used to handle multiple gun models

        foreach (GameObject ob in modelId)
        {
            guns.Add(new Dictionary<int, Transform>());

            // iterate through all models children:
            Transform[] parts = ob.GetComponentsInChildren<Transform>(true); // previously hidden transforms would not be stored, so a bug occured when they were changed later on
            foreach (Transform part in parts)
            {
                int updatedKey;
                if (part.name.Substring(0, 1) == "w")
                {
                    if (Int32.TryParse(part.name.Substring(1), out updatedKey))
                    {
                        if (!guns[a].ContainsKey(updatedKey))
                        {
                            guns[a].Add(updatedKey, part); // "wx" form
                        }
                    }
                }
                if (part.name.Substring(0, 1) == "c")
                {
                    if (Int32.TryParse(part.name.Substring(1), out updatedKey))
                    {
                        if (!cargo.ContainsKey(updatedKey))
                        {
                            cargo.Add(updatedKey, part); // "cx" form
                        }
                    }
                }
                if (part.name.Substring(0, 1) == "d")
                {
                    if (Int32.TryParse(part.name.Substring(1), out updatedKey))
                    {
                        if (!damage.ContainsKey(updatedKey))
                        {
                            damage.Add(updatedKey, part);// "dx" form
                        }
                    }
                }
            }

            a++;
        }

        // Row i holds model i's root at [0] and gun key j at [j + 1]; for example w0 and w1 give
        // [root, w0, w1]. Keys are looked up as 0 to Count - 1, so they must be numbered from 0
        // with no gaps.
        controlPoints = new Transform[modelId.Count][];

        for (int i = 0; i < guns.Count; i++)
        {
            controlPoints[i] = new Transform[guns[i].Count + 1];
            controlPoints[i][0] = modelId[i].transform; // passed to allow destination by passing [i]
            for (int j = 0; j < guns[i].Count; j++)
            {
                controlPoints[i][j + 1] = guns[i][j];
            }
        }

        cargoPoints = new Transform[cargo.Count];

        for (int i = 0; i < cargo.Count; i++)
        {
            cargoPoints[i] = cargo[i];
        }

        // damagePoints keeps its previous value when no "d" points are found, which after Clear is
        // null.
        if (damage.Count > 0)
        {
            damagePoints = new Transform[damage.Count];

            for (int i = 0; i < damage.Count; i++)
            {
                damagePoints[i] = damage[i];
            }
        }
    }

    /// <summary>
    /// Attempts to find the key name in resources and create models.
    /// Creates a dynamic model if the prefab is not already loaded.
    /// This is an anticipated event due to memoery concerns.
    /// </summary>
    /// <param name="unitModel">Key name in prefabs dictionary of model.</param>
    /// <returns>The instantiated unit model.</returns>
    public GameObject CreateModel(string unitModel)
    {
        // The Resources prefab is preferred. Otherwise the model is imported once through
        // ModelImport, and the result is kept hidden and inactive in App.map.dynamicPrefabs under
        // its name. Each unit then gets an activated clone placed at the root.
        GameObject model = null;
        GameObject prefab = (GameObject)Resources.Load("Units/" + unitModel);

        if (prefab != null)
        {
            model = (GameObject)UnityEngine.Object.Instantiate(prefab, transform.position, transform.rotation);
        }
        else
        {
            if (App.map.dynamicPrefabs == null)
            {
                App.map.dynamicPrefabs = new Dictionary<string, GameObject>();
            }

            if (!App.map.dynamicPrefabs.ContainsKey(unitModel))
            {
                if (Application.isEditor)
                {
                    Debug.Log("Mod Model Import: " + unitModel);
                }

                if (App.map.dynamicPrefabs == null)
                {
                    App.map.dynamicPrefabs = new Dictionary<string, GameObject>();
                }

                ModelImport dM = new ModelImport();
                GameObject tempModel = dM.Start(unitModel, unit.state.unitType.category);
                tempModel.hideFlags = HideFlags.HideInHierarchy;
                // The cached template stays inactive so only its clones are ever shown.
                tempModel.SetActive(false);
                App.map.dynamicPrefabs.Add(unitModel, tempModel);
            }

            model = (GameObject)UnityEngine.Object.Instantiate(App.map.dynamicPrefabs[unitModel], transform.position, transform.rotation);
            model.SetActive(true);
            model.transform.position = transform.position;
            model.transform.rotation = transform.rotation;
        }

        return model;
    }

    /// <summary>
    /// Creates a unit plate and passes it a reference to the unit.
    /// </summary>
    public void CreatePlate()
    {
        // The plate sits 0.07 above and 0.37 toward negative z from the root; ResetPlateTransform
        // must use the same offsets.
        GameObject newPlate = UnityEngine.Object.Instantiate(App.map.unitPlate, new Vector3(transform.position.x, transform.position.y + 0.07f, transform.position.z - 0.37f), Quaternion.identity);
        newPlate.transform.parent = transform;
        plate = newPlate.GetComponent<UnitPlate>();
        plate.Init(unit);
    }

    /// <summary>
    /// This sets the transform position of the plate to one in relation to the unit the plate is created so it remains in view.
    /// When attached as a child, it will rotate EXACTLY with the unit, leaving the plate with random facing as it rotates. 
    /// </summary>
    public void ResetPlateTransform()
    {
        // It is repositioned and turned to face the camera, because formation rotation turns the
        // root that the plate hangs from.
        if (plate != null)
        {
            plate.transform.position = new Vector3(transform.position.x, transform.position.y + 0.07f, transform.position.z - 0.37f);
            plate.FaceCamera();
        }
    }

    // ANIMATION ============================

    /// <summary>
    /// Controls fading in/out of models (and plates).
    /// </summary>
    public override void Fade(int direction, float speed)
    {
        // Called every frame; the swap to the copies and the plate setup run only on the frame
        // where the direction changes.
        fadeSpeed = speed;

        if (direction == 1 && fadeOut == true) // fading in
        {
            fadeOut = false;
            UseStoredMaterials(true);

            plate.PrepareFade(direction, speed);
        }
        else if (direction == -1 && fadeOut == false) // fading out
        {
            fadeOut = true;
            UseStoredMaterials(true);

            plate.PrepareFade(direction, speed);
        }

        // For example speed 2, deltaTime 0.016 and direction -1 lower alpha by 0.032 per frame, so
        // a fade from 1 to 0 takes about 31 frames.
        alpha += direction * fadeSpeed * Time.deltaTime;

        for (int i = 0; i < materials.Length; i++)
        {
            // White with the new alpha replaces any tint in the copies.
            materials[i].color = new Color(1f, 1f, 1f, alpha);
        }

        // At either end alpha is pinned: a finished fade-out with strength at or below zero clears
        // weapon effects and hides the unit, and a finished fade-in goes back to the shared
        // materials.
        if (alpha >= 1f || alpha <= 0f)
        {
            if (fadeOut == true)
            {
                alpha = 0f;
                if (unit.state.strength <= 0)
                {
                    unit.visuals.DestroyWeaponEffects();
                    unit.Hide();
                }
            }
            else
            {
                alpha = 1f;
                UseGlobalMaterials();
            }
        }
    }

    public override void SetAlpha(float alpha)
    {
        // Full opacity uses the shared materials; any other value switches to the copies and
        // writes the alpha straight into them.
        if (alpha == 1f)
        {
            fadeOut = false;
            UseGlobalMaterials();
        }
        else
        {
            fadeOut = true;
            UseStoredMaterials(true);
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i].color = new Color(1f, 1f, 1f, alpha);
            }
        }

        if (alpha == 0f)
        {
            unit.visuals.DestroyWeaponEffects();
        }

        // The plate always follows the same alpha, and the stored alpha is what SetGlow later
        // checks.
        plate.SetAlpha(alpha);
        this.alpha = alpha;
    }

    /// <summary>
    /// Applies the correct glow effect to pertinent unit parts.
    /// Glow effect is not given if the unit is currently fading.
    /// </summary>
    /// <param name="unitGlow"></param>
    public override void SetGlow(int unitGlow)
    {
        foreach (GameObject ob in modelId) // glow is applied to all units, but we only get the smoke from the first model (the main one) - still reads as 1 unit
        {
            // A missing glow component is added first, even when the mode then removes it.
            HighlightedObject glow = ob.GetComponent<HighlightedObject>();
            if (glow == null)
            {
                glow = ob.AddComponent<HighlightedObject>();
            }

            if (unitGlow == 0)
            {
                if (glow != null)
                {
                    UnityEngine.Object.Destroy(glow);
                }
            }
            else if (unitGlow == -1)
            {
                if (glow != null)
                {
                    glow.ConstantOff();
                }
            }
            else//glow mode other than OFF
            {
                // Mode 3 uses the alliance colour and 2 the default colour; any other positive
                // mode glows only where the hex terrain or its first decoration is marked as
                // glowing. Invisible or dead units never glow.
                if (alpha > 0f && !unit.IsDead())// also shouldn't glow if the model is just a wreck 
                {
                        if (unitGlow == 3) // Team Unit Glow - Default
                        {
                            glow.ConstantOn(unit.faction.alliance.color);
                        }
                        else if (unitGlow == 2) // Base Colour
                        {
                            glow.ConstantOn(HighlightingEffect.defaultColour);
                        }
                        else if (unit.state.hex.GetTerrainTypeStats(App.game.actualGameState).glow || (unit.state.hex.decorations.Count > 0 && unit.state.hex.decorations[0].type.glow)) // Smoke Glow
                        {
                            glow.ConstantOn(HighlightingEffect.defaultColour);
                        }
                        else // Smoke Glow - off
                        {
                            glow.ConstantOff();
                        }
                }
                else
                {
                    glow.ConstantOff();
                }
            }
        }
    }

    // UNIT =========================

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Cargo capacity is dynamic.
    /// Removes current cargo, then re/adds from the cargo point transform as existing objects.
    /// </summary>
    public override void UpdateCargo()
    {
        // Problem: With multiple 'c' children we need these children to remain in order to change cargo icons (0, 1, etc)
        for (int i = 0; i < cargoPoints.Length; i++)
        {
            // Each point loses its first child, the miniature that the loop below adds.
            // DestroyImmediate removes it at once, so childCount is already accurate if this runs
            // again in the same frame.
            if (cargoPoints[i].childCount > 0)
            {
                if (cargoPoints[i].parent.GetComponent<HighlightedObject>() != null)
                {
                    if (cargoPoints[i].parent.GetComponent<HighlightedObject>() != null)
                    {
                        cargoPoints[i].parent.GetComponent<HighlightedObject>().ReinitMaterials();
                    }
                }
                UnityEngine.Object.DestroyImmediate(cargoPoints[i].GetChild(0).gameObject);
            }
        }

        // Only points with a matching cargo entry that has a non-empty miniature get a model from
        // Resources "Units/Cargo/".
        for (int i = 0; i < cargoPoints.Length; i++)
        {
            if (unit.state.cargo.Count > i && unit.state.cargo[i].state.unitType.miniature != null && unit.state.cargo[i].state.unitType.miniature != string.Empty)
            {
                GameObject m = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Units/Cargo/" + unit.state.cargo[i].state.unitType.miniature), cargoPoints[i].position, cargoPoints[i].rotation);
                
                m.transform.parent = cargoPoints[i];
                // The miniature scales with the main model; a main scale of 0.5 halves it.
                m.transform.localScale = m.transform.localScale * modelId[0].transform.localScale.x;
            }
        }
    }

    // Models and Plates have different rotations to accommodate - change one, change the other
    // rotatePlate used to be hard coded, such as with plates.rotation = quat(0, angle..). Now uses the rotateplate in unitplate.pfb, set in context menu of the prefab
    public override void SetToRotation(float angle)
    {
        // A dead unit is rotated by its death type's rules, matching the materials it now shows.
        UnitType which = unit.state.unitType;

        if (unit.IsDead())
        {
            which = unit.unitTypeOnDeath;
        }

        finalRotation = angle;

        // Formation types turn the root, and with it the plate; other types turn each model and
        // leave the root and plate still.
        if(which.rotateFormation)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
            ResetPlateTransform();
        }
        else
        {
            foreach(GameObject ob in modelId)
            {
                ob.transform.rotation = Quaternion.Euler(new Vector3(0f, angle, 0f));

                // The Euler assignment wipes the 15 degree air tilt from CreateModels, so it is
                // applied again.
                if (which.category.id == 2) // air is rotated forward
                {
                    ob.transform.Rotate(new Vector3(15f, 0f, 0f), Space.World);
                }
            }
        }
    }

    public void SetDamageEffects()
    {
        // Only the first damage point is used. With wounds of 30 or more, fire is added only when
        // exactly one child is already present. With 10 to 29, smoke is added to an empty point,
        // or the second child is extinguished when there are two. Below 10, every child is
        // extinguished. Tracing one unit: 15 wounds add smoke, 35 add fire, and dropping back to
        // 15 enables the extinguisher on the fire.
        if (!unit.state.unitType.submerged && damagePoints != null)//check if was submerged
        {
            if (unit.state.wounds > 29)
            {
                if (damagePoints.Length > 0 && damagePoints[0].childCount == 1)
                {
                    App.map.effectManager.PlayEffect("SmallFire", damagePoints[0], new List<int>());
                }
            }
            else if (unit.state.wounds > 9)
            {
                if (damagePoints.Length > 0)
                {
                    if (damagePoints[0].childCount == 0)
                    {
                        App.map.effectManager.PlayEffect("SmallSmoke", damagePoints[0], new List<int>());
                    }
                    else if (damagePoints[0].childCount == 2)
                    {
                        damagePoints[0].GetChild(1).GetComponent<FireExtinguisher>().enabled = true;
                    }
                }
            }
            else
            {
                if (damagePoints.Length > 0)
                {
                    foreach (Transform dmg in damagePoints[0])
                    {
                        dmg.GetComponent<FireExtinguisher>().enabled = true;
                    }
                }

            }
        }
    }

    public void RotateDamageEffects()
    {
        // Each effect is reset to world identity rotation so it stays upright however the model
        // has turned.
        if (damagePoints != null && damagePoints.Length > 0)
        {
            foreach (Transform dmg in damagePoints)
            {
                foreach (Transform child in dmg)
                {
                    child.rotation = Quaternion.identity;
                }
            }
        }
    }

    // SKINNING ============================

    public override void SetSkin(Skin skin)
    {
        // The skin is stored before the checks, so UseGlobalMaterials then uses the copies even
        // for transports, class id 0 or a mismatched category, where no skin textures are applied.
        unit.skin = skin;

        if(unit.state.unitType.transportAir || unit.state.unitType.transportNaval || unit.state.unitType.id == App.defaultTransportRail.id)
        {
            return;
        }
        else if (unit.state.unitType.uClass.id == 0) // do not apply skin to infantry
        {
            return;
        }
        else if(skin.category.id != unit.state.unitType.category.id)
        {
            return;
        }

        // The mask is looked up by the main model's name; without it, no shader or texture changes
        // are made.
        Texture2D maskTex = Memory.LoadUnitSkinMask(unit.state.unitType.model[0]);

        if (maskTex == null)
        {
            Debug.Log("Mask does not exist: " + unit.state.unitType.model[0]);
            return;
        }

        for (int i = 0; i < materials.Length; i++)
        {
            // Only the copies change shader and textures, so the shared materials stay unskinned.
            materials[i].shader = App.map.shaderUnitLandSkinned;
            materials[i].SetTexture("_MaskTex", maskTex);
            materials[i].SetTexture("_SkinTex", skin.texture);
        }

            skinWasSet = true;
        UseStoredMaterials(false);
    }

    public override void ClearSkin()
    {
        // The copies keep the skinned shader until StoreMaterials rebuilds them; from now on only
        // the shared materials are shown.
        unit.skin = null;
        skinWasSet = false;
        UseGlobalMaterials();
    }

    // ======

    /// <summary>
    /// Makes models/plates visible or invisible; scales in/out not needed here as we have to pass to VisualsComponent class anyway (Needed for Vehicles only - Air Units are always the same unless focused) 
    /// </summary>
    /// <param name="field"></param>
    public override void ChangeViewMode(int field, bool forceRefresh)
    {
        // units[1 - field] is the unit in the other field of the same hex. When that unit is
        // visible or can be seen, or in the editor or with split fields, this unit is focused only
        // when the requested field is its own; otherwise it is always focused. If the focus state
        // is unchanged, nothing is rescaled unless forceRefresh is set.
        if (!unit.IsDeployed())
        {
            return;
        }

        // determines focus state by checking if the enemy unit is visible
        if (App.mode == App.modes.editor || Settings.splitFields 
            || (unit.state.hex.state.units[1 - unit.state.unitType.field] != null 
            && (GameLOS.IsUnitVisible(unit.state.hex.state.units[1 - unit.state.unitType.field], App.game.scenario.playerAlliance, App.game.actualGameState)
            || GameLOS.CanUnitBeSeen(unit.state.hex.state.units[1 - unit.state.unitType.field], App.game.scenario.playerAlliance, App.game.actualGameState))))
        {
            if (field == unit.state.unitType.field)
            {
                if (unit.visuals.focused && !forceRefresh)
                {
                    return;
                }
                unit.visuals.focused = true;
            }
            else
            {
                if (!unit.visuals.focused && !forceRefresh)
                {
                    return;
                }
                unit.visuals.focused = false;
            }
        }
        else
        {
            if (unit.visuals.focused && !forceRefresh)
            {
                return;
            }
            unit.visuals.focused = true;
        }

        // Setting 1 blends by zoom, for example largeScaleFactor 1.5 at zoomPercentage 0.4 gives 1
        // + 0.5 × 0.4 = 1.2; setting 2 uses the full factor, and any other value uses 1.
        float factor = 1f;
        if(Settings.unitScaling == 1) // Legacy
        {
            factor = 1f + (Map.largeScaleFactor - 1f) * App.map.cameraControl.zoomPercentage;
        }
        else if(Settings.unitScaling == 2) // Always Large
        {
            factor = Map.largeScaleFactor;
        }

        // Focused models use each kind's max size times the factor; unfocused models use the min
        // size with no factor.
        if (unit.visuals.focused)
        {
            if (!unit.state.unitType.category.IsCategory(App.categories.air))
            {
                unit.visuals.focused = true;
                if (unit.state.unitType.chassis.humanoid)
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.infantryMaxSize * factor;
                    }
                }
                else if (unit.state.unitType.category.IsCategory(App.categories.naval))
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.navalMaxSize * factor;
                    }
                }
                else
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.landMaxSize * factor;
                    }
                }
            }
            else
            {
                foreach (GameObject ob in modelId)
                {
                    ob.transform.localScale = Vector3.one * Map.airMaxSize * factor;
                }

                // The shadow is refreshed once after each rescale.
                Transform shadowTransform = modelId[0].transform.Find("shadow");
                if (shadowTransform != null)
                {
                    shadowTransform.GetComponent<AirShadow>().UpdateOnce();
                }
            }
        }
        else
        {
            if (unit.state.unitType.category.IsCategory(App.categories.air))
            {
                foreach (GameObject ob in modelId)
                {
                        ob.transform.localScale = Vector3.one * Map.airMinSize;
                }
                

                Transform shadowTransform = modelId[0].transform.Find("shadow");
                if (shadowTransform != null)
                {
                    shadowTransform.GetComponent<AirShadow>().UpdateOnce();
                }
            }
            else
            {
                if (unit.state.unitType.chassis.humanoid)
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.infantryMinSize;
                    }
                }
                else if (unit.state.unitType.category.IsCategory(App.categories.naval))
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.navalMinSize;
                    }
                }
                else
                {
                    foreach (GameObject ob in modelId)
                    {
                        ob.transform.localScale = Vector3.one * Map.landMinSize;
                    }
                }
            }
        }

        // Plates are hidden when an unfocused unit shares its hex with one in the other field, or
        // when the player's alliance cannot see the unit.
        if ((!unit.visuals.focused && unit.state.hex.state.units[1 - unit.state.unitType.field] != null) || !GameLOS.IsUnitVisible(unit, App.game.scenario.playerAlliance, App.game.actualGameState))
        {
            unit.visuals.HidePlates();
        }
        else
        {
            unit.visuals.ShowPlates();
        }
    }
}

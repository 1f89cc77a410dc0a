using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class EffectManager
{
    /// <summary>
    /// Static lists are shared by every EffectManager instance.
    /// </summary>
    public static List<EffectSequence> effectSequences = new List<EffectSequence>(); //the easy way to pass effects from effectsequence.txt
    public static List<Effect> effects = new List<Effect>(); //the easy way to pass individual effects
    public Dictionary<string, GameObject> effectVisuals = new Dictionary<string, GameObject>(); //all the effect game objects loaded from prefabs\effects
    private Transform folder;//temporary folder for effectPlayers
    public GameObject parachute;//parachute from completely falling damaged planes
    public bool damageEffectDisabled;//for scenario editor

    /////////////////////////////////
    //constructor
    public EffectManager()
    {
        folder = new GameObject("effectSequences").transform;
        // "Scenario/Map" must exist when the manager is built, or Find returns null and this
        // throws.
        folder.parent = GameObject.Find("Scenario/Map").transform;

        // Default effects go in first, so the counter or model set adds to them in the same
        // dictionary.
        LoadDefaultEffects();
        if (Settings.enableCounters)
            LoadCounterEffects();
        else
            LoadModelEffects(); 
    }


    /////////////////
    //LOADING
    //
    /////////////////
    public void LoadDefaultEffects()
    {
        Object[] defaultEffects = Resources.LoadAll("Prefabs/Effects/Default", typeof(GameObject));
        foreach (Object effect in defaultEffects)
        {
            // Dictionary.Add throws on a duplicate, so prefab names must be unique within Default
            // and between Default and the Counter set.
            effectVisuals.Add(effect.name, (GameObject)effect);
        }
    }

    public void LoadModelEffects()
    {   //we make a seperate folder for the high quality effects!  means the resource.loadall doesnt load both LQ and HQ versions of each effect
        //we then can use the effect quality setting to choose which effects to load!
        if (Settings.effectQuality != 0)
        {
            Object[] HQEffects = Resources.LoadAll("Prefabs/Effects/Models/High", typeof(GameObject));
            foreach (Object effect in HQEffects)
            {
                Debug.Log("loaded HQ effect " + effect.name);
                effectVisuals.Add(effect.name, (GameObject)effect);
            }
        }
        // With quality above 0 the high versions are already registered, so same-named entries
        // here are skipped. With quality 0 a repeated name overwrites the earlier entry instead.
        Object[] effects = Resources.LoadAll("Prefabs/Effects/Models", typeof(GameObject));
        for (int i = 0; i < effects.Length; i++)
        {
            Object effect = effects[i];
            if (!effectVisuals.ContainsKey(effect.name))
            {
                effectVisuals.Add(effect.name, (GameObject)effect);
            }
            else //allow overwriting of the hq effects if the LQ effect setting is true
            {
                if(Settings.effectQuality == 0)
                {
                    Debug.Log("loaded LQ effect " + effect.name);
                    effectVisuals[effect.name] = (GameObject)effect;
                }
            }
        }

        // A "Parachute" prefab must be among the loaded effects or this throws. The counter set
        // never assigns it, so parachute stays null there.
        parachute = effectVisuals["Parachute"];
    }

    public void LoadCounterEffects()
    {
        Object[] effects = Resources.LoadAll("Prefabs/Effects/Counter", typeof(GameObject));
        for (int i = 0; i < effects.Length; i++)
        {
            Object effect = effects[i];
            effectVisuals.Add(effect.name, (GameObject)effect);
        }
    }

    //PlayModelAnimation will start an animation or change to a new animation
    //if the length is negative, it will start at a random point in its length
    public void PlayModelAnimation(Transform model, string animation, float length)
    {//if nothing is playing the animation is started, otherwise it is crossfaded in
        // The model needs an Animation component. When nothing plays, length is ignored and the
        // clip starts at once.
        if (!model.GetComponent<Animation>().isPlaying)
        {
            AnimationClip clip = (AnimationClip)Resources.Load("Animations/" + animation);
            model.GetComponent<Animation>().AddClip(clip, animation);
            model.GetComponent<Animation>().clip = clip;
            model.GetComponent<Animation>().Play(animation);
        }
        else
        {
            AnimationClip clip = (AnimationClip)Resources.Load("Animations/" + animation);
            model.GetComponent<Animation>().AddClip(clip, animation);
            if (length >= 0)
                model.GetComponent<Animation>().CrossFade(animation, length);
            else
            {
                // A negative length picks a random start time and always uses a fixed 0.3 second
                // fade.
                model.GetComponent<Animation>()[animation].time = Random.Range(0, model.GetComponent<Animation>()[animation].length);
                model.GetComponent<Animation>().CrossFade(animation, 0.3f);
            }
        }
    }


    ////////////////////////////////
    //EffectSequencePlayers
    //
    ////////////////////////////////
    public EffectSequencePlayer StartEffectSequencePlayer(EffectSequence effectSequence, Transform[][] controlPoints, List<int> data)
    { return StartEffectSequencePlayer(effectSequence, controlPoints, 0, data); }

    public EffectSequencePlayer StartEffectSequencePlayer(EffectSequence effectSequence, Transform[][] controlPoints, int controlPointOffset, List<int> data)
    {
        GameObject esp = new GameObject("EffectSequencePlayer");
        // Players live under the shared folder so they stay beneath the map.
        esp.transform.parent = folder;
        EffectSequencePlayer effectSequencePlayer = esp.AddComponent<EffectSequencePlayer>();
        effectSequencePlayer.effectSequence = effectSequence;
        effectSequencePlayer.controlPoints = controlPoints;
        effectSequencePlayer.controlPointOffset = controlPointOffset;
        effectSequencePlayer.data = data;
        effectSequencePlayer.Play();

        return effectSequencePlayer;
    }

    ///////////////////////////////
    //Play
    //
    // call this to get the visuals to do something, can be a number of effects that are found as an effect sequence
    //
    // there were a lot of different ways to call PlayEffect, so it calls each other to get it all done with
    ///////////////////////////////
    public void PlayDamageText(int effectId, Vector3 position, Quaternion rotation, string text, Color color)
    {
        // Only damage text honours this flag; value text is always shown.
        if (!damageEffectDisabled)
        {
            GameObject damageEffect = Object.Instantiate(effectVisuals["DamageText"], position, rotation) as GameObject;
            damageEffect.GetComponent<TextMesh>().text = text;
            damageEffect.GetComponent<MeshRenderer>().material.color = color;
        }
    }

    public void PlayValueText(int effectId, Vector3 position, Quaternion rotation, string text)
    {
        GameObject valueEffect = Object.Instantiate(effectVisuals["ValueText"], position, rotation) as GameObject;
        valueEffect.GetComponent<TextMesh>().text = text;
    }

    public void PlayEffect(string name, Transform parent, List<int> data)
    { PlayEffect(GetEffectByName(name), parent, Vector3.zero, data); }
    public void PlayEffect(string name, Vector3 position, List<int> data)
    {PlayEffect(GetEffectByName(name), null, position, data);}
    public void PlayEffect(Effect effect, Transform parent, List<int> data)
    { PlayEffect(effect, parent, Vector3.zero, data); }
    public void PlayEffect(Effect effect, Vector3 position, List<int> data)
    { PlayEffect(effect, null, position, data); }

    /// <summary>
    /// Each index j is one entry, and type, effect and attribute are parallel lists that must be at
    /// least as long as type. A null effect, as from an unknown name in the string overloads,
    /// throws here.
    /// </summary>
    public void PlayEffect(Effect effect, Transform parent, Vector3 position, List<int> data)
    {   for (int j = 0; j < effect.type.Count; j++)
        {	/////create all new effects here
            if (effect.type[j] == 2 || effect.type[j] == 5)//sfx
            {
                {   //don't play sound in intro
                    // continue skips only this sound entry; the later entries of the same effect
                    // still play.
                    if (!App.scenarioController.ready) continue;


                    GameObject audioEffect = Object.Instantiate(effectVisuals["AudioEffect"]) as GameObject; //make audio sound

                    //get audio source to play from
                    if (parent != null)
                    {
                        audioEffect.transform.position = parent.position;
                        audioEffect.transform.parent = parent;
                    }
                    else
                    { audioEffect.transform.position = position; } //get position from paramater

                    //match sound to effect

                    string effectSound = effect.effect[j];
                    //if effect sound name contains [#] it means it is a random selection with '#' as the upper number
                    //so we need to remove the [#] and add a random number from 1 to '#' to the end of the name
                    //EFFECTNAME## "cos if it's a one-digit number, it's still need to be two numbers"
                    if (effectSound.EndsWith("]"))
                    {
                        // A name ending in "]" must hold "[" and an integer between them, or
                        // IndexOf gives -1 and Substring or int.Parse throws. Example: "Shot[3]"
                        // has "[" at index 4 and length 7, so it reads 7 - 4 - 2 = 1 character,
                        // "3", and the name becomes "Shot".
                        int count = int.Parse(effectSound.Substring(effectSound.IndexOf("[") + 1, effectSound.Length - effectSound.IndexOf("[") - 2));
                        effectSound = effectSound.Substring(0, effectSound.IndexOf("["));

                        // The integer Random.Range excludes its upper bound, so count + 1 makes
                        // the top value possible. "Shot[3]" gives 1 to 3, padded to
                        // "Shot01".."Shot03", while 12 stays "Shot12".
                        count = Random.Range(1, count + 1);
                        if (count < 10)
                            effectSound += "0";
                        effectSound += count;
                    }

                    if (App.mod != null && File.Exists(App.mod.folder + "Sounds/" + effectSound + ".wav"))
                    {
                        audioEffect.GetComponent<AudioSource>().clip = Memory.LoadSFX(App.mod.folder + "Sounds/" + effectSound + ".wav", true, false);
                    }


                    // The built-in combat sound is the fallback, used only while no clip has been
                    // set by the mod file or by the prefab itself.
                    if (audioEffect.GetComponent<AudioSource>().clip == null)
                    {
                        audioEffect.GetComponent<AudioSource>().clip = Memory.LoadSFX("Sound/Combat/" + effectSound, true, true);
                    }

                    //apply some basic effects, add "cleanness"
                    if (effect.type[j] == 2)//sfx
                    {   //pitch variation
                        // Integer Random.Range(9, 15) yields 9..14, so pitch lands between 0.9 and
                        // 1.4. Only type 2 is varied; type 5 keeps the prefab pitch.
                        audioEffect.GetComponent<AudioSource>().pitch = Random.Range(9, 15) / 10f;
                    }


                    //apply attributes to the sfx
                    if (effect.attribute[j] != 1)
                    { audioEffect.GetComponent<AudioSource>().volume = effect.attribute[j]; }
                }
            }
            else if (effect.type[j] == 3)//recoil
            {
                // Recoil needs a non-null parent that has its own parent; the Barrel is looked up
                // on the grandparent.
                if (parent.parent.name == "barrel" && parent.parent.GetComponent<Barrel>() != null)
                { parent.parent.GetComponent<Barrel>().StartRecoil(); }
            }
            else if (effect.type[j] == 4)//anim
            {
                string animationName = effect.effect[j];
                //remove extraCount specified where applicable
                if (animationName.EndsWith("]"))
                {
                    // Same bracket rule as for sounds, so "Fire[2]" plays "Fire01" or "Fire02".
                    int extraCount = int.Parse(animationName.Substring(animationName.IndexOf("[") + 1, animationName.Length - animationName.IndexOf("[") - 2));
                    animationName = animationName.Substring(0, animationName.IndexOf("["));

                    extraCount = Random.Range(1, extraCount + 1);
                    if (extraCount < 10)
                        animationName += "0";

                    animationName += extraCount;
                }

                // The attribute is the crossfade length here; a negative value means a random
                // start point.
                PlayModelAnimation(parent, animationName, effect.attribute[j]);
            }
            else if (effect.type[j] == 6)//independent with rotation
            {
                // Type 6 needs data[0] to be a unit id; an empty data list throws here.
                Unit unit = App.game.scenario.GetUnitById(data[0], App.game.actualGameState);

                GameObject effectObject = null;

                Quaternion rotation = Quaternion.identity;//the rotation of the object either the default, or the rotation of the parameter if provided

                if (parent != null)
                {
                    // A parent overrides the position argument and supplies the rotation.
                    position = parent.position;
                    rotation = parent.rotation;
                }

                //choose effect as it doesn't work unless it starts where the effect is played not following anything else
                if (unit != null)
                {
                    if (unit.state.unitType.category.id == 0)//land
                        effectObject = Object.Instantiate(effectVisuals["RotationEffectLand"], position, rotation) as GameObject;
                    else if (unit.state.unitType.category.id == 1)//naval
                        effectObject = Object.Instantiate(effectVisuals["RotationEffectNaval"], position, rotation) as GameObject;
                    else if (unit.state.unitType.category.id == 2)//air
                        effectObject = Object.Instantiate(effectVisuals["RotationEffectAir"], position, rotation) as GameObject;
                }

                // A missing unit or a category other than 0, 1 or 2 makes no object, and this
                // entry is skipped.
                if (effectObject == null) continue;

                if (parent != null)
                {
                    effectObject.transform.parent = parent;
                }

                //match sound to effect

                string effectSound = effect.effect[j];
                //if effect sound name contains [#] it means it is a random selection with '#' as the upper number
                //so we need to remove the [#] and add a random number from 1 to '#' to the end of the name
                //EFFECTNAME## "cos if it's a one-digit number, it's still need to be two numbers"
                if (effectSound.EndsWith("]"))
                {
                    // Same bracket rule as the sound branch: "Name[N]" becomes Name01..NameN,
                    // padded to two digits below 10.
                    int count = int.Parse(effectSound.Substring(effectSound.IndexOf("[") + 1, effectSound.Length - effectSound.IndexOf("[") - 2));
                    effectSound = effectSound.Substring(0, effectSound.IndexOf("["));

                    count = Random.Range(1, count + 1);
                    if (count < 10)
                        effectSound += "0";
                    effectSound += count;
                }

                // This mod check looks in the mod folder itself, not its "Sounds/" subfolder as
                // the type 2/5 branch does.
                if (App.mod != null && File.Exists(App.mod.folder + effectSound + ".wav"))
                {
                    effectObject.GetComponent<AudioSource>().clip = Memory.LoadSFX(App.mod.folder + effectSound + ".wav", true, false);
                }


                if (effectObject.GetComponent<AudioSource>().clip == null)
                {
                    effectObject.GetComponent<AudioSource>().clip = Memory.LoadSFX("Sound/Combat/" + effectSound, true, true);
                }

                //scripts here rely on id
                EffectVisuals[] ev = effectObject.GetComponents<EffectVisuals>();

                for (int i = 0; i < ev.Length; i++)
                {
                    ev[i].data = data;
                    //apply attributes to the sfx
                    ev[i].attribute = effect.attribute[j];
                }
            }
            else
            {	//instantiate effect
                GameObject effectObject = null;

                if (parent != null)
                {
                    // The prefab's own rotation is kept relative to the parent. Only type 0 stays
                    // attached; other types start at the parent's pose but do not follow it.
                    effectObject = Object.Instantiate(effectVisuals[effect.effect[j]], parent.position, parent.rotation * effectVisuals[effect.effect[j]].transform.rotation) as GameObject;
                    if (effect.type[j] == 0)
                    { effectObject.transform.parent = parent; }
                }
                else//independant
                { effectObject = Object.Instantiate(effectVisuals[effect.effect[j]], position, Quaternion.identity) as GameObject; }

                // Instantiate appends "(Clone)", and name lookups elsewhere expect the prefab
                // name.
                effectObject.name = effectVisuals[effect.effect[j]].name; //we rename it back so it doesn't have (clone) at the end, many things rely on the name

                EffectVisuals[] ev = effectObject.GetComponents<EffectVisuals>();

                for (int i = 0; i < ev.Length; i++)
                {
                    ev[i].data = data;
                    //apply attributes to the sfx
                    ev[i].attribute = effect.attribute[j];
                }
            }
        }
    }

    public void CreateCrater(Vector3 position, float scale)
    { CreateCrater(position, scale, null); }
    public void CreateCrater(Vector3 position, float scale, Transform parent)
    {
        GameObject crater = Object.Instantiate(App.map.effectManager.effectVisuals["Crater"], position, Quaternion.identity) as GameObject;
        // The scale is applied uniformly to all three axes.
        crater.transform.localScale = Vector3.one * scale;

        if (parent != null)
        { crater.GetComponent<Crater>().SetParent(parent); }
    }

    //////////////////////
    //DrawActionArrow
    //
    //Places ActionArrow where a unit has to move to move between hexes
    //
    //////////////////////
    public void DrawActionArrow(Hex origin, Hex destination)
    {
        if (origin == null)
        {
            // Bad input is logged rather than thrown, and no arrow is drawn.
            UnityEngine.Debug.LogException(new System.ArgumentNullException("origin"));
            return;
        }
        if (destination == null)
        {
            UnityEngine.Debug.LogException(new System.ArgumentNullException("destination"));
            return;
        }

        GameObject actionArrow = Object.Instantiate(App.map.effectManager.effectVisuals["ActionArrow"], 
            origin.position, Quaternion.FromToRotation(Vector3.forward, destination.position - origin.position)) as GameObject;
        EffectVisuals arrow = actionArrow.GetComponents<EffectVisuals>()[0];

        List<int> l = new List<int>();
        // The arrow reads the destination hex id from data[0].
        l.Add(destination.id);
        arrow.data = l;
    }

    /////////////////////
    //Utility
    //
    /////////////////////
    public static EffectSequence GetEffectSequenceByName(string name)
    {
        // Linear search; the first matching name wins, and null is returned when none matches.
        foreach (EffectSequence effectSequence in effectSequences)
        { if (effectSequence.name == name) { return effectSequence; } }

        Debug.Log("EffectSequence *" + name + "* not found");
        return null;
    }

    public static Effect GetEffectByName(string name)
    {
        foreach (Effect effect in effects)
        {
            if (effect.name == name)
            { return effect; }
        }
        MonoBehaviour.print("effect not found: " + name);
        return null;
    }



    /////////////////////
    //Patching
    /////////////////////
    
    //get effect based on attacker & defender type
	public EffectSequence GetCombatEffect(Unit attacker, Unit defender, Combat.type attackType)
	{	return GetCombatEffect (attacker, defender, (int)attackType);
	}

	public EffectSequence GetCombatEffect(Unit attacker, Unit defender, int attackType)
    { 
        UnitType attackerUnitType = attacker.state.unitType;
        // A dead unit is judged by its type on death, for attacker and defender alike.
        if (attacker.IsDead())
            attackerUnitType = attacker.unitTypeOnDeath;

        // A type 1 attack from a naval or air attacker always uses a torpedo sequence. Other
        // categories fall through to the normal rules.
        if (attackType == 1)
        {
            if (attackerUnitType.category.id == 1)//naval
                return GetEffectSequenceByName("surfacetorpedo");
            else if (attackerUnitType.category.id == 2)//air
                return GetEffectSequenceByName("airtorpedo");
        }

        if (defender != null)
        {
            UnitType defenderUnitType = defender.state.unitType;
            if (defender.IsDead())
                defenderUnitType = defender.unitTypeOnDeath;

            // Anti-air is checked before anti-submarine, and each falls back to weaponEffect when
            // the attacker has none.
            if (defenderUnitType.category.IsCategory(App.categories.air))
            {   
                if (attackerUnitType.antiAirEffect != null)
                    return attackerUnitType.antiAirEffect;
            }
            if (defenderUnitType.submerged)
            {
                if (attackerUnitType.antiSubEffect != null)
                    return attackerUnitType.antiSubEffect;
            }
            
            return attackerUnitType.weaponEffect;
		}
        else
            return attackerUnitType.weaponEffect;

    }

}

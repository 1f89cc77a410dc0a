/*
 * Parses two text data files, which a mod path can replace, into the static lists
 * EffectManager.effects and EffectManager.effectSequences, setting each new object's id to its
 * index in its list. ReadEffects builds Effect records whose parallel type, effect and attribute
 * lists EffectManager.PlayEffect later walks by one shared index. ReadEffectSequences holds each
 * sequence's timed entries in buffers and appends them sorted by time when the next header or the
 * end of the file is reached. EffectSequencePlayer relies on that order, since it stops at the
 * first entry whose time has not yet come.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Globalization;

public class EffectReader
{
    public static void ReadEffects()
    {
        StreamReader sr = new StreamReader(App.TryModPath("Data/effects.txt"));
        string data;
        Effect effect = null;
        //begin read
        while ((data = sr.ReadLine()) != null)
        {
            if (data != string.Empty)
            {
                // A header such as "[explode]" loses only its first and last characters; the name
                // is not trimmed, so spaces inside the brackets stay part of the name that
                // GetEffectByName compares.
                if (data[0].ToString() == "[") //reads new objects effect name "[ effectname ]" and stores it with whats following until a new name
                {
                    effect = new Effect();
                    EffectManager.effects.Add(effect);
                    effect.id = EffectManager.effects.Count - 1;
                    effect.name = data.Substring(1, data.Length - 2);
                }
                else
                {
                    // Key and value are split on '=', so a line like "sfx = Gun 0.5" gives the key
                    // "sfx " and the value " Gun 0.5". Lines that come before any header are
                    // ignored because effect is still null.
                    string[] details = data.Split('=');
                    if (effect != null && details[0].Trim() != string.Empty && !details[0].StartsWith("//", StringComparison.Ordinal))
                    {
                        //there are some effects of all 3 types, so they each need to be handled
                        if (details[0].Trim() == "independent")
                        {
                            effect.type.Add(1);//independent
                            effect.attribute.Add(1);
                        }
                        else if (details[0].Trim() == "attached")
                        {
                            effect.type.Add(0);//attached
                            effect.attribute.Add(1);
                        }
                        else if (details[0].Trim() == "sfx")
                        {
                            effect.type.Add(2);//sfx
                            effect.attribute.Add(1);
                        }
                        else if (details[0].Trim() == "recoil")//special for recoil
                        {
                            // Recoil has no value, so an empty name is added to keep the effect
                            // list the same length as type and attribute, and continue skips the
                            // value parsing below.
                            effect.type.Add(3);//recoil
                            effect.effect.Add(string.Empty);
                            effect.attribute.Add(0);
                            continue;
                        }
                        else if (details[0].Trim() == "anim")//special attribute
                        {
                            effect.type.Add(4);//anim
                            // For anim, the attribute is the crossfade time passed on to
                            // PlayModelAnimation; a negative value there makes the clip start at a
                            // random point.
                            effect.attribute.Add(0.3f);//default crossfade
                        }
                        else if (details[0].Trim() == "audio")
                        {
                            effect.type.Add(5);//audio
                            effect.attribute.Add(1);//default volume
                        }
                        else if (details[0].Trim() == "rotation")
                        {
                            effect.type.Add(6);//rotation
                            effect.attribute.Add(1);//default volume
                        }

                        // The first word is the prefab, sound or animation name, and an optional
                        // second word overrides the default attribute. For example, "sfx = Gun
                        // 0.5" stores type 2, name "Gun" and volume 0.5.
                        string[] effectAndValue = details[1].Trim().Split(' ');
                        effect.effect.Add(effectAndValue[0].Trim());
                        if (effectAndValue.Length > 1) //if an attribute is specified apply
                        {
                            // InvariantCulture makes "0.5" parse the same whatever the system
                            // locale is.
                            effect.attribute[effect.attribute.Count - 1] = float.Parse(effectAndValue[1], CultureInfo.InvariantCulture);
                        }


                    }
                }
            }
        }
        //end read
        sr.Close();
    }

    public static void ReadEffectSequences()
    {
        StreamReader sr = new StreamReader(App.TryModPath("Data/effectSequences.txt"));

        List<float> time = new List<float>();
        List<string> type = new List<string>();
        List<int> model = new List<int>();
        List<int> controlPoint = new List<int>();
        string data;
        EffectSequence effectSequence = null;
        //begin read
        while (!sr.EndOfStream)
        {
            data = sr.ReadLine();
            if (data != string.Empty)
            {
                if (data[0].ToString() == "[") //reads new objects effect name "[ effectname ]" and stores it with whats following until a new name
                {
                    {//reounds up remaining effecs into order
                        // A new header closes the previous sequence, so its buffered entries are
                        // flushed first. The count check skips this for the very first header,
                        // when no sequence exists yet.
                        if (EffectManager.effectSequences.Count > 0)
                            while (time.Count > 0)
                            {
                                int order = 0;
                                // This is a selection of the minimum: the smallest remaining time
                                // is appended and removed each pass. Because the test is strict,
                                // entries with equal times keep their file order. For example,
                                // buffered times 0.5, 0.1, 0.3 are appended as 0.1, 0.3, 0.5.
                                for (int i = 1; i < time.Count; i++)
                                {
                                    if (time[i] < time[order])
                                        order = i;
                                }
                                effectSequence.time.Add(time[order]);
                                effectSequence.type.Add(type[order]);
                                effectSequence.model.Add(model[order]);
                                effectSequence.controlPoint.Add(controlPoint[order]);
                                time.RemoveAt(order);
                                type.RemoveAt(order);
                                model.RemoveAt(order);
                                controlPoint.RemoveAt(order);
                            }
                    }

                    effectSequence = new EffectSequence();
                    EffectManager.effectSequences.Add(effectSequence);
                    effectSequence.id = EffectManager.effectSequences.Count - 1;
                    // Sequence names are trimmed and lowercased, so lookups by
                    // GetEffectSequenceByName must use lowercase names.
                    effectSequence.name = data.Substring(1, data.Length - 2).Trim().ToLower();
                    effectSequence.duration = 0;
                }
                else //reads effects
                {
                    string[] split = data.Split(' ');
                    if (split[0].Trim() != string.Empty && !split[0].StartsWith("//", StringComparison.Ordinal))
                    {
                        // Each entry line reads "time tag [model] [controlPoint]", separated by
                        // single spaces.
                        float t = float.Parse(split[0], CultureInfo.InvariantCulture);


                        //handle tags other then effects
                        if (split[1] == "hit")
                        { effectSequence.hit = t; }
                        else
                        {
                            time.Add(t);
                            if (effectSequence.duration < t)
                                effectSequence.duration = t; //auto set the duration

                            // The first "damage" entry sets the hit time only if no "hit" tag has
                            // set it to a nonzero value.
                            if (split[1] == "damage" && effectSequence.hit == 0)
                            { effectSequence.hit = t; }

                            type.Add(split[1]);
                            if (split.Length >= 3)
                            {
                                int m = 0;//default 1st model
                                // With three words the third one is the control point on model 0.
                                // Stored indices are shifted up by one, so "0.2 smoke 2" becomes
                                // model 0, control point 3, and the bare default of 0 stays
                                // distinct from any given index.
                                int c = int.Parse(split[2]) + 1;//controlpoint (the index in the model's control point array)
                                // With exactly four words, the third and fourth words are the
                                // model and the control point; "0.2 smoke 1 2" gives model 1,
                                // control point 3.
                                if (split.Length == 4)
                                {
                                    m = int.Parse(split[2]);
                                    c = int.Parse(split[3]) + 1;
                                }
                                model.Add(m);
                                controlPoint.Add(c);
                            }
                            else//default control values
                            {
                                model.Add(0);
                                controlPoint.Add(0);
                            }
                        }
                    }
                }
            }
        }

        //roundup remaining effecs into order
        if (EffectManager.effectSequences.Count > 0)
            while (time.Count > 0)
            {
                // The last sequence has no header after it, so its buffered entries are sorted and
                // flushed here the same way.
                int order = 0;
                for (int i = 1; i < time.Count; i++)
                {
                    if (time[i] < time[order])
                        order = i;
                }
                effectSequence.time.Add(time[order]);
                effectSequence.type.Add(type[order]);
                effectSequence.model.Add(model[order]);
                effectSequence.controlPoint.Add(controlPoint[order]);
                time.RemoveAt(order);
                type.RemoveAt(order);
                model.RemoveAt(order);
                controlPoint.RemoveAt(order);
            }
        //end read
        sr.Close();
    }
}

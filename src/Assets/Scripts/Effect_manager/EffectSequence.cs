using UnityEngine;
using System.Collections.Generic;

//these are a list of EffectSequences, for example explode is a big boom, smoke, shockwave
//needs to be read from a txt

public class EffectSequence
{
    public int id;
    public string name;

    //list of effects that make up the effect sequence
    public float duration;//how long the effect will last, set to longest effect time in the list
    public List<float> time = new List<float>();
    public List<string> type = new List<string>();
    public List<int> model = new List<int>();
    public List<int> controlPoint = new List<int>();

    public float hit = 0;
}

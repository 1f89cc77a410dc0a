/*
 * Carries one event notice's type, title, text and picture name, plus an optional map hex; the
 * four-argument constructor chains to the full one with a null location.
 */
using UnityEngine;

public class EventMessage
{
    public string type, title, text, picture;
    public Hex location;
    public EventMessage(string setType, string setTitle, string setText, string setPicture) : this(setType, setTitle, setText, setPicture, null) { }
    public EventMessage(string setType, string setTitle, string setText, string setPicture, Hex location)
    {
        type = setType;
        title = setTitle;
        text = setText;
        picture = setPicture;
        this.location = location;
    }
};

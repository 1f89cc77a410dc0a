/*
 * Unit category settings; IsCategory matches by comparing id with the integer value of an
 * App.categories member.
 */
using UnityEngine;

public class UnitCategory
{
	public int id;

	public string name;

	public int field;

	public bool randomLOS;

	public bool detectable;

	public bool trueLOS = true;

	public bool IsCategory(App.categories type)
	{
		if (id == (int)type)
		{
			return true;
		}
		return false;
	}
}

/*
 * Base for game state objects that must produce copies through Clone.
 */
using System;

public abstract class ObjectState : ICloneable
{
	public abstract object Clone();
}

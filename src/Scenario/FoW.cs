/*
 * Base fog-of-war display whose virtual hooks do nothing until overridden.
 */
using UnityEngine;

public class FoWDisplay {
	public virtual void Init(GameObject folder) {
	}

	public virtual void Destroy() {
	}

	public virtual void Update() {
	}

	public virtual void Hide() {
	}

	public virtual void Show() {
	}
}

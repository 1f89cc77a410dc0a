/*
 * Selects the 3D model runner for a named animation. The new runner is added first, and the old
 * one is handed to it through TerminatePrevious before being destroyed. The new runner then gets
 * the current sequence id and is bound to the unit.
 */
using UnityEngine;

public class ModelAnimation : UnitAnimation {
	public ModelAnimation() {
	}
	
	public override void SetStyleAnimation(string anim) {
		ModelAnimRunner animator = gameObject.GetComponent<ModelAnimRunner>();
		ModelAnimRunner newAnim = null;
		switch (anim) {
			case "idle":
				newAnim = gameObject.AddComponent<ModelAnimIdle>();
				break;
			case "rotate":
				newAnim = gameObject.AddComponent<ModelAnimRotate>();
				break;
			case "move":
				newAnim = gameObject.AddComponent<ModelAnimMove>();
				break;
			case "warp":
				newAnim = gameObject.AddComponent<ModelAnimWarp>();
				break;
			case "aim":
				newAnim = gameObject.AddComponent<ModelAnimAim>();
				break;
			case "attack":
				newAnim = gameObject.AddComponent<ModelAnimAttack>();
				break;
			case "kamikaze":
				newAnim = gameObject.AddComponent<ModelAnimKamikaze>();
				break;
			case "die":
				newAnim = gameObject.AddComponent<ModelAnimDie>();
				break;
			case "outOfFuel":
				newAnim = gameObject.AddComponent<ModelAnimOutOfFuel>();
				break;
			case "airdrop":
				newAnim = gameObject.AddComponent<ModelAnimAirdrop>();
				break;
			case "torpedo":
				newAnim = gameObject.AddComponent<ModelAnimTorpedo>();
				break;
			// 'none' removes the current runner and adds nothing in its place.
			case "none":
				if(animator != null) {
					DestroyImmediate(animator);
				}
				return;
		}
		
		if(animator!=null){
			newAnim.TerminatePrevious( animator );
			// Destroying immediately means GetComponent on the next call finds only the new
			// runner.
			DestroyImmediate(animator);
			animator = null;
		}

		newAnim.animSequenceId = unit.visuals.animations.sequenceId;
		newAnim.Init(unit);
	}

}

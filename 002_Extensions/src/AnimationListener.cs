/*
 * Eases the Animator's IK look-at toward the player's position, raising its weight while the
 * parent NPCController sees the player and lowering it otherwise.
 */
using UnityEngine;

public class AnimationListener : MonoBehaviour
{
	private Animator animator;
	private NPCController npcController;

	private float lookAtWeight = 0.0f;
	private float lookAtSpeed = 3.0f;
	
	void Awake()
	{
		animator = GetComponent<Animator>();
		npcController = GetComponentInParent<NPCController>();
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (layerIndex != 0)
		{
			return;
		}

		if (npcController.CanSeePlayer)
		{
			lookAtWeight += Time.deltaTime * lookAtSpeed;
		}
		else
		{
			lookAtWeight -= Time.deltaTime * lookAtSpeed;
		}
		// At 3 per second a full fade from 0 to 1 takes about 0.33 s, and the clamp stops it
		// overshooting either end.
		lookAtWeight = Mathf.Clamp01(lookAtWeight);
		animator.SetLookAtPosition(PlayerController.Main.transform.position);
		animator.SetLookAtWeight(lookAtWeight, 0.15f, 0.75f, 1.0f);
	}
}

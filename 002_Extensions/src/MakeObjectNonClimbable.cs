/*
 * Both Unity callbacks have empty bodies, so this component runs no code.
 */
using UnityEngine;

public class MakeObjectNonClimbable : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}

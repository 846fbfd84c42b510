/*
 * Exposes the most recently awakened instance statically; before any Awake, Script returns null
 * while GameObject throws a null dereference.
 */
using UnityEngine;
using FLU;

public class ServiceGameObject : MonoBehaviour
{
	static ServiceGameObject sharedInstance = null;
	public static GameObject GameObject { get { return sharedInstance.gameObject; } }
	public static ServiceGameObject Script { get { return sharedInstance; } }
	
	void Awake()
	{
		sharedInstance = this;
	}
}

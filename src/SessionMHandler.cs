/*
 * Empty component that implements ISessionMCallback and declares no members.
 */
using UnityEngine;

public class SessionMHandler : MonoBehaviour, ISessionMCallback {

	
	
}

/*
 * NewABTag starts as an empty delegate, so firing it without subscribers does nothing.
 */
using UnityEngine;

public static class NativeEventDispatcher
{
	public delegate void EventDelegate();

	//New A/B tag event
	public static EventDelegate NewABTag = delegate(){};

	public static void FireNewABTag(){
		NewABTag();
	}
}

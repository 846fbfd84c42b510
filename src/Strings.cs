/*
 * Supplies fixed text for choosing and inviting friends as read-only properties.
 */
using UnityEngine;

public class Strings
{
    public static string CHOOSE_FRIEND		{ get { return "CHOOSE FRIEND"; } }
    public static string INVITE_FRIEND		{ get { return "INVITE FRIEND"; } }	
}

/*
 * Both Activate overloads, with or without a score list, have empty bodies.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBLeaderboard : MonoBehaviour 
{

    #region Public Function
    public void Activate()
    {
        
    }

    public void Activate(List<FBScore> scores)
    {

    }

    #endregion
}

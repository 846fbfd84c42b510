/*
 * Abstract panel contract that takes a FacebookInviteMenuHandler, friend lists with and without
 * the app, and a refresh flag with error text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class FacebookInviteMenuView : UIPanelHelper {
    public abstract void SetHandler(FacebookInviteMenuHandler handler);
    public abstract void SetFriendsWithApp(List<FacebookUser> friends);
    public abstract void SetFriendsWithoutApp(List<FacebookUser> friends);
    public abstract void UpdateState(bool refreshingFriends, string errorMessage);
}

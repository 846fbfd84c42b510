/*
 * Abstract panel for ContactsInviteMenuHandler: it receives the handler, both name-sorted friend
 * lists, and loading and error state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ContactsInviteMenuView : UIPanelHelper {
    public abstract void SetHandler (ContactsInviteMenuHandler handler);
    public abstract void SetFriendsWithApp (List<FacebookUser> friends);
    public abstract void SetFriendsWithoutApp (List<FacebookUser> friends);
    public abstract void UpdateState (bool refreshingFriends, string errorMessage);
}

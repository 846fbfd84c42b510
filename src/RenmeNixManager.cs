/*
 * Keeps a persistent cache of the current user's games keyed by uuid and reloads it through
 * BSGetGamesService, either fully or incrementally from the latest change date. A full cache is
 * trusted for 900 seconds. After that, an automatic GetGames first replays the cached login, and
 * the refresh arriving through BSUserManager.OnCurrentUserUpdated resumes the load. Login changes
 * reset the cache, and results reach listeners through the static success and failure delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RenmeNixManager : MonoBehaviour
{
    public delegate void GetGamesSuccessDelegate(List<BSGame> games);
    public static GetGamesSuccessDelegate OnGetGamesSuccess = delegate(List<BSGame> a) { };

    public delegate void GetGamesFailureDelegate(BSError error);
    public static GetGamesFailureDelegate OnGetGamesFailure = delegate(BSError a) { };

    private static RenmeNixManager s_Instance;
    private const float FULL_REFRESH_INTERVAL = 900f;

    private Dictionary<string, BSGame> currentGames = null;
    private BSUser currentUser;
    private DateTime? latestChangedDate;
    private float? lastFullUpdate;
    private bool userRequestedFullUpdateAvailable = false;

    private BSGetGamesService getGamesService;
    private bool doingRelogin = false;

    public static RenmeNixManager Instance { 
        get { return s_Instance; }
    }

    public List<BSGame> CurrentGames { 
        // Returns a copy of the values. It can be read only after a successful load, since the
        // dictionary is null before one and after a logout, a user change or a 500 failure.
        get { return new List<BSGame>(currentGames.Values); }
    }

    public bool IsLoading {
        get { return getGamesService != null || doingRelogin; }
    }

    protected void Awake()
    {
        if (s_Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        s_Instance = this;

        BSUserManager.OnCurrentUserUpdated += OnCurrentUserUpdated;
    }

    protected void OnDestroy() {
        BSUserManager.OnCurrentUserUpdated -= OnCurrentUserUpdated;
    }

    protected void OnApplicationPause(bool paused) {
        if (paused == false) {
            // Each resume allows the next user-requested load to be a full one.
            userRequestedFullUpdateAvailable = true;
        }
    }

    // SERVICE CALLBACKS =====================================================
    private void OnCurrentUserUpdated(bool isLoggedIn, BSUser newUser, bool isRefresh) {
        bool wasDoingRelogin = doingRelogin;
        doingRelogin = false;
        bool clearLatestCall = false;

        // A logout clears everything and cancels a pending load. A new user resets the cache
        // without loading. A refresh that this manager itself started resumes loading.
        if (newUser == null) {
            // we logged out

            currentGames = null;
            currentUser = null;

            latestChangedDate = null;
            lastFullUpdate = null;

            if (getGamesService != null) {
                CancelGetGames();
                getGamesService = null;
            }
            GameHud.GetInstance.HideLoadScreen();


        } else if (currentUser == null || currentUser.Uuid != newUser.Uuid) {
            // User changed

            currentGames = null;
            currentUser = newUser;

            latestChangedDate = null;
            lastFullUpdate = null;
        } else if (isRefresh && wasDoingRelogin) {
            clearLatestCall = true;
            GetGames();
        }

        // Invoke the failure if we weren't doing the get games after login
        if (wasDoingRelogin && !clearLatestCall) {
            OnGetGamesFailure(BSError.DEFAULT);
        }
    }

    public static void GameChanged(string uuid, BSGame updatedGame) {
        if (s_Instance != null) {
            s_Instance.OnGameChanged(uuid, updatedGame);
        }
    }

    public void OnGameChanged(string uuid, BSGame updatedGame) {
        if (currentGames == null) {
            Debug.LogError("Oops, OnGameChanged -> currentGames == null");
            return;
        }

        // A game updates or adds its entry, a null game removes the uuid if present, and a null
        // uuid changes nothing.
        if (uuid != null && updatedGame != null) {
            currentGames[uuid] = updatedGame;
        } else if (uuid != null && currentGames.ContainsKey(uuid)) {
            currentGames.Remove(uuid);
        }
    }

    private bool ShouldDoIncrementalUpdate(bool userRequested) {
        if (userRequested && userRequestedFullUpdateAvailable) {
            return false;
        }

        // An incremental load is allowed only within 900 s of the last full load. For example,
        // with a full load at 100 s, a call at 950 s gives 850 and is incremental, while a call at
        // 1100 s gives 1000 and is not.
        bool isOkayToUpdate = lastFullUpdate != null && Mathf.Abs(Time.realtimeSinceStartup - lastFullUpdate.Value) <= FULL_REFRESH_INTERVAL;
        return isOkayToUpdate && currentGames != null && latestChangedDate != null;
    }

    public void GetGames(bool userRequested = false) {
        
        if (getGamesService != null || BSUserManager.Instance.CurrentUser == null || doingRelogin) {
            return; // already loading
        }

        DateTime? checkChanged = null;
        if (ShouldDoIncrementalUpdate(userRequested)) {
            checkChanged = latestChangedDate.Value;
        } else if (userRequested) {
            userRequestedFullUpdateAvailable = false;
        } else if (lastFullUpdate != null) {
            lastFullUpdate = null;

            doingRelogin = true;
            BSUserManager.Instance.DoCachedLogin(true);
            return;
        }

        getGamesService = gameObject.AddComponent<BSGetGamesService>();

        getGamesService.OnGetGamesSuccess += GetGamesSuccess;
        getGamesService.OnGetGamesFailure += GetGamesFailure;
        getGamesService.GetGames(BSUserManager.Instance.CurrentUser, checkChanged);
    }

    private void CancelGetGames() {

        // Unsubscribes first so the cancelled service can no longer reach this manager's handlers.
        getGamesService.OnGetGamesSuccess -= GetGamesSuccess;
        getGamesService.OnGetGamesFailure -= GetGamesFailure;

        getGamesService.Cancel();
    }

    private void GetGamesSuccess(List<BSGame> games, bool isIncremental, DateTime? lastUpdated) {
        getGamesService = null;

        if (!isIncremental) {
            // A full result rebuilds the dictionary, with a repeated uuid keeping the later game,
            // and records the load time. An incremental result is merged through OnGameChanged.
            currentGames = new Dictionary<string, BSGame>(games.Count);
            
            foreach (BSGame game in games) {
                currentGames[game.Uuid] = game;
            }

            lastFullUpdate = Time.realtimeSinceStartup;
        } else {

            foreach (BSGame game in games) {
                OnGameChanged(game.Uuid, game);
            }
        }

        // A null date keeps the previous one for the next incremental request.
        if (lastUpdated != null) {
            latestChangedDate = lastUpdated;
        }

        OnGetGamesSuccess(CurrentGames);
    }

    private void GetGamesFailure(BSError error) {

        // A 500 drops all cached state, so the next automatic load is a full one without a
        // relogin; other errors keep the cache.
        if (error.ErrorCode == 500) {
            lastFullUpdate = null;
            latestChangedDate = null;
            currentGames = null;
        }

        getGamesService = null;
        OnGetGamesFailure(error);
    }

    public void ClearGetGamesService() {
        // Drops the reference without cancelling or unsubscribing, which lets a new GetGames
        // start.
        getGamesService = null;
    }
    
    public void SetNetworkRetryOverride(bool enabled) {
        if (getGamesService != null) {
            getGamesService.overrideRetry = enabled;
        }
    }
}

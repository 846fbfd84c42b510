/*
 * Opens a selected game after showing a loading view, going to the game list if no game is set.
 * LoadGame tries three sources in order. First, a matchmade game with no opponent yet, on the
 * player's turn, goes straight to the power-ups menu. Second, a cached GameState opens the versus
 * menu. Otherwise it downloads the game data through a BSGetGameDataService, deserializes it, and
 * opens the versus menu with a forward action chosen by the game's status. A download failure
 * shows the error for half a second and returns to the game list.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadGameMenuHandler : MonoBehaviour, IMenuHandler
{
    public GenericLoadingMenuView view;

    BSGetGameDataService getGameDataService;

    public BSGame selectedGame;

    string currentErrorMessage;
    bool loading;

    #region IMenuHandler implementation

    public bool ShowBanners { get { return true; } }
    public bool CanUseBackButton { get { return false; } }
    public bool AddToMenuStack { get { return false; } }

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        view.UpdateMessage("Loading game data...");
        view.Show();

        if (selectedGame != null)
        {
            LoadGame();
         }else{
            MenuManager.Instance.OpenGameList();
         }


    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        view.Hide();
    }

    #endregion

    private void LoadGame()
    {

        // The pending-matchmade check runs before the cache, so such games never use a cached
        // state.
        if (CheckForPendingMatchmadeGame()) { return; }

        if (TryLoadFromCache()) { return; }

        currentErrorMessage = null;
        getGameDataService = gameObject.AddComponent<BSGetGameDataService>();
        getGameDataService.OnGetGameDataSuccess += GetGameDataSuccess;
        getGameDataService.OnGetGameDataFailure += GetGameDataFailure;
        getGameDataService.GetGameData(selectedGame);
    }

    private bool CheckForPendingMatchmadeGame()
    {
        // No OtherUuid means no opponent has joined yet; it is only playable here when it is the
        // player's turn.
        if (selectedGame.OtherUuid == null && selectedGame.IsMyTurn())
        {
            MenuManager.Instance.OpenPowerUpsMenu(true, () =>
            {
                // The reset happens inside the callback, so game state only changes once the
                // player confirms in the power-ups menu.
                GameState.ResetForMatchmaking(selectedGame);

                GameHud.GetInstance.DoPlayButtonStuff();

                MenuManager.Instance.GameStarting();
            },
            null);

            return true;
        }

        return false;
    }

    private bool TryLoadFromCache()
    {
        // A cache hit skips the network entirely, and its forward action always starts play,
        // whatever IsGameOver or IsMyTurn would say.
        var cachedState = GameStateCache.Read(selectedGame);

        if (cachedState != null)
        {
            MenuManager.Instance.OpenVersusMenu(selectedGame, cachedState, () => {
                MenuManager.Instance.OpenPowerUpsMenu(true, () => {
                    GameState.ResetWithActiveGame(selectedGame, cachedState);

                    // Run info is reset on the cached path only; the downloaded path does not call
                    // ResetRunInfo.
                    GameState.instance.ResetRunInfo();

                    GameHud.GetInstance.DoPlayButtonStuff();

                    MenuManager.Instance.GameStarting();
                }, null);
            });
            return true;
        }

        return false;
    }

    void GetGameDataSuccess(byte[] data)
    {

        getGameDataService = null;

        // The deserializer is chosen from the downloaded bytes themselves.
        IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(data);
        GameState state = deserializer.Deserialize(data);


        Action pressForwardFunction = null;

        // Three outcomes: game over leads to the finish screen and then a challenge or
        // rechallenge; opponent's turn returns to the list; player's turn starts play.
        if (selectedGame.IsGameOver())
        {

            pressForwardFunction = () =>
            {
                MenuManager.Instance.FinishGame(selectedGame, null,false,() =>
                    {
                        BSGame challengeGameWith = selectedGame.ChallengeGame;
                        // A linked challenge game is only opened while its Turn is 0; otherwise a
                        // rechallenge of this game starts instead.
                        if (challengeGameWith != null && challengeGameWith.Turn != 0) { challengeGameWith = null; }

                        if (challengeGameWith != null)
                        {
                            MenuManager.Instance.LoadGame(challengeGameWith);
                        }
                        else
                        {
                            MenuManager.Instance.OpenPowerUpsMenu(true, () =>
                            {
                                GameState.ResetForRechallenge(selectedGame);

                                GameHud.GetInstance.DoPlayButtonStuff();

                                MenuManager.Instance.GameStarting();
                            },
                            null);
                        }
                    }
                );
            };
        }
        else if (!selectedGame.IsMyTurn())
        {
            pressForwardFunction = () => { MenuManager.Instance.OpenGameList(); };
        }
        else
        {
            pressForwardFunction = () =>
            {
                MenuManager.Instance.OpenPowerUpsMenu(true, () =>
                    {
                        GameState.ResetWithActiveGame(selectedGame, state);

                        GameHud.GetInstance.DoPlayButtonStuff();

                        MenuManager.Instance.GameStarting();
                    },
                    null);
            };
        }


        MenuManager.Instance.OpenVersusMenu(selectedGame, state, pressForwardFunction);

    }

    void GetGameDataFailure(BSError error)
    {
        Debug.LogError("Failed to load game: " + error);
        getGameDataService = null;

        StartCoroutine(FinishedWithFailure("Error: " + error.Message));
    }

    IEnumerator FinishedWithFailure(string resultMessage)
    {
        view.UpdateMessage(resultMessage);

        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < 0.5f)
        {
            yield return null;
        }

        MenuManager.Instance.OpenGameList();
    }
}

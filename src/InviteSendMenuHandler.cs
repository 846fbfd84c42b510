/*
 * Sends a game invite by serializing gameState and creating a server game, either against
 * challengeGame's other user or against opponent. Each submission adds a BSCreateGameService
 * component to this GameObject and reacts to its success or failure event. On success it shows
 * "Submitted!" briefly and then calls finishedCallback with the new game and the state. If the
 * server reports with a 400 that the user does not exist and the opponent has no Uuid, it
 * registers an invited user, replaces opponent and submits again. Other failures show the error,
 * then an interstitial, then the game list.
 */
using UnityEngine;
using System;
using System.Collections;


public class InviteSendMenuHandler : MonoBehaviour, IMenuHandler
{
    public GenericLoadingMenuView view;

    BSCreateGameService createGameService;
    /// <summary>
    /// Kept so that if registering the opponent also fails, the message shown is the original
    /// create-game error.
    /// </summary>
    BSError lastCreateGameError;
    BSCreateUserService createUserService;

    public BSUser opponent;
    public BSGame challengeGame;
    public GameState gameState;

    public Action<BSGame, GameState> finishedCallback;

    string currentErrorMessage;
    bool loading;
    bool cancelInterstitial = false;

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
        cancelInterstitial = false;

        view.UpdateMessage("Sending game invite...");
        view.Show();

        // A target (opponent or challengeGame) and a gameState are both required; without them the
        // game list opens instead.
        if ((opponent != null || challengeGame != null) && gameState != null)
        {
            SubmitGame();
        }
        else
        { MenuManager.Instance.OpenGameList(); }

    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        view.Hide();
    }

    #endregion

    public void SubmitGame()
    {
        currentErrorMessage = null;
        lastCreateGameError = null;
        // A fresh service component is added per submission, with handlers attached before
        // CreateGame is called.
        createGameService = gameObject.AddComponent<BSCreateGameService>();
        createGameService.OnCreateGameSuccess += CreateGameSuccess;
        createGameService.OnCreateGameFailure += CreateGameFailure;

        IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);

        byte[] data = serializer.Serialize(gameState);

        // challengeGame wins when both it and opponent are set, and it is passed along with its
        // other user.
        if (challengeGame != null)
        {
            createGameService.CreateGame(BSUserManager.Instance.CurrentUser, challengeGame.OtherUser, challengeGame, data);
        }
        else
        {
            Debug.Log("[DEV] Creating game with opponent: " + opponent);
            createGameService.CreateGame(BSUserManager.Instance.CurrentUser, opponent, null, data);
        }


    }

    void CreateGameSuccess(BSGame game)
    {
        createGameService = null;
        Debug.Log("[DEV] Created game success");

        StartCoroutine(Finished("Submitted!", () => {
                finishedCallback(game, gameState);
        }));
    }

    void CreateGameFailure(BSError error)
    {
        Debug.LogError("[DEV]Failed to create game: " + error);
        createGameService = null;

        lastCreateGameError = error;

        // Only a "user does not exist" style rejection leads to registering the opponent; every
        // other error ends the flow.
        if (ShouldTryRegister(error))
        {
            CreateOtherUser();
        }
        else
        {
            StartCoroutine(Finished("Error: " + error.Message, () => {

                MenuManager.Instance.ShowInterstitial(() => {
                    MenuManager.Instance.OpenGameList();
                });
            }));
        }

    }

    void CreateOtherUser()
    {
        Debug.Log("[DEV] InviteSendMenuHandler - CreateOtherUser: " + opponent);
        BSUserDetails details = new BSUserDetails();
        if (opponent.UserId.HasValue) { details.UserId = opponent.UserId; }
        // UserUniq is also used as the email for the invited user.
        if (opponent.UserUniq != null) { details.UserUniq = opponent.UserUniq; details.Email = opponent.UserUniq;}
        if (opponent.Name != null) { details.Name = opponent.Name; }
        Debug.Log("[DEV] InviteSendMenuHandler - CreateOtherUser - call CreateInvitedUser service with  " + details);

        createUserService = gameObject.AddComponent<BSCreateUserService>();
        createUserService.OnCreateUserSuccess += CreateUserSuccess;
        createUserService.OnCreateUserFailure += CreateUserFailure;
        createUserService.CreateInvitedUser(details);
    }

    void CreateUserSuccess(BSUser otherUser, string ignoreMe)
    {
        createUserService = null;
        // The resubmission targets the newly created user, though SubmitGame still prefers
        // challengeGame if one is set.
        opponent = otherUser;

        Debug.LogError("[DEV] InviteSendMenuHandler - FUNCTIONALITY DEPRECATE CreateInvitedUser success with  " + otherUser);
        SubmitGame();
    }

    void CreateUserFailure(BSError error)
    {
        createUserService = null;
        Debug.Log("[DEV] InviteSendMenuHandler -  CreateInvitedUser failed: " + error.Message);
        // Falls back to a generic message when no create-game error was recorded.
        string clientError = (lastCreateGameError != null) ? lastCreateGameError.Message : "Unable to create game";

        StartCoroutine(Finished("Error: " + clientError, () => {

            MenuManager.Instance.ShowInterstitial(() => {
                MenuManager.Instance.OpenGameList();
            });
        }));
    }

    IEnumerator Finished(string resultMessage, Action callback)
    {
        view.UpdateMessage(resultMessage);

        float startTime = Time.realtimeSinceStartup;

        // Holds the result message for about half a second of real time, unaffected by timeScale,
        // before running the callback.
        while (Time.realtimeSinceStartup - startTime < 0.5f)
        {
            yield return null;
        }

        callback();
    }

    private bool ShouldTryRegister(BSError error)
    {
        // Opponents that already have a Uuid are never registered, and neither are null opponents.
        if (opponent == null || opponent.Uuid != null)
            return false;

        // Example: code 400 with "User does not exist" lowercases to contain both "user" and
        // "exist", so this returns true; any message with both substrings matches.
        if (error.ErrorCode == 400 && !string.IsNullOrEmpty(error.Message))
        {
            string message = error.Message.ToLower();

            if (message.IndexOf("user") != -1 && message.IndexOf("exist") != -1)
            {
                return true;
            }
        }

        return false;
    }
}

/*
 * Starts matchmaking for the current user as soon as it is activated, showing "Finding match...".
 * When a match comes back it is flagged as a random game. A match with an opponent goes to
 * MenuManager.LoadGame. A match without one opens the power-ups menu, where starting play resets
 * state for matchmaking and backing out deletes the game on the server and goes back. A failure
 * shows the error for half a second and returns to the game list.
 */
using UnityEngine;
using System.Collections;

public class MatchmakingMenuHandler : MonoBehaviour, IMenuHandler
{
    public GenericLoadingMenuView view;

    BSMatchmakingService matchmakingService;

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
        view.UpdateMessage("Finding match...");
        view.Show();

        FindGame();
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        view.Hide();
    }

    #endregion

    public void FindGame()
    {
        currentErrorMessage = null;
        matchmakingService = gameObject.AddComponent<BSMatchmakingService>();
        // Handlers are assigned with =, replacing any handler already set on the component.
        matchmakingService.OnMatchmakingSuccess = MatchmakingSuccess;
        matchmakingService.OnMatchmakingFailure = MatchmakingFailure;
        matchmakingService.StartMatchmaking(BSUserManager.Instance.CurrentUser);
    }

    void MatchmakingSuccess(BSGame game, bool hasOpponent)
    {
        matchmakingService = null;
        // The flag is set before either branch, so both loading and new-game paths see it.
        game.isRandomGame = true;

        if (hasOpponent)
        {
            MenuManager.Instance.LoadGame(game);
        }
        else
        {
            MenuManager.Instance.OpenPowerUpsMenu(true, delegate()
            {
                GameState.ResetForMatchmaking(game);
                GameHud.GetInstance.DoPlayButtonStuff();

                MenuManager.Instance.GameStarting();
            },
            delegate()
            {
                // The delete service is added to the shared ServiceGameObject; success is ignored,
                // failure only logged, and GoBack runs without waiting for the result.
                BSDeleteGameService deleteGameService= ServiceGameObject.GameObject.AddComponent<BSDeleteGameService>();
                deleteGameService.OnDeleteGameSuccess = (string result) => { /* Do nothing */};
                deleteGameService.OnDeleteGameFailure = (BSError error) => { Debug.Log("Delete failed: " + error.Message); };
                deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, game);
                MenuManager.Instance.GoBack();
            });
        }

    }

    void MatchmakingFailure(BSError error)
    {
        Debug.LogError("Failed to find game: " + error);
        matchmakingService = null;

        StartCoroutine(FinishedWithFailure("Error: " + error.Message));
    }

    /// <summary>
    /// Shows the error for about half a second of real time before returning to the game list.
    /// </summary>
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

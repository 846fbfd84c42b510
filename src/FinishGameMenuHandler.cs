/*
 * Sends a finished game's result to the server, or deletes a game that has no state, while a
 * loading view is shown. The caller sets currentGame, gameState and finishedCallback before
 * calling Activate. With both a game and a state it submits, with only a game it deletes, and with
 * neither it opens the game list. Either request first deletes the game's local cache entry, then
 * adds a service component and subscribes to its events. Every outcome clears the service
 * references and shows a short message before moving on.
 */
using System;
using System.Collections;
using UnityEngine;

public class FinishGameMenuHandler : MonoBehaviour, IMenuHandler {
    public GenericLoadingMenuView view;
    public BSGame currentGame;
    public GameState gameState;
    public System.Action finishedCallback;
    public bool runAds = false;

    private BSUpdateGameService updateGameService;
    private BSDeleteGameService deleteGameService;
    private string currentErrorMessage;
    private bool loading = false;

    #region IMenuHandler implementation
    public bool ShowBanners {
        get {
            return true;
        }
    }
    public bool CanUseBackButton {
        get {
            return false;
        }
    }

    public bool AddToMenuStack {
        get {
            return false;
        }
    }

    void Awake () {
        this.gameObject.SetActive(false);
    }
    public void Activate () {
        this.gameObject.SetActive(true);
        this.view.UpdateMessage("Sending game data...");
        this.view.Show();
        if (this.currentGame != null && this.gameState != null) {
            this.SubmitGame();
        } else if (this.currentGame != null) {
            this.RemoveGame();
        } else {
            MenuManager.Instance.OpenGameList();
        }
    }
    public void Deactivate () {
        this.gameObject.SetActive(false);
        this.view.Hide();
    }
    #endregion

    public void SubmitGame () {
        // The cached state is removed before the request, so it is gone even if the update fails.
        GameStateCache.Delete(this.currentGame);
        this.currentErrorMessage = null;
        this.updateGameService = this.gameObject.AddComponent<BSUpdateGameService>();
        this.updateGameService.OnUpdateGameSuccess += UpdateGameSuccess;
        this.updateGameService.OnUpdateGameFailure += UpdateGameFailure;
        // A negative run-time difference counts as a win, so -1.5 gives "Win" and 2.0 gives
        // "Lose".
        string result = this.gameState.GetRunTimeDifference() < 0 ? "Win" : "Lose";
        float diff = this.gameState.GetRunTimeDifference();
        string diffString = string.Format("{0}", FloatFormatter.FormatFloat(diff, 7));
        IGameStateSerializer serializer = GameStateSerializer.GetSerializer(this.gameState);
        byte[] data = serializer.Serialize(this.gameState);
        this.updateGameService.UpdateGame(BSUserManager.Instance.CurrentUser, this.currentGame, data, result, diffString);
    }
    public void RemoveGame () {
        GameStateCache.Delete(this.currentGame);
        this.currentErrorMessage = null;
        this.deleteGameService = this.gameObject.AddComponent<BSDeleteGameService>();
        this.deleteGameService.OnDeleteGameSuccess += DeleteGameSuccess;
        // Delete failures reuse the update failure handler, so both paths show "Error: " plus the
        // message and then return to the game list.
        this.deleteGameService.OnDeleteGameFailure += UpdateGameFailure;
        this.deleteGameService.DeleteGame(BSUserManager.Instance.CurrentUser, this.currentGame);
    }

    private void UpdateGameSuccess (BSGame game) {
        this.updateGameService = null;
        this.deleteGameService = null;
        // finishedCallback is invoked without a null check, so it must be set before a submit or
        // delete succeeds.
        this.StartCoroutine(this.Finished("Submitted!", () => {
            this.finishedCallback();
        }));
    }
    private void DeleteGameSuccess (string uuid) {
        this.updateGameService = null;
        this.deleteGameService = null;
        this.StartCoroutine(this.Finished("Submitted!", () => {
            this.finishedCallback();
        }));
    }
    private void UpdateGameFailure (BSError error) {
        Debug.LogError("Error updating game: " + error);
        this.updateGameService = null;
        this.deleteGameService = null;
        this.StartCoroutine(this.Finished("Error: " + error.Message, () => {
            MenuManager.Instance.OpenGameList();
        }));
    }

    /// <summary>
    /// Real time is used, so the half-second wait is unaffected by Time.timeScale. The loop polls
    /// once per frame before running the callback.
    /// </summary>
    private IEnumerator Finished (string resultMessage, Action callback) {
        this.view.UpdateMessage(resultMessage);
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 0.5f) {
            yield return null;
        }
        callback();
    }
}

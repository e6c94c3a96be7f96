/*
 * Plays a tutorial hand that repeatedly drags from one tile collider to another on levels 0 to 2
 * of world 0 in pack 0, and removes itself for good once the tutorial counts as completed. Start
 * destroys the object at once if the tutorial was already completed; otherwise it subscribes to
 * tile and level signals and starts the loop after a delay. The loop is a tween chain whose
 * completion handler calls startTweens again, so it repeats until a tile is raised. Raising a tile
 * stops the loop, lowering one resumes it unless the level is complete, and selecting a level
 * restarts it. After the third level completion, the flag is saved and the hand is destroyed.
 */
using UnityEngine;

using Prime31.ZestKit;

public class HandHelper : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshPro textHand;

    private TweenChain tweenChain;
    private GameObject goStart;
    private GameObject goEnd;
    private Vector3 startPos;
    private Vector3 endPos;

    private bool isRaised;
    private bool isComplete;

    private int hasCompletedTutorialCount;

    public void Start()
    {
        if (IOManager.Instance.GetHasCompletedTutorial())
        {
            Destroy(gameObject);

            return;
        }

        Signals.OnTilePieceRaised += OnTilePieceRaised;
        Signals.OnTilePieceLowered += OnTilePieceLowered;
        Signals.OnSelectLevel += OnSelectLevel;
        Signals.OnLevelComplete += OnLevelComplete;

        ActionTask.afterDelay(Constants.TRANSITION_1, this, task => {
            startTweens();
        });
    }

    private void updatePositions()
    {
        GameObject[] tiles = GameObject.FindGameObjectsWithTag("TileCollider");
        // Needs at least two objects tagged TileCollider, and only the first two are used. If the
        // first one is locked, the hand starts on the second and moves to the first; otherwise it
        // goes the other way.
        bool hasFirstLockedTile = tiles[0].GetComponent<Tile>().GetTileData().state == TileData.TileState.ColliderLocked;

        goStart = tiles[hasFirstLockedTile ? 1 : 0];
        goEnd = tiles[hasFirstLockedTile ? 0 : 1];

        // Z is fixed at -1.7 at both ends, whatever the tiles' own depth.
        startPos = new Vector3(goStart.transform.localPosition.x, goStart.transform.localPosition.y, -1.7f);
        endPos = new Vector3(goEnd.transform.localPosition.x, goEnd.transform.localPosition.y, -1.7f);

        transform.localPosition = startPos;
    }

    private void startTweens()
    {
        // While a piece is held the loop does not restart, and this includes a restart from the
        // chain's own completion handler.
        if (isRaised)
        {
            return;
        }

        // Outside these levels no chain is built, so the loop simply ends.
        if (DataManager.Instance.CurrentPackIndex == 0 && DataManager.Instance.CurrentWorldIndex == 0 && DataManager.Instance.CurrentLevelIndex < 3)
        {
            updatePositions();

            // A new chain is built on each pass: fade in, grow to 1.2, move from start to end,
            // shrink back to 1, then fade out.
            tweenChain = new TweenChain();
            tweenChain
                .appendTween(PropertyTweens.colorPropertyTo(textHand, "color", Color.clear, Color.white, Constants.TRANSITION_DOT_5).setEaseType(EaseType.CubicIn))
                .appendTween(transform.ZKlocalScaleTo(new Vector3(1.2f, 1.2f, 1.2f), Constants.TRANSITION_1).setEaseType(EaseType.CubicOut))
                .appendTween(transform.ZKpositionTo(endPos, Constants.TRANSITION_2).setFrom(startPos).setEaseType(EaseType.CubicOut))
                .appendTween(transform.ZKlocalScaleTo(Vector3.one, Constants.TRANSITION_1).setFrom(new Vector3(1.2f, 1.2f, 1.2f)).setEaseType(EaseType.CubicOut))
                .appendTween(PropertyTweens.colorPropertyTo(textHand, "color", Color.white, Color.clear, Constants.TRANSITION_1))
                .setCompletionHandler(tween => {
                    startTweens();
                });

            // The chain starts after a further delay, which is also the pause between repetitions.
            ActionTask.afterDelay(Constants.TRANSITION_1, this, task => {
                tweenChain.start();
            });
        }
    }

    private void restartTweens(float delay)
    {
        ActionTask.afterDelay(delay, this, task => {
            startTweens();
        });
    }

    private void stopTweens()
    {
        if (tweenChain != null)
        {
            tweenChain.stop(true);
            // Rather than snapping out, the hand fades from whatever colour it has reached to
            // clear.
            PropertyTweens.colorPropertyTo(textHand, "color", textHand.color, Color.clear, Constants.TRANSITION_DOT_3).setEaseType(EaseType.CubicIn).start();
        }
    }

    private void OnTilePieceRaised()
    {
        isRaised = true;
        stopTweens();
    }

    private void OnTilePieceLowered()
    {
        isRaised = false;

        // After a completed level, lowering a piece does not bring the hand back.
        if (!isComplete)
        {
            restartTweens(Constants.TRANSITION_DOT_3);
        }
    }

    private void OnSelectLevel()
    {
        stopTweens();
        restartTweens(Constants.TRANSITION_3);
        // The flags are cleared after the restart is scheduled, but the restart is delayed, so
        // startTweens sees them cleared.
        isRaised = false;
        isComplete = false;
    }

    private void OnLevelComplete()
    {
        isComplete = true;
        // Counts every completion during this object's life, not per level; the third one ends the
        // tutorial.
        hasCompletedTutorialCount++;

        if (hasCompletedTutorialCount > 2)
        {
            IOManager.Instance.SetHasCompletedTutorial(true);
            stopTweens();

            ActionTask.afterDelay(Constants.TRANSITION_1, this, task => {
                // Destruction is delayed so the fade-out started by stopTweens can play.
                Destroy(gameObject);
            });
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so that signals raised after destruction no longer reach this object.
        Signals.OnTilePieceRaised -= OnTilePieceRaised;
        Signals.OnTilePieceLowered -= OnTilePieceLowered;
        Signals.OnSelectLevel -= OnSelectLevel;
        Signals.OnLevelComplete -= OnLevelComplete;

        goStart = null;
        goEnd = null;
        tweenChain = null;
        textHand = null;
    }
}

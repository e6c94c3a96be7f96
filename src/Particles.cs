/*
 * Moves a particle emitter along with a progress bar and emits particle bursts when tiles lock or
 * a world completes. Lock signals are batched: each one bumps a counter and restarts a short
 * delay, and only when that delay runs out is the summed count emitted and reported through
 * Signals.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class Particles : MonoBehaviour
{
	[SerializeField] private ParticleSystem particleSystem;
    [SerializeField] private RectTransform barRectTransform;
    [SerializeField] private RectTransform starRectTransform;
	[SerializeField] private Camera particleCamera;
	[SerializeField] private Camera backgroundCamera;
	[SerializeField] private bool playModeHelper;

	int emitCount = 0;
	Vector3 initialParticlePos;
	float width;
	float height;
    float starBoxPercentOffset;
	ActionTask emitActionTask;

	public void Awake()
	{
		Signals.OnTileLocked += OnTileLocked;
		Signals.OnWorldComplete += OnWorldComplete;
        Signals.OnSelectWorld += OnSelectWorld;
	}

	public void Start()
	{
		OnSelectWorld();

		// Track the initial particle position.
		initialParticlePos = gameObject.transform.localPosition;

		// Mimic the main camera.
		particleCamera.transform.position = backgroundCamera.transform.position;
		// Visible height of an orthographic camera is twice its size; size 5 on 1920x1080 gives
		// height 10 and width about 17.8.
		height = particleCamera.orthographicSize * 2;
		width = height * Screen.width / Screen.height;

		starBoxPercentOffset = (starRectTransform.rect.width / 2) / Screen.width;
	}

	public void Update()
	{
		if (playModeHelper)
			return; // It is super wonky without this.

        // Slide 'em along with the bar.
        var posX = (barRectTransform.localScale.x - starBoxPercentOffset) * width;
        // With bar scale 0.5, offset 0.02 and width 17.8, x is 0.48 * 17.8, about 8.5.
        gameObject.transform.position = new Vector3(posX, initialParticlePos.y, initialParticlePos.z);
	}

	void PrepEmit()
	{
		// There are bound to be multiple amount of particles to add.
		emitCount++;

		if (emitActionTask != null && emitActionTask.isRunning())
			emitActionTask.stop ();

		emitActionTask = ActionTask.afterDelay(Constants.TRANSITION_DOT_1, this, task =>
			{
				if (emitCount > 0)
				{
					particleSystem.Emit(emitCount);
					Signals.TilePieceLockedParticleEmission(emitCount);
				}
				emitCount = 0;
			});
	}

	void OnTileLocked()
	{
		PrepEmit ();
	}

	void OnWorldComplete()
	{
        // Release all particles. 
        emitCount = particleSystem.maxParticles;
        PrepEmit();
	}

    void OnSelectWorld()
    {
        particleSystem.startColor = DataManager.Instance.CurrentWorld.getColorSecondConverted();
    }
}

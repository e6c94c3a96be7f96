/*
 * Scales this quad to fill the orthographic camera's view and paints it with the current world's
 * gradient, again on each level selection. Start computes the view size from the camera and scales
 * the quad to it. It then moves both the camera and the quad so the view's lower-left corner sits
 * at the local origin.
 */
using UnityEngine;

public class StretchQuadToScreen : MonoBehaviour
{
    [SerializeField] private Camera targetOrthoCamera;
    [SerializeField] private GradientSwitcher gradientSwitcher;

    public void Awake()
    {
        Signals.OnSelectLevel += OnSelectLevel;
    }

    public void Start()
    {
        // multiply by two since this is the radius
        float vertExtent = targetOrthoCamera.orthographicSize * 2f;
        // Width comes from the aspect ratio: an orthographic size of 5 gives a height of 10, and
        // on a 1080 by 1920 screen a width of 5.625.
        float horzExtent = vertExtent * Screen.width / Screen.height;
        transform.localScale = new Vector3(horzExtent, vertExtent, 0.1F);

        // make the camera fit horizontally
        targetOrthoCamera.transform.localPosition = new Vector3(horzExtent / 2, vertExtent / 2, targetOrthoCamera.transform.localPosition.z);

        // Placing the quad at half its extents lines it up with the moved camera.
        transform.localPosition = new Vector3(horzExtent / 2, vertExtent / 2, transform.localPosition.z);

        UpdateGradient();
    }

    private void UpdateGradient()
    {
        WorldData model = DataManager.Instance.CurrentWorld;
        // Each gradient change runs over the TRANSITION_2 duration.
        gradientSwitcher.Switch(model.getColorFirstConverted(), model.getColorSecondConverted(), Constants.TRANSITION_2);
    }

    private void OnSelectLevel()
    {
        UpdateGradient();
    }
}

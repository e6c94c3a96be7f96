/*
 * Changes a two-colour gradient on a renderer's material, on a UI image's material, or on both,
 * and remembers a default pair to return to. Awake grabs whichever materials are assigned, and
 * Switch skips any target that is missing. Callers store the defaults with Default and restore
 * them later with SwitchDefault. Until Default is called, the stored pair is the zeroed Color.
 */
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;

public class GradientSwitcher : MonoBehaviour
{
    /// <summary>
    /// Shader property names for the gradient's two colours, used for both materials.
    /// </summary>
    private const string COLOR_FIRST = "_Color";
    private const string COLOR_SECOND = "_Color2";

    [SerializeField]
    private Renderer gradientMaterialRenderer;

    [SerializeField]
    private Image gradientMaterialImage;

    private Color defaultColorFirst;
    private Color defaultColorSecond;

    private Material gradientMaterial;
    private Material gradientCanvasMaterial;
    private Material gradientCanvasMaterialUnique;

    public void Awake()
    {
        if (gradientMaterialRenderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so the tweens below
            // do not change other renderers that share the asset.
            gradientMaterial = gradientMaterialRenderer.material;
        }

        if (gradientMaterialImage != null)
        {
            gradientCanvasMaterial = gradientMaterialImage.material;
        }
    }

    public void Default(Color colorFirst, Color colorSecond)
    {
        defaultColorFirst = colorFirst;
        defaultColorSecond = colorSecond;
    }

    public void SwitchDefault(float transitionTime)
    {
        Switch(defaultColorFirst, defaultColorSecond, transitionTime);
    }

    public void Switch(Color colorFirst, Color colorSecond, float transitionTime)
    {
        if (gradientMaterial != null)
        {
            // Both renderer colours are tweened over transitionTime and start together.
            gradientMaterial.ZKcolorTo(colorFirst, transitionTime, COLOR_FIRST).start();
            gradientMaterial.ZKcolorTo(colorSecond, transitionTime, COLOR_SECOND).start();
        }
        
        // The image gets its own material, built once from the same shader; each call sets both
        // colours on it at once, with no tween.
        if (gradientCanvasMaterial != null)
        {
            if (gradientCanvasMaterialUnique == null)
            {
                // Only the shader is copied, so the new material has that shader's default values
                // for any property not set below.
                gradientCanvasMaterialUnique = new Material(gradientCanvasMaterial.shader);
            }
            gradientCanvasMaterialUnique.SetColor(COLOR_FIRST, colorFirst);
            gradientCanvasMaterialUnique.SetColor(COLOR_SECOND, colorSecond);

            // Assigned on every call; after the first call the image always uses the unique
            // material.
            gradientMaterialImage.material = gradientCanvasMaterialUnique;
        }
    }
}

/*
 * While burning, fades the sprite tint through each gradient color in an endless loop; stopping
 * the burn kills that loop and sets the tint back to white.
 */
using UnityEngine;
using DG.Tweening;

public class BallSkinRainbow : BallSkin {
    public Color[]      gradient = null;

    private Sequence    gradientSequence = null;

    public override void StartBurn()
    {
        base.StartBurn();

        // Killing an earlier loop keeps a repeated start from running two color tweens on one
        // renderer.
        if (gradientSequence != null)
            gradientSequence.Kill();
        references.spriteRenderer.color = gradient[0];
        gradientSequence = DOTween.Sequence();
        foreach (var color in gradient)
        {
            gradientSequence.Append(references.spriteRenderer.DOColor(color, 0.1f));
        }
        // Ending on gradient[0] lets every loop begin where the last one stopped.
        gradientSequence.Append(references.spriteRenderer.DOColor(gradient[0], 0.1f));
        gradientSequence.SetLoops(-1);
    }

    public override void StopBurn()
    {
        base.StopBurn();

        if (gradientSequence != null)
        {
            gradientSequence.Kill();
            references.spriteRenderer.color = Color.white;
        }
    }
}

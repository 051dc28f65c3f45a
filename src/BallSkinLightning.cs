/*
 * On a swish, spawns a copy of lightningParticle at the ball, placed at the ball's x with y zero.
 */
using UnityEngine;

public class BallSkinLightning : BallSkin {
    public ParticleSystem   lightningParticle = null;

    public override void OnSwish()
    {
        var lightning = Instantiate(lightningParticle, transform.position, Quaternion.identity);
        lightning.transform.localPosition = new Vector3(transform.position.x, 0f);
    }
}

/*
 * Plays "clip1" Count times, Delay seconds apart, then fades out and destroys the parent object.
 * Each OnEndAnimation call uses up one play.
 */
using UnityEngine;

public class UnlockObstacleAnimController : MonoBehaviour {
    public int EmitCount = 20;
    public int Count = 3;
    public float Delay = 0.3f;
    public bool PlayOnStart = true;
    public ParticleSystem[] Particles;
    public Animator Anim;

    private int _count;

    void Start() {
        _count = Count;
        if(PlayOnStart) {
            PlayAnim();
        }
    }

    /// <summary>
    /// Emits EmitCount particles from each system at once.
    /// </summary>
    public void EmitParticle() {
        foreach(ParticleSystem ps in Particles) {
            ps.Emit(EmitCount);
        }
    }

    public void OnEndAnimation() {
        _count--;
        if(_count > 0) {
            Invoke("PlayAnim", Delay);
            return;
        }

        LeanTween.alpha(transform.gameObject, 0.0f, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() => {
            Destroy(transform.parent.gameObject);
        });
    }

    private void PlayAnim() {
        Anim.Play("clip1");
    }

    /// <summary>
    /// Resets the count so the full sequence plays again.
    /// </summary>
    public void Play() {
        _count = Count;
        PlayAnim();
    }
}
